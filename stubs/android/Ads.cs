// Stand-in for Google Mobile Ads (Android.Gms.Ads), an ad service: not rebuilt. The banner keeps
// its size and unit id and counts the requests it is asked to load; no ad is ever served.
using Android.Content;

namespace Android.Gms.Ads
{
    public class AdSize
    {
        public static AdSize SmartBanner { get; } = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdView : Android.Views.ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdSize AdSize { get; set; }

        public string AdUnitId { get; set; }

        public int RequestsLoaded { get; private set; }

        public void LoadAd(AdRequest request) => RequestsLoaded++;
    }
}
