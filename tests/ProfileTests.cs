/*
 * Drives the running app through its profile screen from start to finish. Each test registers a
 * fresh user on the Backend fixture, logs in with a Session and opens the profile. It then sends
 * text commands and checks the screen text they return. Results are checked on both sides: in the
 * app's stored user data through LoginApp.GetLoginApp().userData(), and on the server through
 * backend.CanLogin, Authorized and its Console lines. Each test uses its own email, so the users
 * it creates on the shared backend stay apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace telteBex.Tests
{
    /// <summary>
    /// The app collection name groups this class with the other app tests, and xUnit hands the
    /// Backend it supplies for that group to the constructor.
    /// </summary>
    [Collection("app")]
    public class ProfileTests
    {
        readonly Backend backend;

        public ProfileTests(Backend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Creates the user on the backend, logs in and clicks #profile in the web view, asserting
        /// that the profile header appears. The returned session is left on the profile page. The
        /// default password matters later: the CanLogin checks compare against Profile1! to prove
        /// that it changed or still works.
        /// </summary>
        Session Profile(string email, string password = "Profile1!")
        {
            backend.NewUser(email, password);
            var session = new Session();
            session.Login(email, password);
            var profile = session.Run("web click #profile");
            Assert.Contains("==== Profilo ====", profile);
            return session;
        }

        [Fact]
        public void HomeOpensTheProfileWithTheNameAndMenu()
        {
            var profile = Profile("home.profile@example.com").Screen;
            // The #1 Test User header matches the name Test and last name User that the form shows
            // for a new backend user.
            Assert.Contains("#1 Test User", profile);
            Assert.Contains("row: I tuoi dati", profile);
            Assert.Contains("row: Contattaci", profile);
            Assert.Contains("row: Logout", profile);
            Assert.Contains("row: Elimina account", profile);
        }

        [Fact]
        public void YourDataIsShownSavedAndItsPasswordChanged()
        {
            var email = "your.data@example.com";
            var session = Profile(email);
            var form = session.Run("tap I tuoi dati");
            Assert.Contains("[input#name: Test]", form);
            Assert.Contains("[input#lastname: User]", form);
            Assert.Contains("[input#email: " + email + "]", form);

            // An emptied email makes the save fail with an error alert. Answering OK closes the
            // alert before the next commands.
            session.Run("web fill #email ");
            Assert.Contains("Errore durante il salvataggio dei dati", session.Run("web click #save"));
            session.Run("answer OK");

            // The email is restored first, so the second save is valid and stores the new name and
            // password together.
            session.Run("web fill #email " + email);
            session.Run("web fill #name Nuovo");
            session.Run("web fill #password Newpass1!");
            Assert.Contains("Dati salvati correttamente", session.Run("web click #save"));
            session.Run("answer OK");
            Assert.Equal("Nuovo", LoginApp.GetLoginApp().userData()["name"]);
            // The password change is checked on the server both ways: the new one logs in and the
            // old one no longer does.
            Assert.True(backend.CanLogin(email, "Newpass1!"));
            Assert.False(backend.CanLogin(email, "Profile1!"));
            Assert.Contains("#1 Nuovo User", session.Run("back"));
        }

        [Fact]
        public void AnAvatarFromCameraOrAlbumIsUploadedAndShown()
        {
            var session = Profile("avatar@example.com");
            session.Run("tap I tuoi dati");
            // Supplies photo.jpg from the test output folder before the action sheet is opened.
            // Choosing the camera option then has an image to upload.
            session.Run("photo " + Path.Combine(AppContext.BaseDirectory, "photo.jpg"));
            var sheet = session.Run("web click #avatar");
            Assert.Contains("ACTION SHEET: Scegli un foto", sheet);
            Assert.Contains("[Scatta nuova foto] [Seleziona dal telefono] [Cancel]", sheet);
            Assert.Contains("Dati salvati correttamente", session.Run("answer Scatta nuova foto"));
            session.Run("answer OK");
            var avatar = (string)LoginApp.GetLoginApp().userData()["avatar"];
            Assert.StartsWith(backend.Url + "files/", avatar);
            // The backend logs each upload with its size, and 9 bytes is the size expected for the
            // supplied photo.jpg.
            Assert.Contains(backend.Console, l => l.StartsWith("upload ") && l.EndsWith("(9 bytes)"));
            Assert.Contains("(image " + avatar + ")", session.Run("back"));

            session.Run("tap I tuoi dati");
            session.Run("photo " + Path.Combine(AppContext.BaseDirectory, "photo.jpg"));
            session.Run("web click #avatar");
            // Cancel on the sheet closes it with no alert, so nothing is saved a second time.
            Assert.DoesNotContain("ALERT", session.Run("answer Cancel"));
        }

        /// <summary>
        /// Looks up, in the stored pictures list, the one entry whose key matches and returns its
        /// value. Single fails the test if no entry or several entries carry that key.
        /// </summary>
        static string Picture(string key) =>
            (string)((List<object>)LoginApp.GetLoginApp().userData()["pictures"]).Cast<Dictionary<string, object>>().Single(p => (string)p["key"] == key)["value"];

        /// <summary>
        /// Calls setPicture through the web view's callObjC bridge with the index and a key built
        /// from it, for example index 1 giving key 'p1'. This opens the same action sheet the
        /// avatar uses.
        /// </summary>
        static void TakePicture(Session session, int index)
        {
            session.Run("photo " + Path.Combine(AppContext.BaseDirectory, "photo.jpg"));
            Assert.Contains("ACTION SHEET: Scegli un foto", session.Run("web eval callObjC('setPicture', JSON.stringify({index:" + index + ", key:'p" + index + "'}))"));
            Assert.Contains("Dati salvati correttamente", session.Run("answer Scatta nuova foto"));
            session.Run("answer OK");
        }

        [Fact]
        public void APictureUploadKeepsTheOtherPictures()
        {
            var session = Profile("pictures@example.com");
            session.Run("tap I tuoi dati");
            TakePicture(session, 0);
            var first = Picture("p0");
            Assert.StartsWith(backend.Url + "files/", first);
            // The form is closed and reopened before the second upload. The check that p0 keeps
            // its URL after p1 is taken therefore covers data saved earlier, not just state on the
            // page.
            session.Run("back");
            session.Run("tap I tuoi dati");
            TakePicture(session, 1);
            Assert.Equal(first, Picture("p0"));
            Assert.StartsWith(backend.Url + "files/", Picture("p1"));
        }

        [Fact]
        public void ACancelledPictureLeavesTheNextPhotoToTheAvatar()
        {
            var session = Profile("picture.cancel@example.com");
            session.Run("tap I tuoi dati");
            // The setPicture sheet is cancelled before any photo is supplied. The test then
            // expects the next photo to be stored as the avatar rather than as picture p2.
            session.Run("web eval callObjC('setPicture', JSON.stringify({index:2, key:'p2'}))");
            session.Run("answer Cancel");
            session.Run("photo " + Path.Combine(AppContext.BaseDirectory, "photo.jpg"));
            session.Run("web click #avatar");
            Assert.Contains("Dati salvati correttamente", session.Run("answer Scatta nuova foto"));
            Assert.StartsWith(backend.Url + "files/", (string)LoginApp.GetLoginApp().userData()["avatar"]);
        }

        [Fact]
        public void AFailedUploadGivesItsAlert()
        {
            var session = Profile("upload.error@example.com");
            session.Run("tap I tuoi dati");
            // The last shown page is the form opened by the tap, so its upload method is called
            // directly with a path to a file that does not exist. wait 10 lets the failure come
            // back as the size alert.
            var page = (telteBex.page.user)Platform.ShownPages().Last();
            page.getLoadDataUpload(new Dictionary<string, object> { { "file", "/no/such/photo.jpg" } });
            Assert.Contains("Dimensione max consentita per le foto 30MB", session.Run("wait 10"));
        }

        [Fact]
        public void ContactUsSendsTypeAndMessage()
        {
            var session = Profile("contact@example.com");
            session.Run("tap Contattaci");
            // Sending the empty form gives the incomplete-data alert, which must be dismissed
            // before the fields are filled.
            Assert.Contains("Non hai inserito correttamente tutti i dati", session.Run("tap INVIA"));
            session.Run("answer OK");
            session.Run("pick #4 pubblicità");
            session.Run("type #7 Ciao dal test");
            Assert.Contains("Messaggio inviato correttamente", session.Run("tap INVIA"));
            // The backend logs the message with its type number; the pubblicità choice arrives as
            // type 2.
            Assert.Contains(backend.Console, l => l.StartsWith("message ") && l.EndsWith("(type 2): Ciao dal test"));
        }

        [Fact]
        public void LogoutAsksAndEndsAtTheLoginScreen()
        {
            var session = Profile("logout@example.com");
            // The token and id are read from stored data before logout, so the backend can be
            // asked afterwards whether they are still authorized.
            var token = (string)Utils.loadData("token");
            var id = (string)Utils.loadData("id");
            Assert.Contains("[Ok] [Annulla]", session.Run("tap Logout"));
            Assert.Contains("==== Profilo ====", session.Run("answer Annulla"));
            Assert.True(backend.Authorized(token, id));
            session.Run("tap Logout");
            Assert.Contains("ACCEDI TRAMITE EMAIL", session.Run("answer Ok"));
            Assert.False(backend.Authorized(token, id));
        }

        [Fact]
        public void DeleteAccountNeedsBothConfirmations()
        {
            var email = "delete.me@example.com";
            // Deletion needs two yes answers. Declining at the first or the second step leaves the
            // account able to log in; only the full sequence removes it and logs the app out.
            var session = Profile(email);
            session.Run("tap Elimina account");
            Assert.Contains("==== Profilo ====", session.Run("answer No, annulla"));
            session.Run("tap Elimina account");
            Assert.Contains("Il processo eliminerà tutti i tuoi dati personali", session.Run("answer Sì, elimina l'utente"));
            session.Run("answer No, annulla");
            Assert.True(backend.CanLogin(email, "Profile1!"));

            session.Run("tap Elimina account");
            session.Run("answer Sì, elimina l'utente");
            Assert.Contains("ACCEDI TRAMITE EMAIL", session.Run("answer Sì, voglio eliminarlo"));
            Assert.False(backend.CanLogin(email, "Profile1!"));
            Assert.False(LoginApp.GetLoginApp().isLoged());
        }
    }
}
