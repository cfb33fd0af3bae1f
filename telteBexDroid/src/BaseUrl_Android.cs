/*
 * Gives the base URL for local web content: the folder of assets bundled with the Android app.
 */
using telteBex.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(BaseUrl_Android))]
namespace telteBex.Droid
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
