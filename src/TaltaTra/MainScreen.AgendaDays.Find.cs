/*
 * Builds the agenda's day pickers and day view, plus the start of a user-search screen. Each day
 * button in the event or personal calendar writes its index to Application.selectedDay, restyles
 * itself and the previously selected button (held in lastButtonPushed), and swaps a new
 * DayFragment into layoutEventDayListView. The new DayFragment then reads selectedDay, and on the
 * event side EventCalendarFragment.selectedArena, to choose which events to list. The personal
 * calendar also downloads the user's agenda in the background, seeds it from the event days when
 * it has none, and uploads the result. The search fragment defers its setup until the event's
 * users are reported loaded, then looks up its views and starts a scan task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Android.Views;
using Java.Lang;
using Android.Support.V4.Content;
using Adapters;
using DataClasses;
using Tools;
using static Tools.CommunitactionTools.ServerConnection;
using Newtonsoft.Json;
using Fragment = Android.App.Fragment;

using Android.Text;


namespace TaltaTra
{
    public partial class MainScreen : Android.App.Activity
    {
        public partial class Agenda : Android.App.Fragment
        {
            public partial class EventCalendarFragment : Android.App.Fragment
            {
                /// <summary>
                /// Appends one day button to _buttons and returns the same list, so calls can be
                /// chained in a loop. The click handler captures the button's index at creation, so
                /// the first call gives index 0, the next index 1, and so on; that index becomes
                /// Application.selectedDay. The caller must add the buttons to a layout and set
                /// lastButtonPushed to a non-null button before any click.
                /// </summary>
                public List<Button> AddDayButton(List<Button> _buttons, int _numberOfDay)
                {
                    // Every button gets the same theme wrapper, so all buttons share the style's
                    // default background and look.
                    ContextThemeWrapper _style = new ContextThemeWrapper(Activity, Resource.Style.ButtonWithoutOverlay);
                    _buttons.Add(new Button(_style));
                    // Index of the button just added; the click handler uses it both to find this
                    // button in the list and as the day index.
                    int position = _buttons.Count - 1;

                    _buttons[position].Text = _numberOfDay.ToString();
                    _buttons[position].SetTextSize(Android.Util.ComplexUnitType.Sp, 17);

                    // Saved so that, when this button is clicked, the previously selected button
                    // can be given this background back. That undoes the circle drawable set on
                    // selection.
                    Drawable defaultBackground = _buttons[position].Background;

                    // A click on the button that is already selected does nothing, so the day view
                    // is not rebuilt and the spinner is not reset.
                    _buttons[position].Click += (s, e) =>
                    {
                        if (lastButtonPushed != _buttons[position])
                        {
                            // For example, a click on the third button stores 2, and the day view
                            // and arena list then read dayData[2].
                            Application.selectedDay = position;
                            _buttons[position].SetHeight(20);
                            _buttons[position].SetBackgroundResource(Resource.Drawable.circleShapeDay_OnPressed);
                            UnitsTransformation _tools = new UnitsTransformation();
                            // The selected day shrinks to 40 dp with 13 sp text inside the circle
                            // background, while unselected days use 50 dp and 17 sp.
                            float widthInPx = _tools.DipToPixel(40);
                            float heightInPx = _tools.DipToPixel(40);
                            _buttons[position].LayoutParameters = new LinearLayout.LayoutParams((int)widthInPx, (int)heightInPx);
                            _buttons[position].SetTextSize(Android.Util.ComplexUnitType.Sp, 13);
                            _buttons[position].SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.agendaTextDayOn)));
                           
                            // Restores the previous selection to the unselected look: default
                            // background, "off" text colour, 50 dp size and 17 sp text.
                            lastButtonPushed.Background = defaultBackground;
                            lastButtonPushed.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.agendaTextDayOff)));
                            _tools = new UnitsTransformation();
                            widthInPx = _tools.DipToPixel(50);
                            heightInPx = _tools.DipToPixel(50);
                            lastButtonPushed.LayoutParameters = new LinearLayout.LayoutParams((int)widthInPx, (int)heightInPx);
                            lastButtonPushed.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
                            // From here on this button counts as the selection, so a second click
                            // on it is ignored by the check above.
                            lastButtonPushed = _buttons[position];

                            #region Arena Spinner
                            // The arena list is rebuilt for the newly selected day, one entry per
                            // arena in its arenaData, in the same order. The spinner position
                            // therefore equals the arena index.
                            List<string> spinnerItems = new List<string>();
                            for (int i = 0; i < Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData.Count; i++)
                                spinnerItems.Add(Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[i].arenaName);
                            var adapter = new ArrayAdapter<string>(Activity, Resource.Layout.searchResults_listRowTextView, spinnerItems);
                            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                            // Setting a new adapter replaces the previous day's arena names.
                            arenaSelector.Adapter = adapter;
                            // The handler added on an earlier day click is removed, so each arena
                            // change replaces the day list once.
                            arenaSelector.ItemSelected -= arenaSelected;
                            // The handler is kept in arenaSelected so the next day click can
                            // detach exactly this delegate. It stores the chosen arena and
                            // replaces the day list with a non-personal DayFragment, which reads
                            // selectedDay and selectedArena when it builds its view.
                            arenaSelector.ItemSelected += arenaSelected = (sender, g) =>
                            {
                                // Shared with DayFragment, which uses it to pick the arena whose
                                // events it lists.
                                selectedArena = g.Position;
                                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
                                // false makes the day view list the event agenda's events for the
                                // selected arena, not the personal agenda.
                                Android.App.Fragment fragment = new MainScreen.Agenda.DayFragment(false);
                                transaction.Replace(Resource.Id.layoutEventDayListView, fragment);
                                transaction.Commit();
                            };
                            // Keeps the arena index chosen for the previous day, so switching days
                            // reselects the same arena position.
                            arenaSelector.SetSelection(selectedArena);
                            #endregion
                        }
                    };

                    return _buttons;
                }
            }

            #region PersonalCalendarFragment
            /// <summary>
            /// Personal calendar: one button per day of the personal agenda. Each button shows a
            /// personal DayFragment. While the view is shown, the agenda is refreshed from the
            /// server in the background.
            /// </summary>
            public class PersonalCalendarFragment : Android.App.Fragment
            {
                /// <summary>
                /// Day buttons in creation order; the index of each button is the day index it
                /// selects.
                /// </summary>
                List<Button> myButtons;
                /// <summary>
                /// Button currently shown as selected. It starts as a detached placeholder so the
                /// first click has something to restore.
                /// </summary>
                Button lastButtonPushed;
                /// <summary>
                /// Personal agenda the buttons are built from, read once when the view is created.
                /// </summary>
                DataClasses.AgendaData.PersonalAgenda calendarData;
                
                /// <summary>
                /// Inflates the calendar, starts the background agenda download, builds one button
                /// per personal day, hides the arena spinner and clicks the button for the stored
                /// selectedDay. The download does not block the view: the buttons are built at once
                /// from calendarData.
                /// </summary>
                public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle bundle)
                {
                    
                    Android.Views.View calendar = inflater.Inflate(Resource.Layout.calendar, container, false);
                    // Read from MainScreen.agendaData when the view is created. The download task
                    // below writes Application.agendaData, and the buttons do not wait for it.
                    this.calendarData = MainScreen.agendaData.personalAgenda;

                    // Runs on a worker thread. The progress dialog is shown and hidden through
                    // RunOnUiThread because only the UI thread may touch views.
                    Task.Run(async () => {
                        MainScreen.currentActivity.RunOnUiThread(() =>
                        {
                            MainScreen.currentActivity.ProgressDialog.SetMessage("Retrieving data...");
                            MainScreen.currentActivity.ProgressDialog.Show();
                        });

                        // A failed download or a reply that is not an agenda is written out, and
                        // the dialog is still hidden below; the agenda held so far stays.
                        try
                        {
                            // Sends the user's email, session token and current agenda token. The
                            // reply is either a fixed text saying the agenda is up to date or a
                            // JSON RetrievedUserAgenda.
                            var response_downloadUserAgenda = await UserFunctions.DownloadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenUserAgenda);
                            Console.WriteLine(response_downloadUserAgenda);
                            System.Console.WriteLine("");
                            // Exact text match: any other reply, including an error text, goes to
                            // the JSON parse. If that parse fails, it ends in the catch below.
                            if (response_downloadUserAgenda != "Personal agenda allready updated")
                            {
                                // An empty token or empty JSON field in the reply leaves the
                                // matching stored value as it was.
                                var retrievedUserAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<DataClasses.RetrievedUserAgenda>(response_downloadUserAgenda);
                                // The new token replaces the stored one, so the next download
                                // sends it as the user's current agenda token.
                                if (retrievedUserAgenda.tokenPersAgenda != "") Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;
                                if (retrievedUserAgenda.personalAgendaJson != "") Application.agendaData.personalAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<DataClasses.AgendaData.PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);

                                // A personal agenda with no days is seeded from the event agenda,
                                // one personal day per event day. For example, three event days
                                // give three personal days, each with the same day number and
                                // month.
                                if (Application.agendaData.personalAgenda.dayData.Count == 0)
                                {
                                    // Adding and then assigning to index i works only because the
                                    // list was empty before the loop, so each new day lands at
                                    // index i.
                                    for (int i = 0; i < Application.agendaData.eventAgenda.dayData.Count; i++)
                                    {
                                        Application.agendaData.personalAgenda.dayData.Add(new AgendaData.DayData
                                        {
                                            dayNumber = Application.agendaData.eventAgenda.dayData[i].dayNumber,
                                            dayMonth = Application.agendaData.eventAgenda.dayData[i].dayMonth
                                        });
                                        // The new day is filled by NewUserDay from the event day's
                                        // first arena, so every event day needs at least one
                                        // arena.
                                        Application.agendaData.personalAgenda.dayData[i] = Application.calendarManager.NewUserDay(Application.agendaData.eventAgenda.dayData[i].arenaData[0].eventData, Application.agendaData.personalAgenda.dayData[i]);
                                    }
                                    // The seeded agenda is uploaded as JSON, so the server holds
                                    // the same days the next time it is downloaded.
                                    await UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Newtonsoft.Json.JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            Console.WriteLine(e);
                        }

                        // Reached after success and after a caught failure alike, so the dialog
                        // never stays open.
                        MainScreen.currentActivity.RunOnUiThread(() =>
                        {
                            MainScreen.currentActivity.ProgressDialog.Hide();
                        });

                    });


                    #region Make Day Buttons
                    // A fresh list for each view creation, so buttons from an earlier view are not
                    // reused.
                    this.myButtons = new List<Button>();

                    LinearLayout layout = calendar.FindViewById<LinearLayout>(Resource.Id.calendarLayout);
                    // Every day button is added with the same 50 dp square layout. The selected
                    // button later gets its own 40 dp parameters in the click handler.
                    var layoutParams = new ActionBar.LayoutParams((int)new UnitsTransformation().DipToPixel(Activity, 50), (int)new UnitsTransformation().DipToPixel(Activity, 50));

         
                    // Buttons follow the order of calendarData.dayData, so button i selects
                    // personal day i and is labelled with that day's number.
                    for (int i = 0; i < calendarData.dayData.Count; i++)
                    {
                        myButtons = AddDayButton(myButtons, calendarData.dayData[i].dayNumber, calendarData.dayData[i]);
                    }
                    for (int i = 0; i < myButtons.Count; i++)
                    {
                        layout.AddView(myButtons[i], layoutParams);
                        myButtons[i].SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.agendaTextDayOff)));
                    }
                    // The personal calendar has no arena choice, so the shared layout's spinner is
                    // hidden.
                    Spinner pSpinner = calendar.FindViewById<Spinner>(Resource.Id.arenaSpinner);
                    pSpinner.Visibility = ViewStates.Gone;
                    // Placeholder outside any layout. It is set before PerformClick below, so the
                    // first selection restores this button instead of failing on null.
                    lastButtonPushed = new Button(Activity);
                    #endregion
                    // With no days, or a stored day past the last one, no day is selected.
                    if (Application.selectedDay < myButtons.Count) {
                        myButtons[Application.selectedDay].PerformClick();
                    }
                    
                    return calendar;
                }

                /// <summary>
                /// Same as the event calendar's day button, minus the arena spinner. A click on a
                /// new day stores its index in Application.selectedDay, restyles the old and new
                /// buttons, and shows a personal DayFragment. _daydata is accepted but not read
                /// here.
                /// </summary>
                public List<Button> AddDayButton(List<Button> _buttons, int _numberOfDay, DataClasses.AgendaData.DayData _daydata)
                {
                    ContextThemeWrapper _style = new ContextThemeWrapper(Activity, Resource.Style.ButtonWithoutOverlay);
                    _buttons.Add(new Button(_style));
                    int position = _buttons.Count - 1;

                    _buttons[position].Text = _numberOfDay.ToString();
                    _buttons[position].SetTextSize(Android.Util.ComplexUnitType.Sp, 17);

                    // Captured at creation and later given to the previous selection, undoing its
                    // circle background.
                    Drawable defaultBackground = _buttons[position].Background;

                    _buttons[position].Click += (s, e) =>
                    {
                        // Clicking the selected day again does nothing, so the day list is not
                        // replaced with an identical one.
                        if (lastButtonPushed != _buttons[position])
                        {
                            // DayFragment reads this index when it builds its view, so it must be
                            // set before the transaction below.
                            Application.selectedDay = position;
                            _buttons[position].SetBackgroundResource(Resource.Drawable.circleShapeDay_OnPressed);
                            UnitsTransformation _tools = new UnitsTransformation();
                            float widthInPx = _tools.DipToPixel(40);
                            float heightInPx = _tools.DipToPixel(40);
                            _buttons[position].LayoutParameters = new LinearLayout.LayoutParams((int)widthInPx, (int)heightInPx);
                            _buttons[position].SetTextSize(Android.Util.ComplexUnitType.Sp, 13);
                            _buttons[position].SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.agendaTextDayOn)));
                           
                            // The previous selection goes back to the unselected look: 50 dp, 17
                            // sp, "off" colour.
                            lastButtonPushed.Background = defaultBackground;
                            lastButtonPushed.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.agendaTextDayOff)));
                            _tools = new UnitsTransformation();
                            widthInPx = _tools.DipToPixel(50);
                            heightInPx = _tools.DipToPixel(50);
                            lastButtonPushed.LayoutParameters = new LinearLayout.LayoutParams((int)widthInPx, (int)heightInPx);
                            lastButtonPushed.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
                            // Recorded so the next click can restore this button and so repeat
                            // clicks are ignored.
                            lastButtonPushed = _buttons[position];

                            // Replaces the contents of layoutEventDayListView with a slide
                            // animation.
                            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                            transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
                            // true makes the day view list the personal agenda's events for the
                            // selected day.
                            Android.App.Fragment fragment = new MainScreen.Agenda.DayFragment(true);
                            transaction.Replace(Resource.Id.layoutEventDayListView, fragment);
                            transaction.Commit();

                        }
                    };
                    return _buttons;
                }
            }
            #endregion

            /// <summary>
            /// Lists one day's events. In personal mode it shows a working copy of the personal
            /// day: type 7 events running now get an extra cell from their start up to the current
            /// time, and type 3 entries with an empty title are swapped for the linked event from
            /// the event agenda. In event mode it lists the selected arena's events straight from
            /// the event agenda.
            /// </summary>
            public class DayFragment : Android.App.Fragment
            {
                ListView agendaListView;
                /// <summary>
                /// Chooses the personal list or the event arena list, both in OnCreateView and in
                /// ReloadFinalCalendar.
                /// </summary>
                bool personal;
                /// <summary>
                /// Latest DayFragment to create its view, so other code can reach the visible day
                /// view without a reference to it.
                /// </summary>
                public static DayFragment currentDayFragment;
                /// <summary>
                /// The mode is fixed at construction; the calendar fragments pass true for personal
                /// and false for event.
                /// </summary>
                public DayFragment(bool _personal)
                {
                    personal = _personal;
                }
                /// <summary>
                /// Reads Application.selectedDay, and in event mode
                /// EventCalendarFragment.selectedArena. Both must be valid indexes before this
                /// fragment is shown.
                /// </summary>
                public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle bundle)
                {
                    Android.Views.View dayView = inflater.Inflate(Resource.Layout.day, container, false);
                    currentDayFragment = this;
                    // A new DayData whose list holds the same event entries as the personal day.
                    // Inserting or replacing entries below changes this list only, not the stored
                    // personal day's list.
                    DataClasses.AgendaData.DayData dayData = new AgendaData.DayData();

                    for(int i=0;i< Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent.Count;i++)
                    {
                        dayData.calendarEvent.Add(Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i]);
                    }

                    // Builds text such as "9:5" for 09:05. TimeSpan.Parse reads it as hours and
                    // minutes, giving 09:05:00. Seconds are dropped.
                    var hourMin = DateTime.Now.Hour + ":" + DateTime.Now.Minute;
                    TimeSpan timeInterval = TimeSpan.Parse(hourMin);

                    // Only type 7 events whose day is today get the extra cell. The day's month
                    // must be at least the current month, and its day number must equal today's.
                    for (int i = 0; i < dayData.calendarEvent.Count; i++)
                    {
                        if(dayData.calendarEvent[i].dataType==7)
                        {
                            var month = DateTime.Now.ToLocalTime().Month;
                            // Month and day are compared separately and no year is checked.
                            if (Application.agendaData.personalAgenda.dayData[Application.selectedDay].dayMonth >= month)
                            {
                                var day = DateTime.Now.ToLocalTime().Day;
                                if (Application.agendaData.personalAgenda.dayData[Application.selectedDay].dayNumber == day)
                                {
                                    TimeSpan now = TimeSpan.Parse(hourMin);
                                    // The event must be running: started before now and not yet
                                    // ended. For example, an event from 09:00 to 11:00 at 10:15
                                    // passes. At 08:30 or 11:30 nothing is added.
                                    if (now <= dayData.calendarEvent[i].timeTo)
                                    {
                                        if (now > dayData.calendarEvent[i].timeFrom)
                                        {
                                            // Adds a cell built from the event's start and the
                                            // current time into the working list, here from 09:00
                                            // to 10:15 in the example above.
                                            Application.calendarManager.IntroduceEvent(dayData, Application.calendarManager.CreateUselessCell(dayData.calendarEvent[i].timeFrom, timeInterval));
                                        }
                                        else
                                        {

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Kept in a field so ReloadFinalCalendar can set a new adapter later. This
                    // means ReloadFinalCalendar works only after this method has run.
                    agendaListView = dayView.FindViewById<ListView>(Resource.Id.agendaListView);

                    // Only the personal list gets the linked-event replacement. Event mode lists
                    // the arena's events straight from the event agenda.
                    if (personal) {
                        #region re-check Linked Events

                        // A type 3 entry with an empty title is taken as a link. It is resolved by
                        // searching the event agenda's same day, in the arena given by its
                        // eventArea, for a type 3 event with the same linkedID.
                        for(int eventIndex=0;eventIndex< dayData.calendarEvent.Count;eventIndex++)
                        {
                            if(dayData.calendarEvent[eventIndex].dataType==3)
                                if(dayData.calendarEvent[eventIndex].title=="")
                                {
                                    // eventArea is used as an index into the selected event day's
                                    // arenaData, so it must be within that list.
                                    for(int eventIndex2=0; eventIndex2 < Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent.Count;eventIndex2++)
                                    {
                                        // Each match replaces the entry, so with several matches
                                        // the last one in the arena's list wins. With no match the
                                        // empty-titled entry stays.
                                        if(Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent[eventIndex2].dataType==3)
                                           if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent[eventIndex2].linkedID == dayData.calendarEvent[eventIndex].linkedID)
                                                dayData.calendarEvent[eventIndex] = Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent[eventIndex2];
                                    }
                                }
                        }


                        #endregion
                        // The adapter gets the working list with inserted cells and resolved
                        // links, not the stored personal day.
                        agendaListView.Adapter = new Adapters.DaysListAdapter(this, this.Activity, dayData.calendarEvent, personal, null, false, null, false, null);
                    }
                    else agendaListView.Adapter = new Adapters.DaysListAdapter(this, this.Activity, Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[EventCalendarFragment.selectedArena].eventData.calendarEvent, personal, null,false,null, false, null);
                    // The list adapter is set before the view is returned, so it shows content as
                    // soon as the fragment is attached.
                    return dayView;
                }

                /// <summary>
                /// Clears the static reference so a destroyed fragment is not reached through
                /// currentDayFragment.
                /// </summary>
                public override void OnDestroy()
                {
                    base.OnDestroy();
                    // A replacing fragment may already be registered when this one goes.
                    if (currentDayFragment == this)
                        currentDayFragment = null;
                }

                /// <summary>
                /// Rebuilds the personal day list from the current personal agenda and selectedDay,
                /// with the same time-cell and linked-event steps as OnCreateView. In event mode
                /// the work is done but no adapter is set.
                /// </summary>
                public void ReloadFinalCalendar()
                {
                    // Fresh working copy, so earlier inserted cells and replaced links from a
                    // previous build do not pile up in the stored day.
                    DataClasses.AgendaData.DayData dayData = new AgendaData.DayData();

                    for (int i = 0; i < Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent.Count; i++)
                    {
                        dayData.calendarEvent.Add(Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i]);
                    }

                    // Same "H:M" text built from the current time, so a reload moves the end of
                    // the inserted cell to the new current time.
                    var hourMin = DateTime.Now.Hour + ":" + DateTime.Now.Minute;
                    TimeSpan timeInterval = TimeSpan.Parse(hourMin);

                    // Same rule as in OnCreateView: type 7 events on today's day number that are
                    // running now get a cell from their start up to now.
                    for (int i = 0; i < dayData.calendarEvent.Count; i++)
                    {
                        if (dayData.calendarEvent[i].dataType == 7)
                        {
                            var month = DateTime.Now.ToLocalTime().Month;
                            if (Application.agendaData.personalAgenda.dayData[Application.selectedDay].dayMonth >= month)
                            {
                                var day = DateTime.Now.ToLocalTime().Day;
                                if (Application.agendaData.personalAgenda.dayData[Application.selectedDay].dayNumber == day)
                                {
                                    TimeSpan now = TimeSpan.Parse(hourMin);
                                    if (now <= dayData.calendarEvent[i].timeTo)
                                    {
                                        if (now > dayData.calendarEvent[i].timeFrom)
                                        {
                                            Application.calendarManager.IntroduceEvent(dayData, Application.calendarManager.CreateUselessCell(dayData.calendarEvent[i].timeFrom, timeInterval));
                                        }
                                        else
                                        {

                                        }
                                    }
                                }
                            }
                        }
                    }

                    #region re-check Linked Events

                    // Same link resolution as in OnCreateView: empty-titled type 3 entries take
                    // the last type 3 event with the same linkedID in their arena.
                    for (int eventIndex = 0; eventIndex < dayData.calendarEvent.Count; eventIndex++)
                    {
                        if (dayData.calendarEvent[eventIndex].dataType == 3)
                            if (dayData.calendarEvent[eventIndex].title == "")
                            {
                                for (int eventIndex2 = 0; eventIndex2 < Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent.Count; eventIndex2++)
                                {
                                    if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent[eventIndex2].dataType == 3)
                                        if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent[eventIndex2].linkedID == dayData.calendarEvent[eventIndex].linkedID)
                                            dayData.calendarEvent[eventIndex] = Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[dayData.calendarEvent[eventIndex].eventArea].eventData.calendarEvent[eventIndex2];
                                }
                            }
                    }


                    #endregion

                    // Only the personal list is rebuilt; in event mode the current adapter stays
                    // as it is.
                    if (personal) {
                        var adapter = new Adapters.DaysListAdapter(this, this.Activity, dayData.calendarEvent, personal, null,false, null, false, null);
                        agendaListView.Adapter = adapter;

                        // A newly set adapter is read by the list anyway. This call makes the list
                        // redraw from it.
                        adapter.NotifyDataSetChanged();
                    }
                }

                public static bool actualized = false;
            }
        }
    }

    #region FindUser_Fragment 
    public partial class MainScreen : Android.App.Activity
    {

        public partial class Find : Android.App.Fragment
        {
            /// <summary>
            /// Container found in Init under layout_Bar, next to the header view.
            /// </summary>
            private LinearLayout mLinearLayout;
            private TextView mLinearLayoutHeader; 
            ListView listView;

            EditText _inputSearchBase;
            EditText _inputSearchName;
            EditText _inputSearchProfession;
            EditText _inputSearchEducation;
            EditText _inputSearchSkills;
            EditText _inputSearchLanguage;
            EditText _inputSearchInterests;

            /// <summary>
            /// Adapter for the result list; it is not set in the code here.
            /// </summary>
            ProfileListAdapter _adapter;

            /// <summary>
            /// All users of the event, taken from Application.usersList when Init runs.
            /// </summary>
            List<DataClasses.UserProfile> listData;
            /// <summary>
            /// Results as shown in the list: OnListItemClick reads it by the clicked row's
            /// position, so its order must match the list's rows.
            /// </summary>
            List<DataClasses.UserProfile> finalListData;
            List<DataClasses.UserProfile> finalTotalData;

            Spinner searchCategory_Spinner, selectFilter_Spinner, showSpinner;
            ProfileListAdapter filteredResultsAdapter;
            View find;

            TextView loadingText;
            LinearLayout spinnerLayout;
            LinearLayout searchBoxLayout;

            LinearLayout nameFilterLayout;
            LinearLayout professionFilterLayout;
            LinearLayout educationFilterLayout;
            LinearLayout skillsFilterLayout;
            LinearLayout languageFilterLayout;
            LinearLayout interestsFilterLayout;

            Button deleteNameFilter;
            Button deleteProfessionFilter;
            Button deleteEducationFilter;
            Button deleteSkillsFilter;
            Button deletelanguageFilter;
            Button deleteInterestsFilter;

            LinearLayout addFilterLayout;

            TextView extraButton1;
            TextView extraButton2;
            TextView extraButton3;
            TextView extraButton4;
            TextView extraButton5;

            /// <summary>
            /// Reads Application.userProfile on every access, so it always gives the current
            /// profile, not a copy taken when the fragment was made.
            /// </summary>
            DataClasses.UserProfile UserProfile
            {
                get { return Application.userProfile; }
            }

            /// <summary>
            /// Setup waits for the event's users. If they are already loaded, Init runs now.
            /// Otherwise a progress dialog is shown and Init is attached to OnEventUsersLoaded,
            /// which later hides the dialog at its end.
            /// </summary>
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
            {
                find = inflater.Inflate(Resource.Layout.search, container, false);
                      
                // When the users are already loaded, no dialog is shown. Init's RunOnUiThread then
                // hides a dialog that was not opened.
                if (Application.LoadingStates.EventUsersLoaded == true)
                    Init();
                else
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        ((MainScreen)this.Activity).ProgressDialog.SetMessage("Loading info...");
                        ((MainScreen)this.Activity).ProgressDialog.Show();
                    });
                    // Attached so Init runs once loading ends. OnDestroy detaches it so a
                    // destroyed fragment is not set up.
                    Application.LoadingStates.OnEventUsersLoaded += Init;
                }
                return find;
            }

            /// <summary>
            /// Removing a handler that was never attached has no effect, so this is also correct
            /// for the branch that called Init directly.
            /// </summary>
            public override void OnDestroy()
            {
                base.OnDestroy();
                Application.LoadingStates.OnEventUsersLoaded -= Init;
            }

            /// <summary>
            /// The optional bool lets Init be called with no argument here and also be attached to
            /// OnEventUsersLoaded; the value is not read. Init finds every view in the inflated
            /// layout, records this fragment as current, shows or hides the lock notice, starts
            /// ScanAsync and hides the progress dialog.
            /// </summary>
            private void Init(bool result = true)
            {
                loadingText = find.FindViewById<TextView>(Resource.Id.loadingText);
                loadingText.Text = "Accessing database, please stand by...";
                spinnerLayout = find.FindViewById<LinearLayout>(Resource.Id.spinnerLayout);
                searchBoxLayout = find.FindViewById<LinearLayout>(Resource.Id.textBoxLayout);


                // Registered before the scan starts.
                Application.CurrentFragment = this;


                // listData refers to the shared users list and is not a copy.
                listData = Application.usersList;
                searchCategory_Spinner = find.FindViewById<Spinner>(Resource.Id.searchCategory);
                addFilterLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar0);
                selectFilter_Spinner = find.FindViewById<Spinner>(Resource.Id.selectFilter);
                showSpinner = find.FindViewById<Spinner>(Resource.Id.spinner);

                nameFilterLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar1);
                professionFilterLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar2);
                educationFilterLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar3);
                skillsFilterLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar4);
                languageFilterLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar5);
                interestsFilterLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar6);

                deleteNameFilter = find.FindViewById<Button>(Resource.Id.button1);
                deleteProfessionFilter = find.FindViewById<Button>(Resource.Id.button2);
                deleteEducationFilter = find.FindViewById<Button>(Resource.Id.button3);
                deleteSkillsFilter = find.FindViewById<Button>(Resource.Id.button4);
                deletelanguageFilter = find.FindViewById<Button>(Resource.Id.button5);
                deleteInterestsFilter = find.FindViewById<Button>(Resource.Id.button6);

                _inputSearchBase = find.FindViewById<EditText>(Resource.Id.inputSearchBase);
                _inputSearchName = find.FindViewById<EditText>(Resource.Id.inputSearchName);
                _inputSearchProfession = find.FindViewById<EditText>(Resource.Id.inputSearchProfession);
                _inputSearchEducation = find.FindViewById<EditText>(Resource.Id.inputSearchEducation);
                _inputSearchSkills = find.FindViewById<EditText>(Resource.Id.inputSearchSkills);
                _inputSearchLanguage = find.FindViewById<EditText>(Resource.Id.inputSearchLanguage);
                _inputSearchInterests = find.FindViewById<EditText>(Resource.Id.inputSearchInterests);

                mLinearLayout = find.FindViewById<LinearLayout>(Resource.Id.layout_Bar);
                mLinearLayoutHeader = find.FindViewById<TextView>(Resource.Id.header);
                listView = find.FindViewById<ListView>(Resource.Id.listView_);

                // The search stays under a notice until the event's posting date, built from
                // eventPostYear, eventPostMonth and eventPostDay at midnight.
                DateTime dateNow = System.DateTime.Now;
                DateTime dateRef = new System.DateTime(Application.eventInfo.eventPostYear, Application.eventInfo.eventPostMonth, Application.eventInfo.eventPostDay);
                // The date is shown as month/day/year without leading zeros.
                find.FindViewById<TextView>(Resource.Id.searchWarning_loadingText).Text = "This section is not available yet. It will be unlocked on " + dateRef.Month + "/" + dateRef.Day + "/" + dateRef.Year;
                // From midnight of the posting date on, the notice is hidden. Before that, it
                // stays visible over the search.
                if (dateNow >= dateRef) find.FindViewById<LinearLayout>(Resource.Id.searchWarning).Visibility = ViewStates.Gone;

                // Runs on a worker thread, so Init returns without waiting for the scan.
                Task.Run(ScanAsync);

                // Posted to the UI thread because Init may be called from the loading event rather
                // than from OnCreateView.
                this.Activity.RunOnUiThread(() => ((MainScreen)this.Activity).ProgressDialog.Hide());
            }

         

            /// <summary>
            /// Handles a click on a result row. e.Position indexes finalListData, so that list must
            /// hold the rows in the order they are shown.
            /// </summary>
            private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
            {
                // Builds a new UserProfile with the fields below copied one by one from the
                // clicked entry. Fields not listed keep their default values.
                DataClasses.UserProfile user = new UserProfile()
                {
                    name = finalListData[e.Position].name,
                    lastName = finalListData[e.Position].lastName,
                    email = finalListData[e.Position].email,
                    nationality_1 = finalListData[e.Position].nationality_1,
                    nationality_2 = finalListData[e.Position].nationality_2,
                    language_1 = finalListData[e.Position].language_1,
                    language_2 = finalListData[e.Position].language_2,
                    language_3 = finalListData[e.Position].language_3,
                    language_4 = finalListData[e.Position].language_4,
                    profession = finalListData[e.Position].profession,
                    professionPlace = finalListData[e.Position].professionPlace,
                    professionSince = finalListData[e.Position].professionSince,
                    interest_1 = finalListData[e.Position].interest_1,
                    interest_1_more = finalListData[e.Position].interest_1_more,
                    interest_2 = finalListData[e.Position].interest_2,
                    interest_2_more = finalListData[e.Position].interest_2_more,
                    interest_3 = finalListData[e.Position].interest_3,
                    interest_3_more = finalListData[e.Position].interest_3_more,
                    interest_4 = finalListData[e.Position].interest_4,
                    interest_4_more = finalListData[e.Position].interest_4_more,
                    acExpName_1 = finalListData[e.Position].acExpName_1,
                    acExpPlace_1 = finalListData[e.Position].acExpPlace_1,
                    acExpTimeFrom_1 = finalListData[e.Position].acExpTimeFrom_1,
                    acExpTimeTo_1 = finalListData[e.Position].acExpTimeTo_1,
                    acExpName_2 = finalListData[e.Position].acExpName_2,
                    acExpPlace_2 = finalListData[e.Position].acExpPlace_2,
                    acExpTimeFrom_2 = finalListData[e.Position].acExpTimeFrom_2,
                    acExpTimeTo_2 = finalListData[e.Position].acExpTimeTo_2,
                    acExpName_3 = finalListData[e.Position].acExpName_3,
                    acExpPlace_3 = finalListData[e.Position].acExpPlace_3,
                    acExpTimeFrom_3 = finalListData[e.Position].acExpTimeFrom_3,
                    acExpTimeTo_3 = finalListData[e.Position].acExpTimeTo_3,
                    wExpName_1 = finalListData[e.Position].wExpName_1,
                    wExpPlace_1 = finalListData[e.Position].wExpPlace_1,
                    wExpTimeFrom_1 = finalListData[e.Position].wExpTimeFrom_1,
                    wExpTimeTo_1 = finalListData[e.Position].wExpTimeTo_1,
                    wExpName_2 = finalListData[e.Position].wExpName_2,
                    wExpPlace_2 = finalListData[e.Position].wExpPlace_2,
                    wExpTimeFrom_2 = finalListData[e.Position].wExpTimeFrom_2,
                    wExpTimeTo_2 = finalListData[e.Position].wExpTimeTo_2,
                    wExpName_3 = finalListData[e.Position].wExpName_3,
                    wExpPlace_3 = finalListData[e.Position].wExpPlace_3,
                    wExpTimeFrom_3 = finalListData[e.Position].wExpTimeFrom_3,
                    wExpTimeTo_3 = finalListData[e.Position].wExpTimeTo_3,
                    merit_1 = finalListData[e.Position].merit_1,
                    merit_2 = finalListData[e.Position].merit_2,
                    merit_3 = finalListData[e.Position].merit_3,
                    merit_4 = finalListData[e.Position].merit_4,
                    skill_1 = finalListData[e.Position].skill_1,
                    skill_2 = finalListData[e.Position].skill_2,
                    skill_3 = finalListData[e.Position].skill_3,
                    skill_4 = finalListData[e.Position].skill_4
                };

                // The profile is turned into JSON with Newtonsoft.Json.
                string serialized = JsonConvert.SerializeObject(user);
            }
        }
    }
    #endregion
}
