/*
 * Fills a slide's Image, Title and Description elements from a key/value dictionary, after handing
 * the whole dictionary to baseData. The static seeder builds a slide with placeholder title and
 * description text.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using telteBex.components;

namespace telteBex.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseSlideView : BaseView
    {
        public BaseSlideView () : base(null)
        {
			this._Name = "BaseSlideView";
			InitializeComponent ();
		}
        public BaseSlideView(Object _del) : base(_del)
        {
            this._Name = "BaseSlideView";
            InitializeComponent();
        }
        public override void buildData(Dictionary<string, object> parameters)
        {
			this.baseData(parameters);
			foreach (var d in parameters)
			{
				// Keys with no element of that name in the XAML are skipped, and keys other than
				// the three handled here do nothing. These values are cast to String, so a
				// non-string value throws InvalidCastException.
				if (this.FindByName(@d.Key)!=null) 
				{
					if (@d.Key=="Image") 
					{
						this.Image.Source = (String)d.Value;
					}
					if (@d.Key=="Title") 
					{
						this.Title.Text = (String)d.Value;
					}
					if (@d.Key=="Description") 
					{
						this.Description.Text = (String)d.Value;
					}
				}
			}
            
        }
        public static BaseSlideView seeder(Object _del)
        {
            var dat = new BaseSlideView(_del);
            // No "Image" entry is passed, so the seeded slide's image source stays unset.
            dat.buildData(new Dictionary<string, object>
            {
				{"Title","Benvenuto"},
				{"Description","Lorem Ipsum è un testo segnaposto utilizzato nel settore della tipografia e della stampa. Lorem Ipsum è considerato il testo segnaposto standard sin dal"}
			});
            return dat;
        }
    }
}
