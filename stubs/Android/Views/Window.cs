// Stand-in of Android.Views.Window and the window/menu types the app uses; MenuInflater fills a
// menu from the app's Resources/menu/NAME.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Content;
using System.Xml.Linq;
using Android.Widget;

namespace Android.Views
{
    [Flags] public enum WindowManagerFlags { DrawsSystemBarBackgrounds = unchecked((int)0x80000000), HardwareAccelerated = 0x1000000, Fullscreen = 0x400, TranslucentStatus = 0x4000000 }
    public enum WindowFeatures { NoTitle = 1 }
    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public class Window : Java.Lang.Object
    {
        readonly Context context;
        public Window(Context context) { this.context = context; }
        FrameLayout decor;
        /// <summary>A dialog's content; an activity's window shows the activity's content frame.</summary>
        public FrameLayout DecorView => context is Android.App.Activity a && this == a.Window ? a.ContentFrame : decor ??= new FrameLayout(context);
        /// <summary>
        /// Ignores the flags; Android's addFlags sets them on the window.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) { }
        /// <summary>
        /// Always returns true here, while Android's requestFeature returns whether the feature is
        /// supported and throws once content has been set.
        /// </summary>
        public bool RequestFeature(WindowFeatures feature) => true;
        public void SetLayout(int width, int height) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
        public View FindViewById(int id) => DecorView.FindViewById(id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsChecked { get; }
        bool IsVisible { get; }
        IMenuItem SetChecked(bool check);
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem GetItem(int index);
    }

    /// <summary>The stand-in's menu (an activity's options menu): items in the order they were added.</summary>
    internal class Menu : Java.Lang.Object, IMenu
    {
        readonly List<IMenuItem> items = new List<IMenuItem>();
        public void Add(int itemId, string title) => items.Add(new MenuItem(itemId, title));
        public void Clear() => items.Clear();
        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, string title) { ItemId = itemId; TitleFormatted = title; }
        public int ItemId { get; }
        public string TitleFormatted { get; }
        public bool IsChecked { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public IMenuItem SetChecked(bool check) { IsChecked = check; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }

        /// <summary>Adds the items of Resources/menu/NAME.xml, ids from the app's Resource.Id.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            XNamespace android = AppResources.AndroidNs;
            // Only each item's id and title are read, so android:visible, checkable and icon are
            // ignored. Items inside submenus land flat in the one menu, unlike Android's inflater.
            foreach (var item in AppResources.Xml("menu/" + AppResources.Name("Menu", menuRes) + ".xml").Root.Descendants("item"))
            {
                var id = (string)item.Attribute(android + "id") ?? "";
                var title = (string)item.Attribute(android + "title") ?? "";
                if (title.StartsWith("@string/")) title = context.GetString(AppResources.Id("String", title.Substring(8)));
                ((Menu)menu).Add(AppResources.Id("Id", id.Substring(id.IndexOf('/') + 1)), title);
            }
        }
    }
}
