/*
 * Drives the app's agenda screens end to end through AppSession, which runs text commands ("menu",
 * "tap", "pick", "type", "screen") and returns a text dump of the screen after the last one. Every
 * test but the adapter one creates its own session in a using block and signs in before acting.
 * Assertions check the dump, either as plain text or as a regex of view id, view type and quoted
 * text. They also check the agenda JSON held in the backend's Accounts, which StoredEntries reads
 * under the same lock the server takes for each request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Android.App;
using Android.Views;
using Android.Widget;
using DataClasses;
using Newtonsoft.Json;
using Xunit;
using Cell = DataClasses.AgendaData.DayData.CalendarEvent;

namespace Tests
{
    /// <summary>Jobs 14–16: the event agenda, signing up to a session, the personal agenda.</summary>
    public class AgendaTests
    {
        /// <summary>Opens the Agenda page on the given tab, first day and first arena (the app keeps them between sessions).</summary>
        static string OpenAgenda(AppSession app, bool personal)
        {
            // The tab switch is tapped only when that tab's _In view is in the dump, so the helper
            // works whichever tab the app restored.
            app.Run("menu Agenda");
            if (app.Screen.Contains(personal ? "textView_PersonalAg_In" : "textView_EventAg_In"))
                app.Run(personal ? "tap textView_PersonalAg_In" : "tap textView_EventAg_In");
            // Returns the dump after the last command so callers can assert on the first day at
            // once; on the event tab the first arena is picked as well.
            return personal ? app.Run("tap calendarLayout[0]") : app.Run("tap linearLayout_Days[0]", "pick spinner_Arenas 0");
        }

        /// <summary>The sessions and personal events (dataType 3) of a day in the user's agenda stored on the backend.</summary>
        static JsonNode[] StoredEntries(AppSession app, string email, int day)
        {
            // The server object is the lock the request handler holds while answering, so the
            // agenda string is not read while a request replaces it.
            lock (app.Server)
                return JsonNode.Parse(app.Server.Accounts[email].Agenda)["dayData"][day]["calendarEvent"].AsArray()
                    .Where(e => (int)e["dataType"] == 3).ToArray();
        }

        [Fact]
        public void EventTabListsTheArenaSessionsOfADayAndARowOpensItsDetail()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, false);

            var screen = app.Run("tap linearLayout_Days[1]", "pick spinner_Arenas 1");
            Assert.Contains("\"Chat: starting up\"", screen);
            Assert.DoesNotContain("Product demos", screen);
            // The arena spinner keeps one handler however many days were picked.
            var arenas = DeviceScreen.Top.FindViewById<Spinner>(TaltaTra.Resource.Id.spinner_Arenas);
            // Reads Spinner's non-public ItemSelected field by reflection; a single delegate in
            // its invocation list means picking a day added no second handler.
            Assert.Single(((System.Delegate)typeof(Spinner).GetField("ItemSelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(arenas)).GetInvocationList());

            // The detail fields are matched as view id, one or more spaces, TextView, spaces and
            // the quoted text.
            screen = app.Run("tap agendaListView[1]");
            Assert.Matches("titleLabel +TextView +\"Chat: starting up\"", screen);
            Assert.Matches("timeFromLabel +TextView +\"12:00\"", screen);
            Assert.Matches("timeToLabel +TextView +\"13:00\"", screen);
            Assert.Contains("\"Founders share their stories.\"", screen);
            Assert.Matches("nameTextView +TextView +\"Ben Carter\"", screen);
        }

        [Fact]
        public void ADayPickedInALongerPersonalAgendaLeavesTheEventTabWithNoDaySelected()
        {
            using var app = new AppSession();
            // Seeds Ana's agenda before sign-in with three empty days; each "day,month" pair such
            // as "30,12" becomes {"dayNumber":30,"dayMonth":12,"calendarEvent":[]}.
            lock (app.Server) app.Server.Accounts["ana@example.com"].Agenda = "{\"dayData\":[" + string.Join(",", new[] { "30,12", "31,12", "1,1" }
                .Select(d => "{\"dayNumber\":" + d.Split(',')[0] + ",\"dayMonth\":" + d.Split(',')[1] + ",\"calendarEvent\":[]}")) + "]}";
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, true);

            // Picks the third personal day, 1/1, then switches tabs; the event tab still shows its
            // title, and day 0 with arena 0 lists the keynote again.
            var screen = app.Run("tap calendarLayout[2]", "tap textView_EventAg_In");
            Assert.Matches("textView_EventAg_Title +TextView", screen);
            Assert.Contains("\"Opening keynote\"", app.Run("tap linearLayout_Days[0]", "pick spinner_Arenas 0"));
        }

        [Fact]
        public void APersonalAgendaThatCannotBeDownloadedStillClosesItsProgressDialog()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, false);
            // Stops the backend's web host on a worker thread and waits, so the next agenda
            // download fails.
            System.Threading.Tasks.Task.Run(() => app.Server.App.StopAsync()).Wait();

            // The extra "screen" command takes a fresh dump; no "progress:" line in it means the
            // dialog was dismissed on the failure path too.
            var screen = app.Run("tap textView_PersonalAg_In", "screen");
            Assert.DoesNotContain("progress:", screen);
            Assert.Matches("textView_PersonalAg_Title +TextView", screen);
        }

        [Fact]
        public void SigningUpToASessionStoresItInThePersonalAgendaAndALaterSignInShowsIt()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, false);

            var screen = app.Run("tap agendaListView[2]/cancelEventButton");
            Assert.Contains("snackbar: Event added", screen);
            Assert.Matches("textView_PersonalAg_Title +TextView", screen);
            Assert.Contains("\"Panel: the future of events\"", screen);
            // Exactly one dataType 3 entry on day 0, linked to session 102, with the panel's times
            // in hh:mm:ss form.
            var stored = Assert.Single(StoredEntries(app, "ana@example.com", 0));
            Assert.Equal((102, "11:00:00", "12:00:00"), ((int)stored["linkedID"], (string)stored["timeFrom"], (string)stored["timeTo"]));

            // A session of the second arena keeps its arena, so its title is found there.
            screen = app.Run("tap textView_EventAg_In", "tap linearLayout_Days[1]", "pick spinner_Arenas 1", "tap agendaListView[1]/cancelEventButton");
            Assert.Contains("\"Chat: starting up\"", screen);

            // Logging out and back in shows the personal tab after a fresh sign-in, not on the
            // screen that made the changes.
            app.Run("menu logout");
            app.SignIn("ana@example.com", "ana123");
            Assert.Contains("\"Panel: the future of events\"", OpenAgenda(app, true));
            Assert.Contains("\"Chat: starting up\"", app.Run("tap calendarLayout[1]"));
        }

        [Fact]
        public void ASessionOverlappingOneTakenIsRefused()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, false);
            // Signs up to row 1, the keynote, session 101, so later sign-ups are checked against
            // it.
            app.Run("tap agendaListView[1]/cancelEventButton");

            // Room B's workshop (10:00-11:30) overlaps the keynote (09:30-10:30); signed up from its detail dialog.
            var screen = app.Run("tap textView_EventAg_In", "pick spinner_Arenas 1", "tap agendaListView[1]", "tap assistButton");

            // The refusal leaves the stored agenda holding only the keynote.
            Assert.Contains("snackbar: You have events in your personal agenda at the Selected Time", screen);
            Assert.Equal(101, (int)Assert.Single(StoredEntries(app, "ana@example.com", 0))["linkedID"]);

            // The panel (11:00-12:00) holds a whole personal event, 11:15-11:45 in the free slot after the keynote.
            app.Run("tap textView_PersonalAg_In", "tap calendarLayout[0]", "tap agendaListView[4]/buttonRound", "type titleText_AddEvent Coffee",
                "pick fromHour_Spinner 1", "pick fromMinutes_Spinner 15", "pick toHour_Spinner 1", "pick toMinutes_Spinner 45", "tap addButton");
            // With Coffee at 11:15-11:45, signing up to the panel is refused as well, and no entry
            // linked to 102 is stored.
            screen = app.Run("tap textView_EventAg_In", "pick spinner_Arenas 0", "tap agendaListView[2]/cancelEventButton");
            Assert.Contains("snackbar: You have events in your personal agenda at the Selected Time", screen);
            Assert.DoesNotContain(StoredEntries(app, "ana@example.com", 0), e => (int)e["linkedID"] == 102);
        }

        [Fact]
        public void AFreeSlotAddsAPersonalEventWithThePickedTimesAndItsDialogDeletesIt()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, true);

            // Row 2 is the free slot 09:01-17:59; hours 9..17, and minutes 0..59 past the first hour.
            var screen = app.Run("tap agendaListView[2]/buttonRound", "type titleText_AddEvent Lunch with team", "type descriptionText_AddEvent Cafe",
                "pick fromHour_Spinner 2", "pick fromMinutes_Spinner 15", "pick toHour_Spinner 3", "pick toMinutes_Spinner 45", "tap addButton");
            // Hour index 2 is 11 and minute index 15 gives 11:15; hour index 3 is 12 and minute 45
            // gives 12:45, stored as 11:15:00 and 12:45:00.
            Assert.Contains("snackbar: Event saved", screen);
            Assert.Matches("timeFrom_Label +TextView +\"11:15\"", screen);
            var stored = Assert.Single(StoredEntries(app, "ana@example.com", 0));
            Assert.Equal(("Lunch with team", "Cafe", "11:15:00", "12:45:00"), ((string)stored["title"], (string)stored["description"], (string)stored["timeFrom"], (string)stored["timeTo"]));

            // The new event sits in row 3; its dialog's deleteButton removes it from the list and
            // from the stored agenda.
            screen = app.Run("tap agendaListView[3]");
            Assert.Matches("personalTitleLabel +TextView +\"Lunch with team\"", screen);
            screen = app.Run("tap deleteButton");
            Assert.Contains("snackbar: Event deleted", screen);
            Assert.DoesNotContain("Lunch with team", screen);
            Assert.Empty(StoredEntries(app, "ana@example.com", 0));

            // Starting in the slot's last hour (17) offers that hour's minutes from 0.
            app.Run("tap agendaListView[2]/buttonRound", "type titleText_AddEvent Wrap-up", "pick fromHour_Spinner 8", "pick fromMinutes_Spinner 0",
                "pick toHour_Spinner 8", "pick toMinutes_Spinner 30", "tap addButton");
            // Hour index 8 is 17, the slot's last hour, where minute index 0 means 00; so 17:00 to
            // 17:30.
            stored = Assert.Single(StoredEntries(app, "ana@example.com", 0));
            Assert.Equal(("17:00:00", "17:30:00"), ((string)stored["timeFrom"], (string)stored["timeTo"]));
        }

        [Fact]
        public void DeletingAboveTodaysPreviewRowRemovesThatEntry()
        {
            using var app = new AppSession();
            // T(m) is m minutes past midnight, so today's cells fill 00:00 to 00:05, ahead of the
            // free slot that runs to 23:59.
            TimeSpan T(int m) => new TimeSpan(0, m, 0);
            // Today holds a personal event and a session before a free slot; from 00:06 on, the list shows a preview row in that slot.
            var today = new AgendaData.DayData { dayMonth = DateTime.Now.Month, dayNumber = DateTime.Now.Day, calendarEvent = {
                new Cell { dataType = 6, timeFrom = T(0), timeTo = T(0) }, new Cell { dataType = 3, title = "Breakfast", timeFrom = T(1), timeTo = T(2) },
                new Cell { dataType = 3, linkedID = 101, timeFrom = T(3), timeTo = T(4) }, new Cell { dataType = 7, timeFrom = T(5), timeTo = new TimeSpan(23, 59, 0) } } };
            // Today is built from the clock and placed first, so calendarLayout[0] and
            // StoredEntries day 0 both refer to it.
            var next = new AgendaData.DayData { dayMonth = 12, dayNumber = 31, calendarEvent = { new Cell { dataType = 7, timeFrom = T(0), timeTo = new TimeSpan(23, 59, 0) } } };
            lock (app.Server) app.Server.Accounts["ana@example.com"].Agenda = JsonConvert.SerializeObject(new AgendaData.PersonalAgenda { dayData = { today, next } });
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, true);

            // Row 1 is Breakfast; after its delete only the entry linked to 101 remains, and row 2
            // opens that session's dialog, whose delete empties the day.
            Assert.Contains("snackbar: Event deleted", app.Run("tap agendaListView[1]/cancelEventButton"));
            Assert.Equal(101, (int)Assert.Single(StoredEntries(app, "ana@example.com", 0))["linkedID"]);
            Assert.Contains("snackbar: Event deleted", app.Run("tap agendaListView[2]", "tap deleteButton"));
            Assert.Empty(StoredEntries(app, "ana@example.com", 0));
        }

        [Fact]
        public void DeletingASessionOnTheMeetingScreenRemovesThatSession()
        {
            using var app = new AppSession();
            app.SignIn("carla@example.com", "carla123");
            OpenAgenda(app, false);
            // Carla takes the keynote on day 30 and leaves her agenda on day 31, then deletes it from Ana's meeting screen on day 30.
            app.Run("tap agendaListView[1]/cancelEventButton", "tap calendarLayout[1]", "menu find", "tap listView_[0]/buttonRow", "tap ContactActivity_ButtonsContainer[0]");

            // Deleting row 3 of the meeting screen's day list empties Carla's day 0, while day 1
            // keeps "Doors close". So the delete used the meeting screen's day, not the day her
            // agenda was left on.
            Assert.Contains("snackbar: Event deleted", app.Run("tap ContactActivity_CalendarFragmentDay_ListView[3]/cancelEventButton"));
            Assert.Empty(StoredEntries(app, "carla@example.com", 0));
            lock (app.Server) Assert.Contains(JsonNode.Parse(app.Server.Accounts["carla@example.com"].Agenda)["dayData"][1]["calendarEvent"].AsArray(), e => (string)e["title"] == "Doors close");
        }

        [Fact]
        public void AnHourRowShowsItsLabelInAViewAnEmptyRowHid()
        {
            // Hour 9 gets the extra true argument and hour 10 does not.
            var adapter = new Adapters.HoursAdapter(new Android.App.Activity(), new List<AgendaData.CalendarHour> { new(9, 60, true), new(10, 60) });

            // Row 0's view is passed as convertView for row 1, so the checks run on a reused view.
            var row = adapter.GetView(1, adapter.GetView(0, null, null), null);

            Assert.Equal(ViewStates.Visible, row.FindViewById<TextView>(TaltaTra.Resource.Id.hourLabel).Visibility);
            Assert.Equal(ViewStates.Visible, row.FindViewById<TextView>(TaltaTra.Resource.Id.horizontalLine).Visibility);
        }

        [Fact]
        public void APersonalEventNeedsATitleAndAnEndAfterItsStart()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, true);
            const string refused = "snackbar: Make sure you wrote a title and the start hour is not greater than the end hour.";

            Assert.Contains(refused, app.Run("tap agendaListView[2]/buttonRound", "tap addButton"));
            // With a title, from hour index 3 against to hour index 1 puts the end before the
            // start, so it is refused too; neither attempt stores anything.
            Assert.Contains(refused, app.Run("type titleText_AddEvent Call", "pick fromHour_Spinner 3", "pick toHour_Spinner 1", "tap addButton"));
            Assert.Empty(StoredEntries(app, "ana@example.com", 0));
        }
    }
}
