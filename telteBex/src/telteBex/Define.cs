/*
 * Central static configuration for the app: display strings, asset names, endpoint bases, auth
 * header and key names and startup flags, plus lookup tables that turn a page key into view
 * settings and component descriptors. getMainView reads APP_MAIN_CLASS to pick the root page,
 * getThumbUrl rewrites file paths into thumbnail requests, and getAppWsObject registers the route
 * templates on a WebServiceObject whose base URL depends on DEBUG. All members are static and
 * mutable, so a value changed at runtime is seen by later calls, but fields derived during type
 * initialization keep their first value.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace telteBex
{
    class Define
    {
        /// <summary>
        /// Checked in this class only by getAppWsObject, where true switches the base URL to
        /// API_URL_DEBUG; it is read at each call, so a change affects only service objects built
        /// afterwards.
        /// </summary>
        public static bool DEBUG = false;

        public static string nameApp = "startnow";

        public static string packApp = "telteBex";

        public static string firstColor = "cccccc";
        
        public static string secondColor = "333333";

        public static string thirdColor = "transparent";

        //carica/elimina android automaticamente l'area dello status bar
        public static bool statusBarChange = true;

        //se definiso status bar false bisogna gestire il padding del top 
        public static bool statusBarChangeAndroid = false;

        //upload max img lenght -> w/h
        public static int maxWidthHeight = 512;

        public static string icon = "icon.png";
        
        public static string logo = "logo.png";

		public static string logoD = "logo_dark.png";

		public static string loginBG = "bg_grigio.png";

        public static string payoff = "Inserisci con anticipo i tuoi spostamenti per organizzare la tua Partenza Intelligente";

        public static string shareTitle = "StartNow";

        public static string shareText = "Share";

        public static string shareUrl = "https://app.example/";

        /// <summary>
        /// Read once when the class is first used; when the TELTEBEX_API_URL variable is unset,
        /// GetEnvironmentVariable returns null and ?? falls back to the built-in base. FB_LOGIN_URL
        /// appends a path with no leading slash, so an override should end in a slash.
        /// </summary>
        public static string API_URL = Environment.GetEnvironmentVariable("TELTEBEX_API_URL") ?? "https://ws.app.example/";

        public static string API_URL_DEBUG = "http://debug.example:8090/";

        public static int guestApiId = 1;

        public static string guestApiToken = "GUEST_API_TOKEN_PLACEHOLDER";

        public static string uploadToken = "UPLOAD_TOKEN_PLACEHOLDER";

        public static string headerAuthTokenName = "SAF-PWA-TOKEN";

        public static string headerAuthIdName = "SAF-PWA-ID";

        public static string usernameAuthName = "575368566_username";

        public static string passwordAuthName = "957648564_password";

        public static string logoutAuthName = "3454328956_logout";

        /// <summary>
        /// Placed before the {params} segment in the list, get and exec routes; with "/" the list
        /// route reads api/list/{entity}/{page}/{params}.
        /// </summary>
        public static string _SEP_PARAMS_ = "/";

        /// <summary>
        /// Computed once during static initialization from API_URL, which is declared above it and
        /// so already set; reassigning API_URL later does not update this value, and DEBUG is not
        /// consulted.
        /// </summary>
        public static string FB_LOGIN_URL = API_URL + "facebook/auth/00000000";

        public static string ONESIGNAL_APP_ID = "ONESIGNAL_APP_ID_PLACEHOLDER";

        public static string PRIVACY_URL = "https://ws.app.example/page/3/privacy/lang:it";

        public static string TERMS_URL = "https://ws.app.example/page/2/terms/lang:it";

        public static string NEWSLETTER_URL = "https://ws.app.example/page/4/newsletter/lang:it";

        public static string DELETED_TOKEN = "DELETED_TOKEN_PLACEHOLDER";

        /// <summary>
        /// getMainView compares this with "tab"; any other value, including "nav", gives the
        /// navigation root.
        /// </summary>
        public static string APP_MAIN_CLASS = "nav"; //nav

        public static int APP_TAB_INDEX = 0;

        public static bool APP_LOGIN_REQUIRE = true;

        public static bool APP_LOGIN_PROMPT_MODAL = false;

        public static bool APP_LOGIN_USE_PIN = true;

        /// <summary>
        /// Returns the path unchanged when it is null, empty or lacks a "/files/" segment;
        /// otherwise every "/files/" is replaced by the thumbnail prefix and width, height and
        /// quality are appended. With the defaults, "/files/a.jpg" becomes
        /// "/files/thumbs/?src=../a.jpg&amp;w=300&amp;h=300&amp;q=70".
        /// </summary>
        public static string getThumbUrl(string _path, int w = 300, int h = 300, int q = 70)
        {
            string path = _path;
            // String == does not throw on null, and returning here keeps Replace from being called
            // on a null path.
            if (_path == "" || _path == null)
            {
                return path;
            }
            // An unchanged result after Replace means the segment is absent; this is a substring
            // test, so "/files/" anywhere in the text counts.
            if (_path.Replace("/files/", "") == _path)
            {
                return path;
            }
            path = path.Replace("/files/", "/files/thumbs/?src=../");
            // The parameters start with & because the replacement already opened the query with
            // ?src=.
            path = path + "&w=" + w.ToString() + "&h=" + h.ToString() + "&q=" + q.ToString();
            Utils.log("getThumbUrl", path);
            return path;
        }

        /// <summary>
        /// Creates a new root page on every call: a tab page when APP_MAIN_CLASS is "tab",
        /// otherwise a nav page whose first page is drivehome; the empty object initializer sets no
        /// properties.
        /// </summary>
        public static Page getMainView() {

            if (Define.APP_MAIN_CLASS == "tab") {
                return new telteBex.page.tab();
            }
            return new telteBex.page.nav(new telteBex.page.drivehome())
            {
                
            };
        }

        /// <summary>
        /// Rebuilds the whole key-to-settings table on each call and returns the entry for _key, so
        /// each caller gets its own dictionary and may change it without affecting later lookups.
        /// Lookup is case-sensitive, and an unknown key gets a new empty dictionary instead of an
        /// exception. Values are boxed: flags are bool, headerHeight is the int 80 and webParams is
        /// the text "{}", so readers must cast to those types.
        /// </summary>
        public static Dictionary<string, object> getPageViewObject(string _key)
        {
            // Entries that use a web view add layout, params, delegate and visibility, and some
            // also add webHybrid and header settings; signin, preferences, recovery and contact
            // only turn on isScrollView, and base only sets a title.
            var ret = new Dictionary<string, object>()
            {
                {
                    "base",new Dictionary<string, object>
                    {
                        {"titleHeaderText","Info"}
                    }
                },
                {
                    "article",new Dictionary<string, object>
                    {
                        {"titleHeaderText","Article"},
                        {"useWebview",true},
                        {"webLayout", "article" },
                        {"webParams", "{}" },
                        {"webDelegate","Delegate"},
                        {"webVisible",false}
                    }
                },
                {
                    "user",new Dictionary<string, object>
                    {
                        {"titleHeaderText","Dashboard"},
                        {"useWebview",true},
                        {"webLayout", "modifyprofile" },
                        {"webParams", "{}" },
                        {"webDelegate","Delegate"},
                        {"webVisible",true},
                        {"webHybrid",true},
                    }
                },
                {
                    "signin",new Dictionary<string, object>
                    {
                        {"isScrollView",true}
                    }
                },
                {
                    "preferences",new Dictionary<string, object>
                    {
                        {"isScrollView",true}
                    }
                },
                {
                    "recovery",new Dictionary<string, object>
                    {
                        {"isScrollView",true}
                    }
                },
                {
                    "login",new Dictionary<string, object>
                    {
                        {"titleHeaderText","Dashboard"},
                        {"useWebview",true},
                        {"webLayout", "login" },
                        {"webParams", "{}" },
                        {"webDelegate","Delegate"},
                        {"webVisible",true},
                        {"webHybrid",true},
                    }
                },
                {
                    "fblogin",new Dictionary<string, object>
                    {
                        {"titleHeaderText","Facebook Login"},
                        {"useWebview",true},
                        {"webLayout", "blank" },
                        {"webParams", "{}" },
                        {"webDelegate","Delegate"},
                        {"webVisible",false}
                    }
                },
                {
                    "contact",new Dictionary<string, object>
                    {
                        {"isScrollView",true}
                    }
                },

                {
                    "drivehome", new Dictionary<string, object>
                    {
                        {"titleHeaderText","Dashboard"},
                        {"useWebview",true},
                        {"webDelegate","Delegate"},
                        {"webLayout", "home" },
                        {"webParams", "{}" },
                        {"webVisible",true},
                        {"webHybrid",true},
                        {"headerHide",false},
                        {"headerHeight",80}
                    }
                },
                {
                    "driveadd", new Dictionary<string, object>
                    {
                        {"titleHeaderText","Diario"},
                        {"useWebview",true},
                        {"webDelegate","Delegate"},
                        {"webLayout", "partenze" },
                        {"webParams", "{}" },
                        {"webVisible",true},
                        {"webHybrid",true}
                    }
                },
                {
                    "drivetab", new Dictionary<string, object>
                    {
                        {"titleHeaderText","Diario"},
                        {"useWebview",true},
                        {"webDelegate","Delegate"},
                        {"webLayout", "partenzerev" },
                        {"webParams", "{}" },
                        {"webVisible",true},
                        {"webHybrid",true}
                    }
                },
                {
                    "drivetrip", new Dictionary<string, object>
                    {
                        {"titleHeaderText","Start"},
                        {"useWebview",true},
                        {"webDelegate","Delegate"},
                        {"webLayout", "listaviaggi" },
                        {"webParams", "{}" },
                        {"webVisible",true},
                        {"webHybrid",true},
                        {"headerHide",false},
                        {"headerHeight",80}
                    }
                }



            };
            // The cast succeeds because every value in the table is a Dictionary<string, object>.
            if (ret.ContainsKey(_key))
            {
                return (Dictionary<string, object>)ret[_key];
            }
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Returns the component descriptors for a page key, rebuilt on each call so callers may
        /// change them. Each descriptor gives a view type in "Component", plus "Delegate", "Key"
        /// and optional flags. loginstart is login plus AbsBg. BaseUserView serves newuser, user,
        /// resetpassword and preferences, which are told apart by isNewUser, isRecovery and
        /// isPreferences.
        /// </summary>
        public static List<Dictionary<string, Object>> getPageViewComponents(string _key)
        {
            // base maps to an empty list, as do the drive pages further down.
            var baseComponents = new List<Dictionary<string, object>>();
            var loginComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseLoginView" },
                   {"Delegate", "delegate"},
                   {"Key", "LoginView"}
                 }
            };
            var loginStartComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseLoginView" },
                   {"Delegate", "delegate"},
                   {"Key", "LoginView"},
                   {"AbsBg", true}
                 }
            };

            var recoveryComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseRecoveryView" },
                   {"Delegate", "delegate"},
                   {"Key", "RecoveryView"}
                 }
            };

            var signinComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseSignInView" },
                   {"Delegate", "delegate"},
                   {"Key", "SignInView"}
                 }
            };

            var newUserComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseUserView" },
                   {"Delegate", "delegate"},
                   {"Key", "BaseUserView"},
                   {"isNewUser", true},
                   {"isScrollView", true}
                 }
            };

            var userComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseUserView" },
                   {"Delegate", "delegate"},
                   {"Key", "BaseUserView"},
                   {"isScrollView", true}
                 }
            };

            var noticeUserComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseContactView" },
                   {"Delegate", "delegate"},
                   {"Key", "BaseContactView"},
                   {"isNoticeUser", true}
                 }
            };

            var contactsComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseContactView" },
                   {"Delegate", "delegate"},
                   {"Key", "BaseContactView"}
                 }
            };

            var resetPasswordComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseUserView" },
                   {"Delegate", "delegate"},
                   {"Key", "BaseUserView"},
                   {"isRecovery", true}
                 }
            };

            var preferencesComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseUserView" },
                   {"Delegate", "delegate"},
                   {"Key", "BaseUserView"},
                   {"isPreferences", true}
                 }
            };

            // IsPullToRefreshEnabled is stored as the text "True" while FlowColumnCount is an int,
            // so a reader of these descriptors must handle both forms.
            var notificationComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseListView" },
                   {"Delegate", "delegate"},
                   {"Key", "NoticeView"},

                   {"IsPullToRefreshEnabled", "True" },

                   {"FlowColumnCount", 1 },
                 }
            };

            // home and favorites carry identical descriptors, including Key "NewsView".
            var homeComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseListView" },
                   {"Delegate", "delegate"},
                   {"Key", "NewsView"},

                   {"IsPullToRefreshEnabled", "True" },

                   {"FlowColumnCount", 1 },
                 }
            };

            var favoritesComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseListView" },
                   {"Delegate", "delegate"},
                   {"Key", "NewsView"},

                   {"IsPullToRefreshEnabled", "True" },

                   {"FlowColumnCount", 1 },
                 }
            };

            // LangApp.l runs each time this method is called, so the menu labels are produced anew
            // on every lookup; the zero Thickness sets the margin to zero on all sides.
            var profileComponents = new List<Dictionary<string, object>>() {
                new Dictionary<string, object>(){
                   {"Component", "BaseMenuView" },
                   {"Delegate", "delegate"},
                   {"Key", "BaseMenuView"},
                   {"Style", new Dictionary<string, object>(){
                       {"Margin", new Thickness(0,0,0,0) },
                   } },
                   {"Image", "image.png"},
                   {"LabelUser", "username"},
                   {"Items", new List<object>(){
                       LangApp.l("I tuoi dati"),
                       LangApp.l("Contattaci"),
                       LangApp.l("Logout"),
                       LangApp.l("Elimina account")
                   } }
                 }
            };

            // The drive pages get empty component lists; their entries in getPageViewObject all
            // enable useWebview.
            var driveHomeComponents = new List<Dictionary<string, object>>(){};

            var driveAddComponents = new List<Dictionary<string, object>>(){};

            var driveTripComponents = new List<Dictionary<string, object>>(){};

            
            // These keys do not match getPageViewObject exactly: for example, the contact page is
            // "contact" there and "contacts" here, and drivetab exists only there, so its lookup
            // here returns an empty list.
            var ret = new Dictionary<string, object>()
            {
                { "base", baseComponents },
                { "login", loginComponents },
                { "loginstart", loginStartComponents },
                { "recovery", recoveryComponents },
                { "signin", signinComponents },
                { "newuser", newUserComponents },
                { "user", userComponents },
                { "noticeuser", noticeUserComponents },
                { "contacts", contactsComponents },
                { "resetpassword", resetPasswordComponents },
                { "preferences", preferencesComponents },
                { "notification", notificationComponents },
                { "home", homeComponents },
                { "favorites", favoritesComponents },
                { "profilo", profileComponents },

                { "drivehome", driveHomeComponents },
                { "driveadd", driveAddComponents },
                { "drivetrip", driveTripComponents }
            };
            if (ret.ContainsKey(_key))
            {
                // The cast succeeds because every value in the table is a List<Dictionary<string,
                // object>>.
                return (List<Dictionary<string, object>>)ret[_key];
            }
            return new List<Dictionary<string, object>>();
        }

        /// <summary>
        /// Builds a new WebServiceObject on every call, reading DEBUG at that moment to choose its
        /// base URL, then registers the named routes. The {…} slots in each path template match the
        /// keys of its "param" defaults, which are strings such as "null", "0" or "1", not null
        /// references. Routes that send data set "method" to POST with an empty "post" dictionary,
        /// put and delete included. list, get and index set no method and so depend on
        /// WebServiceObject's default.
        /// </summary>
        public static WebServiceObject getAppWsObject()
        {
            var ret = new WebServiceObject(DEBUG ? API_URL_DEBUG : API_URL);
            // page defaults to "1", while entity and params default to the text "null".
            ret.addService("list", new Dictionary<string, Object>()
            {
                { "path", "api/list/{entity}/{page}" + _SEP_PARAMS_ + "{params}" },
                { "param", new Dictionary<string, Object>(){
                        { "page", "1" },
                        { "entity", "null" },
                        { "params", "null" }
                    }
                }
            });
            ret.addService("get", new Dictionary<string, Object>()
            {
                { "path", "api/get/{entity}/{id}" + _SEP_PARAMS_ + "{params}" },
                { "param", new Dictionary<string, Object>(){
                        { "id", "null" },
                        { "entity", "null" },
                        { "params", "null" }
                    }
                }
            });
            ret.addService("post", new Dictionary<string, Object>()
            {
                { "path", "api/post/{entity}" },
                { "param", new Dictionary<string, Object>(){
                        { "entity", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });
            ret.addService("put", new Dictionary<string, Object>()
            {
                { "path", "api/put/{entity}/{id}" },
                { "param", new Dictionary<string, Object>(){
                        { "id", "0" },
                        { "entity", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });
            ret.addService("delete", new Dictionary<string, Object>()
            {
                { "path", "api/delete/{entity}/{id}" },
                { "param", new Dictionary<string, Object>(){
                        { "id", "0" },
                        { "entity", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });
            ret.addService("exec", new Dictionary<string, Object>()
            {
                { "path", "api/exec/{name}" + _SEP_PARAMS_ + "{params}" },
                { "param", new Dictionary<string, Object>(){
                        { "name", "null" },
                        { "params", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });

            ret.addService("any", new Dictionary<string, Object>()
            {
                { "path", "api/any/{entity}/{id}" },
                { "param", new Dictionary<string, Object>(){
                        {"entity", "null" },
                        {"id", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });

            // map uses the same api/any prefix as the any route but without the {id} segment.
            ret.addService("map", new Dictionary<string, Object>()
            {
                { "path", "api/any/{entity}" },
                { "param", new Dictionary<string, Object>(){
                        {"entity", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });

            // auth has no path slots, so its param dictionary is empty.
            ret.addService("auth", new Dictionary<string, Object>()
            {
                { "path", "api/auth"},
                { "param", new Dictionary<string, Object>() },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });
            ret.addService("index", new Dictionary<string, Object>()
            {
                { "path", "api/index"},
                { "param", new Dictionary<string, Object>() }
            });


            // captcha and upload sit outside the api/ prefix, under the same base URL.
            ret.addService("captcha", new Dictionary<string, Object>()
            {
                { "path", "captcha/{key}" },
                { "param", new Dictionary<string, Object>() {
                        { "key", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });


            
            // The upload token is passed as a path slot whose default is the text "null".
            ret.addService("upload", new Dictionary<string, Object>()
            {
                { "path", "upload/media/{token}" },
                { "param", new Dictionary<string, Object>(){
                        { "token", "null" }
                    }
                },
                { "method", "POST" },
                { "post", new Dictionary<string, Object>() }
            });







            return ret;
        }
    }
}
