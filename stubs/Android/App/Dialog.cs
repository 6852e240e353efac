// Stand-in of Android.App's dialogs: Dialog, DialogFragment, AlertDialog and ProgressDialog. A
// shown dialog is put on the screen (DeviceScreen.Dialogs) until it is dismissed.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, Input = 3 }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) { Context = context; Window = new Window(context); }
        public Context Context { get; }
        public Window Window { get; }
        public View Content => Window.DecorView;
        public string Title { get; private set; }
        public bool IsShowing => DeviceScreen.Dialogs.Contains(this);

        public void SetContentView(int layoutResID) { Window.DecorView.RemoveAllViews(); Context.LayoutInflater.Inflate(layoutResID, Window.DecorView, true); }
        public void SetContentView(View view) { Window.DecorView.RemoveAllViews(); Window.DecorView.AddView(view); }
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById(id) as T;
        public void SetTitle(string title) => Title = title;
        /// <summary>
        /// Empty body: Android's flag decides whether back or an outside touch cancels the dialog,
        /// but this stub has no such cancel.
        /// </summary>
        public void SetCancelable(bool flag) { }
        public virtual void Show() { if (!IsShowing) DeviceScreen.Dialogs.Add(this); }
        // As on Android, a dismiss from another thread is done on the UI thread.
        public virtual void Dismiss() => UiThread.Run(() => { if (DeviceScreen.Dialogs.Remove(this)) dismissed?.Invoke(this); });
        /// <summary>Told when the dialog leaves the screen, however it is dismissed (its DialogFragment's OnDismiss).</summary>
        internal Action<IDialogInterface> dismissed;
        /// <summary>
        /// Android's Hide only hides the window and keeps the dialog for a later Show; here it
        /// leaves the screen and tells the dismiss handler.
        /// </summary>
        public void Hide() => Dismiss();
        public void Cancel() => Dismiss();
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public void SetStyle(DialogFragmentStyle style, int theme) { }
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag) => Show(manager.activity);
        /// <summary>
        /// The tag is ignored, and the dialog shows at once; Android commits the transaction later
        /// and returns its back stack id.
        /// </summary>
        public int Show(FragmentTransaction transaction, string tag) { Show(transaction.Manager.activity); return 0; }

        void Show(Activity activity)
        {
            Activity = activity;
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            Dialog.dismissed = OnDismiss;
            View = OnCreateView(activity.LayoutInflater, Dialog.Window.DecorView, null);
            if (View != null) { Dialog.SetContentView(View); OnViewCreated(View, null); }
            OnActivityCreated(null);
            OnStart();
            OnResume();
            Dialog.Show();
        }

        public virtual void OnDismiss(IDialogInterface dialog) { }

        public virtual void Dismiss() => UiThread.Run(() =>
        {
            Dialog?.Dismiss();
            Detach();
        });
    }

    public class AlertDialog : Dialog
    {
        internal AlertDialog(Context context) : base(context) { }
        public string Message { get; protected set; }
        public void SetMessage(string message) => Message = message;
        /// <summary>The dialog's buttons, by their text, as the device presses them.</summary>
        public Dictionary<string, EventHandler<DialogClickEventArgs>> Buttons { get; } = new Dictionary<string, EventHandler<DialogClickEventArgs>>();

        public void Press(string text)
        {
            var handler = Buttons[text];
            Dismiss();
            // Which is always -1 here; on Android a negative button reports -2, and only the
            // positive one reports -1.
            handler?.Invoke(this, new DialogClickEventArgs(-1));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }
            public Builder(Context context, int theme) : this(context) { }
            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) => this;
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons[text] = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons[text] = handler; return this; }
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public void SetProgressStyle(ProgressDialogStyle style) { }
    }
}
