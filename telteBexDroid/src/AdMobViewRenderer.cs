/*
 * Renders each shared AdMobView as a native AdMob banner. When an element is attached, and again
 * whenever its AdUnitId changes, a fresh AdView is built from the element's current ad unit id.
 * That view becomes the native control and is told to load an ad right away, sized as a smart
 * banner that fills its parent.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Widget;
using System.ComponentModel;
using telteBex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdMobView), typeof(AdMobViewRenderer))]
namespace telteBex.Droid
{
    public class AdMobViewRenderer : ViewRenderer<AdMobView, AdView>
    {
        public AdMobViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                // Only attaching a new element builds a view; detaching an element leaves the
                // existing native control in place.
                SetNativeControl(CreateAdView());
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The native view takes its ad unit id only once, so a later AdUnitId gets a new AdView,
            // which requests an ad for it.
            if (e.PropertyName == "AdUnitId")
            {
                SetNativeControl(CreateAdView());
            }
        }

        AdView CreateAdView()
        {
            var adView = new AdView(Context);
            adView.AdSize = AdSize.SmartBanner;
            // This reads Element, so it must only run once an element is attached, which both
            // callers ensure.
            adView.AdUnitId = Element.AdUnitId;
            adView.LayoutParameters = new LinearLayout.LayoutParams(
                global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.MatchParent);

            AdRequest adRequest = new AdRequest.Builder().Build();
            adView.LoadAd(adRequest);

            return adView;
        }
    }
}
