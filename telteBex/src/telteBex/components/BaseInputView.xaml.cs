/*
 * A Xamarin.Forms input control that is set up from a key/value dictionary, shows either a
 * single-line Entry or a multi-line area, and checks its contents against named rules. buildData
 * walks the parameters and copies text, keyboard, placeholder, label and flag settings onto both
 * controls. It then turns validation on when rule names were given, and collapses the label column
 * if no label was shown. validate reads whichever control is active, asks Validator about each
 * listed rule plus the required rule, and returns encoded error strings; isValid reduces that list
 * to a boolean. Run buildData before validate so the flags and rule list are in place.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using File = System.IO.File;


namespace telteBex.components {
    
    public partial class BaseInputView : BaseView {
        
        /// <summary>
        /// Rule names handed to Validator.isValid. The names HasSizeRequired, HasMinRequired and
        /// HasMaxRequired also pull in the matching numeric field below as the rule argument.
        /// </summary>
        public List<string> typesValidable = new List<string>();

        public bool IsEmail;
        public bool IsURL;
        public bool IsIP;
        public bool IsDate;
        public bool IsMobile;
        public bool IsNumber;
        public bool IsPassword;
        public bool IsRequired;
        public bool IsReadonly;
        public bool IsDisable;
        public bool IsHidden;
        public bool IsTextarea;
        /// <summary>
        /// These bounds matter only when their own name appears in typesValidable.
        /// </summary>
        public int HasMinRequired;
        public int HasMaxRequired;
        public int HasSizeRequired;
        public bool IsValidable;
        /// <summary>
        /// Holds the last text set through buildData or setValue. Typing does not update it, so
        /// getText reads the controls instead.
        /// </summary>
        public string Text = "";

        public BaseInputView() : base(null) {
            _Name = "BaseInputView";
            InitializeComponent();
            preInit();
        }

        public BaseInputView(object _del) : base(_del) {
            _Name = "BaseInputView";
            InitializeComponent();
            preInit();
        }

        /// <summary>
        /// The label starts hidden and empty, so buildData collapses the label column unless a
        /// Label or LabelSpan key calls showLabel.
        /// </summary>
        private void preInit() {
            var tap = new TapGestureRecognizer();
            tap.Tapped += onLabelClick;
            Label.GestureRecognizers.Add(tap);

            Label.Text = "";
            Label.IsVisible = false;
        }

        public override void buildStyle(Dictionary<string, object> parameters) {

            baseStyle(parameters);
            
        }

        public override void buildData(Dictionary<string, object> parameters) {
            baseData(parameters);
            
            // Input gets the current Text before the loop, so a dictionary without Text or Value
            // keeps the earlier value. InputArea is not set here.
            Input.Text = Text;
            foreach (KeyValuePair<string, object> param in parameters) {
                
                Utils.getProperty(new Entry(),param.Key);
                
                // Values are cast directly, so a wrong type throws InvalidCastException; for
                // example, a boxed long under an int key.
                if ((param.Key=="Text" || param.Key=="Value")){
                    Text = (string)param.Value;
                    Input.Text = (string)param.Value;
                }
                // An unknown keyboard name matches no branch and leaves both keyboards unchanged.
                if ((param.Key=="Keyboard")) {
                    var _val = (string)param.Value;
                    
                    if (_val=="plain") {
                        Input.Keyboard = Keyboard.Plain;
                        InputArea.Keyboard = Keyboard.Plain;
                    }

                    if (_val=="email") {
                        Input.Keyboard = Keyboard.Email;
                        InputArea.Keyboard = Keyboard.Email;
                    }
                    if (_val=="text") {
                        Input.Keyboard = Keyboard.Text;
                        InputArea.Keyboard = Keyboard.Text;
                    }
                    if (_val=="url") {
                        Input.Keyboard = Keyboard.Url;
                        InputArea.Keyboard = Keyboard.Url;
                    }
                    if (_val=="numeric") {
                        Input.Keyboard = Keyboard.Numeric;
                        InputArea.Keyboard = Keyboard.Numeric;
                    }
                    if (_val=="telephone") {
                        Input.Keyboard = Keyboard.Telephone;
                        InputArea.Keyboard = Keyboard.Telephone;
                    }
                    if (_val=="chat") {
                        Input.Keyboard = Keyboard.Chat;
                        InputArea.Keyboard = Keyboard.Chat;
                    }
                }

                if (param.Key=="Placeholder") {
                    Input.Placeholder = (string)param.Value;
                    InputArea.Placeholder = (string)param.Value;
                }
                if (param.Key=="Label") {
                    showLabel((string)param.Value);
                }
                if (param.Key=="LabelSpan") {
                    showLabel((string)param.Value,true);
                }
                if (param.Key=="IsPassword") {
                    Input.IsPassword = (bool)param.Value;
                    IsPassword=(bool)param.Value;
                }
                if (param.Key=="IsReadonly") {
                    setReadonly((bool)param.Value);
                }
                if (param.Key=="IsDisable") {
                    setDisabled((bool)param.Value);
                }
                // True shows the area box, hides the single-line box and sets the row to 150;
                // false restores the Entry with a row of 40.
                if (param.Key=="IsTextarea") {
                    IsTextarea = (bool)param.Value;
                    InputAreaBox.IsVisible = IsTextarea;
                    InputBox.IsVisible = !IsTextarea;
                    RowH.Height= IsTextarea ? 150 : 40;
                }

                if (param.Key=="IsValidable") {
                    IsValidable = (bool)param.Value;
                }
                if (param.Key=="IsRequired") {
                    IsRequired = (bool)param.Value;
                }
                if (param.Key=="IsHidden") {
                    setHidden((bool)param.Value);
                }

                // Stores the caller's list itself, so later changes to that list affect
                // validation.
                if (param.Key=="typesValidable") {
                    typesValidable = (List<string>)param.Value;
                }
                if (param.Key=="HasMinRequired") {
                    HasMinRequired = (int)param.Value;
                }
                if (param.Key=="HasMaxRequired") {
                    HasMaxRequired = (int)param.Value;
                }
                if (param.Key=="HasSizeRequired") {
                    HasSizeRequired = (int)param.Value;
                }
            }

            // Any rule names force validation on, even when IsValidable false was passed.
            if (typesValidable.Count > 0) {
                IsValidable = true;
            }

            // Without a visible label, mode 1 gives the label column zero width and the input the
            // full row.
            if (!Label.IsVisible) {
                setGridMode(1);
            }
        }

        public void setHidden(Boolean _hidden) {
            IsHidden = _hidden;
            Box.IsVisible = !_hidden;
        }

        /// <summary>
        /// Disabling also sets IsReadonly. A later setReadonly(false) re-enables the controls but
        /// leaves IsDisable set, so getText keeps returning "".
        /// </summary>
        public void setDisabled(Boolean _bo) {
            Input.IsEnabled = !_bo;
            InputArea.IsEnabled = !_bo;
            IsDisable = _bo;
            IsReadonly = _bo;
        }
        
        public void setReadonly(Boolean _bo) {
            Input.IsEnabled = !_bo;
            InputArea.IsEnabled = !_bo;
            IsReadonly = _bo;
        }

        /// <summary>
        /// Mode 1 hides the label column; any other value splits the row 40/60 between label and
        /// input.
        /// </summary>
        public void setGridMode(int mode) {
            if (mode == 1) {
                ColS.Width = new GridLength(0, GridUnitType.Absolute);
                ColD.Width = new GridLength(1, GridUnitType.Star);
            }
            else {
                ColS.Width = new GridLength(0.4, GridUnitType.Star);
                ColD.Width = new GridLength(0.6, GridUnitType.Star);
            }
        }

        public List<string> validate() {
            var errores = new List<string>();
            // A null control text is treated as empty.
            var _val = (!IsTextarea ? Input.Text : InputArea.Text) ?? "";
            
            // An optional field holding only spaces skips every rule and returns no errors. Only
            // spaces are stripped, so a tab still counts as content.
            if (!IsRequired && _val.Replace(" ","")=="") {
                return errores;
            }
            
            if (IsValidable) {
                foreach (var vali in typesValidable) {
                    Object _params = null;
                    if (vali.Equals(nameof(HasSizeRequired))) {
                        _params = HasSizeRequired;
                    }

                    if (vali.Equals(nameof(HasMinRequired))) {
                        _params = HasMinRequired;
                    }
                    
                    if (vali.Equals(nameof(HasMaxRequired))) {
                        _params = HasMaxRequired;
                    }

                    
                    if (!Validator.isValid(vali, _val, _params)) {
                        // Error format is rule|value|param. For example, HasMaxRequired 10 with
                        // "hello world" gives "HasMaxRequired|hello world|10". A rule without a
                        // parameter ends in an empty segment, such as "IsEmail|abc|", because a
                        // null string concatenates as empty.
                        errores.Add(vali+"|"+_val+"|"+ (_params!=null ? _params+"" : null));
                    }
                }
            }

            // The required check runs after the listed rules, so its error comes last. It writes
            // the literal text null as its third part.
            if (IsRequired) {
                if (!Validator.isValid("IsRequired", _val, null)) {
                    errores.Add("IsRequired|"+_val+"|null");
                }
            }

            return errores;
        }

        public Boolean isValid() {
            return validate().Count == 0;
        }
        
        
        
        /// <summary>
        /// All three targets receive the same string; a null value becomes "".
        /// </summary>
        public override void setValue(Object _val) {
            Input.Text = _val+"";
            InputArea.Text = _val+"";
            Text = _val+"";
        }
        

        /// <summary>
        /// With isSpan, the text splits on '|', so "Name|*" puts "Name" in LabelSpan1 and "*" in
        /// LabelSpan2. Without a '|', LabelSpan2 keeps its previous text. The label is made visible
        /// even when _label is null.
        /// </summary>
        public void showLabel(String _label=null,Boolean isSpan=false) {
            if (_label != null) {
                if (isSpan) {
                    var _split = _label.Split('|');
                    LabelSpan1.Text = _split[0];
                    if (_split.Length>1) {
                        LabelSpan2.Text = _split[1];
                    }
                }
                else {
                    Label.Text = _label;
                }
            }


            Label.IsVisible = true;
        }

        internal String getText() {
            // Returns "" while disabled; otherwise it returns the live text of the active control,
            // which may be null.
            return !IsDisable ? !IsTextarea ? Input.Text : InputArea.Text : "";
        }
        


        /// <summary>
        /// Builds a sample instance with fixed text and placeholder. The new modifier hides
        /// BaseView's static seeder.
        /// </summary>
        public static new BaseInputView seeder(object _del) {
            var view = new BaseInputView(_del);
            view.buildData(new Dictionary<string, Object> {
                {"Text","Label"},
                {"Placeholder","Placeholder"}
            });
            return view;
        }

    }
    
}
