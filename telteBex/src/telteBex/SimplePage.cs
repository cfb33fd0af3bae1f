/*
 * Base Xamarin.Forms page that builds its content from a BasePageView set up by page name, runs
 * web service requests behind a loading indicator, and opens other pages created by reflection
 * from a name string. loadData shows the indicator and sends the request through a WebService
 * created on first use, passing method names as strings; the default handlers, didLoadData and
 * didErrorLoadData, clear isInLoading and hide the indicator. OnAppearing sets the status bar and
 * background, then calls OnAppear, which calls OnLoad only while firstAppear is true; OnLoad then
 * clears it. Web view actions reach WebViewPage_switchAction, which invokes a public method by
 * name with the "params" string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using telteBex.components;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace telteBex
{
    public class SimplePage : ContentPage
    {
        /// <summary>
        /// Each constructor creates this before calling initPageView, because initPageView
        /// configures it and reads its layout.
        /// </summary>
        public BasePageView vp;
        /// <summary>
        /// When true, loadData shows the indicator even if _loading is false, and both handlers
        /// hide it.
        /// </summary>
        public bool isAutoLoading = true;
        public bool isLightStatusBar = true;
        public bool isModalPage = false;
        public bool isInLoading = false;
        public List<object> items = new List<object>();
        public Dictionary<string, object> paramsDict;
        /// <summary>
        /// Page number for paged requests, kept at 1 or above by getPageIndex.
        /// </summary>
        public int pageIndex = 1;
        public int pageLimit = 30;
        public string pageOrder = "a.id";
        public bool firstAppear = true;
        /// <summary>
        /// navTo fills this with every pipe-separated part of its string, page name at index 0, or
        /// leaves it empty when there is no pipe.
        /// </summary>
        public string[] strParams = new string[] { };
        private WebService wsObj;
        public int totalCount = 0;
        public SimplePage()
        {
            vp = new BasePageView(this);
            vp._Name = "View_base";
            this.initPageView(_page: "base", _title: "Info", _type: "base");
        }
        /// <summary>
        /// Returns the cached WebService; _del is only used on the first call, and later arguments
        /// are ignored.
        /// </summary>
        public object WebServiceObj(object _del = null)
        {
            if (this.wsObj != null)
            {
                return wsObj;
            }
            wsObj = new WebService(_del);
            return wsObj;
        }
        /// <summary>
        /// Adds nextprev to pageIndex and clamps at 1, e.g. at page 1 with PAGEPREV the sum 0 gives
        /// 1, at page 3 with PAGENEXT it gives 4; passing 0 returns the current page.
        /// </summary>
        public int getPageIndex(int nextprev=0)
        {
            if(pageIndex + nextprev < 1)
            {
                pageIndex = 1;
            } else
            {
                pageIndex = pageIndex + nextprev;
            }
            return pageIndex;
        }
        public static int PAGENEXT = 1;
        public static int PAGEPREV = -1;
        /// <summary>
        /// Uses Define.getAppWsObject() unless a custom object is given, and hands this page to
        /// WebService together with the two handler names.
        /// </summary>
        public virtual void loadData(string _type, JObject _param, Boolean _loading = true, string _didResultsOfWebServiceData = "didLoadData", string _didErrorResultsOfWebServiceData = "didErrorLoadData", WebServiceObject customWebServiceObject = null)
        {
            if (_loading || this.isAutoLoading)
            {
                this.vp.LoadingView(true);
            }
            // Set before the request goes out; both default handlers reset it.
            isInLoading = true;
            ((WebService)WebServiceObj(this)).doWebServiceObjC(_type, _param, customWebServiceObject == null ? Define.getAppWsObject() : customWebServiceObject, _didResultsOfWebServiceData, _didErrorResultsOfWebServiceData);
        }

        public virtual void didLoadData(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            Utils.print_r("didLoadData::", dict);
            isInLoading = false;
            // An override that does not call base leaves isInLoading true and the indicator
            // visible.
            if (this.vp.isLoading() || this.isAutoLoading)
            {
                this.vp.LoadingView(false);
            }

        }
        public virtual void didErrorLoadData(Dictionary<string, object> dict, Dictionary<string, object> info)
        {
            Utils.print_r("didErrorLoadData::", dict);
            isInLoading = false;
            if (this.vp.isLoading() || this.isAutoLoading)
            {
                this.vp.LoadingView(false);
            }

        }
        /// <summary>
        /// Records the flag that popPage and pop use to pick a modal pop; returns the argument
        /// unchanged.
        /// </summary>
        public Boolean isModal(Boolean mod)
        {
            this.isModalPage = mod;
            return mod;
        }

        /// <summary>
        /// Adds a toolbar button that closes this page, with a modal or normal pop chosen by
        /// isModal.
        /// </summary>
        public void setDone(string _name = "Done", Boolean isModal = true)
        {
            this.ToolbarItems.Add(new ToolbarItem
            {
                Name = _name,
                Command = isModal == true ? new Command(() =>
                {
                    this.Navigation.PopModalAsync();
                }) : new Command(() =>
                {
                    this.Navigation.PopAsync();
                })
            });
        }

        public void setToolbarItem(string _name, Command _command)
        {
            this.ToolbarItems.Add(new ToolbarItem
            {
                Name = _name,
                Command = _command
            });
        }
        public void setBarNav(Boolean isShow = false)
        {
            NavigationPage.SetHasNavigationBar(this, isShow);
        }
        public SimplePage(string _page, string _title = "Info", string _type = "base", Dictionary<string, object> _params = null,string _mainContent="StackLayout")
        {
            vp = new BasePageView(this);
            // Names the view "View_" plus the page name, e.g. "login" gives "View_login".
            vp._Name = "View_" + _page;
            this.initPageView(_page, _title, _type, _params);
        }

        /// <summary>
        /// Order matters: settings, then the data dictionary, then components from Define, then
        /// initLayout builds Content from them; a null title leaves the current title.
        /// </summary>
        public void initPageView(string _page, string _title = null, string _type = "base", Dictionary<string, object> _params = null, string _mainContent = "StackLayout")
        {
            Utils.log("initPageView::" + _page);
            this.paramsDict = _params;
            vp._Name = "View_" + _page;
            vp.initSettings(Define.getPageViewObject(_page));
            vp.setDataDict(_params);
            vp.setContentView(Define.getPageViewComponents(_page), _mainContent, null);
            if (_title != null)
            {
                vp.titleHeaderText = _title;
                this.Title = _title;
            }
            this.initLayout();
        }
        public void initLayout()
        {
            this.Content = vp.initLayout();
            // OnAppearing replaces this with Black or Transparent according to the app theme.
            this.Content.BackgroundColor = Color.White;
        }
        public virtual void OnLoad()
        {
            Utils.log(":::::::::OnLoad:" + (this.firstAppear == true ? "firstAppear" : "not-firstAppear") + "::" + this.ToString());
            this.firstAppear = false;
        }
        protected override void OnAppearing()
        {
            this.setStatusBar(isLightStatusBar);
            this.Content.BackgroundColor = ((App)App.Current).isDarkTheme() ? Color.Black : Color.Transparent;
            base.OnAppearing();
            this.OnAppear();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnDisappear();
        }
        public void setStatusBar(Boolean isLight = false)
        {
            // Changes the status bar only when Define.statusBarChange is set; on Android it also
            // needs statusBarChangeAndroid.
            if ((Define.statusBarChange == true && DeviceOs.IS_IOS) || (Define.statusBarChange == true && DeviceOs.IS_ANDROID && Define.statusBarChangeAndroid == true))
            {
                if (isLight == true)
                {
                    Utils.setLightStatusBar();
                }
                else
                {
                    Utils.setDarkStatusBar();
                }
            }
        }
        public virtual void OnAppear()
        {
            Utils.log(":::::::::OnAppear::" + this.ToString());
            this.vp.OnAppear();
            // OnLoad clears firstAppear, so it runs on the first appearance only, unless an
            // override skips base.OnLoad.
            if (this.firstAppear == true)
            {
                this.OnLoad();
            }
        }
        public virtual void OnDisappear()
        {
            Utils.log(":::::::::OnDisappear::" + this.ToString());
            this.vp.OnDisappear();
        }
        /// <summary>
        /// Pops modally if either the argument or isModalPage is true.
        /// </summary>
        public async Task popPage(Boolean isModal = false)
        {
            if (isModal == true || this.isModalPage == true)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
        public async Task pushPage(Page _page, Boolean _isModal = false, Boolean _isAnim = true)
        {
            if (_isModal == true)
            {
                await Navigation.PushModalAsync(_page, _isAnim);
            }
            else
            {
                await Navigation.PushAsync(_page, _isAnim);
            }
        }
        public Object GetInstance(string strFullyQualifiedName)
        {
            // Looks the name up in the telteBex.page namespace; Type.GetType returns null when it
            // is not found, and CreateInstance needs a public parameterless constructor.
            Type t = Type.GetType("telteBex.page." + strFullyQualifiedName);
            Utils.print_r("GetInstance." + strFullyQualifiedName + "::", t);
            if (t != null)
                return Activator.CreateInstance(t);
            else
                return null;
        }

        /// <summary>
        /// Opens the page modally inside a telteBex.page.nav wrapper; modal below does the same
        /// without the wrapper.
        /// </summary>
        public async void modalnav(string _params)
        {
            this.navTo(_params, true, true, true);
        }
        public async void modal(string _params)
        {
            this.navTo(_params, true, true, false);
        }

        public async void push(string _params)
        {
            this.navTo(_params, false);
        }

        /// <summary>
        /// _params is not used; these methods take one string so CallMethod can invoke them by
        /// name.
        /// </summary>
        public async void pop(string _params)
        {
            if (this.isModalPage == true)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
        public async void popm(string _params)
        {
            await Navigation.PopModalAsync();
        }
        public async void navTo(string _params, Boolean _isModal = false, Boolean _isAnim = true, Boolean _addNav = false)
        {
            // "detail|42" gives page name "detail" and strParams ["detail","42"]; "detail" alone
            // gives an empty strParams.
            string[] spl = _params.Split('|');
            string _pagename = _params;
            string[] strs = new string[] { };
            if (spl != null && spl.Length > 1)
            {
                _pagename = spl[0];
                strs = spl;
            }
            // The cast throws if the named type exists but is not a SimplePage.
            var _page = (SimplePage)this.GetInstance(_pagename);
            if (_page == null)
                return;
            _page.strParams = strs; _page.isModalPage = _isModal;
            if (_isModal == true)
            {
                if (_addNav == true)
                {
                    await this.Navigation.PushModalAsync(new telteBex.page.nav(_page), _isAnim);
                }
                else
                {
                    await this.Navigation.PushModalAsync(_page, _isAnim);
                }
            }
            else
            {
                await Navigation.PushAsync(_page, _isAnim);
            }

        }
        public Object CallMethod(string _name, Dictionary<string, object> args)
        {
            // GetMethod finds public methods by name and throws if the name is overloaded; the
            // target must take exactly one string, e.g. type "push" with params "detail|42".
            MethodInfo method = this.GetType().GetMethod(_name);
            if (method != null)
            {
                // A missing "params" key passes an empty string.
                string _pagename = args.ContainsKey("params") ? args["params"].ToString() : "";
                object[] args_ = new object[] { _pagename };
                return method.Invoke(this, args_);
            }
            return null;
        }

        public void WebViewPage_alertObjC(Dictionary<string, object> _args)
        {
            // "Title,Message" gives title and message; any other number of commas shows the whole
            // string as the title with an empty message.
            string paramsStr = (string)_args["params"];
            string[] texts = paramsStr.Split(',');
            if (texts.Length == 2)
            {
                Utils.viewAlert(this, texts[0], texts[1]);
            }
            else
            {
                Utils.viewAlert(this, paramsStr, "");
            }
        }

        public void WebViewPage_switchAction(Dictionary<string, object> _args)
        {
            Utils.print_r("WebViewPage_switchAction::", _args);
            // The "type" entry selects the method, and the same dictionary supplies its "params".
            this.CallMethod((string)_args["type"], _args);
        }
    }
}
