using Xamarin.Forms;

/// <summary>
/// Size of the screen in device-independent units, and the height of a page header.
/// </summary>
class ScreenType
{
    public static float SCREEN_WIDTH = 360;

    public static float SCREEN_HEIGHT = 640;

    public static float SCREEN_HEADER = 60;
}
