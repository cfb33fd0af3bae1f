/*
 * Builds an image view wrapped in a clipping frame from a dictionary of named parameters.
 * buildData first calls baseData, then copies recognised keys into the underscore fields, then
 * creates a new Frame and Image from those fields and sets the frame as Content. setValue later
 * swaps only the image source, and seeder builds an instance from an empty dictionary so every
 * field keeps its default.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using telteBex.theme;

namespace telteBex.components
{
	public class BaseImage : BaseView
    {

         /// <summary>
         /// Stays 0 unless a Width parameter is given, and is passed unchanged to the width and
         /// minimum-width requests of both the frame and the image.
         /// </summary>
         public float _Width;
         public float _Corner;
         /// <summary>
         /// Stays null unless ImageDark is supplied, and is only used when App.ThemeMode is "DARK".
         /// </summary>
         public Xamarin.Forms.ImageSource _ImageDark;
         public Xamarin.Forms.Style _StyleClass;
        
         public float _Height = 100;
         public string _BackgroundColor = "ffffff";
         public Xamarin.Forms.ImageSource _Image = "assets/images/default.png";
         public Xamarin.Forms.Aspect _Aspect = Aspect.AspectFill;
        
         /// <summary>
         /// Both controls are replaced with new instances on each buildData call.
         /// </summary>
         public Xamarin.Forms.Image topBoxImage = new Xamarin.Forms.Image(); 
         public Xamarin.Forms.Frame frameBoxImage = new Xamarin.Forms.Frame();  

         public string _Position = "center";

        public BaseImage() : base(null)
        {   
            _Name = "BaseImage";
        } 

        public BaseImage(Object _del) : base(_del)
        {
            _Name = "BaseImage";
        }

        /// <summary>
        /// Keys match case-sensitively and values are cast directly, so numeric keys need a boxed
        /// float. For example, {"Height": 200f} sets _Height to 200, while a boxed int 200 throws
        /// InvalidCastException. Image and ImageUrl both write _Image, so whichever is enumerated
        /// later wins.
        /// </summary>
        public override void buildData(Dictionary<string, Object> parameters)
        {
            baseData(parameters);
            foreach (KeyValuePair<string, object> data in parameters)
            {   
                if(data.Key == "Height")
                {
                    _Height = (float)data.Value;
                }
                if(data.Key == "Width")
                {
                    _Width = (float)data.Value;
                }
                if(data.Key == "Position")
                {
                    _Position = (string)data.Value;
                }
                if(data.Key == "Aspect")
                {
                    _Aspect = (Aspect)data.Value;
                }
                if(data.Key == "Image")
                {
                    _Image = ImageSource.FromFile((string)data.Value);
                }
                if(data.Key == "ImageDark")
                {
                    _ImageDark = ImageSource.FromFile((string)data.Value);
                }
                if(data.Key == "ImageUrl")
                {
                    _Image = ImageSource.FromUri(new System.Uri((string)data.Value));
                }
                if(data.Key == "BackgroundColor")
                {
                    _BackgroundColor = (string)data.Value;
                }
                if(data.Key == "ClassStyle")
                {
                    _StyleClass = AppTheme.getKeyStyleFromString( (string)data.Value );
                }
                if(data.Key == "Corner")
                {
                    _Corner = (float)data.Value;
                }  
                // Only the key's presence matters; its value is ignored.
                if(data.Key == "IsMultiple" || data.Key == "MultiChild")
                {
                    IsMultiple = true;
                }                              
            }

            // to create frame
            frameBoxImage = new Frame{
                HeightRequest = _Height, WidthRequest = _Width,
                MinimumHeightRequest = _Height, MinimumWidthRequest = _Width,
                HorizontalOptions = ( _Position == "center")? LayoutOptions.CenterAndExpand : LayoutOptions.Start,
                VerticalOptions = ( _Position == "center")? LayoutOptions.CenterAndExpand : LayoutOptions.Start,
                HasShadow = false, 
                IsClippedToBounds = true,
                CornerRadius = _Corner, 
                Padding = 0, Margin = 0,
                BackgroundColor = Utils.color( _BackgroundColor  )
            };            

            // With Position "center", the image is centred inside a frame that centres and
            // expands. Any other Position value, not just "left", gives Start for both controls.
            topBoxImage  = new Image(){
                Source = _Image, 
                Aspect = _Aspect,
                WidthRequest = _Width,
                HeightRequest = _Height,
                MinimumHeightRequest = _Height, MinimumWidthRequest = _Width,

                HorizontalOptions = ( _Position == "center")? LayoutOptions.Center : LayoutOptions.Start,
                VerticalOptions = ( _Position == "center")? LayoutOptions.Center : LayoutOptions.Start,

                Margin = 0,
                BackgroundColor = Utils.color( _BackgroundColor )
            };


            topBoxImage.WidthRequest = _Width;
            // The dark source is applied after construction, so it overrides both Image and
            // ImageUrl.
            if( App.ThemeMode != null && App.ThemeMode == "DARK" && _ImageDark != null )
            {
                topBoxImage.Source = _ImageDark;
            }  

            // The style goes only on the frame, after its inline properties have been set.
            if(_StyleClass != null)
            {
                frameBoxImage.Style = _StyleClass;
            }


            frameBoxImage.Content = topBoxImage;
            Content = frameBoxImage;
        }

        /// <summary>
        /// val must be an ImageSource or null, or the cast throws. The dark-theme check is not
        /// repeated here.
        /// </summary>
        public override void setValue(Object val)
        {
            if(topBoxImage != null )
            {
                topBoxImage.Source = (ImageSource)val;
            }
        }   

        /// <summary>
        /// With no parameters, the view is 100 high and 0 wide, with the default asset and a
        /// "ffffff" background.
        /// </summary>
        public static BaseImage seeder(Object _del) {
            BaseImage _item = new BaseImage(_del);
            _item.buildData(new Dictionary<string, Object>());
            return _item;
        }                
	}
}
