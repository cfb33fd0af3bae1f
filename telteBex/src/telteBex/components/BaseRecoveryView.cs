/*
 * Runs a three-step password recovery flow inside one BaseFormView. Step 1 asks for the email,
 * step 2 for the emailed code, and step 3 shows success with a login button. All steps are
 * declared up front as groups, with Step2 and Step3 hidden, and the form's button clicks arrive in
 * BaseFormView_ButtonView_Click. That handler checks the current step's field with canGoOnStep,
 * moves forward with goOnStep, which updates _step and toggles group visibility, and then reports
 * the form data, validation errors and step to this view's delegate through onEvtData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XamEffects;
using DLToolkit.Forms.Controls;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Net.Http;
using Plugin.Settings;
namespace telteBex.components
{
    public class BaseRecoveryView : BaseView
    {
        private List<Dictionary<string, object>> _dictForms = new List<Dictionary<string, object>>();
        public BaseFormView form_view = new BaseFormView();
        private BaseButtonView recovery_button = new BaseButtonView();
        private BaseButtonView signin_button = new BaseButtonView();
        /// <summary>
        /// The current step, from 1 to 3. Only goOnStep advances it, and it is sent with each
        /// "sendRecoveryStep" event.
        /// </summary>
        public int _step = 1;
        public BaseRecoveryView() : base()
        {
            _Name = "BaseRecoveryView";
        }
        public BaseRecoveryView(object _del) : base(_del)
        {
			_Name = "BaseRecoveryView";
        }
        /// <summary>
        /// Declares the whole flow on every call. Each step's group entry comes before the entries
        /// that name it in "Group". Step1 is visible by default, while Step2 and Step3 start with
        /// IsVisible false. The "Key" values email and sms_code are the names canGoOnStep looks for
        /// among the validation errors. The button "Tag" values are what the click handler and
        /// goOnStep compare against.
        /// </summary>
        public List<Dictionary<string, object>> getDictForms()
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
                        { "Text","Inserisci qui la tua mail" },
                        { "ClassStyle","labelHeader" },
                        { "TextSize",14f },
                        { "Group","Step1" }
                    },
                new Dictionary<string, object>
                {
                    { "Component", "BaseInputView" },
                    { "Key", "email"},
                    { "Label", "Email" },
                    { "Delegate", "this" },
                    { "Tag", "email_input" },
                    { "Placeholder", "Email" },
                    { "Keyboard", "email" },
                    { "IsEmail", true },
                    { "IsRequired", true },
                    { "Group", "Step1" },
                },
                new Dictionary<string, object>()
                {
                    { "Component","BaseLabel" },
                    { "Text","1/2" },
                    { "ClassStyle","labelStepSignIn" },
                    { "TextSize",10f },
                    { "TextAlign",TextAlignment.Center},
                    { "Group","Step1" }
                },
                new Dictionary<string, object>()
                {
                    { "Component","BaseButtonView" },
                    { "Key","step_1" },
                    { "Delegate","this" },
                    { "Tag","send_recovery_step_1" },
                    { "Text","AVANTI" },
                    { "Group","Step1" }
                },
                new Dictionary<string, object>()
                    {
                        { "Component","Group" },
                        { "Name","Step2" },
                        { "Type","StackLayout" },
                        { "Padding",0f },
                        { "IsVisible",false },
                        {"Wrap",FlexWrap.Wrap },
                        {"Direction",FlexDirection.Row}
                    },
                new Dictionary<string, object>()
                    {
                        { "Component","BaseLabel" },
                        { "Text","Inserisci qui il codice di verifica che ti è stato inviato tramite email" },
                        { "ClassStyle","labelHeader" },
                        { "TextSize",14.0f },
                        { "Group","Step2" }
                    },
                new Dictionary<string, object>
                    {
                        { "Component", "BaseInputView" },
                        { "Key", "sms_code"},
                        { "Delegate", "this" },
                        { "Label", "Codice" },
                        { "Tag", "sms_code_input" },
                        { "Placeholder", "1234" },
                        { "IsRequired", true },
                        { "IsValidable", true },
                        { "Group", "Step2" },
                    },
                new Dictionary<string, object>()
                {
                    { "Component","BaseLabel" },
                    { "Text","2/2" },
                    { "ClassStyle","labelStepSignIn" },
                    { "TextSize",10f },
                    { "TextAlign",TextAlignment.Center},
                    { "Group","Step2" }
                },
                new Dictionary<string, object>()
                    {
                        { "Component","BaseButtonView" },
                        { "Key","resendCode" },
                        { "Delegate","this" },
                        { "Tag","resendCode" },
                        { "Text","Reinvia il codice" },
                        { "Group","Step2" }
                    },
                new Dictionary<string, object>()
                    {
                        { "Component","BaseButtonView" },
                        { "Key","step_2" },
                        { "Delegate","this" },
                        { "Tag","send_recovery_step_2" },
                        { "Text","INVIA" },
                        { "Group","Step2" },
                        { "IsSubmit", true }
                    },
                new Dictionary<string, object>()
                    {
                        { "Component","Group" },
                        { "Name","Step3" },
                        { "Type","StackLayout" },
                        { "Padding",0f },
                        { "IsVisible",false },
                        {"Wrap",FlexWrap.Wrap },
                        {"Direction",FlexDirection.Row}
                    },
                new Dictionary<string, object>()
                    {
                        {"Component","BaseImage" },
                        {"Image",Define.logoD }
                    },
                new Dictionary<string, object>()
                    {
                        { "Component","BaseLabel" },
                        { "Text","Ok!" },
                        { "ClassStyle","labelHeader" },
                        { "TextSize",30f },
                        { "Group","Step3" },
                        { "TextAlign",TextAlignment.Center }
                    },
                new Dictionary<string, object>()
                    {
                        { "Component","BaseLabel" },
                        { "Text","Password resettata con successo" },
                        { "ClassStyle","labelHeader" },
                        { "TextSize",14f },
                        { "TextAlign",TextAlignment.Center},
                        { "Group","Step3" }
                    },
                new Dictionary<string, object>
                {
                    { "Component", "BaseButtonView" },
                    { "Key", "step_3" },
                    { "Delegate", "this" },
                    { "Tag", "send_recovery_step_3" },
                    { "Text", "LOGIN" },
                    { "Group", "Step3" }
                },
            };
            return _dictForms;
        }
        /// <summary>
        /// Follows the same order as the other views: base data, then delegate, form elements and
        /// build, then one StackLayout wrapping the form as Content.
        /// </summary>
        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);
            form_view.setDelegate(this);

            form_view.setFormElement(getDictForms());
            form_view.buildElemsAndForm();
            var sl = new StackLayout
            {
                Children = {
                    this.form_view
                }
            };
            Content = sl;

        }
        public override void setValues(Dictionary<string, object> args)
        {
            form_view.setValues(args);
        }
        public override void setValue(object val)
        {
        }
        /// <summary>
        /// Logs the submitted data and raises it again as "didSubmit" through onEvtData.
        /// </summary>
        public void BaseFormView_didSubmit(Dictionary<string, object> args)
        {
            Utils.print_r("BaseFormView_didSubmit",args);
            onEvtData("didSubmit", args);
        }
        /// <summary>
        /// Only logs; step handling happens in BaseFormView_ButtonView_Click.
        /// </summary>
        public void ButtonView_onClick(Dictionary<string, object> args)
        {
            Utils.print_r("ButtonView_Click",args);


        }
        /// <summary>
        /// Routes each click by its "tag" entry and does nothing when there is none.
        /// "send_recovery_step_3" is passed on unchanged as "BaseFormView_BaseButtonView_Click".
        /// Any other tag adds data, errors and step to args, changing the caller's dictionary in
        /// place.
        /// </summary>
        public void BaseFormView_ButtonView_Click(Dictionary<string, object> args)
        {
            Utils.print_r("BaseButtonView_Click_2",args);
            object _tag;
            if(args.TryGetValue("tag",out _tag))
            {
                if (_tag.ToString() == "send_recovery_step_3")
                {
                    onEvtData("BaseFormView_BaseButtonView_Click", args);
                }
                else
                {
                    if (_tag.ToString() == "resendCode")
                    {
                        // A resend skips validation and keeps the current step. The error map is
                        // passed along as it is.
                        var data = form_view.formValues();
                        var errors = form_view.errorValidationFormFields();
                        args["data"] = data;
                        args["errors"] = errors;
                        args["step"] = _step;
                        onEvtData("sendRecoveryStep", args);
                    }
                    else
                    {
                        // The current step is validated, but goOnStep acts on the tag. For
                        // example, on step 1 with a valid email, tapping send_recovery_step_1
                        // passes canGoOnStep(1), goOnStep sets _step to 2 and shows Step2, and the
                        // event carries step 2. If the email field has an error, an alert shows
                        // and no event is raised.
                        if (canGoOnStep(_step))
                        {
                            goOnStep(_tag.ToString());
                            var data = form_view.formValues();
                            var errors = form_view.errorValidationFormFields();
                            args["data"] = data;
                            args["errors"] = errors;
                            args["step"] = _step;
                            onEvtData("sendRecoveryStep", args);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only the two advancing tags change anything. Step 1's tag sets _step to 2 and shows only
        /// Step2; step 2's tag sets _step to 3 and shows only Step3. Other tags leave the state
        /// unchanged. Each group is cast to StackLayout to match the type its group entry declares,
        /// and the cast throws if getGroupElement returns another type.
        /// </summary>
        public void goOnStep(string tag)
        {
            if(tag == "send_recovery_step_1")
            {
                _step = 2;
                ((StackLayout)form_view.getGroupElement("Step1")).IsVisible = false;
                ((StackLayout)form_view.getGroupElement("Step2")).IsVisible = true;
                ((StackLayout)form_view.getGroupElement("Step3")).IsVisible = false;
            }
            else
            {
                if(tag == "send_recovery_step_2")
                {
                    _step = 3;
                    ((StackLayout)form_view.getGroupElement("Step1")).IsVisible = false;
				    ((StackLayout)form_view.getGroupElement("Step2")).IsVisible = false;
                    ((StackLayout)form_view.getGroupElement("Step3")).IsVisible = true;
                }
            }
        }
        /// <summary>
        /// Checks only the field of the given step. An "email" error blocks step 1 and an
        /// "sms_code" error blocks step 2, each with a localized alert. Any other step, and errors
        /// on other fields, return true. The alert casts _delegate to ContentPage, so the delegate
        /// must be a ContentPage whenever validation fails.
        /// </summary>
        public Boolean canGoOnStep(int step)
        {
            // The form data is read here only for logging; the decision uses the error map alone.
            var data = form_view.formValues();
			var errors = form_view.errorValidationFormFields();
            Utils.print_r("canGoOnStep.data",data);
            Utils.print_r("canGoOnStep.errors",errors);
            if (step == 1)
            {
                if(errors.ContainsKey("email"))
                {
                    Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("Completa il campo email correttamente prima di proseguire"));
                    return false;
                }
            }else
            {
                if(step == 2)
                {
                    if(errors.ContainsKey("sms_code"))
                    {
                        Utils.viewAlert((ContentPage)_delegate, LangApp.l("Attenzione"), LangApp.l("Non hai insertito correttamente il codice di verifica"));
                        return false;
                    }
                }
            }
            return true;
        }
        
    }
}
