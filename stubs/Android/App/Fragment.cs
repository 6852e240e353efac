// Stand-in of Android.App.Fragment, FragmentManager and FragmentTransaction: a committed
// transaction adds or replaces the fragment's OnCreateView result in its container.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public FragmentManager FragmentManager => Activity?.FragmentManager;
        public Android.Content.Res.Resources Resources => Activity.Resources;
        public string GetString(int resId) => Activity.GetString(resId);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        // As on Android, the result comes back to this fragment's OnActivityResult, not the activity's.
        public void StartActivityForResult(Intent intent, int requestCode) => DeviceScreen.Start(intent, Activity, requestCode, this);

        /// <summary>Runs the fragment's lifecycle up to resumed and returns its view.</summary>
        internal View Attach(Activity activity, ViewGroup container)
        {
            Activity = activity;
            OnCreate(null);
            View = OnCreateView(activity.LayoutInflater, container, null);
            if (View != null) OnViewCreated(View, null);
            OnActivityCreated(null);
            OnStart();
            OnResume();
            return View;
        }

        internal void Detach()
        {
            OnPause(); OnStop(); OnDestroyView(); OnDestroy();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity activity;
        internal readonly Dictionary<int, Fragment> shown = new Dictionary<int, Fragment>();
        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        internal FragmentManager Manager => manager;
        readonly List<Action> steps = new List<Action>();
        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Step(() => Put(containerViewId, fragment, false));
        /// <summary>
        /// The tag is dropped here and in Replace, unlike Android, which records it on the
        /// fragment.
        /// </summary>
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Add(containerViewId, fragment);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Step(() => Put(containerViewId, fragment, true));
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Replace(containerViewId, fragment);
        public FragmentTransaction Remove(Fragment fragment) => Step(() =>
        {
            foreach (var pair in new Dictionary<int, Fragment>(manager.shown))
                if (pair.Value == fragment) { manager.shown.Remove(pair.Key); (fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View); fragment.Detach(); }
        });
        /// <summary>
        /// No animation runs in this stub; Android plays the given enter and exit animations.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

        /// <summary>
        /// Always returns 0; Android returns a negative number unless the transaction was added to
        /// the back stack.
        /// </summary>
        public int Commit() { UiThread.Post(() => steps.ForEach(s => s())); return 0; }

        FragmentTransaction Step(Action step) { steps.Add(step); return this; }

        void Put(int containerViewId, Fragment fragment, bool replace)
        {
            var container = manager.activity.FindViewById<ViewGroup>(containerViewId)
                ?? throw new InvalidOperationException("no container " + AppResources.Name("Id", containerViewId));
            if (replace)
            {
                if (manager.shown.TryGetValue(containerViewId, out var old)) old.Detach();
                container.RemoveAllViews();
            }
            // Each container keeps one fragment here, so a second Add to it drops the first from
            // the record (a later Remove skips it), while Android keeps both.
            manager.shown[containerViewId] = fragment;
            var view = fragment.Attach(manager.activity, container);
            if (view != null) container.AddView(view);
        }
    }
}
