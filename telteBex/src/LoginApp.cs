/*
 * Holds the app's session, made of the user id, auth token and user dictionary, and keeps it in
 * step with stored data and with the auth headers of the shared web-service object from
 * Define.getAppWsObject(). init restores a saved id and token at startup; login and logout replace
 * all of them together. Requests for auth, logout, user check and commons are sent through
 * WebService, each naming its own result and error handler. Each handler updates the session and
 * then passes an event dictionary to onEvtInvoke, which calls a method on the current delegate by
 * reflection. Only one delegate is held, and every do… call replaces it, so events from earlier
 * requests reach whichever delegate was set last.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using telteBex;
using telteBex.page;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

public class LoginApp
{
    /// <summary>
    /// Used as the log prefix and as the prefix of default delegate method names in onEvtInvoke,
    /// for example "LoginApp_didLoginAction".
    /// </summary>
    private string _Name = "LoginApp";
    private string token = "";
    private WebService ws;
    private ContentPage pageLogin;
    /// <summary>
    /// The only receiver of forwarded events. setDelegate and every do… method overwrite it, and
    /// passing null stops forwarding.
    /// </summary>
    private object _delegate;
    /// <summary>
    /// When true, onEvtInvoke still runs onEvtInvokeVirtual but forwards nothing to the delegate.
    /// </summary>
    public bool _stopPropagation;
    /// <summary>
    /// Maps an eventName to a replacement delegate method name, used instead of the "LoginApp_" +
    /// eventName default.
    /// </summary>
    public Dictionary<string, string> _evts = new Dictionary<string, string>();
    /// <summary>
    /// Filled by the commons handler. Keys from each successful response overwrite or add entries;
    /// entries the response lacks are kept, and logout does not clear it.
    /// </summary>
    public Dictionary<string, object> _commons = new Dictionary<string, object>();

    /// <summary>
    /// Set by init when a stored id and token were restored. It means the credentials exist, not
    /// that the server accepted them; isLogin stays false until doCheckLogin succeeds.
    /// </summary>
    private bool preCheckToken;

    private bool isLogin;

    /// <summary>
    /// Guard in viewLoginPropt so that only one login prompt is scheduled. It is cleared only in
    /// isLoged while logged in.
    /// </summary>
    private bool isLoginView;

    private int id;
    /// <summary>
    /// Expected to be a Dictionary&lt;string, object&gt;; userData and the chat methods cast it to
    /// that type.
    /// </summary>
    private object user;

    /// <summary>
    /// Starts as the guest session, with the guest id and token from Define. The header is not set
    /// here; init or login does that.
    /// </summary>
    public LoginApp()
    {
        ws = new WebService(this);
        id = Define.guestApiId;
        token = Define.guestApiToken;
    }

    /// <summary>
    /// The instance held by the App object, so all pages share one session.
    /// </summary>
    static public LoginApp GetLoginApp()
    {
        return ((App)App.Current).loginApp;
    }

    /// <summary>
    /// Must run before the first request. It restores the stored session only when the token is
    /// non-empty, the id is positive and an isLogin entry exists; only whether that entry exists is
    /// tested, not its value. In every case it installs headers for whichever id and token are in
    /// effect, guest or restored.
    /// </summary>
    public void init()
    {
        var savedToken = (string)Utils.loadData("token");
        var savedId = Utils.getInt(Utils.loadData("id"));
        var savedIsLogin = Utils.loadData("isLogin");
        
        if ( savedToken != null && savedToken != "" && savedId != 0 && savedId > 0 && savedIsLogin != null)
        {
            preCheckToken = true;
            this.id = savedId;
            this.token = savedToken;
        }

        Define.getAppWsObject().setHeader(
            new Dictionary<string, object>() {
                {Define.headerAuthTokenName, this.token },
                {Define.headerAuthIdName, this.id }
            }
        );
    }

    public void setDelegate(object _del)
    {
        this._delegate = _del;
    }

    /// <summary>
    /// Besides reporting isLogin, it clears isLoginView when logged in, so that viewLoginPropt can
    /// show the prompt again after a later logout.
    /// </summary>
    public bool isLoged()
    {
        if (isLogin)
        {
            this.isLoginView = false;
        }
        return isLogin;
    }

    public int userId()
    {
        return this.id;
    }

    /// <summary>
    /// Reads "status" from the user dictionary through Utils.getInt. It returns 0 when there is no
    /// user or no such key, and a null status is passed on as "".
    /// </summary>
    public int userStatus()
    {
        if(this.user != null)
        {
            Dictionary<string, object> user = (Dictionary<string, object>)this.user;
            if (user.ContainsKey("status"))
                return Utils.getInt(user["status"]?.ToString() ?? "");
        }
        return 0;
    }

    public Dictionary<string, object> userData()
    {
        return (Dictionary<string, object>)this.user;
    }

    public bool isPreCheckLogin()
    {
        return this.preCheckToken;
    }

    public void setLoginPage(ContentPage _pageLogin)
    {
        this.pageLogin = _pageLogin;
    }

    /// <summary>
    /// Returns the live _commons dictionary itself, so changes made by the caller are seen by
    /// getCommon and by later events.
    /// </summary>
    public Dictionary<string, object> getCommons(string key)
    {
        return this._commons;
    }

    /// <summary>
    /// Returns a new empty list when the key is absent or its value is not a
    /// List&lt;Dictionary&lt;string, object&gt;&gt;. That list is not stored, so adding to it does
    /// not change _commons.
    /// </summary>
    public List<Dictionary<string, object>> getCommon(string key)
    {
        if (!_commons.ContainsKey(key) || !(_commons[key] is List<Dictionary<string, object>>))
        {
            return new List<Dictionary<string, object>>();
        }
        return (List<Dictionary<string, object>>)_commons[key];
    }


    /// <summary>
    /// Builds the first name plus a space, the first character of the lastname and a period. A
    /// missing or empty lastname gives the name alone, and "No-User" is returned when no user is
    /// set. The user dictionary must contain a "name" key.
    /// </summary>
    public string getChatUserFullName()
    {
        if(this.user != null)
        {
            var lastname = userData().ContainsKey("lastname") ? userData()["lastname"]?.ToString() ?? "" : "";
            return (userData()["name"]?.ToString() ?? "") + (lastname != "" ? " " + lastname.Substring(0, 1) + "." : "");
        }
        return "No-User";
    }

    /// <summary>
    /// Uses the current id, so after logout it yields the guest id's UID.
    /// </summary>
    public string getChatUserUID()
    {
        return getChatBuildUID(id);
    }

    /// <summary>
    /// The prefix is joined to the decimal id; for example, id 42 gives "APP_UID_42".
    /// </summary>
    public string getChatBuildUID(int _id)
    {
        return "APP_UID_" + _id.ToString();
    }

    /// <summary>
    /// Both this method and getChatWithID return the user's "uid" as a string, "" when it is null
    /// and "0" when there is no user.
    /// </summary>
    public string getChatIntUID()
    {
        if( this.user != null)
        {
            return userData()["uid"]?.ToString() ?? "";
        }
        return "0";
    }

    public string getChatWithID()
    {
        if (this.user != null)
        {
            return userData()["uid"]?.ToString() ?? "";
        }
        return "0";
    }


    /// <summary>
    /// Replaces the whole session, stores the token, id and isLogin entries for init to restore,
    /// and refreshes the auth headers so that later requests use the new identity. The stored
    /// isLogin entry is always "true", whatever _isLogin is. The last step registers push tagging
    /// for the id through App.setTagLoginPush.
    /// </summary>
    public void login(bool _isLogin, int _id, string _token, object _user)
    {
        isLogin = _isLogin;
        id = _id;
        token = _token;
        user = _user;
        Utils.saveData("token", _token);
        Utils.saveData("id", Utils.getStr(this.id));
        Utils.saveData("isLogin", "true");
        Define.getAppWsObject().setHeader(
            new Dictionary<string, object>() {
                {Define.headerAuthTokenName, this.token },
                {Define.headerAuthIdName, this.id }
            }
        );

        ((App)Application.Current).setTagLoginPush(id);
    }

    /// <summary>
    /// A null argument is ignored, so this can only replace the user; logout is the way to clear
    /// it.
    /// </summary>
    public void setUser(object _user)
    {
        if( _user != null)
        {
            this.user = _user;
        }
    }

    /// <summary>
    /// Returns to the guest identity, deletes the three stored entries and resets the headers to
    /// the guest values. _commons, preCheckToken and isLoginView are left as they are.
    /// </summary>
    public void logout()
    {
        isLogin = false;
        id = Define.guestApiId;
        token = Define.guestApiToken;
        user = null;
        Utils.removeData("token");
        Utils.removeData("id");
        Utils.removeData("isLogin");
        Define.getAppWsObject().setHeader(
            new Dictionary<string, object>() {
                {Define.headerAuthTokenName, this.token },
                {Define.headerAuthIdName, this.id }
            }
        );
    }

    public void doLogin(string _username, string _password, object _del = null)
    {
        this.setDelegate(_del);
        this.loginAction(_username, _password);
    }

    /// <summary>
    /// Checks the current (often restored) credentials with the server. The outcome arrives in
    /// didResultsOfWebServiceUserAction or its error handler.
    /// </summary>
    public void doCheckLogin(object _del = null)
    {
        this.setDelegate(_del);
        this.userAction(Utils.getStr(id), token);
    }

    public void doLogout(object _del = null)
    {
        this.setDelegate(_del);
        this.logoutAction(Utils.getStr(this.id), token);
    }

    public void doCommons(object _del = null)
    {
        this.setDelegate(_del);
        this.commomsAction(Utils.getStr(this.id), token);
    }

    /// <summary>
    /// Posts {"post":{&lt;username field&gt;:…, &lt;password field&gt;:…}} to the "auth" call,
    /// using field names from Define. The reply goes to didResultsOfWebServiceLoginAction or
    /// didErrorResultsOfWebServiceLoginAction.
    /// </summary>
    public void loginAction(string _username, string _password, string _params = null)
    {
        JObject post = new JObject(
            new JProperty("post" ,
                new JObject(
                    new JProperty(Define.usernameAuthName, _username),
                    new JProperty(Define.passwordAuthName, _password)
                )
            )
        );

        ws.doWebServiceObjC(
            "auth",
            post,
            Define.getAppWsObject(),
            "didResultsOfWebServiceLoginAction",
            "didErrorResultsOfWebServiceLoginAction"
        );
    }

    /// <summary>
    /// Runs the "user.logout" command through "exec". The post body is a JSON string built by
    /// concatenation under __ContentJson, with the Define.logoutAuthName field set to "true".
    /// </summary>
    public void logoutAction(string _id, string _token, string _params = null)
    {
        JObject post = new JObject(
            new JProperty("param",
                new JObject(
                    new JProperty("name", "user.logout"),
                    new JProperty("params", "0")
                )
            ),
            new JProperty("post",
                new JObject(
                    new JProperty("__ContentJson", "{ \"" + Define.logoutAuthName + "\":\"true\" }")
                )
            )
        );

        ws.doWebServiceObjC(
            "exec",
            post,
            Define.getAppWsObject(),
            "didResultsOfWebServiceLogoutAction",
            "didErrorResultsOfWebServiceLogoutAction"
        );
    }

    /// <summary>
    /// Asks for "user.preferenceuser" with id 0 in the body. The server learns who the user is from
    /// the auth headers set in init or login, not from _id or _token.
    /// </summary>
    public void userAction(string _id, string _token, string _params = null)
    {
        JObject post = new JObject(
            new JProperty("param",
                new JObject(
                    new JProperty("name", "user.preferenceuser"),
                    new JProperty("params", "0")
                )
            ),
            new JProperty("post",
                new JObject(
                    new JProperty("__ContentJson", "{ \"id\":0 }")
                )
            )
        );

        ws.doWebServiceObjC(
            "exec",
            post,
            Define.getAppWsObject(),
            "didResultsOfWebServiceUserAction",
            "didErrorResultsOfWebServiceUserAction"
        );
    }


    /// <summary>
    /// Asks "exec" for "commons" with params "cron:0". Results are merged into _commons.
    /// </summary>
    public void commomsAction(string _id, string _token, string _params = null)
    {
        JObject post = new JObject(
            new JProperty("param",
                new JObject(
                    new JProperty("name", "commons"),
                    new JProperty("params", "cron:0")
                )
            ),
            new JProperty("post",
                new JObject(
                    new JProperty("__ContentJson", "{ \"id\":0 }")
                )
            )
        );

        ws.doWebServiceObjC(
            "exec",
            post,
            Define.getAppWsObject(),
            "didResultsOfWebServiceCommonsAction",
            "didErrorResultsOfWebServiceCommonsAction"
        );
    }

    /// <summary>
    /// Hook for subclasses that runs before every forwarded event. The base version only logs, and
    /// onEvtInvoke ignores its return value.
    /// </summary>
    public virtual object onEvtInvokeVirtual(Dictionary<string, object> args)
    {
        Console.WriteLine(this._Name + "::onEvtInvokeVirtual:" + (args == null ? null : args.ToString()));
        return null;
    }

    /// <summary>
    /// args must contain a string "eventName". The delegate method is looked up by exact public
    /// name, by default _Name + "_" + eventName unless _evts remaps it. It must accept the args
    /// dictionary as its one parameter, and its return value is passed back. With no delegate,
    /// stopped propagation or no matching method, the result is null and nothing else happens.
    /// Overloads sharing that name make GetMethod throw AmbiguousMatchException.
    /// </summary>
    public object onEvtInvoke(Dictionary<string, object> args)
    {
        this.onEvtInvokeVirtual(args);

        if (this._delegate != null && !this._stopPropagation)
        {
            string key = (string)args["eventName"];
            string action_name = this._Name + "_" + key;

            if (this._evts.ContainsKey(key))
            {
               action_name = this._evts[key];
            }

            Console.WriteLine(this._Name + "::onEvtInvoke:" + action_name);
            var method = this._delegate.GetType().GetMethod(action_name);

            if (method != null)
            {
                return method.Invoke(this._delegate, new[] { args });
            }
        }
        return null;
    }

    /// <summary>
    /// Parses the response text in dict["data"], then reads isLogin, token, id and User through
    /// WServiceApp.getResultObjLogin. "True" matches how a bool prints through ToString. Success
    /// starts a full session; anything else falls back to the guest session. The event then reports
    /// the resulting id and isLogin.
    /// </summary>
    public virtual void didResultsOfWebServiceLoginAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didResultsOfWebServiceLoginAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didResultsOfWebServiceLoginAction.info", info);

        var result = WServiceApp.getResultObjLogin(Utils.jsonData((dict["data"].ToString())));

        if (result["isLogin"].ToString() == "True")
        {
            string _token = (string)result["token"];
            int _id = Utils.getInt(result["id"].ToString());
            var user = ((result["User"] != null) ? (Dictionary<string, object>)result["User"] : null);

            login(true, _id, _token, user);
        }
        else
        {
            logout();
        }

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" ,"didLoginAction" },
                {"data", dict },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
    }

    /// <summary>
    /// A failed login request also resets to the guest session before the error event is sent.
    /// </summary>
    public virtual void didErrorResultsOfWebServiceLoginAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didErrorResultsOfWebServiceLoginAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didErrorResultsOfWebServiceLoginAction.info", info);

        logout();

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" ,"didErrorLoginAction" },
                {"data", dict },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
    }

    /// <summary>
    /// The local session is cleared only when the server reports isLogin as "False". Otherwise the
    /// app stays logged in, but didLogoutAction is still sent.
    /// </summary>
    public virtual void didResultsOfWebServiceLogoutAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didResultsOfWebServiceLogoutAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didResultsOfWebServiceLogoutAction.info", info);

        var result = WServiceApp.getResultObjLogin(Utils.jsonData((dict["data"].ToString())));

        if ( result["isLogin"].ToString() == "False")
        {
            logout();
        }

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" ,"didLogoutAction" },
                {"data", dict },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
    }

    /// <summary>
    /// Leaves the session unchanged, so the user stays logged in locally after a failed logout
    /// request.
    /// </summary>
    public virtual void didErrorResultsOfWebServiceLogoutAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didErrorResultsOfWebServiceLogoutAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didErrorResultsOfWebServiceLogoutAction.info", info);

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" ,"didErrorLogoutAction" },
                {"data", dict },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
    }

    /// <summary>
    /// Accepts the check only when getResultObjLoginAuth returns a result whose id is positive. The
    /// preference tags are then copied into that result, which becomes the user while the current
    /// id and token are kept. Any other outcome logs out, which also deletes stored credentials
    /// that the server rejects.
    /// </summary>
    public virtual void didResultsOfWebServiceUserAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didResultsOfWebServiceUserAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didResultsOfWebServiceUserAction.info", info);

        var result = WServiceApp.getResultObjLoginAuth(Utils.jsonData((dict["data"].ToString())));
        
        if (result != null && Utils.getInt(result["id"].ToString()) > 0)
        {
            // recupera preferenze:tags
            var resultObj = WServiceApp.getResultObj(Utils.jsonData((dict["data"].ToString())));
            var preferences = (resultObj.ContainsKey("preferences")) ? (Dictionary<string, object>)resultObj["preferences"] : new Dictionary<string, object>();
            // Tags are kept only when the value's runtime type is exactly List<object>; a missing,
            // null or differently typed value becomes an empty list.
            var tags = (preferences.ContainsKey("tags") && preferences["tags"] != null && preferences["tags"].GetType() == typeof(List<object>)) ? (List<object>)preferences["tags"] : new List<object>();
            result["tags"] = tags;
            login(true, this.id, this.token, result);
        }
        else
        {
            logout();
        }

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" , "didUserAction" },
                {"data", dict },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
    }

    /// <summary>
    /// A failed check request logs out, just as a rejected token does.
    /// </summary>
    public virtual void didErrorResultsOfWebServiceUserAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didErrorResultsOfWebServiceUserAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didErrorResultsOfWebServiceUserAction.info", info);

        logout();

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" ,"didErrorUserAction" },
                {"data", dict },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
    }

    /// <summary>
    /// Merges the response into _commons only when "success" is the string "True". Every other key
    /// is copied, and existing keys are overwritten. The event carries _commons rather than the raw
    /// response, and the contents are printed after the delegate has run.
    /// </summary>
    public virtual void didResultsOfWebServiceCommonsAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didResultsOfWebServiceCommonsAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didResultsOfWebServiceCommonsAction.info", info);
        
        var result = WServiceApp.getResultObj(Utils.jsonData((dict["data"].ToString())));

        if (result.TryGetValue("success", out object success) && (string)success == "True")
        {
            foreach (var val in result)
            {
                if (val.Key != "success")
                {
                    _commons[val.Key] = val.Value;
                }
            }
        }

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" ,"didCommonsAction" },
                {"data", _commons },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
        Utils.print_r("didErrorResultsOfWebServiceCommonsAction._commons", _commons);
    }

    /// <summary>
    /// On error _commons keeps what earlier successful calls stored.
    /// </summary>
    public virtual void didErrorResultsOfWebServiceCommonsAction(Dictionary<string, object> dict, Dictionary<string, object> info)
    {
        Utils.log("didErrorResultsOfWebServiceCommonsAction.data", Utils.jsonData((dict["data"].ToString()))?.ToString() ?? "");
        Utils.log("didErrorResultsOfWebServiceCommonsAction.info", info);

        onEvtInvoke(
            new Dictionary<string, object>()
            {
                {"eventName" ,"didErrorCommonsAction" },
                {"data", dict },
                {"info", info },
                {"id", id },
                {"isLogin", isLogin },
            }
        );
    }

    /// <summary>
    /// Shows the login screen once per cycle: the first call sets isLoginView, and later calls
    /// return until isLoged clears it. After a one-second delay on the main thread, it pushes the
    /// page modally when APP_LOGIN_PROMPT_MODAL is set, which needs a non-null page, or otherwise
    /// replaces MainPage. With the modal setting and a null page nothing is shown, but the flag
    /// stays set.
    /// </summary>
    public void viewLoginPropt(object page, Dictionary<string, object> info = null)
    {
        Utils.log("viewLoginPropt.info", info);
        if (isLoginView)
        {
            return;
        }
        isLoginView = true;

        Device.BeginInvokeOnMainThread(async () => {
            await Task.Delay(1000);

            if (Define.APP_LOGIN_PROMPT_MODAL)
            {
                if (page != null)
                {
                    ((Page)page).Navigation.PushModalAsync(getViewLogin());
                }
            }
            else
            {
                ((App)Application.Current).MainPage = getViewLogin();
            }


        });
    }

    /// <summary>
    /// Builds a new login page inside a nav each time, so each prompt gets a fresh screen.
    /// </summary>
    public static Page getViewLogin()
    {
        return new nav(new login(false, false));
    }

   
    /// <summary>
    /// Only sets the delegate that blockedSuccess and blockedFail forward to, and logs the current
    /// chat UID.
    /// </summary>
    public void getBlockedUserList(object _del = null)
    {
        this.setDelegate(_del);
        Console.WriteLine("CometChat::getBlockedUserList " + getChatBuildUID(id));
    }

    /// <summary>
    /// Rewrites the text by turning ";" into "," and "=" into ":", so "a=1;b=2" becomes "a:1,b:2".
    /// The same string is sent as both data and info. Null input is ignored.
    /// </summary>
    void blockedSuccess(string success)
    {
        if (success != null)
        {
            success = success.Replace(";", ",");
            success = success.Replace("=", ":");
            Console.WriteLine("CometChat::blockedSuccess " + success.ToString());
            this.onEvtInvoke(new Dictionary<string, object>()
            {
                {"eventName" ,"didBlockedSuccess" },
                {"data", success },
                {"info", success },
                {"id", id },
                {"isLogin", isLogin }
            });
        }
    }

    /// <summary>
    /// Null input is ignored; otherwise the text is passed unchanged as both data and info of
    /// didBlockedFail.
    /// </summary>
    void blockedFail(string fail)
    {
        if (fail != null)
        {
            Console.WriteLine("CometChat::blockedFail " + fail.ToString());
            this.onEvtInvoke(new Dictionary<string, object>()
            {
                {"eventName" ,"didBlockedFail" },
                {"data", fail },
                {"info", fail },
                {"id", id },
                {"isLogin", isLogin }
            });
        }
    }
}
