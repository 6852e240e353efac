/*
 * Builds the rows of a one-day agenda list and wires each row's buttons to change the signed-in
 * user's personal agenda, a contact's agenda and both users' notification lists on the server.
 * GetView inflates a new row on every call, sizes it from the entry's duration and styles it by
 * the numeric dataType. It then attaches click handlers that show the current activity's progress
 * dialog, do the network and agenda work inside Task.Run, and post back to the UI thread to
 * refresh. The adapter and its nested dialogs share state through static members of Application,
 * MainScreen, Contact and IncomingMeetingRequest, such as the selected day, the selected arena,
 * the selected cell and the loaded agendas. CustomDialogFragment picks a time inside a free slot
 * and either saves a personal entry or places a proposed meeting time. The two detail dialogs show
 * a tapped entry and let it be deleted or added to the personal agenda.
 */
using Android.App;
using Android.Views;
using System.Collections.Generic;
using DataClasses;
using Managers;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.OS;
using System;
using System.Threading.Tasks;
using Android.Support.Design.Widget;
using System.Linq;
using Android.Support.V4.Content;
using System.Diagnostics;
using Activity = Android.App.Activity;
using Newtonsoft.Json;
using Java.Lang.Reflect;
using Android.Runtime;
using Tools;
using static Tools.CommunitactionTools;
using TaltaTra;
using Application = TaltaTra.Application;

namespace Adapters
{
    /// <summary>
    /// Adapter over a list of calendar entries for one day. The constructors keep the list by
    /// reference and do not copy it, so Count and the rows follow later changes to it once
    /// NotifyDataSetChanged is raised. The constructor flags decide which buttons and tap actions
    /// each row offers.
    /// </summary>
    public class DaysListAdapter : BaseAdapter<AgendaData.DayData.CalendarEvent>
    {
        /// <summary>
        /// Activity used to inflate rows, read colors and post work to the UI thread. In the
        /// Contact and IncomingMeetingRequest paths it is also cast to that activity type so
        /// Refresh can be called on it.
        /// </summary>
        Activity context;
        /// <summary>
        /// Only the second constructor sets this field. The MainScreen paths and
        /// CustomDialogFragment cast it to MainScreen.Agenda.DayFragment to call
        /// ReloadFinalCalendar, so those paths need an adapter that was built with a DayFragment.
        /// </summary>
        Fragment parentFragment;
        List<AgendaData.DayData.CalendarEvent> list;
        /// <summary>
        /// Day shown by this adapter. Type 8 rows and the Contact and IncomingMeetingRequest cancel
        /// paths remove entries from it by row position. In those two activities its dayMonth and
        /// dayNumber also drive the button date checks. CustomDialogFragment reads and replaces it
        /// through its DayData property.
        /// </summary>
        AgendaData.DayData dayDatas;
        /// <summary>
        /// Passed on to CustomDialogFragment. There, true makes the chosen time a proposed slot of
        /// type 8, and false makes it a new personal entry of type 3.
        /// </summary>
        bool selected;
        /// <summary>
        /// Agenda that CustomDialogFragment clears of earlier type 8 entries before it places a new
        /// proposal. The dialog reaches it through its CollatedAgenda property.
        /// </summary>
        AgendaData.PersonalAgenda collatedAgenda;
        /// <summary>
        /// True when the rows belong to the user's own agenda. For types 3, 5 and 9 it chooses
        /// between the delete or cancel handlers and the add-to-agenda or cancel variants, and it
        /// sets the icon.
        /// </summary>
        bool personal = false;
        /// <summary>
        /// Set only when the first constructor gets isDialog equal to "yes". When true, rows open
        /// no detail dialog or meeting screen on tap, and the cancel button and tap hint are
        /// hidden.
        /// </summary>
        bool isFromDialog = false;
        /// <summary>
        /// Retrieve mode. Type 3 delete handlers skip their agenda work. Type 8 rows show the
        /// waiting label instead of a remove button. Free slots open no dialog.
        /// </summary>
        bool isRetrieve;
        /// <summary>
        /// Stored from the constructor. The cancel handlers below declare their own local
        /// contactEmail, taken from item.waitingForUser.
        /// </summary>
        string contactEmail;
        /// <summary>
        /// Time of day when GetView last ran, parsed from an hour:minute string. On today's date,
        /// the cancel and pick buttons are hidden once this passes the entry's end.
        /// </summary>
        TimeSpan currentTime;

