// Stand-in of Android.Widget's plain views: they hold their text, state and children and raise
// their events; nothing is drawn.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context) { }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public virtual string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                // Raised only when the text actually changes, while Android's setText notifies its
                // watchers on every call, even with the same text.
                if (old != text) TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text));
            }
        }
        public string Hint { get; set; }
        public void SetText(string value, BufferType type) => Text = value;
        public void SetText(int resId) => Text = Context.GetString(resId);
        public void SetTextColor(Android.Graphics.Color color) { }
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = Android.Util.TypedValue.ApplyDimension(unit, size, Context.Resources.DisplayMetrics);
        public float TextSize { get; set; }
        /// <summary>
        /// Replaces the layout parameters, whereas Android's TextView.setHeight leaves them alone
        /// and fixes the view's minimum and maximum height.
        /// </summary>
        public void SetHeight(int pixels) => LayoutParameters = new ViewGroup.LayoutParams(LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent, pixels);

        /// <summary>Its text's lines at its text size.</summary>
        internal override (int width, int height) MeasureContent(int widthMeasureSpec, int heightMeasureSpec)
        {
            var lines = (Text ?? "").Split('\n');
            var size = TextSize > 0 ? TextSize : 42;
            // Approximates the size: each character is half the text size wide, and each line is
            // 1.2 text sizes tall. Android instead measures the glyphs with the text paint.
            return ((int)(lines.Max(l => l.Length) * size / 2), (int)(lines.Length * size * 1.2f));
        }

        /// <summary>The keyboard's action key (Enter / Done) on this field.</summary>
        public bool PerformEditorAction(Android.Views.InputMethods.ImeAction action)
        {
            if (EditorAction == null) return false;
            EditorAction(this, new EditorActionEventArgs(false, action, null));
            return true;
        }

        protected internal override void Inflated(XElement element)
        {
            var value = (string)element.Attribute(AppResources.AndroidNs + "text");
            text = value != null && value.StartsWith("@string/") ? Context.GetString(AppResources.Id("String", value.Substring(8))) : value ?? "";
            Hint = (string)element.Attribute(AppResources.AndroidNs + "hint");
        }

        public enum BufferType { Normal, Spannable, Editable }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { Click += (s, e) => Checked = !Checked; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public bool Checked
        {
            get => isChecked;
            set { if (isChecked == value) return; isChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    public class Switch : CompoundButton { public Switch(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context) { }
        /// <summary>What the view shows (a bitmap, drawable or resource), for the screen.</summary>
        public object Image { get; private set; }
        public void SetImageBitmap(Android.Graphics.Bitmap bm) => Image = bm;
        public void SetImageResource(int resId) => Image = resId;
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context) { }
        public Orientation Orientation { get; set; }
        internal override int StackedAxis => (int)Orientation;
        protected internal override void Inflated(XElement element) =>
            Orientation = (string)element.Attribute(AppResources.AndroidNs + "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// Rules are dropped here, so they never place a child, whereas Android's
            /// RelativeLayout positions children by them.
            /// </summary>
            public void AddRule(LayoutRules verb) { }
            public void AddRule(LayoutRules verb, int subject) { }
        }
    }

    public enum LayoutRules { CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, AlignParentTop = 10, AlignParentBottom = 12, Below = 3, RightOf = 1 }


    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// The duration is ignored.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void SetText(string s) => text = s;
        public void Show() => Android.App.DeviceScreen.Toast = text;
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context) { }
    }

    /// <summary>A spinner's drop-down list (Spinner keeps one as mPopup, as Android's does).</summary>
    public class ListPopupWindow : Java.Lang.Object
    {
        public ListPopupWindow(Context context) { }
        public int Height { get; set; } = ViewGroup.LayoutParams.WrapContent;
        /// <summary>
        /// Ignored, like the context argument of the constructor.
        /// </summary>
        public void SetDropDownGravity(GravityFlags gravity) { }
    }
}
