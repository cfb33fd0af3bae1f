using Xunit;

namespace telteBex.Tests
{
    [Collection("app")]
    public class AccountStepsTests
    {
        readonly Backend backend;

        public AccountStepsTests(Backend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Requires the alert text in what the command prints, then dismisses the alert with OK so
        /// the next command reaches the page again.
        /// </summary>
        static void Expect(Session session, string command, string alert)
        {
            Assert.Contains(alert, session.Run(command));
            session.Run("answer OK");
        }

        [Fact]
        public void RegistrationChecksEachRuleMailsACodeAndEndsLoggedIn()
        {
            var email = "luca.bianchi@example.com";
            var session = new Session();
            session.Run("tap ACCEDI TRAMITE EMAIL");
            Assert.Contains("==== Registrazione ====", session.Run("tap ISCRIVITI"));
            Expect(session, "tap AVANTI", "Completa i campi correttamente prima di proseguire");
            session.Run("type #3 Luca");
            session.Run("type #5 Bianchi");
            session.Run("type #7 " + email);
            session.Run("type #9 startnow1");
            session.Run("type #11 startnow1");
            // startnow1 is nine characters long yet still draws this alert, while Startnow1!
            // passes. Each step fixes one field, so the alerts must appear in this order.
            Expect(session, "tap AVANTI", "La password deve contenere almeno dagli 8 ai 21 caratteri");
            session.Run("type #9 Startnow1!");
            Expect(session, "tap AVANTI", "La conferma password non coincide");
            session.Run("type #11 Startnow1!");
            Expect(session, "tap AVANTI", "Non hai accettato i termini della privacy");
            session.Run("check #12");
            Expect(session, "tap AVANTI", "Non hai accettato i termini EULA");
            session.Run("check #14");
            // Tapping field 15 must open the terms address on the device.
            Assert.Contains("** OPENED: " + Define.TERMS_URL, session.Run("tap #15"));

            Assert.Contains("Reinvia il codice", session.Run("tap AVANTI"));
            var first = backend.MailedLine(email, "Codice:");
            session.Run("tap Reinvia il codice");
            // Asking again mails a second code. Two mail headers prove both mails were sent, and
            // only the newest code is used from here on.
            var code = backend.MailedLine(email, "Codice:");
            Assert.Equal(2, backend.Console.FindAll(l => l.StartsWith("---- mail to " + email)).Count);
            // Any code but the mailed one: 1000, or 1001 when the mailed code is 1000.
            session.Run("type 1234 " + (code == "1000" ? "1001" : "1000"));
            Expect(session, "tap AVANTI", "Non hai insertito correttamente il codice di verifica");
            session.Run("type 1234 " + code);
            var welcome = session.Run("tap AVANTI");
            Assert.Contains("Welcome!", welcome);
            Assert.Contains("INIZIA", welcome);
            Assert.Contains("==== Home ====", session.Run("tap INIZIA"));
            // The app's login singleton now holds the new user, and the backend accepts the chosen
            // password directly.
            Assert.True(LoginApp.GetLoginApp().isLoged());
            Assert.Equal(email, LoginApp.GetLoginApp().userData()["email"]);
            Assert.True(backend.CanLogin(email, "Startnow1!"));
        }

        [Fact]
        public void RecoveryMailsACodeThenANewPassword()
        {
            var email = "anna.verdi@example.com";
            // The user is created through the backend so that recovery starts from a known old
            // password.
            backend.NewUser(email, "Oldpass1!");
            var session = new Session();
            session.Run("tap ACCEDI TRAMITE EMAIL");
            session.Run("tap Password Dimenticata?");
            Expect(session, "tap AVANTI", "Completa il campo email correttamente prima di proseguire");
            session.Run("type Email " + email);
            Assert.Contains("Inserisci qui il codice di verifica", session.Run("tap AVANTI"));
            var code = backend.MailedLine(email, "Codice:");
            session.Run("type 1234 " + (code == "1000" ? "1001" : "1000"));
            Expect(session, "tap INVIA", "Non hai insertito correttamente il codice di verifica");
            // A wrong code must leave the old password working.
            Assert.True(backend.CanLogin(email, "Oldpass1!"));
            session.Run("type 1234 " + code);
            Assert.Contains("Password resettata con successo", session.Run("tap INVIA"));
            // The new password arrives by mail. Once it is set, the old one stops working and the
            // mailed one logs in through the app.
            var password = backend.MailedLine(email, "Password:");
            Assert.Contains("ACCEDI TRAMITE EMAIL", session.Run("tap LOGIN"));
            Assert.False(backend.CanLogin(email, "Oldpass1!"));
            session.Login(email, password);
        }
    }
}
