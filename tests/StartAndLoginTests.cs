/*
 * xUnit tests that drive the app through Session text commands ("tap", "type #n", "wait",
 * "broadcast", "night", "answer") and check the screen dump it returns. They also check side
 * effects: the backend console and authorizations, the settings file, OneSignal tags and
 * notification events. Both classes sit in the "app" collection, so xUnit runs them one after
 * another rather than in parallel over the shared static Application.Current and singletons. Each
 * test opens its own Session, and keepData: true starts one that keeps the saved settings from
 * before.
 */
using System;
using System.IO;
using OneSignalSDK.Xamarin;
using Xamarin.Forms;
using Xunit;

namespace telteBex.Tests
{
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void MainActivityStartsTheAppOnTheLoginPrompt()
        {
            var session = new Session();
            Assert.IsType<telteBex.Droid.MainActivity>(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);
            Assert.IsType<App>(Application.Current);
            Assert.Contains("[#4 ACCEDI TRAMITE EMAIL]", session.Screen);
            // INVIA appears only after the email option is tapped, which the next assert shows by
            // finding it as element #9.
            Assert.DoesNotContain("INVIA", session.Screen);
            Assert.Contains("[#9 INVIA]", session.Run("tap ACCEDI TRAMITE EMAIL"));
        }

        [Fact]
        public void AlarmHandlerShowsItsNotificationThroughTheManager()
        {
            var session = new Session();
            Assert.Contains("** NOTIFICATION: Hi - There", session.Run("broadcast AlarmHandler title=Hi message=There"));
            // Without title and message extras the same broadcast shows no notification at all.
            Assert.DoesNotContain("NOTIFICATION", session.Run("broadcast AlarmHandler"));
        }

        [Fact]
        public void ANotificationWithATimeArrivesThroughAlarmHandlerWhenDue()
        {
            var session = new Session();
            string received = null;
            var manager = DependencyService.Get<INotificationManager>();
            // The handler records the title, so the test checks that the event fired as well as
            // that the notification line appeared on screen.
            manager.NotificationReceived += (s, e) => received = ((NotificationEventArgs)e).Title;
            // The notification is due 2 s ahead, so a 50 ms wait must show nothing yet, while 2500
            // ms covers the 2 s with a 500 ms margin.
            manager.SendNotification("Trip", "Leave now", DateTime.Now.AddSeconds(2));
            Assert.DoesNotContain("NOTIFICATION", session.Run("wait 50"));
            Assert.Contains("** NOTIFICATION: Trip - Leave now", session.Run("wait 2500"));
            Assert.Equal("Trip", received);
        }

        [Fact]
        public void NightModeGivesBlackPages()
        {
            var session = new Session();
            session.Run("night on");
            // The finally block turns night mode off again so later tests in the collection do not
            // start on dark pages.
            try
            {
                Assert.True(((App)Application.Current).isDarkTheme());
                session.Run("tap ACCEDI TRAMITE EMAIL");
                session.Run("tap ISCRIVITI");
                // ShownPages()[^1] is the last page shown, here the one opened by ISCRIVITI.
                Assert.Equal(Color.Black, ((ContentPage)Xamarin.Forms.Platform.Android.Platform.ShownPages()[^1]).Content.BackgroundColor);
            }
            finally
            {
                session.Run("night off");
            }
        }
    }

    [Collection("app")]
    public class LoginTests
    {
        readonly Backend backend;

        /// <summary>
        /// No IClassFixture is declared, so xUnit supplies this Backend from the "app" collection
        /// fixture.
        /// </summary>
        public LoginTests(Backend backend)
        {
            this.backend = backend;
        }

        [Fact]
        public void EmailLoginOpensHomeAndIsRestoredAtTheNextStart()
        {
            var session = new Session();
            session.Login("mario.rossi@example.com", "Startnow1!");
            Assert.Contains("auth mario.rossi@example.com", backend.Console);
            // The OneSignal user_id tag carries the id "1" that the backend gave this user.
            Assert.Equal("1", OneSignal.Default.Tags["user_id"]);
            Assert.Contains("\"token\"", File.ReadAllText(Setup.Settings));

            // keepData: true keeps the settings file, so the saved token restores the login and
            // the app opens on Home.
            var again = new Session(keepData: true);
            Assert.Contains("==== Home ====", again.Screen);
            Assert.True(LoginApp.GetLoginApp().isLoged());
            Assert.Equal("Mario", LoginApp.GetLoginApp().userData()["name"]);
        }

        [Fact]
        public void WrongOrEmptyPasswordStaysOnLoginWithItsAlert()
        {
            var session = new Session();
            session.Run("tap ACCEDI TRAMITE EMAIL");
            session.Run("type #6 mario.rossi@example.com");
            session.Run("type #8 Wrong1!pass");
            var screen = session.Run("tap INVIA");
            Assert.Contains("Username e/o password non validi", screen);
            Assert.Contains("ACCEDI TRAMITE EMAIL", session.Run("answer OK"));
            // Typing an empty value clears the password, which triggers the incomplete-data alert
            // instead of the invalid-credentials one.
            session.Run("type #8 ");
            Assert.Contains("Non hai inserito correttamente tutti i dati", session.Run("tap INVIA"));
            Assert.False(LoginApp.GetLoginApp().isLoged());
        }

        [Fact]
        public void ARefusedSavedLoginShowsTheLoginScreen()
        {
            // Saves a login whose token the backend does not accept; on start the app must fall
            // back to the login screen and remove the token from the settings.
            File.WriteAllText(Setup.Settings, "{\"token\":\"forgotten\",\"id\":\"1\",\"isLogin\":\"true\",\"webObjService_Headers\":\"{\\\"SAF-PWA-TOKEN\\\":\\\"forgotten\\\",\\\"SAF-PWA-ID\\\":1}\"}");
            var session = new Session(keepData: true);
            Assert.Contains("ACCEDI TRAMITE EMAIL", session.Screen);
            Assert.DoesNotContain("\"token\"", File.ReadAllText(Setup.Settings));
        }

        [Fact]
        public void LogoutForgetsTheLoginHereAndOnTheBackend()
        {
            var session = new Session();
            session.Login("mario.rossi@example.com", "Startnow1!");
            var token = (string)Utils.loadData("token");
            Assert.True(backend.Authorized(token, "1"));
            LoginApp.GetLoginApp().doLogout(null);
            // The 10 ms wait lets the logout reach the backend before the local and remote state
            // are checked.
            session.Run("wait 10");
            Assert.False(LoginApp.GetLoginApp().isLoged());
            Assert.Null(Utils.loadData("token"));
            Assert.Contains("exec user.logout (user 1)", backend.Console);
            // The token is also revoked on the backend, not only forgotten locally.
            Assert.False(backend.Authorized(token, "1"));
        }

        [Fact]
        public void FacebookOpensItsPageOnTheBackend()
        {
            var session = new Session();
            var screen = session.Run("tap ACCEDI TRAMITE FACEBOOK");
            Assert.Contains("[web page " + backend.Url + "facebook/auth/00000000]", screen);
            Assert.Contains("Facebook sign-in is not available here", screen);
        }
    }
}
