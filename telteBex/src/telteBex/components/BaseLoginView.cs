/*
 * Builds a login screen with a logo, welcome text, and Facebook and email login buttons. It also
 * holds an email/password form and recovery and sign-up buttons, all three of which start hidden.
 * buildData configures each child by calling setDelegate and then buildData, and stacks them in
 * one vertical StackLayout. When the "AbsBg" parameter is true, it layers that stack over a
 * full-screen background image. Only the form's submit is passed on to this view's delegate
 * through onEvtData. Button clicks are only logged, and this class never calls Show on the hidden
 * controls.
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
    public class BaseLoginView : BaseView
    {
        /// <summary>
        /// Read from the "AbsBg" parameter in buildData. When false, the plain stack becomes
        /// Content.
        /// </summary>
        public bool absBg = false;
        /// <summary>
        /// The child views are public fields created with the instance and configured in buildData,
        /// so code holding this view can reach them, for example to show the hidden form.
        /// </summary>
        public BaseImage imageLogo = new BaseImage();
        public BaseLabel welcomeLb = new BaseLabel();
        public BaseLabel welcomeTextLb = new BaseLabel();
        public BaseButtonView fb_button = new BaseButtonView();
        public BaseButtonView mail_button = new BaseButtonView();
        public BaseFormView form_view = new BaseFormView();
        public BaseButtonView recovery_button = new BaseButtonView();
        public BaseButtonView signin_button = new BaseButtonView();
        /// <summary>
        /// Replaced by a new StackLayout in buildData; the instance created here is dropped then.
        /// </summary>
        public StackLayout stl = new StackLayout();
        /// <summary>
        /// Replaced by the background image only when absBg is true.
        /// </summary>
        public Image bg = new Image();
        private List<Dictionary<string, object>> _dictForms = new List<Dictionary<string, object>>();
        public BaseLoginView() : base()
        {
            _Name = "BaseLoginView";
        }
        public BaseLoginView(object _del) : base(_del)
        {
			_Name = "BaseLoginView";
		}
        /// <summary>
        /// Builds three entries on each call, none of them in a group: a required email input with
        /// the email keyboard, a required password input, and a submit button styled buttonSubmit.
        /// It replaces any earlier list.
        /// </summary>
        public List<Dictionary<string,object>> getDictForms()
        {
            _dictForms = new List<Dictionary<string,object>>();
            _dictForms.Add(new Dictionary<string, object>() {
                        { "Component",  "BaseInputView" },
                        { "Key", "email"},
                        { "Label", "Email" },
                        { "Delegate", "this" },
                        { "Tag", "email_input" },
                        { "Placeholder", "Email" },
                        { "Keyboard", "email" },
                        { "IsEmail", true },
                        { "IsRequired", true }
                    });
            _dictForms.Add(new Dictionary<string, object>()
            {
                        { "Component", "BaseInputView" },
                        { "Key", "password"},
                        { "Label", "Password" },
                        { "Delegate", "this" },
                        { "Tag", "password_input" },
                        { "Placeholder", "Password" },
                        { "IsPassword", true },
                        { "IsEmail", true },
                        { "IsRequired", true }
                    });
            _dictForms.Add(new Dictionary<string, object>()
            {
                        { "Component", "BaseButtonView" },
                        { "Key", "send" },
                        { "Delegate", "this" },
                        { "Tag", "send_registration_button"},
                        { "Text", "INVIA"},
                        { "ClassStyle", "buttonSubmit"},
                        { "IsSubmit", true }
                    });
            return _dictForms;
        }
        /// <summary>
        /// Each child is given this view as its delegate before its own buildData runs, and the
        /// children are then stacked in a fixed order.
        /// </summary>
        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);
            Utils.print_r("BaseLoginView.buildData",parameters);
            // With no "AbsBg" key, absBg keeps its current value. A non-bool value makes the cast
            // throw InvalidCastException.
            if(parameters.ContainsKey("AbsBg"))
                this.absBg = (bool)parameters["AbsBg"];

            this.imageLogo.setDelegate(this);
            // Width and Height of 240 with AspectFit keep the whole logo inside a 240 by 240 box.
            // The bottom margin of 120 spaces it from the payoff label that follows it in the
            // stack.
            this.imageLogo.buildData(new Dictionary<string, object>()
            {
                {"Image" , Define.logoD},
                {"ImageDark", Define.icon},
                {"Width" , 240f},
                {"Height" , 240f},
                {"Aspect",Aspect.AspectFit},
                {"BackgroundColor","#eeeeee"},
                {"Style", new Dictionary<string, object>() { { "Margin", new Thickness(0,20,0,120) } } }
            });


            this.welcomeLb.setDelegate(this);
            this.welcomeLb.buildData(new Dictionary<string, object>() {
                {"Tag", "welcomeLb" },
                {"Text", "Welcome to"},
                {"ClassStyle", "labelWelcome"},
                {"TextSize",28f },
                {"TextAlign",TextAlignment.Center },
            });
            // Sets the built label's margins to 20 left and right and 50 on top, with none below,
            // which pushes the heading down from the top edge.
            welcomeLb.Content.Margin = new Thickness(20, 50, 20, 0);
            this.welcomeTextLb.setDelegate(this);
            this.welcomeTextLb.buildData(new Dictionary<string, object>() {
                {"Tag", "welcomeTextLb" },
                {"Text", Define.payoff},
                {"ClassStyle", "labelWelcome"},
                {"TextSize", 16f },
                {"TextAlign",TextAlignment.Center },
            });
            mail_button.setDelegate(this);
            mail_button.buildData(new Dictionary<string, object>() {
                { "Tag","mail_button" },
                { "Text", "ACCEDI TRAMITE EMAIL" },
                { "ClassStyle","buttonSubmit" },
                { "Style", new Dictionary<string, object>() { { "Margin", new Thickness(20,10,20,0) } } }
                        });
            fb_button.setDelegate(this);
            fb_button.buildData(new Dictionary<string, object>() {
                { "Tag","fb_button" },
                { "Text", "ACCEDI TRAMITE FACEBOOK" },
                { "ClassStyle","buttonSubmit" },
                { "Style", new Dictionary<string, object>() { { "Margin", new Thickness(20,10,20,0) } } }
                        }); 
            // The delegate is set before setFormElement and buildElemsAndForm, the same order the
            // other views use, so the form's submit arrives in BaseFormView_didSubmit.
            form_view.setDelegate(this);
            
            form_view.setFormElement(getDictForms());

            form_view.buildElemsAndForm();
            
            recovery_button.setDelegate(this);
            recovery_button.buildData(new Dictionary<string, object>() {
                { "Tag","recovery_button" },
                { "Text", "Password Dimenticata?" },
                { "ClassStyle","buttonSimple" },
                { "Style", new Dictionary<string, object>() { { "Margin", new Thickness(20,0,20,0) } } }
                        });
            signin_button.setDelegate(this);
            signin_button.buildData(new Dictionary<string, object>() {
                { "Tag","signin_button" },
                { "Text", "ISCRIVITI" },
                { "Label", "Non sei ancora iscritto?" },
                { "Style", new Dictionary<string, object>() { { "Margin", new Thickness(20,10,20,0) } } }
                        });

            // The child order is the on-screen order from top to bottom: heading, logo, payoff,
            // Facebook button, email button, form, recovery button, sign-up button.
            this.stl = new StackLayout() {
                Children = {
                    this.welcomeLb,
                    this.imageLogo,
                    this.welcomeTextLb,
                    this.fb_button,
                    this.mail_button,
                    this.form_view,
                    this.recovery_button,
                    this.signin_button
                },

            };

            // Hidden after being added, so these controls keep their place in the stack. At first
            // only the welcome section and the two login buttons show.
            form_view.Hide();
            recovery_button.Hide();
            signin_button.Hide();
            if (absBg)
            {
                bg = new Image()
                {
                    Source = ImageSource.FromFile(Define.loginBG),
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = 0,
                };

                // Proportional bounds of (0,0,1,1) with AbsoluteLayoutFlags.All make the image
                // cover its whole parent. The same pair is set on sec and absLayout so each layer
                // fills its container.
                AbsoluteLayout.SetLayoutBounds(bg, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(bg, AbsoluteLayoutFlags.All);

                var sec = new AbsoluteLayout()
                {
                    Children = {
                        this.stl
                    },
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                AbsoluteLayout.SetLayoutBounds(sec, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(sec, AbsoluteLayoutFlags.All);
                // bg is added before sec, so the stack is drawn on top of the background image.
                var absLayout = new AbsoluteLayout()
                {
                    Children = {
                        this.bg,
                        sec
                    },
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                AbsoluteLayout.SetLayoutBounds(absLayout, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(absLayout, AbsoluteLayoutFlags.All);

                Content = absLayout;
            }
            else
            {
                // Without a background, the stack itself is the content.
                Content = this.stl;
            }
        }
        public override void setValues(Dictionary<string, object> args)
        {
            form_view.setValues(args);
        }
        public override void setValue(object val)
        {
        }
        /// <summary>
        /// Logs the submitted form data and raises it again as "didSubmit" to this view's delegate.
        /// </summary>
        public void BaseFormView_didSubmit(Dictionary<string, object> args)
        {
            Utils.print_r("BaseFormView_didSubmit (BaseLoginView)", args);
            onEvtData("didSubmit", args);
		}
        /// <summary>
        /// Only logs the click; no event is raised.
        /// </summary>
        public void BaseButtonView_Click(Dictionary<string, object> args)
        {
            Utils.print_r("ButtonView_Click (BaseLoginView)", args);


        }
    }
}
