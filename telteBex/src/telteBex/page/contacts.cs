/*
 * Sends the contact form to the backend as a post on the entity "notice" and reports the outcome
 * with an alert. The submit handler checks the form's validity before building the request, and
 * didLoadData and didErrorLoadData each call the base page first and then show the result.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace telteBex.page
{
    //contact us: type and message sent to the backend
    public class contacts : SimplePage
    {
        public contacts()
        {
            initPageView("contacts", LangApp.l("Contattaci"), "base");
        }

        public void BaseContactView_didSubmit(Dictionary<String, object> args)
        {
            // args must hold "isValid" as a bool and "data" as a dictionary; a missing key or
            // another type throws.
            if (!(bool)args["isValid"])
            {
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non hai inserito correttamente tutti i dati"));
                return;
            }
            Dictionary<String, object> data = (Dictionary<String, object>)args["data"];
            // The request is {"param":{"entity":"notice"},"post":{"noticetype":…,"message":…}},
            // and a null field is sent as an empty string.
            loadData("post", new JObject(
                new JProperty("param", new JObject(new JProperty("entity", "notice"))),
                new JProperty("post", new JObject(
                    new JProperty("noticetype", data["noticetype"]?.ToString() ?? ""),
                    new JProperty("message", data["message"]?.ToString() ?? "")
                ))
            ), true);
        }

        public override void didLoadData(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            base.didLoadData(dict, info);
            var data = WServiceApp.getResultObj(Utils.jsonData(dict["data"].ToString()));
            // The message counts as sent only when the result has "success" equal to the text
            // "True"; a missing key shows the failure alert.
            if (data.ContainsKey("success") && (string)data["success"] == "True")
            {
                ((components.BaseContactView)vp.getElement("BaseContactView")).form_view.setValues(new Dictionary<string, object>() { { "message", "" } });
                Utils.viewAlert(this, LangApp.l("Info"), LangApp.l("Messaggio inviato correttamente"));
            }
            else
            {
                Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non è stato possibile completare l'operazione"));
            }
        }

        public override void didErrorLoadData(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            base.didErrorLoadData(dict, info);
            Utils.viewAlert(this, LangApp.l("Attenzione"), LangApp.l("Non è stato possibile completare l'operazione"));
        }
    }
}
