/*
 * Exercises the bridge between the home web page and native code. JavaScript calls callObjC with a
 * function name and an argument, and native code answers by calling the named JavaScript callback.
 * Callback defines cb, which appends each answer as a "CB ..." paragraph, so results are read from
 * the printed screen. Tests cover stored page data, favourites, web service calls with their
 * loading popup, alerts and opened addresses, navigation and localisation. They also check that a
 * remote page and a replaced renderer reach no bridge handler.
 */
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using telteBex.page;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace telteBex.Tests
{
    [Collection("app")]
    public class BridgeTests
    {
        /// <summary>
        /// JSON.stringify keeps the answer's exact shape, so assertions can match literal JSON
        /// text.
        /// </summary>
        const string Callback = "web eval function cb(r){ document.body.insertAdjacentHTML('beforeend', '<p>CB ' + JSON.stringify(r) + '</p>'); }";

        /// <summary>
        /// Starts from an empty settings file, logs the fixture user in and installs cb.
        /// </summary>
        static Session Home()
        {
            var session = new Session();
            session.Login("mario.rossi@example.com", "Startnow1!");
            session.Run(Callback);
            return session;
        }

        /// <summary>
        /// The json argument is JavaScript source, so single-quoted keys work. It reaches the
        /// bridge as a JSON string.
        /// </summary>
        static string Call(Session session, string function, string json) =>
            session.Run("web eval callObjC('" + function + "', JSON.stringify(" + json + "))");

        /// <summary>
        /// The web view of the page on top, reached through that page's vp field.
        /// </summary>
        static SimpleView HomeView() => ((SimplePage)Platform.ShownPages().Last()).vp.baseWebView;

        [Fact]
        public void PageDataIsSavedLoadedCheckedAndDeleted()
        {
            var session = Home();
            Assert.Contains("CB {\"key\":\"trip\",\"value\":\"Milano\",\"result\":true}", Call(session, "saveDataObjC", "{key:'trip', value:'Milano', methodCallBack:'cb'}"));
            // keepData restarts the app over the same settings file, so loading the value proves
            // it was stored, not just held in memory.
            var again = new Session(keepData: true);
            again.Run(Callback);
            Assert.Contains("CB \"Milano\"", Call(again, "loadDataObjC", "{key:'trip', methodCallBack:'cb'}"));
            Assert.Contains("CB {\"key\":\"trip\",\"value\":\"Milano\",\"result\":true}", Call(again, "checkDataObjC", "{key:'trip', methodCallBack:'cb'}"));
            Assert.Contains("CB {\"key\":\"trip\",\"result\":true}", Call(again, "deleteDataObjC", "{key:'trip', methodCallBack:'cb'}"));
            // After deletion, a check gives an empty value and result false.
            Assert.Contains("CB {\"key\":\"trip\",\"value\":\"\",\"result\":false}", Call(again, "checkDataObjC", "{key:'trip', methodCallBack:'cb'}"));
        }

        [Fact]
        public void FavouritesAreAddedListedCheckedAndRemoved()
        {
            var session = Home();
            Assert.Contains("CB {\"id\":\"7\",\"result\":true}", Call(session, "addAppSettingsObjC", "{name:'fav', id:'7', value:'Roma', methodCallBack:'cb'}"));
            // Favourites are grouped by name and keyed by id. The list for fav holds only id 7,
            // and it is empty once 7 is removed.
            Assert.Contains("CB [{\"id\":\"7\",\"value\":\"Roma\"}]", Call(session, "getAppSettingsObjC", "{name:'fav', methodCallBack:'cb'}"));
            Call(session, "delAppSettingsObjC", "{name:'fav', id:'7', methodCallBack:'cb'}");
            Assert.Contains("CB {\"id\":\"7\",\"result\":false}", Call(session, "checkAppSettingsObjC", "{name:'fav', id:'7', methodCallBack:'cb'}"));
            Assert.Contains("CB []", Call(session, "getAppSettingsObjC", "{name:'fav', methodCallBack:'cb'}"));
        }

        [Fact]
        public void AWebServiceCallShowsTheLoadingAndAnswersTheCallback()
        {
            var session = Home();
            var view = HomeView();
            // Uses the URL form of a call: the call-obj-c: scheme, then the function name, then
            // URL-escaped JSON after '?'. The loading popup must show before any reply.
            view.detectAndPerformSelectorFromJavascript("call-obj-c:webServiceObjC?" + System.Uri.EscapeDataString("{\"name\":\"exec\",\"param\":{\"name\":\"commons\",\"params\":\"cron:0\"},\"info\":{\"methodCallBack\":\"cb\"}}"));
            Assert.True(view.loadPop.isLoading());
            Assert.Contains("CB {\"result\":{\"success\":true,\"tags\":[{\"id\":1,\"name\":\"Travel\"}", session.Run("wait 10"));
            Assert.False(view.loadPop.isLoading());

            // Counting the "| CB " pieces before and after shows that a call without
            // methodCallBack adds no answer and does not leave the popup showing.
            var answers = session.Screen.Split("| CB ").Length;
            Assert.Equal(answers, Call(session, "webServiceObjC", "{name:'exec', param:{name:'commons'}}").Split("| CB ").Length);
            Assert.False(view.loadPop.isLoading());
            // Malformed JSON passed to either function must not make the "!!" marker appear in the
            // output.
            Assert.DoesNotContain("!!", session.Run("web eval callObjC('saveDataObjC', '{not json')"));
            Assert.DoesNotContain("!!", session.Run("web eval callObjC('webServiceObjC', '{not json')"));
            // An array of one-key objects becomes a single dictionary, so X-Day maps to "2".
            Assert.Equal("2", view.jsonTodictionary("headers", JArray.Parse("[{'X-Trip':'1'},{'X-Day':'2'}]"))["X-Day"]);
        }

        [Fact]
        public void ARemotePageCannotReachTheBridge()
        {
            var session = new Session();
            session.Run("tap ACCEDI TRAMITE FACEBOOK");
            var remote = ((SimplePage)Platform.ShownPages().Last()).vp.baseWebView;
            // The Facebook login shows a remote page. A bridge URL navigated from it must be
            // cancelled, with nothing stored under the key.
            var navigation = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "call-obj-c:saveDataObjC?" + System.Uri.EscapeDataString("{key:'taken', value:'x'}"));
            ((IWebViewController)remote.webView).SendNavigating(navigation);
            Assert.True(navigation.Cancel);
            Assert.Null(Utils.loadData("taken"));
        }

        [Fact]
        public void TheWebRendererTakesTheBridgeFromThePageItLeaves()
        {
            // Created only to start the app, so the platform context used below exists.
            new Session();
            var renderer = new telteBex.Droid.HybridWebViewRenderer(Platform.Context);
            var left = new HybridWebView();
            var calls = 0;
            left.RegisterAction(data => calls++);
            renderer.SetElement(left);
            renderer.SetElement(new HybridWebView());
            // Once the renderer has moved to another element, an action invoked on the old element
            // must not reach its handler.
            left.InvokeAction("call-obj-c:debugObjC?x");
            Assert.Equal(0, calls);
            renderer.SetElement(null);
        }

        [Fact]
        public void AlertsAndAddressesReachTheDevice()
        {
            var session = Home();
            // Two parts give a title and a message. With 'a,b,c' the whole string ends up as the
            // title.
            var alert = session.Run("web eval callObjC('alertObjC', 'Titolo,Messaggio')");
            Assert.Contains("---- ALERT: Titolo ----\nMessaggio", alert.Replace("\r", ""));
            session.Run("answer OK");
            Assert.Contains("---- ALERT: a,b,c ----", session.Run("web eval callObjC('alertObjC', 'a,b,c')"));
            session.Run("answer OK");
            Assert.Contains("** OPENED: https://app.example/news", session.Run("web eval callObjC('openWebViewPageObjC', 'https://app.example/news')"));
            // The coordinates become the daddr of a Google Maps directions address.
            Assert.Contains("** OPENED: http://maps.google.com/maps?daddr=45.46,9.19", session.Run("web eval callObjC('openNavObjC', '45.46,9.19')"));
        }

        [Fact]
        public void PageMethodsPushPopAndOpenModals()
        {
            var session = Home();
            // The argument is an action and a page name, separated by a comma.
            Assert.Contains("==== Profilo ====", session.Run("web eval callObjC('onClickWebView', 'push,profile')"));
            Assert.Contains("==== Home ====", session.Run("back"));
            // The first part separated by '|' names the page, and the new page gets all parts as
            // strParams.
            session.Run("web eval callObjC('push', 'drivehome|a|b')");
            var pushed = (drivehome)Platform.ShownPages().Last();
            Assert.Equal(new[] { "drivehome", "a", "b" }, pushed.strParams);
            Assert.Equal(2, Application.Current.MainPage.Navigation.NavigationStack.Count);
            session.Run("web eval callObjC('pop', '')");
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);
            // An unknown page name pushes nothing.
            session.Run("web eval callObjC('push', 'nosuchpage')");
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);

            // modal and popm act on the modal stack. modalnav wraps the page in a nav page whose
            // content is printed.
            session.Run("web eval callObjC('modal', 'drivehome')");
            Assert.Single(Application.Current.MainPage.Navigation.ModalStack);
            session.Run("web eval callObjC('popm', '')");
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            session.Run("web eval callObjC('modalnav', 'profile')");
            Assert.IsType<nav>(Application.Current.MainPage.Navigation.ModalStack[0]);
            Assert.Contains("==== Profilo ====", session.Screen);
        }

        [Fact]
        public void NativeLabelsFollowTheDeviceLanguage()
        {
            // Each language gets a session over the same stored login. The culture is restored
            // even when an assertion fails, since every test runs in this process.
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("en-US");
                Assert.Contains("row: Your data", Home().Run("web click #profile"));
                CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
                Assert.Contains("row: Tus datos", new Session(keepData: true).Run("web click #profile"));
                CultureInfo.CurrentUICulture = new CultureInfo("it-IT");
                Assert.Contains("row: I tuoi dati", new Session(keepData: true).Run("web click #profile"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
