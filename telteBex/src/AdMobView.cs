/*
 * Defines a Xamarin.Forms view whose own state is one bindable string, AdUnitId, which defaults to
 * empty.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

public class AdMobView : View
{
    public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
        nameof(AdUnitId), typeof(string), typeof(AdMobView), string.Empty);

    public string AdUnitId
    {
        get => (string)GetValue(AdUnitIdProperty);
        set => SetValue(AdUnitIdProperty, value);
    }
}
