// Stand-in of Android.App.Activity, its ActionBar and attributes. No Application property: the app's
// own static TaltaTra.Application wins inside activities.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public bool HardwareAccelerated { get; set; }
    }

    public class Activity : ContextWrapper
    {
        FragmentManager fragmentManager;
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        /// <summary>The window's content frame (Android.Resource.Id.Content).</summary>
        public FrameLayout ContentFrame { get; }
        public Window Window { get; }
        public string Title { get; set; }
        /// <summary>The options menu (action bar items), filled by OnCreateOptionsMenu; the device presses its items.</summary>
        public IMenu OptionsMenu => optionsMenu;
        readonly Menu optionsMenu = new Menu();
        public ActionBar ActionBar { get; }
        public MenuInflater MenuInflater => new MenuInflater(this);

        public Activity()
        {
            ContentFrame = new FrameLayout(this) { Id = Android.Resource.Id.Content };
            Window = new Window(this);
            ActionBar = new ActionBar(this);
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        public void InvalidateOptionsMenu() => UiThread.Post(CreateOptionsMenu);
        // The action bar's home/up button is delivered as an options item, as on Android.
        internal bool HomeAsUp;
        internal void CreateOptionsMenu() { optionsMenu.Clear(); if (HomeAsUp) optionsMenu.Add(Android.Resource.Id.Home, "Navigate up"); OnCreateOptionsMenu(optionsMenu); }
        /// <summary>
        /// Empty body: the toolbar never becomes the action bar here, while Android makes the given
        /// toolbar this activity's action bar.
        /// </summary>
        public void SetActionBar(Toolbar toolbar) { }

        public virtual void OnBackPressed() => Finish();
        public virtual void Finish() { IsFinishing = true; DeviceScreen.Finished(this); }
        /// <summary>Finishes this activity and the ones below it: the app closes.</summary>
        public void FinishAffinity() { foreach (var a in DeviceScreen.Activities.Take(DeviceScreen.Activities.IndexOf(this) + 1).ToList()) a.Finish(); }
        /// <summary>The app goes to the background: the home screen shows.</summary>
        public bool MoveTaskToBack(bool nonRoot) { OnPause(); OnStop(); DeviceScreen.Outside.Add("android.intent.category.HOME"); return true; }

        public virtual void SetContentView(int layoutResID) { ContentFrame.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, ContentFrame, true); }
        public virtual void SetContentView(View view) { ContentFrame.RemoveAllViews(); ContentFrame.AddView(view); }
        public View FindViewById(int id) => ContentFrame.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void RunOnUiThread(Action action) => UiThread.Run(action);
        public override void StartActivity(Intent intent) => DeviceScreen.Start(intent, this, -1);

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        internal ActionBar(Activity activity) { this.activity = activity; }
        /// <summary>
        /// Sets the activity's Title; Android's ActionBar.SetTitle changes only the bar's shown
        /// title.
        /// </summary>
        public void SetTitle(int resId) => activity.Title = activity.GetString(resId);
        /// <summary>
        /// Empty body here and in the next method, while Android changes what the action bar shows.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => activity.HomeAsUp = showHomeAsUp;

        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
