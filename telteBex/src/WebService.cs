/*
 * Builds HTTP requests from named service descriptions and delivers each outcome by calling a
 * method, looked up by name through reflection, on a callback target. doWebServiceObjC flattens a
 * JObject of path parameters, post fields, info and headers into string dictionaries. It fetches
 * the service description from a WebServiceObject and merges both in requestWebServiceObject.
 * requestWebS substitutes the path placeholders and starts requestWebService, which checks
 * connectivity and hands off to getRequestWithParam. That method sends the request, and every path
 * through it ends in parseResponceString and actionCallBack, which invoke the chosen method on
 * objectRef or controller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Net.Http;
using System.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;

class WebService
{


	/// <summary>
	/// Compared by value against the method string taken from a service description, so a service
	/// whose method is spelled differently (for example "get") matches no branch in
	/// getRequestWithParam.
	/// </summary>
	public static string METHOD_GET = "GET";
 	public static string METHOD_POST = "POST";
	public static string METHOD_PUT = "PUT";
	public static string METHOD_DELETE = "DELETE";
	public static string METHOD_PATCH = "PATCH";
    
    public Dictionary<string, Object> callbackDictionary;
 
    private string host = "";
    /// <summary>
    /// When true, onResultSuccess logs the raw response body before handling it.
    /// </summary>
    private bool _DEBUG_ws = false;
	public Page controller;
    private object objectRef;
    /// <summary>
    /// objectRef takes precedence over controller when actionCallBack looks for the callback
    /// method.
    /// </summary>
    public WebService(object obj, Page contr)
    {
        controller = contr;
        objectRef = obj;
    }
    public WebService(object obj)
    {
        controller = null;
        objectRef = obj;
    }
    public WebService(Page contr)
    {
        controller = contr;
        objectRef = null;
    }
    /// <summary>
    /// Any exception from the platform check is reported as no network, so callers fall back to
    /// their offline error path instead of failing.
    /// </summary>
    public static bool connected()
    {
        try
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
        catch (Exception)
        {
            return false;
        }
    }
    public string callback = "";
    public string callbackObject = "";
    /// <summary>
    /// Encoding name passed to Encoding.GetEncoding, both to encode JSON and plain-text bodies and
    /// to decode every response body.
    /// </summary>
    public string ResultEncoding = "UTF-8";
    private int TIMEOUT_URL_REQUEST_ws = 20;
    /// <summary>
    /// Only consulted when isMultiFormEncode is false; it then selects a FormUrlEncodedContent
    /// body.
    /// </summary>
    public bool isFormEncode = true;
    /// <summary>
    /// Defaults to true, so the multipart branch, with its __ContentJson and __File overrides, is
    /// the one normally taken.
    /// </summary>
    public bool isMultiFormEncode = true;
    
    /// <summary>
    /// Replaces each "{key}" placeholder in the path template with its value, a null value becoming
    /// empty; for example "/users/{id}" with {id: "42"} gives "/users/42". Keys with no placeholder
    /// in the template change nothing.
    /// </summary>
    public string paramForRequest(string type, string host, Dictionary<string, string> di)
    {
        Utils.log("paramForRequest :", "type:" + type + " host: " + host + " Dictionary: " + di);
        
        string url = type;
        if (di != null)
        {
            foreach (string n in di.Keys)
            {
                string look = "{" + n + "}";
                string change = (di[n] != null) ? di[n] : "";
                url = url.Replace(look, change);
            }
        }
        return url;
    }
    /// <summary>
    /// Merges caller values with the defaults stored in a service description, converts everything
    /// to strings and passes the result to requestWebS. Caller values replace defaults key by key.
    /// </summary>
    public void requestWebServiceObject(
        Dictionary<string, Object> wsobject,
        Dictionary<string, Object> param,
        Dictionary<string, Object> postData,
        string sel,
        Dictionary<string, Object> selInfo, 
        string selError = null)
    { 
        
        Utils.log("WebService.requestWebServiceObject " + wsobject);
        
        bool excludeParamIsNull = false;
        bool excludePostIsNull = false;

        if (wsobject.ContainsKey("excludeParamIsNull"))
            excludeParamIsNull = (bool)wsobject["excludeParamIsNull"];

        if (wsobject.ContainsKey("excludePostIsNull"))
            excludePostIsNull = (bool)wsobject["excludePostIsNull"];

            // These casts throw InvalidCastException if the description stores a path or method
            // that is not a string.
            string path = ((wsobject.ContainsKey("path")) ? (string)wsobject["path"] : "");
        string method = ((wsobject.ContainsKey("method")) ? (string)wsobject["method"] : "");

        Dictionary<string, Object> serviceParam = (wsobject.ContainsKey("param") ? (Dictionary<string, Object>)wsobject["param"] : new Dictionary<string, Object>());
        Dictionary<string, Object> servicePost = (wsobject.ContainsKey("post") ? (Dictionary<string, Object>)wsobject["post"] : new Dictionary<string, Object>());
            
        Dictionary<string, Object> serviceHeaders = (wsobject.ContainsKey("headers") ? (Dictionary<string, Object>)wsobject["headers"] : new Dictionary<string, Object>()); 

        Dictionary<string, string> paramValues = new Dictionary<string, string>();
        Dictionary<string, string> postValues = new Dictionary<string, string>();

        Dictionary<string, string> headerValues = new Dictionary<string, string>();
        
        
        string currentHost = ((wsobject.ContainsKey("host")) ? (string)wsobject["host"] : "");
        // Only keys declared in the service's param section are kept, since they fill path
        // placeholders. A caller value wins even if null (becoming ""), and a default is used only
        // when non-null; for example service {id: null} with no caller value leaves id out, so
        // "{id}" stays in the path.
        foreach (string p in serviceParam.Keys)
        {
            if (param != null && param.ContainsKey(p))
            {
                paramValues.Add(p, param[p]?.ToString() ?? "");
            }
            else
            {
                if (serviceParam[p] != null)
                {
                    paramValues.Add(p, serviceParam[p]?.ToString() ?? "");
                }
            }
        }
        // Declared post keys come first, so their order in the body follows the service
        // description.
        foreach (string p in servicePost.Keys)
        {
            if (postData!=null && postData.ContainsKey(p))
            {
                postValues.Add(p, postData[p]?.ToString() ?? "");
            }
            else
            {
                if (servicePost[p] != null)
                {
                    postValues.Add(p, servicePost[p]?.ToString() ?? "");
                }
            }
        }
        // Caller post keys the service did not declare are appended after the declared ones; the
        // ContainsKey check keeps Add from throwing on keys already taken.
        if (postData != null)
        {
            foreach (string p in postData.Keys)
            {
                if (!postValues.ContainsKey(p))
                    postValues.Add(p, postData[p]?.ToString() ?? "");
            }
        }
        // Header entries with a null value are dropped rather than sent empty.
        foreach (string p in serviceHeaders.Keys)
        {
            if (serviceHeaders[p] != null)
            {
                headerValues.Add(p, serviceHeaders[p]?.ToString() ?? "");
            }
        }
 
        requestWebS(path, currentHost, method, paramValues, postValues, headerValues, sel, selInfo, selError);
    }
    
    
    /// <summary>
    /// The param dictionary is used only to fill path placeholders. It is not sent as a query
    /// string.
    /// </summary>
    public void requestWebS(string type, string host, string method, Dictionary<string, string> param, Dictionary<string, string> postData, Dictionary<string, string> headerdata, string sel, Dictionary<string, Object> selInfo, string selError = null)
    { 
            string url = paramForRequest(type, host, param); 

            // The returned task is not awaited, so this method returns at once and the outcome
            // arrives only through the callback.
            requestWebService(host + url, method, postData, headerdata, sel, selInfo, selError);
    }

    /// <summary>
    /// Picks the body source by method: GET passes null so nothing is appended to the URL, and
    /// every other method passes postData as the body fields.
    /// </summary>
    public async Task requestWebService(string url, string method, Dictionary<string, string> postData, Dictionary<string, string> headerdata, string sel, Dictionary<string, Object> selInfo, string selError = null)
    {         
        if (connected())
        {

            if (method == METHOD_GET)
            {

                Utils.log("NSHTTPURLResponse to url : ", url + " ");
                await getRequestWithParam(url, sel, selInfo, null, method, headerdata, selError);

            }
            else
            {
                Utils.log("NSHTTPURLResponse to url :", url + " andpost: " + postData);
                await getRequestWithParam(url, sel, selInfo, postData, method, headerdata, selError);
            }

        }
        else
        {
            // Without a network no request is made; the success selector still receives a response
            // string carrying code 9999.
            string responce = "{error: 'service.connectionUtility', code:9999}";
            parseResponceString(responce, sel, selInfo);
        }
    }


    /// <summary>
    /// Sends the request and reports the outcome through a single callback. A received response of
    /// any status goes to sel. A method matching none of the five constants, or any exception, goes
    /// to selError when given, else to sel.
    /// </summary>
    public async Task getRequestWithParam(string url, string sel, Dictionary<string, Object> selInfo, Dictionary<string, string> param, string met, Dictionary<string, string> headers, string selError = null)
    { 
        try
        {
            Uri requestUri = new Uri(url);
            // A null method is treated as GET.
            string method = (met == null) ? METHOD_GET : met;
        
            using HttpClient httpClient = new HttpClient();
            var content = param == null ? "NULL" : param?.ToString() ?? "";
            var headersC = headers == null ? "NULL" : headers.ToString() ?? ""; 

            HttpResponseMessage httpResponse = null;
            Utils.log("WebService ", "getRequestWithParam \n Url: " + requestUri + " \n Method: " + method + " \n Post: " + content + " \n headers: " + headersC);
            Utils.print_r("WebService.headers ", headers, " ");
            // For these methods the body shape is chosen by isMultiFormEncode, then isFormEncode,
            // then a plain "k=v&k=v" string.
            if (method == METHOD_POST || method == METHOD_PUT || method == METHOD_DELETE || method== METHOD_PATCH )
            {
               
                var count = param.Count();
                
                // For example {a: "1", b: "2"} gives "a=1&b=2"; this string is only used by the
                // last body branch.
                string postContent = "";
                string andstr = "";
                string equalstr = "=";
                
                if (param!=null)
                {
                    foreach (string p in param.Keys)
                    {
                        string value = param[p] ?? "";
                        
                        postContent = postContent + andstr + p + equalstr + value;

                        andstr = "&";
                    }
                }
                
                if(headers!=null)
                foreach (string p in headers.Keys)
                {
                    // DefaultRequestHeaders.Add rejects content headers such as Content-Type by
                    // throwing, which the outer catch turns into a 500 error callback.
                    httpClient.DefaultRequestHeaders.Add(p, headers[p]);
                }

                Utils.print_r("WebService.Post:", param, "");
                Utils.print_r("WebService.Headers:", headers, ""); 
                StringContent stringContent = null;
                ByteArrayContent fileContent = null;

                // Every field is added as a part, but a __ContentJson or __File entry replaces the
                // whole multipart body when the request is sent.
                if (isMultiFormEncode)
                {
                    MultipartFormDataContent multiForm = new MultipartFormDataContent();
                    if (param!=null)
                    foreach (string p in param.Keys)
                    {
                        // A key containing "uploadfile_" anywhere, in any case, has its value
                        // taken as a local file path to upload.
                        var isfile = Regex.Match(p, "uploadfile_", RegexOptions.IgnoreCase).Success;
                         
                        string value = param[p] ?? "";

                        // selInfo can also mark a field as a file: an entry "uploadfile_" + key
                        // supplies the path and overrides the posted value. With doWebServiceObjC
                        // that comes from the caller's info section.
                        if (selInfo != null && selInfo.ContainsKey("uploadfile_" + p))
                        {
                            isfile = true;
                            value = selInfo["uploadfile_" + p]?.ToString() ?? "";
                            Utils.log("WebService isFileUploaded", value ?? "");
                        }
                        if (isfile)
                        {
                            // The file is read fully into memory; a missing path throws and ends
                            // in the error callback.
                            ByteArrayContent contentfile = new ByteArrayContent(File.ReadAllBytes(value));
                            string filename = Utils.fileNameFromPath(value);
                            multiForm.Add(contentfile, p, filename);

                        }
                        else
                        {
                            // If several special keys appear, the last one seen of each kind wins.
                            if (p == "__ContentJson")
                            {
                                Utils.log("WebService __ContentJson", value ?? "");
                                stringContent = new StringContent(value, Encoding.GetEncoding(ResultEncoding), "application/json");
                            }
                            if (p == "__File")
                            {
                                Utils.log("WebService __File", value ?? "");
                                fileContent = new ByteArrayContent(File.ReadAllBytes(value));
                            }
                            // Special keys are still added as ordinary text parts; they only
                            // matter if the multipart body itself is sent.
                            var fieldContent = new StringContent(value);
                            multiForm.Add(fieldContent, p);
                        }
                    }


                        httpResponse = null;
                    // JSON content takes precedence over file content, which takes precedence over
                    // the multipart form.
                    if (stringContent !=null)
                    {
                        Utils.print_r("WebService.httpclient:", httpClient, "");
                        Utils.print_r("WebService _ContentJson PRE-ASYNC httppost contents", stringContent, "");
                        httpResponse = await httpClient.PostAsync(requestUri, stringContent);
                    }
                    else if(fileContent !=null)
                    {
                        Utils.print_r("WebService.httpclient:", httpClient, "");
                        Utils.print_r("WebService _FileContent PRE-ASYNC httppost contents", fileContent, "");
                        httpResponse = await httpClient.PostAsync(requestUri, fileContent);
                    }
                    else
                    { 
                        Utils.log("WebService multiFormRequest PRE-ASYNC httppost contents", multiForm + "");
                        httpResponse = await httpClient.PostAsync(requestUri, multiForm);
                    }

                    
                    Utils.log("WebService taskHttp", httpResponse + "");
                }
                else if (isFormEncode)
                {
                
                    // Each key and value is URL-encoded by FormUrlEncodedContent.
                    FormUrlEncodedContent formlist = new FormUrlEncodedContent(param);
                    Utils.log("WebService PRE-ASYNC httppost contents", formlist + "");
                    httpResponse = await httpClient.PostAsync(requestUri, formlist);
                } else {
                    // The body is the "k=v&k=v" string built above.
                    StringContent bodyContent = new StringContent(postContent, Encoding.GetEncoding(ResultEncoding));
                    Utils.log("WebService PRE-ASYNC httppost contents", bodyContent + "");
                    httpResponse = await httpClient.PostAsync(requestUri, bodyContent);
                }
            }
            else if (method == METHOD_GET)
            {
                // Appends "?k=v&k=v" to the URL; through requestWebService param is null for GET,
                // so the URL is used as built.
                string getContent = "";
                string init = "?";
                string equalstr = "=";
                if (param != null)
                {
                    foreach (string p in param.Keys)
                    {
                        string value = param[p];
                        getContent = getContent + init + p + equalstr + value;

                        init = "&";
                    }
                    url += getContent;
                    requestUri = new Uri(url);
                }

                if (headers != null)
                    foreach (string p in headers.Keys)
                    {
                        httpClient.DefaultRequestHeaders.Add(p, headers[p]);
                    }

                httpResponse = await httpClient.GetAsync(requestUri);
            }
            
            // A response exists for every handled method, whatever its status, so status-based
            // handling happens in onResultSuccess.
            if(httpResponse!=null)
            {
                int codeStatus = (int)httpResponse.StatusCode;
                var httpResultContent = await httpResponse.Content.ReadAsByteArrayAsync();
                httpResponse.Dispose();
                // The body is decoded with ResultEncoding regardless of any charset in the
                // response headers.
                string httpResult = Encoding.GetEncoding(ResultEncoding).GetString(httpResultContent, 0, httpResultContent.Length);

                Utils.log("WebService.responseString SUCCESS (" + codeStatus + ")", httpResult);
                onResultSuccess(httpResult, codeStatus, sel, selInfo);

                return;
            }

            Utils.log("WebService.Error### ", "Error Request settings");
            // Reached only when the method matched none of the handled constants, so no request
            // was sent.
            onSettingError("Error Request settings", 403, selError != null ? selError : sel, selInfo);
        }
        catch (Exception ex)
        {
            Utils.log("WebService.Exception ", ex + "");
            // Only the status code reaches the callback; the exception text is logged here but not
            // forwarded.
            onResultError(ex + "", 500, selError != null ? selError : sel, selInfo);
        }
    }
    
    /// <summary>
    /// A non-2xx status with an empty body is replaced by an error string carrying that status. A
    /// non-2xx status with a body passes the body unchanged, like a success. Both go to sel, never
    /// to the error selector.
    /// </summary>
    public void onResultSuccess(string result, int codeStatus, string sel, Dictionary<string, Object> selInfo)
    {
        if (_DEBUG_ws)
            Utils.log("WebService.responsePREDEBUG  : % ", result); 
        // For example a 404 with an empty body gives "{error: 'server.error.code', code:404}",
        // while a 404 with an HTML page passes the page on.
        if (codeStatus < 200 || codeStatus >= 300) {
            if (result==null || result=="") { 
                string responce = "{error: 'server.error.code', code:" + codeStatus + "}";
                Utils.log("WebService.server.error.code  : result ", result); 
                
                                //callback
                parseResponceString(responce, sel, selInfo);

                return;
            }
        }
        //callback
        parseResponceString(result, sel, selInfo);
    }
    
    /// <summary>
    /// The error text parameter is not used; the callback sees only the status code.
    /// </summary>
    public void onSettingError(string error, int codeStatus, string sel, Dictionary<string, Object> selInfo) {
		string responce = "{error: 'server.error.code', code:" + codeStatus + "}";
        parseResponceString(responce, sel, selInfo);
	}

	public void onResultError(string error, int codeStatus, string sel, Dictionary<string, Object> selInfo)
    {
		string responce = "{error: 'server.error.code', code:" + codeStatus + "}";
		parseResponceString(responce, sel, selInfo);

    }
    
    /// <summary>
    /// The response string is not parsed; callbacks receive it as-is under the "data" key and must
    /// parse it themselves.
    /// </summary>
    public void parseResponceString(string responce, string sel, Dictionary<string, Object> selInfo)
    {
        Dictionary<string, Object> resDictionary = new Dictionary<string, Object>();
        resDictionary.Add("data", "" + responce);
        
        actionCallBack(sel, resDictionary, selInfo); 
    }
    
    
    /// <summary>
    /// Invokes the method named sel with (res, selInfo). It uses objectRef when set, else
    /// controller. A target method must take exactly two parameters accepting these dictionaries,
    /// or Invoke throws.
    /// </summary>
    public void actionCallBack(string sel, Dictionary<string, Object> res, Dictionary<string, Object> selInfo)
    {
        Utils.log("WebService.actionCallBack  : (" + sel + ") " , selInfo+"");
        var method = (System.Reflection.MethodInfo)null;
        
        object[] args = { res, selInfo };
        
        // When objectRef is set and lacks the method, controller is not tried; no callback fires.
        if(objectRef!=null)
        {
            try
            {
                // Only methods declared directly on the runtime type are found, public or not;
                // inherited ones are not. An overloaded name throws AmbiguousMatchException, which
                // is logged and leaves method null.
                method = (objectRef.GetType().GetTypeInfo()).GetDeclaredMethod(sel);
            }
            catch (Exception ex)
            {
                Utils.log("WebService.actionCallBack [objectRef] Exception " ,ex+"");
            }
            
            if (method != null)
            {
                // An exception inside the callback surfaces as TargetInvocationException to
                // whoever called actionCallBack.
                method.Invoke(objectRef, args);
                return;
            }
        }else if(objectRef==null && controller!=null)
        {
            try
            {
                method = (controller.GetType().GetTypeInfo()).GetDeclaredMethod(sel);
            }
            catch (Exception ex)
            {
                Utils.log("WebService.actionCallBack [controller] Exception ", ex+"");
            }

            if (method != null)
            {
                method.Invoke(controller, args);
            }
        }

    }
    
    
    private void log(string logEntry, string contlog)
    {
        Utils.log(logEntry, contlog);
    }
    
    
    /// <summary>
    /// A JObject argument binds to this overload, so it is logged through ToString; a null contlog
    /// would throw.
    /// </summary>
    public void log(string logEntry, object contlog)
    {
        Utils.log(logEntry, contlog.ToString());
    }
    /// <summary>
    /// Sends jsonContent as an application/json body. It is stored under the __ContentJson post
    /// key, which getRequestWithParam picks out in its multipart branch.
    /// </summary>
    public virtual void doWebServiceJsonContent(
        string name,
        string jsonContent,
        WebServiceObject webObjService,
        string callBack = "didResultsOfWebService",
        string callBackWithError = "didErrorResultsOfWebService")
    {
        JObject param = new JObject();
        param["post"] = new JObject { ["__ContentJson"] = jsonContent };

        doWebServiceObjC(
            name,
            param,
            webObjService,
            callBack,
            callBackWithError);
    }


    /// <summary>
    /// fileContent is a local file path; stored under __File, its bytes become the raw request body
    /// in the multipart branch.
    /// </summary>
    public virtual void doWebServiceFileContent(
    string name,
    string fileContent,
    WebServiceObject webObjService,
    string callBack = "didResultsOfWebService",
    string callBackWithError = "didErrorResultsOfWebService")
    {
        JObject param = new JObject();
        param["post"] = new JObject { ["__File"] = fileContent };

        doWebServiceObjC(
            name,
            param,
            webObjService,
            callBack,
            callBackWithError);
    }
    /// <summary>
    /// Expects param shaped as {name, param: {}, post: {}, info: {}, headers: {} or [{}]}, every
    /// section optional. Values are flattened to strings: nested objects become their JSON text.
    /// </summary>
    public virtual void doWebServiceObjC(
        string name,
        JObject param,
        WebServiceObject webObjService,
        string callBack = "didResultsOfWebService",
        string callBackWithError = "didErrorResultsOfWebService")
    {
        log("doWebServiceObjC.class", param);

        // The offline error goes to the error selector with code 999 and an empty selInfo; the
        // service is not looked up.
        if(!connected())
        {
            actionCallBack(
                callBackWithError,
                new Dictionary<string, object>()
                {
                    { "error", 999 },
                    { "errorInfo", "Internet Connection not found." }
                },
                new Dictionary<string, object>());
            return;
        }

        // A "name" entry in param selects the service instead of the name argument.
        string nameToVar = param["name"]?.ToString() ?? "";
        if (nameToVar=="")
            nameToVar = name;

        log("doWebServiceObjC.param", param);


        // variablesWebService
        Dictionary<string, Object> paramDi = new Dictionary<string, Object>();

        // The section must be a JSON object; its property values become strings, so numbers like 5
        // become "5".
        if (param["param"] != null)
        {
            foreach (JProperty item in (JContainer)param["param"])
            {
                string key = item.Name;
                JToken valueToken = item.Value;

                paramDi.Add(key ?? "", valueToken?.ToString() ?? "");
            }
        }

        // post webService
        Dictionary<string, Object> postDi = new Dictionary<string, Object>();

        if (param["post"] != null)
        {
            foreach (JProperty item in (JContainer)param["post"])
            {
                string key = item.Name;
                JToken valueToken = item.Value;

                postDi.Add(key ?? "", valueToken?.ToString() ?? "");
            }
        }
        // data webService

        Dictionary<string, Object> infodi = new Dictionary<string, Object>();

        // "name" is added first, so an info section that also has a "name" key makes Add throw.
        infodi.Add("name", nameToVar);

        if (param["info"] != null)
        {
            foreach (JProperty item in (JContainer)param["info"])
            {
                string key = item.Name;
                JToken valueToken = item.Value;

                infodi.Add(key ?? "", valueToken?.ToString() ?? "");
            }
        }

        Dictionary<string, Object> headersDi = jsonTodictionary("headers", param["headers"]);
        // With no WebServiceObject no request is made and no callback fires.
        if (webObjService != null)
        {
            Dictionary<string, Object> wso = webObjService.getWs(nameToVar);
            
            if (wso == null)
            {
                // An unregistered service name is reported to the error selector with code 555.
                actionCallBack(
                    callBackWithError, 
                    new Dictionary<string, object>()
                    {
                        { "error", 555 },
                        { "errorInfo", "Method not valid."}
                    }, 
                    new Dictionary<string, object>());

                return;
            }

            // The caller's headers are sent along with the service's, and win over them.
            if (headersDi.Count > 0)
                wso = new Dictionary<string, Object>(wso) { ["headers"] = Utils.MergeDictionary(headersDi, (Dictionary<string, Object>)wso["headers"]) };

            requestWebServiceObject(wso, 
                (param["param"] != null) ? paramDi : null,
                (param["post"] != null) ? postDi : null,
                callBack, 
                infodi,
                callBackWithError);
        }
    }

    /// <summary>
    /// Turns a JSON object, or an array of objects, into a flat string dictionary; the name
    /// argument does not affect the result. For example [{"A": "1"}, {"B": 2}] gives {A: "1", B:
    /// "2"}.
    /// </summary>
    public static Dictionary<string, object> jsonTodictionary(string name, JToken param)
    {
        Dictionary<string, Object> headersToParam = new Dictionary<string, Object>();

        if (param != null)
        {
            // An object's own properties, or those of each object in an array.
            foreach (JProperty item in param is JObject ? param.Children<JProperty>() : param.Children<JObject>().Properties())
            {
                string key = item.Name;
                JToken valueToken = item.Value;

                // A key repeated across array elements makes Add throw.
                headersToParam.Add(
                    key ?? "", 
                    valueToken?.ToString() ?? ""); 
            }
        }
        return headersToParam;
    }

}
