// Stand-in of Android.Views.View and ViewGroup: a view holds its properties and raises its events;
// nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }
        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        /// <summary>
        /// Android gives the laid-out size, which is 0 before layout. Here a fixed layout size
        /// wins, then the measured size, and otherwise the full 1080 or 1920.
        /// </summary>
        public virtual int Width => LayoutParameters?.Width >= 0 ? LayoutParameters.Width : MeasuredWidth > 0 ? MeasuredWidth : 1080;
        public virtual int Height => LayoutParameters?.Height >= 0 ? LayoutParameters.Height : MeasuredHeight > 0 ? MeasuredHeight : 1920;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public bool Selected { get; set; }
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<KeyEventArgs> KeyPress;
        IOnClickListener clickListener;

        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }

        public bool PerformClick()
        {
            // Unlike Android's performClick, a disabled view refuses the click here. Also, Click
            // and a set listener both run, where in Android they share one listener slot.
            if (!Enabled || (Click == null && clickListener == null)) return false;
            Click?.Invoke(this, EventArgs.Empty);
            clickListener?.OnClick(this);
            return true;
        }

        public void SetOnClickListener(IOnClickListener l) => clickListener = l;

        /// <summary>A key on this view (the device's Enter): raises KeyPress.</summary>
        public bool DispatchKeyEvent(KeyEvent e)
        {
            if (KeyPress == null) return false;
            var args = new KeyEventArgs(true, e.KeyCode, e);
            KeyPress(this, args);
            return args.Handled;
        }

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }

        /// <summary>Measures as Android does in short: an exact spec wins, else the content's size
        /// (children stacked in a LinearLayout's direction, overlaid otherwise) plus padding.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var (w, h) = MeasureContent(widthMeasureSpec, heightMeasureSpec);
            MeasuredWidth = Resolve(widthMeasureSpec, w + PaddingLeft + PaddingRight);
            MeasuredHeight = Resolve(heightMeasureSpec, h + PaddingTop + PaddingBottom);
        }

        static int Resolve(int spec, int content) => MeasureSpec.GetMode(spec) switch
        {
            MeasureSpecMode.Exactly => MeasureSpec.GetSize(spec),
            MeasureSpecMode.AtMost => Math.Min(content, MeasureSpec.GetSize(spec)),
            _ => content,
        };

        internal virtual (int width, int height) MeasureContent(int widthMeasureSpec, int heightMeasureSpec) => (0, 0);

        public bool DispatchTouch(MotionEvent e)
        {
            // The handler's Handled value is ignored and true is returned. In Android, a touch
            // listener that answers false lets OnTouchEvent run.
            if (Touch != null) { Touch(this, new TouchEventArgs(true, e)); return true; }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        public virtual View FindViewById(int id) => Id == id ? this : null;

        /// <summary>Reads the attributes of its layout element (the inflater calls it).</summary>
        protected internal virtual void Inflated(System.Xml.Linq.XElement element) { }

        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }
        /// <summary>
        /// Only OnDraw runs, while Android's draw also paints the background and the children.
        /// </summary>
        public void Draw(Android.Graphics.Canvas canvas) => OnDraw(canvas);
        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint) { }
        public void Invalidate() { }
        public bool Post(Action action) { UiThread.Post(action); return true; }
        /// <summary>
        /// These leave Background unchanged, where Android replaces it with the colour or the
        /// resource's drawable.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public void SetBackgroundResource(int resid) { }

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }

        public interface IOnClickListener { void OnClick(View v); }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public interface IViewParent { }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public IReadOnlyList<View> Children => children;

        public virtual void AddView(View child) => AddView(child, children.Count);
        public void AddView(View child, ViewGroup.LayoutParams lp) { child.LayoutParameters = lp; AddView(child); }
        public virtual void AddView(View child, int index)
        {
            // Android throws when the child already has a parent, while this stub moves the child
            // instead.
            if (child.Parent is ViewGroup old) old.RemoveView(child);
            children.Insert(index < 0 ? children.Count : index, child);
            child.Parent = this;
        }
        public virtual void RemoveView(View child) { if (children.Remove(child)) child.Parent = null; }
        public virtual void RemoveAllViews() { foreach (var c in children.ToList()) RemoveView(c); }

        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }

        /// <summary>Children measured by their layout sizes, stacked along StackedAxis (LinearLayout's).</summary>
        internal override (int width, int height) MeasureContent(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = 0, h = 0;
            foreach (var c in children.Where(c => c.Visibility != ViewStates.Gone))
            {
                var lp = c.LayoutParameters;
                var m = lp as MarginLayoutParams;
                // Spec measures wrap_content, and match_parent under a non-exact parent,
                // unspecified. Android bounds these AtMost by the parent's size less padding.
                c.Measure(Spec(widthMeasureSpec, PaddingLeft + PaddingRight, lp?.Width ?? LayoutParams.WrapContent),
                          Spec(heightMeasureSpec, PaddingTop + PaddingBottom, lp?.Height ?? LayoutParams.WrapContent));
                int cw = c.MeasuredWidth + (m == null ? 0 : m.LeftMargin + m.RightMargin), ch = c.MeasuredHeight + (m == null ? 0 : m.TopMargin + m.BottomMargin);
                w = StackedAxis == 0 ? w + cw : Math.Max(w, cw);
                h = StackedAxis == 1 ? h + ch : Math.Max(h, ch);
            }
            return (w, h);
        }

        /// <summary>A child's spec: its own size, or its parent's for match_parent in an exact parent.</summary>
        static int Spec(int parentSpec, int padding, int size) =>
            size >= 0 ? MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly)
            : size == LayoutParams.MatchParent && MeasureSpec.GetMode(parentSpec) == MeasureSpecMode.Exactly ? MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(parentSpec) - padding), MeasureSpecMode.Exactly)
            : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

        /// <summary>0 when children sit side by side, 1 when stacked, -1 when overlaid.</summary>
        internal virtual int StackedAxis => -1;

        /// <summary>Made by the inflater for a child of this group (each layout returns its own kind).</summary>
        public virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Mask = 255, Pointer1Down = 5, PointerDown = 5, PointerUp = 6, PointerIndexMask = 65280, PointerIndexShift = 8 }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    public class ViewTreeObserver : Java.Lang.Object { }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; x0 = x; y0 = y; }
        readonly float x0, y0;
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action;
        /// <summary>
        /// Only one pointer exists, so any index gives the same coordinates, while Android throws
        /// for an index out of range.
        /// </summary>
        public int PointerCount => 1;
        public float GetX() => x0;
        public float GetY() => y0;
        public float GetX(int pointer) => x0;
        public float GetY(int pointer) => y0;
        public int GetPointerId(int pointerIndex) => 0;
        public int FindPointerIndex(int pointerId) => pointerId == 0 ? 0 : -1;
    }
}
