/*
 * Contract with two parameterless void methods for clearing cookies and data.
 */
namespace telteBex
{
    public interface IClearCookiesInterface
    {
        void ClearAllCookies();
        void ClearAllDatas();
    }
}
