using Xamarin.Forms;

/// <summary>
/// Size of the screen in device-independent units, as the platform reports it, and the height of a
/// page header.
/// </summary>
class ScreenType
{
    public static float SCREEN_WIDTH = (float)Device.Info.ScaledScreenSize.Width;

    public static float SCREEN_HEIGHT = (float)Device.Info.ScaledScreenSize.Height;

    public static float SCREEN_HEADER = 60;
}
