// The device stand-in: starts the app's MainLauncher activity as Android would, then reads typed
// commands from standard input and prints the screen as text after each. What the app writes to
// its log goes to telteBex-device.log in the temp folder. Commands:
//   tap <text|#n>, type #n <text>, check #n, pick #n <item>, date #n <yyyy-mm-dd>, row #n,
//   answer <button>, web click <css>, web fill <css> <text>, web eval <script>, back,
//   photo <file>, broadcast <receiver class> key=value ..., night on|off, wait <ms>, quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Plugin.Media;
using Plugin.Share;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TelteBexDevice
{
    public class Phone
    {
        static readonly TimeSpan idleWait = TimeSpan.FromSeconds(30);
        readonly TextWriter output;
        readonly List<string> shared = new List<string>();
        int notificationsSeen, openedSeen;
        Screen screen;

        public Activity Activity { get; private set; }

        public Phone(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Starts the activity marked MainLauncher, on the UI thread.</summary>
        public void Start()
        {
            Looper.MainLooper.Prepare();
            CrossShare.Current.Shared += m => shared.Add(m.Title + ": " + m.Text + " " + m.Url);
            Assembly.Load("telteBexDroid");
            var launcher = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity = (Activity)Activator.CreateInstance(launcher);
            Looper.MainLooper.Post(() => Activity.PerformCreate(null));
            Looper.MainLooper.RunUntilIdle(idleWait);
        }

        public void Print()
        {
            screen = Screen.Render();
            output.Write(screen.ToString());
            foreach (var prompt in Platform.Prompts)
            {
                output.WriteLine("---- " + (prompt.Message == null ? "ACTION SHEET" : "ALERT") + ": " + prompt.Title + " ----");
                if (!string.IsNullOrEmpty(prompt.Message)) output.WriteLine(prompt.Message);
                output.WriteLine(string.Join(" ", prompt.Buttons.Select(b => "[" + b + "]")));
            }
            lock (NotificationManager.Shown)
            {
                foreach (var n in NotificationManager.Shown.Skip(notificationsSeen)) output.WriteLine("** NOTIFICATION: " + n.Title + " - " + n.Text);
                notificationsSeen = NotificationManager.Shown.Count;
            }
            foreach (var url in Platform.Opened.Skip(openedSeen)) output.WriteLine("** OPENED: " + url);
            openedSeen = Platform.Opened.Count;
            foreach (var item in shared) output.WriteLine("** SHARED: " + item);
            shared.Clear();
            output.WriteLine();
            output.Flush();
        }

        /// <summary>Runs one command; false when it is quit.</summary>
        public bool Run(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0];
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (verb == "") return true;
            if (verb == "quit") return false;
            try
            {
                if (verb == "wait") Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(int.Parse(rest)));
                else Do(verb, rest);
            }
            catch (Exception e)
            {
                output.WriteLine("!! " + e.Message);
            }
            Looper.MainLooper.RunUntilIdle(idleWait);
            return !Platform.Quit;
        }

        Target Find(string which, Func<Element, bool> accepts = null)
        {
            screen = screen ?? Screen.Render();
            if (which.StartsWith("#") && int.TryParse(which.Substring(1), out int n))
            {
                if (n < 1 || n > screen.Targets.Count) throw new ArgumentException("no " + which + " on the screen");
                return screen.Targets[n - 1];
            }
            var targets = screen.Targets.Where(t => accepts == null || accepts(t.Element)).ToList();
            return targets.FirstOrDefault(t => string.Equals(t.Text, which, StringComparison.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => t.Text != null && t.Text.IndexOf(which, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new ArgumentException("nothing called \"" + which + "\" on the screen");
        }

        static (string, string) Split(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2);
            return (parts[0], parts.Length > 1 ? parts[1] : "");
        }

        Android.Webkit.WebView Web()
        {
            screen = screen ?? Screen.Render();
            var web = screen.WebViews.LastOrDefault() ?? throw new ArgumentException("no web page on the screen");
            return ((WebViewRenderer)Platform.GetRenderer(web)).Control;
        }

        void Do(string verb, string rest)
        {
            switch (verb)
            {
                case "tap":
                    Tap(Find(rest));
                    break;
                case "type":
                    {
                        var (which, value) = Split(rest);
                        var target = Find(which, e => e is InputView).Element;
                        if (target is InputView input) input.Text = value;
                        else throw new ArgumentException(which + " is not a text field");
                        // The whole text arrives as one change and Completed is raised after every
                        // type here, unlike Android, where text comes one keystroke at a time and
                        // Completed only comes when the keyboard's return or done key is pressed.
                        if (target is Entry entry) entry.SendCompleted();
                        break;
                    }
                case "check":
                    ((CheckBox)Find(rest).Element).IsChecked = !((CheckBox)Find(rest).Element).IsChecked;
                    break;
                case "pick":
                    {
                        var (which, item) = Split(rest);
                        var picker = (Picker)Find(which, e => e is Picker).Element;
                        var index = picker.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
                        if (index < 0) throw new ArgumentException("no item \"" + item + "\"");
                        picker.SelectedIndex = index;
                        break;
                    }
                case "date":
                    {
                        var (which, value) = Split(rest);
                        ((DatePicker)Find(which, e => e is DatePicker).Element).Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        break;
                    }
                case "row":
                    {
                        var target = Find(rest);
                        var list = (ListView)target.Element;
                        list.NotifyRowTapped(target.Row, null);
                        break;
                    }
                case "answer":
                    {
                        var prompt = Platform.Prompts.FirstOrDefault() ?? throw new ArgumentException("no alert is open");
                        var button = prompt.Buttons.FirstOrDefault(b => string.Equals(b, rest, StringComparison.OrdinalIgnoreCase))
                            ?? throw new ArgumentException("no button \"" + rest + "\"");
                        Platform.Prompts.Remove(prompt);
                        prompt.Answer(button);
                        break;
                    }
                case "web":
                    {
                        var (action, args) = Split(rest);
                        if (action == "click")
                        {
                            if (!Web().Click(args)) throw new ArgumentException("nothing matches " + args);
                        }
                        else if (action == "fill")
                        {
                            var (selector, value) = Split(args);
                            Web().RunScript("document.querySelector(" + System.Text.Json.JsonSerializer.Serialize(selector) + ").value = " + System.Text.Json.JsonSerializer.Serialize(value));
                        }
                        else if (action == "eval") Web().RunScript(args);
                        else throw new ArgumentException("web click|fill|eval");
                        break;
                    }
                case "back":
                    Back();
                    break;
                case "photo":
                    if (!File.Exists(rest)) throw new ArgumentException("no file " + rest);
                    CrossMedia.Current.GivePhoto(Path.GetFullPath(rest));
                    break;
                case "broadcast":
                    Broadcast(rest);
                    break;
                case "night":
                    Context.DeviceResources.Configuration.UiMode = UiMode.TypeNormal | (rest == "on" ? UiMode.NightYes : UiMode.NightNo);
                    break;
                default:
                    throw new ArgumentException("unknown command " + verb);
            }
        }

        static void Tap(Target target)
        {
            switch (target.Element)
            {
                // Only Clicked is raised here, while a finger on an Android button also raises
                // Pressed and Released.
                case Button button:
                    ((IButtonController)button).SendClicked();
                    break;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    break;
                // The box toggles even when IsEnabled is false, unlike Android, where a disabled
                // check box ignores a tap.
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case ListView list:
                    list.NotifyRowTapped(target.Row, null);
                    break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view);
                    break;
                case InputView input:
                    input.Focus();
                    break;
                default:
                    throw new ArgumentException("that can't be tapped");
            }
        }

        static void Back()
        {
            if (Platform.Prompts.Count > 0)
            {
                var prompt = Platform.Prompts[0];
                Platform.Prompts.RemoveAt(0);
                prompt.Answer(prompt.Buttons.LastOrDefault());
                return;
            }
            var pages = Platform.ShownPages();
            if (pages.Count == 0 || pages[0].SendBackButtonPressed()) return;
            var modals = Platform.Application.MainPage.Navigation.ModalStack;
            // With no modal page left, back does nothing in this stub, unlike Android, where it
            // leaves the activity.
            if (modals.Count > 0) Platform.Application.MainPage.Navigation.PopModalAsync();
        }

        void Broadcast(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var receiver = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && (t.Name == parts[0] || t.FullName == parts[0]))
                ?? throw new ArgumentException("no receiver " + parts[0]);
            var intent = new Intent(Activity, receiver);
            foreach (var pair in parts.Skip(1))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                intent.PutExtra(kv[0], kv.Length > 1 ? kv[1] : "");
            }
            Activity.SendBroadcast(intent);
        }

        public static int Main(string[] args)
        {
            var screenOut = Console.Out;
            var log = new StreamWriter(Path.Combine(Path.GetTempPath(), "telteBex-device.log"), true) { AutoFlush = true };
            Console.SetOut(log);
            Console.SetError(log);
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(log));
            var phone = new Phone(screenOut);
            phone.Start();
            phone.Print();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                screenOut.WriteLine("> " + line);
                if (!phone.Run(line)) break;
                phone.Print();
            }
            return 0;
        }
    }
}
