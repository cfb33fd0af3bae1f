/*
 * Builds a user form as a list of element descriptions (string-keyed dictionaries) and shows it
 * through a BaseFormView inside a scroll view. buildData reads three flags from its parameters,
 * then calls getDictForms, which picks one of three layouts from those flags: a profile form, a
 * password-recovery form, or a preferences checklist. The form view gets this view as its delegate
 * and the element list, and only then is built, so the flags must be set before getDictForms runs.
 * The handler methods at the end log what the form sends, and forward submits and two button tags
 * through onEvtData.
 */
using DLToolkit.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Plugin.Media;

namespace telteBex.components
{
    /// <summary>
    /// View that owns one BaseFormView and decides its content. The three public flags are the only
    /// inputs that change which form is described.
    /// </summary>
    public class BaseUserView : BaseView {

        /// <summary>
        /// Set from the "isPreferences" parameter in buildData. When true, getDictForms builds the
        /// preferences layout whatever _isRecovery holds, because that layout is the final else
        /// branch.
        /// </summary>
        public bool _isPreferences = false;
        /// <summary>
        /// Set from the "isRecovery" parameter. It only matters while _isPreferences is false, and
        /// then it selects the two-password recovery layout.
        /// </summary>
        public bool _isRecovery = false;
        /// <summary>
        /// Set from the "isNewUser" parameter. It is only read in the profile layout, where it
        /// leaves out the email, personal-data and password-change entries.
        /// </summary>
        public bool _isNewUser = false;
        /// <summary>
        /// Holds the most recent list built by getDictForms. It starts empty, and each call
        /// replaces it rather than appending to it.
        /// </summary>
        List<Dictionary<string,object>> _dictForms = new List<Dictionary<string,object>>{                
        };
        /// <summary>
        /// Both flags start false, and while they are false the profile layout has no picture block
        /// and no description textarea.
        /// </summary>
        private bool usePicture = false;
        private bool useDescription = false;
        /// <summary>
        /// Created with the view and reused. buildData sets its delegate and elements and then
        /// builds it.
        /// </summary>
        public BaseFormView form_view = new BaseFormView();
        /// <summary>
        /// Wraps form_view so that a form taller than the screen can scroll.
        /// </summary>
        ScrollView _scrollView = new ScrollView();

        /// <summary>
        /// Passes a null delegate to the base constructor. _Name is set the same way in both
        /// constructors.
        /// </summary>
        public BaseUserView() : base(null)
		{
            this._Name = "BaseUserView";
        }

        /// <summary>
        /// Hands the given delegate to the base class, which is where onEvtData later sends events.
        /// </summary>
        public BaseUserView(object _del) : base(_del)
		{
            this._Name = "BaseUserView";
        }

