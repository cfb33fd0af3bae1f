/*
 * Promotional card view whose XAML-named labels Title, Expire and Sale take their text from a
 * string-keyed parameter dictionary. Both constructors hand the delegate object, or null, to
 * BaseView, set _Name and then call InitializeComponent so the named labels exist before any data
 * arrives. buildStyle only forwards to baseStyle, while buildData first passes the whole
 * dictionary to baseData and then copies the matching entries onto the labels. The static seeder
 * builds one populated instance from fixed sample values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;

namespace telteBex.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoView : BaseView
    {
        public PromoView() : base(null)
        {
            _Name = "PromoView";
            InitializeComponent();
        }
        public PromoView(object _del) : base(_del)
        {
            _Name = "PromoView";
            InitializeComponent();
        }
        public override void buildStyle(Dictionary<String, object> parameters)
        {
            baseStyle(parameters);
        }

        public override void buildData(Dictionary<String, object> parameters)
        {
            baseData(parameters);
            // A key is skipped unless an element of that name exists in the XAML namescope. Of the
            // named elements, only Title, Expire and Sale are set here, and their values must be
            // strings or the cast throws InvalidCastException.
            foreach (KeyValuePair<String, object> entry in parameters)
            {
                if (FindByName(entry.Key) != null)
                {
                    if (entry.Key == "Title")
                    {
                        Title.Text = (string)entry.Value;
                    }
                    if (entry.Key == "Expire")
                    {
                        Expire.Text = (string)entry.Value;
                    }
                    if (entry.Key == "Sale")
                    {
                        Sale.Text = (string)entry.Value;
                    }
                }
            }
        }

        public static PromoView seeder(object _del)
        {
            PromoView obj = new PromoView(_del);
            // In this sample, IdPromo and BackgroundTitolo still reach baseData, but the loop sets
            // no label from them. Sale sets the Sale label to 100%.
            obj.buildData(new Dictionary<string, object>(){
                {"IdPromo", 1},
                {"Sale", "100%"},
                {"Title", "Titolo di Test1"},
                {"Expire", "10/10/2100"},
                {"BackgroundTitolo", "#ccc"},
            });
            return obj;
        }
    }
}
