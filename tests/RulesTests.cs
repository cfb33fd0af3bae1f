/*
 * Checks the app's building blocks one at a time: JSON and string helpers in Utils, the password
 * and Validator rules, stored settings and favorites, Define's thumbnail URLs and routes, the
 * readers for server replies, Bluetooth button decoding, and the models' buildData. It also sends
 * WebService requests to a local HttpListener and builds form and list components. Most classes
 * call static helpers directly. WebServiceRequestTests pass a Replies object whose private methods
 * carry the names given as callback strings. ComponentTests join the app collection and start a
 * Session, so their components are built on the running app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using telteBex;
using telteBex.components;
using Xamarin.Forms;
using Xunit;

namespace telteBex.Tests
{
    public class JsonShapeTests
    {
        [Fact]
        public void JsonToDictionaryGivesTheShapesCallersCast()
        {
            // jsonToDictionary turns every scalar into a string, such as true into "True" and 3
            // into "3", and keeps the date text as written. JSON null stays null, objects become
            // Dictionary<string, object> and arrays become List<object> of the same shapes, which
            // are the casts callers rely on.
            var dict = Utils.jsonToDictionary(Utils.jsonData("{\"success\":true,\"id\":3,\"none\":null,\"when\":\"2024-01-02T10:00:00\",\"user\":{\"name\":\"Mario\"},\"tags\":[{\"id\":1},\"x\"]}"));
            Assert.Equal("True", (string)dict["success"]);
            Assert.Equal("3", (string)dict["id"]);
            Assert.Null(dict["none"]);
            Assert.Equal("2024-01-02T10:00:00", (string)dict["when"]);
            Assert.Equal("Mario", (string)((Dictionary<string, object>)dict["user"])["name"]);
            var tags = (List<object>)dict["tags"];
            Assert.Equal("1", (string)((Dictionary<string, object>)tags[0])["id"]);
            Assert.Equal("x", (string)tags[1]);
        }

        [Fact]
        public void JsonDataReadsTheLenientErrorRepliesAndRefusesTheRest()
        {
            // jsonData accepts unquoted keys and single-quoted strings. It returns null both for
            // text that is not JSON and for a top-level array.
            Assert.Equal(500, (int)Utils.jsonData("{error: 'server.error.code', code:500}")["code"]);
            Assert.Null(Utils.jsonData("not json"));
            Assert.Null(Utils.jsonData("[1,2]"));
        }

        [Fact]
        public void StringHelpersKeepScriptsAndJsonIntact()
        {
            // sJson escapes quotes and backslashes. getEOP drops the CR, LF and U+2029 characters,
            // so the JSON fits on one line inside a script call.
            Assert.Equal("a \\\"b\\\" \\\\", Utils.sJson("a \"b\" \\"));
            Assert.Equal("cb({\"a\":\"x\"})", "cb(" + Utils.getEOP("{\"a\":\r\n\"x\"}\u2029") + ")");
            // Form decoding turns + into a space and %xx into the character it encodes.
            Assert.Equal("a b?c=d&e", Utils.stringByDecodingURLFormat("a+b%3Fc%3Dd%26e"));
            Assert.Equal("<x> & 'y'", Utils.convertAsciiHtml("&lt;x&gt; &amp; &#39;y&#39;"));
            // A non-numeric string such as 2F gives 0; it is not read as hex.
            Assert.Equal(0, Utils.getInt("2F"));
            Assert.Equal(33, Utils.getInt(JToken.FromObject("33")));
        }

        [Fact]
        public void MergeDictionaryLetsTheFirstWin()
        {
            // On a shared key the first dictionary's value is kept. Keys found only in the second
            // dictionary are added.
            var merged = Utils.MergeDictionary(new Dictionary<string, object> { { "Text", "child" } }, new Dictionary<string, object> { { "Text", "base" }, { "Key", "k" } });
            Assert.Equal("child", merged["Text"]);
            Assert.Equal("k", merged["Key"]);
        }
    }

    public class PasswordAndValidatorTests
    {
        /// <summary>
        /// The rows bound the password length: 8 characters pass, 7 fail and 22 fail. They also
        /// require lower case, upper case, a digit and a symbol, with one row failing for each of
        /// these left out.
        /// </summary>
        [Theory]
        [InlineData("Startnow1!", true)]
        [InlineData("Sn1!abcd", true)]
        [InlineData("Sn1!abc", false)]
        [InlineData("Startnow1!Startnow1!xx", false)]
        [InlineData("startnow1!", false)]
        [InlineData("STARTNOW1!", false)]
        [InlineData("Startnow!!", false)]
        [InlineData("Startnow11", false)]
        public void CheckPasswordFormat(string password, bool valid)
        {
            Assert.Equal(valid, Utils.checkPasswordFormat(password));
        }

        /// <summary>
        /// For the Has rules the param is a length: HasMinRequired 8 rejects 7 characters and
        /// accepts 8, HasMaxRequired 2 rejects 3, and HasSizeRequired 4 needs exactly 4. IsRequired
        /// rejects whitespace only, IsDate rejects impossible days while accepting 29 February in a
        /// leap year, and an unknown rule name passes.
        /// </summary>
        [Theory]
        [InlineData("IsRequired", " ", null, false)]
        [InlineData("IsRequired", "a", null, true)]
        [InlineData("IsEmail", "mario.rossi@example.com", null, true)]
        [InlineData("IsEmail", "mario.rossi@", null, false)]
        [InlineData("IsURL", "https://app.example/x", null, true)]
        [InlineData("IsURL", "app.example", null, false)]
        [InlineData("IsIP", "192.168.0.1", null, true)]
        [InlineData("IsIP", "300.1.1.1", null, false)]
        [InlineData("IsDate", "2024-02-29", null, true)]
        [InlineData("IsDate", "2023-02-30", null, false)]
        [InlineData("IsMobile", "+39 333 1234567", null, true)]
        [InlineData("IsMobile", "abc", null, false)]
        [InlineData("IsNumber", "-1.5", null, true)]
        [InlineData("IsNumber", "1,5x", null, false)]
        [InlineData("HasMinRequired", "1234567", 8, false)]
        [InlineData("HasMinRequired", "12345678", 8, true)]
        [InlineData("HasMaxRequired", "123", 2, false)]
        [InlineData("HasSizeRequired", "1234", 4, true)]
        [InlineData("HasSizeRequired", "123", 4, false)]
        [InlineData("NoSuchRule", "", null, true)]
        public void ValidatorRules(string rule, string value, object param, bool valid)
        {
            Assert.Equal(valid, Validator.isValid(rule, value, param));
        }
    }

    public class StoredDataTests
    {
        [Fact]
        public void SavedDataSurvivesANewStoreAndRemovalIsReported()
        {
            Utils.saveData("token", "abc");
            Utils.saveData("webObjService_Headers", new Dictionary<string, object> { { "SAF-PWA-ID", 3 } });
            // A new FileSettings on the same Setup.Settings reads back what saveData wrote, so the
            // values outlive the store that saved them.
            var again = new FileSettings(Setup.Settings);
            Assert.Equal("abc", again.GetValueOrDefault("token", null));
            // Loaded as a dictionary, the header value saved as the int 3 comes back as the string
            // "3".
            Assert.Equal("3", ((Dictionary<string, object>)Utils.loadData("webObjService_Headers", true))["SAF-PWA-ID"]);
            // removeData reports true only when the key existed, so the second call returns false.
            Assert.True(Utils.removeData("token"));
            Assert.False(Utils.removeData("token"));
            Assert.Null(Utils.loadData("token"));
        }

        [Fact]
        public void FavoritesAreListedCheckedAndRemoved()
        {
            // Clears any leftover entry first, so the first add starts from an empty list.
            Utils.removeToFavorites("trips", "1");
            Assert.True(Utils.addToFavorites("trips", "1", "Milano"));
            // Adding an id that is already present replaces its value and keeps a single entry.
            // The value is also stored under the list name plus the id, here trips_1.
            Assert.True(Utils.addToFavorites("trips", "1", "Roma"));
            Assert.Equal("[{\"id\":\"1\",\"value\":\"Roma\"}]", Utils.getFavorites("trips"));
            Assert.Equal("Roma", Utils.loadData("trips_1"));
            Assert.True(Utils.removeToFavorites("trips", "1"));
            Assert.Equal("[]", Utils.getFavorites("trips"));
            Assert.False(Utils.removeToFavorites("trips", "1"));
        }
    }

    public class DefineAndReplyTests
    {
        [Fact]
        public void ThumbUrlRewritesOnlyFilePaths()
        {
            // Null and empty input come back unchanged, as does a path without /files/. A file URL
            // is rewritten to files/thumbs/?src=../name with the given width and height and q=70.
            Assert.Null(Define.getThumbUrl(null));
            Assert.Equal("", Define.getThumbUrl(""));
            Assert.Equal("/img/a.jpg", Define.getThumbUrl("/img/a.jpg"));
            Assert.Equal("http://h/files/thumbs/?src=../a.jpg&w=100&h=50&q=70", Define.getThumbUrl("http://h/files/a.jpg", 100, 50));
        }

        [Fact]
        public void RoutesFillTheirPlaceholders()
        {
            // The exec route's path has placeholders that paramForRequest fills from the name and
            // params values, giving api/exec/user.logout/0. Asking for an unknown service name
            // returns null.
            var ws = new WebService(this);
            var service = Define.getAppWsObject().getWs("exec");
            Assert.Equal("api/exec/user.logout/0", ws.paramForRequest((string)service["path"], "", new Dictionary<string, string> { { "name", "user.logout" }, { "params", "0" } }));
            Assert.Equal("POST", service["method"]);
            Assert.Null(Define.getAppWsObject().getWs("nothing"));
        }

        [Fact]
        public void ReplyReaders()
        {
            var ok = JObject.Parse("{\"result\":{\"success\":true,\"isLogin\":false,\"user\":{\"obj\":{\"id\":1}}},\"info\":{\"loginAuth\":{\"id\":7},\"errors\":[{\"errorInfo\":\"A\"},{\"x\":1},{\"errorInfo\":\"B\"}],\"infos\":[{\"page\":\"2\"}]}}");
            // getResultObj reads the named key inside result, and the login auth reader reads
            // info.loginAuth.
            Assert.Equal("1", ((Dictionary<string, object>)WServiceApp.getResultObj(ok, "user")["obj"])["id"]);
            Assert.NotNull(WServiceApp.getResultObjLogin(ok));
            Assert.Equal("7", WServiceApp.getResultObjLoginAuth(ok)["id"]);
            // Only errors carrying errorInfo are joined with a comma and space; the entry without
            // one is skipped.
            Assert.Equal("A, B", WServiceApp.errorMessage(ok));
            // The page number is read from info.infos[0].page as an int. The limit is 0 when
            // absent, as is the error code when there is no error.
            Assert.Equal(2, WServiceApp.getResultListPage(ok));
            Assert.Equal(0, WServiceApp.getResultListLimit(ok));
            Assert.Equal(0, WServiceApp.errorCode(ok));

            // A reply with error 403 counts as a permission error. isSuccess is false for it even
            // though success is set, while a reply holding only success:true passes.
            var error = JObject.Parse("{\"error\":403,\"success\":\"true\",\"result\":[1]}");
            Assert.True(WServiceApp.isPermissionError(error));
            Assert.False(WServiceApp.isSuccess(error));
            // Because result here is an array, the object readers give an empty dictionary or
            // null. The page falls back to 1 when no infos are present.
            Assert.Empty(WServiceApp.getResultObj(error));
            Assert.Null(WServiceApp.getResultObjLogin(error));
            Assert.Null(WServiceApp.getResultObjLoginAuth(error));
            Assert.True(WServiceApp.isSuccess(JObject.Parse("{\"success\":true}")));
            Assert.Equal(1, WServiceApp.getResultListPage(error));

            Assert.Equal("7", ((Dictionary<string, object>)WServiceApp.getResultInfo(ok)["loginAuth"])["id"]);
            // When result itself is a list, it comes back with its numbers as strings.
            Assert.Equal(new List<object> { "1", "2" }, WServiceApp.getResultList(JObject.Parse("{\"result\":[1,2]}"), "items"));
            // Only error 401 counts as an auth error; the 403 reply does not.
            Assert.True(WServiceApp.isAuthError(JObject.Parse("{\"error\":401}")));
            Assert.False(WServiceApp.isAuthError(error));
        }
    }

    public class DeviceAndModelTests
    {
        /// <summary>
        /// Each row maps a dash-separated byte string to the function and parameter expected from
        /// it. The same first three bytes with different last bytes give different parameters, for
        /// example city 2 and city 8. Only three bytes, an unlisted prefix, or a last byte outside
        /// the handled values give void and 0.
        /// </summary>
        [Theory]
        [InlineData("4B-45-59-2F", "power", "1")]
        [InlineData("04-09-06-81", "prev", "1")]
        [InlineData("4B-45-59-33", "city", "2")]
        [InlineData("4B-45-59-39", "city", "8")]
        [InlineData("4B-45-59-40", "void", "0")]
        [InlineData("04-09-06-00", "mem", "1")]
        [InlineData("4B-45-59", "void", "0")]
        [InlineData("11-22-33-2F", "void", "0")]
        public void ButtonBytes(string bytes, string func, string param)
        {
            var value = BtDeviceObj.getValueFromBytes(bytes);
            Assert.Equal(func, value["func"]);
            Assert.Equal(param, value["param"]);
        }

        [Fact]
        public void ModelsTakeRecordValuesIntoTheirProperties()
        {
            // HTML entities in the title are decoded and category names are joined with " - ". The
            // site's name and id fill label2 and category2, created fills label, and unknown keys
            // are ignored.
            var news = (NewsModel)new NewsModel().buildData(new Dictionary<string, object>
            {
                { "title", "Caff&egrave;" }, { "category", new List<object> { new Dictionary<string, object> { { "name", "A" } }, new Dictionary<string, object> { { "name", "B" } } } },
                { "site", new Dictionary<string, object> { { "id", "9" }, { "name", "Site" } } }, { "created", "2024-01-01" }, { "unknown", "x" }
            });
            Assert.Equal("Caffè", news.title);
            Assert.Equal("A - B", news.category);
            Assert.Equal("Site", news.label2);
            Assert.Equal("9", news.category2);
            Assert.Equal("2024-01-01", news.label);

            // description is the message plus a trailing space, and data is parsed from its JSON
            // string. A value that is not a boolean leaves opt false.
            var notice = (NoticeModel)new NoticeModel().buildData(new Dictionary<string, object> { { "message", "Hi" }, { "data", "{\"a\":1}" }, { "opt", "not a bool" } });
            Assert.Equal("Hi ", notice.description);
            Assert.Equal("1", notice.data["a"]);
            Assert.False(notice.opt);

            // title is the name with the publication in brackets and a trailing space. The first
            // room item's avatar becomes a 100 by 100 thumbnail, and the empty second avatar falls
            // back to image.png.
            var game = (GameModel)new GameModel().buildData(new Dictionary<string, object>
            {
                { "name", "Room" }, { "publication", "2024" },
                { "roomitem", new List<object> { new Dictionary<string, object> { { "user", new Dictionary<string, object> { { "avatar", "/files/a.jpg" } } } }, new Dictionary<string, object> { { "user", new Dictionary<string, object> { { "avatar", "" } } } } } }
            });
            Assert.Equal("Room (2024) ", game.title);
            Assert.Equal("/files/thumbs/?src=../a.jpg&w=100&h=100&q=70", game.icon);
            Assert.Equal("image.png", game.icon2);
            Assert.True(game.opt2);
            Assert.False(game.opt3);
        }

        [Fact]
        public void NullRecordValuesLeaveTheModelsBuilt()
        {
            // Null values must not stop the build. A null avatar falls back to image.png, and the
            // player title joins name and last name with a space.
            var news = (NewsModel)new NewsModel().buildData(new Dictionary<string, object> { { "title", "Trip" }, { "description", null } });
            Assert.Equal("Trip", news.title);

            var game = (GameModel)new GameModel().buildData(new Dictionary<string, object>
            {
                { "name", "Room" }, { "created", null },
                { "roomitem", new List<object> { new Dictionary<string, object> { { "user", new Dictionary<string, object> { { "avatar", null } } } } } }
            });
            Assert.Equal("image.png", game.icon);
            Assert.True(game.opt);

            var player = (GameUserModel)new GameUserModel().buildData(new Dictionary<string, object> { { "name", "Mario" }, { "avatar", null }, { "lastname", "Rossi" } });
            Assert.Equal("Mario Rossi", player.title);
            Assert.Equal("image.png", player.icon);
        }

        [Fact]
        public void ChatNameShortensTheLastNameWhenThereIsOne()
        {
            var login = new LoginApp();
            // The chat name adds the first letter of the last name and a dot. An empty or missing
            // last name leaves the name alone.
            login.setUser(new Dictionary<string, object> { { "name", "Mario" }, { "lastname", "Rossi" } });
            Assert.Equal("Mario R.", login.getChatUserFullName());
            login.setUser(new Dictionary<string, object> { { "name", "Mario" }, { "lastname", "" } });
            Assert.Equal("Mario", login.getChatUserFullName());
            login.setUser(new Dictionary<string, object> { { "name", "Mario" } });
            Assert.Equal("Mario", login.getChatUserFullName());
        }
    }

    public class WebServiceRequestTests
    {
        /// <summary>The callbacks a web service answer calls, by name.</summary>
        class Replies
        {
            /// <summary>
            /// The first callback to run completes this; TrySetResult ignores any later one. The
            /// stored text records which callback ran and the data it received.
            /// </summary>
            public readonly TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();

            void ok(Dictionary<string, object> dict, Dictionary<string, object> info) => Answer.TrySetResult("ok " + dict["data"]);

            void failed(Dictionary<string, object> dict, Dictionary<string, object> info) => Answer.TrySetResult("failed " + dict["data"]);
        }

        /// <summary>
        /// Builds a service set on the given host with one POST service named echo at path echo.
        /// Any headers passed become the set's own headers.
        /// </summary>
        static WebServiceObject Services(string host, Dictionary<string, object> headers = null)
        {
            var services = new WebServiceObject(host, headers);
            services.addService("echo", new Dictionary<string, object> { { "path", "echo" }, { "method", "POST" }, { "post", new Dictionary<string, object>() } });
            return services;
        }

        /// <summary>Runs a call against a server on this machine and hands back the request it received.</summary>
        static (HttpListenerRequest request, string body) Received(Action<WebService, string> call)
        {
            // The context wait is started before the call, so the request cannot arrive
            // unobserved. The body is read before the success reply is written. After the response
            // closes, the test also waits for the ok callback, so a request that was received but
            // never answered also fails.
            var url = "http://127.0.0.1:" + Setup.FreePort() + "/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            var next = listener.GetContextAsync();
            var replies = new Replies();
            call(new WebService(replies), url);
            Assert.True(next.Wait(10000), "no request arrived");
            var context = next.Result;
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var answer = Encoding.UTF8.GetBytes("{\"result\":{\"success\":true}}");
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
            Assert.True(replies.Answer.Task.Wait(10000));
            Assert.StartsWith("ok ", replies.Answer.Task.Result);
            return (context.Request, body);
        }

        [Fact]
        public void JsonAndFileContentAreSentAsTheBody()
        {
            var json = Received((ws, url) => ws.doWebServiceJsonContent("echo", "{\"trip\":1}", Services(url), "ok", "failed"));
            // JSON content goes out as application/json with the string sent unchanged. File
            // content sends the file's bytes as the body.
            Assert.StartsWith("application/json", json.request.ContentType);
            Assert.Equal("{\"trip\":1}", json.body);

            var file = Path.GetTempFileName();
            File.WriteAllText(file, "photo bytes");
            Assert.Equal("photo bytes", Received((ws, url) => ws.doWebServiceFileContent("echo", file, Services(url), "ok", "failed")).body);
        }

        [Fact]
        public void TheCallersHeadersTravelWithTheServices()
        {
            // Stored headers say SAF-PWA-ID 3, yet the request carries 1, so the service set's own
            // headers win over the stored ones. Per-call headers are sent whether they come as one
            // object or as an array of objects.
            Utils.saveData("webObjService_Headers", new Dictionary<string, object> { { "SAF-PWA-ID", "3" } });
            var app = new Dictionary<string, object> { { "SAF-PWA-ID", "1" } };
            var single = Received((ws, url) => ws.doWebServiceObjC("echo", JObject.Parse("{headers:{'X-Trip':'1'}}"), Services(url, app), "ok", "failed")).request;
            Assert.Equal("1", single.Headers["X-Trip"]);
            Assert.Equal("1", single.Headers["SAF-PWA-ID"]);
            Assert.Equal("2", Received((ws, url) => ws.doWebServiceObjC("echo", JObject.Parse("{headers:[{'X-Day':'2'}]}"), Services(url), "ok", "failed")).request.Headers["X-Day"]);
        }

        [Fact]
        public void AServiceKeepsItsOwnHeadersWhileTheOthersFollowTheCurrentOnes()
        {
            var services = new WebServiceObject("http://127.0.0.1/");
            services.addService("upload", new Dictionary<string, object> { { "path", "up" }, { "headers", new Dictionary<string, object> { { "X-Upload", "yes" } } } });
            services.addService("exec", new Dictionary<string, object> { { "path", "exec" } });
            // After setHeader, exec carries the new header while upload still holds its own
            // X-Upload header.
            services.setHeader(new Dictionary<string, object> { { "SAF-PWA-ID", "7" } }, false);
            Assert.Equal("7", ((Dictionary<string, object>)services.getService("exec")["headers"])["SAF-PWA-ID"]);
            Assert.Equal("yes", ((Dictionary<string, object>)services.getService("upload")["headers"])["X-Upload"]);
        }

        [Fact]
        public void ABadAddressAnswersTheErrorCallback()
        {
            var replies = new Replies();
            // A host that cannot be reached ends in the failed callback, with no server involved.
            new WebService(replies).doWebServiceObjC("echo", new JObject(), Services("no host here/"), "ok", "failed");
            Assert.True(replies.Answer.Task.Wait(10000));
            Assert.StartsWith("failed ", replies.Answer.Task.Result);
        }
    }

    /// <summary>The form and list components, built as the pages build them, on the running app.</summary>
    [Collection("app")]
    public class ComponentTests
    {
        public ComponentTests()
        {
            // The session is created only so that the components below are built on the running
            // app.
            new Session();
        }

        public class ListEnd
        {
            /// <summary>
            /// Counts how many times the flow list reports reaching its end. The list is given this
            /// object and calls the method of this name.
            /// </summary>
            public int Ends;

            public void BaseFlowListView_OnListViewFlowItemsEnd(Dictionary<string, object> args) => Ends++;
        }

        [Fact]
        public void RequiredCheckboxesMustBeTicked()
        {
            var box = new BaseCheckboxView();
            // A required checkbox stays invalid until its value is 1. Checked true starts the text
            // at 1, and a button in checkbox mode becomes valid once selected.
            box.buildData(new Dictionary<string, object> { { "IsRequired", true } });
            Assert.False(box.isValid());
            box.setValue("1");
            Assert.True(box.isValid());

            var ticked = new BaseCheckboxView();
            ticked.buildData(new Dictionary<string, object> { { "Checked", true } });
            Assert.Equal("1", ticked.getText());

            var button = new BaseButtonView();
            button.buildData(new Dictionary<string, object> { { "IsCheckbox", true }, { "IsRequired", true } });
            Assert.False(button.isValid());
            button.OnSelected(null, EventArgs.Empty);
            Assert.True(button.isValid());
        }

        [Fact]
        public void PickersSelectTheItemOfTheirValue()
        {
            var picker = new BasePickerView();
            // Each item is written as value|label. setChangeIpt selects the item whose value
            // matches Value, and setValue moves the selection later on.
            picker.buildData(new Dictionary<string, object> { { "Value", "2" }, { "Items", new List<string> { "1|info", "2|ads" } } });
            picker.setChangeIpt();
            Assert.Equal("2", picker.getText());
            picker.setValue("1");
            Assert.Equal("1", picker.getText());

            var time = new BasePickerView();
            time.buildData(new Dictionary<string, object> { { "PickerType", "time" } });
            time.setValue("10:30:00");
            // A time picker keeps the given text as its Text.
            Assert.Equal("10:30:00", time.Text);
        }

        [Fact]
        public void MultiChildFormsBuildEveryChildTheyCan()
        {
            var form = new BaseFormView();
            // The first entry builds one checkbox per child under the key days. The entry with an
            // unknown component is skipped without failing the build. Since no box is ticked, days
            // comes back as an empty list.
            form.setFormElement(new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> { { "Component", "BaseCheckboxView" }, { "Key", "days" }, { "MultiChild", new List<Dictionary<string, object>> { new Dictionary<string, object> { { "Label", "Mon" } }, new Dictionary<string, object> { { "Label", "Tue" } } } } },
                new Dictionary<string, object> { { "Component", "Unknown" }, { "Key", "other" }, { "MultiChild", new List<Dictionary<string, object>> { new Dictionary<string, object> { { "Value", "1" } } } } }
            });
            form.buildElemsAndForm();
            Assert.Empty((List<object>)form.formValues()["days"]);
        }

        [Fact]
        public void ListsShowTheirItemsAndReportChanges()
        {
            var list = new BaseListView();
            list.buildData(new Dictionary<string, object> { { "Items", new List<object> { "a" } } });
            var changes = 0;
            ((INotifyCollectionChanged)((ITemplatedItemsView<Cell>)list._list).TemplatedItems).CollectionChanged += (s, e) => changes++;
            list.addItem("b");
            list.removeItem(0);
            Assert.Equal(2, changes);

            var end = new ListEnd();
            // Five models feed the flow list, and adding one makes six. The first row appearing
            // does not report the end, while the third row appearing reports it once.
            var items = new List<object> { new BaseModel(), new BaseModel(), new BaseModel(), new BaseModel(), new BaseModel() };
            var flow = new BaseFlowListView(end);
            flow.buildData(new Dictionary<string, object> { { "Items", items }, { "Cell", typeof(ContentView) } });
            Assert.NotNull(flow._listFlow.FlowColumnTemplate);
            Assert.Equal(5, flow._listFlow.FlowItemsSource.Cast<object>().Count());
            flow.addItem(new BaseModel());
            Assert.Equal(6, flow._listFlow.FlowItemsSource.Cast<object>().Count());
            var rows = ((IEnumerable)flow._listFlow.ItemsSource).Cast<object>().ToList();
            flow._listFlow.SendCellAppearing(new ViewCell { BindingContext = rows[0] });
            Assert.Equal(0, end.Ends);
            flow._listFlow.SendCellAppearing(new ViewCell { BindingContext = rows[2] });
            Assert.Equal(1, end.Ends);

            var cleared = new BaseFlowListView(end);
            // setItems with true replaces the contents, leaving the single new item.
            cleared.setItems(new List<object> { new BaseModel() }, true);
            Assert.Single(cleared._listFlow.FlowItemsSource.Cast<object>());
        }

        [Fact]
        public void ElementsAreAddedToAnyPageLayout()
        {
            var page = new BasePageView();
            // With a FlexLayout as the content, the added element becomes its only child and can
            // be found again by its Key.
            page.setContentView(new List<Dictionary<string, object>>(), "FlexLayout");
            page.addElement(new Dictionary<string, object> { { "Component", "BaseLabel" }, { "Key", "note" } });
            Assert.Same(page.getElement("note"), ((Layout<View>)page.contentView).Children.Single());
        }

        [Fact]
        public void AnAdBannerTakesItsUnitIdBoundOrChanged()
        {
            var banner = new AdMobView();
            // The unit id is bindable, and the renderer copies it to the control on SetElement and
            // again when it changes. The load count stays at 1 after the change.
            banner.SetBinding(AdMobView.AdUnitIdProperty, new Binding(".", source: "unit-1"));
            Assert.Equal("unit-1", banner.AdUnitId);
            var renderer = new telteBex.Droid.AdMobViewRenderer(Xamarin.Forms.Platform.Android.Platform.Context);
            renderer.SetElement(banner);
            Assert.Equal("unit-1", renderer.Control.AdUnitId);
            banner.AdUnitId = "unit-2";
            Assert.Equal("unit-2", renderer.Control.AdUnitId);
            Assert.Equal(1, renderer.Control.RequestsLoaded);
        }
    }
}
