/*
 * Exercises the start-up flows of the app session: sign-in and its refusals, remember-me across
 * restarts, password restore, registration and the developer toast switch. Each test builds its
 * own AppSession, feeds it scripted taps and typing, and asserts on the rendered screen text and,
 * where a value must last, on the server accounts or the application's static flags.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInLoadsEverythingAndShowsTheUserInTheDrawer()
        {
            using var app = new AppSession();

            var screen = app.SignIn("ana@example.com", "ana123");

            // A successful sign-in must lead with the main screen, and the drawer must show the
            // account's email and name.
            Assert.StartsWith("MainScreen", screen.TrimStart());
            Assert.Matches("email +TextView +\"ana@example.com\"", screen);
            Assert.Matches("name +TextView +\"Ana\"", screen);
            // An event title on screen shows that sign-in also loaded data beyond the account
            // itself.
            Assert.Contains("Open Networking Days", screen);
        }

        [Fact]
        public void SignInRefusesAnEmptyFieldAndAWrongPassword()
        {
            using var app = new AppSession();

            // Only the username is typed, so the empty password alone triggers the refusal.
            Assert.Contains("snackbar: You need to put a user and a password", app.Run("type username ana@example.com", "tap button_login"));
            var screen = app.SignIn("ana@example.com", "wrong");

            // A wrong password leaves the login screen in front.
            Assert.StartsWith("MainActivity", screen.TrimStart());
            Assert.Contains("snackbar: Email and/ors password failed.", screen);
        }

        [Fact]
        public void RememberMeSignsInByItselfOnTheNextStart()
        {
            using var app = new AppSession();
            app.Run("type username ben@example.com", "type password ben123", "tap rememberMeCheckBox", "tap button_login");

            // No SignIn call follows the restart; the saved login alone must reach the main
            // screen.
            var screen = app.Restart();

            Assert.StartsWith("MainScreen", screen.TrimStart());
            Assert.Matches("email +TextView +\"ben@example.com\"", screen);
        }

        [Fact]
        public void AStaleSavedLoginIsRefusedAndForgotten()
        {
            using var app = new AppSession();
            app.Run("type username ben@example.com", "type password ben123", "tap rememberMeCheckBox", "tap button_login");
            // Changing the password on the server makes the saved credentials stale.
            lock (app.Server) app.Server.Accounts["ben@example.com"].Password = "changed";
            // A new start of the phone is a new process: no activity is current yet.
            TaltaTra.Application.CurrentActivity = null;

            var screen = app.Restart();

            Assert.StartsWith("MainActivity", screen.TrimStart());
            Assert.Contains("snackbar: Email and/ors password failed.", screen);
            // A second restart shows no snackbar, so the stale login was forgotten and no
            // automatic sign-in is tried.
            Assert.DoesNotContain("snackbar", app.Restart());
        }

        [Fact]
        public void RestorePasswordSendsTheEmailForAKnownAddress()
        {
            using var app = new AppSession();

            var screen = app.Run("tap restorePasswordButton", "type editTextEmail ben@example.com", "tap buttonDoneRestorePassword");

            Assert.Contains("dialog: An email has sent to you.", screen);
        }

        [Fact]
        public void RestorePasswordRefusesAnUnknownAddress()
        {
            using var app = new AppSession();

            var screen = app.Run("tap restorePasswordButton", "type editTextEmail nobody@example.com", "tap buttonDoneRestorePassword");

            Assert.Contains("dialog: The email is not in our database", screen);
        }

        [Fact]
        public void RestorePasswordWithTheServerOutOfReachSaysSo()
        {
            using var app = new AppSession();
            Environment.SetEnvironmentVariable("TALTATRA_SERVER", "http://127.0.0.1:9");

            var screen = app.Run("tap restorePasswordButton", "type editTextEmail ben@example.com", "tap buttonDoneRestorePassword");

            // No progress indicator may be left on screen after the failed request.
            Assert.DoesNotContain("progress:", screen);
            Assert.Contains("snackbar: Could not connect to the server", screen);
        }

        [Fact]
        public void RegisterCreatesAnAccountThatSignsIn()
        {
            using var app = new AppSession();
            // Console output is captured during registration so the test can check that the
            // password is never written to it.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            string screen;
            try
            {
                screen = app.Run("tap registerButton", "type registerEmail eva@example.com", "type registerPassword eva123",
                    "type registerName Eva", "type registerLastname Diaz", "type registerProfessionSince 2019", "tap registerSendButton");
            }
            finally { Console.SetOut(console); }

            Assert.Contains("toast: Account created", screen);
            Assert.DoesNotContain("eva123", log.ToString());
            // The typed year reaches the server profile as an integer.
            lock (app.Server) Assert.Equal(2019, (int)app.Server.Accounts["eva@example.com"].Profile["professionSince"]);
            // The new account must sign in with its own password and show its name in the drawer.
            Assert.Matches("name +TextView +\"Eva\"", app.SignIn("eva@example.com", "eva123"));
        }

        [Fact]
        public void RegisterRefusesATakenEmail()
        {
            using var app = new AppSession();

            var screen = app.Run("tap registerButton", "type registerEmail ana@example.com", "type registerPassword other",
                "type registerName Eva", "type registerLastname Diaz", "tap registerSendButton");

            Assert.Contains("toast: This email is already registered", screen);
            // The refused registration must not overwrite the existing account's password.
            lock (app.Server) Assert.Equal("ana123", app.Server.Accounts["ana@example.com"].Password);
        }

        [Fact]
        public void DeveloperToastsSwitchTogglesTheFlag()
        {
            using var app = new AppSession();

            Assert.Contains("snackbar: ActivityToasts are On", app.Run("tap activityToastSwitch"));
            // The switch sets a static flag that is read directly; a second tap must turn it back
            // off.
            Assert.True(TaltaTra.Application.DeveloperOptions.activityToasts);
            var screen = app.Run("tap activityToastSwitch");

            Assert.Contains("snackbar: ActivityToasts are Of", screen);
            Assert.False(TaltaTra.Application.DeveloperOptions.activityToasts);
        }
    }
}
