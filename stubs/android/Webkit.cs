// Stand-in for Android.Webkit: a WebView whose pages are parsed and run by AngleSharp.Js (served),
// so a page's scripts, its inline onclick handlers, the objects added with AddJavascriptInterface
// (their [Export] methods) and EvaluateJavascript work for real. Pages from file:///android_asset/
// come from the HTML the app hands in; other addresses are fetched over HTTP.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Js;
using AngleSharp.Scripting;
using Android.Content;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
    }

    public class PermissionRequest
    {
        readonly string[] resources;

        public PermissionRequest(Android.Net.Uri origin, string[] resources)
        {
            Origin = origin;
            this.resources = resources;
        }

        public Android.Net.Uri Origin { get; }

        public string[] Granted { get; private set; }

        public string[] GetResources() => resources;

        public void Grant(string[] granted) => Granted = granted;

        public void Deny() => Granted = new string[0];
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>
        /// Cookies kept here are not sent with the pages this WebView loads, unlike Android's
        /// shared cookie store.
        /// </summary>
        public Dictionary<string, string> Cookies { get; } = new Dictionary<string, string>();

        public void RemoveAllCookie() => Cookies.Clear();
    }

    public class WebStorage
    {
        public static WebStorage Instance { get; } = new WebStorage();

        public Dictionary<string, Dictionary<string, string>> Origins { get; } = new Dictionary<string, Dictionary<string, string>>();

        public void DeleteAllData() => Origins.Clear();
    }

    public class WebView : Android.Views.ViewGroup
    {
        readonly Dictionary<string, object> interfaces = new Dictionary<string, object>();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public WebChromeClient ChromeClient { get; private set; }

        /// <summary>The page shown, for the device's screen.</summary>
        public IDocument Document { get; private set; }

        public string Url { get; private set; }

        /// <summary>Raised after a page is loaded (the platform's renderer reports it to Forms).</summary>
        public event Action<string> PageFinished;

        public void SetWebChromeClient(WebChromeClient client) => ChromeClient = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => interfaces[name] = obj;

        public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);

        public void LoadUrl(string url)
        {
            if (url.StartsWith("file:///android_asset/"))
            {
                Load(url, req => req.Content("").Address(url));
                return;
            }
            // The page is fetched, parsed and run before LoadUrl returns, and a failed fetch
            // throws, unlike Android, which loads in the background and reports errors to its
            // WebViewClient.
            Load(url, req => req.Content(new System.Net.Http.HttpClient().GetStringAsync(url).GetAwaiter().GetResult()).Address(url));
        }

        /// <summary>
        /// The mimeType, encoding and historyUrl arguments are ignored in this stub, while Android
        /// uses them.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) =>
            Load(baseUrl, req => req.Content(data ?? "").Address(baseUrl ?? "about:blank"));

        void Load(string url, Action<AngleSharp.Io.VirtualResponse> request)
        {
            var scripting = new JsScriptingService();
            if (Settings.JavaScriptEnabled)
            {
                foreach (var entry in interfaces) scripting.External[entry.Key] = Exported(entry.Value);
            }
            var config = Configuration.Default;
            if (Settings.JavaScriptEnabled) config = config.With(scripting);
            Url = url;
            Document = BrowsingContext.New(config).OpenAsync(request).GetAwaiter().GetResult();
            PageFinished?.Invoke(url);
        }

        /// <summary>A script object with the [Export] methods of a Java object under their Java names.</summary>
        static object Exported(object target)
        {
            IDictionary<string, object> exported = new ExpandoObject();
            foreach (var method in target.GetType().GetMethods())
            {
                // Methods are picked by [Export] alone and [JavascriptInterface] is not checked,
                // whereas Android, from API level 17, exposes only methods marked with it.
                var export = method.GetCustomAttribute<Java.Interop.ExportAttribute>();
                if (export == null) continue;
                var types = method.GetParameters().Select(p => p.ParameterType).Concat(new[] { method.ReturnType }).ToArray();
                exported[export.Name] = method.CreateDelegate(Expression.GetDelegateType(types), target);
            }
            return exported;
        }

        /// <summary>Runs a script in the page; the callback gets its value JSON-encoded, as on Android.</summary>
        public void EvaluateJavascript(string script, IValueCallback callback)
        {
            string result = "null";
            if (Document != null)
            {
                try
                {
                    // The script runs and the callback fires before EvaluateJavascript returns,
                    // unlike Android, which runs it asynchronously and calls back later on the UI
                    // thread.
                    var json = Document.ExecuteScript("(function(){ var r = (0, eval)(" + System.Text.Json.JsonSerializer.Serialize(script) + "); return r === undefined ? 'null' : JSON.stringify(r); })()");
                    result = json?.ToString() ?? "null";
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[webview] " + e.Message);
                }
            }
            callback?.OnReceiveValue(new Java.Lang.String(result));
        }

        /// <summary>A click on the page's element, as a finger gives it: its onclick runs, then its listeners.</summary>
        public bool Click(string selector)
        {
            var element = Document?.QuerySelector(selector) as IHtmlElement;
            if (element == null) return false;
            var onclick = element.GetAttribute("onclick");
            if (onclick != null)
            {
                RunScript("(function(){ " + onclick + " }).call(document.querySelector(" + System.Text.Json.JsonSerializer.Serialize(selector) + "))");
            }
            element.DoClick();
            return true;
        }

        public void RunScript(string script)
        {
            try
            {
                Document?.ExecuteScript(script);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[webview] " + e.Message);
            }
        }
    }
}
