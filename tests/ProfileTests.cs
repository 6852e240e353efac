/*
 * Drives the profile screen through an in-process app session and checks each change in three
 * places: the text the session renders, the account held by the test server, and the one row in
 * the phone's local SQLite file. Section edits, a picked picture, storing and updating a profile
 * row, and a password change are each followed through a save and, where it matters, a restart
 * with a fresh sign-in. Server state is read only inside lock(app.Server), and the local row is
 * read through Saved.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Opens the phone's UserFile.db under its Documents folder and returns its profile row;
        /// Single throws unless exactly one row exists, so every caller also asserts that saving
        /// never adds a second row.
        /// </summary>
        static DataClasses.UserProfile Saved(AppSession app)
        {
            using var db = new SQLite.SQLiteConnection(Path.Combine(app.Phone.Home, "Documents", "UserFile.db"));
            return db.Table<DataClasses.UserProfile>().Single();
        }

        [Fact]
        public void EachEditButtonOpensItsSectionAndTheSaveItemStoresTheProfile()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            app.Run("menu profile");
            // button, field, value it shows pre-filled, new value, the view that shows it
            var sections = new[]
            {
                ("Basic_Info", "editName_text", "Ana", "Anita", "nameView"),
                ("Profession", "editProfessionName_text", "Event manager", "Producer", "professionView"),
                ("Work_Experience", "editWEName1_text", "Planner", "Organiser", "wExpName_1View"),
                ("Academic_Experience", "editAEName1_text", "Business", "Economics", "acExpName_1View"),
                ("Languages", "editLanguage3_text", "", "German", "language_3View"),
                ("Achievements", "editAchievement1_text", "Best stand 2029", "Top speaker", "achievement1_View"),
                ("Skills", "editSkill1_text", "Planning", "Budgets", "skill_1View"),
            };
            foreach (var (button, field, old, value, view) in sections)
            {
                // Tapping a section's edit button opens it with the current value pre-filled, e.g.
                // the pattern editProfessionName_text +EditText +"Event manager"; values are not
                // escaped, so they are read as regular expressions, and an empty old value matches
                // an empty field.
                Assert.Matches(field + " +EditText +\"" + old + "\"", app.Run("tap button_Edit_" + button));
                // Tapping the same edit button a second time, after typing, closes the section and
                // must show the new value in its read-only view.
                Assert.Matches(view + " +TextView +\"" + value + "\"", app.Run("type " + field + " " + value, "tap button_Edit_" + button));
            }

            Assert.Contains("snackbar: Profile Saved on cloud!", app.Run("menu save_layout"));
            lock (app.Server)
            {
                var profile = app.Server.Accounts["ana@example.com"].Profile;
                // Server keys follow the order of the sections array; the achievement view maps to
                // the server key merit_1, not to a name matching its view.
                Assert.Equal(new[] { "Anita", "Producer", "Organiser", "Economics", "German", "Top speaker", "Budgets" },
                    new[] { "name", "profession", "wExpName_1", "acExpName_1", "language_3", "merit_1", "skill_1" }.Select(k => (string)profile[k]));
                // The token kept in the local row must equal the server's current profile token.
                Assert.Equal(app.Server.Accounts["ana@example.com"].ProfileToken, Saved(app).tokenProfile);
            }
            // The local row is read outside the lock because it lives on the phone, not on the
            // server.
            Assert.Equal("Budgets", Saved(app).skill_1);

            // After a restart and a fresh sign-in, the edited values must still show, including
            // the language slot that started empty.
            app.Restart();
            app.SignIn("ana@example.com", "ana123");
            var screen = app.Run("menu profile");
            Assert.Matches("nameView +TextView +\"Anita\"", screen);
            Assert.Matches("language_3View +TextView +\"German\"", screen);
        }

        [Fact]
        public void APickedPictureIsHandedToTheProfileAndSaved()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            // Tapping the hexagon image leaves an image picker waiting for a result.
            Assert.Contains("picker: waiting", app.Run("menu profile", "tap imageHexagonLayout"));

            // A 1x2 PNG (the account's own picture is 1x1).
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAACCAAAAAC86un7AAAADElEQVR42mNgYPgPAAEDAQA2dBFAAAAAAElFTkSuQmCC");
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, png);
                // The result command hands the temp file to the waiting picker before the save.
                var screen = app.Run("result " + file, "menu save_layout");
                Assert.DoesNotContain("picker:", screen);
                // The parentheses are escaped so that (image) is matched as literal text.
                Assert.Matches("image_layout +ImageView +\\(image\\)", screen);
                Assert.Contains("snackbar: Profile Saved on cloud!", screen);
            }
            finally { File.Delete(file); }
            // Both the server and the local row must hold the picture as the Base64 text of the
            // exact bytes written.
            lock (app.Server) Assert.Equal(Convert.ToBase64String(png), (string)app.Server.Accounts["ana@example.com"].Profile["imageUrl"]);
            Assert.Equal(Convert.ToBase64String(png), Saved(app).imageUrl);
        }

        [Fact]
        public void AProfileFromTheServerIsStoredAndAnUpdateRewritesTheStoredRow()
        {
            using var app = new AppSession();
            // Uses the application's static database directly, with no sign-in, to test storing
            // and updating on their own.
            var store = TaltaTra.Application.localDataBase.userProfileDatabase;
            store.SaveUserProfile(new DataClasses.RetrievedUserProfile { name = "Ana", profession = "Host" });
            Assert.Equal("Host", Saved(app).profession);
            TaltaTra.Application.userProfile.profession = "Producer";
            // The update gets the application's current profile with a changed profession; because
            // Saved calls Single, the update must rewrite the existing row, not add another.
            Assert.True(store.UpdateTableUserProfile(TaltaTra.Application.userProfile));
            Assert.Equal("Producer", Saved(app).profession);
        }

        [Fact]
        public void ChangedPasswordSignsInAndTheOldOneNoLonger()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            var screen = app.Run("menu profile", "tap changePasswordButton", "type editText_OldPass_Settings ana123",
                "type editText_NewPass1_Settings secret9", "type editText_NewPass2_Settings secret9", "tap button_Done_Settings");
            Assert.Contains("snackbar: Password changed", screen);
            // The new password must reach the server account, not just the dialog.
            lock (app.Server) Assert.Equal("secret9", app.Server.Accounts["ana@example.com"].Password);

            app.Run("menu logout");
            // After logout, the old password must be refused and the new one must reach the main
            // screen.
            Assert.Contains("snackbar: Email and/ors password failed.", app.SignIn("ana@example.com", "ana123"));
            Assert.StartsWith("MainScreen", app.SignIn("ana@example.com", "secret9").TrimStart());
        }

        [Fact]
        public void ProfileSaveAndPasswordChangeSayWhenTheServerIsOutOfReach()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            // Pointing the server variable at a local address makes every later request in this
            // test fail to connect.
            Environment.SetEnvironmentVariable("TALTATRA_SERVER", "http://127.0.0.1:9");

            // Opening and closing Basic_Info without typing leaves the profile unchanged, so the
            // save fails only because the server cannot be reached.
            Assert.Contains("snackbar: Could not connect to the server", app.Run("menu profile", "tap button_Edit_Basic_Info", "tap button_Edit_Basic_Info", "menu save_layout"));
            var screen = app.Run("tap changePasswordButton", "type editText_OldPass_Settings ana123",
                "type editText_NewPass1_Settings secret9", "type editText_NewPass2_Settings secret9", "tap button_Done_Settings");
            Assert.Contains("snackbar: Could not connect to the server", screen);
            // The password dialog stays open after the failed request, so its Done button is still
            // on screen.
            Assert.Contains("button_Done_Settings", screen);
        }

        [Fact]
        public void PasswordDialogRefusesEmptyUnmatchedAndWrongOldPasswords()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            // Only two of the three password fields are filled before the first Done.
            app.Run("menu profile", "tap changePasswordButton", "type editText_OldPass_Settings ana123", "type editText_NewPass1_Settings secret9");
            Assert.Contains("snackbar: You need to write all passwords", app.Run("tap button_Done_Settings"));
            Assert.Contains("snackbar: New passwords must match", app.Run("type editText_NewPass2_Settings secret8", "tap button_Done_Settings"));
            // The new passwords match again, so only the wrong old password can cause the refusal.
            var screen = app.Run("type editText_OldPass_Settings wrong", "type editText_NewPass2_Settings secret9", "tap button_Done_Settings");
            Assert.Contains("snackbar: Your old password doesn't match", screen);
            Assert.Contains("button_Done_Settings", screen);
            // None of the three refusals may change the stored password.
            lock (app.Server) Assert.Equal("ana123", app.Server.Accounts["ana@example.com"].Password);
        }
    }
}
