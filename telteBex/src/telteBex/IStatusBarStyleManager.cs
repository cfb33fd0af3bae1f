/*
 * Contract exposing two parameterless void methods, SetLightTheme and SetDarkTheme.
 */
namespace telteBex
{
    public interface IStatusBarStyleManager
    {
        void SetLightTheme();

        void SetDarkTheme();
    }
}
