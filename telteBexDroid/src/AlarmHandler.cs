/*
 * Receives broadcast intents that carry extras and shows a notification from their title and
 * message strings, using the shared notification manager or a new one when Instance is null.
 */
using Android.Content;
using telteBex.Droid;

namespace telteBex.Droid
{
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver")]
    public class AlarmHandler : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent?.Extras != null)
            {
                string title = intent.GetStringExtra("title");
                string message = intent.GetStringExtra("message");
                var manager = AndroidNotificationManager.Instance ?? new AndroidNotificationManager();
                manager.Show(title, message);
            }
        }
    }
}
