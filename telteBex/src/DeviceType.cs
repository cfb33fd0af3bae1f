/*
 * Classifies the running device into static boolean flags from the Xamarin.Forms platform and
 * idiom, and splits iOS phones and tablets further by exact values of ScreenType.SCREEN_WIDTH.
 * Every flag is read-only and gets its value once, when the type is first initialized.
 */
using Xamarin.Forms;

class DeviceType
{
    /// <summary>
    /// Checks platform and idiom only, so it is true for every iOS phone whatever its width.
    /// </summary>
    public static readonly bool IPHONE = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone;

    /// <summary>
    /// This is the only range check. The other width-based iPhone flags need an exact width, so a
    /// width of 600 sets none of them while IPHONE stays true.
    /// </summary>
    public static readonly bool IS_IPHONE_4_OR_LESS = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone && ScreenType.SCREEN_WIDTH < 568;

    public static readonly bool IS_IPHONE_5 = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone && ScreenType.SCREEN_WIDTH == 568;

    public static readonly bool IS_IPHONE_6_7 = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone && ScreenType.SCREEN_WIDTH == 667;

    public static readonly bool IS_IPHONE_6P_7P = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone && ScreenType.SCREEN_WIDTH == 736;

    public static readonly bool IS_IPHONE_X = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Phone && ScreenType.SCREEN_WIDTH == 812;

    public static readonly bool IPAD = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet;

    public static readonly bool IS_IPAD = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet && ScreenType.SCREEN_WIDTH == 1024;

    public static readonly bool IS_IPAD_PRO = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet && ScreenType.SCREEN_WIDTH == 1366;

    /// <summary>
    /// Takes the value DeviceOs computed instead of testing the platform again.
    /// </summary>
    public static readonly bool IS_IOS = DeviceOs.IS_IOS;

    public static readonly bool IS_ANDROID = DeviceOs.IS_ANDROID;

    public static readonly bool ANDROID_PHONE = Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Phone;

    public static readonly bool ANDROID_TABLET = Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet;
}
