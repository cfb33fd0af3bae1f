/*
 * A checkbox component built on BaseView. buildData reads a parameter dictionary to set the check
 * state, the submitted value, the label text and the validation rules. validate checks selVal
 * against those rules, setValue sets the box and the value together from a string, and getText
 * reports the current value. The label starts empty and hidden until showLabel runs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace telteBex.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseCheckboxView : BaseView
    {
        public bool IsChecked = false;
        public bool IsRequired = false;

        public bool IsValidable = false;
        /// <summary>
        /// The value reported while the box is checked; it is "1" unless buildData or setValue
        /// replaces it.
        /// </summary>
        public string selVal = "1";
        /// <summary>
        /// If this list is non-empty after buildData, IsValidable is forced to true.
        /// </summary>
        public List<string> typesValidable = new List<string>();

        public BaseCheckboxView() : base(null)
        {
            _Name = "BaseCheckboxView";
            InitializeComponent();
            preInit();
        }
        public BaseCheckboxView(object _del) : base(_del)
        {
            _Name = "BaseCheckboxView";
            InitializeComponent();
            preInit();
        }

        /// <summary>
        /// Label taps are routed to onLabelClick; the label stays hidden until showLabel makes it
        /// visible.
        /// </summary>
        private void preInit()
        {
            var label_tap = new TapGestureRecognizer();
            label_tap.Tapped += onLabelClick;
            this.Label.GestureRecognizers.Add(label_tap);

            Label.Text = "";
            Label.IsVisible = false;
        }

        public override void buildStyle(Dictionary<string, object> parameters)
        {
            baseStyle(parameters);
        }

        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);
            foreach (KeyValuePair<string, object> entry in parameters)
            {
                // Only the key "Checked" checks the box, and it does so whatever the entry's value
                // is, as long as Utils.getProperty accepts "IsChecked" on a CheckBox.
                if (Utils.getProperty(new CheckBox(), "Is" + entry.Key) && entry.Key == "Checked")
                {
                    Checkbox.IsChecked = true;
                    IsChecked = true;
                }
                if (entry.Key == "Value")
                {
                    selVal = (string)entry.Value;
                }
                if (entry.Key == "Label")
                {
                    showLabel((string)entry.Value);
                }
                if (entry.Key == "LabelSpan")
                {
                    showLabel((string)entry.Value, true);
                }
                if (entry.Key == "IsValidable")
                {
                    IsValidable = (bool)entry.Value;
                }
                if (entry.Key == "typesValidable")
                {
                    typesValidable = (List<string>)entry.Value;
                }

                if (entry.Key == "IsMultiple" || entry.Key == "MultiChild")
                {
                    IsMultiple = true;
                }

                if (entry.Key == "IsRequired")
                {
                    IsRequired = (bool)entry.Value;
                }
            }

            // A non-empty type list turns validation on, even if the IsValidable entry was false.
            if (typesValidable.Count > 0)
            {
                IsValidable = true;
            }
        }

        public List<string> validate()
        {
            List<string> errors = new List<string>();
            // An optional checkbox with an empty value passes at once, without running any type
            // checks.
            if (!IsRequired && selVal == "")
            {
                return errors;
            }
            if (IsValidable)
            {
                foreach (string type in typesValidable)
                {
                    // limit is never assigned, so an error is always "type|value|"; for type T and
                    // value "x" this gives "T|x|".
                    object limit = null;
                    if (!Validator.isValid(type, selVal, limit))
                    {
                        errors.Add(type+"|"+selVal+"|"+ (limit !=null ? limit.ToString() : null));
                    }
                }
            }

            if (IsRequired)
            {
                // A required box fails if it is unchecked or if its value fails the "IsRequired"
                // check, adding "IsRequired|<value>|null".
                if (!Checkbox.IsChecked || !Validator.isValid("IsRequired", selVal, null))
                {
                    errors.Add("IsRequired|" + selVal + "|null");
                }
            }

            return errors;

        }

        public bool isValid()
        {
            return validate().Count == 0;
        }

        public override void setValue(object _val)
        {
            // Only "0" and "null" uncheck the box; any other string, such as "1", checks it. A
            // non-string argument throws InvalidCastException.
            Checkbox.IsChecked = ((String)_val) != "0" && ((String)_val) != "null";
            selVal = (String)_val;
        }

        public void showLabel(string _label = null, bool isSpan=false)
        {
            if (_label != null)
            {
                if (isSpan)
                {
                    // For example, "Agree|terms" sets LabelSpan1 to "Agree" and LabelSpan2 to
                    // "terms"; with no '|', LabelSpan2 keeps its old text.
                    string[] splited = _label.Split('|');
                    LabelSpan1.Text = splited[0];
                    if (splited.Length > 1)
                    {
                        LabelSpan2.Text = splited[1];
                    }
                }
                else
                {
                    Label.Text = _label;
                }
            }
            // The label is made visible even when _label is null.
            Label.IsVisible = true;
        }

        internal string getText()
        {
            // An unchecked box always yields "0", whatever selVal holds.
            if (Checkbox.IsChecked == false)
                return "0";

            return selVal;
        }
    }
}
