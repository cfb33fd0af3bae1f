// Stand-in for the Android types of Mono.Android that the Droid head calls (the device): contexts,
// intents and broadcasts, activities, the OS configuration (night mode), alarms that deliver their
// broadcast when due, notifications shown on the device's screen, and views.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>No library resources are merged here, so the ids in Resource are final as they are.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports API 33 (Tiramisu), unlike Android, where SdkInt is the API level of
            /// the device the app runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode { NightUndefined = 0, NightNo = 0x10, NightYes = 0x20, NightMask = 0x30, TypeNormal = 1 }

    public class Configuration
    {
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
    }

    public class Resources
    {
        public Configuration Configuration { get; } = new Configuration();
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";

        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        /// <summary>The device's configuration, shared by every context.</summary>
        public static Resources DeviceResources { get; } = new Resources();

        public virtual Resources Resources => DeviceResources;

        public Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    service = name == AlarmService ? new AlarmManager(this) : name == NotificationService ? (Java.Lang.Object)new NotificationManager() : null;
                    services[name] = service;
                }
                return service;
            }
        }

        /// <summary>Delivers the intent to the receiver class it names, as Android does.</summary>
        public void SendBroadcast(Intent intent)
        {
            // The receiver is created and run at once, on the caller's thread, before
            // SendBroadcast returns, unlike Android, where sendBroadcast is asynchronous and
            // OnReceive runs later on the main thread.
            var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.Component);
            receiver.OnReceive(this, intent);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context context, Type component)
        {
            Component = component;
        }

        public Type Component { get; }

        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ?? (Extras = new Bundle())).PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Label { get; set; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    public class Activity : Context
    {
        /// <summary>Where an activity sets itself up; Android's own has no work to do here.</summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>What Android does to start the activity.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Post(action);
        }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x8000000, CancelCurrent = 0x10000000, Immutable = 0x4000000 }

    public class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            this.intent = intent;
        }

        /// <summary>
        /// The request code and flags are ignored and every call gives a new PendingIntent, unlike
        /// Android, where an equal intent and request code give the same one and UpdateCurrent or
        /// CancelCurrent act on it.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent);

        public void Send() => context.SendBroadcast(intent);
    }

    public enum AlarmType { ElapsedRealtime = 3, ElapsedRealtimeWakeup = 2, Rtc = 1, RtcWakeup = 0 }

    /// <summary>Delivers a pending broadcast on the UI thread when its wall-clock time (ms) comes.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public AlarmManager(Context context)
        {
        }

        /// <summary>
        /// The alarm type is ignored and the time is always read as wall-clock milliseconds, and an
        /// earlier alarm for the same PendingIntent stays scheduled, unlike Android, where
        /// elapsed-realtime types count from boot and Set replaces that earlier alarm.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var delay = TimeSpan.FromMilliseconds(Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
            Looper.MainLooper.PostDelayed(operation.Send, delay);
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Text { get; private set; }

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Notification Build() => notification;
        }
    }

    /// <summary>Keeps the notifications shown, for the device's screen.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static List<Notification> Shown { get; } = new List<Notification>();

        /// <summary>
        /// The id is ignored and each call adds a notification, unlike Android, where notifying
        /// again with the same id replaces the one shown.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (Shown) Shown.Add(notification);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly System.Uri uri;

        Uri(System.Uri uri)
        {
            this.uri = uri;
        }

        public static Uri Parse(string text) => new Uri(new System.Uri(text));

        public string Scheme => uri.Scheme;

        public override string ToString() => uri.ToString();
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }
    }
}

namespace Android.Widget
{
    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}
