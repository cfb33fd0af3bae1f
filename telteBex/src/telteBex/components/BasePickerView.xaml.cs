/*
 * A Xamarin.Forms input view that acts as a list, date or time picker, chosen by PickerType. It
 * shows the chosen value in an Input entry, and tapping Input or the Label opens the matching
 * platform picker. buildData reads a parameter dictionary to set the title, label, items, starting
 * value, validation rules and read-only and hidden state. The selection handlers keep three shared
 * fields in step: selVal holds the stored key or machine-format value, Text holds what is shown,
 * and indVal holds the list position. They then raise an event through onEvt, and
 * setValue/setChangeIpt push a stored value back into the pickers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace telteBex.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePickerView : BaseView
    {
        public string Title = "";
        /// <summary>
        /// Expected values are "picker", "date" and "time"; the handlers compare against these
        /// exact strings, so any other value leaves every picker inert.
        /// </summary>
        public string PickerType = "picker";
        public DateTime MinimumDate;
        public DateTime MaximumDate;
        public DateTime Date;
        public TimeSpan Time;
        /// <summary>
        /// Each entry holds a "key" (the stored value) and a "value" (the shown title), in the same
        /// order as picker.Items, so a picker index addresses both.
        /// </summary>
        public List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();
        public string FormatDate = "D"; // e.g. Saturday, August 27, 2016
        public string FormatTime = "t"; // e.g. 3:30 PM
        public bool IsRequired;
        public bool IsReadonly;
        public bool IsHidden;

        public string Text = "";
        /// <summary>
        /// Stored value: an item key for lists, "yyyy-MM-dd" for dates, "hh:mm:ss" for times;
        /// setChangeIpt parses it back with the same formats.
        /// </summary>
        public string selVal = "0";
        public int indVal = 0;

        public List<string> typesValidable = new List<string>();
        public bool IsValidable = false;

        public BasePickerView(): base(null)
        {
            this._Name = "BasePickerView";
            // InitializeComponent must run before preInit, because preInit uses the Label created
            // from the XAML.
            this.InitializeComponent();
            this.preInit();
        }
        public BasePickerView(object _del) : base(_del)
        {
            this._Name = "BasePickerView";
            this.InitializeComponent();
            this.preInit();
        }

        /// <summary>
        /// The label starts hidden and empty until showLabel is called.
        /// </summary>
        private void preInit()
        {
            var labelClick = new TapGestureRecognizer();
            labelClick.Tapped += onLabelClick;
            this.Label.GestureRecognizers.Add(labelClick);
            this.Label.Text = "";
            this.Label.IsVisible = false;
        }

        /// <summary>
        /// The second argument is what the picker displays and is stored as "value"; the first is
        /// stored as "key". buildItems passes (key, title) in that order.
        /// </summary>
        public void addItem(string item, string index)
        {
            picker.Items.Add(index);
            Items.Add(new Dictionary<string, string> { { "key", item }, { "value", index } });
        }

        /// <summary>
        /// An entry "K|T" gives key K and title T; any other entry, including one with two or more
        /// bars, is its own title with its position as key. For example, ["7|Red", "Blue"] gives
        /// keys "7" and "1". indVal is matched only against selVal as it stands at this moment, so
        /// a value set later does not move it.
        /// </summary>
        public void buildItems(List<string> items)
        {
            int i = 0;
            foreach (string key in items)
            {
                string index = i + "";
                string title = key;
                string[] keys = key.Split('|');
                if (keys.Length == 2)
                {
                    index = keys[0];
                    title = keys[1];
                }


                this.addItem(index, title);
                if (this.selVal.Equals(index))
                {
                    this.indVal = i;
                }

                i++;
            }
        }

        public List<Dictionary<string, string>> getItems()
        {
            return Items;
        }

        /// <summary>
        /// A read-only view ignores the tap. The focus call is posted to the main thread, so the
        /// picker opens after the current event finishes.
        /// </summary>
        public void onFocusInput(object sender, EventArgs args)
        {
            if (this.IsReadonly)
            {
                return;
            }

            if (PickerType == "picker")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    picker.Focus();
                });
                return;
            }

            if (PickerType == "date")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    datePicker.Focus();
                });
                return;
            }

            if (PickerType == "time")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    timePicker.Focus();
                });
                return;
            }

        }
        public void onChangeInput(object sender, EventArgs args)
        {
            
        }

        /// <summary>
        /// The index is bounds-checked against Items because SelectedIndex is -1 when nothing is
        /// selected. In that case the entry is cleared, but the event is still raised.
        /// </summary>
        public void onSelectedIndexChanged(object sender, EventArgs args)
        {
            if (PickerType != "picker")
            {
                return;
            }

            if (this.getItems().Count > picker.SelectedIndex && picker.SelectedIndex >= 0 )
            {
                this.indVal = picker.SelectedIndex;
                this.selVal = getItems()[picker.SelectedIndex]["key"];
                this.Text = getItems()[picker.SelectedIndex]["value"];
                Input.Text = this.Text;
            }
            else
            {
                Input.Text = "";
            }

            onEvt("SelectedIndexChanged", sender, args);
            return;
        }

        public void OnDateSelected(object sender, EventArgs args)
        {
            if (PickerType != "date")
            {
                return;
            }

            // The stored and shown forms differ: 27 Aug 2016 is stored as "2016-08-27" and shown
            // as "27/08/2016".
            this.selVal = datePicker.Date.ToString("yyyy-MM-dd");
            this.Text = datePicker.Date.ToString("dd/MM/yyyy");

            Input.Text = this.Text;

            onEvt("DateChanged", sender, args);
            return;
        }

        public void OnTimeSelected(object sender, EventArgs args)
        {
            if (PickerType != "time")
            {
                return;
            }

            // The hours, minutes and seconds are written with leading zeros, so 9:05 becomes
            // "09:05:00", which TimeSpan.Parse in setChangeIpt reads back.
            this.selVal = timePicker.Time.ToString(@"hh\:mm\:ss");
            this.Text = timePicker.Time.ToString(@"hh\:mm\:ss");
            Input.Text = this.Text;

            onEvt("TimeSelected", sender, args);
        }

        public override void buildStyle(Dictionary<string, object> parameters)
        {
            baseStyle(parameters);
        }
        /// <summary>
        /// Each value is cast straight to the type its key expects (string, bool or
        /// List&lt;string&gt;), so a value of the wrong type throws InvalidCastException. Keys are
        /// handled in the dictionary's enumeration order.
        /// </summary>
        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);

            picker.Title = Title;

            foreach (KeyValuePair<string, object> item in parameters)
            {
                if (Utils.getProperty(new Entry(), item.Key) && item.Key == "Title")
                {
                    this.Title = (string)item.Value;
                    picker.Title = (string)item.Value;
                }

                if (item.Key == "Placeholder")
                {
                    this.Input.Placeholder = (string)item.Value;
                }

                if (item.Key == "Label")
                {
                    this.showLabel((string)item.Value);
                }

                if (item.Key == "LabelSpan")
                {
                    this.showLabel((string)item.Value, true);
                }

                if (item.Key == "PickerType")
                {
                    this.PickerType = (string)item.Value;
                }

                if (item.Key == "Items")
                {
                    this.buildItems((List<string>)item.Value);
                }

                if (item.Key == "Value")
                {
                    this.selVal = (string)item.Value;
                }

                if (item.Key == "IsRequired")
                {
                    this.IsRequired = (bool)item.Value;
                }

                if (item.Key == "IsValidable")
                {
                    this.IsValidable = (bool)item.Value;
                }
                if(item.Key == "typesValidable")
                {
                    this.typesValidable = (List<string>)item.Value;
                }

                if (item.Key == "IsReadonly")
                {
                    this.setReadonly((bool)item.Value);
                }

                if (item.Key == "IsMultiple" || item.Key == "MultiChild")
                {
                    this.IsMultiple = true;
                }

                if (item.Key == "IsHidden")
                {
                    this.setHidden((bool)item.Value);
                }
            }

            // Supplying any validation types turns validation on, whatever the IsValidable key
            // said.
            if(typesValidable.Count > 0)
            {
                IsValidable = true;
            }
            
        }

        public void setHidden(bool _hidden)
        {
            this.IsHidden = _hidden;

            this.Box.IsVisible = !_hidden;
        }

        public void setReadonly(bool _bo)
        {
            this.Input.IsEnabled = !_bo;
            this.IsReadonly = _bo;
        }

        /// <summary>
        /// Input shows the current Text, and the matching picker is set from selVal. A date or time
        /// that fails to parse is ignored, leaving that picker unchanged.
        /// </summary>
        public void setChangeIpt()
        {
            this.Input.Text = this.Text;

            if(this.PickerType == "picker")
            {
                // This also passes when indVal is -1 (no key matched) and the list has items;
                // assigning -1 clears the selection.
                if (this.getItems().Count > this.indVal)
                {
                    this.picker.SelectedIndex = this.indVal;
                }
            }
            else if (this.PickerType == "date")
            {
                if (! Utils.isEmpty(this.selVal))
                {
                    try
                    {
                        var pDate = System.DateTime.ParseExact(
                          this.selVal, // String to parse
                          @"yyyy-MM-dd", // Format to recognize
                          CultureInfo.InvariantCulture);
                        this.datePicker.Date = pDate;
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            } else if (this.PickerType == "time")
            {
                if (! Utils.isEmpty(this.selVal))
                {
                    try
                    {

                        this.timePicker.Time = TimeSpan.Parse(this.selVal);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
        }

        /// <summary>
        /// Each error is a string of three parts joined by '|': the rule name, then either the rule
        /// name again or the entered text, then a reason or "null". An empty or all-space entry
        /// that is not required yields no errors.
        /// </summary>
        public List<string> validate()
        {
            List<string> result = new List<string>();


            if (!IsRequired && this.Input.Text.Replace(" ", "") == "")
            {
                return result;
            }

            if (this.IsValidable)
            {
                
                foreach (var val in typesValidable)
                {
                    Object why = null;
                    if (!Validator.isValid(val, this.Input.Text, why))
                    {
                        result.Add(val + "|" + val + "|" + (why != null ? why.ToString() : null));
                    }
                }
            }

            if (this.IsRequired)
            {

                if (!Validator.isValid("IsRequired", this.Input.Text, null))
                {
                    result.Add("IsRequired|" + this.Input.Text + "|null");
                }
            }


            return result;
        }

        /// <summary>
        /// True only when validate reports no errors.
        /// </summary>
        public bool isValid()
        {
            return validate().Count == 0;
        }

        /// <summary>
        /// The value becomes a string by concatenation, so null becomes "" and 2 becomes "2". With
        /// keys ["1", "2"], setValue(2) sets indVal to 1 and selects the second item. A key that is
        /// not found gives -1.
        /// </summary>
        public override void setValue(Object _val)
        {
            this.selVal = _val + "";
            this.indVal = this.getItems().FindIndex(item => item["key"] == this.selVal);
            this.setChangeIpt();
        }

        /// <summary>
        /// With isSpan, "A|B" fills the first span with A and the second span with B, and text
        /// after a second bar is dropped. With no text, the existing label is only made visible.
        /// </summary>
        public void showLabel(string _label = null, bool isSpan = false)
        {
            if (_label != null)
            {
                if (isSpan)
                {
                    string[] _labs = _label.Split('|');
                    LabelSpan1.Text = _labs[0];
                    if (_labs.Length > 1)
                    {
                        LabelSpan2.Text = _labs[1];
                    }
                }
                else
                {
                    this.Label.Text = _label;
                }
            }

            this.Label.IsVisible = true;
        }

        /// <summary>
        /// For a list picker this returns the key of the current selection and also refreshes
        /// selVal from it, or "" when nothing is selected. Date and time pickers return selVal as
        /// stored.
        /// </summary>
        internal string getText()
        {
            if (PickerType == "picker")
            {
                if (this.getItems().Count > picker.SelectedIndex)
                {
                    if (picker.SelectedIndex != -1)
                    {
                        if (getItems()[picker.SelectedIndex] != null)
                        {
                            this.selVal = getItems()[picker.SelectedIndex]["key"];
                            return this.selVal;
                        }
                    }
                }

                return "";
            }

            return selVal;
        }

        internal string getTitle()
        {
            return picker.Title;
        }
    }
}
