/*
 * Builds a loading panel from a full-size backdrop, an inner layer and a vertical stack holding an
 * optional logo, a running spinner and a "Loading ..." label, all placed with proportional
 * AbsoluteLayout bounds. The constructor only stores the logo name and colors. setLoadView must
 * run before getLoadView returns a view and before Show, Hide or isLoading are used; the caller
 * puts that view on its page. Show stretches the panel over the screen minus the header and makes
 * it visible, while Hide shrinks it to nothing above the top.
 */
using telteBex;
using Xamarin.Forms;

public class LoadingOverlay
{
    private AbsoluteLayout loadingoverlay = null;
    private AbsoluteLayout stackCont = null;
    private StackLayout stack = null;
    private string logoName = null;
    private string bgColor = null;
    private string txColor = null;
    private bool isLoad = false;
    public LoadingOverlay(string logoStr, string colorBg,string colorTx) {
        logoName = logoStr;
        bgColor = colorBg;
        txColor = colorTx;
    }

    /// <summary>
    /// Returns null until setLoadView has run.
    /// </summary>
    public AbsoluteLayout getLoadView()
    {
        return loadingoverlay;
    }

    public void setLoadView()
    {
        // Later calls keep the first tree, so children are never added twice.
        if (loadingoverlay != null) return;
        // Children are DEFAULT_WIDTH - 2*PADDING = 80 wide, so they fit inside the stack's 10-unit
        // padding on each side.
        float DEFAULT_WIDTH = 100, PADDING = 10;
        loadingoverlay = new AbsoluteLayout
        {
            BackgroundColor = bgColor != null ? Utils.color(bgColor) : Color.DarkGray,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };

        // With all flags proportional, x and y are fractions of the free space, (parent - child) *
        // value. Full height leaves no free space, so the y of 0.5 still places the overlay at the
        // top.
        AbsoluteLayout.SetLayoutBounds(loadingoverlay, new Rectangle(0, 0.5f, 1f, 1f));
        AbsoluteLayout.SetLayoutFlags(loadingoverlay, AbsoluteLayoutFlags.All);
        loadingoverlay.HeightRequest = DEFAULT_WIDTH;
        loadingoverlay.WidthRequest = DEFAULT_WIDTH;

        // White whenever a background color was given, otherwise dark gray.
        stackCont = new AbsoluteLayout
        {
            BackgroundColor = bgColor != null ? Utils.color("ffffff") : Color.DarkGray,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };

        AbsoluteLayout.SetLayoutBounds(stackCont, new Rectangle(0, 0f, 1f, 1f));
        AbsoluteLayout.SetLayoutFlags(stackCont, AbsoluteLayoutFlags.All);

        stack = new StackLayout
        {
            BackgroundColor = bgColor != null ? Utils.color("transparent") : Color.DarkGray,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = PADDING,
            Orientation = StackOrientation.Vertical
        };

        AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0.5f, 0.5f, 1f, 1f));
        AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.All);

        // A logo is added only when a name was passed; ImageSource.FromFile loads it by that file
        // name.
        if (logoName != null)
        {
            var logo = new Image
            {
                HeightRequest = 100,
                WidthRequest = DEFAULT_WIDTH - PADDING*2,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                BackgroundColor = Utils.color("transparent"),
                Source = ImageSource.FromFile(logoName)
            };
            stack.Children.Add(logo);
        }

        var activityIndicator = new ActivityIndicator
        {
            HeightRequest = 50,
            WidthRequest = DEFAULT_WIDTH - PADDING * 2,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            IsRunning = true,
            IsVisible = true
        };
        stack.Children.Add(activityIndicator);

        var lb = new Label
        {
            HeightRequest =  30,
            WidthRequest = DEFAULT_WIDTH - PADDING * 2,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Text = "Loading ...",
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = txColor != null ? Utils.color(txColor) : Color.White
        };
        stack.Children.Add(lb);

        // Added first, so stackCont is drawn behind the stack.
        loadingoverlay.Children.Add(stackCont);
        loadingoverlay.Children.Add(stack);
    }

    //here we show load by setting the bound to 0
    public void Show()
    {
        // Does nothing if setLoadView has not run.
        if (loadingoverlay != null){

            // The header height is subtracted so the panel covers only the content area.
            loadingoverlay.HeightRequest = ScreenType.SCREEN_HEIGHT- ScreenType.SCREEN_HEADER;
            loadingoverlay.WidthRequest = ScreenType.SCREEN_WIDTH;
            stackCont.HeightRequest = ScreenType.SCREEN_HEIGHT - ScreenType.SCREEN_HEADER;
            stackCont.WidthRequest = ScreenType.SCREEN_WIDTH;

            AbsoluteLayout.SetLayoutBounds(loadingoverlay, new Rectangle(0f, 0f, 1f, 1f));
            AbsoluteLayout.SetLayoutFlags(loadingoverlay, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(stackCont, new Rectangle(0f, 0f, 1f, 1f));
            AbsoluteLayout.SetLayoutFlags(stackCont, AbsoluteLayoutFlags.All);

            // Half height, centered: for a 600-high overlay the stack is 300 high with its top at
            // (600 - 300) * 0.5 = 150.
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0.5f, 0.5f, 1f, 0.5f));
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.All);
          
            loadingoverlay.IsVisible = true;

            // Both layers turn black in dark theme, and Hide does not restore their colors.
            if (((App)Application.Current).isDarkTheme())
            {
                stackCont.BackgroundColor = Color.Black;
                loadingoverlay.BackgroundColor = Color.Black;
            }

            isLoad = true;
        }
    }

    //we hide by resetting the bound of the overlay
    public void Hide()
    {
        // Zero size with proportional y of -1 puts the panel a full parent height above the top.
        // Unlike Show, this runs without a null check.
        AbsoluteLayout.SetLayoutBounds(loadingoverlay, new Rectangle(0f, -1f, 0f, 0f));
        AbsoluteLayout.SetLayoutFlags(loadingoverlay, AbsoluteLayoutFlags.All);

        loadingoverlay.IsVisible = false;
        isLoad = false;
    }

    public bool isLoading()
    {
        // Reads IsVisible, which Show and Hide set together with isLoad.
        return loadingoverlay.IsVisible;
    }
}
