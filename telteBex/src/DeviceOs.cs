/*
 * Flags an iOS or Android runtime platform, computed once at type initialization.
 */
using Xamarin.Forms;

class DeviceOs
{
    public static readonly bool IS_IOS = Device.RuntimePlatform == Device.iOS;
    public static readonly bool IS_ANDROID = Device.RuntimePlatform == Device.Android;
}
