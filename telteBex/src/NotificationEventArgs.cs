/*
 * Event arguments carrying a notification's title and message text.
 */
using System;
using Xamarin.Essentials;

public class NotificationEventArgs : EventArgs
{
    public string Title { get; set; }
    public string Message { get; set; }
}
