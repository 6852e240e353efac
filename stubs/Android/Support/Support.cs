// Stand-in of the Android support libraries v4/v7 that the app calls: ContextCompat, DrawerLayout,
// ActionBarDrawerToggle and NotificationCompat.Builder.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>The colour resource's ARGB value, from values/*.xml.</summary>
        public static int GetColor(Context context, int id)
        {
            var value = AppResources.Value("Color", id)?.Value.Trim();
            return value != null && value.StartsWith("@color/") ? GetColor(context, AppResources.Id("Color", value.Substring(7))) : Color.ParseColor(value);
        }

        /// <summary>
        /// Every id is decoded as a bitmap here, while Android also inflates XML, vector and colour
        /// drawables.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) =>
            new BitmapDrawable(context.Resources, BitmapFactory.DecodeResource(context.Resources, id));
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        // Listeners in the order added; null stands for the DrawerClosed event, added at its first subscription.
        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        EventHandler<DrawerClosedEventArgs> drawerClosed;
        public DrawerLayout(Context context) : base(context) { }

        public event EventHandler<DrawerClosedEventArgs> DrawerClosed
        {
            add { if (drawerClosed == null) listeners.Add(null); drawerClosed += value; }
            remove { drawerClosed -= value; }
        }
        internal bool Opened { get; private set; }
        /// <summary>The drawers: the children after the first (the content), as the layout puts them.</summary>
        List<Android.Views.View> Drawers => Children.Skip(1).ToList();

        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);

        /// <summary>
        /// The gravity is ignored, so every drawer opens at once and listeners get only
        /// OnDrawerOpened. Android opens the drawer at that edge with an animation and also reports
        /// slides and state changes.
        /// </summary>
        public void OpenDrawer(int gravity)
        {
            Opened = true;
            foreach (var drawer in Drawers)
                foreach (var listener in Enumerable.Reverse(listeners).Where(l => l != null).ToList()) listener.OnDrawerOpened(drawer);
        }

        /// <summary>Closes the drawers; each reports it is closed to the listeners, last added first (as Android does).</summary>
        public void CloseDrawers()
        {
            Opened = false;
            foreach (var drawer in Drawers)
                foreach (var listener in Enumerable.Reverse(listeners).ToList())
                    if (listener != null) listener.OnDrawerClosed(drawer);
                    else drawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
        }

        public interface IDrawerListener
        {
            void OnDrawerClosed(Android.Views.View drawerView);
            void OnDrawerOpened(Android.Views.View drawerView);
            void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(Android.Views.View drawerView) { DrawerView = drawerView; }
            public Android.Views.View DrawerView { get; }
        }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout drawerLayout;
        public ActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { this.drawerLayout = drawerLayout; }
        /// <summary>
        /// These callbacks and SyncState do nothing here, while Android's toggle updates its
        /// indicator icon in them.
        /// </summary>
        public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
        public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
        public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
        public void SyncState() { }

        /// <summary>The action bar's home button opens or closes the drawer.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != global::Android.Resource.Id.Home) return false;
            if (drawerLayout.Opened) drawerLayout.CloseDrawers(); else drawerLayout.OpenDrawer((int)GravityFlags.Start);
            return true;
        }
    }
}

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            string title, text;
            public Builder(Context context) { }
            /// <summary>
            /// Setters other than the title and text keep nothing, so Build passes on only those
            /// two.
            /// </summary>
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { this.title = title; return this; }
            public Builder SetContentText(string text) { this.text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Notification Build() => new Notification(title, text);
        }
    }
}
