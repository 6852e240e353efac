// Stand-in of the phone: starts the app's MainLauncher activity on its own thread (the UI thread),
// runs one typed command a line and prints the screen as text (see Phone.Run for the commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Firebase.Messaging;

namespace Device
{
    /// <summary>The phone. Start() and Run() must be called on one thread: it becomes the app's UI thread.</summary>
    public class Phone
    {
        class Problem : Exception { public Problem(string message) : base(message) { } }

        /// <summary>The app's personal folder is HOME/Documents (SpecialFolder.Personal on Linux).</summary>
        public string Home { get; }

        public Phone(string home = null)
        {
            Home = Path.GetFullPath(home ?? Environment.GetEnvironmentVariable("TALTATRA_HOME")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".taltatra-device"));
        }

        /// <summary>Points the app's folder at Home, makes this thread the UI thread, starts the launcher activity; returns the screen.</summary>
        public string Start()
        {
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            UiThread.Attach();
            DeviceScreen.Clear();
            var launcher = Assembly.Load("TaltaTra").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return Do(() => DeviceScreen.Start(new Intent(null, launcher), null, -1));
        }

        /// <summary>Runs one command line, then the app until it is idle; returns any error line and the screen.</summary>
        public string Run(string commandLine)
        {
            var words = (commandLine ?? "").Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var (id, arg) = rest.Split(' ', 2) is var a && a.Length > 1 ? (a[0], a[1]) : (rest, "");
            return Do(words[0] switch
            {
                "" or "screen" => () => { },
                "tap" => () => Tap(rest),
                "type" => () => Find<TextView>(id).Text = arg,
                "enter" => () => Enter(Find<TextView>(id)),
                "pick" => () => Pick(Find<Spinner>(id), Number(arg)),
                "touch" => () => Touch(Find<View>(id), arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)),
                "menu" => () => Menu(rest),
                "button" => () => Button(rest),
                "back" => Back,
                "push" => () => FirebaseMessagingService.Deliver(rest.Split('|', 2) is var p && p.Length == 2 ? new RemoteMessage(p[0], p[1]) : new RemoteMessage(rest, "")),
                "result" => () => Result(rest),
                _ => () => throw new Problem("unknown command " + words[0] + " (tap type enter pick touch menu button back push result screen quit)"),
            });
        }

        string Do(Action action)
        {
            var errors = new StringBuilder();
            try { action(); }
            catch (Exception e) { errors.AppendLine(Report(e)); }
            var watch = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < 20; i++)
            {
                try { UiThread.RunUntilIdle(); }
                catch (Exception e) { errors.AppendLine(Report(e)); continue; }
                // A progress dialog on screen means the app is still working.
                if (!DeviceScreen.Dialogs.Any(d => d is ProgressDialog) || watch.ElapsedMilliseconds > 15000) break;
            }
            // A frame: every visible view draws (custom views learn their size here, as on a phone).
            try { foreach (var v in DeviceScreen.Dialogs.OfType<Dialog>().Select(d => d.Content).Prepend(DeviceScreen.Top?.ContentFrame).Where(r => r != null).SelectMany(Visible).ToList()) v.Draw(new Android.Graphics.Canvas()); }
            catch (Exception e) { errors.AppendLine(Report(e)); }
            return errors + Screen();
        }

        static string Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            if (e is Problem) return "error: " + e.Message;
            Console.Error.WriteLine("crash: " + e);
            return "crash: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
        }

        // ---- the screen

        /// <summary>The screen as text: top activity and its visible views, dialogs, snackbar, toast, notifications, outside intents.</summary>
        public string Screen()
        {
            var s = new StringBuilder();
            var top = DeviceScreen.Top;
            s.AppendLine(top == null ? "(no activity: the app is closed)" : top.GetType().Name + (top.Title != null ? "  \"" + top.Title + "\"" : ""));
            var items = Enumerable.Range(0, top?.OptionsMenu.Size() ?? 0).Select(i => top.OptionsMenu.GetItem(i)).Where(i => i.IsVisible).ToList();
            if (items.Count > 0) s.AppendLine("  menu: " + string.Join(" ", items.Select(i => Name(i.ItemId) + " \"" + i.TitleFormatted + "\"")));
            if (top != null) Print(s, top.ContentFrame, 1, "");
            foreach (var d in DeviceScreen.Dialogs.ToList())
            {
                if (d is ProgressDialog p) { s.AppendLine("progress: " + p.Message); continue; }
                var dialog = d as Dialog;
                var alert = d as AlertDialog;
                s.AppendLine("dialog" + (dialog?.Title != null ? " \"" + dialog.Title + "\"" : "") + (alert?.Message != null ? ": " + alert.Message : "") + (dialog == null ? " " + d.GetType().Name : ""));
                if (dialog != null) Print(s, dialog.Content, 1, "");
                if (alert != null && alert.Buttons.Count > 0) s.AppendLine("  buttons: " + string.Join(" ", alert.Buttons.Keys.Select(k => "[" + k + "]")));
            }
            if (DeviceScreen.Snackbar != null) s.AppendLine("snackbar: " + DeviceScreen.Snackbar);
            if (DeviceScreen.Toast != null) s.AppendLine("toast: " + DeviceScreen.Toast);
            // A toast or snackbar is printed once and then cleared, whereas on a phone it stays up
            // for its duration.
            DeviceScreen.Snackbar = DeviceScreen.Toast = null;
            foreach (var n in DeviceScreen.Notifications.ToList()) s.AppendLine("notification: " + n);
            foreach (var o in DeviceScreen.Outside) s.AppendLine("opens: " + o);
            DeviceScreen.Outside.Clear();
            if (DeviceScreen.Picker != null) s.AppendLine("picker: waiting (result FILE)");
            return s.ToString();
        }

        static string Name(int id) => id == Android.Resource.Id.Home ? "android:home" : AppResources.Name("Id", id);

        static string IdName(View v) => v.Id == -1 ? null : AppResources.Name("Id", v.Id);

        static void Print(StringBuilder s, View v, int depth, string row)
        {
            if (v.Visibility != ViewStates.Visible) return;
            var name = IdName(v);
            var text = Text(v);
            var group = v as ViewGroup;
            if (group == null || v is AdapterView || name != null || text != null)
                s.Append(' ', depth * 2).Append(row).AppendLine((name ?? "-") + "  " + v.GetType().Name + (text == null ? "" : "  " + text));
            else if (row != "") s.Append(' ', depth * 2).AppendLine(row.TrimEnd());
            else depth--;
            for (int i = 0; group != null && i < group.ChildCount; i++)
                Print(s, group.GetChildAt(i), depth + 1, v is AdapterView ? "[" + i + "] " : "");
        }

        static string Text(View v) => v switch
        {
            CompoundButton c => (c.Checked ? "[x] " : "[ ] ") + Quote(c.Text),
            TextView t => Quote(t.Text),
            ImageView i => i.Image != null ? "(image)" : null,
            Spinner sp => sp.SelectedView == null ? null : Visible(sp.SelectedView).OfType<TextView>().Select(t => Quote(t.Text)).FirstOrDefault(),
            _ => null,
        };

        static string Quote(string text) => "\"" + text.Replace("\n", "\\n") + "\"";

        static IEnumerable<View> Visible(View v)
        {
            if (v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            if (v is ViewGroup g) foreach (var c in g.Children.ToList()) foreach (var d in Visible(c)) yield return d;
        }

        // ---- the commands

        /// <summary>A visible view by its path: id, list[N] (row N), list[N]/id …; the top dialog first, then the activity.</summary>
        static T Find<T>(string path) where T : View
        {
            if (path == "") throw new Problem("which view?");
            var roots = new List<View>();
            if (DeviceScreen.Dialogs.LastOrDefault() is Dialog d) roots.Add(d.Content);
            if (DeviceScreen.Top != null) roots.Add(DeviceScreen.Top.ContentFrame);
            foreach (var root in roots)
            {
                View view = root;
                foreach (var part in path.Split('/'))
                {
                    var m = Regex.Match(part, @"^(.+?)(?:\[(\d+)\])?$");
                    var id = AppResources.Id("Id", m.Groups[1].Value);
                    view = id == 0 ? null : Visible(view).FirstOrDefault(v => v.Id == id);
                    if (view != null && m.Groups[2].Success) view = (view as ViewGroup)?.GetChildAt(int.Parse(m.Groups[2].Value));
                    if (view == null) break;
                }
                if (view != null) return view as T ?? throw new Problem(path + " is a " + view.GetType().Name + ", not a " + typeof(T).Name);
            }
            throw new Problem("no view " + path + " on the screen");
        }

        static int Number(string text) => int.TryParse(text, out var n) ? n : throw new Problem("not a number: " + text);

        static void Tap(string path)
        {
            var m = Regex.Match(path, @"^(.*)\[(\d+)\]$");
            if (m.Success && Find<View>(m.Groups[1].Value) is AdapterView list)
            {
                var n = Number(m.Groups[2].Value);
                var row = list.GetChildAt(n) ?? throw new Problem(path + ": no such row");
                // A row with its own click listener takes the tap, as on Android; else the list's ItemClick.
                if (list is Spinner sp) sp.SetSelection(n);
                else if (!row.PerformClick() && !(list is ListView lv && lv.PerformItemClick(n))) throw new Problem(path + " does not react to a tap");
                return;
            }
            if (!Find<View>(path).PerformClick()) throw new Problem(path + " does not react to a tap");
        }

        static void Enter(TextView field)
        {
            field.PerformEditorAction(ImeAction.Done);
            field.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Enter));
        }

        static void Pick(Spinner spinner, int n)
        {
            if (n < 0 || n >= spinner.ChildCount) throw new Problem("no item " + n + " (0.." + (spinner.ChildCount - 1) + ")");
            spinner.SetSelection(n);
        }

        static void Touch(View view, string[] xy)
        {
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                throw new Problem("touch ID X Y");
            // A container's custom view without an id (e.g. a map drawn inside a frame) gets the touch.
            var target = Visible(view).Skip(1).FirstOrDefault(v => IdName(v) == null && v.GetType().Assembly != typeof(View).Assembly) ?? view;
            target.DispatchTouch(new MotionEvent(MotionEventActions.Down, x, y));
            target.DispatchTouch(new MotionEvent(MotionEventActions.Up, x, y));
        }

        static void Menu(string name)
        {
            var id = name == "android:home" ? Android.Resource.Id.Home : AppResources.Id("Id", name);
            var drawer = DeviceScreen.Top == null ? null : Visible(DeviceScreen.Top.ContentFrame).OfType<NavigationView>().FirstOrDefault();
            if (id != 0 && drawer?.Menu.FindItem(id) != null) { drawer.SelectItem(id); return; }
            var item = id == 0 ? null : DeviceScreen.Top?.OptionsMenu.FindItem(id);
            if (item == null || !item.IsVisible) throw new Problem("no menu item " + name);
            // Only the activity's handler is called. On Android, an item the activity does not
            // handle (returns false) then goes on to its fragments' handlers.
            DeviceScreen.Top.OnOptionsItemSelected(item);
        }

        static void Button(string text)
        {
            var alert = DeviceScreen.Dialogs.OfType<AlertDialog>().LastOrDefault(a => a.Buttons.Keys.Any(k => string.Equals(k, text, StringComparison.OrdinalIgnoreCase)))
                ?? throw new Problem("no dialog button " + text);
            alert.Press(alert.Buttons.Keys.First(k => string.Equals(k, text, StringComparison.OrdinalIgnoreCase)));
        }

        static void Back()
        {
            var top = DeviceScreen.Dialogs.LastOrDefault();
            // Dismisses the top dialog whether or not it is cancelable, and without a cancel.
            // Android's back key cancels a cancelable dialog and leaves a non-cancelable one open.
            if (top is Dialog dialog) dialog.Dismiss();
            else if (top != null) DeviceScreen.Dialogs.Remove(top);
            else (DeviceScreen.Top ?? throw new Problem("the app is closed")).OnBackPressed();
        }

        static void Result(string file)
        {
            if (DeviceScreen.Picker is not (object caller, int code)) throw new Problem("no picker is waiting");
            if (!File.Exists(file)) throw new Problem("no file " + file);
            DeviceScreen.Picker = null;
            var data = new Intent { Data = Android.Net.Uri.Parse(Path.GetFullPath(file)) };
            if (caller is Fragment fragment) fragment.OnActivityResult(code, Android.App.Result.Ok, data);
            else typeof(Activity).GetMethod("OnActivityResult", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(caller, new object[] { code, Android.App.Result.Ok, data });
        }

        /// <summary>The console: --home DIR (or TALTATRA_HOME) is the phone's home folder.</summary>
        public static void Main(string[] args)
        {
            var at = Array.IndexOf(args, "--home");
            var phone = new Phone(at >= 0 && at + 1 < args.Length ? args[at + 1] : null);
            // The app's own console output goes to stderr; stdout shows the screen.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            screen.Write(phone.Start());
            while (true)
            {
                screen.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line.Trim() == "quit") break;
                if (Console.IsInputRedirected) screen.WriteLine(line);
                screen.Write(phone.Run(line));
            }
            screen.WriteLine();
        }
    }
}
