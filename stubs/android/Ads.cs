// Stand-in for Google Mobile Ads (Android.Gms.Ads), an ad service: not rebuilt. The banner keeps
// its size and unit id (which, as on the device, can be set only once) and counts the requests it
// is asked to load; no ad is ever served.
using System;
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

        string adUnitId;

        public string AdUnitId
        {
            get => adUnitId;
            set => adUnitId = adUnitId == null ? value : throw new InvalidOperationException("this AdView has its ad unit id already");
        }

        public int RequestsLoaded { get; private set; }

        public void LoadAd(AdRequest request) => RequestsLoaded++;
    }
}
