// Stand-in of Android.Widget's adapters and adapter views: an adapter view's rows are the views its
// adapter's GetView gives, rebuilt on NotifyDataSetChanged; the device raises ItemClick/ItemSelected.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        event EventHandler DataSetChanged;
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        public event EventHandler DataSetChanged;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    public class ArrayAdapter : BaseAdapter
    {
        protected readonly List<object> items;
        readonly Context context;
        readonly int resource;
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) { this.context = context; this.resource = resource; items = objects.Cast<object>().ToList(); }
        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, AppResources.Value("Array", textArrayResId).Elements().Select(e => e.Value).ToList());
        /// <summary>
        /// Ignored, while Android's ArrayAdapter inflates this layout for the spinner's drop-down
        /// rows.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => items[position].ToString();
        public override long GetItemId(int position) => position;
        /// <summary>
        /// Always builds a fresh TextView, ignoring convertView. The layout resource is only used
        /// as the view's Id, whereas Android's ArrayAdapter inflates that layout, reuses
        /// convertView and puts the text in its TextView.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) =>
            new TextView(context) { Text = items[position].ToString(), Id = resource };
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects) { }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T adapter;
        public AdapterView(Context context) : base(context) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public virtual T Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) adapter.DataSetChanged -= Changed;
                adapter = value;
                if (adapter != null) adapter.DataSetChanged += Changed;
                Refresh();
            }
        }

        // A change told from another thread is laid out later on the UI thread, as on Android.
        void Changed(object sender, EventArgs e) { if (UiThread.Thread == null || UiThread.IsCurrent) Refresh(); else UiThread.Post(() => { if (sender == adapter) Refresh(); }); }

        /// <summary>Rebuilds the rows from the adapter.</summary>
        protected virtual void Refresh()
        {
            var old = Children.ToList();
            RemoveAllViews();
            // Every row is built at once, while Android's ListView builds only the rows that fit
            // on screen. A row's convertView is the old child at the same index.
            for (int i = 0; adapter != null && i < adapter.Count; i++)
                AddView(adapter.GetView(i, i < old.Count ? old[i] : null, this));
        }

        public bool PerformItemClick(int position)
        {
            if (ItemClick == null) return false;
            // Both the position and the id are the position, whereas an Android ListView's own
            // click passes the adapter's GetItemId for that position.
            ItemClick(this, new ItemClickEventArgs(this, GetChildAt(position), position, position));
            return true;
        }
    }

    public class ListView : AdapterView<IListAdapter>
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context) { }
    }

    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context) { mPopup = new ListPopupWindow(context); }
        public Spinner(Context context, IAttributeSet attrs) : this(context) { }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public int SelectedItemPosition { get; private set; } = -1;
        public View SelectedView => GetChildAt(SelectedItemPosition);
        public Java.Lang.Object SelectedItem => SelectedItemPosition < 0 ? null : Adapter?.GetItem(SelectedItemPosition);
        readonly ListPopupWindow mPopup;
        int notified = -1;

        /// <summary>A new adapter starts at item 0 and raises ItemSelected again, as Android's setAdapter does.</summary>
        public override ISpinnerAdapter Adapter { get => base.Adapter; set { SelectedItemPosition = notified = -1; base.Adapter = value; } }

        /// <summary>Selects an item; ItemSelected is posted, as Android does on its next layout, and raised only if
        /// the selection changed and the spinner is on the screen (a view removed before its layout never reports).</summary>
        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            UiThread.Post(() =>
            {
                var root = RootView;
                if (SelectedItemPosition == notified || SelectedItemPosition < 0 || SelectedItemPosition >= ChildCount
                    || !Android.App.DeviceScreen.Activities.Any(a => a.ContentFrame == root) && !Android.App.DeviceScreen.Dialogs.OfType<Android.App.Dialog>().Any(d => d.Content == root)) return;
                notified = SelectedItemPosition;
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, SelectedView, notified, notified));
            });
        }

        protected override void Refresh()
        {
            base.Refresh();
            if (ChildCount == 0) SelectedItemPosition = notified = -1;
            else if (SelectedItemPosition < 0 || SelectedItemPosition >= ChildCount) SetSelection(0);
        }
    }
}
