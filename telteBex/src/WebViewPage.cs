/*
 * Hosts one web view, either a stock WebView or a HybridWebView picked by useForm. It loads an
 * embedded HTML resource with placeholders filled in, or a remote URL, and routes "call-obj-c:"
 * requests from the page to native handlers. Requests arrive three ways: cancelled navigations, an
 * Android hash check after each navigation, or the HybridWebView action callback.
 * detectAndPerformSelectorFromJavascript dispatches them by name to handlers for alerts, web
 * service calls, key/value storage, favorites, maps and external links. Handlers reply by
 * evaluating "callback(result)" through runJs. isLocal, set by loadHtml and loadUrl, gates the
 * bridge. useForm must be set before initWebView, and initWebView must run before
 * getLoadableWebView.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using telteBex;


public class WebViewPage
{
  /// <summary>
  /// Used when useForm is false; created and wired to the navigation handlers by initWebView.
  /// </summary>
  public WebView webView;
  /// <summary>
  /// Used when useForm is true; its registered action feeds the dispatcher directly, without going
  /// through ShouldOverrideUrlLoading.
  /// </summary>
  public HybridWebView formwebView;
  public string baseUrl = "";
  public string resourcePrefix = "";
  /// <summary>
  /// True after loadHtml and false after loadUrl; decides how navigations are cancelled and whether
  /// bridge calls are honoured.
  /// </summary>
  public bool isLocal = true;
  public string fileloaded = "";
  /// <summary>
  /// Maps an event name to the delegate method name onEvtData should call instead of the default
  /// "_Name_event".
  /// </summary>
  public Dictionary<string,string> _evts = new Dictionary<string, string>();
  /// <summary>
  /// Prefix for the default delegate method name in onEvtData, e.g. event "loaded" looks up
  /// "WebViewPage_loaded".
  /// </summary>
  public string _Name = "WebViewPage";
  
  public string page = "";
  public string layout = "";
  public string title = "";
  public string description = "";
  public string service_objects_js = "{}";
  public string host = "";
  public string stringParam = "{}";
  public string deviceOs = "OS";
  public string userParam = "{}";
  public string logoStr = "blank";
  public string logoBgColor = "menu";
  public string logoTxColor = "menu";
  
  /// <summary>
  /// URL scheme, followed by ':', that marks a request from page script to the native handlers.
  /// </summary>
  string SCHEMA_CALL_OBJ_C = "call-obj-c";
  public LoadingOverlay loadPop;
  /// <summary>
  /// Passed to Utils.viewAlert by alertObjC, so it must be set (via the ViewPage constructor or
  /// directly) before alerts are raised.
  /// </summary>
  public object ContentPageDelegate;
  public ViewPage ViewPageDelegate;
  /// <summary>
  /// When true, the loading overlay is shown on every navigation start and hidden when it ends.
  /// </summary>
  public bool autoLoadingView;
   /// <summary>
   /// Extra placeholder values for onLoadHtml; null values are skipped and others are inserted via
   /// ToString().
   /// </summary>
   public Dictionary<string,object> htmlReplaces = new Dictionary<string,object>();
   /// <summary>
   /// Target of reflective calls in onEvtData; stays null with the ViewPage constructor, which
   /// makes onEvtData only run the virtual hook.
   /// </summary>
   public object _delegate = null;
   
    public Application appDelegate;
    public WebServiceObject webObjService;
    /// <summary>
    /// When true, webServiceObjCParam splits "name|params" into a service name and its parameters.
    /// </summary>
    public bool useSliceSplit = false;
    public bool isLogin = false;

  /// <summary>
  /// Stores an arbitrary object whose public methods onEvtData invokes by name; no page delegates
  /// are set.
  /// </summary>
  public WebViewPage(Object _del)
    {
        _delegate = _del;
        baseUrl = DependencyService.Get<IBaseUrl>().Get();
        appDelegate = Xamarin.Forms.Application.Current;  
        webObjService = null;
    }
  /// <summary>
  /// Takes the content page from the ViewPage so alerts have a page to show on; _delegate is left
  /// null.
  /// </summary>
  public WebViewPage(ViewPage _ViewPageDelegate)
    {
        ViewPageDelegate = _ViewPageDelegate;
        ContentPageDelegate = ViewPageDelegate.ContentPageDelegate;
        baseUrl = DependencyService.Get<IBaseUrl>().Get();
        appDelegate = Xamarin.Forms.Application.Current;  
        webObjService = null;
    }
        
    public void clearCookieWebPage()
    {
        DependencyService.Get<IClearCookiesInterface>().ClearAllCookies();
    }   
    public void clearDataWebPage()
    {
        DependencyService.Get<IClearCookiesInterface>().ClearAllDatas();
    }    
    public static void clearCookie()
    {
        DependencyService.Get<IClearCookiesInterface>().ClearAllCookies();
    }    
    public static void clearData()
    {
        DependencyService.Get<IClearCookiesInterface>().ClearAllDatas();
    }
    public bool useForm = false;
    /// <summary>
    /// When true, ShouldOverrideUrlLoading rewrites tel: URLs into bridge calls instead of treating
    /// them as outgoing links.
    /// </summary>
    public bool useTelCall = false;

    /// <summary>
    /// Builds the resource-relative name of a page, e.g. "home" becomes "assets.home.html", which
    /// getHtmlFile then prefixes with the namespace.
    /// </summary>
    public static string getBaseAssets(string _file)
    {
        return "assets." + _file + ".html";
    }
    
    /// <summary>
    /// Each view is created only once, so repeated calls reuse it and don't add its event handlers
    /// twice. A non-null url takes priority over fileName; if both are null, nothing is loaded.
    /// </summary>
    public void initWebView(string namespaceStr, string fileName, string url=null)
    {
        setResourcePath(namespaceStr);

        if (useForm){ 
            if (formwebView == null){
             Utils.log("initWebView.useForm");            
            formwebView = new HybridWebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            formwebView.webpage = this;
            // Messages posted by the HybridWebView page go straight to the dispatcher with no
            // isLocal check.
            formwebView.RegisterAction(data => {
                      detectAndPerformSelectorFromJavascript(data);
            });
            }
        }else{        
         if (webView == null){
         webView = new WebView
          {
              VerticalOptions = LayoutOptions.FillAndExpand
          };
          // Navigating decides cancellation and routing, and Navigated runs the Android hash check
          // and end-of-load work.
          webView.Navigating += webOnNavigatingAsync;
          webView.Navigated += webOnEndNavigating;
          }
        }

        if (url != null) {
            loadUrl(url);
        }else{
          if (fileName != null) {
            loadHtml(fileName);
          }
        }
    }
    private void _formCallObjC(string param)
      {
      }

      private void FormsWebView_OnNavigationCompleted(object sender, string e)
      {
          Utils.log("Navigation has completed");
      }

      private void FormsWebView_OnContentLoaded(object sender, EventArgs e)
      {
          Utils.log("Content has loaded");
      }

      private void FormsWebView_OnNavigationError(object sender, int e)
      {
          Utils.log($"An error was thrown with code: {e}");
      }
      public virtual void onInit()
      {

      }
      public void htmlSourceChanging(Object sender, PropertyChangingEventArgs  e) 
      {
          Utils.log("htmlSourceChanging.file", e);
      }

      public HtmlWebViewSource htmlSource;
      /// <summary>
      /// The file content goes through onLoadHtml before display, and the BaseUrl from IBaseUrl
      /// lets relative links in the HTML resolve against it.
      /// </summary>
      public void loadHtml(string fileName)
      {
        string file_content = getHtmlFile(fileName);
           
        file_content = onLoadHtml(fileName, file_content);

        htmlSource = new HtmlWebViewSource();
        htmlSource.PropertyChanging += htmlSourceChanging;
        htmlSource.Html = file_content;
        htmlSource.BaseUrl = baseUrl;
        
        Utils.log("htmlSource.BaseUrl", baseUrl);
        
        if (useForm){    
            formwebView.Html = file_content;
            formwebView.BaseUrl = baseUrl;
            // The HybridWebView gets the bare file name, e.g. "assets.home.html" becomes
            // "home.html".
            formwebView.Uri = fileName.Replace("assets.", "");
             Utils.log("formwebView.loadHtml.BaseUrl", baseUrl);
        }else{        
          webView.Source = htmlSource;
        }

        fileloaded = fileName;
        // Marks the page as the app's own, which lets onRequestCallObjectiveC run its bridge
        // calls.
        isLocal = true;
      }

      public void setHtmlReplaces(Dictionary<string,object> _htmlReplaces)
      {
         htmlReplaces = _htmlReplaces;
      }
      /// <summary>
      /// Built-ins are applied first, then htmlReplaces in dictionary order, and deviceOs last.
      /// objectRequestParam and queryParam both receive stringParam.
      /// </summary>
      public virtual string onLoadHtml(string fileName, string htmlStr)
      {         
        htmlStr = Utils.replace("objectRequestParam",stringParam, htmlStr);
        htmlStr = Utils.replace("page",page, htmlStr);
        htmlStr = Utils.replace("titlePage",title, htmlStr);
        htmlStr = Utils.replace("descriptionPage",description, htmlStr);
        htmlStr = Utils.replace("service_objects_js",service_objects_js, htmlStr);
        htmlStr = Utils.replace("host",host, htmlStr);
        htmlStr = Utils.replace("queryParam",stringParam, htmlStr);
        htmlStr = Utils.replace("useWebServiceNative","true", htmlStr);
        htmlStr = Utils.replace("isLogin",isLogin ? "true" : "false", htmlStr);
        htmlStr = Utils.replace("userObj",userParam, htmlStr);        
        htmlStr = Utils.replace("isMobileApp","true", htmlStr);
         
        // The loop runs after the built-in replacements and before deviceOs, so entries are
        // applied to text that has already had the built-ins substituted.
        foreach(var e in htmlReplaces){
            if (e.Value != null){
              htmlStr = Utils.replace(e.Key,e.Value.ToString(), htmlStr);
            }
        }

        htmlStr = Utils.replace("deviceOs",deviceOs, htmlStr);
       return htmlStr;
      }

  /// <summary>
  /// Clearing isLocal makes later bridge requests from this page be refused.
  /// </summary>
  public void loadUrl(string url)
  {
     if (useForm){    
        formwebView.BaseUrl = baseUrl;
        formwebView.Uri = url;
        formwebView.Source = url;
    }else{        
        webView.Source = new UrlWebViewSource() { Url = url};
    }
    isLocal = false;
  }

  public void setResourcePath(string namespaceStr)
  {
    resourcePrefix = namespaceStr + ".";
  }

  /// <summary>
  /// Reads an embedded resource named resourcePrefix + file, e.g. "telteBex." + "assets.home.html".
  /// For a missing name the stream is null and StreamReader throws; the catch logs it, and "" is
  /// returned, so an empty page loads.
  /// </summary>
  public string getHtmlFile(string file)
  {
    string file_content = "";

    Utils.log("getHtmlFile.file", file);
    var assembly = typeof(WebViewPage).GetTypeInfo().Assembly;      

    try{

        Utils.log("stream.getHtmlFile.file", resourcePrefix + file);
        Stream stream = assembly.GetManifestResourceStream(resourcePrefix + file);
        using (var reader = new StreamReader(stream))
        {
            file_content = reader.ReadToEnd();
        }
    }catch(Exception e) {
          Utils.log("getHtmlFile.Exception", e);
      }
    return file_content;
  }

  public void stopWebView()
  {
  }
    
  /// <summary>
  /// For a local page, ShouldOverrideUrlLoading returning true cancels the load; otherwise
  /// LoadStart runs. On Android, local-page navigations are then cancelled in every case. For a
  /// remote page on Android, a true result lets the load go on with LoadStart and a false result
  /// cancels it. On iOS, remote loads are never cancelled here.
  /// </summary>
  public void webOnNavigatingAsync(Object sender, WebNavigatingEventArgs e)
  {
      Utils.log("webOnNavigating.e.Url", e.Url);
      Utils.log("webOnNavigating.e", e);
      
      string urlStr = e.Url;
    if (isLocal){
      Utils.log("webOnNavigating.Url.stop.isLocal", e.Url);
       if (ShouldOverrideUrlLoading(sender, urlStr)){e.Cancel = true;}else{LoadStart(e);}
      // Cancelling on Android keeps the local HTML in place, since bridge calls there are read
      // from the hash after navigation instead.
      if (!DeviceType.IS_IOS){
        e.Cancel = true;
      }
    }else {
      Utils.log("webOnNavigating.Url.isExt", e.Url);
        bool noCango = ShouldOverrideUrlLoading(sender, urlStr);
        if (!DeviceType.IS_IOS) {
          Utils.log("webOnNavigating.Url.cantGo", noCango);
            if (!noCango) {e.Cancel = true;}
            if (noCango) {LoadStart(e);}
        }
        // On iOS, remote navigation is never cancelled here, whatever ShouldOverrideUrlLoading
        // returned.
        if (DeviceType.IS_IOS) {
            LoadStart(e);
        }
    }
     if (autoLoadingView){
             LoadingView(true);
    }
  }

  /// <summary>
  /// On Android with a local page, bridge calls can arrive as a URL hash. For example,
  /// "#call-obj-c:debugObjC?hi" has its '#' stripped and is dispatched.
  /// </summary>
  public async void webOnEndNavigating(Object sender, WebNavigatedEventArgs e)
  {      
      Utils.log("webOnEndNavigating.e.Url", e.Url);
      Utils.log("webOnEndNavigating.e", e);
      Utils.log("webOnEndNavigating.e.Result", e.Result);
      Utils.log("webView.Url", e.Source);

      if (!DeviceType.IS_IOS && isLocal){
        var windowsLocationHref = await callJsAsync("window.location.hash");
        if (windowsLocationHref.ToString().StartsWith("#"))
        {
          windowsLocationHref = windowsLocationHref.ToString().Remove(0, 1);
          Utils.log("webView.HAsh.Url", windowsLocationHref);

          if (windowsLocationHref.ToString().StartsWith(SCHEMA_CALL_OBJ_C + ":"))
          {
              detectAndPerformSelectorFromJavascript(windowsLocationHref);
          }
        }
        
      }
    
      // Only logs failures of URLs that contain the bridge scheme.
      if (e.Result.Equals(WebNavigationResult.Failure) && e.Url.Replace(SCHEMA_CALL_OBJ_C + ":", "") != e.Url){
        Utils.log("webOnEndNavigating.e.Failure.urlschemaObjC", e.Url);
      }
      if (autoLoadingView){
              LoadingView(false);
      }
      // Passes null rather than the event arguments, so LoadEnd overrides cannot rely on its
      // parameter.
      LoadEnd(null);
  }

  public virtual void LoadStart(WebNavigatingEventArgs e)
  {

  }


  public virtual  void LoadEnd(WebNavigatedEventArgs e)
  {

  }

  /// <summary>
  /// setLoadingView runs first so loadPop exists. The web view and overlay both get proportional
  /// bounds (0,0,1,1) to fill the layout, and the overlay is added last so it sits above the web
  /// view.
  /// </summary>
  public virtual AbsoluteLayout getLoadableWebView()
  {
      var layout = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


     
        setLoadingView();
        if (useForm){
        AbsoluteLayout.SetLayoutBounds(formwebView, new Rectangle(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(formwebView, AbsoluteLayoutFlags.All);
        }else{
        AbsoluteLayout.SetLayoutBounds(webView, new Rectangle(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(webView, AbsoluteLayoutFlags.All);        
        }
        AbsoluteLayout.SetLayoutBounds(loadPop.getLoadView(), new Rectangle(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(loadPop.getLoadView(), AbsoluteLayoutFlags.All);
          if (useForm){
            layout.Children.Add(formwebView);
          }else{
            layout.Children.Add(webView);
          }
          layout.Children.Add(loadPop.getLoadView());
          return layout;
  }
  /// <summary>
  /// Creates the overlay only once, starting hidden, so logoStr, logoBgColor and logoTxColor must
  /// be set before the first call.
  /// </summary>
  public virtual  void setLoadingView ()
  {
    if (loadPop == null){
        loadPop = new LoadingOverlay(logoStr, logoBgColor, logoTxColor);
               
          loadPop.setLoadView();
          loadPop.Hide();
    }
  }

  public View getLoadingView ()
  {
    if (loadPop != null)
    {
      return loadPop.getLoadView();
    }
    else {
    return null;
    }
    
  }

  /// <summary>
  /// Does nothing until setLoadingView has created the overlay. While the overlay shows, the active
  /// web view is hidden, and the reverse when it is dismissed.
  /// </summary>
  public void LoadingView(bool active)
  {
      if (loadPop == null) {
        return;
      }
    if (loadPop != null){
    if (active)
    {
        if (useForm){
        formwebView.IsVisible = false;
        }else{
        webView.IsVisible = false;
        }
        loadPop.Show();
    }
    else
    {
        if (useForm){
        formwebView.IsVisible = true;
        }else{
        webView.IsVisible = true;
        }
        loadPop.Hide();
    }
  }
  }

    /// <summary>
    /// Evaluates ActionsFormCallObjC() every 500 ms and logs the result, calling itself again until
    /// webView becomes null.
    /// </summary>
    public async void repeaterCall() 
    {
        if (webView != null) {
            log("repeaterCall", await callJsAsync("ActionsFormCallObjC()"));
            await Task.Delay(500);
            repeaterCall();  
        }
    }

    /// <summary>
    /// Evaluates against webView only, so it needs the stock WebView path (useForm false).
    /// </summary>
    public async System.Threading.Tasks.Task<string> callJsAsync(string str)
    {
       return await webView.EvaluateJavaScriptAsync(str);
    }

    /// <summary>
    /// Sends the script to whichever views exist; every handler reply of the form
    /// "callback(result)" goes through here.
    /// </summary>
    public void runJs(string str)
    {
        if (webView != null) {
          webView.Eval(str); 
        }
        if (formwebView != null) {
          formwebView.InjectJavascriptAsync(str);
        }
    }

    /// <summary>
    /// Exactly two comma-separated parts give title and message, e.g. "Hi,There"; any other count,
    /// e.g. "a,b,c", shows the whole string with an empty second text.
    /// </summary>
    public virtual void alertObjC(string paramsStr)
    {
      string[] texts = paramsStr.Split(',');
      if (texts.Length == 2) {
        Utils.viewAlert(ContentPageDelegate,texts[0], texts[1]);
      }else{
        Utils.viewAlert(ContentPageDelegate,paramsStr, "");
      }
    }
  
  /// <summary>
  /// Shows the overlay, parses paramsStr as JSON and hands it to doWebServiceObjC; the result
  /// handlers hide the overlay again.
  /// </summary>
  public virtual void webServiceObjC(string name, string paramsStr)
  {
      LoadingView(true);
      log("willWebServiceObjC", name);
      var paramObj = Utils.jsonData(paramsStr);
       Task.Delay(1000);
       doWebServiceObjC(name,paramObj);
  }
  
  /// <summary>
  /// The two handler method names are passed as strings to WebService along with webObjService.
  /// </summary>
  public virtual void doWebServiceObjC(string name, JObject param)
  {    
    log("doWebServiceObjC.class", param);
    new WebService(this).doWebServiceObjC(name,param,webObjService,"didResultsOfWebService","didErrorResultsOfWebService");
  }


   /// <summary>
   /// Merges the properties of every object in the array into one dictionary, values as strings. A
   /// name repeated across objects, e.g. [{"a":1},{"a":2}], makes Add throw.
   /// </summary>
   public virtual Dictionary<string, Object> jsonTodictionary(string name, JArray param)
  {
    Dictionary<string, Object> objectDict = new Dictionary<string, Object>();
    if (param != null)
    {
            foreach (JToken jItem in param.Children<JObject>().Properties())
            {
                var jProperty = (JProperty)jItem;
                JToken jToken = jProperty.Value;
                objectDict.Add(jProperty.Name ?? "",jToken?.ToString() ?? "");
            }
    }
    return objectDict;
  }

  /// <summary>
  /// dict must hold "data", or the indexer throws before the overlay is hidden. If info has
  /// "methodCallBack", the data is placed unquoted as the callback argument, e.g. "done({...})".
  /// </summary>
  public virtual void didResultsOfWebService(Dictionary<string, Object> dict, Dictionary<string, Object> info)
  {
      log("didResultsOfWebService.data", Utils.jsonData(dict["data"].ToString())?.ToString() ?? "");
      log("didResultsOfWebService.info", info);
      if (info.ContainsKey("methodCallBack")) {
          runJs(info["methodCallBack"]?.ToString() + "(" + dict["data"].ToString() + ")");
      }

      LoadingView(false);
  }

  /// <summary>
  /// Same reply path as didResultsOfWebService, with the error data handed to the page callback.
  /// </summary>
  public virtual void didErrorResultsOfWebService(Dictionary<string, Object> dict, Dictionary<string, Object> info)
  {
      log("didErrorResultsOfWebService.data", Utils.jsonData(dict["data"].ToString())?.ToString() ?? "");
      log("didErrorResultsOfWebService.info", info);

      if (info.ContainsKey("methodCallBack"))
      {
          runJs(info["methodCallBack"]?.ToString() + "(" + dict["data"].ToString() + ")");
      }
      LoadingView(false);
  }

  /// <summary>
  /// With useSliceSplit and exactly one '|', "users|{...}" calls service "users" with "{...}".
  /// Otherwise the whole string goes under the name "webServiceName".
  /// </summary>
  public virtual void webServiceObjCParam(string paramsStr)
  {
      log("webServiceObjC", paramsStr);
      string[] texts = paramsStr.Split('|');
      if (texts.Length == 2 && useSliceSplit) {
        webServiceObjC(texts[0], texts[1]);    
      }else{
        webServiceObjC("webServiceName",paramsStr);
      }
  }

  public virtual void debugObjC(string paramsStr)
  {  
  log("CONSOLE.WEB", paramsStr);
  }
  /// <summary>
  /// Expects JSON with name, id, value and optional methodCallBack. The reply is a JS object
  /// literal, e.g. id 42 gives "{id:'42', result: true }". The method returns true even when saving
  /// fails or the JSON can't be parsed.
  /// </summary>
  public virtual bool addAppSettingsObjC(string paramsStr)
  {
    log("addAppSettingsObjC", paramsStr);
    try
    {
        var param = Utils.jsonData(paramsStr ?? "");
            var result = Utils.addToFavorites(param["name"]?.ToString() ?? "", param["id"]?.ToString() ?? "", param["value"]?.ToString() ?? "") ? "{id:" + jsString(param["id"]?.ToString()) + ", result: true }" : "{id:" + jsString(param["id"]?.ToString()) + ", result: false }";
            // A present methodCallBack key yields its text ("" if its value is null), and an
            // absent key yields null, which skips the reply.
            string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
            if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + result + ")");
            }
        }catch (Exception e){
        log("addAppSettingsObjC.error", e);
    }
   return true;
  }
  /// <summary>
  /// Mirrors addAppSettingsObjC for removal, using name and id, and likewise always returns true.
  /// </summary>
  public virtual bool delAppSettingsObjC(string paramsStr)
  {
    log("delAppSettingsObjC", paramsStr);
    try
    {
        var param = Utils.jsonData(paramsStr ?? "");
            var result = Utils.removeToFavorites(param["name"]?.ToString() ?? "", param["id"]?.ToString() ?? "") ? "{id:" + jsString(param["id"]?.ToString()) + ", result: true }" : "{id:" + jsString(param["id"]?.ToString()) + ", result: false }";
            string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
            if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + result + ")");
            }
        }catch (Exception e){
        log("delAppSettingsObjC.error", e);
    }
   return true;
  }
  /// <summary>
  /// The favorites string goes to the callback unquoted, so it must already be a valid JS
  /// expression; null is returned if parsing throws.
  /// </summary>
  public virtual string getAppSettingsObjC(string paramsStr)
  {
    log("getAppSettingsObjC", paramsStr);
    try
    {
        var param = Utils.jsonData(paramsStr ?? "");
        var result = Utils.getFavorites(param["name"]?.ToString() ?? "");  
        string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
        if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + result + ")");
            }
       return result;
    }catch (Exception e){
      log("getAppSettingsObjC.error", e);
    }
   return null;
  }
  /// <summary>
  /// Checks the stored key "name_id", e.g. name "fav" and id 42 read "fav_42"; a null or empty
  /// value counts as absent.
  /// </summary>
  public virtual string checkAppSettingsObjC(string paramsStr)
  {
    log("checkAppSettingsObjC", paramsStr);
    try
    {
        var param = Utils.jsonData(paramsStr ?? "");
        var result = (string)Utils.loadData(param["name"]?.ToString() + "_" + param["id"]?.ToString(), false);
        string resultStr = result != null && result != "" ? "{id:" + jsString(param["id"]?.ToString()) + ", result: true }" : "{id:" + jsString(param["id"]?.ToString()) + ", result: false }";
            string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
            if (methodCallBack != null)
            {
                runJs(methodCallBack +"("+ resultStr + ")");
            }
            return resultStr;
    }catch (Exception e){
      log("checkAppSettingsObjC.error", e);
    }
   return null;
  }
  /// <summary>
  /// The callback is used as given; a null callback sends no reply.
  /// </summary>
  public virtual string saveDataObjC(string _key, string _value, string _methodCallBack)
  {
    log("saveDataObjC", _key);
    try
    {
            var resultB = Utils.saveData(_key ?? "", _value ?? "");
            var result = "{key:" + jsString(_key) + ", result: " + (resultB ? "true" : "false") + " }";
            string methodCallBack = _methodCallBack != null ? _methodCallBack ?? "" : null;
            if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + result + ")");
            }
            return result;
        }catch (Exception e){
        log("saveDataObjC.error", e);
    }
    return null;
  }
  /// <summary>
  /// Expects JSON with key, value and optional methodCallBack; the reply echoes key and value as
  /// quoted JS strings.
  /// </summary>
  public virtual string saveDataObjC(string paramsStr)
  {
    log("saveDataObjC", paramsStr);
    try
    {
        var param = Utils.jsonData(paramsStr ?? "");
            var resultB = Utils.saveData(param["key"]?.ToString() ?? "", param["value"]?.ToString() ?? "");
            var result = "{key:" + jsString(param["key"]?.ToString()) + ",value:"+ jsString(param["value"]?.ToString()) +", result: " + (resultB ? "true" : "false") + " }";
            string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
            if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + result + ")");
            }
            return result;
        }catch (Exception e){
        log("saveDataObjC.error", e);
    }
    return null;
  }
   /// <summary>
   /// Removes the key and replies with {key, result}; null is returned only if parsing throws.
   /// </summary>
   public virtual string deleteDataObjC(string paramsStr)
  {
    log("deleteDataObjC", paramsStr);
    try
    {
        var param = Utils.jsonData(paramsStr ?? "");
            var resultB = Utils.removeData(param["key"]?.ToString() ?? "");
            var result = "{key:" + jsString(param["key"]?.ToString()) + ", result: " + (resultB ? "true" : "false") + " }";
            string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
            if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + result + ")");
            }
             return result;
        }catch (Exception e){
        log("deleteDataObjC.error", e);
    }
    return null;
  }
  
  /// <summary>
  /// The callback receives the value as a quoted JS string, with a missing value becoming ''. The
  /// caller gets the raw value, which may be null.
  /// </summary>
  public virtual string loadDataObjC(string paramsStr)
  {
    log("loadDataObjC", paramsStr);
    try
    {
        var param = Utils.jsonData(paramsStr ?? "");
        var result = (string)Utils.loadData(param["key"]?.ToString() ?? "", false);  
        string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
        if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + jsString(result) + ")");
            }
        return result;
    }catch (Exception e){
      log("loadDataObjC.error", e);
    }
   return null;
  }
  /// <summary>
  /// Treats null and "" alike as missing. The callback receives key, value and result, and the
  /// return is that same presence flag.
  /// </summary>
  public virtual bool checkDataObjC(string paramsStr)
    {
        log("checkDataObjC", paramsStr);
        try
        {
            var param = Utils.jsonData(paramsStr ?? "");
            var result = (string)Utils.loadData(param["key"]?.ToString() ?? "", false);
            var resultStr = "{key:" + jsString(param["key"]?.ToString()) + ",value:" + jsString(result) + ", result: " + (result != null && result != "" ? "true" : "false") + " }";
            string methodCallBack = param["methodCallBack"] != null ? param["methodCallBack"]?.ToString() ?? "" : null;
            if (methodCallBack != null)
            {
                runJs(methodCallBack + "(" + resultStr + ")");
            }
            return result != null && result != "";
        }
        catch (Exception e)
        {
            log("checkDataObjC.error", e);
        }
        return false;
    }
    public virtual void switchAction(string type,string i)
    {
      log("switchAction", "switchAction("+type+","+i+")");
    }
    public virtual void switchActionArray(string[] d)
    {
      log("switchActionArray", "switchActionArray("+d+")");
    }

    /// <summary>
    /// More than two comma-separated parts go to switchActionArray; exactly two, e.g. "tab,3", give
    /// switchAction("tab","3"); a single part is ignored.
    /// </summary>
    public  void onClickWebView(string paramsStr)
    {
        string[] texts = paramsStr.Split(',');
        if (texts.Length > 2) {
            log("webViewClicked ", "webViewClicked " + paramsStr);
            switchActionArray(texts);
        }else{
            if (texts.Length > 1) {
              string t2 = texts[1] ?? "";
              string t1 = texts[0] ?? "";
              log("webViewClicked ", "webViewClicked " + t1+"," +t2);
              switchAction(t1, t2);
            }
          }
    }
    /// <summary>
    /// Turns "call-obj-c:name?params" into a handler call. Names without a matching branch go to
    /// switchAction, and "datePickerDialog" is ignored. Handler exceptions are logged, not
    /// rethrown, and the result is true whether or not anything ran.
    /// </summary>
    public  bool detectAndPerformSelectorFromJavascript(string url)
    {
        // Removes every occurrence of the scheme prefix, not only a leading one.
        var selectorFunc = url.Replace(SCHEMA_CALL_OBJ_C + ":", "");
        log("detectAndPerformSelectorFromJavascript ", "selectorFunc " + selectorFunc);

            var sepFunctionParam = selectorFunc.Split('?');
            log("detectAndPerformSelectorFromJavascript ", "sepFunctionParam " + sepFunctionParam);

            // Input with no '?' dispatches nothing.
            if (sepFunctionParam != null && sepFunctionParam.Length > 1)
            {
                var functionName = sepFunctionParam[0];
                var functionParam = sepFunctionParam[1];
                log("detectAndPerformSelectorFromJavascript ", "paramsClear " + functionParam);

                // The parameter is rebuilt from the text after the first "name?", so later '?'
                // characters survive. For example, "save?a?b" yields "a?b" rather than the split
                // piece "a".
                functionParam = selectorFunc.Replace(sepFunctionParam[0] + "?", "");
                log("detectAndPerformSelectorFromJavascript ", "paramsClear " + functionParam);

                // The parameter is URL-decoded only after the name has been split off, so encoded
                // '?' in it can't affect the split.
                functionParam = Utils.stringByDecodingURLFormat(functionParam);

                try
                {
                    functionName = functionName.Replace("//", "");
                    log("MethodInfo.Invoke() = " + functionName + " : " + functionParam, "");
                    
                    if (functionName == "onClickWebView")
                    {
                        onClickWebView(functionParam);
                    }
                    else if (functionName == "alertObjC")
                    {
                        alertObjC(functionParam);
                    }
                    else if (functionName == "webServiceObjC")
                    {
                        webServiceObjCParam(functionParam);
                    }
                    else if (functionName == "debugObjC")
                    {
                        debugObjC(functionParam);
                    }
                    else if (functionName == "openWebViewPageObjC")
                    {
                        openWebViewPage(functionParam);
                    }
                    else if (functionName == "openNavObjC")
                    {
                        openNavigationAppForLocationForLon(functionParam);
                    }
                    else if (functionName == "addAppSettingsObjC")
                    {
                        addAppSettingsObjC(functionParam);
                    }
                    else if (functionName == "delAppSettingsObjC")
                    {
                        delAppSettingsObjC(functionParam);
                    }
                    else if (functionName == "getAppSettingsObjC")
                    {
                        getAppSettingsObjC(functionParam);
                    }
                    else if (functionName == "checkAppSettingsObjC")
                    {
                        checkAppSettingsObjC(functionParam);
                    }
                    else if (functionName == "saveDataObjC")
                    {
                        saveDataObjC(functionParam);
                    }
                    else if (functionName == "deleteDataObjC")
                    {
                        deleteDataObjC(functionParam);
                    }
                    else if (functionName == "loadDataObjC")
                    {
                        loadDataObjC(functionParam);
                    }
                     else if (functionName == "checkDataObjC")
                    {
                        checkDataObjC(functionParam);
                    }
                    else if (functionName == "datePickerDialog")
                    {
                    }
                    else
                    {
                        // Any name without its own branch reaches this virtual hook with its raw
                        // decoded parameter.
                        switchAction(functionName, functionParam);
                    }
                }
                catch (Exception e)
                {
                    log("MethodInfo.Invoke() :::: ERROR = " + functionName + " : " + functionParam, "");
                    log(" e.detectAndPerformSelectorFromJavascript() = " + functionName + " : " + functionParam, this.ToString() + " :::: " +  e.ToString());
                }


            }

        return true;
    }
    /// <summary>
    /// Uri's constructor throws for a relative or malformed string; when called from the
    /// dispatcher, its catch logs that.
    /// </summary>
    public virtual bool openWebViewPage(string url)
    {
      log("openWebViewPage ", url);
    log("onRequestOut.stop ", url);
    Device.OpenUri( new Uri(url));

    return true;
    }
    
    /// <summary>
    /// param is appended as the destination without further encoding, using Apple Maps on iOS and
    /// Google Maps elsewhere.
    /// </summary>
    public void openNavigationAppForLocationForLon(string param)
  {
    log("openNavigationAppForLocationForLon ", param);
        string urlb = "http://maps.google.com/maps?daddr=";
        if (DeviceType.IS_IOS)
        {
            urlb = "http://maps.apple.com/?daddr=";
        }

        var annotationURL = urlb + param;
        
        log("gotoNavigator annotationURL : ", annotationURL);
        Device.OpenUri(new Uri(annotationURL));
  }
    /// <summary>
    /// Returns whether the navigation should stop: true cancels, false lets it proceed. The
    /// branches are checked in order: tel rewrite, outgoing schemes, file, bridge, and otherwise
    /// true.
    /// </summary>
    public bool ShouldOverrideUrlLoading(Object view, string url)
    {
        // On iOS a hash change arrives with its leading '#', which is dropped so the scheme test
        // sees the bridge prefix.
        if (DeviceType.IS_IOS && url.StartsWith("#")) {
            url = url.Remove(0, 1);
        }
        log("shouldOverrideUrlLoading ", url);
        var subs = url.Split(':')[0];
        // True when the scheme appears anywhere, e.g. an https URL whose query holds "call-obj-c:"
        // goes to the bridge rather than onRequestOut.
        var callobj = (url.Replace(SCHEMA_CALL_OBJ_C + ":", "") != url || url.StartsWith(SCHEMA_CALL_OBJ_C + ":"));
            if (subs == null) {return true;}
           // The rewrite only dispatches when the number has the name?param form. For example,
           // "tel:callMe?555" reaches switchAction("callMe","555"), while "tel:555" runs nothing.
           if (useTelCall && subs.Equals("tel")){
                string urlc = url.Replace("tel:", SCHEMA_CALL_OBJ_C+":");
                return onRequestCallObjectiveC(view, urlc);
            }
 
            if (subs.Equals("http") || subs.Equals("https") || subs.Equals("mailto") || (subs.Equals("tel") && !useTelCall)){
              if (!callobj) {
                        return onRequestOut(view, url);
                }
            }
        
            if (subs.Equals("file") && !callobj){
                        return onRequestLocalHost(view, url);
            }
            if (subs.Equals(SCHEMA_CALL_OBJ_C) || callobj){
                return onRequestCallObjectiveC(view, url);
            }
            // Any other scheme is stopped.
            return true;
    }

  /// <summary>
  /// A local page can hand a URL to the system browser, but only when canOpenOutUrl allows it.
  /// Otherwise Android stops the load and iOS lets it continue in place.
  /// </summary>
  public virtual bool onRequestOut(Object view, string url)
  {
    log("onRequestOut ", url);
    if (isLocal && canOpenOutUrl(url))
    {
    log("onRequestOut.stop ", url);
    Device.OpenUri( new Uri(url));
      return true;
    }
    return DeviceType.IS_IOS ? false : true;
  }
  /// <summary>
  /// Denies every URL; overriding classes can return true to send matching links out of the app.
  /// </summary>
  public virtual bool canOpenOutUrl(string url)
  {
    return false;
  }

  /// <summary>
  /// Android stops file navigations and iOS allows them.
  /// </summary>
  public virtual bool onRequestLocalHost(Object view, string url)
  {
    log("onRequestLocalHost ", url);
    return DeviceType.IS_IOS ? false : true;
  }

  /// <summary>
  /// Returning true cancels the navigation once the call has been dispatched.
  /// </summary>
  public virtual bool onRequestCallObjectiveC(Object view, string url)
  {
    log("onRequestCallObjectiveC ", url);
    // Only the app's own pages reach the bridge: a remote page's call is dropped and its
    // navigation cancelled.
    if (!isLocal) { return false; }

        detectAndPerformSelectorFromJavascript(url);

    return true;
  }
  
  void log(string logEntry,string contlog) 
  {
    Utils.log(logEntry, contlog);
  }

  /// <summary>
  /// Produces a single-quoted JS string literal with escaping, e.g. O'Neil becomes 'O\'Neil'. Null
  /// becomes ''.
  /// </summary>
  private static string jsString(string value)
  {
    return JsonConvert.ToString(value ?? "", '\'');
  }
  /// <summary>
  /// contlog must not be null, since ToString() is called on it.
  /// </summary>
  public void log(string logEntry, object contlog) 
  {
    Utils.log(logEntry, contlog.ToString());
  }

  /// <summary>
  /// Runs before the delegate call; its return value is discarded by onEvtData.
  /// </summary>
  public  virtual object onEvtDataVirtual(Dictionary<string,object> args)
  {
     return null;
  }

  /// <summary>
  /// The event name is mapped through _evts when present, and the public method is found on
  /// _delegate. It is invoked with args as its only parameter, and its result is returned; null is
  /// returned when no delegate or method exists.
  /// </summary>
  public object  onEvtData(string _evtna, Dictionary<string,object> args)
  {
     onEvtDataVirtual(args);
    if (this._delegate != null){
      var _function = this._Name+"_"+_evtna;
      if (_evts.ContainsKey(_evtna)){
        _function = _evts[_evtna];
      }
        // Type.GetMethod(string) finds public methods only and throws AmbiguousMatchException when
        // the name is overloaded.
        var methInfo = this._delegate.GetType().GetMethod(_function);
        if (methInfo != null){
            return methInfo.Invoke(this._delegate, new[]{args});
        }

    }
    return null;
  }

  private async void ExecuteActionFromJavascript(String param1, String param2)
  {
      Console.WriteLine(this._Name+"::Received_js_request: "+param1+" " + param2);
  }

}
