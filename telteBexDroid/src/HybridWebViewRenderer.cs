/*
 * Hosts HybridWebView pages in an Android WebView and links page script and C# in both directions.
 * When an element is attached, the renderer enables JavaScript and installs a chrome client that
 * decides page permission requests. It registers a bridge object as jsBridge so page calls reach
 * the element's InvokeAction, and gives the element an EvaluateJavascript delegate that runs
 * script and awaits its result. It then loads either the element's Html string or the asset file
 * named by its Uri. Detaching an element removes the bridge and calls its Cleanup, so a replaced
 * element stops receiving page calls.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using System;
using System.Threading;
using System.Threading.Tasks;
using telteBex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]

namespace telteBex.Droid
{
    public class HybridWebViewRenderer : WebViewRenderer
    {
        private const string JavascriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";
        private Activity mContext;
        public HybridWebViewRenderer(Context context) : base(context)
        {
            mContext = context as Activity;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("jsBridge");
                ((HybridWebView)e.OldElement).Cleanup();
            }
            if (e.NewElement != null)
            {
                Control.Settings.JavaScriptEnabled = true;
                Control.SetWebChromeClient(new MyWebClient(mContext));
                if (Control?.Settings != null)
                {
                    Control.Settings.MediaPlaybackRequiresUserGesture = false;
                }
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");

                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
                Control.Settings.LoadWithOverviewMode = true;
                Control.Settings.UseWideViewPort = true;

                if (e.NewElement is HybridWebView hybridWebView)
                {
                    hybridWebView.EvaluateJavascript = async (js) =>
                    {
                        MediaUtils.log("webView.EvaluateJavascript", js);
                        // The WebView hands back the result through a callback, so this event
                        // carries it to the awaiting code.
                        var reset = new ManualResetEvent(false);
                        string response = string.Empty;
                        // With the native view gone no callback would come, so nothing is waited for.
                        if (Control == null) return response;
                        Control.EvaluateJavascript(js, new JavascriptCallback(r =>
                        {
                            response = r;
                            reset.Set();
                        }));

                        // Waiting on a pool thread keeps the UI thread free, and the WebView needs
                        // that thread to run the callback; blocking the UI thread here would never
                        // return.
                        await Task.Run(() => reset.WaitOne());
                        return response;
                    };
                }

                if (((HybridWebView)Element).Html != null)
                {
                    var basePath = "file:///android_asset/" + ((HybridWebView)Element).Uri;
                    var mimeType = "text/html";
                    var encoding = "UTF-8";

                    Control.LoadDataWithBaseURL(basePath, ((HybridWebView)Element).Html, mimeType, encoding, null);
                }
                else
                {
                    Control.LoadUrl($"file:///android_asset/" + ((HybridWebView)Element).Uri);
                }
            }
        }

        internal class JavascriptCallback : Java.Lang.Object, IValueCallback
        {
            private Action<string> _callback;

            public JavascriptCallback(Action<string> callback)
            {
                _callback = callback;
            }

            public void OnReceiveValue(Java.Lang.Object value)
            {
                // The WebView passes the script's result as JSON text, so a string result arrives
                // with its quotes and a null result becomes "null".
                _callback?.Invoke(Convert.ToString(value));
            }
        }

        public class JSBridge : Java.Lang.Object
        {
            /// <summary>
            /// This is held weakly so the page-side bridge does not keep the renderer alive; once
            /// the renderer is collected, page calls are dropped.
            /// </summary>
            readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

            public JSBridge(HybridWebViewRenderer hybridRenderer)
            {
                hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
            }

            [Android.Webkit.JavascriptInterface]
            [Java.Interop.Export("invokeAction")]
            public void InvokeAction(string data)
            {
                HybridWebViewRenderer hybridRenderer;
                if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
                {
                    ((HybridWebView)hybridRenderer.Element).InvokeAction(data);
                }
            }
        }

        public class MyWebClient : WebChromeClient
        {
            private Activity mContext;
            public MyWebClient(Activity context)
            {
                this.mContext = context;
            }
            public override void OnPermissionRequest(PermissionRequest request)
            {
                mContext.RunOnUiThread(() => {
                    var origin = request.Origin;
                    // Only pages loaded from file URLs, such as the bundled assets, are granted
                    // every resource they ask for; every other origin, or a missing one, is
                    // denied.
                    if (origin != null && string.Equals(origin.Scheme, "file", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Grant(request.GetResources());
                    }
                    else
                    {
                        request.Deny();
                    }
                });
            }
        }
    }

}
