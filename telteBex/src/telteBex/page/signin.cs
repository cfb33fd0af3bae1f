/*
 * Registration page that sends the sign-up data, resends the mailed code or verifies it, through
 * exec calls named user.signin, user.resendcode and user.verifycode. sendRegistrationStep picks
 * the call from args["tag"], and a submit verifies the code once the view allows step 3. Each call
 * names its own result handler, and isSuccess hides the loading view before reading the reply. A
 * failed sign-up sends the view back to the data step, and a verified code logs the user in
 * through LoginApp and moves the view to the welcome step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using telteBex.components;
using Xamarin.Forms;

namespace telteBex.page
{
    //registration in steps: data and consents, mailed code, welcome
    public class signin : SimplePage
    {
        public signin()
        {
            initPageView("signin", LangApp.l("Registrazione"), "base");
        }

        BaseSignInView signInView()
        {
            return (BaseSignInView)vp.getElement("SignInView");
        }

        string email()
        {
            return signInView().form_view.formValues()["email"]?.ToString() ?? "";
        }

        /// <summary>
        /// Same request shape as in recovery: the data object is sent as JSON text in
        /// __ContentJson, and handler names must match methods of this page.
        /// </summary>
        void sendUserAction(string _name, JObject _data, string _didResults)
        {
            loadData("exec", new JObject(
                new JProperty("param", new JObject(new JProperty("name", "user." + _name), new JProperty("params", "0"))),
                new JProperty("post", new JObject(new JProperty("__ContentJson", _data.ToString())))
            ), true, _didResults, "didErrorLoadData");
        }

        public void BaseSignInView_sendRegistrationStep(Dictionary<String, object> args)
        {
            // "data" is read for every tag, so args must contain it even for resendCode.
            Dictionary<String, object> data = (Dictionary<String, object>)args["data"];
            // A tag other than these two sends nothing.
            if (args["tag"]?.ToString() == "resendCode")
            {
                sendUserAction("resendcode", new JObject(new JProperty("email", email())), "didLoadDataResend");
            }
            else if (args["tag"]?.ToString() == "send_registration_step_1")
            {
                // The fields are copied as given into a "user" object, for example
                // {"user":{"name":…,"lastname":…,…,"newsletter":…}}; if any key is missing from
                // data, the indexer throws before anything is sent.
                sendUserAction("signin", new JObject(new JProperty("user", new JObject(
                    new JProperty("name", data["name"]),
                    new JProperty("lastname", data["lastname"]),
                    new JProperty("email", data["email"]),
                    new JProperty("password", data["password"]),
                    new JProperty("privacy", data["privacy"]),
                    new JProperty("eula", data["eula"]),
                    new JProperty("newsletter", data["newsletter"])
                ))), "didLoadDataSignin");
            }
        }

        public void BaseSignInView_didSubmit(Dictionary<String, object> args)
        {
            // When the view does not allow step 3, nothing is sent.
            if (!signInView().canGoOnStep(3))
            {
                return;
            }
            Dictionary<String, object> data = (Dictionary<String, object>)args["data"];
            sendUserAction("verifycode", new JObject(new JProperty("email", email()), new JProperty("code", data["sms_code"])), "didLoadDataVerify");
        }

        public void BaseSignInView_BaseFormView_CheckboxView_LabelClick(Dictionary<String, object> args)
        {
            string tag = args["tag"]?.ToString();
            // privacy_checkbox opens PRIVACY_URL, eula_checkbox opens TERMS_URL, and any other tag
            // falls through to NEWSLETTER_URL.
            string url = tag == "privacy_checkbox" ? Define.PRIVACY_URL : tag == "eula_checkbox" ? Define.TERMS_URL : Define.NEWSLETTER_URL;
            Device.OpenUri(new Uri(url));
        }

        public void BaseSignInView_BaseFormView_BaseButtonView_Click(Dictionary<String, object> args)
        {
            // Any button of the form, such as the one on the welcome step, replaces the app's main
            // page.
            Application.Current.MainPage = Define.getMainView();
        }

        bool isSuccess(Dictionary<string, object> dict, out Dictionary<string, object> result)
        {
            vp.LoadingView(false);
            // The parsed result is handed out so that didLoadDataVerify can read isLogin, id,
            // token and User from it.
            result = WServiceApp.getResultObj(Utils.jsonData(dict["data"].ToString()));
            return result.ContainsKey("success") && (string)result["success"] == "True";
        }

        public void didLoadDataSignin(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            if (!isSuccess(dict, out _))
            {
                //back to the data step
                signInView()._step = 1;
                signInView().goOnStep("send_registration_step_0");
                // The backend's own error text is shown when it is not empty; otherwise a generic
                // message is shown.
                string message = WServiceApp.errorMessage(Utils.jsonData(dict["data"].ToString()));
                Utils.viewAlert(this, LangApp.l("Attenzione"), message != "" ? message : LangApp.l("Non è stato possibile completare l'operazione"));
            }
        }

        public void didLoadDataResend(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            if (!isSuccess(dict, out _))
            {
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non è stato possibile completare l'operazione"));
            }
        }

        public void didLoadDataVerify(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            // A reply with "success" alone is not enough: isLogin must also read "True".
            if (!isSuccess(dict, out Dictionary<string, object> result) || result["isLogin"]?.ToString() != "True")
            {
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non hai insertito correttamente il codice di verifica"));
                return;
            }
            // The id goes through getInt, so a non-numeric id becomes 0; login happens before the
            // welcome step is shown.
            LoginApp.GetLoginApp().login(true, Utils.getInt(result["id"]), (string)result["token"], result["User"]);
            signInView().goOnStep("send_registration_step_3");
        }

        public override void didErrorLoadData(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            base.didErrorLoadData(dict, info);
            // Every failing call on this page ends in the same generic alert.
            Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non è stato possibile completare l'operazione"));
        }
    }
}
