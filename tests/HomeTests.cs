/*
 * Drives the signed-in home page and its drawer through AppSession, seeding each account's stored
 * notifications on the server and reading back what the app wrote there. Give replaces a stored
 * list and Stored returns its raw JSON, each under a lock on the server object, as every access to
 * Accounts in these tests is. Rows are tapped by their index in the home list, which shows the
 * newest notification first, so the seeded times decide which row each index opens.
 */
using System;
using System.Linq;
using DataClasses;
using Newtonsoft.Json;
using Xunit;
using Cell = DataClasses.AgendaData.DayData.CalendarEvent;

namespace Tests
{
    public class HomeTests
    {
        // A notification as the app writes it (Contact.SendMeetingRequest, RejectedDialog's callers).
        static NotificationsData Note(string message, string title, string posted) => new NotificationsData
        {
            message = message, title = title, subTitle = "Tap to see details", timePosted = posted, sender = "ben@example.com",
            nameAndLastNameOfTheOtherGuy = "Ben Carter",
            selectedCell = new Cell { dataType = 8, title = "Selected Time", timeFrom = new TimeSpan(14, 0, 0), timeTo = new TimeSpan(14, 30, 0),
                waitingForUser = "ana@example.com", linkedNotificationTimeReceived = posted, retrievedMonth = 12 },
        };

        /// <summary>
        /// Replaces the account's whole notification list with a JSON array in the given order;
        /// seeding before SignIn lets the first home load show it.
        /// </summary>
        static void Give(AppSession app, string email, params NotificationsData[] notes)
        {
            lock (app.Server) app.Server.Accounts[email].Notifications = JsonConvert.SerializeObject(notes);
        }

        static string Stored(AppSession app, string email)
        {
            lock (app.Server) return app.Server.Accounts[email].Notifications;
        }

        [Fact]
        public void DrawerOpensEveryPageAndBackReturnsHome()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");

            Assert.Contains("Edit", app.Run("menu profile"));
            Assert.Contains("\"Agenda\"", app.Run("menu Agenda"));
            Assert.Contains("Ben Carter", app.Run("menu find"));
            Assert.Contains("Ground floor", app.Run("menu map"));
            Assert.Contains("event.example", app.Run("menu myEvent"));
            Assert.StartsWith("MainScreen  \"Contacts\"", app.Run("menu contacts").TrimStart());
            // The legal notice leaves the app through a view intent, which the screen text reports
            // after opens:.
            Assert.Contains("opens: android.intent.action.VIEW https://", app.Run("menu legalNotice"));
            // Opening and closing the drawer without a choice does not repeat the last one.
            Assert.DoesNotContain("opens: ", app.Run("menu android:home", "menu android:home"));
            Assert.Contains("notificationsList", app.Run("back"));
        }

        [Fact]
        public void HomeListsNotificationsNewestFirstAndItsButtonsOpenThePages()
        {
            using var app = new AppSession();
            Give(app, "ana@example.com", Note("Waiting_meeting_request", "Waiting response from Ben Carter", "09:00:00"),
                Note("Meeting_request", "Ben Carter wants to meet you", "10:00:00"));

            var home = app.SignIn("ana@example.com", "ana123");

            // The home header shows the event title, and the request posted at 10:00 is listed
            // above the waiting notice posted at 09:00.
            Assert.Matches("eventTitle +TextView +\"Open Networking Days\"", home);
            Assert.Matches("(?s)wants to meet you.*Waiting response", home);
            // Back between the taps returns to home before the next button is tried.
            Assert.StartsWith("MainScreen  \"Find Users\"", app.Run("tap taltatraButton").TrimStart());
            Assert.StartsWith("MainScreen  \"Agenda\"", app.Run("back", "tap calendarButton").TrimStart());
            Assert.StartsWith("MainScreen  \"Interactive Map\"", app.Run("back", "tap mapButton").TrimStart());
        }

        [Fact]
        public void MeetingEndSharesTheTypedContactWithTheOtherUser()
        {
            using var app = new AppSession();
            Give(app, "ana@example.com", Note("Meeting_end", "Meeting with Ben Carter has ended", "08:00:00"));
            app.SignIn("ana@example.com", "ana123");

            Assert.Contains("Ben Carter", app.Run("tap notificationsList[0]"));
            // With the checkbox ticked, the typed email and phone are sent as a contact card to
            // the other account.
            app.Run("tap checkBox", "type editText1 ana.work@example.com", "type phoneTexEdit 600123123", "tap doneButton");

            // realEmail keeps the sign-in email while email holds the typed one.
            lock (app.Server) Assert.Matches("\"realEmail\":\"ana@example.com\",\"email\":\"ana.work@example.com\",\"phoneNumber\":\"600123123\"", app.Server.Accounts["ben@example.com"].Contacts);
            // Sharing also removes the Meeting_end notice from the user's own stored list.
            Assert.DoesNotContain("Meeting_end", Stored(app, "ana@example.com"));
        }

        [Fact]
        public void FinalEventAlertShowsTheOtherUserAndSharesTheTypedContact()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            // Set before the screen starts, because the alert reads this static field both for the
            // name it shows and for the account it shares with.
            TaltaTra.Application.sharingContactTo = "ben@example.com";

