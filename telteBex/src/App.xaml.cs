/*
 * Sets up the theme flag, the push service and the login state while the app is built, in an order
 * that matters. MainPage is assigned before the login prompt is shown, because the prompt is given
 * MainPage as its argument. The login object is created and initialised before it is asked whether
 * a saved login exists. The user-action callbacks show the prompt again while the user is not
 * logged in and a login is required; the error callback takes the same path.
 */
using System.Collections.Generic;
using OneSignalSDK.Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace telteBex
{
    /// <summary>
    /// The app: starts the login, checks a saved one with the backend and shows the main page, or
    /// the login screen when a login is required and missing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static string ThemeMode = "LIGHT";

        public LoginApp loginApp;

        public App()
        {
            InitializeComponent();
            ThemeMode = isDarkTheme() ? "DARK" : "LIGHT";
            OneSignal.Default.Initialize(Define.ONESIGNAL_APP_ID);

            loginApp = new LoginApp();
            loginApp.init();
            MainPage = Define.getMainView();

            if (loginApp.isPreCheckLogin())
            {
                loginApp.doCheckLogin(this);
            }
            else if (Define.APP_LOGIN_REQUIRE)
            {
                loginApp.viewLoginPropt(MainPage);
            }
            loginApp.doCommons(this);
        }

        public LoginApp getLogin()
        {
            return loginApp;
        }

        public bool isDarkTheme()
        {
            // When no IEnvironment is registered, Get gives null and the comparison is false, so
            // ThemeMode stays "LIGHT".
            return DependencyService.Get<IEnvironment>()?.GetOperatingSystemTheme() == Theme.Dark;
        }

        public void setTagLoginPush(int id)
        {
            OneSignal.Default.SendTag("user_id", id.ToString());
        }

        public void LoginApp_didUserAction(Dictionary<string, object> args)
        {
            if (!loginApp.isLoged() && Define.APP_LOGIN_REQUIRE)
            {
                loginApp.viewLoginPropt(MainPage);
            }
        }

        public void LoginApp_didErrorUserAction(Dictionary<string, object> args)
        {
            LoginApp_didUserAction(args);
        }
    }
}
