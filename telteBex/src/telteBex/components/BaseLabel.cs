/*
 * Wraps one Xamarin.Forms Label as a BaseView component whose look comes from a key/value
 * parameter dictionary. buildData first passes the dictionary to baseData, then copies each
 * recognized key into the underscore fields. Only after that loop does it build a fresh Label from
 * those fields, attach a tap recognizer and make the label the Content. setValue later changes
 * only the text, and seeder builds the smallest working instance from a single Text key.
 */
using telteBex.theme;
using telteBex.views;
using System.Collections.Generic;
using Xamarin.Forms;

namespace telteBex.components
{
    /// <summary>
    ///   BaseLabel Form.
    /// </summary>
    public class BaseLabel : BaseView
    {
        /// <summary>
        /// buildData replaces this with a new Label, so a reference taken before buildData points
        /// at a label that is no longer shown.
        /// </summary>
        public Label topBoxLabel = new Label();
        public int _Height = 35;
        public string _BackgroundColor = "transparent";
        public string _TextColor = "000000";
        public float _TextSize = 20;
        public TextAlignment _TextAlign;
        public string _Text = "";
        public Style _StyleClass;
        public LineBreakMode _WordWrap = LineBreakMode.WordWrap;
        public BaseLabel() : base(null)
        {
            _Name = "BaseLabel";
        }

        public BaseLabel(object _del) : base(_del)
        {
            _Name = "BaseLabel";
        }
        /// <summary>
        /// Sends taps on the current topBoxLabel to onLabelClick; it must run after buildData
        /// recreates the label, or the recognizer would sit on a label that is not displayed.
        /// </summary>
        private void preInit()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += onLabelClick;
            topBoxLabel.GestureRecognizers.Add(tapGestureRecognizer);
        }
        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);
            // Keys are matched exactly and independently, and unknown keys are ignored. Each value
            // is cast rather than converted, so it must already have the exact type: Height an
            // int, TextSize a float such as 24f, TextAlign a TextAlignment, WordWrap a
            // LineBreakMode.
            foreach (KeyValuePair<string, object> o in parameters)
            {
                if (o.Key == "Height")
                {
                    _Height = (int)o.Value;
                }
                if (o.Key == "Text")
                {
                    // A null value is stored as an empty string so the label text is never null.
                    _Text = o.Value != null ? (string)o.Value : "";
                }
                if (o.Key == "BackgroundColor")
                {
                    _BackgroundColor = (string)o.Value;
                }
                if (o.Key == "TextColor")
                {
                    _TextColor = (string)o.Value;
                }
                if (o.Key == "TextSize")
                {
                    _TextSize = (float)o.Value;
                }
                if (o.Key == "TextAlign")
                {
                    _TextAlign = (TextAlignment)o.Value;
                }
                if (o.Key == "WordWrap")
                {
                    _WordWrap = (LineBreakMode)o.Value;
                }
                if (o.Key == "ClassStyle")
                {
                    _StyleClass = AppTheme.getKeyStyleFromString((string)o.Value);
                }
                // Only the presence of either key matters; its value is never read.
                if (o.Key == "IsMultiple" || o.Key == "MultiChild")
                {
                    IsMultiple = true;
                }
            }
            // Vertical alignment is always centred; horizontal alignment, color and font size come
            // from the fields filled in the loop above.
            topBoxLabel = new Label() { Text = _Text, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = _TextAlign, TextColor = Utils.color(_TextColor), FontSize = _TextSize };
            if (_StyleClass != null)
            {

                // Set after the direct properties; Xamarin.Forms gives locally set values
                // precedence over style setters, so the text, color and size above still win.
                topBoxLabel.Style = _StyleClass;
            }
            topBoxLabel.LineBreakMode = _WordWrap;
            preInit();
            Content = topBoxLabel;

        }

        /// <summary>
        /// val must be a string or null, since it is cast directly.
        /// </summary>
        public override void setValue(object val)
        {
            if (topBoxLabel != null)
            {
                topBoxLabel.Text = (string)val;
            }
        }

        /// <summary>
        /// Builds a label showing the text "Label" with every other field at its default.
        /// </summary>
        public static BaseLabel seeder(object _del)
        {
            BaseLabel bl = new BaseLabel(_del);
            bl.buildData(new Dictionary<string, object>() {
                { "Text", "Label" }
            });
            return bl;
        }

    }
}
