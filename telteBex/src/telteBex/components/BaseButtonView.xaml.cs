/*
 * A button view that acts as a plain, submit, reset, checkbox or image button, set up from a
 * parameter dictionary. Both constructors run preInit, which hides the label and wires a tap on
 * it. buildData applies default styles and then handles each key, moving click handlers between
 * onClick, OnSubmit and OnSelected on both the Button and the ImageButton. Checkbox state lives in
 * IsSelected and selVal, which OnSelected, setValue, getText and validate read or change. The
 * handlers raise named events through onEvt.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace telteBex.components
{
    using theme = theme.AppTheme;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseButtonView : BaseView
    {

        public bool IsSubmit;
        public bool IsReset;
        public bool IsCheckbox;
        public bool IsSelected;
        public bool IsRequired;
        public bool IsImageButton;
        public bool IsValidable;

        /// <summary>
        /// The value getText reports while selected; buildData replaces it only when IsCheckbox is
        /// already true at the moment the "Value" key is handled.
        /// </summary>
        public string selVal = "1";
        /// <summary>
        /// Validator names run by validate against selVal; buildData sets IsValidable to true
        /// whenever this list is non-empty.
        /// </summary>
        public List<string> typesValidable = new List<string>();

        public BaseButtonView():base(null){
            _Name = "BaseButtonView";

            InitializeComponent();
            preInit();
        }

        public BaseButtonView(object _del) : base(_del)
        {
            _Name = "BaseButtonView";

            InitializeComponent();
            preInit();

        }

        /// <summary>
        /// The tap recognizer routes label taps to onLabelClick. The label stays hidden until
        /// showLabel gives it text.
        /// </summary>
        void preInit() {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += new System.EventHandler(onLabelClick);
            Label.GestureRecognizers.Add(tap);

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

            // Default styles are set before the loop so that later style keys in the same call can
            // override them.
            Button.Style = theme.getKeyStyleFromString("buttonDefault");
            ImageButton.Style = theme.getKeyStyleFromString("buttonImageDefault");

            foreach (var (key, value) in parameters)
            {

                if(Utils.getProperty(new Button(), key.ToString())){
                    if(key == "Text"){
                        Button.Text = value.ToString();
                    }
                }

                if (key == "Label"){
                    showLabel(value.ToString());
                }
                if (key == "LabelSpan"){
                    showLabel(value.ToString(), true);
                }
                // The order keys are visited in matters: if "Value" is visited before
                // "IsCheckbox", it is ignored and selVal stays "1".
                if (key == "Value" && IsCheckbox){
                    selVal = (string)value;
                }

                if (key == "ClassStyle" && !IsCheckbox){
                    Button.Style = theme.getKeyStyleFromString(value.ToString());
                }
                if (key == "ClassStyleImage" && !IsCheckbox){
                    ImageButton.Style = theme.getKeyStyleFromString(value.ToString());
                }

                // Only one of the two controls is visible at a time, and it is chosen by this
                // flag.
                if (key == "IsImageButton"){
                    IsImageButton = (bool)value;
                    ImageButton.IsVisible= IsImageButton;
                    Button.IsVisible = !IsImageButton;
                }
                if (key == "Image") { ImageButton.Source = ImageSource.FromFile(value.ToString()); }
                if (key == "ImageUrl") { ImageButton.Source = ImageSource.FromUri(new Uri(value.ToString())); }

                // Removing a handler that is not attached does nothing, so this swap is harmless
                // when onClick was never wired. If "IsCheckbox" was handled first, this whole
                // block is skipped.
                if (key == "IsSubmit" && !IsCheckbox){
                    IsSubmit = true;

                    Button.Style = theme.getKeyStyleFromString("buttonSubmit");
                    Button.Clicked -= new System.EventHandler(onClick);
                    Button.Clicked += new System.EventHandler(OnSubmit);

                    ImageButton.Clicked -= new System.EventHandler(onClick);
                    ImageButton.Clicked += new System.EventHandler(OnSubmit);

                }
                // This removes whichever handler the submit step left attached, OnSubmit or
                // onClick, before wiring OnSelected, so each tap only toggles selection.
                if (key == "IsCheckbox"){
                    IsCheckbox = true;

                    Button.Style = theme.getKeyStyleFromString("buttonCheckbox");
                    ImageButton.Style = theme.getKeyStyleFromString("buttonImageCheckbox");

                    if (IsSubmit){
                        Button.Clicked -= new System.EventHandler(OnSubmit);
                        ImageButton.Clicked -= new System.EventHandler(OnSubmit);
                    } else { 
                        Button.Clicked -= new System.EventHandler(onClick); 
                        ImageButton.Clicked -= new System.EventHandler(onClick);
                    }
                    Button.Clicked += new System.EventHandler(OnSelected); 
                    ImageButton.Clicked += new System.EventHandler(OnSelected); 
                }

                if (key == "IsReset")
                {
                    Button.Style = theme.getKeyStyleFromString("buttonReset");
                    IsReset = true;
                }
                if (key == "IsValidable"){
                    IsValidable= (bool)value;
                }
                if (key == "IsRequired"){
                    IsRequired = (bool)value;
                }

                if (key == "IsMultiple" || key == "MultiChild"){
                    IsMultiple = true;
                }
                if (key == "typesValidable"){
                    typesValidable = (List<string>)value;
                }
                
            }

            // A non-empty list turns validation on even if "IsValidable" was passed as false.
            if (typesValidable.Count>0) {
                IsValidable = true;
            }
        }

        /// <summary>
        /// Each call flips the selection, swaps both controls to the matching active or inactive
        /// checkbox style, and then raises "Selected".
        /// </summary>
        public void OnSelected(object sender, System.EventArgs args){

            IsSelected = !IsSelected;

            if (IsSelected){
                Button.Style = theme.getKeyStyleFromString("buttonCheckboxActive");
                ImageButton.Style = theme.getKeyStyleFromString("buttonImageCheckboxActive");
            } else {
                Button.Style = theme.getKeyStyleFromString("buttonCheckbox");
                ImageButton.Style = theme.getKeyStyleFromString("buttonImageCheckbox");
            }

            onEvt("Selected", sender, args);

        }

        public void OnSubmit(object sender, System.EventArgs args){
            onEvt("Submit", sender, args);
        }
        public void onPressed(object sender, System.EventArgs args){
            onEvt("Pressed", sender, args);
        }
        public void onReleased(object sender, System.EventArgs args){
            onEvt("Released", sender, args);
        }

        /// <summary>
        /// Returns one "name|value|settings" string for each failure. For example, a failing
        /// validator "x" on selVal "abc" gives "x|abc|", because the null settings concatenate as
        /// empty. An empty list means the value is valid.
        /// </summary>
        public List<string> validate(){

            List<string> validator_errors= new List<string>();

            // An optional button with an empty value skips every check.
            if (!IsRequired && selVal == "" ){
                return validator_errors;
            }

            if (IsValidable){
                foreach (string validName in typesValidable){
                    object settings = null;
                    if (!Validator.isValid(validName, selVal, settings)){
                        validator_errors.Add(validName + "|" + selVal + "|" + settings);
                    }
                }
            }

           // A required button fails while it is unselected, even when selVal would pass, and the
           // literal "null" is appended here.
           if(IsRequired && (!IsSelected || !Validator.isValid("IsRequired", selVal)) ){
                validator_errors.Add("IsRequired|" + selVal + "|null");
           }

            return validator_errors;

        }

        public bool isValid(){
            return validate().Count == 0;
        }

        /// <summary>
        /// If both arguments are given, the URL wins because it is assigned last. A malformed URL
        /// throws from the Uri constructor, and the catch swallows it, leaving the file source that
        /// was already set, if any.
        /// </summary>
        public void setImage(string _file = null, string _url = null){

            try
            {
                if (_file != null)
                {
                    ImageButton.Source = ImageSource.FromFile(_file);
                }
                if (_url != null)
                {
                    ImageButton.Source = ImageSource.FromUri(new Uri(_url));
                }
            }
            catch (Exception)
            {
            }
        }

        public override void setValue(object _val)
        {
            // Any non-null value whose string form is neither "0" nor "null" selects the button.
            // For example, 0 gives "0" and unselects it, while "1" or 5 selects it.
            IsSelected = (_val != null ? (_val + "" != "0" && _val + "" != "null") : false);


            if (IsSelected) {
                Button.Style = theme.getKeyStyleFromString("buttonCheckboxActive");
                ImageButton.Style = theme.getKeyStyleFromString("buttonImageCheckboxActive");
            }
            else
            {
                Button.Style = theme.getKeyStyleFromString("buttonCheckbox");
                ImageButton.Style = theme.getKeyStyleFromString("buttonImageCheckbox");
            }

        }

        internal string getText()
        {

            // An unselected button always reports "0", whatever selVal holds.
            if (!IsSelected) {
                return "0";
            }

            return selVal;
        }

        /// <summary>
        /// A null label changes nothing. Span text is split on '|', so "Name|*" puts "Name" in
        /// LabelSpan1 and "*" in LabelSpan2, and any parts after the second are dropped. The label
        /// is made visible in both modes.
        /// </summary>
        public void showLabel(string _label = null,bool isSpan = false)
        {
            if (_label != null){
                
                if (isSpan){
                    string[] arr = _label.Split('|');
                    LabelSpan1.Text = arr[0];
                    if(arr.Length > 1) {
                        LabelSpan2.Text = arr[1];
                    }
                }else{
                    Label.Text = _label;
                }

                Label.IsVisible = true;
            }
        }


        /// <summary>
        /// Builds a sample instance whose label shows the text "Label".
        /// </summary>
        public static BaseButtonView seeder(object _del){
            BaseButtonView view = new BaseButtonView(_del);
            view.buildData(new Dictionary<string,object>{ { "Label", "Label" }, { "Button", "Button" } });
            return view;    
        }

    }
}
