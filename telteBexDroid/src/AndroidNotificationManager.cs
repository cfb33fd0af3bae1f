/*
 * Posts local Android notifications, either at once or later through an alarm, and reports each
 * shown one to NotificationReceived listeners. Every call reaches Android through the activity
 * that CrossCurrentActivity tracks, so that plugin must be initialised before anything is sent.
 * One counter supplies both alarm request codes and notification ids.
 */
using System;
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using telteBex.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidNotificationManager))]
namespace telteBex.Droid
{
    public class AndroidNotificationManager : INotificationManager
    {
        /// <summary>
        /// Raised after each use, so no two alarms or notifications from this instance share a
        /// number. With distinct request codes, CancelCurrent does not cancel an alarm that is
        /// already pending.
        /// </summary>
        int messageId = 0;

        public static AndroidNotificationManager Instance { get; private set; }

        public event EventHandler NotificationReceived;

        public AndroidNotificationManager()
        {
            // Set both here and in Initialize, so Instance points at the latest object whichever
            // way it was made.
            Instance = this;
        }

        public void Initialize()
        {
            Instance = this;
        }

        /// <summary>
        /// Each call fetches the current activity afresh rather than keeping one.
        /// </summary>
        Context context()
        {
            return CrossCurrentActivity.Current.Activity;
        }

        //without a time it shows now, else an alarm brings it to AlarmHandler when due
        public void SendNotification(string title, string message, DateTime? notifyTime = null)
        {
            if (notifyTime == null)
            {
                Show(title, message);
                return;
            }
            Intent intent = new Intent(context(), typeof(AlarmHandler));
            intent.PutExtra("title", title);
            intent.PutExtra("message", message);
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context(), messageId++, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable);
            // ToUniversalTime treats an Unspecified time as local. The UTC value gives an
            // offset-zero DateTimeOffset, so these epoch milliseconds are the wall-clock moment
            // that RtcWakeup expects.
            long triggerTime = new DateTimeOffset(notifyTime.Value.ToUniversalTime()).ToUnixTimeMilliseconds();
            AlarmManager alarmManager = (AlarmManager)context().GetSystemService(Context.AlarmService);
            alarmManager.Set(AlarmType.RtcWakeup, triggerTime, pendingIntent);
        }

        public void ReceiveNotification(string title, string message)
        {
            // The sender is null, so listeners get the title and message only through the event
            // args.
            NotificationReceived?.Invoke(null, new NotificationEventArgs() { Title = title, Message = message });
        }

        public void Show(string title, string message)
        {
            Notification notification = new Notification.Builder(context())
                .SetContentTitle(title)
                .SetContentText(message)
                .Build();
            NotificationManager manager = (NotificationManager)context().GetSystemService(Context.NotificationService);
            // Listeners are told only after the notification has been posted.
            manager.Notify(messageId++, notification);
            ReceiveNotification(title, message);
        }
    }
}
