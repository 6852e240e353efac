// Stand-in of Android.Content: Context, ContentResolver, Intent and IDialogInterface. Starting an activity is handed to the stand-in's
// activity stack (Android.App.DeviceScreen); outside intents are recorded for the screen.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;

namespace Android.Content
{
    public interface IDialogInterface { }

    public abstract class Context : Java.Lang.Object
    {
        /// <summary>
        /// A missing string gives null here, while Android throws Resources.NotFoundException.
        /// </summary>
        public virtual string GetString(int resId) => AppResources.Value("String", resId)?.Value;
        public virtual void StartActivity(Intent intent) => DeviceScreen.Start(intent, null, -1);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;
        public virtual Android.Views.LayoutInflater LayoutInflater => new Android.Views.LayoutInflater(this);
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
        public virtual string PackageName => AppResources.ResourceClass.Namespace.ToLowerInvariant();
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context context) { BaseContext = context; }
        public Context BaseContext { get; }
        public override void StartActivity(Intent intent) { if (BaseContext != null) BaseContext.StartActivity(intent); else base.StartActivity(intent); }
    }

    public class ContentResolver : Java.Lang.Object { }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Type Component { get; set; }
        public string Type { get; set; }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri uri) { Data = uri; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;

        /// <summary>
        /// Returns the target itself, so no chooser shows; Android wraps it in a new chooser
        /// intent.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
    }
}
