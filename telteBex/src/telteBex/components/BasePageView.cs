/*
 * Builds a page from dictionaries of settings and child descriptions, then assembles it into a
 * view tree. initSettings copies recognised keys into fields. setContentView creates each child
 * component by type name into the keyed elements dictionary and wraps them in a Stack, Flex or
 * Absolute layout, or replaces them with a web view. initLayout reads those fields and
 * contentView, so it must run after both; it stacks the header, content, loading overlay and
 * footer, and either adds a slide-out side menu driven by swipes and the header button or wraps
 * the page in a scroll view.
 */
using System;
using System.Collections.Generic;

using System.Net.Http;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace telteBex.components
{
public partial class BasePageView : BaseView
{
  public Label titleHeader;
  public StackLayout topBar;
  public StackLayout bottomBar;
  public StackLayout rootBox;
  public AbsoluteLayout menuBox;
  public ScrollView scrollView;
  public SimpleView baseWebView; //Webview
  public LoadingOverlay loadPop; //loadinmg overlay
  public string typeLayout = "blank";
  public string typeLayoutMenu = "menu";
  public string logoStr = "icon.png";
  public string logoBgColor = "eeeeee";
  public string logoTxColor = "000000";
  public string webLayout = "blank";
  public string webParams = "{}";
  public bool webVisible = true;
  Image sxHeaderBtn, dxHeaderBtn, titleHeaderBtn;
  /// <summary>
  /// Only mainContent gets an initializer here; the four header strings start null, and getTopBar
  /// reads null as "use the built-in default".
  /// </summary>
  public string sxHeaderImageFile, dxHeaderImageFile, titleHeaderImageFile, titleHeaderText, mainContent = "StackLayout";
  /// <summary>
  /// Set by initSettings to either the page passed to the constructor or this view, then handed to
  /// getWebView.
  /// </summary>
  public object webDelegate;
	public bool webHybrid = false;
  /// <summary>
  /// Child components keyed by their "Key" entry or by a generated "dom_N" name; the first
  /// component stored under a key keeps it.
  /// </summary>
  Dictionary<string, BaseView> elements = new Dictionary<string, BaseView>();
  public View contentView;
  public BaseMenuView menuPage;
  /// <summary>
  /// Used as HeightRequest for the bars and for the header images.
  /// </summary>
  public int headerHeight = 60, bottomHeight = 60;
    /// <summary>
    /// headerHide and footerHide default to true, so both bars are built but left out of the layout
    /// unless a setting turns them off.
    /// </summary>
    public bool headerHide = true, footerHide = true, isMenuBtnSx = true, isMain = true;
	public bool isLightStatusBar = true, isManageStatusBar = true;
  public bool headerTitleImage, hasMenu = false, isModal = false, isScrollView = false;
  /// <summary>
  /// Current side-menu state; boxMenuOpen writes it, and the swipe and button handlers read it to
  /// choose open or close.
  /// </summary>
  public bool menuOpened = false;
  public string classLogin= null;
  public bool loginAppearFirst = false;
	public bool useWebview = false;
  public bool isLoginRequired = false ;
  public bool isLogin = false ;
  public string shareUrl = null, shareText= null;
  /// <summary>
  /// The constructors always allocate userDict and dataDict; paramsDict can be the caller's own
  /// dictionary, including null.
  /// </summary>
  public Dictionary<string, Object> userDict = null, paramsDict = null, dataDict =null;
  /*contructor */
  public BasePageView() : base(null)
  {
    // Without a ContentPage, ContentPageDelegate stays null, so goBack, goToPageView and login
    // prompts need one of the other constructors.
    this._Name = "BasePageView";
    this.ContentPageDelegate = null;
    this._delegate = null;
    this.appDelegate = Application.Current;
    this.userDict = new Dictionary<string, Object>();
    this.paramsDict = new Dictionary<string, Object>();
    this.dataDict = new Dictionary<string, Object>();
  }

  public BasePageView(ContentPage _ContentPageDelegate) : base(null)
  {
    this._Name = "BasePageView";
    this.ContentPageDelegate = _ContentPageDelegate;
    this._delegate = _ContentPageDelegate;
    this.appDelegate = Application.Current;
    this.userDict = new Dictionary<string, Object>();
    this.paramsDict = new Dictionary<string, Object>();
    this.dataDict = new Dictionary<string, Object>();
  }
  public BasePageView(ContentPage _ContentPageDelegate, Dictionary<string, Object> _paramsDict) : base(null)
  {
    this._Name = "BasePageView";
    this.ContentPageDelegate = _ContentPageDelegate;
    this._delegate = _ContentPageDelegate;
    this.appDelegate = Application.Current;

    
    this.userDict = new Dictionary<string, Object>();
    
    // Keeps the caller's dictionary by reference, so later changes on either side are shared.
    this.paramsDict = _paramsDict;
    this.dataDict = new Dictionary<string, Object>();
  }
  public void setUserDict(Dictionary<string, Object> _user) { this.userDict = _user; }
  public void setDataDict(Dictionary<string, Object> _dataDict) { this.dataDict = _dataDict; }
  /// <summary>
  /// Each key that is present overwrites its field and absent keys keep their defaults. Values are
  /// unboxed directly, so each must be stored with the exact type read: a string, a bool, or an int
  /// (a long 60 under "headerHeight" throws InvalidCastException).
  /// </summary>
  public void initSettings(Dictionary<string, Object> _settings)
  {
    // A null dictionary leaves every default in place.
    if (_settings == null) { return; }
    if (_settings.ContainsKey("titleHeaderText"))
    {
      titleHeaderText = (string)_settings["titleHeaderText"];
    }
    if (_settings.ContainsKey("sxHeaderImageFile"))
    {
      sxHeaderImageFile = (string)_settings["sxHeaderImageFile"];
    }
    if (_settings.ContainsKey("dxHeaderImageFile"))
    {
      dxHeaderImageFile = (string)_settings["dxHeaderImageFile"];
    }
    if (_settings.ContainsKey("titleHeaderImageFile"))
    {
      titleHeaderImageFile = (string)_settings["titleHeaderImageFile"];
    }
    if (_settings.ContainsKey("typeLayout"))
    {
      typeLayout = (string)_settings["typeLayout"];
    }
    if (_settings.ContainsKey("typeLayoutMenu"))
    {
      typeLayoutMenu = (string)_settings["typeLayoutMenu"];
    }
    if (_settings.ContainsKey("logoStr"))
    {
      this.logoStr = (string)_settings["logoStr"];
    }
    if (_settings.ContainsKey("logoBgColor"))
    {
      this.logoBgColor = (string)_settings["logoBgColor"];
    }
    if (_settings.ContainsKey("logoTxColor"))
    {
      this.logoTxColor = (string)_settings["logoTxColor"];
    }
    if (_settings.ContainsKey("headerHeight"))
    {
      this.headerHeight = (int)_settings["headerHeight"];
    }

    if (_settings.ContainsKey("bottomHeight"))
    {
      this.bottomHeight = (int)_settings["bottomHeight"];
    }
    if (_settings.ContainsKey("loginAppearFirst"))
    {
      this.loginAppearFirst = (bool)_settings["loginAppearFirst"];
    }
  if (_settings.ContainsKey("isLoginRequired"))
    {
      this.isLoginRequired = (bool)_settings["isLoginRequired"];
    }
    
   if (_settings.ContainsKey("isLogin"))
    {
      this.isLogin = (bool)_settings["isLogin"];
    }
    if (_settings.ContainsKey("headerTitleImage"))
    {
      this.headerTitleImage = (bool)_settings["headerTitleImage"];
    }
    if (_settings.ContainsKey("headerHide"))
    {
      this.headerHide = (bool)_settings["headerHide"];
    }
    if (_settings.ContainsKey("footerHide"))
    {
      this.footerHide = (bool)_settings["footerHide"];
    }
    if (_settings.ContainsKey("hasMenu"))
    {
      this.hasMenu = (bool)_settings["hasMenu"];
    }
    if (_settings.ContainsKey("isModal"))
    {
      this.isModal = (bool)_settings["isModal"];
    }
    if (_settings.ContainsKey("isMenuBtnSx"))
    {
      this.isMenuBtnSx = (bool)_settings["isMenuBtnSx"];
    }

    if (_settings.ContainsKey("isMain"))
    {
      this.isMain = (bool)_settings["isMain"];
    }
    if (_settings.ContainsKey("isScrollView"))
    {
      this.isScrollView = (bool)_settings["isScrollView"];
    }
    if (_settings.ContainsKey("menuOpened"))
    {
      this.menuOpened = (bool)_settings["menuOpened"];
    }
    if (_settings.ContainsKey("shareUrl"))
    {
      this.shareUrl = (string)_settings["shareUrl"];
    }
    if (_settings.ContainsKey("shareText"))
    {
      this.shareText = (string)_settings["shareText"];
    }
    if (_settings.ContainsKey("useWebview"))
    {
      this.useWebview = (bool)_settings["useWebview"];
    }
    if (_settings.ContainsKey("isLightStatusBar"))
    {
      this.isLightStatusBar = (bool)_settings["isLightStatusBar"];
    }
    if (_settings.ContainsKey("isManageStatusBar"))
    {
      this.isManageStatusBar = (bool)_settings["isManageStatusBar"];
    }
    //webview 
		if (_settings.ContainsKey("webLayout"))
		{
			this.webLayout = (string)_settings["webLayout"];
		}
		if (_settings.ContainsKey("webHybrid"))
		{
			this.webHybrid = (bool)_settings["webHybrid"];
		}
    if (_settings.ContainsKey("webParams"))
    {
      this.webParams = (string)_settings["webParams"];
    }
    if (_settings.ContainsKey("webDelegate"))
    {
      // Any string other than "Delegate" selects this view; for example "Self" gives webDelegate =
      // this, while "Delegate" gives the page passed to the constructor.
      this.webDelegate = (string)_settings["webDelegate"]== "Delegate"? this._delegate: this; 
    }
    if (_settings.ContainsKey("webVisible"))
    {
      this.webVisible = (bool)_settings["webVisible"];
    }
  }
  /// <summary>
  /// Records mainContent, builds every child into elements, then sets contentView either to the web
  /// view or to a layout holding the elements. It returns this, not the layout, so callers read
  /// contentView for the built content.
  /// </summary>
  public virtual ContentView setContentView(List<Dictionary<string,  Object>> _children, string _mainContent = "StackLayout", ContentView _view =null)
  {
    if(_mainContent != null){
      this.mainContent = _mainContent;
    }

    buildBasePageView(_children);
    // In web mode the built elements are never placed into contentView; the web view's loadable
    // view becomes the whole content.
    if (this.useWebview)
    {
      this.baseWebView = this.getWebView(this.webLayout, this.webDelegate, this.webParams, this.webVisible,this.webHybrid);
      
      this.contentView = this.baseWebView.getLoadableWebView();
    }
    else
    {
    
      // getContentLayout switches on the field set above, so a null _mainContent keeps the layout
      // type chosen by an earlier call.
      this.contentView = this.getContentLayout(_view,_mainContent);
    }
    return this;
  }

  public Dictionary<string, BaseView> allElement()
  {
    return elements;
  }

  /// <summary>
  /// Returns null both for an unknown key and for a key stored with a null value.
  /// </summary>
  public BaseView getElement(string key)
  {
    if (elements.ContainsKey(key))
    {
      if (elements[key] != null)
      {
        return elements[key];
      }
    }
    return null;
  }

  /// <summary>
  /// A null instance or an already used key is ignored without error. contentView must be a
  /// Layout&lt;View&gt; (one of the layouts from getContentLayout); in web mode the cast throws.
  /// </summary>
  public void addElementObj(string nameKey, BaseView eleIns)
  {
    if (eleIns != null)
    {
      if (!elements.ContainsKey(nameKey))
      {
        this.elements.Add(nameKey, eleIns);
        ((Layout<View>)this.contentView).Children.Add(eleIns);
      }
    }
  }

  public void addElement(Dictionary<string, Object> _child)
  {
    // The default key uses the current count: with 3 stored elements the new one is "dom_3", and
    // if "dom_3" is already taken the element is dropped by addElementObj.
    int len = this.elements.Count;
    string nameKey = "dom_" + len.ToString();
    if (_child.ContainsKey("Key"))
    {
      nameKey = _child["Key"].ToString();
    }
    object ele = buildChildElement(_child);  
    // A null build result passes through the cast and is ignored; an object that is not a BaseView
    // throws InvalidCastException.
    this.addElementObj(nameKey, (BaseView) ele);  
  }
  /// <summary>
  /// len counts every child, including ones that fail to build, so generated keys follow list
  /// position: an unkeyed third child gets "dom_2". elements is never cleared, so repeated calls
  /// accumulate, and a null list throws in the loop.
  /// </summary>
  public Dictionary<string, BaseView> buildBasePageView(List<Dictionary<string,  Object>> _children)
  {
    int len = 0;
    foreach (Dictionary<string, Object> child in _children)
    {
      string nameKey = "dom_" + len.ToString();
      if (child.ContainsKey("Key"))
      {
        nameKey = child["Key"].ToString();
      }
      object ele = buildChildElement(child);
      if (ele != null)
      {
        if (!elements.ContainsKey(nameKey))
        {
          elements.Add(nameKey, (BaseView)ele);
        }

      }
      len++;
    }
    return elements;
  }
  /// <summary>
  /// Resolves "Component" as a type name, first as given and then under the telteBex.components
  /// namespace, so "Button" is tried as "Button" and then as "telteBex.components.Button". The type
  /// needs a public parameterless constructor. Without "Component" a plain BaseView is made. The
  /// child then gets a delegate and the whole dictionary through buildData.
  /// </summary>
  public object buildChildElement(Dictionary<string,  Object> element)
  {
    object ele = null;
    if (element.ContainsKey("Component"))
    {
      Utils.log(this._Name+ "::buildChildElement::" + (string)element["Component"]);																									
      Type baseType = Utils.GetType((string)element["Component"]);
      if (baseType == null)
      {
        baseType = Utils.GetType("telteBex.components."+ (string)element["Component"]); 
      }
      Utils.log(this._Name+ "::GetType::" + baseType?.ToString()); 
      ele = (baseType != null) ? Activator.CreateInstance(baseType) : null;
    }
    else
    {
      ele = new BaseView(null);

    }

    // An unresolved type name yields no element rather than an exception.
    if(ele == null){ return null; }
    if(ele != null && element.ContainsKey("Delegate")){
      // Only the exact string "delegate" with a non-null page delegate routes events to the page;
      // every other case routes them to this view.
      if (element["Delegate"].Equals("delegate") &&  this._delegate != null)
      {
        ((BaseView) ele).setDelegate(this._delegate);
      }else{
        ((BaseView) ele).setDelegate(this);
      }
    }else{
       ((BaseView) ele).setDelegate(this);
    }
    if(ele != null){

       ((BaseView) ele).buildData(element);
    }
    
    return ele;
  }
  /// <summary>
  /// The layout type comes from the mainContent field, not from the _mainContent parameter, and any
  /// unrecognised value falls back to StackLayout. _view is added after all elements, so it comes
  /// last.
  /// </summary>
  public View getContentLayout(ContentView _view = null, string _mainContent = "StackLayout")
  { 
    View ele = null;
    if (mainContent == "FlexLayout")
    {
      ele = new FlexLayout();
      foreach (var item in elements)
      {
        ((FlexLayout)ele).Children.Add(item.Value);
      }
      if (_view != null)
      {
        ((FlexLayout)ele).Children.Add(_view);
      }
    }
    else if (mainContent == "AbsoluteLayout")
    {

      ele = new AbsoluteLayout();

      foreach (var item in elements)
      {

        // Each element places itself through its own _Rectangle bounds.
        AbsoluteLayout.SetLayoutBounds(item.Value, item.Value._Rectangle);
        // Flags are ORed into whatever the element already has, so a list of XProportional and
        // YProportional ends with both set.
        for (int i = 0; i < item.Value._AbsoluteLayoutFlags.Count; i++)
        {
          AbsoluteLayout.SetLayoutFlags(item.Value, AbsoluteLayout.GetLayoutFlags(item.Value) | item.Value._AbsoluteLayoutFlags[i]);
        }
        ((AbsoluteLayout)ele).Children.Add(item.Value);
      }
      if (_view != null)
      {
        ((AbsoluteLayout)ele).Children.Add(_view);
      }
    }
    else
    {
      ele = new StackLayout();
      foreach (var item in elements)
      {
        ((StackLayout)ele).Children.Add(item.Value);
      }
      if (_view != null)
      {
        ((StackLayout)ele).Children.Add(_view);
      }
    }
    
    ele.BackgroundColor = Color.Transparent;
   
    return ele;
  }
  //Create page Layout
  public Layout initLayout()
  {

    // Both bars are rebuilt on every call, from the current header settings, before being added to
    // the layout.
    getTopBar();
    getBottomBar();

    rootBox = new StackLayout();

    if (topBar != null && !this.headerHide)
    {
      rootBox.Children.Add(topBar);

    }
    rootBox.BackgroundColor = Color.Transparent;
    // contentView must already be set by setContentView; the order of Children here is the
    // top-to-bottom order on screen.
    rootBox.Children.Add(contentView);
    // getLoadingOverlay creates the overlay once, so all three calls here work on the same view.
    rootBox.Children.Add(getLoadingOverlay().getLoadView());
    AbsoluteLayout.SetLayoutBounds(getLoadingOverlay().getLoadView(), new Rectangle(0, 0, 1, 1));
    AbsoluteLayout.SetLayoutFlags(getLoadingOverlay().getLoadView(), AbsoluteLayoutFlags.All);

    if (bottomBar != null && !this.footerHide)
    {
      rootBox.Children.Add(bottomBar);
    }
    // menuBox and rootBox both fill a shared AbsoluteLayout. rootBox is added second so it covers
    // the menu until boxMenuOpen slides it aside. The menu starts hidden, and the swipes on
    // rootBox open and close it.
    if (this.hasMenu)
    {
      Utils.log(_Name+ "::hasMenu");
      this.menuPage = getMenu(typeLayoutMenu, null, false);
      
      this.menuBox = new AbsoluteLayout {BackgroundColor = Utils.color(Define.thirdColor), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand};
      AbsoluteLayout.SetLayoutBounds(menuPage.Content, new Rectangle(0, 0, 1, 1));
      AbsoluteLayout.SetLayoutFlags(menuPage.Content, AbsoluteLayoutFlags.All);
      AbsoluteLayout.SetLayoutBounds(menuBox, new Rectangle(0, 0, 1, 1));
      AbsoluteLayout.SetLayoutFlags(menuBox, AbsoluteLayoutFlags.All);
      menuBox.Children.Add(menuPage.Content);
	    this.menuBox.IsVisible = false;
      rootBox.BackgroundColor = Utils.color(Define.firstColor);


      SwipeGestureRecognizer swipeGestureLeft = new SwipeGestureRecognizer();
      swipeGestureLeft.Direction = SwipeDirection.Left;
      swipeGestureLeft.Swiped += OnSwipedLeft;
      rootBox.GestureRecognizers.Add(swipeGestureLeft);
      SwipeGestureRecognizer swipeGestureRight = new SwipeGestureRecognizer();
      swipeGestureRight.Direction = SwipeDirection.Right;
      swipeGestureRight.Swiped += OnSwipedRight;
      rootBox.GestureRecognizers.Add(swipeGestureRight);
      AbsoluteLayout.SetLayoutBounds(rootBox, new Rectangle(0, 0, 1, 1));
      AbsoluteLayout.SetLayoutFlags(rootBox, AbsoluteLayoutFlags.All);
      AbsoluteLayout home = new AbsoluteLayout();
      home.Children.Add(menuBox);
      home.Children.Add(rootBox);


      return home;

    }
    else
    {
      // Only stacked content is wrapped for scrolling; Absolute and Flex pages, and pages with a
      // menu, are returned without a ScrollView.
      if (this.isScrollView && this.mainContent != "AbsoluteLayout" && this.mainContent != "FlexLayout")
      {

        this.scrollView = new ScrollView {HeightRequest = rootBox.Height, BackgroundColor = Color.Transparent};
        // rootBox is emptied and refilled in the same order as above before it becomes the
        // ScrollView's content.
        rootBox.Children.Clear();
        if (topBar != null && !this.headerHide) rootBox.Children.Add(topBar);
        rootBox.Children.Add(contentView);
        rootBox.Children.Add(getLoadingOverlay().getLoadView());
        if (bottomBar != null && !this.footerHide) rootBox.Children.Add(bottomBar);
        scrollView.Content = rootBox;
        Utils.log(this._Name+ "::scrollView ("+ rootBox.Height +")");
        scrollView.Content.BackgroundColor = Color.Transparent;
        return scrollView;
      }
      else
      {
        return rootBox;
      }
    }
  }
  /// <summary>
  /// Prompts for login only when the page requires it, the isLogin setting is false, and the App's
  /// login object reports no user. Application.Current must be an App for the casts. The status bar
  /// is styled only when hosted in a SimplePage.
  /// </summary>
  public void OnAppear()
  {
    if(this.isLoginRequired &&  !this.isLogin && !((App)this.appDelegate).getLogin().isLoged()){

     ((App)this.appDelegate).getLogin().viewLoginPropt(this.ContentPageDelegate, null);

    }
    if(this.ContentPageDelegate is SimplePage && this.isManageStatusBar){
      ((SimplePage)this.ContentPageDelegate).setStatusBar(this.isLightStatusBar);
    }
  }
  public void OnDisappear()
  {

  }
  //--button action
  public void OnButtonDxClicked(object sender, EventArgs e)
  {
    // The right-hand button acts only in modal mode, where it closes the page.
    if (this.isModal)
    {
      goBack();
    }
  }
  public void OnButtonSxClicked(object sender, EventArgs e)
  {
    // The left button toggles the menu only when it is configured as a menu button and the page
    // has a menu.
    if (this.isMenuBtnSx && this.hasMenu)
    {
      boxMenuOpen(!this.menuOpened);
    }

  }
  //menu action;
  public void OnSwipedLeft(object sender, EventArgs e)
  {
    // A left swipe only closes an open menu; when the menu is already closed it does nothing.
    if (this.hasMenu)
    {
      if (this.menuOpened)
      {
        boxMenuOpen(false);
      }
    }
  }
  public void OnSwipedRight(object sender, EventArgs e)
  {
    // A right swipe only opens a closed menu.
    if (this.hasMenu)
    {
      if (!this.menuOpened)
      {
        boxMenuOpen(true);
      }

    }
  }
/// <summary>
/// The arguments are not read; each call returns a new BaseMenuView bound to this page.
/// </summary>
public BaseMenuView getMenu(string _file = "menu", string _bg = null, bool _visibile = false){
  var view = new BaseMenuView(this);
  return view;
}
  public void getTopBar()
  {
    this.topBar = new StackLayout
    {
      HeightRequest = this.headerHeight,
      HorizontalOptions = LayoutOptions.FillAndExpand,
      BackgroundColor = Utils.color(Define.firstColor),
      Orientation = StackOrientation.Horizontal
    };
    // An explicit file wins; otherwise a menu icon when isMenuBtnSx is true, else a left arrow.
    this.sxHeaderBtn = new Image
    {
      HorizontalOptions = LayoutOptions.Center,
      Aspect = Aspect.AspectFit,
      WidthRequest = 30,
      HeightRequest = this.headerHeight,
      Source = ImageSource.FromFile((this.sxHeaderImageFile != null) ? this.sxHeaderImageFile : ( this.isMenuBtnSx? "menux2.png" : "arrowleftx2.png"))
    };
    var gestureRecognizer = new TapGestureRecognizer();
    gestureRecognizer.Tapped += OnButtonSxClicked;
    this.sxHeaderBtn.GestureRecognizers.Add(gestureRecognizer);
    this.titleHeader = new Label { Text = (this.titleHeaderText != null) ? this.titleHeaderText : "", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, HeightRequest = this.headerHeight, WidthRequest = 130, HorizontalOptions = LayoutOptions.FillAndExpand};
    // Default icon is a close mark on modal pages and a share mark otherwise.
    this.dxHeaderBtn = new Image
    {
      HorizontalOptions = LayoutOptions.Center,
      VerticalOptions = LayoutOptions.Center,
      Aspect = Aspect.AspectFit,
      WidthRequest = 30,
      HeightRequest = this.headerHeight,
      Source = ImageSource.FromFile((this.dxHeaderImageFile != null) ? this.dxHeaderImageFile :  (this.isModal?"closex2.png": "sharex2.png"))
    };
    var gestureRecognizerDx = new TapGestureRecognizer();
    gestureRecognizerDx.Tapped += OnButtonDxClicked;
    this.dxHeaderBtn.GestureRecognizers.Add(gestureRecognizerDx);
    // The bar is split into three padded sections: left button at Start, title filling the middle,
    // right button at End.
    this.topBar.Children.Add(new StackLayout
    {
      HorizontalOptions = LayoutOptions.Start,
      Orientation = StackOrientation.Horizontal,
      Padding = 15,
      Children = {
        this.sxHeaderBtn
      }
    });
    this.topBar.Children.Add(new StackLayout
    {
      HorizontalOptions = LayoutOptions.FillAndExpand,
      Orientation = StackOrientation.Horizontal,
      Padding = 15,
      Children = {
        this.titleHeader
      }
    });
    this.topBar.Children.Add(new StackLayout
    {
      HorizontalOptions = LayoutOptions.End,
      Orientation = StackOrientation.Horizontal,
      Padding = 15,
      Children = {
        this.dxHeaderBtn
    }
    });
    this.topBar.IsVisible = !(this.headerHide);
  }
  //Create BottomBar
  public void getBottomBar()
  {
    this.bottomBar = new StackLayout
    {
      HeightRequest = this.bottomHeight,
      HorizontalOptions = LayoutOptions.FillAndExpand,
      BackgroundColor = Utils.color(Define.firstColor),
      Orientation = StackOrientation.Horizontal
    };
    this.bottomBar.IsVisible = !(this.footerHide);
  }
 
  /// <summary>
  /// Each null argument falls back to the matching Define share value.
  /// </summary>
  public async void doShare(string _title = null, string _text = null, string _url = null)
  {
    string title = (_title != null)? _title : Define.shareTitle;
    string url = (_url != null)? _url : Define.shareUrl;
    string text = (_text != null)? _text : Define.shareText;
    
    Utils.share(text, title, url);
  }
  /// <summary>
  /// isModal must match how the page was shown, because it decides between the modal stack and the
  /// navigation stack.
  /// </summary>
  public async void goBack()
  {
    if (this.isModal)
    {
      await this.ContentPageDelegate.Navigation.PopModalAsync(true);
    }
    else
    {
       await this.ContentPageDelegate.Navigation.PopAsync(true);
    }
  }
  //Controla side menu;	
  public void openMenu(){
     this.boxMenuOpen(!this.menuOpened);
  }
  /// <summary>
  /// Closes an open menu first, then shows the new SimplePage as a modal or pushes it onto the
  /// navigation stack, both animated.
  /// </summary>
  public async void goToPageView(string _page, string _view, string _title, bool _isModal = true, Dictionary<string, Object> _params = null){
    if (this.hasMenu && this.menuOpened)
    {
      boxMenuOpen(false);
    }
    var goPage = new SimplePage(_page, _title, _view, _params, "StackLayout");
      if (_isModal)
      {
        await this.ContentPageDelegate.Navigation.PushModalAsync(goPage, true);
      }
      else
      {
        
        await this.ContentPageDelegate.Navigation.PushAsync(goPage, true);
      }
  }
  //Virtual function
  public virtual void didMenuAction(string _action, string _params = null){
    if(_action == "PageView" && _params != null){ 
      boxMenuOpen(false);
      JObject jsonVal = Utils.jsonData(_params);

      string page = jsonVal.ContainsKey("page") ? (string)jsonVal["page"] : "simple";
      string view = jsonVal.ContainsKey("view") ? (string)jsonVal["view"] : "simple";
      string title = jsonVal.ContainsKey("title") ? (string)jsonVal["title"] :  "title";
      bool isModal = jsonVal.ContainsKey("isModal") && (string)jsonVal["isModal"] == "true" ? true: false;
      // A page whose configuration sets isModal is always opened modally; the JSON can turn modal
      // on but never off.
      bool isModalView = Define.getPageViewObject(page).ContainsKey("isModal")? (bool) Define.getPageViewObject(page)["isModal"] : false;
      if(isModalView && !isModal){
        isModal = true;
      }
      // "params" must be a JSON object; without it the new page gets null parameters.
      Dictionary<string, Object> parmsDict = jsonVal.ContainsKey("params")? Utils.jsonToDictionary((JObject)jsonVal["params"]) : null;
          goToPageView(page, view, title, isModal, parmsDict) ;   
    }
  }
  /// <summary>
  /// Requires the menu branch of initLayout, since menuPage and menuBox must exist. Opening shows
  /// the menu first, then slides rootBox right by the menu width minus 100, so with a width of 375
  /// it moves 275 over 150 ms. Closing slides back before hiding, so the menu stays visible during
  /// the animation.
  /// </summary>
  public async void boxMenuOpen(bool open){
     this.menuOpened = open;
		if (this.menuOpened)
		{
			this.menuPage.menuOpen(this.menuOpened);
	  	Utils.setVisibility(this.menuBox, true);
			await this.rootBox.TranslateTo(this.menuBox.Width-100, 0, 150, Easing.Linear);
		}
		else
		{
			await this.rootBox.TranslateTo(0, 0, 150, Easing.Linear);
	  	Utils.setVisibility(this.menuBox, false);
			this.menuPage.menuOpen(this.menuOpened);
		}

  }
  /// <summary>
  /// The overlay is added after contentView, so it draws on top of the content while shown.
  /// </summary>
  public virtual AbsoluteLayout getLoadableView()
  {
    var wrapper = new AbsoluteLayout { BackgroundColor = Color.Transparent , VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand};

    AbsoluteLayout.SetLayoutBounds(contentView, new Rectangle(0, 0, 1, 1));
    AbsoluteLayout.SetLayoutBounds(getLoadingOverlay().getLoadView(), new Rectangle(0, 0, 1, 1));
    AbsoluteLayout.SetLayoutFlags(getLoadingOverlay().getLoadView(), AbsoluteLayoutFlags.All);

    wrapper.Children.Add(contentView);
    wrapper.Children.Add(getLoadingOverlay().getLoadView());
    return wrapper;
  }
  /// <summary>
  /// Created once on first request and hidden at once; later calls return the same instance.
  /// </summary>
  public virtual LoadingOverlay getLoadingOverlay(){
    
    if(this.loadPop == null){
      Utils.log(_Name+ "::getLoadingOverlay");
      this.loadPop = new LoadingOverlay(this.logoStr, this.logoBgColor, this.logoTxColor);
      
      this.loadPop.setLoadView();
      this.loadPop.Hide();
    }
   
    return this.loadPop;
  }
  /// <summary>
  /// Returns null until getLoadingOverlay has created the overlay.
  /// </summary>
  public View getLoadingView(){
    if(this.loadPop != null){
     
      Utils.log(_Name+ "::getLoadingView");
      return this.loadPop.getLoadView();
    }
    return null;
  }
  /// <summary>
  /// Shows either the content or the overlay, never both; before the overlay exists it does
  /// nothing.
  /// </summary>
  public void LoadingView(bool active){
		if(this.loadPop == null){ return ;} 
      if (this.loadPop != null)
      {
        Utils.log(_Name+ "::LoadingView");

        if (active)
        {
          this.contentView.IsVisible = false;
          this.loadPop.Show();
        }
        else
        {
          this.contentView.IsVisible = true;
          this.loadPop.Hide();
        }
      }
    }
  public bool isLoading(){
    if (this.loadPop != null && this.loadPop.isLoading())
    {

      return true;
    }
    return false;
  }
  /// <summary>
  /// Both hooks return null here; subclasses override them to handle events and data.
  /// </summary>
  public override object onEvtInvokeVirtual(Dictionary<string, object> args)
  {
    return null;  
  }
  public override object onEvtDataVirtual(Dictionary<string, object> args)
  {
    return null;
  }

      //WEBVIEW 
   public SimpleView getWebView(string _file = "blank", object _del = null, string _stringParam = "{}", bool _visibile = false, bool _webHybrid = false)
        {
            Utils.log("ViewPage::getView");
            // The web view gets this page as parent, the app, the web service object, the chosen
            // delegate and the logo settings for its own loading screen, then loads the asset
            // found for _file.
            SimpleView webView = new SimpleView(this)
            {
                stringParam = _stringParam,
                appDelegate = (App)this.appDelegate,
                webObjService = Define.getAppWsObject(),
                _delegate = _del,
                logoStr = logoStr,
								logoBgColor = logoBgColor,
								logoTxColor = logoTxColor,
								useForm= _webHybrid
            };
           
           webView.initWebView(Define.packApp, WebViewPage.getBaseAssets(_file), null);
           
            return webView;
        }
      
}
}
