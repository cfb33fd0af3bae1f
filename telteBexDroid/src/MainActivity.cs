/*
 * Starts the app as its launcher activity. Forms is set up first, then the current-activity
 * plugin, which the notification manager relies on whenever it posts. Only after both does the
 * shared App load.
 */
using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace telteBex.Droid
{
    [Activity(Label = "telteBex", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            DependencyService.Get<INotificationManager>().Initialize();
            LoadApplication(new App());
        }
    }
}