        /// <summary>
        /// Stores in _dictForms and returns a fresh list of element descriptions. Each entry names
        /// its "Component", and most entries name a "Group" that refers to the "Step1" group
        /// declared first in every layout. The multiChildPicture list of six photo slots ("Value"
        /// "1" to "6") is created on every call, but it is only used when usePicture is true. With
        /// _isRecovery set and _isPreferences not set, the layout is the group, a header label,
        /// password and confirmation (both required, minimum 8) and a submit button tagged
        /// send_edit.
        /// </summary>
        public List<Dictionary<string,object>> getDictForms()
        {   
            //Se non sono settingsPage e non isRecovery prendo tutto

            List<Dictionary<string,object>> multiChildPicture = new List<Dictionary<string,object>>{
                new Dictionary<string,object>{
                    { "Image", "addphoto.png" },
                    { "Text", "picture1" },
                    { "Value", "1" },
                    { "ClassStyleImage", "buttomCircleImage" },
                    { "IsImageButton", true },
                },
                new Dictionary<string,object>{
                    { "Image", "addphoto.png" },
                    { "Text", "picture2" },
                    { "Value", "2" },
                    { "ClassStyleImage", "buttomCircleImage" },
                    { "IsImageButton", true },
                },
                new Dictionary<string,object>{
                    { "Image", "addphoto.png" },
                    { "Text", "picture3" },
                    { "Value", "3" },
                    { "ClassStyleImage", "buttomCircleImage" },
                    { "IsImageButton", true },
                },
                new Dictionary<string,object>{
                    { "Image", "addphoto.png" },
                    { "Text", "picture4" },
                    { "Value", "4" },
                    { "ClassStyleImage", "buttomCircleImage" },
                    { "IsImageButton", true },
                },
                new Dictionary<string,object>{
                    { "Image", "addphoto.png" },
                    { "Text", "picture5" },
                    { "Value", "5" },
                    { "ClassStyleImage", "buttomCircleImage" },
                    { "IsImageButton", true },
                },
                new Dictionary<string,object>{
                    { "Image", "addphoto.png" },
                    { "Text", "picture6" },
                    { "Value", "6" },
                    { "ClassStyleImage", "buttomCircleImage" },
                    { "IsImageButton", true },
                }
            };


            // Profile layout, used when neither _isPreferences nor _isRecovery is set. It starts
            // with the group, an avatar image, an upload button tagged "avatar", and the name and
            // lastname inputs, and the later steps append to these five entries.
            if (!_isPreferences && !_isRecovery)
            {
                // Assigning a new list here, instead of clearing the old one, means a repeated
                // call never carries entries over from an earlier layout.
                this._dictForms = new List<Dictionary<string,object>>{                    
                new Dictionary<string,object>{
                    { "Component", "Group" },
                    { "Name", "Step1" },
                    { "Type", "StackLayout" },
                    { "Padding", 10.0f },
                },
                new Dictionary<string,object>{
                    { "Component", "BaseImage" },
                    { "Key", "avatar_image" },
                    { "Tag", "avatar_image" },
                    { "Group", "Step1" },
                    { "Image", "image.png" },
                    { "BackgroundColor", "cccccc" },
                    { "Corner", 110.0f },
                    { "Width", 220.0f },
                    { "Height", 220.0f },
                    { "Position", "center" },
                    { "Style", new Dictionary<string,object>{
                        { "BackgroundColor", "cccccc" },
                        { "Margin", new Thickness(){
                            Bottom = 20,
                            Top = 20,
                            Left = 0,
                            Right = 0
                        }}
                    }}
                },               
                new Dictionary<string,object>{
                    { "Component", "BaseButtonView" },
                    { "Key", "avatar" },
                    { "Delegate", "this" },
                    { "Tag", "avatar" },
                    { "ClassStyle", "buttonSimple" },
                    { "Text", "CARICA FOTO" },
                    { "Group", "Step1" },
                    { "Style", new Dictionary<string,object>{
                        { "Margin", new Thickness(){
                            Bottom = 20,
                            Top = 20,
                            Left = 0,
                            Right = 0
                        }}
                    }}
                },
                new Dictionary<string,object>{
                    { "Component", "BaseInputView" },
                    { "Key", "name" },
                    { "Delegate", "this" },
                    { "Label", "Name" },
                    { "Tag", "name_input" },
                    { "Placeholder", "Nome" },
                    { "typesValidable", new List<string>{ "IsRequired" } },
                    { "IsValidable", true },
                    { "Group", "Step1" }
                },
                new Dictionary<string,object>{
                    { "Component", "BaseInputView" },
                    { "Key", "lastname" },
                    { "Delegate", "this" },
                    { "Label", "Lastname" },
                    { "Tag", "lastname_input" },
                    { "Placeholder", "Cognome" },
                    { "IsRequired", true },
                    { "IsValidable", true },
                    { "Group", "Step1" }
                },
                
                };


                // Existing users get email, gender, birthday, height and weight. Traced with
                // usePicture and useDescription false: a new user ends with 5 + 1 = 6 entries (the
                // submit button), while an existing user gets 5 + 5 + 3 (password block) + 1 = 14.
                if (!_isNewUser) {

                    // Email input with the email keyboard. "IsEmail" together with "IsRequired"
                    // and "IsValidable" asks the form to check the format as well as presence.
                    this._dictForms.Add(
                        new Dictionary<string,object>{
                            { "Component", "BaseInputView" },
                            { "Key", "email" },
                            { "Keyboard", "email" },
                            { "Delegate", "this" },
                            { "Label", "Email" },
                            { "Tag", "email_input" },
                            { "Placeholder", "nome.cognome@posta.example" },
                            { "IsEmail", true },
                            { "IsRequired", true },
                            { "IsValidable", true },
                            { "Group", "Step1" }
                        }
                    );

                    // Items are encoded as "value|label" strings, and the initial "Value" "1"
                    // matches the first item.
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BasePickerView" },
                        { "Key", "gender" },
                        { "Delegate", "this" },
                        { "Label", "Sesso" },
                        { "Tag", "gender" },
                        { "Placeholder", "sesso" },
                        { "PickerType", "picker" },
                        { "IsRequired", false },
                        { "IsValidable", false },                        
                        { "Value", "1" },
                        { "Items", new List<string>{
                            "1|Uomo",
                            "2|Donna",
                        }}
                    });

                    // Same BasePickerView component as gender, switched to a date picker through
                    // "PickerType" "date". It is not required, but it is still marked validable.
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BasePickerView" },
                        { "Key", "birthday" },
                        { "Delegate", "this" },
                        { "Label", "Data di Nascita" },
                        { "Tag", "birthday_input" },
                        { "Placeholder", "Birthday" },
                        { "PickerType", "date" },
                        { "IsRequired", false },
                        { "IsValidable", true },
                        { "Group", "Step1" }
                    });

