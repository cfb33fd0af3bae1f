// Stand-in for Xamarin.Forms.Platform.Android: runs a Forms application headless on the device's
// UI looper. It shows Application.MainPage (or the top modal page, the current page of a
// NavigationPage or TabbedPage), sends Appearing/Disappearing when that page changes, enables the
// platform on pages so alerts and action sheets are raised, keeps those until they are answered,
// and runs a renderer for each element shown: the one an [assembly: ExportRenderer] names, else
// the platform's own (WebViewRenderer for a WebView).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            Target = handler;
            Renderer = target;
        }

        public Type Target { get; }

        public Type Renderer { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public TNativeView Control { get; private set; }

        public event EventHandler<ElementChangedEventArgs<TView>> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) => ElementChanged?.Invoke(this, e);

        /// <summary>Where a renderer follows its element's changes; the device redraws the whole screen itself.</summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    /// <summary>Shows a Forms WebView in an Android WebView: loads its source, runs its scripts.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        IWebViewController Controller => Element;

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control == null)
            {
                var control = new global::Android.Webkit.WebView(Context);
                control.Settings.JavaScriptEnabled = true;
                control.PageFinished += url => Controller?.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, Element.Source, url, WebNavigationResult.Success));
                SetNativeControl(control);
            }
            if (e.OldElement != null)
            {
                ((IWebViewController)e.OldElement).EvalRequested -= OnEvalRequested;
                ((IWebViewController)e.OldElement).EvaluateJavaScriptRequested -= OnEvaluateJavaScriptRequested;
            }
            if (e.NewElement != null)
            {
                Controller.EvalRequested += OnEvalRequested;
                Controller.EvaluateJavaScriptRequested += OnEvaluateJavaScriptRequested;
                if (!(Element.Source is null)) LoadSource();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName) LoadSource();
        }

        void LoadSource()
        {
            // Only HTML and URL sources are loaded here; any other WebViewSource loads nothing,
            // unlike Xamarin.Forms, where each source loads itself through the renderer.
            if (Element.Source is HtmlWebViewSource html) Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
            else if (Element.Source is UrlWebViewSource url && url.Url != null) Control.LoadUrl(url.Url);
        }

        void OnEvalRequested(object sender, EvalRequested e) => Control.RunScript(e.Script);

        Task<string> OnEvaluateJavaScriptRequested(string script)
        {
            var result = new TaskCompletionSource<string>();
            Control.EvaluateJavascript(script, new Callback(value => result.SetResult(value.ToString())));
            return result.Task;
        }

        class Callback : Java.Lang.Object, global::Android.Webkit.IValueCallback
        {
            readonly Action<Java.Lang.Object> action;

            public Callback(Action<Java.Lang.Object> action)
            {
                this.action = action;
            }

            public void OnReceiveValue(Java.Lang.Object value) => action(value);
        }
    }

    public class FormsAppCompatActivity : Activity
    {
        public void LoadApplication(Application application) => Platform.Start(this, application);
    }

    /// <summary>An alert or action sheet waiting for the user's answer.</summary>
    public class Prompt
    {
        public string Title;
        public string Message;
        public List<string> Buttons = new List<string>();
        public Action<string> Answer;
    }

    public static class Platform
    {
        static readonly Dictionary<Element, IVisualElementRenderer> renderers = new Dictionary<Element, IVisualElementRenderer>();
        static List<Page> shown = new List<Page>();
        static Dictionary<Type, Type> exported;
        static readonly object subscriber = new object();

        public static Application Application { get; private set; }

        public static Context Context { get; private set; }

        public static List<Prompt> Prompts { get; } = new List<Prompt>();

        public static List<string> Opened { get; } = new List<string>();

        public static bool Quit;

        public static void Start(Context context, Application application)
        {
            Context = context;
            Application = application;
            shown = new List<Page>();
            Prompts.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            Looper.MainLooper.WaitsForUser = () => Prompts.Count > 0;
            Looper.MainLooper.AfterEach -= Refresh;
            Looper.MainLooper.AfterEach += Refresh;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Accept != null) buttons.Add(args.Accept);
                if (args.Cancel != null) buttons.Add(args.Cancel);
                Prompts.Add(new Prompt { Title = args.Title, Message = args.Message, Buttons = buttons, Answer = b => args.SetResult(b == args.Accept) });
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Destruction != null) buttons.Add(args.Destruction);
                buttons.AddRange(args.Buttons.Where(b => b != null));
                if (args.Cancel != null) buttons.Add(args.Cancel);
                Prompts.Add(new Prompt { Title = args.Title, Buttons = buttons, Answer = b => args.SetResult(b) });
            });
            Refresh();
        }

        /// <summary>The pages from the one the app shows down to the one on screen.</summary>
        public static List<Page> ShownPages()
        {
            var chain = new List<Page>();
            var page = Application?.MainPage;
            var modals = page?.Navigation.ModalStack;
            if (modals != null && modals.Count > 0) page = modals[modals.Count - 1];
            while (page != null)
            {
                chain.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        /// <summary>Brings the platform up to what the app shows (the device runs it after each UI item).</summary>
        public static void Refresh()
        {
            var now = ShownPages();
            int same = 0;
            while (same < now.Count && same < shown.Count && now[same] == shown[same]) same++;
            var gone = shown.Skip(same).ToList();
            shown = now;
            foreach (var page in now) page.IsPlatformEnabled = true;
            if (now.Count > 0) Attach(now[now.Count - 1]);
            if (gone.Count > 0) gone[0].SendDisappearing();
            if (same < now.Count) now[same].SendAppearing();
        }

        static void Attach(Element element)
        {
            if (element is VisualElement visual)
            {
                if (!renderers.ContainsKey(element))
                {
                    // An element whose type and base types have no exported renderer, and are not
                    // a WebView, gets no renderer at all, unlike Xamarin.Forms, which has a
                    // default renderer for each built-in element.
                    var rendererType = RendererFor(element.GetType());
                    if (rendererType != null)
                    {
                        var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType, Context);
                        renderers[element] = renderer;
                        renderer.SetElement(visual);
                    }
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Attach(child);
        }

        public static IVisualElementRenderer GetRenderer(Element element) =>
            renderers.TryGetValue(element, out var renderer) ? renderer : null;

        static Type RendererFor(Type type)
        {
            if (exported == null)
            {
                exported = new Dictionary<Type, Type> { { typeof(WebView), typeof(WebViewRenderer) } };
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (var attribute in assembly.GetCustomAttributes<ExportRendererAttribute>())
                    {
                        exported[attribute.Target] = attribute.Renderer;
                    }
                }
            }
            for (var t = type; t != null; t = t.BaseType)
            {
                if (exported.TryGetValue(t, out var renderer)) return renderer;
            }
            return null;
        }
    }
}