        /// <summary>
        /// The snackbar is read from Application on each access, so the instance current at that
        /// moment is used.
        /// </summary>
        Android.Support.Design.Widget.Snackbar UserSnackBar => Application.UserSnackBar;
        Android.Support.Design.Widget.Snackbar DeveloperSnackbar => Application.DeveloperSnackBar;
        /// <summary>
        /// Returns the progress dialog of whichever of the three supported activities is current,
        /// matched by reference against each activity's static current instance. Any other activity
        /// gives null. Callers call SetMessage and Show on the result directly, so the handlers
        /// below are usable only while MainScreen, Contact or IncomingMeetingRequest is in front.
        /// </summary>
        Android.App.ProgressDialog ProgressDialog
        {
            get
            {
                if (Application.CurrentActivity == MainScreen.currentActivity)
                    return ((TaltaTra.MainScreen)Application.CurrentActivity).ProgressDialog;
                else if (Application.CurrentActivity == Contact.currentContactClass)
                    return ((Contact)Application.CurrentActivity).ProgressDialog;
                else if (Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                    return ((IncomingMeetingRequest)Application.CurrentActivity).ProgressDialog;
                else
                    return null;
            }
        }

        /// <summary>
        /// Constructor without a parent fragment. isDialog is compared with the exact string "yes",
        /// so any other value, null included, leaves isFromDialog false.
        /// </summary>
        public DaysListAdapter(Activity _context, List<AgendaData.DayData.CalendarEvent> _list, bool _personal, AgendaData.DayData _dayData = null, bool _selected = false, AgendaData.PersonalAgenda _collatedAgenda = null, bool _isRetrieve = false, string _contactEmail = null, string isDialog = null)
        {
            list = _list;
            context = _context;
            personal = _personal;
            dayDatas = _dayData;
            selected = _selected;
            collatedAgenda = _collatedAgenda;
            isRetrieve = _isRetrieve;
            contactEmail = _contactEmail;
            if (isDialog == "yes")
                isFromDialog = true;
        }

        /// <summary>
        /// Constructor that keeps the parent fragment needed by the MainScreen refresh paths. It
        /// takes no isDialog argument, so isFromDialog stays false for adapters built this way.
        /// </summary>
        public DaysListAdapter (Fragment _parentFragment, Activity _context, List<AgendaData.DayData.CalendarEvent> _list, bool _personal, AgendaData.DayData _dayData = null, bool _selected = false, AgendaData.PersonalAgenda _collatedAgenda = null, bool _isRetrieve = false, string _contactEmail = null)
        {
            list = _list;
            context = _context;
            parentFragment = _parentFragment;
            personal = _personal;
            dayDatas = _dayData;
            selected = _selected;
            collatedAgenda = _collatedAgenda;
            isRetrieve = _isRetrieve;
            contactEmail = _contactEmail;
        }

        /// <summary>
        /// The row count comes straight from the shared list, so the list must already reflect a
        /// removal before NotifyDataSetChanged is raised.
        /// </summary>
        public override int Count => list.Count;

        /// <summary>
        /// Row ids are positions, so a row's id changes whenever a row above it is removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// An index outside the list is caught, written to the console and returned as null instead
        /// of an exception.
        /// </summary>
        public override AgendaData.DayData.CalendarEvent this[int position]
        {
            get
            {
                try
                {
                    return list[position];
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds one row. Every call inflates a new item_dayevent view and ignores convertView, so
        /// the += click handlers below go onto a new view each time and never pile up on a recycled
        /// row. Types 0 to 6 and 8 to 10 share the main layout and are styled by the switch. Type 7
        /// free slots get a separate layout. Any other type returns the first inflated view with no
        /// setup.
        /// </summary>
        public override View GetView(int _position, View convertView, ViewGroup parent)
        {
            View iView = convertView;
            // Builds an unpadded hour:minute string such as "9:5", which TimeSpan.Parse reads as
            // 09:05. The cancel handlers capture this same string and send it as the timePosted of
            // their cancel notification.
            string timeNow = DateTime.Now.Hour + ":" + DateTime.Now.Minute;
            currentTime = TimeSpan.Parse(timeNow);
            // _position must lie inside the list, because item fields are read below without a
            // check.
            var item = this[_position];

            // A new CalendarManager for this row, captured by the row's click handlers.
            CalendarManager calendarManager = new CalendarManager();

            // attachToRoot is false, so the row comes back unattached, as ListView expects from an
            // adapter.
            iView = context.LayoutInflater.Inflate(Resource.Layout.item_dayevent, parent, false);
            // Every type except 7 uses this layout. Type 7 is handled by the else-if further down.
            if (item.dataType == 0 || 
                item.dataType == 1 || 
                item.dataType == 2 ||
                item.dataType == 3 ||
                item.dataType == 4 ||
                item.dataType == 5 ||
                item.dataType == 6 ||
                item.dataType == 8 ||
                item.dataType == 9 ||
                item.dataType == 10)
            {
                var textTitle = iView.FindViewById<TextView>(Resource.Id.calendarInfo_Label);
                var textDescription = iView.FindViewById<TextView>(Resource.Id.description_Label);
                var textTimeFrom = iView.FindViewById<TextView>(Resource.Id.timeFrom_Label);
                var textTimeTo = iView.FindViewById<TextView>(Resource.Id.timeTo_Label);
                var textTo = iView.FindViewById<TextView>(Resource.Id.firstPointLabel);
                var waitingConfirmationLabel = iView.FindViewById<TextView>(Resource.Id.waitingConfirmationLabel);
                var cancelButton = iView.FindViewById<ImageButton>(Resource.Id.cancelEventButton);
                var rowView = iView.FindViewById<LinearLayout>(Resource.Id.timeLayout);
                var linearLayoutTitle = iView.FindViewById<LinearLayout>(Resource.Id.dataHolder);
                var linearLayoutDescription = iView.FindViewById<LinearLayout>(Resource.Id.descriptionLayout);
                var linearDescriptionCell = iView.FindViewById<LinearLayout>(Resource.Id.descriptionCell);

                //Set texts
                textTitle.Text = item.title;
                // Default tap hint. It is cleared again for rows under height 67, for type 2 and
                // when the adapter sits inside a dialog.
                textDescription.Text = "Tap to see details";
                // The colon is escaped, as custom TimeSpan formats require, so 9 hours 5 minutes
                // shows as 09:05.
                textTimeFrom.Text = item.timeFrom.ToString(@"hh\:mm");
                textTimeTo.Text = item.timeTo.ToString(@"hh\:mm");
                textTo.Text = "to";
                // Each view starts from a known state here, and each case below changes only what
                // it needs.
                waitingConfirmationLabel.Visibility = ViewStates.Gone;
                cancelButton.Visibility = ViewStates.Gone;
                rowView.Visibility = ViewStates.Visible;
                textTo.Visibility = ViewStates.Visible;
                textTimeTo.Visibility = ViewStates.Visible;
                textDescription.Visibility = ViewStates.Visible;
                textTitle.Visibility = ViewStates.Visible;

                //Clear default background of some elements
                textTitle.Background = null;
                // Type 2 later sets a white background on this layout, and types 3 to 5, 8 and 9
                // set a colored one.
                linearLayoutTitle.Background = null;

                //Set default color of labels to White
                textTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                textTimeTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                cancelButton.Background = null;
                linearLayoutDescription.Background = null;
                textDescription.Background = null;
                //Calculate the View size for this block
                TimeSpan viewSize;
                // height is counted in minutes and turned into dip by IntDipToPixel, so one minute
                // of event time gives one dip of row height.
                int height = 0;
                // Duration of the entry. viewSize is used for sizing, and the equal compareSize is
                // used for the 50-minute test.
                viewSize = item.timeTo - item.timeFrom;
                var compareSize = item.timeTo - item.timeFrom;

                //Create a new params with params for the item
                ActionBar.LayoutParams parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, ActionBar.LayoutParams.MatchParent);
                //Set item linearLayout padding = 0
                linearDescriptionCell.SetPadding(0, 0, 0, 0);

                //Set height for parms
                //If the event isn't outsiderule (first hour of the day)
                if (item.dataType != 0 && item.dataType != 1)
                {
                    //Drawear el tiempo en estructura de celda de evento. Si es menor a 50 minutos, drawear igual un hueco de 50 minutos

                    if (compareSize > new TimeSpan(0,50,0))
                    {
                        // Height is the Minutes part plus 60 for each whole hour, and days are
                        // ignored. Example: 1 h 30 min gives 30 + 60 = 90, and 2 h 05 min gives 5
                        // + 120 = 125.
                        height = viewSize.Minutes;
                        if (viewSize.Hours != 0)
                        {
                            for (var hour = 0; hour < viewSize.Hours; hour++)
                            {
                                height += 60;
                            }
                        }
                        // The row is as many dip tall as the entry has minutes, so longer entries
                        // get proportionally taller rows.
                        parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, new Tools.UnitsTransformation().IntDipToPixel(context, height));
                    }
                    else
                    {
                        //Drawear en un padding de 50 minutos
                        height = viewSize.Minutes;
                        // Entries of 50 minutes or less all get a 50 dip row, while height keeps
                        // their real minutes, so the short-row text clearing below still applies.
                        // Example: a 20-minute entry gets a 50 dip row but height 20.
                        parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, new Tools.UnitsTransformation().IntDipToPixel(context, 50));
                    }
                }
                //If the event is outsiderule (first hour of the day)
                else if (item.dataType == 1 || item.dataType == 0)
                {
                    // Types 0 and 1 get a fixed 50 dip row whatever their duration.
                    height = 50;
                    parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, new Tools.UnitsTransformation().IntDipToPixel(context, height));
                }
                
                // Set before the switch. Case 6 may replace it with a 1 pixel row.
                iView.LayoutParameters = parms;
                // Each case styles one type. Types 0 and 1 show only the start time and title.
                // Type 2 is a plain white bar. Type 3 deletes or adds an entry. Type 4 looks like
                // 3 but has no button. Types 5 and 9 can be canceled after a confirmation. Type 6
                // is a bar with no time row. Type 8 is a proposed time. Type 10 keeps the
                // defaults.
                switch (item.dataType)
                {
                    // Types 0 and 1 differ only in the title background color.
                    case 0:
                        rowView.SetBackgroundResource(Resource.Color.codeBlue);
                        textTo.Visibility = ViewStates.Gone;
                        textTimeTo.Visibility = ViewStates.Gone;
                        textDescription.Visibility = ViewStates.Gone;
                        textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.blackTextColor)));
                        textTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeGray)));
                        break;
                    case 1:
                        rowView.SetBackgroundResource(Resource.Color.codeBlue);
                        textTo.Visibility = ViewStates.Gone;
                        textTimeTo.Visibility = ViewStates.Gone;
                        textDescription.Visibility = ViewStates.Gone;
                        textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.blackTextColor)));
                        textTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.zxingBackground)));
                        break;
                    case 2://Blockbar
                        textTitle.Background = null;
                        linearLayoutTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        rowView.SetBackgroundResource(Resource.Color.whiteColor);
                        linearLayoutTitle.SetBackgroundResource(Resource.Color.whiteColor);
                        // Type 2 rows never show the tap hint.
                        textDescription.Text = "";
                        break;
                    case 3://Personal event
                        rowView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTimeTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        linearLayoutDescription.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        // Shown here. The date check after the switch may hide it again for past
                        // days or for an end time already passed.
                        cancelButton.Visibility = ViewStates.Visible;
                        linearLayoutTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textDescription.SetBackgroundResource(Resource.Color.whiteColor);
                        // Adds 2 dip of bottom padding to the description cell. Types 4, 5, 8 and
                        // 9 use the same padding.
                        linearDescriptionCell.SetPadding(0, 0, 0, new Tools.UnitsTransformation().IntDipToPixel(context, 2));

                        //Here goes the delete function
                        if (personal)
                        {
                            // In the user's own agenda the button deletes the entry. In the else
                            // branch it adds the event to the personal agenda instead.
                            cancelButton.SetImageResource(Resource.Drawable.deletewhiteicon);
                            var now = DateTime.Now.ToLocalTime();
                            var timeOfDay = new TimeSpan(now.Hour, now.Minute, now.Second);

                            // Delete flow. The progress dialog is posted to the UI thread. Then,
                            // on a worker thread, the entry is removed from the personal agenda
                            // and the whole agenda is uploaded as JSON. If the server refuses, the
                            // removal is undone.
                            cancelButton.Click += (s, e) =>
                            {
                                context.RunOnUiThread(() =>
                                {
                                    // The message is set each time because the same dialog object
                                    // is shared with the cancel actions, which use other texts.
                                    ProgressDialog.SetMessage("Saving on cloud...");
                                    ProgressDialog.Show();
                                });
                                Task.Run(async () =>
                                {
                                    // In retrieve mode the agenda work is skipped.
                                    if (!isRetrieve)
                                    {
                                        // The adapter list may hold type 10 preview rows that are
                                        // not stored in the personal agenda. One is subtracted for
                                        // each preview above this row to map the row to its
                                        // agenda index. Example: row 4 with one preview above it
                                        // gives index 3.
                                        var fixedPosition = _position;
                                        for (int i = 0; i < _position; i++)
                                            if (list[i].dataType == 10)
                                                fixedPosition--;

                                        // The Contact screen lists its own day with the contact's
                                        // busy times merged in, so there the entry is found in
                                        // Contact.selectedDay by its start time.
                                        var agendaDay = Application.selectedDay;
                                        // In the Contact activity both the day and the index found
                                        // above are replaced. In the other activities the preview
                                        // mapping stands.
                                        if (Application.CurrentActivity == Contact.currentContactClass)
                                        {
                                            agendaDay = Contact.selectedDay;
                                            // FindIndex returns the first type 3 entry whose start
                                            // equals this row's start, so of two personal entries
                                            // that start at the same time, the earlier one in the
                                            // list is taken.
                                            fixedPosition = Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent.FindIndex(c => c.dataType == 3 && c.timeFrom == item.timeFrom);
                                        }

                                        // Kept so the entry can be put back with IntroduceEvent if
                                        // the upload is refused.
                                        var preDeletedCell = Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent[fixedPosition];

                                        // The agenda changes locally before the upload, so the
                                        // JSON that is sent already lacks the entry.
                                        calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[agendaDay], fixedPosition);
                                        // The whole personal agenda is serialized and sent, not
                                        // just the change. The reply is compared with a fixed
                                        // failure text.
                                        var responseFromUpload = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));

                                        // Only the exact reply "cannot upload personal agenda"
                                        // counts as failure. Any other reply is treated as
                                        // success.
                                        if (responseFromUpload != "cannot upload personal agenda")
                                        {

                                            context.RunOnUiThread(() => {
                                                // NotifyDataSetChanged must run on the UI thread, so
                                                // the worker posts it there.
                                                NotifyDataSetChanged();
                                            });

                                            UserSnackBar.SetText("Event deleted").Show();
                                        }
                                        else
                                        {
                                            // Rollback. The saved entry is inserted again through
                                            // IntroduceEvent, so the local agenda matches what the
                                            // server kept.
                                            Application.calendarManager.IntroduceEvent(Application.agendaData.personalAgenda.dayData[agendaDay], preDeletedCell);
                                            UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                                        }

                                        // The refresh depends on the current activity. MainScreen
                                        // reloads the day fragment. Contact and
                                        // IncomingMeetingRequest also drop the row from their
                                        // shown day and call Refresh.
                                        if (Application.CurrentActivity == MainScreen.currentActivity)
                                            context.RunOnUiThread(() => {
                                                ProgressDialog.Dismiss();
                                                NotifyDataSetChanged();
                                                ((MainScreen.Agenda.DayFragment)parentFragment).ReloadFinalCalendar();
                                            });

                                        if (Application.CurrentActivity == Contact.currentContactClass)
                                            context.RunOnUiThread(async () => {
                                                ProgressDialog.Dismiss();
                                                // The shown day is separate from the personal
                                                // agenda, so the row also has to leave dayDatas,
                                                // here by adapter position.
                                                calendarManager.RemoveEvent(dayDatas, _position);
                                                NotifyDataSetChanged();
                                                // Refresh is awaited inside the UI-thread lambda,
                                                // which makes that lambda async void.
                                                await ((Contact)context).Refresh();
                                            });

                                        if (Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                                            context.RunOnUiThread(async () => {
                                                ProgressDialog.Dismiss();
                                                // As for Contact, the shown day loses the row by
                                                // position before the activity refreshes.
                                                calendarManager.RemoveEvent(dayDatas, _position);
                                                NotifyDataSetChanged();
                                                await ((IncomingMeetingRequest)context).Refresh();
                                            });
                                    }
                                });
                            };

                            // Tapping the row opens a detail dialog. A linkedID equal to 9999999
                            // selects the personal-entry dialog, and any other value selects the
                            // event dialog.
                            if (!isFromDialog)
                                iView.Click += (s, e) =>
                                {
                                    if (item.linkedID == 9999999)
                                    {
                                        // Both dialogs get this adapter, the shared list and the
                                        // row position, so their delete can repeat the
                                        // preview-to-index mapping and refresh this list.
                                        Dialog_PersonalSomethingCalendarCell dialog = new Dialog_PersonalSomethingCalendarCell(item, personal, context, isRetrieve, _position, parentFragment, this, list);
                                        dialog.Show(context.FragmentManager, "Add new event");
                                    }
                                    else
                                    {
                                        Dialog_EventSomethingCalendarCell dialog = new Dialog_EventSomethingCalendarCell(item, personal, context, isRetrieve, _position, parentFragment, this, list);
                                        dialog.Show(context.FragmentManager, "Add new event");
                                    }
                                };
                        }
                        else
                        {
                            var now = DateTime.Now.ToLocalTime();
                            var timeOfDay = new TimeSpan(now.Hour, now.Minute, now.Second);
                            // Outside the personal agenda the button adds the event to the
                            // personal agenda instead of deleting anything.
                            cancelButton.SetImageResource(Resource.Drawable.cancelwhiteicon);

                            // Add flow. The event's times, type, linked id and arena are copied.
                            // The copy is refused if it clashes with a blocking personal entry.
                            // Otherwise it is inserted and the agenda uploaded, and on success the
                            // personal view is opened.
                            cancelButton.Click += (s, e) =>
                            {
                                context.RunOnUiThread(() =>
                                {
                                    ProgressDialog.SetMessage("Saving on cloud...");
                                    ProgressDialog.Show();
                                });
                                Task.Run(async () =>
                                {
                                    // The source event is read from the event agenda at
                                    // Application.selectedDay and the arena chosen in
                                    // EventCalendarFragment, indexed by this row's position. The
                                    // adapter list must therefore line up one to one with that
                                    // arena's event list.
                                    AgendaData.DayData.CalendarEvent selectedCell = Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[MainScreen.Agenda.EventCalendarFragment.selectedArena].eventData.calendarEvent[_position];

                                    // Title and description are not copied and stay unset in the
                                    // personal copy.
                                    AgendaData.DayData.CalendarEvent eventData = new AgendaData.DayData.CalendarEvent
                                    {
                                        dataType = selectedCell.dataType,
                                        timeFrom = selectedCell.timeFrom,
                                        timeTo = selectedCell.timeTo,
                                        linkedID = selectedCell.linkedID,
                                        eventArea = MainScreen.Agenda.EventCalendarFragment.selectedArena
                                    };

                                    bool showSnack = false;
                                    // Overlap check: the session clashes if its start or its end
                                    // falls inside an existing personal entry, or if it holds a
                                    // whole entry. Edges count, so an entry ending at 10:00 blocks
                                    // a session starting at 10:00. Type 7 free slots never block.
                                    for (int i = 0; i < Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent.Count; i++)
                                    {
                                        // Example: a session from 09:00 to 12:00 against an entry
                                        // from 10:00 to 11:00 fails the first two tests and
                                        // matches the third, because the session holds the whole
                                        // entry.
                                        if ((eventData.timeFrom >= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeFrom && eventData.timeFrom <= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeTo) || (eventData.timeTo >= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeFrom && eventData.timeTo <= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeTo) || (eventData.timeFrom <= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeFrom && eventData.timeTo >= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeTo))
                                        {
                                            if (Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].dataType != 7)
                                            {
                                                showSnack = true;
                                            }
                                        }
                                    }
                                    // One clash is enough to refuse. The loop still checks every
                                    // entry, but only the flag is used.
                                    if (showSnack)
                                    {
                                        context.RunOnUiThread(() => ProgressDialog.Dismiss());

                                        UserSnackBar.SetText("You have events in your personal agenda at the Selected Time").Show();
                                        // Returns before anything changes, so the agenda stays as
                                        // it was.
                                        return;
                                    }

                                    // IntroduceEvent returns the updated DayData, which replaces
                                    // the stored day.
                                    Application.agendaData.personalAgenda.dayData[Application.selectedDay] = calendarManager.IntroduceEvent(Application.agendaData.personalAgenda.dayData[Application.selectedDay], eventData);
                                    var agendaUploadResponse = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));

                                    if (agendaUploadResponse != "cannot upload personal agenda")
                                    {
                                        UserSnackBar.SetText("Event added").Show();
                                        // After a successful upload, a tap on the personal agenda
                                        // button is simulated on the UI thread.
                                        context.RunOnUiThread(() => { MainScreen.Agenda.personalAgButton.PerformClick(); });
                                    }
                                    else
                                    {
                                        // On failure the server copy is fetched again with the
                                        // token "NO TOKEN". When the reply is not empty, it
                                        // replaces the local agenda and so discards the insertion
                                        // made above.
                                        var response_downloadUserAgenda = await ServerConnection.UserFunctions.DownloadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, "NO TOKEN");
                                        RetrievedUserAgenda retrievedUserAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(response_downloadUserAgenda);

                                        //Update tokens
                                        if (retrievedUserAgenda.tokenPersAgenda != "")
                                            Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;
                                        // An empty string from the server means there is nothing
                                        // to replace, so the local value is kept.
                                        if (retrievedUserAgenda.personalAgendaJson != "")
                                            Application.agendaData.personalAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);

                                        UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                                    }

                                    // Reached on both success and failure. The clash case closed
                                    // the dialog before it returned.
                                    context.RunOnUiThread(() => { ProgressDialog.Dismiss(); });
                                });
                            };

                            // Event rows outside the personal agenda open the event dialog on tap,
                            // with no linkedID test.
                            if (!isFromDialog)
                                iView.Click += (s, e) =>
                                {
                                    Dialog_EventSomethingCalendarCell dialog = new Dialog_EventSomethingCalendarCell(item, personal, context, isRetrieve, _position, parentFragment, this, list);
                                    dialog.Show(context.FragmentManager, "Add new event");
                                };
                        }

                        break;
                    // Type 4 looks like type 3, but its button is hidden right away. The date
                    // check after the switch only shows buttons for type 3, so type 4 never shows
                    // one.
                    case 4:
                        rowView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTimeTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        linearLayoutDescription.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        cancelButton.Visibility = ViewStates.Visible;
                        linearLayoutTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textDescription.SetBackgroundResource(Resource.Color.whiteColor);
                        linearDescriptionCell.SetPadding(0, 0, 0, new Tools.UnitsTransformation().IntDipToPixel(context, 2));
                        cancelButton.Visibility = ViewStates.Gone;
                        break;
                    case 5:
                        rowView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTimeTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        linearLayoutDescription.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        cancelButton.Visibility = ViewStates.Visible;
                        linearLayoutTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textDescription.SetBackgroundResource(Resource.Color.whiteColor);
                        linearDescriptionCell.SetPadding(0, 0, 0, new Tools.UnitsTransformation().IntDipToPixel(context, 2));

                        // Type 5 is a meeting with a contact, whose email is item.waitingForUser.
                        // In the user's own agenda the button cancels it after a Yes in the
                        // confirmation dialog.
                        if (personal)
                        {
                            cancelButton.SetImageResource(Resource.Drawable.deletewhiteicon);

                            var now = DateTime.Now.ToLocalTime();
                            var timeOfDay = new TimeSpan(now.Hour, now.Minute, now.Second);

                            // Cancel flow. The contact's agenda token is fetched, and the matching
                            // notification is removed from the user's list. In the contact's list,
                            // the user's earlier notification is replaced by a cancel notice. Both
                            // lists are then sent, and the meeting is removed from both agendas.
                            cancelButton.Click += (s, e) =>
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(context);
                                builder.SetMessage("Are you sure you want to cancel the meeting?");
                                builder.SetPositiveButton("Yes", (x, v) =>
                                {
                                    Task.Run(async () =>
                                    {
                                        context.RunOnUiThread(() =>
                                        {
                                            ProgressDialog.SetMessage("Canceling meeting...");
                                            ProgressDialog.Show();
                                        });

                                        var canContinue = false;
                                        // This local hides the contactEmail field, so the contact
                                        // is taken from the meeting entry itself.
                                        var contactEmail = item.waitingForUser;

                                        // The contact agenda is downloaded for its
                                        // tokenPersAgenda, which SendMeetingRequest needs below.
                                        var responseFromContactAgenda = await ServerConnection.ContactFunctions.DownloadContactAgenda(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail);
                                        // The reply is a RetrievedUserAgenda that wraps the agenda
                                        // JSON and its token.
                                        var retrievedContactAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(responseFromContactAgenda);
                                        var contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;
                                        var contactAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedContactAgenda.personalAgendaJson);

                                        // The user's own notifications come through the same
                                        // contact call, with the user's own email as the target.
                                        var responseFromSelfNotifications = await ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                                        var retrievedSelfNotifications = JsonConvert.DeserializeObject<RetrievedNotificationsData>(responseFromSelfNotifications);
                                        // notificationsData arrives as a JSON string inside the
                                        // JSON reply, so it is deserialized a second time into the
                                        // list.
                                        var selfNotificationsData = JsonConvert.DeserializeObject<System.Collections.Generic.List<NotificationsData>>(retrievedSelfNotifications.notificationsData);
                                        var selfNotificationsToken = retrievedSelfNotifications.tokenNotifications;
                                        var _timePosted = "";

                                        int currentCount = selfNotificationsData.Count;
                                        try
                                        {
                                            // A notification matches when its selected cell waits
                                            // for the same contact and its timePosted equals the
                                            // meeting's linkedNotificationTimeReceived. A match
                                            // sets canContinue and records that timePosted.
                                            for (int i = 0; i < selfNotificationsData.Count; i++)
                                            {
                                                if (selfNotificationsData[i].selectedCell != null && selfNotificationsData[i].selectedCell.waitingForUser == item.waitingForUser)
                                                {
                                                    if (selfNotificationsData[i].timePosted == item.linkedNotificationTimeReceived)
                                                    {
                                                        _timePosted = selfNotificationsData[i].timePosted;
                                                        selfNotificationsData.Remove(selfNotificationsData[i]);
                                                        canContinue = true;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // An exception during the scan also lets the cancel go
                                            // on.
                                            canContinue = true;
                                            Console.WriteLine(ex);
                                        }

                                        // Serialized after the scan, so the upload carries the
                                        // list without the matched notification.
                                        var newSelfNotificationsData = JsonConvert.SerializeObject(selfNotificationsData);

                                        // The contact's notification list and token are fetched
                                        // the same way, with the contact's email as the target.
                                        var responseFromContactNotifications = await ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail);
                                        var retrievedContactNotifications = JsonConvert.DeserializeObject<RetrievedNotificationsData>(responseFromContactNotifications);
                                        var contactNotificationsData = JsonConvert.DeserializeObject<System.Collections.Generic.List<NotificationsData>>(retrievedContactNotifications.notificationsData);
                                        var contactNotificationsToken = retrievedContactNotifications.tokenNotifications;

                                        // Removes the user's earlier notification to the contact,
                                        // found by the timePosted of the notification matched
                                        // above.
                                        for (int i = 0; i < contactNotificationsData.Count; i++)
                                        {
                                            if (contactNotificationsData[i].sender == Application.userProfile.email)
                                            {
                                                if(contactNotificationsData[i].timePosted == _timePosted)
                                                {
                                                    contactNotificationsData.Remove(contactNotificationsData[i]);
                                                }
                                            }
                                        }

                                        // The cancel notice carries the hour:minute string from
                                        // when the row was drawn, not the time of the tap.
                                        contactNotificationsData.Add(new NotificationsData
                                        {
                                            title = Application.userProfile.name + " " + Application.userProfile.lastName + " has canceled the meeting",
                                            subTitle = "Tap to see details",
                                            timePosted = timeNow,
                                            sender = Application.userProfile.email,
                                            message = "Canceled_meeting_request"
                                        });

                                        // Serialized after the old notice was removed and the
                                        // cancel notice added.
                                        var newNotificationsData = JsonConvert.SerializeObject(contactNotificationsData);

                                        // Nothing is sent unless a notification matched or the
                                        // scan threw. A reply equal to the fixed token-failure
                                        // text from the contact notification fetch also stops the
                                        // send.
                                        if (canContinue)
                                        {
                                            if (responseFromContactNotifications != "Something failed checking the tokenSession")
                                            {
                                                // SendMeetingRequest uploads both notification lists
                                                // with their tokens. Its reply is parsed below as
                                                // the contact's updated agenda.
                                                var response = await ServerConnection.MeetingFunctions.SendMeetingRequest(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail, contactTokenPersAgenda, contactNotificationsToken, newNotificationsData, selfNotificationsToken, newSelfNotificationsData, Application.userProfile.name + " " + Application.userProfile.lastName + " has canceled the meeting", "Tap to see details");

                                                // The day index starts at 0 and is replaced by the
                                                // selected day of whichever activity is current.
                                                var agendaDay = 0;
                                                if(Application.CurrentActivity == Contact.currentContactClass)
                                                    agendaDay = Contact.selectedDay;
                                                if (Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                                                    agendaDay = IncomingMeetingRequest.selectedDay;
                                                if (Application.CurrentActivity == MainScreen.currentActivity)
                                                    agendaDay = Application.selectedDay;

                                                // Removes the first personal entry with the same
                                                // start time, of any type, and then uploads. The
                                                // break stops after one removal.
                                                for (int i = 0; i < Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent.Count; i++)
                                                {
                                                    if (Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent[i].timeFrom == item.timeFrom)
                                                    {
                                                        Application.calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[agendaDay], i);

                                                        // Posted to the UI thread, as NotifyDataSetChanged
                                                        // requires.
                                                        context.RunOnUiThread(() => { NotifyDataSetChanged(); });

                                                        var agendaUploadResponse = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                                                        break;
                                                    }
                                                }

                                                try
                                                {
                                                    // The reply is read as a RetrievedUserAgenda that
                                                    // holds the contact's agenda and its token. A reply
                                                    // that does not parse ends the task in the catch.
                                                    var retrieved = JsonConvert.DeserializeObject<RetrievedUserAgenda>(response);
                                                    var newContactAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrieved.personalAgendaJson);

                                                    // Walks every day of the contact agenda and removes
                                                    // entries that match this meeting by type, start and
                                                    // end, and whose waiting user is the user's own
                                                    // email.
                                                    for (int i = 0; i < newContactAgenda.dayData.Count; i++)
                                                    {
                                                        for (int j = 0; j < newContactAgenda.dayData[i].calendarEvent.Count; j++)
                                                        {
                                                            if (newContactAgenda.dayData[i].calendarEvent[j].dataType == item.dataType)
                                                            {
                                                                if (newContactAgenda.dayData[i].calendarEvent[j].timeFrom == item.timeFrom)
                                                                {
                                                                    if (newContactAgenda.dayData[i].calendarEvent[j].timeTo == item.timeTo)
                                                                    {
                                                                        if (newContactAgenda.dayData[i].calendarEvent[j].waitingForUser == Application.userProfile.email)//IF it is in the time to delete
                                                                        {
                                                                            Application.calendarManager.RemoveEvent(newContactAgenda.dayData[i], j);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // The edited contact agenda goes back with the token
                                                    // from the same reply.
                                                    var responseFromContactUpload = await ServerConnection.ContactFunctions.UploadContactAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, retrieved.tokenPersAgenda, JsonConvert.SerializeObject(newContactAgenda), contactEmail);
                                                    context.RunOnUiThread(() => {
                                                        NotifyDataSetChanged();
                                                    });
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex);
                                                    return;
                                                }
                                            }
                                        }

                                        // This block runs whether or not a cancel was sent.
                                        context.RunOnUiThread(() => {
                                            // Hide keeps the dialog object. The MainScreen branch
                                            // also dismisses it.
                                            ProgressDialog.Hide();
                                            if (Application.CurrentActivity == MainScreen.currentActivity)
                                                context.RunOnUiThread(() => {
                                                    ProgressDialog.Dismiss();
                                                    NotifyDataSetChanged();
                                                    ((MainScreen.Agenda.DayFragment)parentFragment).ReloadFinalCalendar();
                                                });
                                            // In Contact, the personal entry is looked up again by
                                            // start time in Contact.selectedDay, removed and
                                            // uploaded. The agenda is then uploaded once more, the
                                            // row leaves dayDatas, and the activity is flagged and
                                            // refreshed.
                                            if (Application.CurrentActivity == Contact.currentContactClass)
                                                Task.Run(async () =>
                                                {
                                                    for (int i = 0; i < Application.agendaData.personalAgenda.dayData[Contact.selectedDay].calendarEvent.Count; i++)
                                                    {
                                                        if (Application.agendaData.personalAgenda.dayData[Contact.selectedDay].calendarEvent[i].timeFrom == item.timeFrom)
                                                        {
                                                            Application.calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[Contact.selectedDay], i);
                                                            context.RunOnUiThread(() => NotifyDataSetChanged());
                                                            await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                                                            break;
                                                        }
                                                    }

                                                    await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));

                                                    // Also removes the row from the displayed contact
                                                    // day by position, on the UI thread that draws
                                                    // it, so the next refresh shows it gone.
                                                    context.RunOnUiThread(() => {
                                                        calendarManager.RemoveEvent(dayDatas, _position);
                                                        NotifyDataSetChanged();
                                                    });

                                                    context.RunOnUiThread(() => {
                                                        // Sets the static flag before calling Refresh on the
                                                        // current Contact instance.
                                                        Contact.needsToRecreate = true;
                                                        Contact.currentContactClass.Refresh();
                                                    });
                                                });
                                            if (Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                                                Task.Run(async () => {
                                                    context.RunOnUiThread(() => {
                                                        calendarManager.RemoveEvent(dayDatas, _position);
                                                        NotifyDataSetChanged();
                                                    });

                                                    // The flag is set on the worker thread before
                                                    // Refresh is awaited.
                                                    IncomingMeetingRequest.needsToRecreate = true;
                                                    await IncomingMeetingRequest.CurrentMeetingRequestActivity.Refresh();
                                                });
                                            // Runs in every activity, right after the
                                            // activity-specific refreshes have been queued.
                                            NotifyDataSetChanged();
                                            UserSnackBar.SetText("Meeting canceled").Show();
                                        });
                                    });
                                });
                                // No disposes the builder. The dialog it created is closed by its
                                // own button.
                                builder.SetNegativeButton("No", (h, g) =>
                                {
                                    builder.Dispose();
                                });
                                Dialog dialog = builder.Create();
                                dialog.Show();
                            };

                            if (!isFromDialog)
                                iView.Click += (s, e) =>
                                {
                                    // Finds the notification whose selected cell has the same
                                    // times as this meeting. It is handed to IncomingMeetingRequest
                                    // through MainScreen.Home.selectedNotification. The last match
                                    // wins.
                                    for (int i = 0; i < Application.notifications.Count; i++)
                                        if (Application.notifications[i].selectedCell != null && Application.notifications[i].selectedCell.timeFrom == item.timeFrom && Application.notifications[i].selectedCell.timeTo == item.timeTo)
                                        {
                                            Console.WriteLine(item.timeFrom);
                                            Console.WriteLine(Application.notifications[i].selectedCell.linkedID);
                                            Console.WriteLine(item.linkedID);
                                            MainScreen.Home.selectedNotification = Application.notifications[i];
                                        }

                                    // IncomingMeetingRequest opens even when no notification
                                    // matched, and MainScreen.Home.selectedNotification then keeps
                                    // its previous value.
                                    Intent intent = new Intent(context, typeof(IncomingMeetingRequest));
                                    context.StartActivity(intent);
                                };
                        }
                        else
                        {
                            // Outside the personal agenda the same cancel is offered, with a date
                            // guard and a shorter ending.
                            cancelButton.SetImageResource(Resource.Drawable.deletewhiteicon);
                            var now = DateTime.Now.ToLocalTime();
                            var timeOfDay = new TimeSpan(now.Hour, now.Minute, now.Second);

                            // The handler is attached only when today's day of the month is 26 or
                            // less and the current time has not passed the meeting's end.
                            // Otherwise the button is hidden.
                            if (now.Day <= 26 && timeOfDay <= item.timeTo)
                            {
                                cancelButton.Click += (s, e) =>
                                {
                                    AlertDialog.Builder builder = new AlertDialog.Builder(context);
                                    builder.SetMessage("Are you sure you want to cancel the meeting?");
                                    builder.SetPositiveButton("Yes", (x, v) =>
                                    {
                                        Task.Run(async () =>
                                        {
                                            context.RunOnUiThread(() =>
                                            {
                                                ProgressDialog.SetMessage("Canceling meeting...");
                                                ProgressDialog.Show();
                                            });

                                            var canContinue = false;
                                            var contactEmail = item.waitingForUser;

                                            var responseFromContactAgenda = await ServerConnection.ContactFunctions.DownloadContactAgenda(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail);
                                            var retrievedContactAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(responseFromContactAgenda);
                                            var contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;
                                            var contactAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedContactAgenda.personalAgendaJson);

                                            var responseFromSelfNotifications = await ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                                            var retrievedSelfNotifications = JsonConvert.DeserializeObject<RetrievedNotificationsData>(responseFromSelfNotifications);
                                            var selfNotificationsData = JsonConvert.DeserializeObject<System.Collections.Generic.List<NotificationsData>>(retrievedSelfNotifications.notificationsData);
                                            var selfNotificationsToken = retrievedSelfNotifications.tokenNotifications;
                                            var _timePosted = "";

                                            int currentCount = selfNotificationsData.Count;
                                            try
                                            {
                                                Console.WriteLine(item.waitingForUser);
                                                Console.WriteLine(item.linkedNotificationTimeReceived);
                                                Console.WriteLine("");
                                                for (int i = 0; i < selfNotificationsData.Count; i++)
                                                {
                                                    if (selfNotificationsData[i].selectedCell != null && selfNotificationsData[i].selectedCell.waitingForUser == item.waitingForUser)
                                                    {
                                                        if (selfNotificationsData[i].timePosted == item.linkedNotificationTimeReceived)
                                                        {
                                                            _timePosted = selfNotificationsData[i].timePosted;
                                                            selfNotificationsData.Remove(selfNotificationsData[i]);
                                                            canContinue = true;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine(ex);
                                                canContinue = true;
                                                // Here an exception in the scan ends the task.
                                                return;
                                            }

                                            var newSelfNotificationsData = JsonConvert.SerializeObject(selfNotificationsData);

                                            var responseFromContactNotifications = await ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail);
                                            var retrievedContactNotifications = JsonConvert.DeserializeObject<RetrievedNotificationsData>(responseFromContactNotifications);
                                            var contactNotificationsData = JsonConvert.DeserializeObject<System.Collections.Generic.List<NotificationsData>>(retrievedContactNotifications.notificationsData);
                                            var contactNotificationsToken = retrievedContactNotifications.tokenNotifications;

                                            for (int i = 0; i < contactNotificationsData.Count; i++)
                                            {
                                                if (contactNotificationsData[i].sender == Application.userProfile.email)
                                                {
                                                    if(contactNotificationsData[i].timePosted == _timePosted)
                                                    {
                                                        contactNotificationsData.Remove(contactNotificationsData[i]);
                                                    }
                                                }
                                            }

                                            contactNotificationsData.Add(new NotificationsData
                                            {
                                                title = Application.userProfile.name + " " + Application.userProfile.lastName + " has canceled the meeting",
                                                subTitle = "Tap to see details",
                                                timePosted = timeNow,
                                                sender = Application.userProfile.email,
                                                message = "Canceled_meeting_request"
                                            });

                                            var newNotificationsData = JsonConvert.SerializeObject(contactNotificationsData);

                                            // Nothing is sent when no matching notification was
                                            // found, and the progress dialog is closed.
                                            if (!canContinue)
                                            {
                                                context.RunOnUiThread(() => ProgressDialog.Dismiss());
                                                return;
                                            }

                                            if (responseFromContactNotifications != "Something failed checking the tokenSession")
                                            {
                                                var response = await ServerConnection.MeetingFunctions.SendMeetingRequest(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail, contactTokenPersAgenda, contactNotificationsToken, newNotificationsData, selfNotificationsToken, newSelfNotificationsData, Application.userProfile.name + " " + Application.userProfile.lastName + " has canceled the meeting", "Tap to see details");

                                                // Only Contact and MainScreen choose the day here.
                                                // In any other activity day 0 is used.
                                                var agendaDay = 0;
                                                if(Application.CurrentActivity == Contact.currentContactClass)
                                                    agendaDay = Contact.selectedDay;
                                                if (Application.CurrentActivity == MainScreen.currentActivity)
                                                    agendaDay = Application.selectedDay;

                                                for (int i = 0; i < Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent.Count; i++)
                                                {
                                                    if (Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent[i].timeFrom == item.timeFrom)
                                                    {
                                                        Application.calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[agendaDay], i);

                                                        context.RunOnUiThread(() => { NotifyDataSetChanged(); });

                                                        var agendaUploadResponse = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                                                        break;
                                                    }
                                                }

                                                try
                                                {
                                                    var retrieved = JsonConvert.DeserializeObject<RetrievedUserAgenda>(response);
                                                    var newContactAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrieved.personalAgendaJson);

                                                    for (int i = 0; i < newContactAgenda.dayData.Count; i++)
                                                    {
                                                        for (int j = 0; j < newContactAgenda.dayData[i].calendarEvent.Count; j++)
                                                        {
                                                            if (newContactAgenda.dayData[i].calendarEvent[j].dataType == item.dataType)
                                                            {
                                                                if (newContactAgenda.dayData[i].calendarEvent[j].timeFrom == item.timeFrom)
                                                                {
                                                                    if (newContactAgenda.dayData[i].calendarEvent[j].timeTo == item.timeTo)
                                                                    {
                                                                        if (newContactAgenda.dayData[i].calendarEvent[j].waitingForUser == Application.userProfile.email)//IF it is in the time to delete
                                                                        {
                                                                            Application.calendarManager.RemoveEvent(newContactAgenda.dayData[i], j);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    var responseFromContactUpload = await ServerConnection.ContactFunctions.UploadContactAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, retrieved.tokenPersAgenda, JsonConvert.SerializeObject(newContactAgenda), contactEmail);
                                                    context.RunOnUiThread(() => {
                                                        NotifyDataSetChanged();
                                                    });
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine(ex);
                                                    return;
                                                }
                                            }

                                            // No activity refresh happens on this path. The dialog
                                            // is only hidden and the snackbar shown.
                                            context.RunOnUiThread(() => {
                                                ProgressDialog.Hide();
                                                UserSnackBar.SetText("Meeting canceled").Show();
                                            });
                                        });
                                    });
                                    builder.SetNegativeButton("No", (h, g) =>
                                    {
                                        builder.Dispose();
                                    });
                                    Dialog dialog = builder.Create();
                                    dialog.Show();
                                };
                            }
                            else
                            {
                                cancelButton.Visibility = ViewStates.Gone;
                            }
                        }
                        break;
                    // Type 6 is a bar with no time row or description. The first row hides its
                    // title. A bar that starts at 00:00 or ends at 23:59 shrinks to a height of 1,
                    // which here is raw pixels, not dip.
                    case 6:
                        textTitle.Background = null;
                        textTitle.Text = "";
                        rowView.Visibility = ViewStates.Gone;
                        textDescription.Visibility = ViewStates.Gone;
                        linearLayoutTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));

                        if (_position == 0)
                        {
                            textTitle.Visibility = ViewStates.Gone;
                        }
                        if (item.timeFrom == new TimeSpan(0, 0, 0))
                        {
                            parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, 1);
                            iView.LayoutParameters = parms;
                        }
                        if (item.timeTo == new TimeSpan(23, 59, 00))
                        {
                            parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, 1);
                            iView.LayoutParameters = parms;
                        }
                        break;
                    // Type 8 is the proposed meeting time placed by CustomDialogFragment, drawn in
                    // inverted colors.
                    case 8:
                        rowView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeWhite)));
                        textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTimeTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        linearLayoutTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeWhite)));
                        linearLayoutDescription.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeWhite)));
                        textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textDescription.SetBackgroundResource(Resource.Color.whiteColor);
                        linearDescriptionCell.SetPadding(0, 0, 0, new Tools.UnitsTransformation().IntDipToPixel(context, 2));
                        cancelButton.SetImageResource(Resource.Drawable.deleteblueicon);

                        System.Console.WriteLine(isRetrieve);
                        // In retrieve mode the row shows only the waiting-for-confirmation label.
                        if (isRetrieve)
                        {
                            waitingConfirmationLabel.Visibility = ViewStates.Visible;
                            waitingConfirmationLabel.Click += (s, e) =>
                            {
                            };
                        }
                        else
                        {
                            cancelButton.Visibility = ViewStates.Visible;
                            cancelButton.Click += (s, e) =>
                            {
                                // Removes by adapter position, so dayDatas must be the day whose
                                // entries this list shows.
                                calendarManager.RemoveEvent(dayDatas, _position);
                                // Clears the selected cell of whichever of the two screens is
                                // current, so no proposal stays stored there.
                                if (Application.CurrentActivity == Contact.currentContactClass)
                                    Contact.selectedCell = null;
                                if (Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                                    IncomingMeetingRequest.selectedCell = null;
                                NotifyDataSetChanged();
                            };
                        }
                        break;
                    case 9:
                        rowView.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTimeFrom.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTimeTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        linearLayoutDescription.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        cancelButton.Visibility = ViewStates.Visible;
                        linearLayoutTitle.SetBackgroundColor(new Color(ContextCompat.GetColor(context, Resource.Color.codeBlue)));
                        textTitle.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textTo.SetTextColor(new Color(ContextCompat.GetColor(context, Resource.Color.whiteColor)));
                        textDescription.SetBackgroundResource(Resource.Color.whiteColor);
                        linearDescriptionCell.SetPadding(0, 0, 0, new Tools.UnitsTransformation().IntDipToPixel(context, 2));
                        // Type 9 is a meeting request. In the user's own agenda the button rejects
                        // it with the same steps as the type 5 cancel, but with a rejection text
                        // and without editing the contact's agenda.
                        if (personal)
                        {
                            cancelButton.SetImageResource(Resource.Drawable.deletewhiteicon);

                            cancelButton.Click += (s, e) =>
                            {
                                AlertDialog.Builder builder = new AlertDialog.Builder(context);
                                builder.SetMessage("Are you sure you want to cancel the meeting?");
                                builder.SetPositiveButton("Yes", (x, v) =>
                                {
                                    Task.Run(async () =>
                                    {
                                        context.RunOnUiThread(() =>
                                        {
                                            ProgressDialog.SetMessage("Canceling meeting...");
                                            ProgressDialog.Show();
                                        });

                                        var canContinue = false;
                                        var contactEmail = item.waitingForUser;

                                        var responseFromContactAgenda = await ServerConnection.ContactFunctions.DownloadContactAgenda(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail);
                                        var retrievedContactAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(responseFromContactAgenda);
                                        var contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;
                                        var contactAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedContactAgenda.personalAgendaJson);

                                        var responseFromSelfNotifications = await ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                                        var retrievedSelfNotifications = JsonConvert.DeserializeObject<RetrievedNotificationsData>(responseFromSelfNotifications);
                                        var selfNotificationsData = JsonConvert.DeserializeObject<System.Collections.Generic.List<NotificationsData>>(retrievedSelfNotifications.notificationsData);
                                        var selfNotificationsToken = retrievedSelfNotifications.tokenNotifications;
                                        var _timePosted = "";

                                        int currentCount = selfNotificationsData.Count;
                                        try
                                        {
                                            for (int i = 0; i < selfNotificationsData.Count; i++)
                                            {
                                                if (selfNotificationsData[i].selectedCell != null && selfNotificationsData[i].selectedCell.waitingForUser == item.waitingForUser)
                                                {
                                                    Console.WriteLine(selfNotificationsData[i].timePosted);
                                                    Console.WriteLine(item.linkedNotificationTimeReceived);
                                                    if (selfNotificationsData[i].timePosted == item.linkedNotificationTimeReceived)
                                                    {
                                                        _timePosted = selfNotificationsData[i].timePosted;
                                                        selfNotificationsData.Remove(selfNotificationsData[i]);
                                                        canContinue = true;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex);
                                            return;
                                        }

                                        var newSelfNotificationsData = JsonConvert.SerializeObject(selfNotificationsData);

                                        var responseFromContactNotifications = await ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail);
                                        var retrievedContactNotifications = JsonConvert.DeserializeObject<RetrievedNotificationsData>(responseFromContactNotifications);
                                        var contactNotificationsData = JsonConvert.DeserializeObject<System.Collections.Generic.List<NotificationsData>>(retrievedContactNotifications.notificationsData);
                                        var contactNotificationsToken = retrievedContactNotifications.tokenNotifications;

                                        for (int i = 0; i < contactNotificationsData.Count; i++)
                                        {
                                            if (contactNotificationsData[i].sender == Application.userProfile.email)
                                            {
                                                if (contactNotificationsData[i].timePosted == _timePosted)
                                                {
                                                    contactNotificationsData.Remove(contactNotificationsData[i]);
                                                }
                                            }
                                        }

                                        contactNotificationsData.Add(new NotificationsData
                                        {
                                            title = Application.userProfile.name + " " + Application.userProfile.lastName + " has canceled the meeting",
                                            subTitle = "Tap to see details",
                                            timePosted = timeNow,
                                            sender = Application.userProfile.email,
                                            message = "Canceled_meeting_request"
                                        });

                                        var newNotificationsData = JsonConvert.SerializeObject(contactNotificationsData);

                                        if (!canContinue)
                                        {
                                            // Without a matched notification the rejection stops
                                            // here and the dialog closes.
                                            context.RunOnUiThread(() => ProgressDialog.Dismiss());
                                            return;
                                        }

                                        if (responseFromContactNotifications != "Something failed checking the tokenSession")
                                        {
                                            // The push title and subtitle differ from the title of
                                            // the notice added to the contact's list above.
                                            var response = await ServerConnection.MeetingFunctions.SendMeetingRequest(Application.userProfile.email, Application.userProfile.tokenSession, contactEmail, contactTokenPersAgenda, contactNotificationsToken, newNotificationsData, selfNotificationsToken, newSelfNotificationsData, Application.userProfile.name + " " + Application.userProfile.lastName + " rejected your meeting request", "Tap to go to Home and see details");

                                            var agendaDay = 0;
                                            if (Application.CurrentActivity == Contact.currentContactClass)
                                                agendaDay = Contact.selectedDay;
                                            if (Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                                                agendaDay = IncomingMeetingRequest.selectedDay;
                                            if (Application.CurrentActivity == MainScreen.currentActivity)
                                                agendaDay = Application.selectedDay;

                                            // Only the user's own agenda loses the entry here.
                                            for (int i = 0; i < Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent.Count; i++)
                                            {
                                                if (Application.agendaData.personalAgenda.dayData[agendaDay].calendarEvent[i].timeFrom == item.timeFrom)
                                                {
                                                    Application.calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[agendaDay], i);
                                                    await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                                                    break;
                                                }
                                            }
                                        }

                                        context.RunOnUiThread(() => {
                                            ProgressDialog.Hide();
                                            if (Application.CurrentActivity == MainScreen.currentActivity)
                                            {
                                                // MainScreen redraws this list and reloads the day
                                                // fragment.
                                                NotifyDataSetChanged();
                                                ((MainScreen.Agenda.DayFragment)parentFragment).ReloadFinalCalendar();
                                            }
                                            if (Application.CurrentActivity == Contact.currentContactClass)
                                                Task.Run(async () =>
                                                {
                                                    // Contact drops the row from dayDatas by position
                                                    // before its Refresh is awaited.
                                                    context.RunOnUiThread(() => {
                                                        calendarManager.RemoveEvent(dayDatas, _position);
                                                        NotifyDataSetChanged();
                                                    });

                                                    await Contact.currentContactClass.Refresh();
                                                });
                                            if (Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                                                Task.Run(async () => {
                                                    context.RunOnUiThread(() => {
                                                        calendarManager.RemoveEvent(dayDatas, _position);
                                                        NotifyDataSetChanged();
                                                    });

                                                    await IncomingMeetingRequest.CurrentMeetingRequestActivity.Refresh();
                                                });
                                            UserSnackBar.SetText("Meeting canceled").Show();
                                        });
                                    });
                                });
                                builder.SetNegativeButton("No", (h, g) =>
                                {
                                    builder.Dispose();
                                });
                                Dialog dialog = builder.Create();
                                dialog.Show();
                            };

                            if (!isFromDialog)
                                iView.Click += (s, e) =>
                                {
                                    // Selects the notification whose timePosted equals the
                                    // meeting's linkedNotificationTimeReceived and whose cell
                                    // waits for the same contact. The last match wins.
                                    for (int i = 0; i < Application.notifications.Count; i++)
                                        if (Application.notifications[i].selectedCell != null && Application.notifications[i].timePosted == item.linkedNotificationTimeReceived && Application.notifications[i].selectedCell.waitingForUser == item.waitingForUser)
                                            MainScreen.Home.selectedNotification = Application.notifications[i];

                                    Intent intent = new Intent(context, typeof(IncomingMeetingRequest));
                                    context.StartActivity(intent);
                                };
                        }
                        else
                        {
                            cancelButton.Visibility = ViewStates.Gone;
                        }
                        break;
                    // Previews keep the default styling set before the switch.
                    case 10://Previews
                        break;
                }

                // Rows under 67 minutes lose the word "to" and the tap hint. Example: a 60-minute
                // entry gets height 60 and is cleared, while a 1 h 10 min entry gets 70 and keeps
                // both. Types 0 and 1 use height 50, so they are always cleared.
                if(height < 67)
                {
                    textDescription.Text = "";
                    textTo.Text = "";
                }

                // Inside a dialog the row is display-only.
                if(isFromDialog)
                {
                    cancelButton.Visibility = ViewStates.Gone;
                    textDescription.Text = "";
                }

                //Hours
                var listHours = new List<AgendaData.CalendarHour>();
                // Each row holds its own small list of hour labels, built from the entry by
                // HoursManager.
                listHours = new Managers.HoursManager().ReturnNewHoursData(item);

                var adapterHours = new HoursAdapter(context, listHours);
                ListView lvHours = iView.FindViewById<ListView>(Resource.Id.calendarHours_ListView);
                lvHours.Adapter = adapterHours;
                // Selected is what lets a marquee TextView scroll, if the layout uses one.
                textTitle.Selected = true;

                // Month and day come from the device clock in local time.
                var currentTime_ = DateTime.Now.ToLocalTime();
                var currentMonth = currentTime_.Month;

                // Date check for the cancel button. Contact and IncomingMeetingRequest compare
                // dayDatas, and other screens compare the event agenda day at
                // Application.selectedDay. Only month and day are compared, with no year. Because
                // this runs last, its settings win over earlier ones, the isFromDialog hiding for
                // type 3 rows included.
                if (Application.CurrentActivity == Contact.currentContactClass || Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                {
                    // Example, viewed on day 15 of month 6: an entry on day 14 of month 6 is
                    // hidden, and one on day 16 shows for type 3. On day 15 it shows until the
                    // current time passes timeTo. Any day in month 5 is hidden.
                    if (dayDatas.dayMonth >= currentMonth)
                    {
                        if (item.dataType == 3)
                            cancelButton.Visibility = ViewStates.Visible;

                        if (dayDatas.dayMonth == currentMonth)
                        {
                            currentTime_ = DateTime.Now.ToLocalTime();
                            var currentDay = currentTime_.Day;

                            if (dayDatas.dayNumber >= currentDay)
                            {
                                if (item.dataType == 3)
                                {
                                    cancelButton.Visibility = ViewStates.Visible;
                                }

                                if (dayDatas.dayNumber == currentDay)
                                {
                                    // The test is strict, so at exactly timeTo the button stays.
                                    if (currentTime > item.timeTo)
                                    {
                                        cancelButton.Visibility = ViewStates.Gone;
                                    }
                                }
                            }
                            else if (dayDatas.dayNumber < currentDay)
                            {
                                cancelButton.Visibility = ViewStates.Gone;
                            }
                        }
                    }
                    else if (dayDatas.dayMonth < currentMonth)
                    {
                        cancelButton.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // The same rules, applied to the event agenda's selected day.
                    if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth >= currentMonth)
                    {
                        if (item.dataType == 3)
                            cancelButton.Visibility = ViewStates.Visible;

                        if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth == currentMonth)
                        {
                            currentTime_ = DateTime.Now.ToLocalTime();
                            var currentDay = currentTime_.Day;

                            if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber >= currentDay)
                            {
                                if (item.dataType == 3)
                                {
                                    cancelButton.Visibility = ViewStates.Visible;
                                }

                                if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber == currentDay)
                                {
                                    if (currentTime > item.timeTo)
                                    {
                                        cancelButton.Visibility = ViewStates.Gone;
                                    }
                                }
                            }
                            else if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber < currentDay)
                            {
                                cancelButton.Visibility = ViewStates.Gone;
                            }
                        }
                    }
                    else if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth < currentMonth)
                    {
                        cancelButton.Visibility = ViewStates.Gone;
                    }
                }
            }
            else if(item.dataType == 7)
            {
                // Free slot rows use their own layout, and the view inflated above is discarded.
                iView = context.LayoutInflater.Inflate(Resource.Layout.item_dayevent_retrieved, parent, false);

                TimeSpan viewSize;
                int height = 0;
                viewSize = item.timeTo - item.timeFrom;
                var compareSize = item.timeTo - item.timeFrom;
                ActionBar.LayoutParams parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, ActionBar.LayoutParams.MatchParent);
                // The sizing rule is the same as above, so a 40-minute free slot still gets a 50
                // dip row.
                if (item.dataType != 0 && item.dataType != 1)
                {
                    //Drawear el tiempo en estructura de celda de evento. Si es menor a 50 minutos, drawear igual un hueco de 50 minutos

                    if (compareSize > new TimeSpan(0, 50, 0))
                    {
                        height = viewSize.Minutes;
                        if (viewSize.Hours != 0)
                        {
                            for (var hour = 0; hour < viewSize.Hours; hour++)
                            {
                                height += 60;
                            }
                        }
                        parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, new Tools.UnitsTransformation().IntDipToPixel(context, height));
                    }
                    else
                    {
                        //Drawear en un padding de 50 minutos
                        height = viewSize.Minutes;
                        parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, new Tools.UnitsTransformation().IntDipToPixel(context, 50));
                    }
                }
                //If the event is outsiderule (first hour of the day)
                else if (item.dataType == 1 || item.dataType == 0)
                {
                    height = 50;
                    parms = new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent, new Tools.UnitsTransformation().IntDipToPixel(context, height));
                }

                iView.LayoutParameters = parms;

                // The control that opens CustomDialogFragment for this free slot.
                var buttonRound = iView.FindViewById<LinearLayout>(Resource.Id.buttonRound);
                
                var currentTime_ = DateTime.Now.ToLocalTime();
                var currentMonth = currentTime_.Month;

                // The pick button follows the cancel button's date rules with two differences: the
                // end test is inclusive, and a month before the current one changes nothing here.
                if (Application.CurrentActivity == Contact.currentContactClass  || Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
                {
                    if (dayDatas.dayMonth >= currentMonth)
                    {
                        if(item.dataType == 7)
                            buttonRound.Visibility = ViewStates.Visible;

                        if (dayDatas.dayMonth == currentMonth)
                        {
                            currentTime_ = DateTime.Now.ToLocalTime();
                            var currentDay = currentTime_.Day;

                            if (dayDatas.dayNumber >= currentDay)
                            {
                                if (dayDatas.dayNumber == currentDay)
                                    if (item.dataType == 7)
                                    {
                                        buttonRound.Visibility = ViewStates.Visible;
                                    }

                                if (dayDatas.dayNumber == currentDay)
                                {
                                    // Inclusive, so a slot that ends at 14:00 hides its button
                                    // from 14:00 on.
                                    if (currentTime >= item.timeTo)
                                    {
                                        buttonRound.Visibility = ViewStates.Gone;
                                    } 
                                }
                            }
                            else
                            {
                                buttonRound.Visibility = ViewStates.Gone;
                            }
                        }
                    }
                    // Relabels the choose text on the contact and meeting-request screens.
                    iView.FindViewById<TextView>(Resource.Id.chooseLabel).Text = "Choose a Time";
                }
                else
                {
                    if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth >= currentMonth)
                    {
                        if (item.dataType == 7)
                            buttonRound.Visibility = ViewStates.Visible;

                        if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth == currentMonth)
                        {
                            currentTime_ = DateTime.Now.ToLocalTime();
                            var currentDay = currentTime_.Day;

                            if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber >= currentDay)
                            {
                                if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber == currentDay)
                                    if (item.dataType == 7)
                                    {
                                        buttonRound.Visibility = ViewStates.Visible;
                                    }

                                if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber == currentDay)
                                {
                                    if (currentTime >= item.timeTo)
                                    {
                                        buttonRound.Visibility = ViewStates.Gone;
                                    }
                                }
                            }
                            else
                            {
                                buttonRound.Visibility = ViewStates.Gone;
                            }
                        }
                    }
                }

                // The handler stays attached even when the button is hidden, and in retrieve mode
                // it does nothing.
                buttonRound.Click += (s, e) =>
                {
                    if (!isRetrieve)
                    {
                        // The dialog gets this adapter and dayDatas. Its selected flag decides
                        // between saving a personal entry and placing a proposed time.
                        CustomDialogFragment dialog = new CustomDialogFragment(context, item, this, dayDatas, selected);
                        dialog.Show(context.FragmentManager, "Add new event");
                    }
                };

                // Inside a dialog free slots cannot be picked.
                if (isFromDialog)
                    buttonRound.Visibility = ViewStates.Gone;

                //set Hours
                var listHours = new List<AgendaData.CalendarHour>();
                // Hour labels for the free slot, built the same way as for the other rows.
                listHours = new Managers.HoursManager().ReturnNewHoursData(item);

                var adapterHours = new HoursAdapter(context, listHours);
                ListView lvHours = iView.FindViewById<ListView>(Resource.Id.calendarHours_ListView);
                lvHours.Adapter = adapterHours;
            }
            return iView;
        }

        /// <summary>
        /// Builds a new PersonalAgenda with one day for each day of the user's personal agenda,
        /// copying only dayNumber. After each day is added, the partial result goes through
        /// NewCollatedDay, and its return value replaces the agenda being built. Example: three
        /// stored days lead to three calls, and the last call sees all three days.
        /// </summary>
        public AgendaData.PersonalAgenda StartNewCollateAgenda()
        {
            AgendaData.PersonalAgenda collatedAg = new AgendaData.PersonalAgenda();
            for (int i = 0; i < Application.agendaData.personalAgenda.dayData.Count; i++)
            {
                AgendaData.DayData newDayCollateAg = new AgendaData.DayData();
                newDayCollateAg.dayNumber = Application.agendaData.personalAgenda.dayData[i].dayNumber;
                collatedAg.dayData.Add(newDayCollateAg);

                collatedAg = Application.calendarManager.NewCollatedDay(Application.agendaData.personalAgenda, collatedAg);
            }

            return collatedAg;
        }

        /// <summary>
        /// Dialog for choosing a start and an end inside a free slot, item. Four spinners feed
        /// finalFromHour, finalFromMinutes, finalToHour and finalToMinutes through their
        /// ItemSelected handlers. The add button turns those values into a type 3 personal entry or
        /// a type 8 proposed time, depending on selected.
        /// </summary>
        public class CustomDialogFragment : DialogFragment
        {
            Button addButton;
            Button cancelButton;
            EditText titleText;
            EditText descriptionText;

            Android.Support.Design.Widget.Snackbar UserSnackBar => Application.UserSnackBar;
            /// <summary>
            /// Casts the current activity to MainScreen, so the save path that uses it needs
            /// MainScreen in front.
            /// </summary>
            Android.App.ProgressDialog ProgressDialog => ((MainScreen)Application.CurrentActivity).ProgressDialog;

            Activity context;
            AgendaData.DayData.CalendarEvent item;
            DaysListAdapter adapter;

            /// <summary>
            /// Reads and writes the adapter's field, so changes made here reach the adapter that
            /// opened the dialog.
            /// </summary>
            AgendaData.PersonalAgenda CollatedAgenda
            {
                get
                {
                    return adapter.collatedAgenda;
                }
                set
                {
                    adapter.collatedAgenda = value;
                }
            }

            /// <summary>
            /// The same pass-through for the adapter's shown day. Assigning it replaces dayDatas on
            /// the adapter.
            /// </summary>
            AgendaData.DayData DayData
            {
                get
                {
                    return adapter.dayDatas;
                }
                set
                {
                    adapter.dayDatas = value;
                }
            }
            /// <summary>
            /// Copied from the constructor, so later changes to the adapter's flag do not reach a
            /// dialog that is already open.
            /// </summary>
            bool selected;

            /// <summary>
            /// All four start at 0 and change only when a spinner raises ItemSelected. The add
            /// button reads them as they are.
            /// </summary>
            int finalFromHour; int finalFromMinutes; int finalToHour; int finalToMinutes;

            /// <summary>
            /// _dayData is accepted but not stored. The day is taken from the adapter through
            /// DayData.
            /// </summary>
            public CustomDialogFragment(Activity _context, AgendaData.DayData.CalendarEvent _item, DaysListAdapter _adapter, AgendaData.DayData _dayData = null, bool _selected = false)
            {
                context = _context;
                item = _item;
                adapter = _adapter;
                selected = _selected;
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                CalendarManager calendarManager = new CalendarManager();

                // RequestFeature must run before the dialog's content is set, which puts it at the
                // start of OnCreateView.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                // The passed inflater is replaced by one from the stored activity.
                inflater = LayoutInflater.From(context);

                //Eventos
                View view = inflater.Inflate(Resource.Layout.dialog_addevent_to_agenda, null);

                addButton = view.FindViewById<Button>(Resource.Id.addButton);
                cancelButton = view.FindViewById<Button>(Resource.Id.cancelButton);
                titleText = view.FindViewById<EditText>(Resource.Id.titleText_AddEvent);
                descriptionText = view.FindViewById<EditText>(Resource.Id.descriptionText_AddEvent);

                cancelButton.Click += (s, e) => 
                {
                    // Closes without changing anything.
                    Dismiss();
                };

                addButton.Click += (s, e) => 
                {
                    // With selected false a personal entry is saved. With selected true a proposed
                    // meeting time is placed.
                    if (!selected)
                    {
                        context.RunOnUiThread(() =>
                        {
                            ProgressDialog.SetMessage("Saving on cloud...");
                            ProgressDialog.Show();
                        });
                        Task.Run(async () =>
                        {
                            //Crear struct para evento personal
                            AgendaData.DayData.CalendarEvent eventData = new AgendaData.DayData.CalendarEvent
                            {
                                dataType = 3,
                                timeFrom = new TimeSpan(finalFromHour, finalFromMinutes, 0),
                                timeTo = new TimeSpan(finalToHour, finalToMinutes, 0),
                                title = titleText.Text,
                                description = descriptionText.Text
                            };
                            // Validation needs a non-empty title and an end strictly after the
                            // start. Example: 10:00 to 10:00 is refused.
                            if (eventData.title != "" && eventData.timeTo > eventData.timeFrom)
                            {
                                // IntroduceEvent's result replaces the stored personal day, and
                                // the whole agenda is uploaded.
                                Application.agendaData.personalAgenda.dayData[Application.selectedDay] = calendarManager.IntroduceEvent(Application.agendaData.personalAgenda.dayData[Application.selectedDay], eventData);
                                var response = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                                //Update daysListAdapter
                                if (adapter != null)
                                    context.RunOnUiThread(() => {
                                        adapter.NotifyDataSetChanged();
                                    });
                                context.RunOnUiThread(() => {
                                    // ReloadFinalCalendar casts the adapter's parentFragment to
                                    // DayFragment, so this path needs an adapter from the second
                                    // constructor.
                                    UserSnackBar.SetText("Event saved").Show();
                                    ((MainScreen.Agenda.DayFragment)adapter.parentFragment).ReloadFinalCalendar();
                                });

                                // The dialog closes only on success. On a validation failure it
                                // stays open with the snackbar message.
                                Dismiss();
                            }
                            else
                            {
                                // Shown when the title is empty or the end is not after the start.
                                UserSnackBar.SetText("Make sure you wrote a title and the start hour is not greater than the end hour.").Show();
                            }
                            context.RunOnUiThread(() =>
                            {
                                // Closes the progress dialog after either outcome.
                                ProgressDialog.Dismiss();
                            });
                        });
                    }
                    else
                    {
                        // A proposed time is always type 8 with the title "Selected Time" and an
                        // empty description.
                        AgendaData.DayData.CalendarEvent eventData = new AgendaData.DayData.CalendarEvent
                        {
                            dataType = 8,
                            timeFrom = new TimeSpan(finalFromHour, finalFromMinutes, 0),
                            timeTo = new TimeSpan(finalToHour, finalToMinutes, 0),
                            title = "Selected Time",
                            description = ""
                        };

                        var currentTime = DateTime.Now.ToLocalTime();
                        var requestedTime = new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second);
                        // Only an end after the start is needed here, with no title.
                        if (eventData.timeTo > eventData.timeFrom)
                        {
                            // With no shown day nothing is placed, but the dialog still closes.
                            if (DayData != null)
                            {
                                // Removes type 8 entries from every day of the collated agenda
                                // before the new proposal goes into DayData.
                                for (int i = 0; i < CollatedAgenda.dayData.Count; i++)
                                {
                                    for (int j = 0; j < CollatedAgenda.dayData[i].calendarEvent.Count; j++)
                                    {
                                        if (CollatedAgenda.dayData[i].calendarEvent[j].dataType == 8)
                                        {
                                            calendarManager.RemoveEvent(CollatedAgenda.dayData[i], j);
                                        }
                                    }
                                }

                                // IntroduceEvent's result replaces the adapter's day through the
                                // DayData setter.
                                DayData = calendarManager.IntroduceEvent(DayData, eventData);

                                // The chosen cell is stored in the current screen's static
                                // selectedCell, together with the day and month it was picked for.
                                if (IncomingMeetingRequest.CurrentMeetingRequestActivity == Application.CurrentActivity)
                                {
                                    eventData.waitingForUser = IncomingMeetingRequest.contactProfile.email;
                                    // This first assignment is replaced a few lines down by a new
                                    // object that also carries retrievedDay and retrievedMonth.
                                    IncomingMeetingRequest.selectedCell = eventData;
                                    IncomingMeetingRequest.selectedCellDay = IncomingMeetingRequest.selectedDay;
                                    // retrievedMonth is read from the event agenda day that has
                                    // the same index as the selected day.
                                    IncomingMeetingRequest.selectedCell = new AgendaData.DayData.CalendarEvent
                                    {
                                        waitingForUser = IncomingMeetingRequest.contactProfile.email,
                                        dataType = 8,
                                        timeFrom = eventData.timeFrom,
                                        timeTo = eventData.timeTo,
                                        title = "Selected Time",
                                        description = "",
                                        retrievedDay = IncomingMeetingRequest.selectedCellDay,
                                        retrievedMonth = Application.agendaData.eventAgenda.dayData[IncomingMeetingRequest.selectedCellDay].dayMonth
                                    };
                                    // Marks the meeting request screen as changed.
                                    IncomingMeetingRequest.CurrentMeetingRequestActivity.Modified = true;
                                }
                                else
                                {
                                    // Any activity other than IncomingMeetingRequest is treated as
                                    // Contact here.
                                    eventData.waitingForUser = Contact.contactProfile.email;
                                    Contact.selectedCell = eventData;
                                    Contact.selectedCellDay = Contact.selectedDay;

                                    Contact.selectedCell = new AgendaData.DayData.CalendarEvent
                                    {
                                        waitingForUser = Contact.contactProfile.email,
                                        dataType = 8,
                                        timeFrom = eventData.timeFrom,
                                        timeTo = eventData.timeTo,
                                        title = "Selected Time",
                                        description = "",
                                        retrievedDay = Contact.selectedCellDay,
                                        retrievedMonth = Application.agendaData.eventAgenda.dayData[Contact.selectedCellDay].dayMonth
                                    };
                                }
                            }
                            // Redraws the adapter that opened the dialog.
                            if (adapter != null)
                                adapter.NotifyDataSetChanged();
                            
                            Dismiss();
                        }
                        else
                        {
                            // Shown when the end is not after the start. The dialog stays open.
                            Toast toast = Toast.MakeText(context, "", ToastLength.Long);
                            toast.SetText("Make sure the starting time is not greater than the ending time");
                            toast.Show();
                        }
                    }

                    
                };

                // A proposed time needs no title or description.
                if (selected)
                {
                    titleText.Visibility = ViewStates.Gone;
                    descriptionText.Visibility = ViewStates.Gone;
                }

                //Codigo para sacar las horas desde donde a donde puede empezar y terminar el evento
                var fromHourSelected = 0;
                var toHourSelected = 0;

                //FromHour
                var fromHoursCount = item.timeTo.Hours - item.timeFrom.Hours + 1;

                var fromHourSpinner = view.FindViewById<Spinner>(Resource.Id.fromHour_Spinner);
                var fromHourText = view.FindViewById<TextView>(Resource.Id.fromHour_Text);

                // Allowed start hours run from the slot's start hour to its end hour, both
                // included. Example: a slot from 09:20 to 11:40 gives 11 - 9 + 1 = 3 hours: 9, 10
                // and 11.
                var fromHoursAlowed = new int[fromHoursCount];
                for (var i = 0; i < fromHoursCount; i++)
                {
                    fromHoursAlowed[i] = item.timeFrom.Hours + i;
                }
                var fromHoursAdapter = new ArrayAdapter(context, Resource.Drawable.spinner_edittext, fromHoursAlowed);
                fromHoursAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                fromHourSpinner.Adapter = fromHoursAdapter;

                // Tracks the chosen start hour for the minute rules. It starts at the first
                // allowed hour.
                fromHourSelected = fromHoursAlowed[0];
                // The label shows the spinner's current item, here the first hour.
                fromHourText.Text = fromHourSpinner.SelectedItem.ToString();
                fromHourText.Click += (s, e) =>
                {
                    // Tapping the label opens the spinner's dropdown.
                    fromHourSpinner.PerformClick();
                };

                // This handler must stay ahead of the minute handler added below, because events
                // run in subscription order and that handler reads fromHourSelected.
                fromHourSpinner.ItemSelected += (s, e) =>
                {
                    fromHourText.Text = fromHoursAlowed[e.Position].ToString();
                    fromHourSelected = fromHoursAlowed[e.Position];
                    // finalFromHour changes only here, so a start hour counts as chosen once
                    // ItemSelected has fired.
                    finalFromHour = fromHoursAlowed[e.Position];
                };

                // Java reflection on the platform Spinner class reaches its private mPopup field,
                // so the dropdown height can be capped.
                var popupField = fromHourSpinner.Class.GetDeclaredField("mPopup");
                popupField.Accessible = true;

                // Get private mPopup member variable and try cast to ListPopupWindow
                ListPopupWindow popup = (ListPopupWindow)popupField.Get(fromHourSpinner);

                // Caps the dropdown list at 30 percent of the screen height.
                popup.Height = PlayingWithScreenSize.GetPxHeightPerPercentage(context, 30);

                // Selects the first allowed hour.
                fromHourSpinner.SetSelection(0);

                var fromMinutesSpinner = view.FindViewById<Spinner>(Resource.Id.fromMinutes_Spinner);
                var fromMinutesText = view.FindViewById<TextView>(Resource.Id.fromMinutes_Text);

                var fromMinutesAlowed = new int[0];

                // Initial start minutes for the first allowed hour. Example, 09:20 to 11:40: hour
                // 9 is not the end hour and is the first one, so 60 - 20 = 40 values, 20 to 59.
                // For a slot inside one hour, such as 09:20 to 09:40, the else branch gives 40 -
                // 20 = 20 values, 20 to 39.
                if (fromHourSelected != item.timeTo.Hours)
                {
                    if (fromHourSelected == fromHoursAlowed.First())
                    {
                        var fromMinutesCount = 60 - item.timeFrom.Minutes;
                        fromMinutesAlowed = new int[fromMinutesCount];
                        for (var i = 0; i < fromMinutesCount; i++)
                        {
                            fromMinutesAlowed[i] = item.timeFrom.Minutes + i;
                        }
                    }
                    else
                    {
                        var fromMinutesSelected = 60;
                        fromMinutesAlowed = new int[60];
                        for (var i = 0; i < 60; i++)
                        {
                            fromMinutesAlowed[i] = i;
                        }
                    }
                }
                else
                {
                    var fromMinutesCount = (60 - (60 - item.timeTo.Minutes)) - item.timeFrom.Minutes;
                    fromMinutesAlowed = new int[fromMinutesCount];
                    for (var i = 0; i < fromMinutesCount; i++)
                    {
                        fromMinutesAlowed[i] = item.timeFrom.Minutes + i;
                    }
                }

                // Rebuilds the start minute list each time a start hour is chosen and gives the
                // minute spinner a new adapter. The minute spinner gets its adapter only here.
                fromHourSpinner.ItemSelected += (s, e) =>
                {
                    if (fromHourSelected != item.timeTo.Hours)
                    {
                        // The first hour starts at the slot's start minute, and middle hours allow
                        // 0 to 59. Example: 09:20 to 11:40 in hour 10 gives 60 values.
                        if (fromHourSelected == fromHoursAlowed.First())
                        {
                            var fromMinutesCount = 60 - item.timeFrom.Minutes;
                            fromMinutesAlowed = new int[fromMinutesCount];
                            for (var i = 0; i < fromMinutesCount; i++)
                            {
                                fromMinutesAlowed[i] = item.timeFrom.Minutes + i;
                            }
                        }
                        else
                        {
                            var fromMinutesSelected = 60;
                            fromMinutesAlowed = new int[60];
                            for (var i = 0; i < 60; i++)
                            {
                                fromMinutesAlowed[i] = i;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // Here the range includes the end minute, for example 20 to 40 gives
                            // 21 values. It starts at the start minute only when the last hour is
                            // also the first one, else at 0: 09:20 to 11:40 in hour 11 gives 0 to
                            // 40. A negative size throws, and the exception is only logged, which
                            // keeps the previous list.
                            var firstMinute = fromHourSelected == fromHoursAlowed.First() ? item.timeFrom.Minutes : 0;
                            var fromMinutesCount = (60 - (60 - item.timeTo.Minutes)) - firstMinute + 1;
                            fromMinutesAlowed = new int[fromMinutesCount];
                            for (var i = 0; i < fromMinutesCount; i++)
                            {
                                fromMinutesAlowed[i] = firstMinute + i;
                            }
                        } catch(Exception ex)
                        {
                            Console.WriteLine(ex);
                        }                        
                    }

                    // A new adapter over the new array, so the dropdown matches the chosen hour.
                    var fromMinutesAdapter = new ArrayAdapter(context, Resource.Drawable.spinner_edittext, fromMinutesAlowed);
                    fromMinutesAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    fromMinutesSpinner.Adapter = fromMinutesAdapter;
                };

                fromMinutesText.Click += (s, e) =>
                {
                    fromMinutesSpinner.PerformClick();
                };

                // The label shows the first initial minute. The handler below reads
                // fromMinutesAlowed through the captured variable, so it sees each new array the
                // hour handler assigns.
                fromMinutesText.Text = $"{fromMinutesAlowed[0]}";
                fromMinutesSpinner.ItemSelected += (s, e) =>
                {
                    fromMinutesText.Text = $"{fromMinutesAlowed[e.Position]}";
                    // finalFromMinutes changes only when a minute is chosen.
                    finalFromMinutes = fromMinutesAlowed[e.Position];
                };

                var popupFieldFromMinutes = fromMinutesSpinner.Class.GetDeclaredField("mPopup");
                popupFieldFromMinutes.Accessible = true;

                // Get private mPopup member variable and try cast to ListPopupWindow
                ListPopupWindow popupFromMinutes = (ListPopupWindow)popupFieldFromMinutes.Get(fromMinutesSpinner);

                // The same 30 percent cap for the start minute dropdown.
                popupFromMinutes.Height = PlayingWithScreenSize.GetPxHeightPerPercentage(context, 30);

                //ToHour
                var toHourSpinner = view.FindViewById<Spinner>(Resource.Id.toHour_Spinner);
                var toHourText = view.FindViewById<TextView>(Resource.Id.toHour_Text);

                // The end hour spinner offers the same array instance as the start hour spinner.
                var toHoursAlowed = fromHoursAlowed;
                var toHoursAdapter = new ArrayAdapter(context, Resource.Drawable.spinner_edittext, toHoursAlowed);
                toHoursAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                toHourSpinner.Adapter = toHoursAdapter;

                // The end defaults to the slot's last hour.
                toHourSelected = toHoursAlowed[toHoursAlowed.Length - 1];
                toHourSpinner.SetSelection(toHoursAlowed.Length - 1);
                toHourText.Text = toHourSpinner.SelectedItem.ToString();
                toHourText.Click += (s, e) =>
                {
                    toHourSpinner.PerformClick();
                };

                // As with the start hour, this handler runs before the minute rebuild below, which
                // reads toHourSelected.
                toHourSpinner.ItemSelected += (s, e) =>
                {
                    toHourText.Text = toHoursAlowed[e.Position].ToString();
                    toHourSelected = toHoursAlowed[e.Position];
                    finalToHour = toHoursAlowed[e.Position];
                };

                var popupFieldToHour = toHourSpinner.Class.GetDeclaredField("mPopup");
                popupFieldToHour.Accessible = true;

                // Get private mPopup member variable and try cast to ListPopupWindow
                ListPopupWindow popupToHour = (ListPopupWindow)popupField.Get(toHourSpinner);

                // The same 30 percent cap for the end hour dropdown.
                popupToHour.Height = PlayingWithScreenSize.GetPxHeightPerPercentage(context, 30);
                // Centers the dropdown on its anchor.
                popupToHour.SetDropDownGravity(GravityFlags.Center);

                //ToMinutes
                var toMinutesSpinner = view.FindViewById<Spinner>(Resource.Id.toMinutes_Spinner);
                var toMinutesText = view.FindViewById<TextView>(Resource.Id.toMinutes_Text);

                var toMinutesAlowed = new int[0];

                // Initial end minutes. For the end hour the list includes the end minute: 09:20 to
                // 11:40 in hour 11 gives 40 + 1 = 41 values, 0 to 40. A slot inside one hour,
                // 09:20 to 09:40, gives 40 - 20 + 1 = 21 values, 20 to 40.
                if (toHourSelected != item.timeTo.Hours)
                {
                    // An earlier end hour that is also the first hour starts at the slot's start
                    // minute, giving 60 - 20 = 40 values for a start at minute 20. Any other
                    // earlier hour allows 0 to 59.
                    if (toHourSelected == fromHoursAlowed.First())
                    {
                        var toMinutesCount = 60 - item.timeFrom.Minutes;
                        toMinutesAlowed = new int[toMinutesCount];
                        for (var i = 0; i < toMinutesCount; i++)
                        {
                            toMinutesAlowed[i] = item.timeFrom.Minutes + i;
                        }
                    }
                    else
                    {
                        var toMinutesSelected = 60;
                        toMinutesAlowed = new int[60];
                        for (var i = 0; i < 60; i++)
                        {
                            toMinutesAlowed[i] = i;
                        }
                    }
                }
                else
                {
                    if (toHourSelected == item.timeFrom.Hours)
                    {
                        var toMinutesCount = (60 - (60 - item.timeTo.Minutes)) - item.timeFrom.Minutes + 1;
                        toMinutesAlowed = new int[toMinutesCount];
                        for (var i = 0; i < toMinutesCount; i++)
                        {
                            toMinutesAlowed[i] = item.timeFrom.Minutes + i;
                        }
                    }
                    else
                    {
                        var toMinutesCount = (60 - (60 - item.timeTo.Minutes)) + 1;
                        toMinutesAlowed = new int[toMinutesCount];
                        for (var i = 0; i < toMinutesCount; i++)
                        {
                            toMinutesAlowed[i] = i;
                        }
                    }
                }

                // Rebuilds the end minute list and selects its last value, so the end defaults to
                // the latest allowed minute of that hour.
                toHourSpinner.ItemSelected += (s, e) =>
                {
                    if (toHourSelected != item.timeTo.Hours)
                    {
                        if (toHourSelected == fromHoursAlowed.First())
                        {
                            var toMinutesCount = 60 - item.timeFrom.Minutes;
                            toMinutesAlowed = new int[toMinutesCount];
                            for (var i = 0; i < toMinutesCount; i++)
                            {
                                toMinutesAlowed[i] = item.timeFrom.Minutes + i;
                            }
                        }
                        else
                        {
                            var toMinutesSelected = 60;
                            toMinutesAlowed = new int[60];
                            for (var i = 0; i < 60; i++)
                            {
                                toMinutesAlowed[i] = i;
                            }
                        }
                    }
                    else
                    {
                        if (toHourSelected == item.timeFrom.Hours)
                        {
                            var toMinutesCount = (60 - (60 - item.timeTo.Minutes)) - item.timeFrom.Minutes + 1;
                            toMinutesAlowed = new int[toMinutesCount];
                            for (var i = 0; i < toMinutesCount; i++)
                            {
                                toMinutesAlowed[i] = item.timeFrom.Minutes + i;
                            }
                        }
                        else
                        {
                            var toMinutesCount = (60 - (60 - item.timeTo.Minutes)) + 1;
                            toMinutesAlowed = new int[toMinutesCount];
                            for (var i = 0; i < toMinutesCount; i++)
                            {
                                toMinutesAlowed[i] = i;
                            }
                        }
                    }
                    var toMinutesAdapter = new ArrayAdapter(context, Resource.Drawable.spinner_edittext, toMinutesAlowed);
                    toMinutesAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    toMinutesSpinner.Adapter = toMinutesAdapter;
                    // Selects the last value, for example minute 40 when the slot ends at 11:40
                    // and hour 11 is chosen.
                    toMinutesSpinner.SetSelection(toMinutesAlowed.Length - 1);
                };

                toMinutesText.Click += (s, e) =>
                {
                    toMinutesSpinner.PerformClick();
                };

                toMinutesSpinner.ItemSelected += (s, e) =>
                {
                    toMinutesText.Text = $"{toMinutesAlowed[e.Position]}";
                    // finalToMinutes changes only when a minute is chosen.
                    finalToMinutes = toMinutesAlowed[e.Position];
                };

                // toMinutesSpinner gets its adapter only in the hour handler above.
                toMinutesSpinner.SetSelection(toMinutesAlowed.Length - 1);

                var popupFieldToMinutes = toMinutesSpinner.Class.GetDeclaredField("mPopup");
                popupFieldToMinutes.Accessible = true;

                // Get private mPopup member variable and try cast to ListPopupWindow
                ListPopupWindow popupToMinutes = (ListPopupWindow)popupField.Get(toMinutesSpinner);

                // The same 30 percent cap for the end minute dropdown.
                popupToMinutes.Height = PlayingWithScreenSize.GetPxHeightPerPercentage(context, 30);

                return view;
            }

            /// <summary>
            /// Each time the dialog resumes, it is widened to 85 percent of the screen and given a
            /// transparent window background.
            /// </summary>
            public override void OnResume()
            {
                Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(context, 85), ViewGroup.LayoutParams.WrapContent);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));
                // SetStyle is called with NoFrame and the platform Theme on every resume.
                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
                base.OnResume();
            }
        }

        //Dialog for regular evend calendar cell
        public class Dialog_EventSomethingCalendarCell : DialogFragment
        {
            /// <summary>
            /// Details dialog for an event entry. When _personal is true the delete area shows and
            /// the assist area is hidden. Otherwise the reverse.
            /// </summary>
            bool _personal;

            ImageView imageLogo;
            TextView titleLabel;
            TextView timeFromLabel;
            TextView timeToLabel;
            TextView descriptionLabel;
            TextView areaLabel;

            AgendaData.DayData.CalendarEvent _eventCell;
            ImageButton backButton;
            ImageButton deleteButton;
            ImageButton assistButton;
            LinearLayout assistButtonLayout;
            ListView speakersListView;
            FrameLayout deleteButtonLayout;
            View view;
            /// <summary>
            /// The shared Application.calendarManager, captured when the dialog is created.
            /// </summary>
            CalendarManager calendarManager = Application.calendarManager;

            Activity _context;
            bool _isRetrieve;
            int _position;

            Fragment _parentFragment;
            DaysListAdapter _adapter;

            List<AgendaData.DayData.CalendarEvent> _list;

            Android.Support.Design.Widget.Snackbar UserSnackBar => Application.UserSnackBar;
            /// <summary>
            /// Casts the current activity to MainScreen, so delete and assist need MainScreen in
            /// front.
            /// </summary>
            Android.App.ProgressDialog ProgressDialog => ((MainScreen)Application.CurrentActivity).ProgressDialog;

            /// <summary>
            /// Short constructor. It leaves context, position, fragment, adapter and list unset,
            /// and the delete and assist handlers read all of them.
            /// </summary>
            public Dialog_EventSomethingCalendarCell(AgendaData.DayData.CalendarEvent eventCell, bool personal)
            {
                _eventCell = eventCell;
                _personal = personal;
            }

            public Dialog_EventSomethingCalendarCell(AgendaData.DayData.CalendarEvent eventCell, bool personal, Activity context, bool isRetrieve, int position, Fragment parentFragment, DaysListAdapter adapter, List<AgendaData.DayData.CalendarEvent> list)
            {
                _eventCell = eventCell;
                _personal = personal;
                _context = context;
                _isRetrieve = isRetrieve;
                _position = position;
                _parentFragment = parentFragment;
                _adapter = adapter;
                _list = list;
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                view = inflater.Inflate(Resource.Layout.dialog_eventsomething_calendarcell, null);
                // Calls must run before SetValues, which writes to the views Calls looks up.
                Calls();
                SetValues();

                //Hide parts of view if it is personal
                //No personal then hide delete linearLayout
                //Personal do not show the rest information.
                if (_personal)
                    assistButtonLayout.Visibility = ViewStates.Gone;
                else
                    deleteButtonLayout.Visibility = ViewStates.Gone;

                return view;
            }

            public override void OnResume()
            {
                // 95 percent of the screen width, full height.
                Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(Context, 95), ViewGroup.LayoutParams.MatchParent);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));
                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
                base.OnResume();
            }

            public void Calls()
            {
                imageLogo = view.FindViewById<ImageView>(Resource.Id.imageLogo);
                titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
                timeFromLabel = view.FindViewById<TextView>(Resource.Id.timeFromLabel);
                timeToLabel = view.FindViewById<TextView>(Resource.Id.timeToLabel);
                areaLabel = view.FindViewById<TextView>(Resource.Id.areaLabel);
                descriptionLabel = view.FindViewById<TextView>(Resource.Id.descriptionText_AddEvent);
                backButton = view.FindViewById<ImageButton>(Resource.Id.dialogEventCalendarCellCancelButton);
                assistButton = view.FindViewById<ImageButton>(Resource.Id.assistButton);
                deleteButton = view.FindViewById<ImageButton>(Resource.Id.deleteButton);
                speakersListView = view.FindViewById<ListView>(Resource.Id.speakersListView);
                assistButtonLayout = view.FindViewById<LinearLayout>(Resource.Id.assistButtonLayout);
                deleteButtonLayout = view.FindViewById<FrameLayout>(Resource.Id.deleteButtonLayout);
            }

            /// <summary>
            /// Fills the labels and the speaker list, then attaches the back, delete and assist
            /// handlers.
            /// </summary>
            public void SetValues()
            {
                //Setting texts
                if(_eventCell.imageBase64 != "")
                {
                    try
                    {
                        // An image that fails to decode is skipped, and the ImageView stays
                        // unchanged.
                        imageLogo.SetImageBitmap(Tools.ImageTools.Base64ToBitmap(_eventCell.imageBase64));
                    }
                    catch {

                    }
                }
                titleLabel.Text = _eventCell.title;
                timeFromLabel.Text = _eventCell.timeFrom.ToString(@"hh\:mm");
                timeToLabel.Text = _eventCell.timeTo.ToString(@"hh\:mm");
                // eventArea indexes Application.mapInfo.areaInfo to get the area name.
                areaLabel.Text = Application.mapInfo.areaInfo[_eventCell.eventArea].areaName;
                descriptionLabel.Text = _eventCell.description;

                //Speakers List
                var listSpeakers = new List<UserProfile>();

                // Speakers are stored as emails and matched against Application.usersList. A
                // speaker with no matching user is left out, and one that matches several users
                // appears once for each.
                for (var i = 0; i < _eventCell.speakers.Count; i++)
                {
                    for (var j = 0; j < Application.usersList.Count; j++)
                        if (_eventCell.speakers[i] == Application.usersList[j].email)
                            listSpeakers.Add(Application.usersList[j]);

                }
                // Speakers are listed by name.
                listSpeakers = listSpeakers.OrderBy(item => item.name).ToList();
                // Activity here is the DialogFragment's host activity, not the stored _context.
                var speakersAdapter = new ProfileListAdapter(Activity, listSpeakers, "Profession");
                speakersListView.Adapter = speakersAdapter;

                //Calls
                backButton.Click += (s, e) => Dismiss();

                deleteButton.Click += ConfirmDelete;
                // Delete. The entry at the mapped index is removed from the personal agenda of
                // Application.selectedDay and the agenda is uploaded. A refused upload undoes the
                // removal, and the dialog closes afterwards.
                void ConfirmDelete(object s, EventArgs e)
                {
                    _context.RunOnUiThread(() =>
                    {
                        ProgressDialog.SetMessage("Saving on cloud...");
                        ProgressDialog.Show();
                    });
                    Task.Run(async () => 
                    {
                        if (!_isRetrieve)
                        {
                            var fixedPosition = _position;
                            // Counts type 10 previews above this row, the same mapping the row
                            // delete button uses.
                            for (int i = 0; i < _position; i++)
                                if (_list[i].dataType == 10)
                                    fixedPosition--;

                            // The index always comes from the preview mapping, with no special
                            // lookup for the Contact screen.
                            var preDeletedCell = Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[fixedPosition];

                            calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[Application.selectedDay], fixedPosition);
                            // The reply is checked against the same fixed failure text as the row
                            // handler.
                            var responseFromUpload = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));

                            if (responseFromUpload != "cannot upload personal agenda")
                            {
                                _context.RunOnUiThread(() => _adapter.NotifyDataSetChanged());
                                UserSnackBar.SetText("Event deleted").Show();
                            }
                            else
                            {
                                // Rollback by inserting the saved entry again.
                                Application.calendarManager.IntroduceEvent(Application.agendaData.personalAgenda.dayData[Application.selectedDay], preDeletedCell);
                                UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                            }

                            // ReloadFinalCalendar needs _parentFragment to be a DayFragment.
                            _context.RunOnUiThread(() => {
                                ProgressDialog.Dismiss();
                                ((MainScreen.Agenda.DayFragment)_parentFragment).ReloadFinalCalendar();
                            });

                            Dismiss();
                            
                        }
                    });                    
                }

                // Assist runs the same add-to-personal flow as the row's add button and closes the
                // dialog whatever the result.
                assistButton.Click += AssistEvent;
                //Assist method
                void AssistEvent(object s, EventArgs e)
                {
                    _context.RunOnUiThread(() =>
                    {
                        ProgressDialog.SetMessage("Saving on cloud...");
                        ProgressDialog.Show();
                    });
                    Task.Run(async () =>
                    {
                        // The row position must match the selected arena's event list, as in the
                        // row handler.
                        AgendaData.DayData.CalendarEvent selectedCell = Application.agendaData.eventAgenda.dayData[Application.selectedDay].arenaData[MainScreen.Agenda.EventCalendarFragment.selectedArena].eventData.calendarEvent[_position];

                        AgendaData.DayData.CalendarEvent eventData = new AgendaData.DayData.CalendarEvent
                        {
                            dataType = selectedCell.dataType,
                            //Time
                            timeFrom = selectedCell.timeFrom,
                            timeTo = selectedCell.timeTo,
                            linkedID = selectedCell.linkedID,
                            eventArea = MainScreen.Agenda.EventCalendarFragment.selectedArena
                        };

                        bool showSnack = false;
                        // Same overlap rule as the row button: a clash is a start or end inside an
                        // existing non-free entry, or a whole such entry inside the session, edges
                        // included.
                        for (int i = 0; i < Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent.Count; i++)
                        {
                            if ((eventData.timeFrom >= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeFrom && eventData.timeFrom <= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeTo) || (eventData.timeTo >= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeFrom && eventData.timeTo <= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeTo) || (eventData.timeFrom <= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeFrom && eventData.timeTo >= Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].timeTo))
                            {
                                if (Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[i].dataType != 7)
                                {
                                    showSnack = true;
                                }
                            }
                        }
                        // A clash leads to the else below rather than a return, so Dismiss still
                        // runs.
                        if (showSnack)
                        {
                            _context.RunOnUiThread(() => ProgressDialog.Dismiss());

                            UserSnackBar.SetText("You have events in your personal agenda at the Selected Time").Show();
                        }
                        else
                        {
                            // Inserts the copy and uploads the whole personal agenda.
                            Application.agendaData.personalAgenda.dayData[Application.selectedDay] = calendarManager.IntroduceEvent(Application.agendaData.personalAgenda.dayData[Application.selectedDay], eventData);
                            var agendaUploadResponse = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));

                            if (agendaUploadResponse != "cannot upload personal agenda")
                            {
                                UserSnackBar.SetText("Event added").Show();
                                _context.RunOnUiThread(() => { MainScreen.Agenda.personalAgButton.PerformClick(); });
                            }
                            else
                            {
                                // On a refused upload the server copy is fetched again and
                                // replaces the local agenda when it is not empty.
                                var response_downloadUserAgenda = await ServerConnection.UserFunctions.DownloadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, "NO TOKEN");
                                RetrievedUserAgenda retrievedUserAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(response_downloadUserAgenda);

                                //Update tokens
                                if (retrievedUserAgenda.tokenPersAgenda != "")
                                    Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;
                                if (retrievedUserAgenda.personalAgendaJson != "")
                                    Application.agendaData.personalAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);

                                UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                            }

                            _context.RunOnUiThread(() => { ProgressDialog.Dismiss(); }) ;
                        }

                        // Closes in every outcome, after the UI work has been queued.
                        Dismiss();
                    });                    
                }
            }
        }

        //Dialog for personal evend calendar cell
        public class Dialog_PersonalSomethingCalendarCell : DialogFragment
        {
            /// <summary>
            /// Details dialog for a personal entry, with back and delete buttons. _personal is
            /// stored but not read in this class.
            /// </summary>
            bool _personal;

            TextView titleLabel;
            TextView timeFromLabel;
            TextView timeToLabel;
            TextView descriptionLabel;

            AgendaData.DayData.CalendarEvent _eventCell;
            ImageButton backButton;
            ImageButton deleteButton;
            FrameLayout deleteButtonLayout;
            View view;
            CalendarManager calendarManager = Application.calendarManager;

            Activity _context;
            bool _isRetrieve;
            int _position;

            Fragment _parentFragment;
            DaysListAdapter _adapter;

            List<AgendaData.DayData.CalendarEvent> _list;

            Android.Support.Design.Widget.Snackbar UserSnackBar => Application.UserSnackBar;
            Android.App.ProgressDialog ProgressDialog => ((MainScreen)Application.CurrentActivity).ProgressDialog;

            public Dialog_PersonalSomethingCalendarCell(AgendaData.DayData.CalendarEvent eventCell, bool personal)
            {
                _eventCell = eventCell;
                _personal = personal;
            }

            public Dialog_PersonalSomethingCalendarCell(AgendaData.DayData.CalendarEvent eventCell, bool personal, Activity context, bool isRetrieve, int position, Fragment parentFragment, DaysListAdapter adapter, List<AgendaData.DayData.CalendarEvent> list)
            {
                _eventCell = eventCell;
                _personal = personal;
                _context = context;
                _isRetrieve = isRetrieve;
                _position = position;
                _parentFragment = parentFragment;
                _adapter = adapter;
                _list = list;
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                // Inflates the personal layout, looks up its views, then fills them.
                view = inflater.Inflate(Resource.Layout.dialog_personaleventsomething_calendarcell, null);
                Calls();
                SetValues();

                return view;
            }

            public override void OnResume()
            {
                // 85 percent of the screen width, full height.
                Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(Context, 85), ViewGroup.LayoutParams.MatchParent);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Color.Transparent));
                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
                base.OnResume();
            }

            public void Calls()
            {
                titleLabel = view.FindViewById<TextView>(Resource.Id.personalTitleLabel);
                timeFromLabel = view.FindViewById<TextView>(Resource.Id.timeFromLabel);
                timeToLabel = view.FindViewById<TextView>(Resource.Id.timeToLabel);
                descriptionLabel = view.FindViewById<TextView>(Resource.Id.descriptionText_AddEvent);
                backButton = view.FindViewById<ImageButton>(Resource.Id.dialogEventCalendarCellCancelButton);
                deleteButton = view.FindViewById<ImageButton>(Resource.Id.deleteButton);
                deleteButtonLayout = view.FindViewById<FrameLayout>(Resource.Id.deleteButtonLayout);
            }

            public void SetValues()
            {
                //Setting texts
                titleLabel.Text = _eventCell.title;
                timeFromLabel.Text = _eventCell.timeFrom.ToString(@"hh\:mm");
                timeToLabel.Text = _eventCell.timeTo.ToString(@"hh\:mm");
                descriptionLabel.Text = _eventCell.description;

                //Calls
                backButton.Click += (s, e) => Dismiss();
                // Delete, with the same steps as the event dialog's delete.
                deleteButton.Click += (s, e) =>
                {
                    //Loading
                    _context.RunOnUiThread(() =>
                    {
                        ProgressDialog.SetMessage("Saving on cloud...");
                        ProgressDialog.Show();
                    });
                    Task.Run(async () =>
                    {
                        if (!_isRetrieve)
                        {
                            var fixedPosition = _position;
                            // This loop also checks the row at _position itself, so it counts
                            // previews up to and including this row. Each item is written to the
                            // console.
                            for (int i = 0; i <= _position; i++)
                            {
                                Console.WriteLine(_list[i]);
                                if (_list[i].dataType == 10)
                                    fixedPosition--;
                            }

                            // Kept for the rollback if the upload is refused.
                            var preDeletedCell = Application.agendaData.personalAgenda.dayData[Application.selectedDay].calendarEvent[fixedPosition];

                            calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[Application.selectedDay], fixedPosition);
                            var responseFromUpload = await ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));

                            if (responseFromUpload != "cannot upload personal agenda")
                            {
                                // The opening adapter is redrawn on the UI thread.
                                _context.RunOnUiThread(() => _adapter.NotifyDataSetChanged());
                                UserSnackBar.SetText("Event deleted").Show();
                            }
                            else
                            {
                                // Rollback by inserting the saved entry again.
                                Application.calendarManager.IntroduceEvent(Application.agendaData.personalAgenda.dayData[Application.selectedDay], preDeletedCell);
                                UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                            }

                            _context.RunOnUiThread(() => {
                                ProgressDialog.Dismiss();
                                ((MainScreen.Agenda.DayFragment)_parentFragment).ReloadFinalCalendar();
                            });

                            // Closes after the task has queued its UI work, also when the upload
                            // failed.
                            Dismiss();
                            
                        }
                    });
                };
            }
        }
    }
}
