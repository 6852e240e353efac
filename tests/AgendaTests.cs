using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 14–16: the event agenda, signing up to a session, the personal agenda.</summary>
    public class AgendaTests
    {
        /// <summary>Opens the Agenda page on the given tab, first day and first arena (the app keeps them between sessions).</summary>
        static string OpenAgenda(AppSession app, bool personal)
        {
            app.Run("menu Agenda");
            if (app.Screen.Contains(personal ? "textView_PersonalAg_In" : "textView_EventAg_In"))
                app.Run(personal ? "tap textView_PersonalAg_In" : "tap textView_EventAg_In");
            return personal ? app.Run("tap calendarLayout[0]") : app.Run("tap linearLayout_Days[0]", "pick spinner_Arenas 0");
        }

        /// <summary>The sessions and personal events (dataType 3) of a day in the user's agenda stored on the backend.</summary>
        static JsonNode[] StoredEntries(AppSession app, string email, int day)
        {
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

            screen = app.Run("tap agendaListView[1]");
            Assert.Matches("titleLabel +TextView +\"Chat: starting up\"", screen);
            Assert.Matches("timeFromLabel +TextView +\"12:00\"", screen);
            Assert.Matches("timeToLabel +TextView +\"13:00\"", screen);
            Assert.Contains("\"Founders share their stories.\"", screen);
            Assert.Matches("nameTextView +TextView +\"Ben Carter\"", screen);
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
            var stored = Assert.Single(StoredEntries(app, "ana@example.com", 0));
            Assert.Equal((102, "11:00:00", "12:00:00"), ((int)stored["linkedID"], (string)stored["timeFrom"], (string)stored["timeTo"]));

            // A session of the second arena keeps its arena, so its title is found there.
            screen = app.Run("tap textView_EventAg_In", "tap linearLayout_Days[1]", "pick spinner_Arenas 1", "tap agendaListView[1]/cancelEventButton");
            Assert.Contains("\"Chat: starting up\"", screen);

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
            app.Run("tap agendaListView[1]/cancelEventButton");

            // Room B's workshop (10:00-11:30) overlaps the keynote (09:30-10:30); signed up from its detail dialog.
            var screen = app.Run("tap textView_EventAg_In", "pick spinner_Arenas 1", "tap agendaListView[1]", "tap assistButton");

            Assert.Contains("snackbar: You have events in your personal agenda at the Selected Time", screen);
            Assert.Equal(101, (int)Assert.Single(StoredEntries(app, "ana@example.com", 0))["linkedID"]);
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
            Assert.Contains("snackbar: Event saved", screen);
            Assert.Matches("timeFrom_Label +TextView +\"11:15\"", screen);
            var stored = Assert.Single(StoredEntries(app, "ana@example.com", 0));
            Assert.Equal(("Lunch with team", "Cafe", "11:15:00", "12:45:00"), ((string)stored["title"], (string)stored["description"], (string)stored["timeFrom"], (string)stored["timeTo"]));

            screen = app.Run("tap agendaListView[3]");
            Assert.Matches("personalTitleLabel +TextView +\"Lunch with team\"", screen);
            screen = app.Run("tap deleteButton");
            Assert.Contains("snackbar: Event deleted", screen);
            Assert.DoesNotContain("Lunch with team", screen);
            Assert.Empty(StoredEntries(app, "ana@example.com", 0));
        }

        [Fact]
        public void APersonalEventNeedsATitleAndAnEndAfterItsStart()
        {
            using var app = new AppSession();
            app.SignIn("ana@example.com", "ana123");
            OpenAgenda(app, true);
            const string refused = "snackbar: Make sure you wrote a title and the start hour is not greater than the end hour.";

            Assert.Contains(refused, app.Run("tap agendaListView[2]/buttonRound", "tap addButton"));
            Assert.Contains(refused, app.Run("type titleText_AddEvent Call", "pick fromHour_Spinner 3", "pick toHour_Spinner 1", "tap addButton"));
            Assert.Empty(StoredEntries(app, "ana@example.com", 0));
        }
    }
}