            // The alert is started directly by its type name rather than through a home row.
            Android.App.DeviceScreen.Start(new Android.Content.Intent(null, Type.GetType("TaltaTra.FinalEventAlert, TaltaTra")), null, -1);
            Assert.Matches("name_text +TextView +\"Ben Carter\"", app.Run("screen"));
            app.Run("tap checkbox", "type editText1 ana.work@example.com", "type phoneTexEdit 600123123", "tap done_button");

            lock (app.Server) Assert.Contains("\"email\":\"ana.work@example.com\",\"phoneNumber\":\"600123123\"", app.Server.Accounts["ben@example.com"].Contacts);
        }

        [Fact]
        public void RejectedAndCanceledAreRemovedOnTheServerAndTheListKeepsItsOrder()
        {
            using var app = new AppSession();
            // Posted from 06:00 to 10:00, so newest first the rows are the meeting end, the
            // decline, the request, the cancellation and the waiting notice.
            Give(app, "ana@example.com", Note("Waiting_meeting_request", "Waiting response from Dan", "06:00:00"), Note("Canceled_meeting_request", "Carla cancelled", "07:00:00"),
                Note("Meeting_request", "Ben Carter wants to meet you", "08:00:00"), Note("Rejected_meeting_request", "Dan declined", "09:00:00"), Note("Meeting_end", "Meeting with Ben Carter has ended", "10:00:00"));
            app.SignIn("ana@example.com", "ana123");

            // After the meeting-end row is opened and closed, index 0 is the decline, so that row
            // has left the list; once the decline is opened too, index 1 is the cancellation.
            app.Run("tap notificationsList[0]", "back");
            Assert.Contains("your request has been declined", app.Run("tap notificationsList[0]"));
            Assert.Contains("has cancelled the request", app.Run("back", "tap notificationsList[1]"));
            // Going to the find page and back reloads home from the server.
            var home = app.Run("back", "menu find", "menu home");

            Assert.Matches("(?s)wants to meet you.*Waiting response", home);
            Assert.DoesNotContain("Dan declined", home);
            // Only the waiting notice and the request stay on the server, still in their seeded
            // oldest-first order.
            Assert.Equal(new[] { "Waiting_meeting_request", "Meeting_request" }, JsonConvert.DeserializeObject<NotificationsData[]>(Stored(app, "ana@example.com")).Select(n => n.message));
        }

        [Fact]
        public void MeetingRowsOpenTheRequestScreen()
        {
            using var app = new AppSession();
            // Newest first, index 0 is the meeting request and index 1 the Meeting_someone notice;
            // both open the request screen.
            Give(app, "ana@example.com", Note("Meeting_someone", "Meeting with Ben Carter", "07:00:00"), Note("Meeting_request", "Ben Carter wants to meet you", "08:00:00"));
            app.SignIn("ana@example.com", "ana123");

            Assert.StartsWith("IncomingMeetingRequest", app.Run("tap notificationsList[0]").TrimStart());
            Assert.StartsWith("IncomingMeetingRequest", app.Run("back", "tap notificationsList[1]").TrimStart());
        }

        [Fact]
        public void AMeetingRequestWhenTheServerHoldsNoListOpensNothing()
        {
            using var app = new AppSession();
            Give(app, "ana@example.com", Note("Meeting_request", "Ben Carter wants to meet you", "08:00:00"));
            app.SignIn("ana@example.com", "ana123");
            // The server's list has changed (new token) and is now missing.
            lock (app.Server) { app.Server.Accounts["ana@example.com"].Notifications = "null"; app.Server.Accounts["ana@example.com"].NotificationsToken = "changed"; }

            // With the server's list gone under a new token, tapping the row leaves the user on
            // the main screen.
            Assert.StartsWith("MainScreen", app.Run("tap notificationsList[0]").TrimStart());
        }

        [Fact]
        public void PushPostsTheNotificationAndReloadsHome()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            // Seeded after sign-in, so only the reload that follows the push can show it.
            Give(app, "ana@example.com", Note("Meeting_request", "Ben Carter wants to meet you", "08:00:00"));

            // The push command carries a title and a text split at the bar.
            var screen = app.Run("push Ben Carter wants to meet you|Tap to go to Home");

            Assert.Contains("notification: Ben Carter wants to meet you", screen);
            Assert.Matches("titleView +TextView +\"Ben Carter wants to meet you\"", screen);
        }

        [Fact]
        public void LogOutForgetsTheUserAndAnotherCanSignIn()
        {
            using var app = new AppSession();
            Give(app, "ana@example.com", Note("Meeting_request", "Ben Carter wants to meet you", "08:00:00"));
            // Signs in with remember me ticked, so the later restart checks that log out also
            // drops the remembered login.
            app.Run("type username ana@example.com", "type password ana123", "tap rememberMeCheckBox", "tap button_login");

            Assert.StartsWith("MainActivity", app.Run("menu logout").TrimStart());
            Assert.StartsWith("MainActivity", app.Restart().TrimStart());
            var screen = app.SignIn("ben@example.com", "ben123");

            Assert.Matches("email +TextView +\"ben@example.com\"", screen);
            // The second account sees its own email and none of the first account's seeded
            // notifications.
            Assert.DoesNotContain("wants to meet you", screen);
        }
    }
}
