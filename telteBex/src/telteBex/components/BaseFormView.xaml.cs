/*
 * Builds a form from a list of dictionary descriptions. Each description becomes a BaseView
 * control, and the controls are placed in StackLayout or FlexLayout groups or directly in
 * base_content. buildElemsAndForm is the usual entry point: it reads _formElems, gives each
 * control a key, splits multi-child entries into one control per item under "key@item", and then
 * calls buildForm to lay them out. buildForm makes this form the delegate of every control. The
 * event handlers below then re-raise each control event through onEvtData. formValues walks the
 * same keyed controls to collect values and validation errors, which isValidForm and didSubmit
 * then read.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using telteBex.theme;
using AppTheme = telteBex.theme.AppTheme;

namespace telteBex.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseFormView:BaseView
    {
        /// <summary>
        /// Built controls by key. Single controls use their description's "Key" or "Inpt_n", and
        /// multi-child items use "key@item". setValues, formValues, getFormElement and reset all
        /// look controls up here.
        /// </summary>
        Dictionary<string, BaseView> form = new Dictionary<string, BaseView>();
        /// <summary>
        /// Group name mapped to the StackLayout or FlexLayout built for it. Once a name is present,
        /// later buildForm calls do not build that group again.
        /// </summary>
        Dictionary<string, object> groups = new Dictionary<string, object>();
        /// <summary>
        /// Raw descriptions that buildElemsAndForm consumes. setFormElement must set this before
        /// building, or the form stays empty.
        /// </summary>
        List<Dictionary<string, object>> _formElems = new List<Dictionary<string, object>>();
        /// <summary>
        /// Group name mapped to its "Group" description, filled by buildElemsAndForm. buildForm
        /// only creates group layouts when this is non-empty.
        /// </summary>
        Dictionary<string, object> _formElemsGroups = new Dictionary<string, object>();
        /// <summary>
        /// Parent key mapped to item key mapped to control, for entries built from a "MultiChild"
        /// list.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> _formElemsMultichild = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// Field key mapped to its list of validation messages. formValues clears and refills it.
        /// </summary>
        Dictionary<string, object> _formElemsFailsValidation = new Dictionary<string, object>();

        /// <summary>
        /// Default number of columns used to size multi-child flex rows. "MultiFlexOptions" can
        /// override it per key.
        /// </summary>
        public float flexColNum = 3;
        /// <summary>
        /// Default height of one flex row. getFlexRowNum can override it per key.
        /// </summary>
        public float flexRowNum = 50;
        public float flexColPadd = 10;
        /// <summary>
        /// Control _Key mapped to its "MultiFlexOptions" dictionary. Only the first control seen
        /// for a key registers its options.
        /// </summary>
        Dictionary<string, object> _flexColOptions = new Dictionary<string, object>();
        public BaseFormView():base(null)
        {
            _Name = "BaseFormView";
            _delegate = null;
            InitializeComponent();
        }
        public BaseFormView(object _del):base(_del)
        {
            _Name = "BaseFormView";
            _delegate = _del;
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the description list; it has no effect until buildElemsAndForm runs.
        /// </summary>
        public void setFormElement(List<Dictionary<string, object>> _element)
        {
            _formElems = _element;
        }
        /// <summary>
        /// Turns one description into a control, or returns null when "Component" names a type not
        /// handled here. The control's group is set before buildData, and _Key is read only after
        /// buildData, so the flex options key is whatever buildData assigned.
        /// </summary>
        public object buildFormElement(Dictionary<string, object> element, string _group = "Base")
        {
            object current_el = null;
            // A description with no "Component", or with "BaseInputView", falls to the else branch
            // and becomes a BaseInputView. Only the other component types may override the group
            // through a "Group" entry.
            if (element.ContainsKey("Component") && !element["Component"].Equals("BaseInputView"))
            {
                if (element["Component"].Equals("BaseCheckboxView")) current_el = new BaseCheckboxView();
                if (element["Component"].Equals("BaseButtonView")) current_el = new BaseButtonView();
                if (element["Component"].Equals("BasePickerView")) current_el = new BasePickerView();
                if (element["Component"].Equals("BaseLabel")) current_el = new BaseLabel();
                if (element["Component"].Equals("BaseImage")) current_el = new BaseImage();
                if (element.ContainsKey("Group")) _group = (string)element["Group"];
            }
            else
            {
                current_el = new BaseInputView();
            }
            // An unrecognised component name, such as "Group", leaves current_el null, and the
            // caller then skips the entry.
            if (current_el == null) return null;
            // This hands on the form's own delegate only when the description asks for it with
            // "this". buildForm later calls setDelegate(this) on every control.
            if (current_el != null && element.ContainsKey("Delegate") && element["Delegate"].Equals("this") && _delegate != null)
            {
                ((BaseView)current_el).setDelegate(_delegate);
            }
            // A caller passing null, as buildElemsAndForm does before the first group entry, means
            // setGroup is never called. Only an omitted argument gives "Base".
            if (_group != null)
            {
                ((BaseView)current_el).setGroup(_group);
            }
            if (current_el != null)
            {
                ((BaseView)current_el).buildData(element);
            }

            // Options are stored under the control's _Key, so all items of one multi-child entry
            // share the first item's column and row settings.
            if (element.ContainsKey("MultiFlexOptions") &&
                !_flexColOptions.ContainsKey(((BaseView)current_el)._Key)
                )
            {
                _flexColOptions.Add(((BaseView)current_el)._Key, element["MultiFlexOptions"]);
            }
            return current_el;
        }
        /// <summary>
        /// Lays out the given keyed controls and sets Content. Every control is added to form with
        /// Add, so a key already present (for example after a second call with the same keys)
        /// throws ArgumentException.
        /// </summary>
        public BaseFormView buildForm(Dictionary<string, BaseView> elements)
        {
            bool noGroups = true;    
            // Group layouts are built only from descriptions gathered by buildElemsAndForm. If no
            // group produces a layout, noGroups stays true and controls go straight into
            // base_content.
            if(_formElemsGroups.Count > 0)
            {
                foreach (var e_group in _formElemsGroups)
                {
                    Dictionary<string, object> e_group_value = (Dictionary<string, object>)e_group.Value;
                    object g_current_el = null;
                    // A group with a missing or unknown "Type", or a name already in groups,
                    // produces no layout. Controls that point at it then are not placed anywhere.
                    if (
                        e_group_value.ContainsKey("Type") &&
                        e_group_value["Type"].Equals("StackLayout") &&
                        !groups.ContainsKey(e_group.Key)
                        )
                    {
                        g_current_el = new StackLayout();
                        // "Margin" sets only the top edge, and "Padding" sets all four sides. Each
                        // is unboxed with (float), so the stored value must be a boxed float; a
                        // boxed double or int throws InvalidCastException.
                        if (e_group_value.ContainsKey("Margin"))
                        {
                            ((StackLayout)g_current_el).Margin = new Thickness(0, (float)e_group_value["Margin"], 0, 0);
                        }
                        if (e_group_value.ContainsKey("BackgroundColor"))
                        {
                            ((StackLayout)g_current_el).BackgroundColor = Utils.color((string)e_group_value["BackgroundColor"]);
                        }
                        if (e_group_value.ContainsKey("Padding"))
                        {
                            ((StackLayout)g_current_el).Padding = (float)e_group_value["Padding"];
                        }
                        if (e_group_value.ContainsKey("IsVisible"))
                        {
                            ((StackLayout)g_current_el).IsVisible = (bool)e_group_value["IsVisible"];
                        }
                        if (e_group_value.ContainsKey("ClassStyle"))
                        {
                            ((StackLayout)g_current_el).Style = AppTheme.getKeyStyleFromString((string)e_group_value["ClassStyle"]);
                        }
                    }else if(
                        e_group_value.ContainsKey("Type") &&
                        e_group_value["Type"].Equals("FlexLayout") &&
                        !groups.ContainsKey(e_group.Key)
                        )
                    {
                        // Flex groups default to wrapping columns. The optional "Wrap" and
                        // "Direction" entries must hold the enum values themselves, not strings.
                        g_current_el = new FlexLayout();
                        ((FlexLayout)g_current_el).Wrap = FlexWrap.Wrap;
                        ((FlexLayout)g_current_el).Direction = FlexDirection.Column;
                        if (e_group_value.ContainsKey("Margin"))
                        {
                            ((FlexLayout)g_current_el).Margin = new Thickness(0, (float)e_group_value["Margin"], 0, 0);
                        }
                        if (e_group_value.ContainsKey("BackgroundColor"))
                        {
                            ((FlexLayout)g_current_el).BackgroundColor = Utils.color((string)e_group_value["BackgroundColor"]);
                        }
                        if (e_group_value.ContainsKey("Padding"))
                        {
                            ((FlexLayout)g_current_el).Padding = (float)e_group_value["Padding"];
                        }
                        if (e_group_value.ContainsKey("IsVisible"))
                        {
                            ((FlexLayout)g_current_el).IsVisible = (bool)e_group_value["IsVisible"];
                        }
                        if (e_group_value.ContainsKey("Wrap"))
                        {
                            ((FlexLayout)g_current_el).Wrap = (FlexWrap)e_group_value["Wrap"];
                        }
                        if (e_group_value.ContainsKey("Direction"))
                        {
                            ((FlexLayout)g_current_el).Direction = (FlexDirection)e_group_value["Direction"];
                        }
                        if (e_group_value.ContainsKey("ClassStyle"))
                        {
                            ((FlexLayout)g_current_el).Style = AppTheme.getKeyStyleFromString((string)e_group_value["ClassStyle"]);
                        }
                    }
                    // Only a newly built layout marks the form as grouped.
                    if (g_current_el != null)
                    {
                        groups.Add(e_group.Key, g_current_el);
                        noGroups = false;
                    }
                }
            }

            // Per call, one row-wrapping FlexLayout per multi-child _Key. All items sharing that
            // key go into it, and it is inserted where the first such item is met.
            Dictionary<string, FlexLayout> flexLayouts = new Dictionary<string, FlexLayout>();
            foreach (KeyValuePair<string, BaseView> el in elements)
            {
                // The form becomes the delegate of each control, so control events reach the
                // handler methods below.
                el.Value.setDelegate(this);
                form.Add(el.Key, el.Value);
                // The two branches differ only in the container. Without groups, everything goes
                // into base_content. With groups, each control goes into the layout named by its
                // _Group.
                if(noGroups)
                {
                    if (el.Value.IsMultiple)
                    {
                        String multifKey = el.Value._Key;
                        // Each multi-child item is one column wide (see flexWidth). The flex row
                        // it sits in is sized separately below.
                        el.Value.WidthRequest = flexWidth(0, multifKey);
                        if (multifKey != null && !flexLayouts.ContainsKey(multifKey)) 
                        {
                            FlexLayout flex = buildFlex(multifKey);
                            flexLayouts.Add(multifKey, flex);
                            base_content.Children.Add(flexLayouts[multifKey]);

                            flexLayouts[multifKey].Children.Add(el.Value);
                        }
                        else
                        {
                            flexLayouts[multifKey].Children.Add(el.Value);
                        }


                        // The height is recomputed after every added item. For example, with 3
                        // columns and a row height of 50, the 4th item gives ceil(4/3) = 2 rows,
                        // so 100.
                        flexLayouts[multifKey].HeightRequest = flexHeight(flexLayouts[multifKey].Children.Count, multifKey);
                    }
                    else
                    {
                        base_content.Children.Add(el.Value);
                    }
                }
                else
                {
                    // The group is read from the control, as set by setGroup in buildFormElement,
                    // not from the description.
                    String grp_key = el.Value._Group;
                    if (groups.ContainsKey(grp_key))
                    {
                        if (groups[grp_key].GetType() == typeof(StackLayout))
                        {
                            if (el.Value.IsMultiple)
                            {
                                String multifKey = el.Value._Key;
                                el.Value.WidthRequest = flexWidth(0, multifKey);
                                if (multifKey != null && !flexLayouts.ContainsKey(multifKey))
                                {
                                    FlexLayout flex = buildFlex(multifKey);
                                    flexLayouts.Add(multifKey, flex);
                                    ((StackLayout)groups[grp_key]).Children.Add(flexLayouts[multifKey]);
                                    flexLayouts[multifKey].Children.Add(el.Value);
                                }
                                else
                                {
                                    flexLayouts[multifKey].Children.Add(el.Value);
                                }
                                flexLayouts[multifKey].HeightRequest = flexHeight(flexLayouts[multifKey].Children.Count, multifKey);
                            }
                            else
                            {
                                ((StackLayout)groups[grp_key]).Children.Add(el.Value);
                            }
                        }
                        // A group holds exactly one of the two layout types, so at most one of
                        // these blocks runs for a control.
                        if (groups[grp_key].GetType() == typeof(FlexLayout))
                        {
                            if (el.Value.IsMultiple)
                            {
                                String multifKey = el.Value._Key;
                                el.Value.WidthRequest = flexWidth(0, multifKey);

                                if (multifKey != null && !flexLayouts.ContainsKey(multifKey))
                                {
                                    FlexLayout flex = buildFlex(multifKey);
                                    flexLayouts.Add(multifKey, flex);
                                    ((FlexLayout)groups[grp_key]).Children.Add(flexLayouts[multifKey]);
                                    flexLayouts[multifKey].Children.Add(el.Value);
                                }
                                else
                                {
                                    flexLayouts[multifKey].Children.Add(el.Value);
                                }
                                flexLayouts[multifKey].HeightRequest = flexHeight(flexLayouts[multifKey].Children.Count, multifKey);
                            }
                            else
                            {
                                ((FlexLayout)groups[grp_key]).Children.Add(el.Value);
                            }
                        }
                        Console.WriteLine("[groups]:" + grp_key);
                    }
                }
            }
            // Group layouts are appended after any flex rows already placed, in the groups
            // dictionary's enumeration order.
            if(!noGroups)
            {
                foreach(var group in groups)
                {
                    base_content.Children.Add((View)group.Value);
                }
            }
            Content = base_content;
            return this;
        }

        /// <summary>
        /// Returns the per-key "flexColNum" from MultiFlexOptions if present, otherwise the form
        /// default. The option must be a boxed float, and the options object must be a
        /// Dictionary&lt;string, object&gt;, or the casts throw.
        /// </summary>
        public float getFlexColNum(string key = null)
        {
            if (key != null  && _flexColOptions.ContainsKey(key)
                && ((Dictionary<string, object>)_flexColOptions[key]).ContainsKey("flexColNum")
                )
            {
                return  (float)((Dictionary<string, object>)_flexColOptions[key])["flexColNum"];
            }
            return flexColNum;
        }
        /// <summary>
        /// Same lookup as getFlexColNum, but for "flexRowNum".
        /// </summary>
        public float getFlexRowNum(string key = null)
        {
            if (key != null && _flexColOptions.ContainsKey(key)
                && ((Dictionary<string, object>)_flexColOptions[key]).ContainsKey("flexRowNum")
                )
            {
                return (float)((Dictionary<string, object>)_flexColOptions[key])["flexRowNum"];
            }
            return flexRowNum;
            
        }
        /// <summary>
        /// Rows needed for c items times the row height. For example, c = 7 with 3 columns and a
        /// row height of 50 gives ceil(7/3) = 3, so 150.
        /// </summary>
        public float flexHeight(float c = 1, string key = null)
        {
            return Convert.ToInt32(Math.Ceiling(c / getFlexColNum(key))) * getFlexRowNum(key);
        }
        /// <summary>
        /// A w of 0 means compute one column's width: the screen width minus padding on both sides
        /// of every column, split evenly. For example, a width of 360 with 3 columns and padding 10
        /// gives (360 - 40) / 3 ≈ 106.7. Any other w is returned unchanged.
        /// </summary>
        public float flexWidth(float w = 0, string key = null)
        {

            if (w == 0)
            {
                return (ScreenType.SCREEN_WIDTH - flexColPadd * (getFlexColNum(key) + 1) ) / getFlexColNum(key);
            }
            return w;
        }
        /// <summary>
        /// Creates a wrapping row container for multi-child items, starting at one row high.
        /// buildForm grows it as items are added.
        /// </summary>
        public FlexLayout buildFlex(string key = null)
        {
            float _h = flexHeight(1, key);
            FlexLayout f = new FlexLayout 
            {
                Wrap = FlexWrap.Wrap,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.SpaceEvenly,
                AlignItems = FlexAlignItems.Start
            };
            f.HeightRequest = _h;
            return f;
        }

        /// <summary>
        /// Converts _formElems into controls, records groups and multi-child maps, then lays
        /// everything out through buildForm. Running it twice adds the same group names to
        /// _formElemsGroups again, which throws ArgumentException.
        /// </summary>
        public BaseFormView buildElemsAndForm()
        {
            int i = 0;
            int ig = 0;
            // The current group name. A "Group" entry applies to every later entry until the next
            // one, and entries before the first group get null.
            string group = null;
            Dictionary<string, BaseView> inner_elems = new Dictionary<string, BaseView>();
            foreach (var element in _formElems)
            {
                // The fallback key counts only non-group entries, so the third input after one
                // group is "Inpt_2".
                String keyName = "Inpt_" + i.ToString();
                if (element.ContainsKey("Key")) keyName = element["Key"].ToString();
                //group
                if (element.ContainsKey("Component") && element["Component"].Equals("Group"))
                {
                    // Unnamed groups are numbered in order as "Group_0", "Group_1" and so on. A
                    // repeated "Name" throws on Add.
                    String ig_name = "Group_" + ig.ToString();
                    if (element.ContainsKey("Name")) ig_name = element["Name"].ToString();
                    group = ig_name;
                    
                    _formElemsGroups.Add(ig_name, element);
                    ig += 1;
                }
                else
                {
                    // Expands one entry into one control per MultiChild item. The list must be a
                    // List<Dictionary<string, object>>, or the cast throws.
                    if (element.ContainsKey("Component") && element.ContainsKey("MultiChild"))
                    {
                        List<Dictionary<string, object>> items = (List<Dictionary<string, object>>)element["MultiChild"];
                        int itm = 0;
                        foreach (Dictionary<string, object> item in items)
                        {
                            // Each item starts from a copy of the parent entry without its list
                            // and is marked IsMultiple unless the parent says otherwise. It is
                            // then merged with the item's own entries by Utils.MergeDictionary.
                            Dictionary<string, object> item_with_child = new Dictionary<string, object>(element);
                            item_with_child.Remove("MultiChild"); //delete from mapping the array
                            if (!item_with_child.ContainsKey("IsMultiple"))
                            {
                                item_with_child.Add("IsMultiple", true);//mark as Multiple
                            }
                            item_with_child = Utils.MergeDictionary(item, item_with_child);

                            object current_el_mult = buildFormElement(item_with_child, group);
                            if (current_el_mult != null) ((BaseView)current_el_mult)._Index = itm;
                            // The item key is the item's "Value" text, or its position. For
                            // example, parent key "colors" with Value "red" gives form key
                            // "colors@red", and setValues relies on this format.
                            String itemKey = ((item_with_child.ContainsKey("Value")) ? item_with_child["Value"].ToString() : itm.ToString());
                            String multKey = keyName + "@" + itemKey;

                            // Creates the per-parent map on the first item only, so earlier items
                            // under the same key are kept.
                            _formElemsMultichild[keyName] = (_formElemsMultichild.ContainsKey(keyName)) ? _formElemsMultichild[keyName] : new Dictionary<string, object>();

                            // Duplicate item keys, such as two items with the same Value, keep
                            // only the first control. _Index still counts every item.
                            if (current_el_mult != null && !inner_elems.ContainsKey(multKey))
                            {
                                inner_elems.Add(multKey, (BaseView)current_el_mult);
                                _formElemsMultichild[keyName][itemKey] = (BaseView)current_el_mult;
                            }
                            itm++;
                        }
                    }
                    else
                    {
                        object current_el = buildFormElement(element, group);
                        if (current_el != null && !inner_elems.ContainsKey(keyName))
                        {
                            inner_elems.Add(keyName, (BaseView)current_el);
                        }
                    }
                    
                    // Counted only for non-group entries, including ones whose control could not
                    // be built.
                    i++;
                }
            }
            buildForm(inner_elems);
            return this;
        }


        //[REQUEST VALUES]
        public override void setValues(Dictionary<string, object> args)
        {
            // For a List<object> value, each list entry selects the multi-child control
            // "key@entry" and sets it to 1. Entries with no matching control are ignored. For
            // example, {"colors": ["red"]} sets form["colors@red"]. Any other value is passed to
            // the control whose key matches, and unknown keys are skipped.
            foreach(var e in args)
            {
                if (e.Value != null && e.Value is List<object>)
                {
                    List<object> l = (List<object>)e.Value;
                    for(int j = 0; j<l.Count; j++)
                    {
                        String keyname = e.Key+ "@" + l[j].ToString();
                        if (form.ContainsKey(keyname))
                        {
                            Console.WriteLine("[BaseFormView] setValues::" + keyname);
                            Console.WriteLine("[BaseFormView]::" + form[keyname]);
                            form[keyname].setValue(1);
                        }
                    }
                }
                else if (form.ContainsKey(e.Key))
                {
                    form[e.Key].setValue(e.Value);
                }
                
            }
        }
        /// <summary>
        /// Handler for a submit button whose delegate is this form. It gathers values first, so the
        /// validation results that didSubmit reports are fresh.
        /// </summary>
        public void BaseButtonView_Submit(Dictionary<string,object> args)
        {
            Console.WriteLine("[BaseFormView] BaseButtonView_Submit");
            didSubmit(this.formValues());
        }
        /// <summary>
        /// Reads every control into a dictionary and records validation failures along the way.
        /// Only BaseInputView, BaseCheckboxView, BasePickerView and BaseButtonView with IsCheckbox
        /// contribute. Labels, images and plain buttons are left out.
        /// </summary>
        public Dictionary<string, object> formValues()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            // Failures are rebuilt from scratch, so isValidForm reflects only the last call.
            _formElemsFailsValidation.Clear();
            foreach (var el in form)
            {
                String keyName = el.Key;
                String itemKeyName = el.Value._Key;
                // The exact runtime type name is compared, so a subclass of these views matches
                // none of the blocks.
                Type T = el.Value.GetType();
                //test text input
                if (T.Name == "BaseInputView")
                {
                    string el_value = ((BaseInputView)el.Value).getText();


                    // A control is validated only when it is marked validable or required. Any
                    // non-empty message list records it as failed under its form key.
                    if (((BaseInputView)el.Value).IsValidable || ((BaseInputView)el.Value).IsRequired)
                    {
                        List<string> fieldValidation = ((BaseInputView)el.Value).validate();
                        //add field has error
                        if (fieldValidation.Count > 0)
                        {
                            _formElemsFailsValidation.Add(keyName, fieldValidation);
                        }
                    }

                    // Multi-child items are gathered into one list under their shared _Key, not
                    // under their "key@item" form keys. Texts "0", "" and "null" are treated as
                    // unselected and left out, so a list can be empty.
                    if (((BaseInputView)el.Value).IsMultiple)
                    {
                        if (!values.ContainsKey(itemKeyName)) values.Add(itemKeyName, new List<object>());
                        if (el_value == "0") { }
                        else if (el_value == "") { }
                        else if (el_value == "null") { }
                        else { ((List<object>)values[itemKeyName]).Add(el_value); }
                        
                    }
                    else
                    {
                        // Single controls are stored by form key, and their text is kept even when
                        // empty.
                        values.Add(keyName, el_value);
                    }
                   

                }

                //possible test checkbox 
                if (T.Name == "BaseCheckboxView")
                {
                    string el_value = ((BaseCheckboxView)el.Value).getText();

                    if (((BaseCheckboxView)el.Value).IsValidable || ((BaseCheckboxView)el.Value).IsRequired)
                    {
                        List<string> fieldValidation = ((BaseCheckboxView)el.Value).validate();
                        //add field has error
                        if (fieldValidation.Count > 0)
                        {
                            _formElemsFailsValidation.Add(keyName, fieldValidation);
                        }
                    }

                    if (((BaseCheckboxView)el.Value).IsMultiple)
                    {
                        if (!values.ContainsKey(itemKeyName)) values.Add(itemKeyName, new List<object>());
                        if (el_value == "0") { }
                        else if (el_value == "") { }
                        else if (el_value == "null") { }
                        else { ((List<object>)values[itemKeyName]).Add(el_value); }
                    }
                    else
                    {
                        values.Add(keyName, el_value);
                    }
                }

                if (T.Name == "BasePickerView")
                {
                    string el_value = ((BasePickerView)el.Value).getText();

                    if (((BasePickerView)el.Value).IsValidable || ((BasePickerView)el.Value).IsRequired)
                    {
                        List<string> fieldValidation = ((BasePickerView)el.Value).validate();
                        //add field has error
                        if (fieldValidation.Count > 0)
                        {
                            _formElemsFailsValidation.Add(keyName, fieldValidation);
                        }
                    }
                    if (((BasePickerView)el.Value).IsMultiple)
                    {
                        if (!values.ContainsKey(itemKeyName)) values.Add(itemKeyName, new List<object>());
                        if (el_value == "0") { }
                        else if (el_value == "") { }
                        else if (el_value == "null") { }
                        else { ((List<object>)values[itemKeyName]).Add(el_value); }
                    }
                    else
                    {
                        values.Add(keyName, el_value);
                    }
                }

                //possible test checkbox 
                if (T.Name == "BaseButtonView" && ((BaseButtonView)el.Value).IsCheckbox)
                {
                    // Only buttons marked as checkboxes reach here. They follow the same
                    // validate-then-collect steps as the other types.
                    string el_value = ((BaseButtonView)el.Value).getText();
                    if (((BaseButtonView)el.Value).IsValidable || ((BaseButtonView)el.Value).IsRequired)
                    {
                        List<string> fieldValidation = ((BaseButtonView)el.Value).validate();
                        //add field has error
                        if (fieldValidation.Count > 0)
                        {
                            _formElemsFailsValidation.Add(keyName, fieldValidation);
                        }
                    }

                    if (((BaseButtonView)el.Value).IsMultiple)
                    {
                        if (!values.ContainsKey(itemKeyName)) values.Add(itemKeyName, new List<object>());
                        if (el_value == "0") {}
                        else if (el_value == "") { }
                        else if (el_value == "null") { }
                        else{ ((List<object>)values[itemKeyName]).Add(el_value);  }
                        
                    }
                    else
                    {
                        values.Add(keyName, el_value);
                    }


                }


            }

            // Callers should read isValidForm or errorValidationFormFields only after this has
            // run.
            return values;
        }
        /// <summary>
        /// True when the last formValues call recorded no failures. It is also true if formValues
        /// has never run.
        /// </summary>
        public bool isValidForm()
        {
            return _formElemsFailsValidation.Count == 0;
        }
        /// <summary>
        /// Returns the live failure dictionary, so the next formValues call clears and refills what
        /// the caller holds.
        /// </summary>
        public Dictionary<string, object> errorValidationFormFields()
        {
            return _formElemsFailsValidation;
        }

        //Delegate
        public virtual void didSubmit(Dictionary<string, object> args)
        {
            // Packs validity, errors and data into one "didSubmit" event for onEvtData.
            // "validatorErrors" is the same dictionary instance that formValues clears and refills
            // later.
            Console.WriteLine("didSubmit");
            Console.WriteLine(_formElemsFailsValidation);
            bool isvalidform = this.isValidForm();

            Dictionary<string, object> _didSubmitResponse = new Dictionary<string, object>
            {
                { "isValid", isvalidform },
                { "validatorErrors", this._formElemsFailsValidation },
                { "data", args }
            };
            onEvtData("didSubmit", _didSubmitResponse);
        }
        /// <summary>
        /// Each control event handler here only re-raises the arguments through onEvtData under a
        /// name without the "Base" prefix.
        /// </summary>
        public virtual void BasePickerView_SelectedIndexChanged(Dictionary<string, object> args)
        {
            onEvtData("PickerView_SelectedIndexChanged", args);
        }

        public virtual void BasePickerView_OnDateChanged(Dictionary<string, object> args)
        {
            onEvtData("PickerView_DateChanged", args);
        }
        public virtual void BasePickerView_OnTimeSelected(Dictionary<string, object> args)
        {
            onEvtData("PickerView_TimeSelected", args);
        }
        //Delegates base input
        public virtual void BaseInputView_Focused(Dictionary<string, object> args)
        {
            onEvtData("InputView_Focused", args);
        }
        public virtual void BaseInputView_UnFocused(Dictionary<string, object> args)
        {
            onEvtData("InputView_UnFocused", args);
        }
        public virtual void BaseInputView_TextChanged(Dictionary<string, object> args)
        {
            onEvtData("InputView_TextChanged", args);
        }
        public virtual void BaseInputView_Completed(Dictionary<string, object> args)
        {
            onEvtData("InputView_Completed", args);
        }

        //Base Button
        public virtual void BaseButtonView_Click(Dictionary<string, object> args)
        {
            onEvtData("ButtonView_Click", args);
        }


        //MultiChildEvts 
        public virtual void BasePickerView_LabelClick(Dictionary<string, object> args)
        {
            onEvtData("PickerView_LabelClick", args);
        }
        public virtual void BaseInputView_LabelClick(Dictionary<string, object> args)
        {
            onEvtData("InputView_LabelClick", args);
        }
        public virtual void BaseButtonView_LabelClick(Dictionary<string, object> args)
        {
            onEvtData("ButtonView_LabelClick", args);
        }
        public virtual void BaseCheckboxView_LabelClick(Dictionary<string, object> args)
        {
            onEvtData("CheckboxView_LabelClick", args);
        }

        /// <summary>
        /// Writes a log line and ignores its arguments.
        /// </summary>
        public void circleValidator(Dictionary<string, object> args)
        {
            Console.WriteLine("cicleValidator");
        }


        /// <summary>
        /// The name must be the form key, so multi-child items need the "key@item" form. Returns
        /// null when the name is absent.
        /// </summary>
        public object getFormElement(String name)
        {
            Console.WriteLine("getFormElement");
            if (form.ContainsKey(name)) {
                return form[name];
            }
            return null;        }
        /// <summary>
        /// Returns the StackLayout or FlexLayout built for that group name, or null if buildForm
        /// has not created it.
        /// </summary>
        public object getGroupElement(String name)
        {
            Console.WriteLine("getGroupElement");
            if (groups.ContainsKey(name))
            {
                return groups[name];
            }
            return null; 
        }

        /// <summary>
        /// Clears one named control by setting an empty string, and only when Utils.getProperty
        /// reports true for "Text". Calling it without a name, or with an unknown one, does
        /// nothing.
        /// </summary>
        public void reset(String input=null)
        {
            if(input != null && form.ContainsKey(input))
            {
                 
                BaseView _element;
                if (form.TryGetValue(input, out _element))
                {
                    if (Utils.getProperty(_element, "Text"))
                    {
                        _element.setValue(string.Empty);
                    }
                }
            }
        }
    }
}
