// Stand-in of Android.Runtime plus the stand-in's own plumbing: the one UI thread that the device
// owns, and the app's resources (the generated Resource class and the files of src/Resources,
// embedded in the app's assembly as an APK holds them).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Android.Runtime
{

    /// <summary>The one UI thread: work posted here runs in order on the thread that runs the loop.</summary>
    public static class UiThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static int httpInFlight;
        static IDisposable counter;
        static int idleWorkers;
        public static Thread Thread { get; private set; }
        public static bool IsCurrent => Thread == Thread.CurrentThread;

        public static void Post(Action action) => queue.Add(action);

        public static void Run(Action action)
        {
            if (IsCurrent) action(); else Post(action);
        }

        /// <summary>Makes the calling thread the UI thread; awaits in UI code come back to it.</summary>
        public static void Attach()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            counter ??= System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new HttpCounter());
            idleWorkers = BusyWorkers();
        }

        /// <summary>Thread-pool threads at work; more than when the UI thread was attached means the app's background work runs.</summary>
        static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available;
        }

        /// <summary>Runs posted work until nothing is queued or in flight for quietMs, or timeoutMs passes.</summary>
        public static void RunUntilIdle(int quietMs = 300, int timeoutMs = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var quietSince = DateTime.UtcNow;
            var lastWork = quietSince;
            while (DateTime.UtcNow < end)
            {
                if (queue.TryTake(out var action, 10))
                {
                    action();
                    quietSince = lastWork = DateTime.UtcNow;
                }
                else if (httpInFlight > 0 || ThreadPool.PendingWorkItemCount > 0)
                    quietSince = lastWork = DateTime.UtcNow;
                // A worker still busy counts for a few seconds only, so one stuck task can't stall the device.
                else if (BusyWorkers() > idleWorkers && (DateTime.UtcNow - lastWork).TotalMilliseconds < 3000)
                    quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs)
                    return;
            }
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => UiThread.Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        class HttpCounter : IObserver<System.Diagnostics.DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(System.Diagnostics.DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
            }
            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref httpInFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref httpInFlight);
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }

    /// <summary>The app's resources: ids from its generated Resource class, files from its assembly.</summary>
    public static class AppResources
    {
        static Type resource;
        static readonly Dictionary<string, XDocument> files = new Dictionary<string, XDocument>();

        public static Type ResourceClass => resource ??= AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a != typeof(AppResources).Assembly)
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
            .First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);

        /// <summary>The name of a resource id of a kind (Id, Layout, String …), or null.</summary>
        public static string Name(string kind, int id) => ResourceClass.GetNestedType(kind)?.GetFields()
            .FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;

        public static int Id(string kind, string name) => (int)(ResourceClass.GetNestedType(kind)?.GetField(name)?.GetRawConstantValue() ?? 0);

        /// <summary>An XML file of the app's Resources folder, e.g. "layout/Main.xml".</summary>
        public static XDocument Xml(string path)
        {
            lock (files)
            {
                if (files.TryGetValue(path, out var doc)) return doc;
                using var stream = ResourceClass.Assembly.GetManifestResourceStream("Resources/" + path);
                return files[path] = stream == null ? null : XDocument.Load(stream);
            }
        }

        public static Stream Raw(string path) => ResourceClass.Assembly.GetManifestResourceStream("Resources/" + path);

        /// <summary>A value resource (string, color, string-array …) by its id, from values/*.xml.</summary>
        public static XElement Value(string kind, int id)
        {
            var name = Name(kind, id);
            return ResourceClass.Assembly.GetManifestResourceNames().Where(n => n.StartsWith("Resources/values/"))
                .SelectMany(n => Xml(n.Substring("Resources/".Length)).Root.Elements())
                .FirstOrDefault(e => (string)e.Attribute("name") == name);
        }

        public static XNamespace AndroidNs => "http://schemas.android.com/apk/res/android";
    }
}
