// Stand-in for OneSignalSDK.Xamarin, the push service (not served here, not rebuilt): it records
// the app id it is started with and the tags it is sent.
using System.Collections.Generic;

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        public string AppId { get; private set; }

        public Dictionary<string, string> Tags { get; } = new Dictionary<string, string>();

        public void Initialize(string appId) => AppId = appId;

        public void SendTag(string key, string value) => Tags[key] = value;
    }
}
