/*
 * Provides the shared cookie-clearing service on Android by wiping every WebView cookie and all
 * web storage data.
 */
using Android.Webkit;
using telteBex;
using telteBex.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(DroidImplementation))]
namespace telteBex.Droid
{
    public class DroidImplementation : IClearCookiesInterface
    {
        public void ClearAllCookies()
        {
            CookieManager.Instance.RemoveAllCookie();
        }

        public void ClearAllDatas()
        {
            WebStorage.Instance.DeleteAllData();
        }
    }
}
