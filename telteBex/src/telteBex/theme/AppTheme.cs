/*
 * Looks up entries in the running application's resource dictionary by key; a missing key or a
 * non-colour entry gives Color.Default, and a missing key or non-Style entry gives null.
 */
using Xamarin.Forms;

namespace telteBex.theme
{
    /// <summary>
    /// Colours and styles of App.xaml by their key.
    /// </summary>
    public class AppTheme
    {
        public static Color getKeyColorFromString(string key)
        {
            return Application.Current.Resources.TryGetValue(key, out object value) && value is Color color ? color : Color.Default;
        }

        public static Style getKeyStyleFromString(string key)
        {
            return Application.Current.Resources.TryGetValue(key, out object value) ? value as Style : null;
        }
    }
}