                    // Numeric keyboard. The placeholders "180" and "70" are sample values shown in
                    // the empty field, not defaults.
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseInputView" },
                        { "Key", "height" },
                        { "Delegate", "this" },
                        { "Keyboard", "numeric" },
                        { "Label", "Altezza (cm)" },
                        { "Tag", "height_input" },
                        { "Placeholder", "180" },
                        { "IsRequired", true },
                        { "IsValidable", true },
                    });
                    // Weight input, configured the same way as height, with its own key and tag.
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseInputView" },
                        { "Key", "weight" },
                        { "Delegate", "this" },
                        { "Keyboard", "numeric" },
                        { "Label", "Peso (kg)" },
                        { "Tag", "weight_input" },
                        { "Placeholder", "70" },
                        { "IsRequired", true },
                        { "IsValidable", true }
                    });
                }

                // Optional multi-line description. It is appended after the personal data and
                // before any picture block.
                if (useDescription) {
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseInputView" },
                        { "Key", "description" },
                        { "Label", "Descrizione" },
                        { "Delegate", "this" },
                        { "Tag", "description" },
                        { "Placeholder", "..." },
                        { "IsTextarea", true },
                        { "Group", "Step1" }
                    });
                }

                // Adds a header label and then one image-button element whose "MultiChild" is the
                // six-slot multiChildPicture list. "MultiFlexOptions" passes the column and row
                // figures on to the form as given.
                if (usePicture) {
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseLabel" },
                        { "Text", "Aggiungi le tue foto qui di seguito" },
                        { "ClassStyle", "labelHeader" },
                        { "TextSize", 14.0f },
                        { "Group", "Step1" }
                    });
                    // Clicks arriving with tag "pictures" are forwarded by
                    // BaseFormView_BaseButtonImageView_Click as the
                    // BaseFormView_BaseButtonImageView_Click event.
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseButtonView" },
                        { "Key", "pictures" },
                        { "Delegate", "this" },
                        { "Tag", "pictures" },
                        { "ClassStyleImage", "buttomCircleImage" },
                        { "IsImageButton", true },
                        { "Group", "Step1" },
                        { "MultiChild", multiChildPicture },
                        { "MultiFlexOptions", new Dictionary<string,object>{
                            { "flexColNum", 3.3f },
                            { "flexRowNum", 200.0f },
                        }}
                    });
                }

                // Password change block for existing users only. Unlike the recovery layout, both
                // fields here are not required, so they can be left empty, yet they are still
                // validable with a minimum of 8.
                if (!_isNewUser) {
                    // Header label placed just above the two password inputs.
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseLabel" },
                        { "Text", "Per modificare la tua password inserisci qui la nuova password ripetila in seguito" },
                        { "ClassStyle", "labelHeader" },
                        { "TextSize", 14.0f },
                        { "Group", "Step1" }
                    });

                    // New password input, masked through "IsPassword".
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseInputView" },
                        { "Key", "password" },
                        { "Delegate", "this" },
                        { "Label", "Password" },
                        { "Tag", "password_input" },
                        { "Placeholder", "Password" },
                        { "IsPassword", true },
                        { "IsRequired", false },
                        { "IsValidable", true },
                        { "HasMinRequired", 8 },
                        { "Group", "Step1" }
                    });

                    // Confirmation input with the same settings as the password entry. Its key
                    // "confirmation_password" keeps it apart in submitted data.
                    this._dictForms.Add(new Dictionary<string,object>{
                        { "Component", "BaseInputView" },
                        { "Key", "confirmation_password" },
                        { "Delegate", "this" },
                        { "Label", "Confirm password" },
                        { "Tag", "confirmation_password_input" },
                        { "Placeholder", "Conferma password" },
                        { "IsPassword", true },
                        { "IsRequired", false },
                        { "IsValidable", true },
                        { "HasMinRequired", 8 },
                        { "Group", "Step1" }
                    });
                }

                // Appended last, so the save button always closes the profile layout whatever the
                // flags added before it. Its tag send_edit is shared with the recovery layout.
                this._dictForms.Add(new Dictionary<string,object>{
                    { "Component", "BaseButtonView" },
                    { "Key", "submit" },
                    { "Delegate", "this" },
                    { "Tag", "send_edit" },
                    { "Text", "SALVA" },
                    { "IsSubmit", true },
                    { "Group", "Step1" }
                });

                
            } else if (!_isPreferences && _isRecovery) {

                //password & confirm password
                this._dictForms = new List<Dictionary<string,object>>{
                    new Dictionary<string,object>{
                        { "Component", "Group" },
                        { "Name", "Step1" },
                        { "Type", "StackLayout" },
                        { "Padding", 10.0f },
                    },              

                    new Dictionary<string,object>{
                        { "Component", "BaseLabel" },
                        { "Text", "Per modificare la tua password inserisci qui la nuova e ripetila in seguito" },
                        { "ClassStyle", "labelHeader" },
                        { "TextSize", 14.0f },
                        { "Group", "Step1" },
                        { "Style", new Dictionary<string,object>{
                            { "BackgroundColor", "cccccc" },
                            { "Margin", new Thickness(){
                                Bottom = 0,
                                Top = 10,
                                Left = 0,
                                Right = 0
                            }}
                        }}
                    },

                    new Dictionary<string,object>{
                        { "Component", "BaseInputView" },
                        { "Key", "password" },
                        { "Delegate", "this" },
                        { "Label", "Password" },
                        { "Tag", "password_input" },
                        { "Placeholder", "Password" },
                        { "IsPassword", true },
                        { "IsRequired", true },
                        { "IsValidable", true },
                        { "HasMinRequired", 8 },
                        { "Group", "Step1" }
                    },

                    new Dictionary<string,object>{
                        { "Component", "BaseInputView" },
                        { "Key", "confirmation_password" },
                        { "Delegate", "this" },
                        { "Label", "Confirm password" },
                        { "Tag", "confirmation_password_input" },
                        { "Placeholder", "Conferma password" },
                        { "IsPassword", true },
                        { "IsRequired", true },
                        { "IsValidable", true },
                        { "HasMinRequired", 8 },
                        { "Group", "Step1" }
                    },

                    new Dictionary<string,object>{
                        { "Component", "BaseButtonView" },
                        { "Key", "submit" },
                        { "Delegate", "this" },
                        { "Tag", "send_edit" },
                        { "Text", "SALVA" },
                        { "IsSubmit", true },
                        { "Group", "Step1" }
                    }
                };

            } else {

                // Fourteen topic options, each with a display "Text" and a string "Value". The
                // values run 1 to 9 and then 17 to 21, so they must not be treated as list
                // indexes.
                List<Dictionary<string,object>> prefs = new List<Dictionary<string,object>>{
                    new Dictionary<string,object>{
                        { "Text", "Food" },
                        { "Value", "1" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Sport" },
                        { "Value", "2" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Entertainment" },
                        { "Value", "3" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Gossip" },
                        { "Value", "4" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Calcio" },
                        { "Value", "5" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Cinema" },
                        { "Value", "6" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "TV" },
                        { "Value", "7" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Comicità" },
                        { "Value", "8" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Serie" },
                        { "Value", "9" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Travel" },
                        { "Value", "17" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Beauty" },
                        { "Value", "18" }
                    },
                    new Dictionary<string,object>{
                        { "Text", "Lifestyle" },
                        { "Value", "19" }                        
                    },
                    new Dictionary<string,object>{
                        { "Text", "Fitness" },
                        { "Value", "20" }                      
                    },
                    new Dictionary<string,object>{
                        { "Text", "News" },
                        { "Value", "21" }                       
                    },
                };

                // Preferences layout. The group uses zero padding with row direction and wrapping,
                // the "tags" button uses the topic list as checkbox children, and the submit tag
                // send_preferences lets the receiver tell this save apart from send_edit.
                this._dictForms = new List<Dictionary<string,object>>{                    
                new Dictionary<string,object>{
                    { "Component", "Group" },
                    { "Name", "Step1" },
                    { "Type", "StackLayout" },
                    { "Padding", 0.0f },
                    { "IsVisible", true },
                    { "Wrap", FlexWrap.Wrap },
                    { "Direction", FlexDirection.Row }
                },                
                new Dictionary<string,object>{
                        { "Component", "BaseLabel" },
                        { "Text", "Selezione i tuoi interessi nel network news di AppName" },
                        { "ClassStyle", "labelHeader" },
                        { "TextSize", 14.0f },
                        { "Group", "Step1" }
                },
                new Dictionary<string,object>{
                        { "Component", "BaseButtonView" },
                        { "Key", "tags" },
                        { "Delegate", "this" },
                        { "Tag", "tags" },
                        { "IsCheckbox", true },
                        { "Group", "Step1" },
                        { "MultiChild", prefs },
                        { "MultiFlexOptions", new Dictionary<string,object>{
                            { "flexColNum", 3.3f },
                            { "flexRowNum", 55.0f },
                        }}
                
                },                              
                new Dictionary<string,object>{
                    { "Component", "BaseButtonView" },
                    { "Key", "submit" },
                    { "Delegate", "this" },
                    { "Tag", "send_preferences" },
                    { "Text", "SALVA" },
                    { "IsSubmit", true },
                    { "Group", "Step1" }
                },
            };
            }

            // Returns the same list instance that is now stored in _dictForms, not a copy.
            return this._dictForms;
        }

        /// <summary>
        /// The order matters here: the flags must be read before getDictForms, and the form must
        /// get its delegate and elements before buildElemsAndForm. A parameter whose key is absent
        /// leaves the flag's previous value, which is false on a new instance. A present value that
        /// is not a boxed bool makes the (bool) cast throw InvalidCastException.
        /// </summary>
        public override void buildData(Dictionary<string,object> parameters)
        {  

            // The full parameter set goes to the base class first, and then this view picks out
            // its own three keys.
            this.baseData(parameters);

            // Any other keys are ignored by this loop.
            foreach (var param in parameters) {
                if (param.Key == "isPreferences") {
                    this._isPreferences = (bool) param.Value;
                }
                if (param.Key == "isRecovery") {
                    this._isRecovery = (bool) param.Value;
                }
                if (param.Key == "isNewUser") {
                    this._isNewUser = (bool) param.Value;
                }
            }
            
            // This view becomes the form's delegate before the elements are handed over.
            form_view.setDelegate(this);
            // getDictForms runs here, after the flags are set, so it sees the values that were
            // just read.
            form_view.setFormElement(this.getDictForms());                                

           

            // Builds the form from the element list it was just given.
            form_view.buildElemsAndForm();            

            // The form goes inside the scroll view, and the scroll view inside a new StackLayout.
            // Assigning that layout to Content replaces whatever the view showed before.
            _scrollView.Content = form_view;
            StackLayout _container = new StackLayout(){
                Children = {
                    _scrollView
                }
            };            

            Content = _container;
        }

        /// <summary>
        /// The whole dictionary is passed to form_view, which holds the elements built in
        /// buildData.
        /// </summary>
        public override void setValues(Dictionary<string,object> args) {
            this.form_view.setValues(args);
        }

        /// <summary>
        /// Deliberately empty body: single values passed to this view have no effect.
        /// </summary>
        public override void setValue(dynamic val) {
            
        }

        /// <summary>
        /// Logs the submitted arguments and forwards them unchanged as "didSubmit".
        /// </summary>
        public void BaseFormView_didSubmit(Dictionary<string,object> args) {
            Utils.print_r("BaseFormView_didSubmit", args);
            // The receiver gets the same dictionary instance the form passed in.
            this.onEvtData("didSubmit", args);
        }

        /// <summary>
        /// Only logs. Nothing is forwarded to the delegate.
        /// </summary>
        public void ButtonView_onClick(Dictionary<string,object> args) {
            Utils.print_r("ButtonView_Click", args);
        }

        /// <summary>
        /// Forwards a click only when args has a "tag" equal to "avatar" or "pictures", mapping
        /// each to its own event name. For example, {"tag":"pictures"} becomes
        /// onEvtData("BaseFormView_BaseButtonImageView_Click", args). Any other tag, or a missing
        /// one, is only logged.
        /// </summary>
        public void BaseFormView_BaseButtonView_Click(Dictionary<string, object> args) {
            Utils.print_r("BaseButtonView_Click_2", args);
            object val;
            // TryGetValue avoids a KeyNotFoundException when the click carries no tag.
            if (args.TryGetValue("tag", out val)) {
                // The avatar upload button is forwarded under the same event name that this method
                // has.
                if (val.ToString() == "avatar") {
                    this.onEvtData("BaseFormView_BaseButtonView_Click", args);
                }
                // The checks are separate ifs, not an else chain, but a single tag value can match
                // only one of them.
                if (val.ToString() == "pictures") {
                    this.onEvtData("BaseFormView_BaseButtonImageView_Click", args);
                }
            }
        }


    }
}
