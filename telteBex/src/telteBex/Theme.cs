/*
 * Two-value enum, Light as 0 and Dark as 1, returned by IEnvironment.
 */
namespace telteBex
{
    public enum Theme
    {
        Light = 0,
        Dark = 1,
    }
}
