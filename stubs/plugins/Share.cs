// Stand-in for Plugin.Share (not served here): what is shared goes to the device stand-in, which
// shows it (Shared); with no device listening it is written to the console.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }
}

namespace Plugin.Share
{
    public class ShareImplementation
    {
        public event Action<ShareMessage> Shared;

        public Task<bool> Share(ShareMessage message)
        {
            if (Shared != null) Shared(message);
            else Console.WriteLine("[share] " + message.Title + ": " + message.Text + " " + message.Url);
            return Task.FromResult(true);
        }
    }

    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }
}
