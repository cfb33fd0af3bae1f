using System;
using System.Threading.Tasks;
using Xamarin.Forms;

/// <summary>
/// A web view whose page script reaches the app through jsBridge.invokeAction(data), and which
/// runs scripts in the page through EvaluateJavascript, set by its renderer.
/// </summary>
public class HybridWebView : WebView
{
    Action<string> action;

    public WebViewPage webpage;

    public string Html;

    public string BaseUrl;

    public string Uri;

    public Func<string, Task<string>> EvaluateJavascript { get; set; }

    public void RegisterAction(Action<string> callback)
    {
        action = callback;
    }

    public void Cleanup()
    {
        action = null;
    }

    public void InvokeAction(string data)
    {
        action?.Invoke(data);
    }

    public Task<string> InjectJavascriptAsync(string script)
    {
        return EvaluateJavascript == null ? Task.FromResult<string>(null) : EvaluateJavascript(script);
    }
}
