// Stand-in of Firebase.Iid and Firebase.Messaging: an instance id token made on the device, and the
// messaging service that the device's push command delivers a message to.
using System;
using System.Linq;

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        string token;
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>This device's token: random, kept until the instance id is deleted.</summary>
        public string Token => token ??= Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        public string GetToken(string senderId, string scope) => Token;
        public void DeleteInstanceId() => token = null;
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public const string InstanceIdScope = "FCM";
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;
        public RemoteMessage(string title, string body) { notification = new Notification(title, body); }
        public string From { get; set; }
        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>A push arriving: the app's messaging services receive it.</summary>
        public static void Deliver(RemoteMessage message)
        {
            foreach (var type in Android.Runtime.AppResources.ResourceClass.Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(FirebaseMessagingService)) && !t.IsAbstract))
                ((FirebaseMessagingService)Activator.CreateInstance(type)).OnMessageReceived(message);
        }
    }
}
