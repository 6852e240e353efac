// Stand-in of Android.App's notifications: a posted notification is shown on the stand-in's screen
// as "title: body" (one per id: posting the same id again replaces it).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        /// <summary>
        /// Every argument is ignored, and the result carries no intent, unlike Android's, which
        /// starts the given activity when used.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    public class Notification : Java.Lang.Object
    {
        internal Notification(string title, string text) { Title = title; Text = text; }
        public string Title { get; }
        public string Text { get; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        static readonly Dictionary<int, string> posted = new Dictionary<int, string>();
        public static NotificationManager FromContext(Context context) => new NotificationManager();

        public void Notify(int id, Notification notification)
        {
            var text = notification.Title + ": " + notification.Text;
            lock (posted)
            {
                var index = posted.TryGetValue(id, out var old) ? DeviceScreen.Notifications.IndexOf(old) : -1;
                if (index >= 0) DeviceScreen.Notifications[index] = text; else DeviceScreen.Notifications.Add(text);
                posted[id] = text;
            }
        }
    }
}
