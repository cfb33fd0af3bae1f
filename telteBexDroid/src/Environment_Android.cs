/*
 * Reports the device's light or dark theme to shared code by reading the night bits of the current
 * activity's UI mode. The async form only wraps the synchronous result in a completed task.
 */
using System.Threading.Tasks;
using telteBex;
using telteBex.Droid;

[assembly:Xamarin.Forms.Dependency(typeof(Environment_Android))]

namespace telteBex.Droid
{
    public class Environment_Android : IEnvironment
    {
        public Task<Theme> GetOperatingSystemThemeAsync()
        {
            return Task.FromResult(GetOperatingSystemTheme());
        }

        public Theme GetOperatingSystemTheme()
        {
            // Below this API level the configuration is not read, and Light is returned.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 8)
            {
                var uiModeFlags = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Resources.Configuration.UiMode & global::Android.Content.Res.UiMode.NightMask;
                switch (uiModeFlags)
                {
                    case global::Android.Content.Res.UiMode.NightNo:
                        return Theme.Light;
                    case global::Android.Content.Res.UiMode.NightYes:
                        return Theme.Dark;
                    // Any other night value, such as undefined, falls back to Light.
                    default:
                        return Theme.Light;
                }
            }

            return Theme.Light;
        }
    }
}
