// Stand-in of Android.App.Service and the attributes that declare a service (notifications are in
// Notifications.cs).
using System;
using Android.Content;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { } }

    public class Service : ContextWrapper { }
}
