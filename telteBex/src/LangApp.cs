/*
 * Translates user-interface text into the current language by looking up a key in a per-language
 * table. l reads the two-letter language code from Utils.lang("iso2"), asks langDict for that
 * language's table, and returns the entry for the key or a fallback. langDict builds a new table
 * on every call from the hard-coded lists for "it", "en" and "es", and returns an empty table for
 * any other code. A key therefore works as both the lookup value and the default text shown when
 * no translation exists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;

/// <summary>
/// Static lookups only; no instance state is kept, and nothing caches the tables between calls.
/// </summary>
public class LangApp
{
    /// <summary>
    /// The constructor does nothing, because l and langDict are static and need no instance.
    /// </summary>
    public LangApp()
    {
    }

    /// <summary>
    /// Gets the text to show for key. It resolves the current language, builds that language's
    /// table and returns the matching entry. Otherwise it returns def when one is given, else the
    /// key itself. Because the whole table is rebuilt on each call, calling this inside loops or
    /// frequently redrawn views repeats that work every time.
    /// </summary>
    static public string l(string key, string def = null)
    {
        Dictionary<string, string> lang;
        // The language code comes from Utils.lang with "iso2". Only the exact values "it", "en"
        // and "es" select a table in langDict; anything else, including null or an upper-case code
        // such as "EN", yields the empty table.
        lang = langDict(Utils.lang("iso2"));

        // The default Dictionary comparer is case-sensitive and matches the whole string, so
        // "salva" does not find "SALVA", and a key missing its trailing space does not find an
        // entry that ends with one.
        if (lang.ContainsKey(key))
        {
            return lang[key];
        }
        // Fallback order is def first, then key. For example, with language "fr", l("country",
        // "Paese") returns "Paese" and l("country") returns "country". With "en", l("country")
        // returns "Where do you live?".
        return def ?? key;
    }

    /// <summary>
    /// Returns a fresh translation table for the given language code, chosen by exact,
    /// case-sensitive string comparison. Each branch builds its own dictionary with a collection
    /// initializer, which calls Add for every pair. A duplicate key inside one list would therefore
    /// throw ArgumentException the first time that language is looked up, not at startup. Callers
    /// may change the returned table without affecting later calls.
    /// </summary>
    static public Dictionary<string, string> langDict(string iso)
    {
        Dictionary<string, string> lang;

        // This empty table is what reaches the final return when the code matches none of the
        // three branches, so unknown languages make l fall back to def or the key.
        lang = new Dictionary<string, string>();

        // Italian branch. Its keys are not the same as those in the other tables.
        if (iso == "it")
        {
            // Only six entries, keyed by "esci", "Name", "Lastname", "Confirm password", "country"
            // and "language". In Italian, the Italian phrases that the English and Spanish tables
            // use as keys are not found here, so l shows them unchanged, which is the intended
            // Italian text. The English-style keys such as "Name" resolve only in this table; in
            // "en" or "es" they fall back to def or the key.
            lang = new Dictionary<string, string>() {
{ "esci", "Esci" },
{"Name", "Nome" },
{"Lastname", "Cognome" },
{"Confirm password", "Conferma password" },
{"country","Dove vivi?" },
{"language", "La tua lingua principale?" }
            };
            // Each branch returns at once, so at most one table is built per call.
            return lang;
        }

        // English branch.
        if (iso == "en")
        {
            // Keyed by the Italian interface phrases, plus a few short keys such as "info",
            // "esci", "country" and "language". Some keys end with a space, such as "Continua su "
            // and the long password-rule sentence, and callers must pass them with that space for
            // a match. "Errore durante il salvataggio dei dati" and "Errore del servizio.
            // Riprovare più tardi." map to the same English sentence.
            lang = new Dictionary<string, string>() {
{"Manca poco al tuo viaggio,controlla lo stato del traffico", "Your trip is almost there, check the traffic status" },
{ "I tuoi viaggi", "Your trips" },
{ "Aggiungi viaggio","Add new trip" },
{ "info","info" },
{ "publicità","advertising" },
{ "problemi sull'app","app bug" },
{ "Scheda viaggio","Trip tab" },
{ "aggiungi","add"},
{ "testo ...","message ..." },
{"Nome", "Firstname" },
{"Cognome", "Lastname" },
{"Conosciamoci meglio", "About you" },
{"Data di Nascita", "Birth date" },
{"Sesso", "Gender" },
{"Uomo", "Male" },
{"Donna", "Female" },
{"Altro", "Other" },
{"Altezza (cm)", "Height (cm/ft)" },
{"Peso (kg)", "Weight (kg/lb)" },
{"country","Where do you live?" },
{"language", "Main language" },
{"Completa i campi correttamente prima di proseguire","Please complete the fields correctly before continuing" },
{"Verifica utente","User verify" },
{"Inserisci il codice", "Insert the code" },
{"Ripeti password", "Re-type password" },
{"Consenso privacy. Leggi i termini","Privacy consent. Read the terms" },
{"Consenso EULA. Leggi i termini","EULA consent. Read terms" },
{"Continua su ","Continue " },
{"Non è stato possibile completare l'operazione","The operation could not be completed" },
{"Accedi via mail","Email login" },
{"Username e/o password non validi","Username and/or password not valid" },
{"esci","Close" },
{"Profilo","Profile" },
{"I tuoi dati","Your data" },
{"Contattaci","Contact us" },
{"Elimina account","Delete account" },
{"Attenzione","Attention" },
{"SALVA","SAVE" },
{"CARICA FOTO","UPLOAD PICTURE" },
{"Email non valida","Email non valid" },
{"Registrazione","Registration" },
{"Tipo di segnalazione","Type of report" },
{"INVIA","SEND" },
{"ACCEDI TRAMITE EMAIL","EMAIL LOGIN" },
{"ACCEDI TRAMITE FACEBOOK","FACEBOOK LOGIN" },
{"Password Dimenticata?","Password forgotten?" },
{"ISCRIVITI","SIGNIN" },
{"Non sei ancora iscritto?","Are you not registered yet?" },
{"Inserisci qui la tua mail","Insert your email here" },
{"Nuova registrazione","New registration" },
{"Per modificare la tua password inserisci qui la nuova password ripetila in seguito","To change your password enter the new password here and repeat it later" },
{"Password resettata con successo","Password reset successfully" },
{"Completa il campo email correttamente prima di proseguire","Please complete the email field correctly before continuing" },
{"Non hai insertito correttamente il codice di verifica", "You did not enter the verification code correctly" },
{"AVANTI","NEXT" },
{"Codice","Code" },
{"Eliminazione utente, sei sicuro di volere eliminare il tuo utente?","Delete user, are you sure you want to delete your user?" },
{"Sei sicuro di voler eseguire il logout?","Are you sure you want to log out?"},
{"Annulla","Cancel" },
{"Descrizione","Description" },
{"No, annulla","No, cancel" },
{"Problematiche sul profilo","Profile issues" },
{"Problematiche sul privacy","Privacy issues" },
{"Sì, elimina l'utente","Yes, delete account" },
{"Messaggio","Message" },
{"Richiesta di contatto","Contact request" },
{"Sì, voglio eliminarlo","Yes, I want to delete it" },
{"Il processo eliminerà tutti i tuoi dati personali, sei veramente sicuro di volere eliminare il tuo utente?","The process will delete all your personal data, are you really sure you want to delete your user?" },
{"Inserisci qui il codice di verifica che ti è stato inviato tramite email","Enter the verification code that was emailed to you here" },
{"Reinvia il codice","Resend the code" },
{"Dati salvati correttamente","Data saved correctly" },
{"Errore durante il salvataggio dei dati","Service error. Please try again later." },
{"Scatta nuova foto","Take a picture" },
{"Seleziona dal telefono","Select from album photo" },
{"Scegli un foto","Choose a picture" },
{"Non hai accettato i termini della privacy","You have not accepted the terms of privacy" },
{"Non hai accettato i termini EULA","You have not accepted the EULA terms" },
{"La conferma password non coincide","Password confirmation does not match" },
{"La password deve contenere almeno dagli 8 ai 21 caratteri e comprendere una lettera maiuscola, una lettera minuscola, un numero e un carattere speciale (es. ?!@) ","The password must contain at least 8 to 21 characters and include an uppercase letter, a lowercase letter, a number and a special character (e.g.?! @)" },
{"Non hai inserito correttamente tutti i dati","You have not entered all the data correctly" },
{"Non hai inserito correttamente tutti i dati per il cambio password","You have not correctly entered all the data for the password change" },
{"Non hai inserito correttamente tutti i dati per la registrazione","You have not entered all the registration data correctly" },
{"Recupera Password","Recovery Password" },
{"Errore durante l'aggiornamento","Error during updating" },
{"Errore. Utente già presente.","Mistake. User already present." },
{"Impossibile effettuare l'accesso. Controllare le credenziali inserite o riprovare più tardi.","Unable to log in. Please check the entered credentials or try again later." },
{"Errore del servizio. Riprovare più tardi.","Service error. Please try again later." },
{"Per modificare la tua password inserisci qui la nuova e ripetila in seguito","To change your password, enter the new password here and repeat it later" }
            };
            return lang;
        }

        // Spanish branch. Its keys are the same phrases as the English branch, so a key added to
        // one of the two tables also needs adding to the other, or it will appear untranslated in
        // that language.
        if (iso == "es")
        {
            // Spanish values for the same keys as the English table, including the keys that end
            // with a space. "Altezza (cm)" and "Peso (kg)" map to labels that name two units, as
            // in English.
            lang = new Dictionary<string, string>() {
{"Manca poco al tuo viaggio,controlla lo stato del traffico","Falta poco para tu viaje, consulta el estado del tráfico" },
{ "I tuoi viaggi", "Tus viajes" },
{ "Aggiungi viaggio","Agregar nuevo viaje" },
{ "info","información" },
{ "publicità","publicidad" },
{ "problemi sull'app","error de la aplicación" },
{ "Scheda viaggio","Pestaña de viaje" },
{ "aggiungi","agregar"},
{ "testo ...","mensaje..." },
{"Nome", "Nombre" },
{"Cognome","Apellido" },
{"Conosciamoci meglio","Acerca de ti" },
{"Data di Nascita","Fecha de nacimiento" },
{"Sesso","Género" },
{"Uomo","Hombre" },
{"Donna","Mujer" },
{"Altro","Otro" },
{"Altezza (cm)","Altura (cm/pie)" },
{"Peso (kg)","Peso (kg/lb)" },
{"country","¿Dónde vives?" },
{"language","Idioma principal" },
{"Completa i campi correttamente prima di proseguire","Por favor complete los campos correctamente antes de continuar" },
{"Verifica utente","Verificar usuario" },
{"Inserisci il codice","Insertar el código" },
{"Ripeti password","Vuelva a escribir la contraseña" },
{"Consenso privacy. Leggi i termini","Consentimiento de privacidad. Lee los términos" },
{"Consenso EULA. Leggi i termini","Consentimiento EULA. Leer términos" },
{"Continua su ","Continúa en " },
{"Non è stato possibile completare l'operazione","No se pudo completar la operación" },
{"Accedi via mail","Iniciar sesión por correo electrónico" },
{"Username e/o password non validi","Nombre de usuario y/o contraseña no válidos" },
{"esci","Cerrar" },
{"Profilo","Perfil" },
{"I tuoi dati","Tus datos" },
{"Contattaci","Contáctanos" },
{"Elimina account","Borrar cuenta" },
{"Attenzione","Atención" },
{"SALVA","GUARDAR" },
{"CARICA FOTO","SUBIR FOTO" },
{"Email non valida","Correo electrónico no válido" },
{"Registrazione","Registro" },
{"Tipo di segnalazione","Tipo de informe" },
{"INVIA","ENVIAR" },
{"ACCEDI TRAMITE EMAIL","INICIO DE SESIÓN CORREO ELECTRÓNICO" },
{"ACCEDI TRAMITE FACEBOOK","FACEBOOK LOGIN" },
{"Password Dimenticata?","¿Contraseña olvidada?" },
{"ISCRIVITI","INICIAR SESIÓN" },
{"Non sei ancora iscritto?","¿Aún no estás registrado?" },
{"Inserisci qui la tua mail","Inserte su correo aquí" },
{"Nuova registrazione","Nuevo registro" },
{"Per modificare la tua password inserisci qui la nuova password ripetila in seguito","Para cambiar su contraseña ingrese la nueva contraseña aquí y repitala más tarde" },
{"Password resettata con successo","Restablecimiento de contraseña con éxito" },
{"Completa il campo email correttamente prima di proseguire","Por favor complete el campo de correo electrónico correctamente antes de continuar" },
{"Non hai insertito correttamente il codice di verifica","No ingresó el código de verificación correctamente" },
{"AVANTI","SIGUIENTE" },
{"Codice","Código" },
{"Eliminazione utente, sei sicuro di volere eliminare il tuo utente?","Eliminar usuario, ¿está seguro de que desea eliminar su usuario?" },
{"Sei sicuro di voler eseguire il logout?","¿Está seguro de que desea cerrar la sesión?"},
{"Annulla","Cancelar" },
{"Descrizione","Descripción" },
{"No, annulla","No, cancelar" },
{"Problematiche sul profilo","Problemas de perfil" },
{"Problematiche sul privacy","Problemas de privacidad" },
{"Sì, elimina l'utente","Sí, borrar cuenta" },
{"Messaggio","Mensaje" },
{"Richiesta di contatto","Solicitud de contacto" },
{"Sì, voglio eliminarlo","Sí, quiero borrarlo" },
{"Il processo eliminerà tutti i tuoi dati personali, sei veramente sicuro di volere eliminare il tuo utente?","El proceso eliminará todos sus datos personales, ¿está realmente seguro de que desea eliminar su usuario?" },
{"Inserisci qui il codice di verifica che ti è stato inviato tramite email","Ingrese el código de verificación que se le envió por correo electrónico aquí" },
{"Reinvia il codice","Reenviar el código" },
{"Dati salvati correttamente","Datos guardados correctamente" },
{"Errore durante il salvataggio dei dati", "Error de servicio. Vuelva a intentarlo más tarde." },
{"Scatta nuova foto","Haz una foto" },
{"Seleziona dal telefono","Seleccionar de la foto del álbum" },
{"Scegli un foto","Elige una imagen" },
{"Non hai accettato i termini della privacy","No has aceptado los términos de privacidad" },
{"Non hai accettato i termini EULA","No ha aceptado los términos de EULA" },
{"La conferma password non coincide","Confirmación de contraseña no coincide" },
{"La password deve contenere almeno dagli 8 ai 21 caratteri e comprendere una lettera maiuscola, una lettera minuscola, un numero e un carattere speciale (es. ?!@) ","La contraseña debe contener al menos de 8 a 21 caracteres e incluir un una letra mayúscula, una letra minúscula, un número y un carácter especial (p. ej.?! @)" },
{"Non hai inserito correttamente tutti i dati","No has introducido todos los datos correctamente" },
{"Non hai inserito correttamente tutti i dati per il cambio password","No has introducido correctamente todos los datos para el cambio de contraseña" },
{"Non hai inserito correttamente tutti i dati per la registrazione","No has introducido todos los datos de registro correctamente" },
{"Recupera Password","Recuperar Contraseña" },
{"Errore durante l'aggiornamento","Error durante la actualización" },
{"Errore. Utente già presente.","Error. Usuario ya presente." },
{"Impossibile effettuare l'accesso. Controllare le credenziali inserite o riprovare più tardi.","No se pudo iniciar sesión. Verifique las credenciales ingresadas o intente nuevamente más tarde" },
{"Errore del servizio. Riprovare più tardi.", "Error de servicio. Vuelva a intentarlo más tarde" },
{"Per modificare la tua password inserisci qui la nuova e ripetila in seguito","Para cambiar su contraseña, ingrese la nueva contraseña aquí y repítala más tarde" }
            };
            return lang;
        }
        // Reached only for a code other than "it", "en" or "es", and returns the empty table
        // created above.
        return lang;
    }

}
