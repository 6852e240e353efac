// Stand-in of Android.OS: Bundle, Environment; Handler and Looper post to the device's one UI thread.
using System;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public class Environment : Java.Lang.Object { }

    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        public bool Post(Action action) { UiThread.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { UiThread.Post(action); return true; }
    }
}
