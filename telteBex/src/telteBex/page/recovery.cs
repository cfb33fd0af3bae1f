/*
 * Password recovery page that talks to the backend through exec calls named user.recovery and
 * user.recoverycode. The email is read again from the recovery form each time it is needed. The
 * send-recovery step asks the backend to mail a code, and a submit, once the view allows step 2,
 * sends the email together with that code. Each call names its own result handler, and both
 * handlers hide the loading view in isSuccess before reading the reply; a correct code moves the
 * view to send_recovery_step_2.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using telteBex.components;

namespace telteBex.page
{
    //password recovery in steps: email, mailed code, done
    public class recovery : SimplePage
    {
        public recovery()
        {
            initPageView("recovery", LangApp.l("Password Dimenticata?"), "base");
        }

        BaseRecoveryView recoveryView()
        {
            return (BaseRecoveryView)vp.getElement("RecoveryView");
        }

        string email()
        {
            return recoveryView().form_view.formValues()["email"]?.ToString() ?? "";
        }

        /// <summary>
        /// The request is
        /// {"param":{"name":"user.&lt;name&gt;","params":"0"},"post":{"__ContentJson":"&lt;data as
        /// JSON text&gt;"}}, so the data travels as a string rather than a nested object.
        /// _didResults and "didErrorLoadData" are given by name and must match methods of this
        /// page.
        /// </summary>
        void sendUserAction(string _name, JObject _data, string _didResults)
        {
            loadData("exec", new JObject(
                new JProperty("param", new JObject(new JProperty("name", "user." + _name), new JProperty("params", "0"))),
                new JProperty("post", new JObject(new JProperty("__ContentJson", _data.ToString())))
            ), true, _didResults, "didErrorLoadData");
        }

        public void BaseRecoveryView_sendRecoveryStep(Dictionary<String, object> args)
        {
            sendUserAction("recovery", new JObject(new JProperty("email", email())), "didLoadDataRecovery");
        }

        public void BaseRecoveryView_didSubmit(Dictionary<String, object> args)
        {
            // When the view does not allow step 2, nothing is sent.
            if (!recoveryView().canGoOnStep(2))
            {
                return;
            }
            Dictionary<String, object> data = (Dictionary<String, object>)args["data"];
            // The code comes from the submitted sms_code field, while the email is read from the
            // form.
            sendUserAction("recoverycode", new JObject(new JProperty("email", email()), new JProperty("code", data["sms_code"])), "didLoadDataCode");
        }

        public async void BaseRecoveryView_BaseFormView_BaseButtonView_Click(Dictionary<String, object> args)
        {
            // Any button of the form pops this page.
            await popPage();
        }

        bool isSuccess(Dictionary<string, object> dict)
        {
            // The loading view is hidden before the reply is checked, so it goes away on failure
            // as well.
            vp.LoadingView(false);
            var result = WServiceApp.getResultObj(Utils.jsonData(dict["data"].ToString()));
            return result.ContainsKey("success") && (string)result["success"] == "True";
        }

        public void didLoadDataRecovery(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            // A successful reply needs no further action; only a failure is reported.
            if (!isSuccess(dict))
            {
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non è stato possibile completare l'operazione"));
            }
        }

        public void didLoadDataCode(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            if (!isSuccess(dict))
            {
                // With a wrong code the view stays on its current step.
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non hai insertito correttamente il codice di verifica"));
                return;
            }
            recoveryView().goOnStep("send_recovery_step_2");
        }

        public override void didErrorLoadData(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            base.didErrorLoadData(dict, info);
            Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non è stato possibile completare l'operazione"));
        }
    }
}
