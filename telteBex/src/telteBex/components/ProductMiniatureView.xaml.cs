/*
 * Shows one product as a thumbnail view. Its image, name, category and button image are set from a
 * key/value dictionary, and taps are passed on to the base view as a named event.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

#pragma warning disable 1591

namespace telteBex.components
{
    public partial class ProductMiniatureView : BaseView {
        /// <summary>
        /// Passes null to the base in place of the object the other constructor takes.
        /// </summary>
        public ProductMiniatureView() : base(null) {
            _Name = "ProductMiniatureView";
            InitializeComponent();
        }
        public ProductMiniatureView (object _del) : base(_del) {
            _Name = "ProductMiniatureView";
            InitializeComponent();
        }
        /// <summary>
        /// Hands the whole dictionary to baseData first, then matches keys case-sensitively and
        /// ignores unknown keys. Each matched value is cast to string, so a value of another type
        /// throws InvalidCastException.
        /// </summary>
        public override void buildData(Dictionary<string, object> parameters) {
            base.baseData(parameters);
            foreach(KeyValuePair<string, object> data in parameters) {
                if (data.Key == "ThumbnailSource") {
                    Thumbnail.Source = (string)data.Value;
                }
                if (data.Key == "Name") {
                    Name.Text = (string)data.Value;
                }
                if (data.Key == "Category") {
                    Category.Text = (string)data.Value;
                }
                if (data.Key == "ImageButtonSource") {
                    imageButton.Source = (string)data.Value;
                }
            }
        }
        /// <summary>
        /// Passes sender and args unchanged to onEvt. Listeners must match this exact event name.
        /// </summary>
        public void GoToCart (Object sender, EventArgs args) {
            base.onEvt("GoToCArt", sender, args);
        }
    }
}
