using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using TelteBexDevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace telteBex.Tests
{
    /// <summary>
    /// Points the app at an API stand-in on a free loopback port and at a settings file of its own,
    /// before any test touches the app.
    /// </summary>
    static class Setup
    {
        /// <summary>
        /// Chosen once per test process. The settings file name includes it, so separate test
        /// processes use separate files.
        /// </summary>
        public static int Port;
        public static string Settings;

        /// <summary>
        /// Runs when the test assembly loads, so both variables are set before any test or fixture
        /// code runs.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            Port = FreePort();
            Settings = Path.Combine(Path.GetTempPath(), "telteBex-tests-" + Port + ".json");
            Environment.SetEnvironmentVariable("TELTEBEX_API_URL", "http://127.0.0.1:" + Port + "/");
            Environment.SetEnvironmentVariable("TELTEBEX_SETTINGS", Settings);
        }

        /// <summary>A loopback port nothing listens on.</summary>
        public static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped so the
            // backend can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string Root()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "telteBex.slnx"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>The API stand-in, started once for the tests that need it; its console is kept.</summary>
    public sealed class Backend : IDisposable
    {
        readonly Process process;
        readonly List<string> output = new List<string>();

        public string Url => "http://127.0.0.1:" + Setup.Port + "/";

        public Backend()
        {
            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var api = Path.Combine(Setup.Root(), "stubs", "api", "bin", configuration, "net10.0", "api.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + api + "\" " + Setup.Port)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            var started = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (output) output.Add(e.Data);
                if (e.Data.StartsWith("API stand-in on")) started.Set();
            };
            process.BeginOutputReadLine();
            Assert.True(started.Wait(TimeSpan.FromSeconds(60)), "the API stand-in did not start");
        }

        public List<string> Console
        {
            // Returns a copy, so callers can search it while new lines keep arriving.
            get { lock (output) return output.ToList(); }
        }

        /// <summary>The code in the last mail sent to an address (the line after its header).</summary>
        public string MailedLine(string email, string prefix)
        {
            var lines = Console;
            // The last header for the address wins, so after a resend the newer code is returned.
            // The next line must start with the prefix, which is cut off and trimmed: "Codice:
            // 4821" gives "4821".
            var at = lines.FindLastIndex(l => l.StartsWith("---- mail to " + email + ":"));
            Assert.True(at >= 0, "no mail to " + email);
            Assert.StartsWith(prefix, lines[at + 1]);
            return lines[at + 1].Substring(prefix.Length).Trim();
        }

        public JsonObject Exec(string name, string json)
        {
            // Blocks on the call. The reply body must parse as a JSON object.
            var reply = new HttpClient().PostAsync(Url + "api/exec/" + name + "/0", new StringContent(json)).Result;
            return (JsonObject)JsonNode.Parse(reply.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Registers and verifies a user through the backend, for tests that change it.</summary>
        public void NewUser(string email, string password)
        {
            // The body is built by concatenation, so email and password must contain no double
            // quotes.
            Exec("user.signin", "{\"user\":{\"name\":\"Test\",\"lastname\":\"User\",\"email\":\"" + email + "\",\"password\":\"" + password + "\",\"privacy\":\"1\",\"eula\":\"1\"}}");
            // Verifies with the code that the signin just mailed.
            Exec("user.verifycode", "{\"email\":\"" + email + "\",\"code\":\"" + MailedLine(email, "Codice:") + "\"}");
        }

        /// <summary>Whether the backend still takes a login's token.</summary>
        public bool Authorized(string token, string id)
        {
            // Any call carrying the token headers will do. A reply with no error key counts as
            // authorised.
            var request = new HttpRequestMessage(HttpMethod.Post, Url + "api/exec/user.preferenceuser/0") { Content = new StringContent("{}") };
            request.Headers.Add("SAF-PWA-TOKEN", token);
            request.Headers.Add("SAF-PWA-ID", id);
            var reply = new HttpClient().SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            return JsonNode.Parse(reply)["error"] == null;
        }

        public bool CanLogin(string email, string password)
        {
            var form = new MultipartFormDataContent
            {
                { new StringContent(email), "575368566_username" },
                { new StringContent(password), "957648564_password" }
            };
            var reply = new HttpClient().PostAsync(Url + "api/auth", form).Result.Content.ReadAsStringAsync().Result;
            // True only when the reply's result.isLogin is true.
            return (bool)JsonNode.Parse(reply)["result"]["isLogin"];
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
        }
    }

    /// <summary>
    /// Tests marked Collection("app") share one Backend, created before the first of them and
    /// disposed after the last.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<Backend>
    {
    }

    /// <summary>The app started on the device stand-in, as its user sees and drives it.</summary>
    public class Session
    {
        readonly StringWriter screen = new StringWriter();
        readonly Phone phone;

        public Session(bool keepData = false)
        {
            // Without keepData, the settings file is removed first, so the app starts with nothing
            // stored. With keepData, it restarts over whatever earlier sessions saved.
            if (!keepData) File.Delete(Setup.Settings);
            phone = new Phone(screen);
            phone.Start();
            phone.Print();
        }

        public string Screen => screen.ToString();

        public string Run(string command)
        {
            // The buffer is cleared first, so Run returns only what this command and the following
            // Print wrote. Screen then holds the same text.
            screen.GetStringBuilder().Clear();
            phone.Run(command);
            phone.Print();
            return Screen;
        }

        public void Login(string email, string password)
        {
            Run("tap ACCEDI TRAMITE EMAIL");
            Run("type #6 " + email);
            Run("type #8 " + password);
            // Fails the calling test unless the home page follows the login.
            Assert.Contains("==== Home ====", Run("tap INVIA"));
        }
    }
}
