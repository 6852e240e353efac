using System;
using System.IO;
using Device;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The app as a person uses it: the backend stand-in on a free loopback port with fresh data,
    /// and the device started in-process on this thread. The app keeps static state and its
    /// folder is fixed for the process, so sessions run one at a time and each clears the folder.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        static readonly string home = Path.Combine(Path.GetTempPath(), "taltatra-tests-" + Environment.ProcessId);
        public BackendServer Server { get; }
        public Phone Phone { get; } = new Phone(home);
        public string Screen { get; private set; }

        public AppSession()
        {
            Server = BackendServer.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("TALTATRA_SERVER", Server.Url);
            if (Directory.Exists(home)) Directory.Delete(home, true);
            Screen = Phone.Start();
        }

        /// <summary>Runs the commands in order and returns the last screen.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen = Phone.Run(command);
                Assert.False(Screen.StartsWith("crash:") || Screen.StartsWith("error:"), command + "\n" + Screen);
            }
            return Screen;
        }

        /// <summary>Restarts the app on the same device folder, as a second start of the phone.</summary>
        public string Restart() => Screen = Phone.Start();

        public string SignIn(string email, string password)
        {
            Run("type username " + email, "type password " + password, "tap button_login");
            // The splash stays until every loader has answered; a person waits for it.
            for (int i = 0; i < 20 && Screen.TrimStart().StartsWith("SplashEventImage"); i++) Run("screen");
            return Screen;
        }

        public void Dispose() => Server.Dispose();
    }
}
