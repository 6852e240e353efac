/*
 * Covers the interactive map, the event page and the shared-contacts list, all through AppSession
 * commands and the screen text they return. Contact lists are seeded straight into the server's
 * account data as JSON arrays of cards built by Card, and removals are checked there again under
 * the server's lock.
 */
using System;
using Xunit;

namespace Tests
{
    public class MapEventContactsTests
    {
        // A contact card as the app's share dialog uploads it (DataClasses.ContactData).
        static string Card(string email, string name, string lastName, string phone) =>
            "{\"realEmail\":\"" + email + "\",\"email\":\"" + email + "\",\"phoneNumber\":\"" + phone + "\",\"linkedInURL\":\"\",\"avatar\":\"\",\"name\":\"" + name + "\",\"lastName\":\"" + lastName + "\"}";

        [Fact]
        public void MapListsTheAreasStandsAndOpensAStandFromTheListAndTheMap()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");

            // Opens the stand list for the selected area and then its first stand; the dialog
            // lists the people at that stand.
            var screen = app.Run("menu map", "tap standsListButton", "tap StandsIdsListView[0]");
            Assert.Matches("AreaSpinner +Spinner +\"Ground floor\"", screen);
            Assert.Matches("standCompanyName +TextView +\"Acme Tools\"", screen);
            Assert.Matches("standSector +TextView +\"Software\"", screen);
            Assert.Contains("Ana Lopez", screen);
            Assert.Contains("Ben Carter", screen);

            // The phone's Back closes the stand's dialog as its own button does: the list opens the next stand.
            screen = app.Run("back", "tap StandsIdsListView[1]");
            Assert.Matches("standCompanyName +TextView +\"Blue Print\"", screen);
            Assert.Contains("Carla Rossi", screen);

            // Closing the dialog and the list returns to the map, where a touch at 400,300 opens
            // the first stand again.
            screen = app.Run("tap backButton", "back", "touch mapFrameLayout 400 300");
            Assert.Matches("standCompanyName +TextView +\"Acme Tools\"", screen);

            // Picking the second area swaps the list to that area's stands, so the first area's
            // company is no longer shown.
            screen = app.Run("back", "pick AreaSpinner 1", "tap standsListButton");
            Assert.Matches("AreaSpinner +Spinner +\"First floor\"", screen);
            Assert.Matches("standName +TextView +\"Green Venue\"", screen);
            Assert.DoesNotContain("Acme Tools", screen);
        }

        [Fact]
        public void EventPageShowsTheEventAndWhatItsButtonsOpen()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");

            var screen = app.Run("menu myEvent");
            Assert.Matches("eventTitle +TextView +\"Open Networking Days\"", screen);
            Assert.Matches("eventDescription +TextView +\"Two days of talks", screen);
            Assert.Matches("eventLocation +TextView +\"Congress Center, Hall 3\"", screen);
            // Both buttons raise view intents: the website button with the event's web address,
            // the location button with the event's address text.
            Assert.Contains("opens: android.intent.action.VIEW https://event.example", app.Run("tap websiteButton"));
            Assert.Contains("opens: android.intent.action.VIEW Congress Center, Hall 3", app.Run("tap locationButton"));
        }

        [Fact]
        public void ContactsListsSharedContactsOpensAProfileAndRemovesOneOnTheServer()
        {
            using var app = new AppSession();
            // Two cards in one JSON array; the list shows each one by name and last name.
            lock (app.Server) app.Server.Accounts["ana@example.com"].Contacts =
                "[" + Card("ben@example.com", "Ben", "Carter", "555 0101") + "," + Card("carla@example.com", "Carla", "Rossi", "555 0202") + "]";
            app.SignIn("ana@example.com", "ana123");

            var screen = app.Run("menu contacts");
            Assert.Matches("userName +TextView +\"Ben Carter\"", screen);
            Assert.Matches("userName +TextView +\"Carla Rossi\"", screen);

            // The profession is not part of the card, so the profile screen has loaded the
            // contact's profile from the server.
            screen = app.Run("tap connectionsListView[1]");
            Assert.StartsWith("Activity_SharedContactProfile", screen.TrimStart());
            Assert.Matches("nameView +TextView +\"Carla\"", screen);
            Assert.Matches("professionView +TextView +\"Designer\"", screen);

            // The path reaches the cancel button inside row 0, and Yes answers the confirmation
            // dialog.
            screen = app.Run("back", "tap connectionsListView[0]/contact_cancel_ImageButton", "button Yes");
            Assert.DoesNotContain("Ben Carter", screen);
            Assert.Contains("Carla Rossi", screen);
            lock (app.Server)
            {
                // The removal reaches the stored list: the first card is gone and the second is
                // kept.
                Assert.DoesNotContain("ben@example.com", app.Server.Accounts["ana@example.com"].Contacts);
                Assert.Contains("carla@example.com", app.Server.Accounts["ana@example.com"].Contacts);
            }
        }

        [Fact]
        public void ASharedProfileThatCannotBeLoadedIsReported()
        {
            using var app = new AppSession();
            lock (app.Server) app.Server.Accounts["ana@example.com"].Contacts =
                "[" + Card("ben@example.com", "Ben", "Carter", "555 0101") + "," + Card("zoe@example.com", "Zoe", "Gone", "555 0303") + "]";
            app.SignIn("ana@example.com", "ana123");

            // Zoe's account is gone: the server answers with an error text.
            Assert.Contains("snackbar: Could not connect to the server", app.Run("menu contacts", "tap connectionsListView[1]"));
            // The server out of reach: no profile at all.
            Environment.SetEnvironmentVariable("TALTATRA_SERVER", "http://127.0.0.1:9");
            // The changed variable takes effect without a restart; each new AppSession sets it
            // back to its own server, so later tests are not affected.
            Assert.Contains("snackbar: Could not connect to the server", app.Run("back", "tap connectionsListView[0]"));
        }

        [Fact]
        public void ContactsPageWithNoContactsSaysTheListIsEmpty()
        {
            using var app = new AppSession();
            app.SignIn("ben@example.com", "ben123");

            // The second account starts with no shared contacts, and the page reports that in a
            // snackbar.
            Assert.Contains("snackbar: Your contacts list is empty", app.Run("menu contacts"));
        }
    }
}
