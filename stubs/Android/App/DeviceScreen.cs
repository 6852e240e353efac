// Stand-in's own plumbing (no Android counterpart): what the phone shows. The activity stack,
// open dialogs, the last snackbar, toast and progress message, posted notifications and outside
// intents (a URL to open, a picker) are kept here for the device to print and use.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public static class DeviceScreen
    {
        public static List<Activity> Activities { get; } = new List<Activity>();
        public static List<object> Dialogs { get; } = new List<object>();
        public static List<string> Notifications { get; } = new List<string>();
        public static List<string> Outside { get; } = new List<string>();
        public static string Snackbar { get; set; }
        public static string Toast { get; set; }
        /// <summary>The picker an activity or fragment started for a result, answered by the device.</summary>
        public static (Java.Lang.Object caller, int requestCode)? Picker { get; set; }

        public static Activity Top => Activities.LastOrDefault();

        public static void Clear()
        {
            Activities.Clear(); Dialogs.Clear(); Notifications.Clear(); Outside.Clear();
            Snackbar = Toast = null; Picker = null;
        }

        /// <summary>Starts the intent's activity on top (lifecycle as Android runs it), or records an outside intent.</summary>
        public static void Start(Intent intent, Activity caller, int requestCode, Fragment fragment = null)
        {
            // As on Android, a start from another thread is done on the UI thread.
            if (!UiThread.IsCurrent) { UiThread.Post(() => Start(intent, caller, requestCode, fragment)); return; }
            if (intent.Component == null)
            {
                if (requestCode >= 0 && caller != null) Picker = ((Java.Lang.Object)fragment ?? caller, requestCode);
                Outside.Add(((intent.Action ?? "") + " " + (intent.Data?.ToString() ?? intent.Type ?? "")).Trim());
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component, true);
            activity.Intent = intent;
            var below = Top;
            Activities.Add(activity);
            below?.OnPause();
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            below?.OnStop();
            UiThread.Post(() => { if (Activities.Contains(activity)) { activity.CreateOptionsMenu(); Shown(activity); } });
        }

        /// <summary>The first frame: the window is laid out on the screen's size and gets the focus.</summary>
        static void Shown(Activity activity)
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            activity.ContentFrame.Measure(Android.Views.View.MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, Android.Views.MeasureSpecMode.Exactly),
                Android.Views.View.MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, Android.Views.MeasureSpecMode.Exactly));
            activity.OnWindowFocusChanged(true);
        }

        internal static void Finished(Activity activity)
        {
            var wasTop = Top == activity;
            if (!Activities.Remove(activity)) return;
            Dialogs.RemoveAll(d => d is Dialog dialog && dialog.Context == activity);
            if (wasTop)
            {
                activity.OnPause();
                if (Top != null) { Top.OnRestart(); Top.OnStart(); Top.OnResume(); Shown(Top); }
                activity.OnStop();
            }
            activity.OnDestroy();
        }
    }
}
