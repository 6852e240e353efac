// Stand-in of Android.Support.Design.Widget: Snackbar (shown on the stand-in's screen),
// NavigationView (header and menu read from its layout element) and TextInputLayout.
using System;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthLong = 0;
        static Snackbar shown;
        string text;

        Snackbar(View parent, string text) { View = new FrameLayout(parent.Context); this.text = text; }

        public View View { get; }

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text);
        public Snackbar SetText(string text) { this.text = text; return this; }
        public Snackbar SetActionTextColor(int color) => this;

        /// <summary>
        /// Unlike Android, the snackbar never times out, since Make ignores the duration, so its
        /// text stays until Dismiss or the next Show.
        /// </summary>
        public void Show() { shown = this; DeviceScreen.Snackbar = text; }

        public void Dismiss()
        {
            if (shown != this) return;
            shown = null;
            DeviceScreen.Snackbar = null;
        }
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
    }

    /// <summary>The drawer: its header (layout attribute headerLayout="@layout/…") is its child, its menu (menu="@menu/…") its items.</summary>
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public IMenu Menu { get; } = new Menu();

        public View GetHeaderView(int index) => GetChildAt(index);

        public void SetCheckedItem(int id)
        {
            for (int i = 0; i < Menu.Size(); i++) Menu.GetItem(i).SetChecked(Menu.GetItem(i).ItemId == id);
        }

        /// <summary>A tap on the menu item with this id; a handled selection checks the item.</summary>
        public void SelectItem(int id)
        {
            var item = Menu.FindItem(id) ?? throw new ArgumentException("no menu item " + id);
            var e = new NavigationItemSelectedEventArgs(true, item);
            NavigationItemSelected?.Invoke(this, e);
            if (e.Handled) SetCheckedItem(id);
        }

        protected internal override void Inflated(XElement element)
        {
            base.Inflated(element);
            var header = (string)element.Attribute("headerLayout");
            if (header != null) LayoutInflater.From(Context).Inflate(AppResources.Id("Layout", header.Substring(header.IndexOf('/') + 1)), this, true);
            var menu = (string)element.Attribute("menu");
            if (menu != null) new MenuInflater(Context).Inflate(AppResources.Id("Menu", menu.Substring(menu.IndexOf('/') + 1)), Menu);
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}
