/*
 * Follows meeting requests between two accounts from the find page to the other side's
 * notifications and agenda, checking both the screens and the server's stored JSON.
 * SendRequestFromAnaToBen signs in the first account and builds a request for the second day,
 * 10:00 to 11:30, at a map point, with a hook that changes app state just before sending. Stored
 * returns an account's notifications and agenda under the server's lock. Tests log out and sign in
 * as the other account to see what it received.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class MeetingTests
    {
        // Ana asks Ben to meet on the second day, 10:00-11:30, at the map's "Cafe" (meeting point 1 of
        // area 0: x 0.1-0.2, y 0.8-0.9; the 1x1 map fills the 1920 px high view, so 288,1632 is inside).
        static string SendRequestFromAnaToBen(AppSession app, Action beforeSending = null)
        {
            app.SignIn("ana@example.com", "ana123");
            // The spinner picks give the 10:00 to 11:30 slot that the stored request shows, and
            // the map touch chooses the meeting point.
            app.Run("menu find", "tap listView_[0]/buttonRow", "tap ContactActivity_ButtonsContainer[1]",
                "tap ContactActivity_CalendarFragmentDay_ListView[2]/buttonRound", "pick fromHour_Spinner 1", "pick fromMinutes_Spinner 0",
                "pick toHour_Spinner 2", "pick toMinutes_Spinner 30", "tap addButton",
                "tap ContactActivity_WhereExpandableSubtitle", "touch ContactActivity_MapImage 288 1632");
            // Runs after the time and place are set and before the send button, so a test can
            // spoil the session for the send alone.
            beforeSending?.Invoke();
            return app.Run("tap ContactActivity_cydariaButton");
        }

        static string[] Stored(AppSession app, string email)
        {
            // Index 0 is the notifications JSON and index 1 the agenda JSON.
            lock (app.Server) return new[] { app.Server.Accounts[email].Notifications, app.Server.Accounts[email].Agenda };
        }

        /// <summary>
        /// Counts result rows by their name views in the screen text.
        /// </summary>
        static int Rows(string screen) => Regex.Matches(screen, "nameTextView").Count;

        [Fact]
        public void FindListsTheOthersByNameAndTheBoxesNarrowAndRestoreIt()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");

            var find = app.Run("menu find");
            // The list starts under a Results label with the other accounts by name, and the
            // signed-in user is not among them.
            Assert.Matches("(?s)loadingText +TextView +\"Results\".*\"Ben Carter\".*\"Carla Rossi\"", find);
            Assert.DoesNotContain("Ana Lopez", find);
            Assert.DoesNotContain("Dan Meyer", find);
            Assert.Equal(1, Rows(app.Run("type inputSearchBase carla")));
            // Typing nothing clears the box and brings both rows back.
            Assert.Equal(2, Rows(app.Run("type inputSearchBase")));
            Assert.Equal(1, Rows(app.Run("pick selectFilter 6", "type inputSearchInterests start")));
            Assert.Equal(0, Rows(app.Run("pick searchCategory 5", "type inputSearchBase ital")));
            // Clearing the interests box and picking spinner item 1 shows one row together with
            // its languages field.
            var shown = app.Run("type inputSearchInterests", "pick spinner 1");
            Assert.Matches("nameTextView +TextView +\"Carla Rossi\"\\s+pField +TextView +\"Languages:\"\\s+p1 +TextView +\"Italian\"", shown);
            Assert.Equal(1, Rows(shown));
            Assert.StartsWith("ProfileDataLayout", app.Run("tap listView_[0]").TrimStart());
        }

        [Fact]
        public void AttendeeCardOpensLinkedInAndTheMeetingScreen()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");

            var card = app.Run("menu find", "tap listView_[0]");
            Assert.Matches("Name +TextView +\"Ben\"", card);
            Assert.Matches("Skill_1 +TextView +\"C#\"", card);
            // The LinkedIn button opens the profile link as a view intent, and the TaltaTra button
            // opens the meeting screen.
            Assert.Contains("opens: android.intent.action.VIEW https://social.example/ben", app.Run("tap LinkedInAppButton"));
            var contact = app.Run("tap TaltaTraButton");
            Assert.StartsWith("Contact", contact.TrimStart());
            Assert.Matches("ContactActivity_NameTextView +TextView +\"Ben Carter\"", contact);
        }

        [Fact]
        public void AttendeeCardShowsLaterMeritsAndSkillsWhenTheFirstIsEmpty()
        {
            using var app = new AppSession();
            // A blank first merit and a blank first skill make the card fall back to the next
            // filled ones.
            lock (app.Server) { var ben = app.Server.Accounts["ben@example.com"].Profile; ben["merit_1"] = ""; ben["merit_2"] = "Speaker 2030"; ben["skill_1"] = ""; }
            app.SignIn("ana@example.com", "ana123");

            var card = app.Run("menu find", "tap listView_[0]");
            Assert.Matches("Merit_2 +TextView +\"Speaker 2030\"", card);
            Assert.Matches("Skill_2 +TextView +\"Design\"", card);
        }

        [Fact]
        public void TheMeetingScreenRebuildsWhenThePersonalAgendaIsAlreadyUpToDate()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            app.Run("menu find", "tap listView_[0]/buttonRow", "back");
            // As a cancelled meeting row asks; the reload now finds the personal agenda current.
            TaltaTra.Contact.needsToRecreate = true;

            // With the flag set and the agenda current, reopening the meeting screen still shows
            // the other user's name.
            Assert.Matches("ContactActivity_NameTextView +TextView +\"Ben Carter\"", app.Run("tap listView_[0]/buttonRow"));
        }

        [Fact]
        public void MeetingRequestWithARefusedSessionSaysSoAndSendsNothing()
        {
            using var app = new AppSession();
            // Ben has no picture: his screen still opens.
            lock (app.Server) app.Server.Accounts["ben@example.com"].Profile["imageUrl"] = null;

            // The recipient has no picture, and the token is spoiled just before sending, so the
            // server refuses the send.
            var screen = SendRequestFromAnaToBen(app, () => TaltaTra.Application.userProfile.tokenSession = "expired");

            Assert.Contains("snackbar: Could not connect to the server", screen);
            // The recipient's list stays the empty array it started as.
            Assert.Equal("[]", Stored(app, "ben@example.com")[0]);
        }

        [Fact]
        public void MeetingRequestIsStoredForBothAndTheContactOpensIt()
        {
            using var app = new AppSession();

            Assert.Contains("Waiting response from Ben Carter", SendRequestFromAnaToBen(app));

            var ben = Stored(app, "ben@example.com");
            var ana = Stored(app, "ana@example.com");
            Assert.Matches("\"message\":\"Meeting_request\"", ben[0]);
            Assert.Matches("\"timeFrom\":\"10:00:00\",\"timeTo\":\"11:30:00\"", ben[0]);
            // Day 1, area 0 and place 1 match the second day and the map point chosen in the
            // helper.
            Assert.Matches("\"day\":1,\"area\":0,\"place\":1", ben[0]);
            Assert.Contains("\"message\":\"Waiting_meeting_request\"", ana[0]);
            // The sender's agenda gains a cell titled as waiting for a response.
            Assert.Contains("Waiting meeting response from Ben Carter", ana[1]);

            app.Run("menu logout");
            Assert.Contains("Ana Lopez wants to meet you", app.SignIn("ben@example.com", "ben123"));
            var request = app.Run("tap notificationsList[0]");
            Assert.StartsWith("IncomingMeetingRequest", request.TrimStart());
            // The request screen shows the slot's start time of 10:00.
            Assert.Contains("\"On day 31 at 10:00\"", request);
        }

        [Fact]
        public void MeetingRequestNeedsATimeAndAPlace()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");

            var screen = app.Run("menu find", "tap listView_[0]/buttonRow", "tap ContactActivity_cydariaButton");

            // Without a time and a place the send stays on the meeting screen and nothing reaches
            // the recipient.
            Assert.StartsWith("Contact", screen.TrimStart());
            Assert.Contains("snackbar: You have to select a meeting time and place to continue", screen);
            Assert.Equal("[]", Stored(app, "ben@example.com")[0]);
        }

        [Fact]
        public void DeclineRemovesTheRequestOnBothSidesAndTellsTheSender()
        {
            using var app = new AppSession();
            SendRequestFromAnaToBen(app);
            app.Run("menu logout");
            app.SignIn("ben@example.com", "ben123");

            // On the recipient's side this button asks to decline, and Yes removes the row from
            // home.
            Assert.Contains("decline the meeting request", app.Run("tap notificationsList[0]", "tap confirmRequestButton"));
            Assert.DoesNotContain("wants to meet you", app.Run("button Yes"));

            var ben = Stored(app, "ben@example.com");
            var ana = Stored(app, "ana@example.com");
            Assert.DoesNotContain("Meeting_request", ben[0]);
            Assert.DoesNotContain("Waiting_meeting_request", ana[0]);
            // The sender gets a cancellation notice in place of the waiting one, and the waiting
            // cell leaves the agenda.
            Assert.Contains("Ben Carter has canceled the meeting", ana[0]);
            Assert.DoesNotContain("Waiting meeting response", ana[1]);
            app.Run("menu logout");
            // Signed in as the sender again, the newest row is the cancellation, which opens as a
            // cancelled request.
            Assert.Contains("The other user has cancelled the request", app.Run("type username ana@example.com", "type password ana123", "tap button_login", "tap notificationsList[0]"));
        }

        [Fact]
        public void ARequestFromSomeoneWithNoPictureOpensAndADeclineWithARefusedSessionSaysSo()
        {
            using var app = new AppSession();
            SendRequestFromAnaToBen(app);
            // The sender's picture is removed only after the request, so the request screen must
            // open without it.
            lock (app.Server) app.Server.Accounts["ana@example.com"].Profile["imageUrl"] = null;
            app.Run("menu logout");
            app.SignIn("ben@example.com", "ben123");

            Assert.Matches("meetingRequestName +TextView +\"Ana Lopez\"", app.Run("tap notificationsList[0]"));
            TaltaTra.Application.userProfile.tokenSession = "expired";
            // With the token spoiled, the decline fails with a snackbar, leaves no progress
            // indicator open and keeps the request stored.
            var screen = app.Run("tap confirmRequestButton", "button Yes");

            Assert.Contains("snackbar: Could not connect to the server", screen);
            Assert.DoesNotContain("progress:", screen);
            Assert.Contains("Meeting_request", Stored(app, "ben@example.com")[0]);
        }

        [Fact]
        public void CancellingTheWaitingRowInTheAgendaTellsTheContact()
        {
            using var app = new AppSession();
            SendRequestFromAnaToBen(app);

            // The Agenda page reopens on the tab last used (kept between sessions).
            if (app.Run("menu Agenda").Contains("textView_PersonalAg_In")) app.Run("tap textView_PersonalAg_In");
            // calendarLayout[1] is the second day, where the waiting cell was placed.
            var day = app.Run("tap calendarLayout[1]");
            Assert.Contains("\"Waiting meeting response from Ben Carter\"", day);
            // Row 3 of that day's list is the waiting cell; cancelling it needs the Yes of the
            // confirmation.
            Assert.Contains("snackbar: Meeting canceled", app.Run("tap agendaListView[3]/cancelEventButton", "button Yes"));

            var ben = Stored(app, "ben@example.com");
            var ana = Stored(app, "ana@example.com");
            Assert.DoesNotContain("Meeting_request", ben[0]);
            // The recipient's request becomes a cancellation notice, and both the sender's waiting
            // notice and the agenda cell are removed.
            Assert.Contains("Ana Lopez has canceled the meeting", ben[0]);
            Assert.DoesNotContain("Waiting", ana[0]);
            Assert.DoesNotContain("Waiting meeting response", ana[1]);
            app.Run("menu logout");
            Assert.Contains("Ana Lopez has canceled the meeting", app.SignIn("ben@example.com", "ben123"));

            // A notice without a meeting cell in the list must not stop Ben declining the next request.
            app.Run("menu logout");
            // The helper signs the sender in again and sends a second, identical request.
            SendRequestFromAnaToBen(app);
            app.Run("menu logout");
            app.SignIn("ben@example.com", "ben123");
            // The recipient's list still holds the earlier cancellation notice, and the decline
            // must still finish with no progress left open.
            Assert.DoesNotContain("progress:", app.Run("tap notificationsList[0]", "tap confirmRequestButton", "button Yes"));
            Assert.DoesNotContain("Meeting_request", Stored(app, "ben@example.com")[0]);
            Assert.DoesNotContain("Waiting", Stored(app, "ana@example.com")[0]);
        }

        [Fact]
        public void CancellingAWaitingRowWhoseNoticeIsGoneClosesTheProgress()
        {
            using var app = new AppSession();
            SendRequestFromAnaToBen(app);
            // Meanwhile Ana's waiting notice has left the server (Ben answered the request).
            lock (app.Server) app.Server.Accounts["ana@example.com"].Notifications = "[]";

            if (app.Run("menu Agenda").Contains("textView_PersonalAg_In")) app.Run("tap textView_PersonalAg_In");
            app.Run("tap calendarLayout[1]");
            // The agenda still holds the waiting cell, so the cancel runs without a notice to
            // remove and must still close its progress.
            Assert.DoesNotContain("progress:", app.Run("tap agendaListView[3]/cancelEventButton", "button Yes"));
        }
    }
}
