/*
 * Builds and drives the screen of a Xamarin.Forms ContentPage: a header bar, a main area backed by
 * a web view, an optional footer and, when hasMenu is set, a slide-out menu behind the content.
 * Settings must be applied through initSettings before initLayout, because getTopBar, getBottomBar
 * and getView read the header, layout and logo fields only while they build the widgets.
 * Web-service requests go out through webServiceObjC, and results come back through
 * didResultsOfWebService, which calls a JavaScript callback in the main view. The header buttons,
 * the swipe handlers, openMenu and didMenuAction all share menuOpened and reach the menu through
 * boxMenuOpen, while goBack and goToPageView pop and push pages on ContentPageDelegate's
 * navigation stack.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;

namespace telteBex
{
	public class ViewPage
	{
		
		/// <summary>
		/// Page whose Navigation stack goBack and goToPageView pop and push.
		/// </summary>
		public ContentPage ContentPageDelegate;
		public Xamarin.Forms.Application appDelegate;
		
		#region Object
		Label titleHeader;
		StackLayout topBar;
		StackLayout bottomBar;
		StackLayout rootBox;
		/// <summary>
		/// Set only by initLayout when hasMenu is true; boxMenuOpen uses it and menuPage without a
		/// null check.
		/// </summary>
		AbsoluteLayout menuBox;
		
		Image sxHeaderBtn;
		Image dxHeaderBtn;
		Image titleHeaderBtn;
		public string sxHeaderImageFile;
		public string dxHeaderImageFile;
		public string titleHeaderImageFile;
		public string titleHeaderText;
		StackLayout mainContent;
		/// <summary>
		/// Null until initLayout runs, so webServiceObjC and didResultsOfWebService need the layout
		/// to be built first.
		/// </summary>
		SimpleView mainView;
		MenuView menuPage;
		
		public string classLogin = "MobileHomePage";
		
		/// <summary>
		/// Names the HTML asset for the main view: "blank" loads "Assets.blank.html" from
		/// Define.packApp.
		/// </summary>
		public string typeLayout = "blank";
		public string typeLayoutMenu = "menu";
		public bool loginAppearFirst = false;
		public bool isLoginRequired = false;
		public bool isLogin = false;

		public Dictionary<string, object> userDict;
		public Dictionary<string, object> paramsDict;
		public Dictionary<string, object> dataDict;
		
		public string logoStr = "blank";
		public string logoBgColor = "menu";
		public string logoTxColor = "menu";
		
		//layout
		public int headerHeight = 60;
		public int bottomHeight = 60;
		public bool headerTitleImage = false;
		public bool headerHide = false;
		public bool footerHide = true;
		public bool isMenuBtnSx = true;
		public bool hasMenu = false;
		public bool isModal;
		public bool isMain = true;
		/// <summary>
		/// Kept in step with the menu by boxMenuOpen, which assigns it before it starts the
		/// animation.
		/// </summary>
		public bool menuOpened;
		public bool useWebview = false;
		public string shareUrl;
		public string shareText;
		#endregion
		#region Init
		public ViewPage(ContentPage _ContentPageDelegate)
		{
			ContentPageDelegate = _ContentPageDelegate;
			appDelegate = Xamarin.Forms.Application.Current;
			userDict = new Dictionary<string, object>();
			paramsDict = new Dictionary<string, object>();
			dataDict = new Dictionary<string, object>();
		}
		/// <summary>
		/// The caller's dictionary is stored as the same object, so later changes on either side
		/// are shared.
		/// </summary>
		public ViewPage(ContentPage _ContentPageDelegate, Dictionary<string, object> _paramsDict)
		{
			ContentPageDelegate = _ContentPageDelegate;
			appDelegate = Xamarin.Forms.Application.Current;
			userDict = new Dictionary<string, object>();
			paramsDict = _paramsDict;
			dataDict = new Dictionary<string, object>();
		}
		public void LoadStart(WebNavigatingEventArgs e)
		{
		}
		public void LoadEnd(WebNavigatedEventArgs e)
		{
		}
		/// <summary>
		/// Parses paramsStr as JSON and hands it to the main view. The spinner is shown only for a
		/// first page: with param.page missing or 1 it appears, with page 3 it does not, so paged
		/// loads keep the current content visible. The JSON needs a "param" object, because
		/// jdati["param"]["page"] is read without a check.
		/// </summary>
		public void webServiceObjC(string name, string paramsStr)
		{
			appDelegate = Xamarin.Forms.Application.Current;
			Utils.log("willWebServiceObjC", name);
			JObject jdati = Utils.jsonData(paramsStr);
			mainView.doWebServiceObjC(name, jdati);
			if (jdati["param"]["page"] == null || Utils.getInt(jdati["param"]["page"]) <= 1 )  mainView.LoadingView(true);
		}
		/// <summary>
		/// dict needs a "data" entry, whose text goes through Utils.getEOP. When info has
		/// "methodCallBack", the result is passed as the argument of that JavaScript function:
		/// "onList" runs "onList(&lt;eop&gt;)". The loading view is hidden whether or not a
		/// callback ran.
		/// </summary>
		public void didResultsOfWebService(Dictionary<string, object> dict, Dictionary<string, object> info)
		{
			Utils.log("didResultsOfWebService.data", Utils.jsonData(dict["data"].ToString()) + "");
			Utils.log("didResultsOfWebService.info", info);
			string eop = Utils.getEOP(dict["data"].ToString());
			if ( info.ContainsKey("methodCallBack") ) {
				mainView.runJs(info["methodCallBack"] + "(" + eop + ")" );
			}
			mainView.LoadingView(false);
		}
		public void setUserDict(Dictionary<string, object> _user)
		{
			userDict = _user;
		}
		public void setDataDict(Dictionary<string, object> _dataDict)
		{
			dataDict = _dataDict;
		}
		/// <summary>
		/// A null argument changes nothing. Missing keys keep their current values. The direct
		/// casts need exact types: headerHeight must be a boxed int, and a long there throws
		/// InvalidCastException.
		/// </summary>
		public void initSettings(Dictionary<string, object> _settings)
		{
			
			if ( _settings == null ) return;
			if ( _settings.ContainsKey("titleHeaderText" )) titleHeaderText = (string) _settings["titleHeaderText"];
			if ( _settings.ContainsKey("sxHeaderImageFile" )) sxHeaderImageFile = (string) _settings["sxHeaderImageFile"];
			if ( _settings.ContainsKey("dxHeaderImageFile" )) dxHeaderImageFile = (string) _settings["dxHeaderImageFile"];
			if ( _settings.ContainsKey("titleHeaderImageFile" )) titleHeaderImageFile = (string) _settings["titleHeaderImageFile"];
			
			if ( _settings.ContainsKey("typeLayout" )) typeLayout = (string) _settings["typeLayout"];
			if ( _settings.ContainsKey("typeLayoutMenu" )) typeLayoutMenu = (string) _settings["typeLayoutMenu"];
			if ( _settings.ContainsKey("logoStr" )) logoStr = (string) _settings["logoStr"];
			if ( _settings.ContainsKey("logoBgColor" )) logoBgColor = (string) _settings["logoBgColor"];
			if ( _settings.ContainsKey("logoTxColor" )) logoTxColor = (string) _settings["logoTxColor"];
			
			if ( _settings.ContainsKey("headerHeight" )) headerHeight = (int) _settings["headerHeight"];
			if ( _settings.ContainsKey("bottomHeight" )) bottomHeight = (int) _settings["bottomHeight"];
			
			if ( _settings.ContainsKey("loginAppearFirst" )) loginAppearFirst = (bool) _settings["loginAppearFirst"];
			if ( _settings.ContainsKey("isLoginRequired" )) isLoginRequired = (bool) _settings["isLoginRequired"];
			if ( _settings.ContainsKey("isLogin" )) isLogin = (bool) _settings["isLogin"];
			
			if ( _settings.ContainsKey("headerTitleImage" )) headerTitleImage = (bool) _settings["headerTitleImage"];
			if ( _settings.ContainsKey("headerHide" )) headerHide = (bool) _settings["headerHide"];
			if ( _settings.ContainsKey("footerHide" )) footerHide = (bool) _settings["footerHide"];
			if ( _settings.ContainsKey("hasMenu" )) hasMenu = (bool) _settings["hasMenu"];
			if ( _settings.ContainsKey("isModal" )) isModal = (bool) _settings["isModal"];
			if ( _settings.ContainsKey("isMenuBtnSx" )) isMenuBtnSx = (bool) _settings["isMenuBtnSx"];
			if ( _settings.ContainsKey("isMain" )) isMain = (bool) _settings["isMain"];
			if ( _settings.ContainsKey("menuOpened" )) menuOpened = (bool) _settings["menuOpened"];
			if ( _settings.ContainsKey("shareUrl" )) shareUrl = (string) _settings["shareUrl"];
			if ( _settings.ContainsKey("shareText" )) shareText = (string) _settings["shareText"];
			
			if ( _settings.ContainsKey("useWebview" )) useWebview = (bool) _settings["useWebview"];
		}
		
		
		#endregion
		
		#region Layout
		/// <summary>
		/// Builds the header and footer before the main view and stacks them top to bottom. Without
		/// a menu, that stack is the result. With a menu, the stack and the menu sit in one
		/// AbsoluteLayout with menuBox added first, so rootBox draws above it and the menu shows
		/// only when rootBox slides aside.
		/// </summary>
		public Layout initLayout()
		{			
			Utils.log("ViewPage::initLayout");
			getTopBar();
			getBottomBar();
			mainView = getView(typeLayout);
			rootBox = new StackLayout {
				Children = {
					topBar,
					mainView.getLoadableWebView(),
					bottomBar
				}
			};
			if (hasMenu) {
				Utils.log("ViewPage::hasMenu");
				menuPage = getMenu(typeLayoutMenu);
				
				
				menuBox = new AbsoluteLayout {
					BackgroundColor = Utils.color(Define.thirdColor),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
					
				};
				
				// Proportional bounds (0,0,1,1) with all flags make each child fill its parent.
				AbsoluteLayout.SetLayoutBounds(menuPage.webView, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(menuPage.webView, AbsoluteLayoutFlags.All);
				
				AbsoluteLayout.SetLayoutBounds(menuBox, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(menuBox, AbsoluteLayoutFlags.All);
				menuBox.Children.Add(menuPage.webView);
				// Kept hidden until boxMenuOpen(true) shows it.
				menuBox.IsVisible = false;
				rootBox.BackgroundColor = Utils.color(Define.firstColor);
				// The swipes are attached to the content stack: a left swipe closes an open menu
				// and a right swipe opens a closed one.
				var swipeRecognizer2 = new SwipeGestureRecognizer 
				{
					Direction = SwipeDirection.Left
				};
				swipeRecognizer2.Swiped += OnSwipedLeft;
				rootBox.GestureRecognizers.Add(swipeRecognizer2);
				var swipeRecognizer = new SwipeGestureRecognizer 
				{
					Direction = SwipeDirection.Right
				};
				swipeRecognizer.Swiped += OnSwipedRight;
				rootBox.GestureRecognizers.Add(swipeRecognizer);
				AbsoluteLayout.SetLayoutBounds(rootBox, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(rootBox, AbsoluteLayoutFlags.All);

				return new AbsoluteLayout {
					Children = {
						menuBox,
						rootBox
					}
				};

			}
			return rootBox;
		}
		public void OnAppear()
		{
			Utils.log("ViewPage::OnAppear");
		}
		public void OnDisappear()
		{
			Utils.log("ViewPage::OnDisappear");
		}
		public void OnButtonDxClicked(object sender, EventArgs e)
		{
			Utils.log("ViewPage::OnButtonDxClicked");
			// Only a modal page goes back from here; on other pages the right button does nothing.
			if (isModal) {
				goBack();
			}
		}
		public void OnButtonSxClicked(object sender, EventArgs e)
		{
			Utils.log("ViewPage::OnButtonSxClicked");
			// Toggles the menu only when the left button serves as the menu button and a menu was
			// built.
			if (isMenuBtnSx && hasMenu) boxMenuOpen( !menuOpened ? true : false);
		}
		public void OnSwipedLeft(object sender, EventArgs e)
		{
			Utils.log("ViewPage::OnSwipedLeft");
			if (hasMenu && menuOpened) boxMenuOpen(false);
		}
		
		public void OnSwipedRight(object sender, EventArgs e)
		{
			Utils.log("ViewPage::OnSwipedRight");
			if (hasMenu && !menuOpened) boxMenuOpen(true);
		}
		#endregion
		#region Menu page
		/// <summary>
		/// Loads "Assets.&lt;_file&gt;.html" into a new MenuView; only _file affects the result.
		/// </summary>
		public MenuView getMenu(string _file = "menu", string _bg = null, bool _visibile = false)
		{
			Utils.log("ViewPage::getMenu");
			MenuView menu = new MenuView(this);
			menu.initWebView(Define.packApp, "Assets." + _file + ".html");
			return menu;
		}
		#endregion

		#region View getView(string _file = "blank", string _bg = null)
		/// <summary>
		/// Copies the logo fields into the view, so they must already hold their settings. The cast
		/// of appDelegate to telteBex.App throws if the current application is of another type.
		/// </summary>
		public SimpleView getView(string _file = "blank", string _bg = null, string _stringParam = "{}", bool _visibile = false)
		{
			Utils.log("ViewPage::getView");
			SimpleView sw = new SimpleView(this);
			
			sw.stringParam = _stringParam;
			sw.appDelegate = (telteBex.App) appDelegate;
			sw.webObjService = Define.getAppWsObject();
			sw.logoStr = this.logoStr;
			sw.logoBgColor = logoBgColor;
			sw.logoTxColor = logoTxColor;
			
			sw.initWebView(Define.packApp, "Assets." + _file + ".html");
			
			return sw;
		}
		#endregion
		#region View Components
		/// <summary>
		/// Lays out three padded cells: left image, stretching title, right image. An image file
		/// named in settings wins. Otherwise the left icon is the menu icon when isMenuBtnSx is set
		/// and an arrow when it is not, and the right icon is a close icon on modal pages and a
		/// share icon elsewhere.
		/// </summary>
		public void getTopBar()
		{
			Utils.log("ViewPage::getTopBar");
			topBar = new StackLayout {
				HeightRequest = headerHeight,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Utils.color(Define.firstColor),
				Orientation = StackOrientation.Horizontal
			};
			
			sxHeaderBtn = new Image {
				HorizontalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit,
				WidthRequest = 30,
				HeightRequest = headerHeight,
				Source = ImageSource.FromFile( sxHeaderImageFile != null ? sxHeaderImageFile : ( isMenuBtnSx ? "menux2.png" : "arrowleftx2.png") )
			};
			TapGestureRecognizer sxHeaderTap = new TapGestureRecognizer();
			sxHeaderTap.Tapped += OnButtonSxClicked;
			sxHeaderBtn.GestureRecognizers.Add(sxHeaderTap);
			
			titleHeader = new Label {
				Text = titleHeaderText != null ? titleHeaderText : "",
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				HeightRequest = headerHeight,
				WidthRequest = 130,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			
			dxHeaderBtn = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit,
				WidthRequest = 30,
				HeightRequest = headerHeight,
				Source =  ImageSource.FromFile( dxHeaderImageFile != null ? dxHeaderImageFile : ( isModal ? "closex2.png" : "sharex2.png" ) )
			};
			TapGestureRecognizer dxHeaderTap = new TapGestureRecognizer();
			dxHeaderTap.Tapped += OnButtonDxClicked;
			dxHeaderBtn.GestureRecognizers.Add(dxHeaderTap);
			topBar.Children.Add( 
				new StackLayout {
					HorizontalOptions = LayoutOptions.Start,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(15,15,15,15),
					Children = {
						sxHeaderBtn
					}
				}
			);
			topBar.Children.Add( 
				new StackLayout {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(15,15,15,15),
					Children = {
						titleHeader
					}
				}
			);
			topBar.Children.Add( 
				new StackLayout {
					HorizontalOptions = LayoutOptions.End,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(15,15,15,15),
					Children = {
						dxHeaderBtn
					}
				}
			);
			// The bar is always built and only hidden, so rootBox keeps the same three children.
			topBar.IsVisible = !headerHide;
		}
		
		public void getBottomBar()
		{
			Utils.log("ViewPage::getBottomBar");
			bottomBar = new StackLayout {
				HeightRequest = bottomHeight,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Utils.color(Define.firstColor),
				Orientation = StackOrientation.Horizontal
			};
			// footerHide starts true, so the footer shows only when settings set it to false.
			bottomBar.IsVisible = !footerHide;
		}
		#endregion

		
		#region Actions
		/// <summary>
		/// Each null argument falls back to the matching Define value before Utils.share is called.
		/// </summary>
		public async void doShare(string _title = null, string _text = null, string _url = null)
		{
			Utils.log("ViewPage::doShare");
			Utils.log("doShare.url", _url);
			string title, text, url;
			title = _title != null ? _title : Define.shareTitle;
			text = _text != null ? _text : Define.shareText;
			url = _url != null ? _url : Define.shareUrl;
			Utils.share(text, title, url);
		}
		public async void goBack()
		{
			Utils.log("ViewPage::goBack");
			// isModal must match how this page was pushed, or the wrong stack is popped.
			if ( isModal ) await ContentPageDelegate.Navigation.PopModalAsync(true);
			else {
				await ContentPageDelegate.Navigation.PopAsync(true);
			}
		}
		public void openMenu()
		{
			Utils.log("ViewPage::openMenu");
			boxMenuOpen(menuOpened ? false : true);
		}
		public async void goToPageView(string _page, string _view, string _title, bool _isModal = true, Dictionary<string, object> _params = null)
		{
			// Closes an open menu first so the content is not left shifted behind the new page.
			if ( hasMenu && menuOpened) boxMenuOpen(false);
			
			Utils.log("ViewPage::goToPageView");
			SimplePage sp = new SimplePage( _page, _title, _view, _params, "StackLayout");
			// Pages open modally unless the caller passes false.
			if ( _isModal ) await ContentPageDelegate.Navigation.PushModalAsync(sp, true);
			else await ContentPageDelegate.Navigation.PushAsync(sp, true);
		}
		/// <summary>
		/// Handles only the "PageView" action with a JSON params string. Missing keys default to
		/// "simple", "simple" and "title". The push is modal when "isModal" reads as "true" or when
		/// Define's entry for the page sets isModal: {"page":"news"} with a modal "news" entry is
		/// pushed modally. Any "params" object becomes the new page's dictionary.
		/// </summary>
		public virtual void didMenuAction(string _action, string _params = null)
		{
			Utils.log("ViewPage::goToPageView");
			if (_action == "PageView" && _params != null) {
				boxMenuOpen(false);
				
				JObject jdati = Utils.jsonData(_params);
				string page = jdati.ContainsKey("page") ? (string) jdati["page"] : "simple";
				string view = jdati.ContainsKey("view") ? (string) jdati["view"] : "simple";
				string title = jdati.ContainsKey("title") ? (string) jdati["title"] : "title";
				bool modal = jdati.ContainsKey("isModal") && (string) jdati["isModal"] == "true";
				if ( (Define.getPageViewObject(page).ContainsKey("isModal") ? (bool) Define.getPageViewObject(page)["isModal"] : false) && !modal ) modal = true;
				Dictionary<string, object> pageParams = jdati.ContainsKey("params") ? Utils.jsonToDictionary((JObject) jdati["params"]) : null;
				
				goToPageView(page, view, title, modal, pageParams);
			}
		}
		
		/// <summary>
		/// When opening, the menu is notified and shown before rootBox slides right by
		/// menuBox.Width - 100 over 150 ms, leaving a 100-unit strip of content visible; a width of
		/// 375 gives an offset of 275. Closing runs in the reverse order, sliding back before
		/// hiding, so the menu stays visible while the content moves.
		/// </summary>
		public async void boxMenuOpen(bool open)
		{
			Utils.log("ViewPage::boxMenuOpen");
			menuOpened = open;
			if ( menuOpened ) {
				menuPage.menuOpen(menuOpened);
				Utils.setVisibility(menuBox, true);
				await rootBox.TranslateTo( menuBox.Width - 100 , 0, 150, Easing.Linear);
			} else {
				await rootBox.TranslateTo( 0 , 0, 150, Easing.Linear);
				Utils.setVisibility(menuBox, false);
				menuPage.menuOpen(menuOpened);
			}
		}
		
		
		#endregion
	}
}
