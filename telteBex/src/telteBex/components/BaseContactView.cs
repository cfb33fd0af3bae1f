/*
 * Builds a one-step form that either reports a user or requests contact, hands it to an embedded
 * BaseFormView, and passes the form's submit on to this view's delegate. buildData must run first:
 * it reads the isNoticeUser flag from its parameters, and that flag decides which descriptor list
 * getDictForms returns before the form is built. After that, setValues pushes values into the same
 * form. Each handler named after a form event logs its arguments, and only the submit handler
 * passes them on through onEvtData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XamEffects;
using DLToolkit.Forms.Controls;
using OneSignalSDK.Xamarin;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Net.Http;
using Plugin.Settings;
namespace telteBex.components
{
    /// <summary>
    /// One BaseFormView is its only child, and the isNoticeUser flag decides the header text.
    /// </summary>
    public class BaseContactView : BaseView
    {
        /// <summary>
        /// Set only in buildData from the "isNoticeUser" parameter. It stays false when the key is
        /// absent, which selects the contact-request branch.
        /// </summary>
        private bool isNoticeUser;
        /// <summary>
        /// Public so code holding this view can reach the form once buildData has filled it from
        /// getDictForms and placed it as the only child of the content stack.
        /// </summary>
        public BaseFormView form_view = new BaseFormView();
        /// <summary>
        /// Replaced on every getDictForms call, so it holds the last list handed to the form.
        /// </summary>
        private List<Dictionary<string, object>> _dictForms = new List<Dictionary<string, object>>();
        public BaseContactView() : base()
        {
            _Name = "BaseContactView";
        }
        public BaseContactView(object _del) : base(_del)
        {
			_Name = "BaseContactView";
        }
        /// <summary>
        /// Returns a new list on each call. Both branches declare the same Step1 group: a header
        /// label, a required type picker, a required multi-line message input and a submit button.
        /// They differ only in the header text: "Segnalazione su utente" when isNoticeUser is true,
        /// "Richiesta di contatto" otherwise. An entry joins the group when its "Group" value
        /// matches the group's "Name".
        /// </summary>
        public List<Dictionary<string, object>> getDictForms()
        {
            if (isNoticeUser)
            {
                // Each picker item joins a value and a localized label with '|'. The picker's
                // initial "Value" of "1" matches the prefix of the first item, "info".
                _dictForms = new List<Dictionary<string, object>>()
                {
                    new Dictionary<string, object>()
                    {
                        { "Component","Group" },
                        { "Name","Step1" },
                        { "Type","StackLayout" },
                        { "Padding",0f }
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component","BaseLabel" },
                        { "Text",LangApp.l("Segnalazione su utente") },
                        { "ClassStyle","labelHeader" },
                        { "Group","Step1" },
                        { "TextSize",20f },
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component", "BasePickerView" },
                        { "Key", "noticetype"},
                        { "Delegate", "this" },
                        { "Label", LangApp.l("Tipo di segnalazione") },
                        { "Tag", "noticetype" },
                        { "Placeholder", "..." },
                        { "PickerType", "picker" },
                        { "Group","Step1" },
                        { "IsRequired",true },
                        { "IsValidable",false },
                        { "Value","1" },
                        { "Items", new List<string>()
                            { "1|" + LangApp.l("info"),
                                        "2|" + LangApp.l("pubblicità"),
                                        "3|" + LangApp.l("problemi sull'app"),
                                        "8|" + LangApp.l("Altro")
                            }
                        }
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component","BaseInputView" },
                        { "Key","message" },
                        { "Label",LangApp.l("Messaggio") },
                        { "Delegate","this" },
                        { "Tag","msg_input" },
                        { "Placeholder",LangApp.l("testo ...") },
                        { "IsTextarea",true },
                        { "IsRequired",true },
                        { "Group","Step1" },
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component","BaseButtonView" },
                        { "Key","step_1" },
                        { "Delegate","this" },
                        { "Tag","send_recovery_step_1" },
                        { "Text",LangApp.l("INVIA") },
                        { "IsSubmit",true },
                        { "Group","Step1" },

                    }
                };
            }
            else
            {
                _dictForms = new List<Dictionary<string, object>>()
                {
                    new Dictionary<string, object>()
                    {
                        { "Component","Group" },
                        { "Name","Step1" },
                        { "Type","StackLayout" },
                        { "Padding",0f }
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component","BaseLabel" },
                        { "Text",LangApp.l("Richiesta di contatto") },
                        { "ClassStyle","labelHeader" },
                        { "Group","Step1" },
                        { "TextSize",20f },
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component", "BasePickerView" },
                        { "Key", "noticetype"},
                        { "Delegate", "this" },
                        { "Label", LangApp.l("Tipo di segnalazione") },
                        { "Tag", "noticetype" },
                        { "Placeholder", "..." },
                        { "PickerType", "picker" },
                        { "Group","Step1" },
                        { "IsRequired",true },
                        { "IsValidable",false },
                        { "Value","1" },
                        { "Items", new List<string>()
                            { "1|" + LangApp.l("info"),
                                        "2|" + LangApp.l("pubblicità"),
                                        "3|" + LangApp.l("problemi sull'app"),
                                        "8|" + LangApp.l("Altro")
                            }
                        }
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component","BaseInputView" },
                        { "Key","message" },
                        { "Label",LangApp.l("Messaggio") },
                        { "Delegate","this" },
                        { "Tag","msg_input" },
                        { "Placeholder",LangApp.l("testo ...") },
                        { "IsTextarea",true },
                        { "IsRequired",true },
                        { "Group","Step1" },
                    },
                    new Dictionary<string, object>()
                    {
                        { "Component","BaseButtonView" },
                        { "Key","step_1" },
                        { "Delegate","this" },
                        { "Tag","send_recovery_step_1" },
                        { "Text",LangApp.l("INVIA") },
                        { "IsSubmit",true },
                        { "Group","Step1" },

                    }
                };
            }
            return _dictForms;
        }
        /// <summary>
        /// Order matters here. baseData runs first. The flag is then read so that getDictForms
        /// picks the right branch. The delegate is set before the form is built so the form's
        /// events reach the handlers below.
        /// </summary>
        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);
            foreach (var parm in parameters)
            {
                if (parm.Key == "isNoticeUser")
                {
                    // The cast throws InvalidCastException if the "isNoticeUser" entry holds
                    // anything other than a bool.
                    isNoticeUser = (bool)parm.Value;
                }
            }
            form_view.setDelegate(this);
            form_view.setFormElement(getDictForms());
            form_view.buildElemsAndForm();
            // The new StackLayout replaces any earlier Content, so calling buildData again swaps
            // in a freshly built form.
            var sl = new StackLayout()
            {
                Children = {
                    this.form_view
                }
            };
            Content = sl;

        }
        /// <summary>
        /// Passes the values straight to the form that buildData built.
        /// </summary>
        public override void setValues(Dictionary<string, object> args)
        {
            form_view.setValues(args);
        }
        /// <summary>
        /// Does nothing; values reach this view only through setValues.
        /// </summary>
        public override void setValue(object val)
        {
        }
        /// <summary>
        /// Receives the form's submitted data, logs it, and raises it again as "didSubmit" through
        /// onEvtData so the owner of this view gets it.
        /// </summary>
        public void BaseFormView_didSubmit(Dictionary<string, object> args)
        {
            Utils.print_r("BaseFormView_didSubmit",args);
            onEvtData("didSubmit", args);
        }
        /// <summary>
        /// Only logs the click arguments; nothing is passed on.
        /// </summary>
        public void ButtonView_onClick(Dictionary<string, object> args)
        {
            Utils.print_r("ButtonView_Click",args);


        }
        /// <summary>
        /// Also only logs; unlike BaseRecoveryView, this view does not route button clicks by tag.
        /// </summary>
        public void BaseFormView_ButtonView_Click(Dictionary<string, object> args)
        {
            Utils.print_r("BaseButtonView_Click_2",args);
        }
    }
}
