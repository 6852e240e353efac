/*
 * Shows one contact's profile and lets the user propose a meeting with them. OnCreate reads the
 * contact as JSON from the launching intent, fills the header, and wires three collapsible
 * sections (profile, when, where) through the lastExpanded and toExpand fields, so opening one
 * first collapses whichever is open. ContactCalendarDataRetrieve and Refresh download the user's
 * and the contact's agendas, merge them with the shared calendar manager, and show the result in
 * MeetingRequestCalendarFragment, whose day buttons swap in a DayFragment listing that day's
 * cells. GestureRecognizerView draws the selected area's map with pan and pinch zoom, and a touch
 * on a meeting point stores it in static fields. SendMeetingRequest reads those static selections
 * to build notifications for both users, post the request, and add a waiting cell to the user's
 * own agenda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views; 
using Android.Widget;

using Android.Graphics;
using Android.Graphics.Drawables;

using DataClasses;
using Adapters;
using Managers;
using Tools;

namespace TaltaTra
{
    /// <summary>
    /// Portrait-only activity that expects the contact as a serialized UserProfile in the
    /// "tarjetUserProfile" intent extra, which OnCreate reads before anything else.
    /// </summary>
    [Activity(Label = "Contact", Theme = "@style/AppTheme", Icon = "@drawable/logo_round_75x75", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Contact : Activity
    {
        /// <summary>
        /// Collapsible body of the profile section; ProfileSlideAnimator animates its height
        /// between 0 and its measured natural height.
        /// </summary>
        public LinearLayout profileExpandable;
        /// <summary>
        /// Container of the calendar section; OnWindowFocusChanged pins its height, and the
        /// calendar fragment is placed into it by the same resource id.
        /// </summary>
        public LinearLayout whenExpandable;
        /// <summary>
        /// Collapsible body of the map section, resized through SlideAnimator's third view
        /// argument.
        /// </summary>
        public LinearLayout whereExpandable;
        /// <summary>
        /// Frame that holds the current GestureRecognizerView; it is emptied and refilled whenever
        /// the area changes or the map section first opens.
        /// </summary>
        FrameLayout mapLayout;

        public TextView whenExpandableButton;
        public TextView whereExpandableButton;
        public TextView profileExpandableButton;

        /// <summary>
        /// The contact's agenda as downloaded; it is merged into collatedAgenda together with the
        /// user's own agenda.
        /// </summary>
        AgendaData.PersonalAgenda contactAgenda;
        /// <summary>
        /// Merged agenda built by NewCollatedDay and CollateAgendas and handed to the calendar
        /// fragment; rebuilt on every reload.
        /// </summary>
        AgendaData.PersonalAgenda collatedAgenda;

        /// <summary>
        /// Header of the section that is currently open, or null when none is; clicking another
        /// header collapses this one first by clicking it.
        /// </summary>
        public TextView lastExpanded;
        /// <summary>
        /// Header queued to open once the open section has collapsed; the collapse end handler
        /// clicks it, and the opening branch clears it again.
        /// </summary>
        public TextView toExpand;
        /// <summary>
        /// Calendar container height captured in OnWindowFocusChanged and used as an exact measure
        /// spec when the section is reopened.
        /// </summary>
        public int whenExpandableHeight;
        /// <summary>
        /// Contact being shown; static, so it is shared across instances and nested types, and
        /// ContactCalendarDataRetrieve replaces it with the server's copy.
        /// </summary>
        public static UserProfile contactProfile;

        ImageButton cydariaButton;

        /// <summary>
        /// Set to the running instance in OnCreate; static, so code outside this class can reach
        /// the latest one created.
        /// </summary>
        public static Contact currentContactClass;

        public AgendaData.DayData.CalendarEvent fixedEvent;

        /// <summary>
        /// When set, the next Refresh call downloads both agendas again and rebuilds the calendar;
        /// Refresh clears it first, so one set causes one rebuild.
        /// </summary>
        public static bool needsToRecreate;
        /// <summary>
        /// Agenda token returned with the contact's agenda; refreshed by every agenda download here
        /// and sent along with the meeting request.
        /// </summary>
        string contactTokenPersAgenda;

        /// <summary>
        /// Map view currently inside mapLayout; replaced whenever a new area is picked or the map
        /// section opens for the first time.
        /// </summary>
        View mapGestureRecognicer;

        /// <summary>
        /// Snackbar shared through Application, used here for connection and selection messages.
        /// </summary>
        protected Android.Support.Design.Widget.Snackbar UserSnackbar
        {
            get
            {
                return Application.UserSnackBar;
            }
        }
        /// <summary>
        /// Indeterminate, non-cancelable spinner shown while a meeting request is sent;
        /// SendMeetingRequest hides it when the request finishes or is refused.
        /// </summary>
        public ProgressDialog ProgressDialog { get; set; }
        AgendaData.DayData.CalendarEvent calendarEventToDialog;
        /// <summary>
        /// Builds the screen in order: layout, progress dialog, contact from the intent, header
        /// texts, two loads, then the three sections, the area spinner and the button handlers.
        /// OnCreate runs on the UI thread, so RunOnUiThread starts each async load at once; each
        /// runs up to its first await and the rest resumes later, after the handlers below are
        /// wired.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ContactActivity);
            
            Application.CurrentActivity = this;

            // Spinner style and no cancel, so the user cannot dismiss it while the server calls
            // run.
            ProgressDialog = new ProgressDialog(this);
            ProgressDialog.Indeterminate = true;
            ProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            ProgressDialog.SetCancelable(false);

            // The key must match the one the launching screen uses when it serializes the
            // UserProfile.
            string contactString = this.Intent.GetStringExtra("tarjetUserProfile");

            // Stored in the static field, so the header dialog and SendMeetingRequest read this
            // same profile object.
            contactProfile = Newtonsoft.Json.JsonConvert.DeserializeObject<UserProfile>(contactString);

            currentContactClass = this;

            ImageView contactAvatar = FindViewById<ImageView>(Resource.Id.ContactActivity_Avatar);
            // imageUrl holds the avatar as base64 image bytes, not a link; an empty or null value
            // keeps the layout's default image.
            if (contactProfile.imageUrl != "" && contactProfile.imageUrl != null)
            {
                byte[] bytesFromImage = Convert.FromBase64String(contactProfile.imageUrl);
                Bitmap bitmapFromImage = BitmapFactory.DecodeByteArray(bytesFromImage, 0, bytesFromImage.Length);

                contactAvatar.SetImageBitmap(bitmapFromImage);
            }

            // Joined with one space; a null part adds nothing, since C# string concatenation
            // treats null as empty.
            FindViewById<TextView>(Resource.Id.ContactActivity_NameTextView).Text = contactProfile.name + " " + contactProfile.lastName;
            // Profession, place and language are filled only when a profession exists; otherwise
            // the layout's own texts stay.
            if (contactProfile.profession != "" && contactProfile.profession != null)
            {
                FindViewById<TextView>(Resource.Id.ContactActivity_ProfessionTextView).Text = contactProfile.profession;
                // A professionSince of 0 means no year: place "X" with 2015 shows "X since 2015",
                // with 0 just "X".
                if(contactProfile.professionSince != 0)
                {
                    FindViewById<TextView>(Resource.Id.ContactActivity_ProfessionPlaceTextView).Text = contactProfile.professionPlace + " since " + contactProfile.professionSince;
                }
                else
                {
                    FindViewById<TextView>(Resource.Id.ContactActivity_ProfessionPlaceTextView).Text = contactProfile.professionPlace;
                }
                // Only the first language appears in the header; an empty one clears the line.
                if (contactProfile.language_1 != "")
                    FindViewById<TextView>(Resource.Id.ContactActivity_LanguagesListTextView).Text = "First language: " + contactProfile.language_1;
                else
                    FindViewById<TextView>(Resource.Id.ContactActivity_LanguagesListTextView).Text = "";
            }

            // Refresh does nothing unless needsToRecreate is set, so on a normal start the
            // calendar comes from ContactCalendarDataRetrieve below.
            RunOnUiThread(async () => await Refresh());

            // Empty agenda so contactAgenda is not null before the download replaces it.
            contactAgenda = new AgendaData.PersonalAgenda();

            // Downloads the fresh profile and both agendas, then installs the calendar fragment;
            // only its first step runs before OnCreate continues.
            RunOnUiThread(async () => await ContactCalendarDataRetrieve());

            // No section is marked open yet; after the calendar views are found, lastExpanded is
            // set to the calendar header, which starts open.
            lastExpanded = null;
            toExpand = null;

            // The profile section starts collapsed.
            profileExpandable = FindViewById<LinearLayout>(Resource.Id.ContactActivity_ProfileExpandableView);
            profileExpandable.Visibility = ViewStates.Gone;
            profileExpandableButton = FindViewById<TextView>(Resource.Id.ContactActivity_ProfileSubTitle);
            // Opens when nothing is open or when this header is the queued one: it measures the
            // body's natural height and grows it from 0. Otherwise it queues itself and clicks the
            // open header, whose collapse end handler clicks this one again. Closing shrinks the
            // body from its current height to 0, then hides it and either opens the queued header
            // or marks that nothing is open.
            profileExpandableButton.Click += (s, e) =>
            {
                if (profileExpandable.Visibility.Equals(ViewStates.Gone))
                {
                    if (lastExpanded == null || toExpand == profileExpandableButton)
                    {
                        profileExpandable.Visibility = ViewStates.Visible;
                        // Unspecified specs let the body report its full wrapped height in
                        // MeasuredHeight, whatever its current height.
                        int widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        int heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        profileExpandable.Measure(widthSpec, heightSpec);

                        ValueAnimator mAnimator = ProfileSlideAnimator(0, profileExpandable.MeasuredHeight);
                        // Clearing the queue first means that when this section later collapses
                        // with nothing queued, lastExpanded returns to null.
                        toExpand = null;
                        lastExpanded = profileExpandableButton;
                        mAnimator.Start();
                    }
                    else
                    {
                        toExpand = profileExpandableButton;
                        // Collapses the open section; its end handler sees toExpand and clicks
                        // this header, which then takes the first branch because toExpand matches
                        // it.
                        lastExpanded.PerformClick();
                    }
                }
                else
                {
                    // Collapse starts from the on-screen height, which can differ from the
                    // measured one.
                    int finalHeight = profileExpandable.Height;

                    ValueAnimator mAnimator = ProfileSlideAnimator(finalHeight, 0);
                    mAnimator.Start();
                    mAnimator.AnimationEnd += (sender, arg) =>
                    {
                        profileExpandable.Visibility = ViewStates.Gone;
                        if (toExpand != null)
                        {
                            toExpand.PerformClick();
                        }
                        else
                        {
                            lastExpanded = null;
                        }
                    };
                }
            };

            // whenExpandable is the container the calendar fragment goes into;
            // whenExpandableLayout is a separate view whose layout weight is cleared when the
            // section closes.
            whenExpandable = FindViewById<LinearLayout>(Resource.Id.ContactActivity_WhenExpandableLayout);
            TextView whenExpandableButton = FindViewById<TextView>(Resource.Id.ContactActivity_WhenExpandableSubtitle);
            LinearLayout whenExpandableLayout = FindViewById<LinearLayout>(Resource.Id.ContactActivity_WhenExpandableView);

            // The calendar section starts as the open one, so the first click on another header
            // first collapses the calendar.
            lastExpanded = whenExpandableButton;
            whenExpandableButton.Click += (s, e) =>
            {
                if (whenExpandable.Visibility.Equals(ViewStates.Gone))
                {
                    // Reopening measures with the height saved in whenExpandableHeight and
                    // animates to wantedHeight, the height recorded on first focus, rather than to
                    // a newly measured one.
                    if (lastExpanded == null || toExpand == whenExpandableButton)
                    {
                        whenExpandable.Visibility = ViewStates.Visible;
                        int widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        // Exactly pins the measured height to the value saved in
                        // OnWindowFocusChanged.
                        int heightSpec = View.MeasureSpec.MakeMeasureSpec(whenExpandableHeight, MeasureSpecMode.Exactly);
                        whenExpandable.Measure(widthSpec, heightSpec);
                        Console.WriteLine(wantedHeight);

                        ValueAnimator mAnimator = SlideAnimator(0, wantedHeight, whenExpandable);

                        toExpand = null;
                        lastExpanded = whenExpandableButton;
                        mAnimator.Start();
                    }
                    else
                    {
                        toExpand = whenExpandableButton;
                        lastExpanded.PerformClick();
                    }
                }
                else
                {
                    int finalHeight = whenExpandable.Height;

                    // With weight 0 the inner view stops taking a share of the spare space while
                    // the container shrinks.
                    LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)whenExpandableLayout.LayoutParameters;
                    layoutParams.Weight = 0;
                    whenExpandableLayout.LayoutParameters = layoutParams;

                    // Shrinks the container from its current height to 0 through SlideAnimator's
                    // first view argument.
                    ValueAnimator mAnimator = SlideAnimator(finalHeight, 0, whenExpandable);
                    mAnimator.Start();
                    mAnimator.AnimationEnd += (sender, arg) =>
                    {
                        whenExpandable.Visibility = ViewStates.Gone;
                        if (toExpand != null)
                        {
                            toExpand.PerformClick();
                        }
                        else
                        {
                            lastExpanded = null;
                        }
                    };
                }
            };

            // The map section starts collapsed; its view is built on first opening or when an area
            // is picked.
            whereExpandable = FindViewById<LinearLayout>(Resource.Id.ContactActivity_whereExpandableView);
            whereExpandableButton = FindViewById<TextView>(Resource.Id.ContactActivity_WhereExpandableSubtitle);
            mapLayout = FindViewById<FrameLayout>(Resource.Id.ContactActivity_MapImage);
            whereExpandable.Visibility = ViewStates.Gone;

            areaSpinner = FindViewById<Spinner>(Resource.Id.ContactActivity_AreaSpinner);
            areaSpinner.Visibility = ViewStates.Visible;

            // Area names in Application.mapInfo order, so a spinner position is also the index
            // into areaInfo.
            List<string> list = new List<string>();

            for (int i = 0; i < Application.mapInfo.areaInfo.Count; i++)
                list.Add(Application.mapInfo.areaInfo[i].areaName);

            ArrayAdapter<string> arrayAdapter = new ArrayAdapter<string>(this, Resource.Drawable.spinner_item, list);
            arrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            areaSpinner.Adapter = arrayAdapter;
            // Stores the picked index in the static selectedArea and rebuilds the map view, since
            // GestureRecognizerView loads its image for selectedArea only in its constructor.
            areaSpinner.ItemSelected += delegate (object sender, AdapterView.ItemSelectedEventArgs e)
            {
                selectedArea = e.Position;
                // Drops the previous map view so the frame holds only one.
                if (mapLayout.ChildCount > 0)
                    mapLayout.RemoveAllViews();

                Bitmap mapImage = ImageTools.Base64ToBitmap(Application.mapInfo.areaInfo[selectedArea].areaImage);

                // The new view reads selectedArea, set just above, for its image, meeting points
                // and stands.
                mapGestureRecognicer = new GestureRecognizerView(this);
                mapLayout.AddView(mapGestureRecognicer);
            };

            // Uses the same open, queue and close steps as the other two sections; on the first
            // completed opening it also builds the map view.
            whereExpandableButton.Click += (s, e) =>
            {
                if (whereExpandable.Visibility.Equals(ViewStates.Gone))
                {
                    if (lastExpanded == null || toExpand == whereExpandableButton)
                    {
                        whereExpandable.Visibility = ViewStates.Visible;
                        int widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        int heightSpec = 1000;
                        whereExpandable.Measure(widthSpec, heightSpec);
                        Console.WriteLine(wantedHeight);

                        // The view is passed as the fifth argument so SlideAnimator resizes it
                        // through the layout3 branch.
                        ValueAnimator mAnimator = SlideAnimator(0, wantedHeight, null, null, whereExpandable);

                        toExpand = null;
                        lastExpanded = whereExpandableButton;
                        mAnimator.Start();

                        // The map view is added only after the section has finished growing; its
                        // first OnDraw takes its own Width and Height as the container size and
                        // fixes the zoom limits from them.
                        mAnimator.AnimationEnd += (sender, arg) =>
                        {
                            if (!mapOpenFirstTime)
                            {
                                if (mapLayout.ChildCount > 0)
                                    mapLayout.RemoveAllViews();

                                Bitmap mapImage = ImageTools.Base64ToBitmap(Application.mapInfo.areaInfo[selectedArea].areaImage);

                                mapGestureRecognicer = new GestureRecognizerView(this);
                                mapLayout.AddView(mapGestureRecognicer);

                                // Set once, so later openings keep the existing view; area changes
                                // rebuild it through the spinner instead.
                                mapOpenFirstTime = true;
                            }
                            
                        };
                    }
                    else
                    {
                        toExpand = whereExpandableButton;
                        lastExpanded.PerformClick();
                    }
                }
                else
                {
                    // Shrinks from the current height, then hides the body and hands over to any
                    // queued section, as in the other two handlers.
                    int finalHeight = whereExpandable.Height;

                    ValueAnimator mAnimator = SlideAnimator(finalHeight, 0, null, null, whereExpandable);
                    mAnimator.Start();
                    mAnimator.AnimationEnd += (sender, arg) =>
                    {
                        whereExpandable.Visibility = ViewStates.Gone;
                        if (toExpand != null)
                        {
                            toExpand.PerformClick();
                        }
                        else
                        {
                            lastExpanded = null;
                        }
                    };
                }
            };

            // Sends a meeting request built from the static slot, day, place and area selections.
            cydariaButton = FindViewById<ImageButton>(Resource.Id.ContactActivity_cydariaButton);
            cydariaButton.Click += delegate (object sender, EventArgs e)
            {
                SendMeetingRequest();
            };

            // Opens the full profile dialog with contactProfile as read at tap time, which is the
            // downloaded copy once ContactCalendarDataRetrieve has stored it.
            LinearLayout contactHeader = FindViewById<LinearLayout>(Resource.Id.ContactActivity_Header);
            contactHeader.Click += delegate (object sender, EventArgs e)
            {
                Dialog_ContactProfile dialog = new Dialog_ContactProfile(this, contactProfile);
                dialog.Show(FragmentManager, "Send ContactDialog");
            };
        }

        /// <summary>
        /// Runs whenever the window gains or loses focus, after layout. Each call pins the calendar
        /// container to its measured height with weight 0, replacing the weighted size with a fixed
        /// one. wantedHeight, the target used when reopening the calendar and map sections, is set
        /// only by a call that finds it still 0.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            whenExpandable = FindViewById<LinearLayout>(Resource.Id.ContactActivity_WhenExpandableLayout);

            // Height from the last layout pass; a container laid out at 900 px gives 900.
            whenExpandableHeight = whenExpandable.MeasuredHeight;

            LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)whenExpandable.LayoutParameters;
            layoutParams.Weight = 0;
            layoutParams.Height = whenExpandableHeight;
            whenExpandable.LayoutParameters = layoutParams;

            if (wantedHeight == 0)
                wantedHeight = whenExpandable.Height;
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its exceptions. Checks the selection,
        /// fetches the contact's notifications and appends a meeting request, fetches the user's
        /// own and appends a waiting entry, posts both with the request, and on success refreshes
        /// the user's agenda, adds a waiting cell and uploads it before going to MainScreen.
        /// </summary>
        public async void SendMeetingRequest()
        {
            // Shows the spinner before the first await, so it is visible during all the server
            // calls.
            RunOnUiThread(() =>
            {
                ProgressDialog.SetMessage("Sending request...");
                ProgressDialog.Show();
            });

            // 999 is the place value the static field starts with and is reset to after sending; a
            // slot must also be selected.
            if (selectedMeetingPlace != 999 && selectedCell != null)
            {
                // Current UTC time of day as a TimeSpan string, e.g. 14:05:09 UTC gives
                // "14:05:09"; the same stamp goes on both notifications and on the agenda cell.
                string timeNow = new TimeSpan(DateTime.Now.ToUniversalTime().Hour, DateTime.Now.ToUniversalTime().Minute, DateTime.Now.ToUniversalTime().Second).ToString();

                // Asks the server, with the user's session, for the contact's notification token
                // and list.
                string retrievedContactNotificationsToken = await Tools.CommunitactionTools.ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email);
                // This compares the contact's notifications reply with the server's session error
                // text before it is deserialized, so it chooses between sending and showing the
                // snackbar.
                if (retrievedContactNotificationsToken != "Something failed checking the tokenSession")
                {
                    // The list is nested in the reply as a JSON string, so it is deserialized
                    // twice: once for the wrapper, then for notificationsData.
                    RetrievedNotificationsData retrievedContactNotificationsData = Newtonsoft.Json.JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedContactNotificationsToken);

                    List<NotificationsData> contactNotificationsData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NotificationsData>>(retrievedContactNotificationsData.notificationsData);
                    string contactNotificationsToken = retrievedContactNotificationsData.tokenNotifications;

                    // Entry the contact receives, naming the user as sender and carrying the
                    // chosen area, place, day and the selected cell object itself.
                    contactNotificationsData.Add(new NotificationsData()
                    {
                        title = Application.userProfile.name + " " + Application.userProfile.lastName + " wants to meet you",
                        subTitle = "Tap to see details",
                        timePosted = timeNow,
                        sender = Application.userProfile.email,
                        area = selectedMeetingPlaceArea,
                        place = selectedMeetingPlace,
                        message = "Meeting_request",
                        day = selectedCellDay,
                        selectedCell = selectedCell
                    });


                    // The same call with the user's own email returns the user's notification
                    // token and list.
                    string retrievedSelfNotificationsJson = await Tools.CommunitactionTools.ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                    RetrievedNotificationsData retrievedselfNotificationsData = Newtonsoft.Json.JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedSelfNotificationsJson);

                    List<NotificationsData> selfNotificationsData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NotificationsData>>(retrievedselfNotificationsData.notificationsData);
                    string selfNotificationsToken = retrievedselfNotificationsData.tokenNotifications;

                    // These changes are made on the shared selectedCell object, which both
                    // notifications point to, so they show up in everything serialized from it.
                    selectedCell.linkedNotificationTimeReceived = timeNow;
                    selectedCell.waitingForUser = contactProfile.email;   
                    // The contact's list is serialized only after selectedCell was changed above,
                    // so its entry carries the new time and waitingForUser.
                    string newContactNotificationsData = Newtonsoft.Json.JsonConvert.SerializeObject(contactNotificationsData);

                    // Entry for the user's own list, naming the contact as sender with the same
                    // place, area, day and cell.
                    NotificationsData notifData = new NotificationsData()
                    {
                        title = "Waiting response from " + contactProfile.name +  " " + contactProfile.lastName,
                        subTitle = "Tap to see details",
                        timePosted = timeNow,
                        sender = contactProfile.email,
                        place = selectedMeetingPlace,
                        area = selectedMeetingPlaceArea,
                        message = "Waiting_meeting_request",
                        day = selectedCellDay,
                        selectedCell = selectedCell
                    };
                    notifData.selectedCell.waitingForUser = contactProfile.email;

                    selfNotificationsData.Add(notifData);
                    string newSelfNotificationsData = Newtonsoft.Json.JsonConvert.SerializeObject(selfNotificationsData);

                    // One request posts both updated lists, both notification tokens, the
                    // contact's agenda token and the push text; the reply string chooses the next
                    // step.
                    string response = await Tools.CommunitactionTools.ServerConnection.MeetingFunctions.SendMeetingRequest(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email
                    , contactTokenPersAgenda, contactNotificationsToken, newContactNotificationsData
                    , selfNotificationsToken, newSelfNotificationsData
                    , Application.userProfile.name + " " + Application.userProfile.lastName + " wants to meet you", "Tap to go to Home");

                    // This reply stops the send: the spinner is hidden, and the dialog's Reload
                    // button empties collatedAgenda and downloads both agendas again so the user
                    // can choose a new slot.
                    if (response == "Your contact made changes")
                    {
                        RunOnUiThread(() => ProgressDialog.Hide());

                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetMessage("Your contact made changes on his/her agenda. Please review the meeting time");
                        builder.SetPositiveButton("Reload", async (object s, DialogClickEventArgs e) =>
                        {
                            collatedAgenda = new AgendaData.PersonalAgenda();
                            await ContactCalendarDataRetrieve();
                        });
                        builder.Create().Show();                        

                        // Returns before the static selections are reset, so the chosen place and
                        // slot stay set for another try.
                        return;
                    }

                    // Success path: fetches the user's agenda with the local token; the reply is
                    // either the "already updated" text or new agenda JSON.
                    string response_downloadUserAgenda = await Tools.CommunitactionTools.ServerConnection.UserFunctions.DownloadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenUserAgenda);
                    Console.WriteLine(response_downloadUserAgenda);
                    RetrievedUserAgenda retrievedUserAgenda;

                    // On the "already updated" reply a wrapper is built from the local agenda and
                    // token, so the steps below handle both replies the same way.
                    if (response_downloadUserAgenda != "Personal agenda allready updated")
                        retrievedUserAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<RetrievedUserAgenda>(response_downloadUserAgenda);
                    else
                    {
                        retrievedUserAgenda = new RetrievedUserAgenda();
                        retrievedUserAgenda.personalAgendaJson = Newtonsoft.Json.JsonConvert.SerializeObject(Application.agendaData.personalAgenda);
                        retrievedUserAgenda.tokenPersAgenda = Application.userProfile.tokenUserAgenda;
                    }

                    // An empty token or agenda in the reply leaves the local value as it is.
                    if (retrievedUserAgenda.tokenPersAgenda != "")
                        Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;
                    if (retrievedUserAgenda.personalAgendaJson != "")
                        Application.agendaData.personalAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);

                    // A user with no days yet gets one day per event day, each filled by
                    // NewUserDay from that day's first arena, and the new agenda is uploaded; day
                    // i lines up with the event agenda's day i.
                    if (Application.agendaData.personalAgenda.dayData.Count == 0)
                    {
                        for (int i = 0; i < Application.agendaData.eventAgenda.dayData.Count; i++)
                        {
                            Application.agendaData.personalAgenda.dayData.Add(new AgendaData.DayData() { dayNumber = Application.agendaData.eventAgenda.dayData[i].dayNumber, dayMonth = Application.agendaData.eventAgenda.dayData[i].dayMonth });

                            // The bare day added above carries number and month into NewUserDay,
                            // whose result replaces it at the same index.
                            Application.agendaData.personalAgenda.dayData[i] = Application.calendarManager.NewUserDay(Application.agendaData.eventAgenda.dayData[i].arenaData[0].eventData, Application.agendaData.personalAgenda.dayData[i]);
                        }

                        await Tools.CommunitactionTools.ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Newtonsoft.Json.JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                    }

                
                    // Adds a waiting cell for the selected cell's start and end times to the
                    // user's day at selectedCellDay, stamped with the notifications' time, then
                    // uploads the agenda.
                    Application.calendarManager.IntroduceEvent(Application.agendaData.personalAgenda.dayData[selectedCellDay], Application.calendarManager.CreateWaitingMeetingResponseCell(selectedCell.timeFrom, selectedCell.timeTo, "Waiting meeting response from " + contactProfile.name + " " + contactProfile.lastName, "", contactProfile.email, timeNow));

                    await Tools.CommunitactionTools.ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Newtonsoft.Json.JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                }
                else
                {
                    // Session error on the first call: the spinner is hidden and the snackbar
                    // shown, and the code still goes on to MainScreen below.
                    RunOnUiThread(() => ProgressDialog.Hide());
                    UserSnackbar.SetText("Could not connect to the server. Please, try again in a while").Show();
                }

                // The success and session-error paths both end here: open MainScreen and reset the
                // static place and slot to their start values.
                Intent intent = new Intent(this, typeof(MainScreen));
                StartActivity(intent);
                selectedMeetingPlace = 999;
                selectedCell = null;
                RunOnUiThread(() => ProgressDialog.Hide());
            }
            else
            {
                // Nothing is sent until both a place and a slot are chosen.
                RunOnUiThread(() => ProgressDialog.Hide());
                UserSnackbar.SetText("You have to select a meeting time and place to continue").Show();
            }
        }

        /// <summary>
        /// Reloads everything the calendar needs, in order: the contact's profile (redrawing the
        /// header), the user's agenda if the server has a newer one, then the contact's agenda.
        /// Merging needs both agendas, so it comes after the downloads, and a new
        /// MeetingRequestCalendarFragment then takes over the calendar container.
        /// </summary>
        public async Task ContactCalendarDataRetrieve()
        {
            string contactProfileString = await Tools.CommunitactionTools.ServerConnection.ContactFunctions.DownloadContactProfile(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email);
            // Replaces the static contactProfile with the server's copy, so later header taps and
            // the request use it.
            contactProfile = Newtonsoft.Json.JsonConvert.DeserializeObject<UserProfile>(contactProfileString);

            // The header is redrawn from the downloaded profile with the same rules as in
            // OnCreate.
            ImageView contactAvatar = FindViewById<ImageView>(Resource.Id.ContactActivity_Avatar);
            if (contactProfile.imageUrl != "" && contactProfile.imageUrl != null)
            {
                byte[] bytesFromImage = Convert.FromBase64String(contactProfile.imageUrl);
                Bitmap bitmapFromImage = BitmapFactory.DecodeByteArray(bytesFromImage, 0, bytesFromImage.Length);

                contactAvatar.SetImageBitmap(bitmapFromImage);
            }

            FindViewById<TextView>(Resource.Id.ContactActivity_NameTextView).Text = contactProfile.name + " " + contactProfile.lastName;
            if (contactProfile.profession != "" && contactProfile.profession != null)
            {
                FindViewById<TextView>(Resource.Id.ContactActivity_ProfessionTextView).Text = contactProfile.profession;
                if (contactProfile.professionSince != 0)
                {
                    FindViewById<TextView>(Resource.Id.ContactActivity_ProfessionPlaceTextView).Text = contactProfile.professionPlace + " since " + contactProfile.professionSince;
                }
                else
                {
                    FindViewById<TextView>(Resource.Id.ContactActivity_ProfessionPlaceTextView).Text = contactProfile.professionPlace;
                }
                if (contactProfile.language_1 != "")
                    FindViewById<TextView>(Resource.Id.ContactActivity_LanguagesListTextView).Text = "First language: " + contactProfile.language_1;
                else
                    FindViewById<TextView>(Resource.Id.ContactActivity_LanguagesListTextView).Text = "";
            }

            // Lets a pending needsToRecreate rebuild run as well.
            RunOnUiThread(async () => await Refresh());

            string response_downloadUserAgenda = await Tools.CommunitactionTools.ServerConnection.UserFunctions.DownloadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenUserAgenda);
            // On any other reply, the new token and agenda are stored in Application, each only
            // when it is not empty.
            if (response_downloadUserAgenda != "Personal agenda allready updated")
            {
                RetrievedUserAgenda retrievedUserAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<RetrievedUserAgenda>(response_downloadUserAgenda);

                if (retrievedUserAgenda.tokenPersAgenda != "")
                    Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;
                if (retrievedUserAgenda.personalAgendaJson != "")
                    Application.agendaData.personalAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);
            }
            
            string contactAgendaString = await Tools.CommunitactionTools.ServerConnection.ContactFunctions.DownloadContactAgenda(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email);
            RetrievedUserAgenda retrievedContactAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<RetrievedUserAgenda>(contactAgendaString);
            // Kept for SendMeetingRequest, which sends it with the request.
            contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;
            contactAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedContactAgenda.personalAgendaJson);

            // Starts empty, is filled from the user's agenda by NewCollatedDay, then has the
            // contact's agenda merged in by CollateAgendas; each call returns the agenda for the
            // next step.
            collatedAgenda = new AgendaData.PersonalAgenda();
            collatedAgenda = Application.calendarManager.NewCollatedDay(Application.agendaData.personalAgenda, collatedAgenda);
            collatedAgenda = Application.calendarManager.CollateAgendas(contactAgenda, collatedAgenda, contactProfile);

            FragmentTransaction transaction = FragmentManager.BeginTransaction();         
            transaction.SetCustomAnimations(Resource.Animation.enter, Resource.Animation.exit);
            // Replacing by container id swaps out any earlier calendar fragment, with the enter
            // and exit animations.
            transaction.Replace(Resource.Id.ContactActivity_WhenExpandableLayout, new MeetingRequestCalendarFragment(collatedAgenda, collatedAgenda, this));
            transaction.Commit();
        }

        /// <summary>
        /// Does nothing unless needsToRecreate is set. Then it clears the flag, refreshes the
        /// user's agenda, fills and uploads it if it has no days, downloads the contact's agenda,
        /// merges both and replaces the calendar fragment. This is ContactCalendarDataRetrieve's
        /// flow without the profile reload.
        /// </summary>
        public async Task Refresh()
        {
            if(needsToRecreate)
            {
                // Cleared before the first await, so a second call made while this one waits does
                // not start another rebuild.
                needsToRecreate = false;

                // New empty agenda, filled below by NewCollatedDay and CollateAgendas.
                collatedAgenda = new AgendaData.PersonalAgenda();

                string response_downloadUserAgenda = await Tools.CommunitactionTools.ServerConnection.UserFunctions.DownloadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenUserAgenda);
                // As in ContactCalendarDataRetrieve, this reply means the cached personal agenda
                // is already current and is used as it is.
                if (response_downloadUserAgenda != "Personal agenda allready updated")
                {
                    RetrievedUserAgenda retrievedUserAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<RetrievedUserAgenda>(response_downloadUserAgenda);

                    if (retrievedUserAgenda.tokenPersAgenda != "")
                        Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;
                    if (retrievedUserAgenda.personalAgendaJson != "")
                        Application.agendaData.personalAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);
                }

                // Same filling as in SendMeetingRequest: one day per event day from its first
                // arena, then an upload.
                if (Application.agendaData.personalAgenda.dayData.Count == 0)
                {
                    for (int i = 0; i < Application.agendaData.eventAgenda.dayData.Count; i++)
                    {
                        Application.agendaData.personalAgenda.dayData.Add(new AgendaData.DayData() { dayNumber = Application.agendaData.eventAgenda.dayData[i].dayNumber, dayMonth = Application.agendaData.eventAgenda.dayData[i].dayMonth });

                        Application.agendaData.personalAgenda.dayData[i] = Application.calendarManager.NewUserDay(Application.agendaData.eventAgenda.dayData[i].arenaData[0].eventData, Application.agendaData.personalAgenda.dayData[i]);
                    }

                    await Tools.CommunitactionTools.ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Newtonsoft.Json.JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                }

                string contactAgendaString = await Tools.CommunitactionTools.ServerConnection.ContactFunctions.DownloadContactAgenda(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email);
                RetrievedUserAgenda retrievedContactAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<RetrievedUserAgenda>(contactAgendaString);
                contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;
                contactAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(retrievedContactAgenda.personalAgendaJson);

                
                collatedAgenda = Application.calendarManager.NewCollatedDay(Application.agendaData.personalAgenda, collatedAgenda);
                collatedAgenda = Application.calendarManager.CollateAgendas(contactAgenda, collatedAgenda, contactProfile);

            // Still inside the needsToRecreate branch, so the fragment is replaced only when a
            // rebuild ran.
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.enter, Resource.Animation.exit);
                transaction.Replace(Resource.Id.ContactActivity_WhenExpandableLayout, new MeetingRequestCalendarFragment(collatedAgenda, collatedAgenda, this));
                transaction.Commit();
            }
        }

        /// <summary>
        /// Returns an unstarted animator that sets profileExpandable's height on each frame;
        /// callers start it and attach end handlers. For example, (0, 600) grows the body from 0 to
        /// 600 px.
        /// </summary>
        public ValueAnimator ProfileSlideAnimator(int start, int end)
        {
            ValueAnimator animator = ValueAnimator.OfInt(start, end);

            animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                // AnimatedValue holds a boxed int because the animator was made with OfInt.
                int value = (int)animator.AnimatedValue;
                ViewGroup.LayoutParams layoutParams = profileExpandable.LayoutParameters;
                layoutParams.Height = value;
                profileExpandable.LayoutParameters = layoutParams;
            };
            return animator;
        }

        /// <summary>
        /// Index of the day last picked in the calendar fragment; written by the day buttons.
        /// </summary>
        int currentSelectedDay = 0;

        /// <summary>
        /// Target height for reopening the calendar and map sections; 0 until OnWindowFocusChanged
        /// stores the calendar container's height.
        /// </summary>
        int wantedHeight = 0;

        /// <summary>
        /// Returns an unstarted animator that resizes one view per frame, the first non-null one in
        /// the order layout, layout2, layout3; the others are ignored. With all three null it runs
        /// without changing anything.
        /// </summary>
        public ValueAnimator SlideAnimator(int start, int end, LinearLayout layout = null, FrameLayout layout2 = null, LinearLayout layout3 = null)
        {
            ValueAnimator animator = ValueAnimator.OfInt(start, end);

            animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                if (layout != null)
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = layout.LayoutParameters;
                    layoutParams.Height = value;
                    layout.LayoutParameters = layoutParams;
                }
                else if (layout2 != null)
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = layout2.LayoutParameters;
                    layoutParams.Height = value;
                    layout2.LayoutParameters = layoutParams;
                }
                else if (layout3 != null)
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = layout3.LayoutParameters;
                    layoutParams.Height = value;
                    layout3.LayoutParameters = layoutParams;
                }
            };
            return animator;
        }

        /// <summary>
        /// False until the map section has opened once and built its map view.
        /// </summary>
        bool mapOpenFirstTime = false;

        /// <summary>
        /// Row of day buttons above a day container; each button shows its day from the agenda
        /// passed in, and button 0 is clicked on creation so the first day appears at once.
        /// </summary>
        public class MeetingRequestCalendarFragment : Fragment
        {
            /// <summary>
            /// One button per day in dayData order, so a button's index is also its day index and
            /// its view Id.
            /// </summary>
            private List<Button> myButtons;
            /// <summary>
            /// Button currently highlighted, or null before the first click.
            /// </summary>
            private Button lastButtonPushed;
            private AgendaData.PersonalAgenda calendarData;

            public View personalCalendarFragment;
            public LinearLayout dayFragmentBase;

            private Contact contactClass;
            public MeetingRequestCalendarFragment(AgendaData.PersonalAgenda _calendarData, AgendaData.PersonalAgenda _collatedAgenda, Contact _contactClass)
            {
                calendarData = _calendarData;
                contactClass = _contactClass;
            }
            /// <summary>
            /// Inflates the layout, resets the static selectedDay, adds one 50 dp button per day,
            /// hides this layout's own area spinner and clicks the first button to show its day.
            /// </summary>
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
            {
                personalCalendarFragment = inflater.Inflate(Resource.Layout.Activity_Contact_MeetingRequestCalendarFragment, container, false);

                // Static and shared with DayFragment, which reads it to pick the day to list.
                selectedDay = 0;

                myButtons = new List<Button>();
                LinearLayout buttonsContainer = personalCalendarFragment.FindViewById<LinearLayout>(Resource.Id.ContactActivity_ButtonsContainer);
                // 50 by 50 dp turned into pixels for the current screen.
                ActionBar.LayoutParams layoutParams = new ActionBar.LayoutParams((int)(new UnitsTransformation().DipToPixel(this.Activity, 50)), (int)(new UnitsTransformation().DipToPixel(this.Activity, 50)));
                // AddDayButton appends to the list it is given and returns it, so the assignment
                // keeps the same list.
                for (int i = 0; i < calendarData.dayData.Count; i++)
                {
                    myButtons = AddDayButton(calendarData, myButtons, calendarData.dayData[i].dayNumber, calendarData.dayData[i]);
                }
                for (int i = 0; i < myButtons.Count; i++)
                {
                    buttonsContainer.AddView(myButtons[i], layoutParams);
                    myButtons[i].SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(this.Activity, Resource.Color.coralColor)));
                }

                Spinner theAreaSpinner = personalCalendarFragment.FindViewById<Spinner>(Resource.Id.ContactActivity_AreaSpinner);
                theAreaSpinner.Visibility = ViewStates.Gone;

                // Cleared before the first click so that click counts as a change and highlights
                // button 0.
                lastButtonPushed = null;
                // With no days there are no buttons and no day fragment is shown.
                if (myButtons.Count != 0)
                {
                    myButtons[0].PerformClick();
                }

                dayFragmentBase = personalCalendarFragment.FindViewById<LinearLayout>(Resource.Id.ContactActivity_DayFragment);
                return personalCalendarFragment;
            }
            /// <summary>
            /// Appends one themed button for the next day index; the index is the list length
            /// before the add, so buttons must be added in dayData order. Its label comes from
            /// _calendarData.dayData at that index.
            /// </summary>
            public List<Button> AddDayButton(AgendaData.PersonalAgenda _calendarData, List<Button> _buttons, int _numberOfDay, AgendaData.DayData _daydata)
            {
                AgendaData.PersonalAgenda calendarData = _calendarData;

                ContextThemeWrapper buttonTheme = new ContextThemeWrapper(this.Activity, Resource.Style.calendarButtons);

                _buttons.Add(new Button(buttonTheme));

                // Index of the new button; the third call gives 2, which becomes its label source,
                // its view Id and the day it opens.
                int position = _buttons.Count - 1;

                _buttons[position].Text = _calendarData.dayData[position].dayNumber.ToString();
                _buttons[position].Id = position;
                _buttons[position].SetTextSize(ComplexUnitType.Sp, 17f);

                Android.Graphics.Drawables.Drawable defaultBackground = _buttons[position].Background;
                // A click on the button already highlighted does nothing. Otherwise this button
                // gets the coral background and purple text and ends at 50 dp with 17 sp text
                // after the later assignments; the previous button gets the default background and
                // coral text back. The index goes to selectedDay and currentSelectedDay, and a new
                // DayFragment replaces the day container.
                _buttons[position].Click += delegate (object s, EventArgs e)
                {
                    if (lastButtonPushed != _buttons[position])
                    {
                        // Written before the DayFragment is made, because that fragment reads
                        // selectedDay in its OnCreateView.
                        selectedDay = position;
                        _buttons[position].SetBackgroundResource(Resource.Color.coralColor);
                        _buttons[position].LayoutParameters = new LinearLayout.LayoutParams((int)(new UnitsTransformation().DipToPixel(40)), (int)(new UnitsTransformation().DipToPixel(40)));
                        _buttons[position].SetTextSize(ComplexUnitType.Sp, 13f);
                        _buttons[position].SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(this.Activity, Resource.Color.miragePurpleColor)));

                        if (lastButtonPushed != null)
                        {
                            // defaultBackground is this button's background, captured when it was
                            // made, and it is used to restore whichever button was selected
                            // before.
                            lastButtonPushed.Background = defaultBackground;
                            lastButtonPushed.SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(this.Activity, Resource.Color.coralColor)));
                        }
                        lastButtonPushed = _buttons[position];
                        lastButtonPushed.LayoutParameters = new LinearLayout.LayoutParams((int)(new UnitsTransformation().DipToPixel(50)), (int)(new UnitsTransformation().DipToPixel(50)));
                        lastButtonPushed.SetTextSize(ComplexUnitType.Sp, 17f);

                        FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        transaction.SetCustomAnimations(Resource.Animation.fragment_in_r, Resource.Animation.fragment_out_l);
                        contactClass.currentSelectedDay = position;
                        transaction.Replace(Resource.Id.ContactActivity_DayFragment, new DayFragment(this.Activity, calendarData.dayData[selectedDay], true, calendarData));
                        transaction.Commit();
                    }
                };

                return _buttons;
            }
        }
        /// <summary>
        /// Lists one day of the merged agenda. Before building the adapter it may insert a cell
        /// covering the part of a type 7 cell already past today, and it replaces untitled type 3
        /// cells with the matching cell from the shared event agenda.
        /// </summary>
        public class DayFragment : Fragment
        {
            public View dayFragment;
            public Context context;
            /// <summary>
            /// Static fields, so the latest DayFragment created decides what any code reading them
            /// sees.
            /// </summary>
            public static ListView contactListView;
            public static DaysListAdapter contactListAdapter;

            public static AgendaData.DayData dayData;
            public static bool personal;

            private AgendaData.PersonalAgenda collatedAgenda;

            /// <summary>
            /// The day and flag go into static fields shared by all instances; OnCreateView picks
            /// the day from collatedAgenda at selectedDay.
            /// </summary>
            public DayFragment(Context _context, AgendaData.DayData _dayData, bool _personal, AgendaData.PersonalAgenda _collatedAgenda)
            {
                dayData = _dayData;
                personal = _personal;

                collatedAgenda = _collatedAgenda;
            }
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
            {
                dayFragment = inflater.Inflate(Resource.Layout.Activity_Contact_DayFragment, container, false);

                // Current local time written as text and parsed back to a TimeSpan; 14:30 gives
                // "14:30".
                string hour = DateTime.Now.Hour + ":" + DateTime.Now.Minute;
                TimeSpan timeNow = TimeSpan.Parse(hour);

                // For each type 7 cell: if the day's month is this month or later, its day number
                // is today's, and now falls strictly between the cell's start and end, a cell from
                // its start up to now is inserted. E.g. a 10:00 to 12:00 cell viewed at 11:15
                // today gets a 10:00 to 11:15 cell.
                for (int i = 0; i < collatedAgenda.dayData[selectedDay].calendarEvent.Count; i++)
                {
                    if (collatedAgenda.dayData[selectedDay].calendarEvent[i].dataType == 7)
                    {
                        // Month number, compared with the day's dayMonth.
                        var currentDay = DateTime.Now.ToLocalTime().Month;
                        if (collatedAgenda.dayData[selectedDay].dayMonth >= currentDay)
                        {
                            var currentDayInt = DateTime.Now.ToLocalTime().Day;

                            if (collatedAgenda.dayData[selectedDay].dayNumber == currentDayInt)
                            {
                                TimeSpan timeToCompare = TimeSpan.Parse(hour);

                                if (timeToCompare < collatedAgenda.dayData[selectedDay].calendarEvent[i].timeTo)
                                {
                                    if (timeToCompare > collatedAgenda.dayData[selectedDay].calendarEvent[i].timeFrom)
                                    {
                                        Application.calendarManager.IntroduceEvent(collatedAgenda.dayData[selectedDay], Application.calendarManager.CreateUselessCell(collatedAgenda.dayData[selectedDay].calendarEvent[i].timeFrom, timeNow));
                                    }
                                }
                            }
                        }
                    }
                }




                contactListView = dayFragment.FindViewById<ListView>(Resource.Id.ContactActivity_CalendarFragmentDay_ListView);
                contactListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnListItemClick);
                // Each untitled type 3 cell is replaced by the type 3 cell with the same linkedID
                // in the event agenda, same day index, arena given by the cell's eventArea.
                for (int i = 0; i < collatedAgenda.dayData[selectedDay].calendarEvent.Count; i++)
                {
                    if (collatedAgenda.dayData[selectedDay].calendarEvent[i].dataType == 3)
                        if (collatedAgenda.dayData[selectedDay].calendarEvent[i].title == "")
                        {
                            // The event agenda is indexed by selectedDay too, so both agendas' day
                            // lists must line up by index.
                            for (int z = 0; z < Application.agendaData.eventAgenda.dayData[selectedDay].arenaData[collatedAgenda.dayData[selectedDay].calendarEvent[i].eventArea].eventData.calendarEvent.Count; z++)
                            {
                                if (Application.agendaData.eventAgenda.dayData[selectedDay].arenaData[collatedAgenda.dayData[selectedDay].calendarEvent[i].eventArea].eventData.calendarEvent[z].dataType == 3)
                                    if (Application.agendaData.eventAgenda.dayData[selectedDay].arenaData[collatedAgenda.dayData[selectedDay].calendarEvent[i].eventArea].eventData.calendarEvent[z].linkedID == collatedAgenda.dayData[selectedDay].calendarEvent[i].linkedID)
                                        collatedAgenda.dayData[selectedDay].calendarEvent[i] = Application.agendaData.eventAgenda.dayData[selectedDay].arenaData[collatedAgenda.dayData[selectedDay].calendarEvent[i].eventArea].eventData.calendarEvent[z];

                            }
                        }
                }
                // Built after the edits above, so the list shows the inserted and replaced cells.
                contactListAdapter = new DaysListAdapter(this.Activity, collatedAgenda.dayData[selectedDay].calendarEvent, personal, collatedAgenda.dayData[selectedDay], true, collatedAgenda, false);
                contactListView.Adapter = contactListAdapter;




                return dayFragment;
            }
            private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
            {

            }

            /// <summary>
            /// Resizes layout when given, otherwise layout2; layout2 must be given whenever layout
            /// is null.
            /// </summary>
            public ValueAnimator SlideAnimator(int start, int end, LinearLayout layout = null, FrameLayout layout2 = null)
            {
                ValueAnimator animator = ValueAnimator.OfInt(start, end);

                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    if (layout != null)
                    {
                        int value = (int)animator.AnimatedValue;
                        ViewGroup.LayoutParams layoutParams = layout.LayoutParameters;
                        layoutParams.Height = value;
                        layout.LayoutParameters = layoutParams;
                    }
                    else
                    {
                        int value = (int)animator.AnimatedValue;
                        ViewGroup.LayoutParams layoutParams = layout2.LayoutParameters;
                        layoutParams.Height = value;
                        layout2.LayoutParameters = layoutParams;
                    }
                };
                return animator;
            }
        }

        /// <summary>
        /// Slot picked for the meeting; null means none. SendMeetingRequest updates it for both
        /// notifications and resets it to null afterwards.
        /// </summary>
        public static AgendaData.DayData.CalendarEvent selectedCell = null;
        /// <summary>
        /// Index of the touched meeting point in its area's list; 999 means none.
        /// </summary>
        public static int selectedMeetingPlace = 999;
        /// <summary>
        /// Area of that meeting point, so its icon is highlighted only while the map shows the same
        /// area.
        /// </summary>
        public static int selectedMeetingPlaceArea = 999;

        /// <summary>
        /// Area shown in the map and spinner; GestureRecognizerView reads it for its image, meeting
        /// points and stands.
        /// </summary>
        public static int selectedArea = 0;
        /// <summary>
        /// Day index of the selected slot in the user's agenda; used to place the waiting cell and
        /// sent in both notifications.
        /// </summary>
        public static int selectedCellDay;
        /// <summary>
        /// Day index shown in the calendar; set by the day buttons and read by DayFragment.
        /// </summary>
        public static int selectedDay;

        public Spinner areaSpinner;
        /// <summary>
        /// Draws the selected area's map image scaled by _scaleFactor and shifted by (_posX,
        /// _posY), with meeting-point icons and numbered stand boxes on top. A pinch changes the
        /// scale within limits fixed on the first draw, a one-finger drag pans the map, and a touch
        /// down maps the finger back to image fractions to pick a meeting point.
        /// </summary>
        public class GestureRecognizerView : Android.Views.View
        {
            Context context;
            Activity _activity;

            protected Android.Support.Design.Widget.Snackbar DeveloperSnackbar
            {
                get
                {
                    return Application.DeveloperSnackBar;
                }
            }

            /// <summary>
            /// Image of the area chosen at creation; its bounds equal its intrinsic size, so one
            /// image pixel is one canvas unit before scaling.
            /// </summary>
            Drawable mapImage;
            CompleteMapInfo MapInfo
            {
                get
                {
                    return Application.mapInfo;
                }
            }
            readonly ScaleGestureDetector _scaleDetector;

            /// <summary>
            /// Last finger position; _posX and _posY are the map's top-left on screen, kept between
            /// the negative offsets and 0 while dragging.
            /// </summary>
            float _lastTouchX;
            float _lastTouchY;
            float _posX;
            float _posY;

            /// <summary>
            /// Size of the view, taken on the first draw.
            /// </summary>
            float containerHeight;
            float containerWidth;

            /// <summary>
            /// View size minus scaled map size, the lowest allowed _posX and _posY; a 1000 px wide
            /// view with a 2500 px wide scaled map gives -1500.
            /// </summary>
            float xOffset;
            float yOffset;
            float widthOffset;
            float heightOffset;

            float mapHeight;
            float mapWidth;

            /// <summary>
            /// Image pixels hidden above and left of the view at the current pan and scale, set in
            /// OnDraw.
            /// </summary>
            float mapHeightOffset;
            float mapWidthOffset;

            /// <summary>
            /// Image pixels that the view spans at the current scale, set in OnDraw.
            /// </summary>
            float containerHeightOffset;
            float containerWidthOffset;

            /// <summary>
            /// Touch point in image pixels; finalXPos and finalYPos hold the same point as
            /// fractions of the image, Y counted from the bottom.
            /// </summary>
            float realYPos;
            float realXPos;

            float finalYPos;
            float finalXPos;

            Canvas mainCanvas;

            private static readonly int InvalidPointerId = -1;
            private int _activePointerId = InvalidPointerId;
            /// <summary>
            /// Current zoom and its limits; the first draw replaces all three from the fit scale.
            /// </summary>
            private float _scaleFactor = 1f;
            float _minimunScaleFactor = 0f;
            float _maximunScaleFactor = 2.5f;

            /// <summary>
            /// False until the first draw has taken the view size and set the scale.
            /// </summary>
            bool firstOpen = false;

            /// <summary>
            /// Builds the image drawable for the area current at creation and routes touches to
            /// InTouchEvent through the Touch event.
            /// </summary>
            public GestureRecognizerView(Context _context) :
                base(_context, null, 0)
            {
                mapImage = new BitmapDrawable(_context.Resources, ImageTools.Base64ToBitmap(MapInfo.areaInfo[selectedArea].areaImage));
                mapImage.SetBounds(0, 0, mapImage.IntrinsicWidth, mapImage.IntrinsicHeight);

                _scaleDetector = new ScaleGestureDetector(_context, new MyScaleListener(this));

                context = _context;

                Touch += InTouchEvent;
            }
            private class MyScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
            {
                private readonly GestureRecognizerView _view;
                public MyScaleListener(GestureRecognizerView view)
                {
                    _view = view;
                }
                /// <summary>
                /// Multiplies the zoom by this gesture step's factor and redraws; a zoom of 1.2 and
                /// a step of 1.1 give 1.32 before the limits apply.
                /// </summary>
                public override bool OnScale(ScaleGestureDetector detector)
                {
                    _view._scaleFactor *= detector.ScaleFactor;

                    // Don't let the object get too small or too large
                    if (_view._scaleFactor > _view._maximunScaleFactor)
                    {
                        _view._scaleFactor = _view._maximunScaleFactor;
                    }
                    if (_view._scaleFactor < _view._minimunScaleFactor)
                    {
                        _view._scaleFactor = _view._minimunScaleFactor;
                    }

                    _view.Invalidate();
                    return true;
                }
            }
            private void Initialize()
            {
            }
            /// <summary>
            /// Each event goes to the scale detector first; the switch then handles touch down,
            /// drag and pointer changes separately.
            /// </summary>
            public void InTouchEvent(object sender, Android.Views.View.TouchEventArgs touchEventArgs)
            {
                MotionEvent e = touchEventArgs.Event;

                _scaleDetector.OnTouchEvent(e);

                // The mask strips the pointer index from the action, so multi-touch actions match
                // their base cases.
                switch (e.Action & MotionEventActions.Mask)
                {

                    case MotionEventActions.Down:
                        {
                            _lastTouchX = e.GetX();
                            _lastTouchY = e.GetY();
                            _activePointerId = e.GetPointerId(0);

                            // Touch to image pixels: the share of the view touched times the image
                            // pixels it spans, plus the hidden part. At scale 2, a touch at 300 px
                            // in a 1000 px high view with _posY -400 gives 200 + 0.3 × 500 = 350.
                            realYPos = mapHeightOffset + (_lastTouchY * 100 / containerHeight * containerHeightOffset / 100);
                            realXPos = mapWidthOffset + (_lastTouchX * 100 / containerWidth * containerWidthOffset / 100);

                            // Fractions of the image, X from the left and Y from the bottom; 350
                            // px in an 875 px high image gives (875 - 350) / 875 = 0.6.
                            finalYPos = (mapImage.IntrinsicHeight - realYPos) * 100 / mapImage.IntrinsicHeight / 100;
                            finalXPos = realXPos * 100 / mapImage.IntrinsicWidth / 100;

                            // A point is hit when finalXPos lies strictly between x and x +
                            // squareWidth and, with Y flipped back, between y and y + squareHeight
                            // from the top; a hit stores the point and area and redraws, and a
                            // later hit overrides an earlier one.
                            for (int i = 0; i < MapInfo.areaInfo[selectedArea].meetingPoints.Count; i++)
                            {
                                if (finalXPos < MapInfo.areaInfo[selectedArea].meetingPoints[i].x + MapInfo.areaInfo[selectedArea].meetingPoints[i].squareWidth && finalXPos > MapInfo.areaInfo[selectedArea].meetingPoints[i].x)
                                    if (finalYPos > 1 - (MapInfo.areaInfo[selectedArea].meetingPoints[i].y + MapInfo.areaInfo[selectedArea].meetingPoints[i].squareHeight) && finalYPos < 1 - MapInfo.areaInfo[selectedArea].meetingPoints[i].y)
                                    {
                                        selectedMeetingPlace = i;
                                        selectedMeetingPlaceArea = selectedArea;
                                        Invalidate();
                                    }

                            }
                        }
                        break;

                    case MotionEventActions.Move:
                        {
                            // Find the index of the active pointer and fetch its position
                            int pointerIndex = e.FindPointerIndex(_activePointerId);
                            float x = e.GetX(pointerIndex);
                            float y = e.GetY(pointerIndex);

                            // Only move if the _scaleDetector isn't processing a gesture.
                            if (!_scaleDetector.IsInProgress)
                            {
                                // Pans only while the position is inside its limits, then clamps
                                // each axis back into [offset, 0], so a map larger than the view
                                // keeps its edges at or past the view's edges.
                                if (_posX <= 0 && _posX >= xOffset)
                                {
                                    if (_posY <= 0 && _posY >= yOffset)
                                    {
                                        float dx = x - _lastTouchX;
                                        float dy = y - _lastTouchY;

                                        _posX += dx;
                                        _posY += dy;


                                    }
                                }

                                if (_posX < xOffset)
                                    _posX = xOffset;
                                if (_posX > 0)
                                    _posX = 0;

                                if (_posY < yOffset)
                                    _posY = yOffset;
                                if (_posY > 0)
                                    _posY = 0;
                                Invalidate();
                            }

                            // Updated even during a pinch, so a drag after the pinch starts from
                            // the current finger position.
                            _lastTouchX = x;
                            _lastTouchY = y;

                        }
                        break;

                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        {
                            // No finger is tracked until the next touch down.
                            _activePointerId = InvalidPointerId;
                            break;
                        }

                    case MotionEventActions.PointerUp:
                        {
                            // Index of the lifted pointer, taken from the index bits of the
                            // action.
                            int pointerIndex = ((int)e.Action & (int)MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
                            int pointerId = e.GetPointerId(pointerIndex);

                            // When the tracked finger lifts, tracking moves to the other one
                            // (index 1 if 0 lifted, else 0) and starts from its position, so the
                            // next move does not jump.
                            if (pointerId == _activePointerId)
                            {
                                int newPointerIndex = pointerIndex == 0 ? 1 : 0;
                                _lastTouchX = e.GetX(newPointerIndex);
                                _lastTouchY = e.GetY(newPointerIndex);
                                _activePointerId = e.GetPointerId(newPointerIndex);

                            }
                            break;
                        }
                }
            }
            /// <summary>
            /// Computes the scaled map size and pan limits, fits the scale on the first call,
            /// updates the image-pixel offsets used by the touch code, then draws the image, points
            /// and stands in image coordinates under one translate and scale. It ends with
            /// Invalidate, which asks for another frame, so drawing repeats.
            /// </summary>
            protected override void OnDraw(Canvas canvas)
            {
                base.OnDraw(canvas);

                mapHeight = mapImage.IntrinsicHeight * _scaleFactor;
                mapWidth = mapImage.IntrinsicWidth * _scaleFactor;

                // Pan limits from the scale in effect at the start of this frame.
                yOffset = containerHeight - mapHeight;
                xOffset = containerWidth - mapWidth;

                mainCanvas = canvas;

                if (!firstOpen)
                {
                    containerWidth = this.Width;
                    containerHeight = this.Height;

                    // Fit scale: an image taller than wide is scaled to the view's width,
                    // otherwise to its height; that scale becomes the minimum zoom and the maximum
                    // is 2.5 above it. A 500 px wide tall image in a 1000 px view gives 2, with
                    // limits 2 and 4.5.
                    if (mapHeight > mapWidth)
                    {
                        float _minScale = (containerWidth * 100 / mapWidth) / 100;

                        _scaleFactor = _minScale;
                        _minimunScaleFactor = _scaleFactor;
                        _maximunScaleFactor = _minimunScaleFactor + 2.5f;
                    }
                    else if (mapHeight <= mapWidth)
                    {
                        float _minScale = (containerHeight * 100 / mapHeight) / 100;

                        _scaleFactor = _minScale;
                        _minimunScaleFactor = _scaleFactor;
                        _maximunScaleFactor = _minimunScaleFactor + 2.5f;
                    }
                    firstOpen = true;
                }

                mapHeight = mapImage.IntrinsicHeight * _scaleFactor;
                mapWidth = mapImage.IntrinsicWidth * _scaleFactor;

                // With height H, scale 2 and _posY -400, mapHeightOffset is 200; a 1000 px high
                // view gives containerHeightOffset 500.
                mapHeightOffset = mapImage.IntrinsicHeight * (((-_posY * 100 / mapHeight) / 100));
                containerHeightOffset = mapImage.IntrinsicHeight * ((containerHeight * 100 / mapHeight) / 100);

                mapWidthOffset = mapImage.IntrinsicWidth * (((-_posX * 100 / mapWidth) / 100));
                containerWidthOffset = mapImage.IntrinsicWidth * ((containerWidth * 100 / mapWidth) / 100);

                // Translate then Scale, so image pixel (u, v) lands at (_posX + u × scale, _posY +
                // v × scale).
                canvas.Save();
                canvas.Translate(_posX, _posY);
                canvas.Scale(_scaleFactor, _scaleFactor);
                mapImage.Draw(canvas);

                for (int i = 0; i < MapInfo.areaInfo[selectedArea].meetingPoints.Count; i++)
                {
                    CompleteMapInfo.MeetingPoint myPoint = MapInfo.areaInfo[selectedArea].meetingPoints[i];

                    Android.Graphics.Paint pt = new Android.Graphics.Paint();
                    pt.Color = Android.Graphics.Color.Red;

                    Android.Graphics.Drawables.Drawable icon;
                    // The picked icon is used only while the map shows the area where the point
                    // was picked.
                    if (Contact.selectedMeetingPlace == i && Contact.selectedArea == Contact.selectedMeetingPlaceArea)
                        icon = Android.Support.V4.Content.ContextCompat.GetDrawable(this.context, Resource.Drawable.contactPoint);
                    else
                        icon = Android.Support.V4.Content.ContextCompat.GetDrawable(this.context, Resource.Drawable.meetingPoint);

                    // Bounds in image pixels from fractions; x 0.1 and squareWidth 0.05 on a 2000
                    // px wide image give left 200 and right 300.
                    icon.SetBounds((int)(mapImage.IntrinsicWidth * myPoint.x), (int)(mapImage.IntrinsicHeight * myPoint.y), (int)(mapImage.IntrinsicWidth * myPoint.x + (mapImage.IntrinsicWidth * myPoint.squareWidth)), (int)(mapImage.IntrinsicHeight * myPoint.y + (mapImage.IntrinsicHeight * myPoint.squareHeight)));
                    icon.Draw(canvas);
                }

                // Each stand is a coral box in image pixels with its 1-based number in white 30 px
                // text, placed at the box centre with small fixed shifts.
                for (int i = 0; i < MapInfo.areaInfo[selectedArea].standInfo.Count; i++)
                {
                    CompleteMapInfo.Stand myStand = MapInfo.areaInfo[selectedArea].standInfo[i];

                    Android.Graphics.Paint pt = new Android.Graphics.Paint();
                    pt.Color = new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(this.context, Resource.Color.coralColor));

                    canvas.DrawRect(mapImage.IntrinsicWidth * myStand.x, mapImage.IntrinsicHeight * myStand.y, mapImage.IntrinsicWidth * myStand.x + (mapImage.IntrinsicWidth * myStand.squareWidth), mapImage.IntrinsicHeight * myStand.y + (mapImage.IntrinsicHeight * myStand.squareHeight), pt);

                    float top = mapImage.IntrinsicHeight * myStand.y;
                    float left = mapImage.IntrinsicWidth * myStand.x;
                    float right = mapImage.IntrinsicWidth * myStand.x + (mapImage.IntrinsicWidth * myStand.squareWidth);
                    float bottom = mapImage.IntrinsicHeight * myStand.y + (mapImage.IntrinsicHeight * myStand.squareHeight);

                    canvas.DrawText((i + 1).ToString(), left + ((right - left) / 2) - 3, top + ((bottom - top) / 2) + 4.5f, new Android.Graphics.Paint() { Color = Android.Graphics.Color.White, TextSize = 30 });
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Full-profile dialog: SetCalls looks up every view in the inflated layout, then SetValues
        /// fills them from the contact and hides each empty entry and each section whose entries
        /// are all empty.
        /// </summary>
        public class Dialog_ContactProfile : DialogFragment
        {
            Activity context;

            AgendaData.DayData.CalendarEvent item;
            TextView backButton;

            /// <summary>
            /// Profile given at construction; later changes to the static contactProfile field do
            /// not reach this dialog.
            /// </summary>
            UserProfile contactProfile;

            //Professional profile/background
            TextView professionView;
            TextView professionPlaceView;
            TextView professionSinceView;

            //Merits and skills details
            TextView merit_1View;
            TextView merit_2View;
            TextView merit_3View;
            TextView merit_4View;

            TextView skill_1View;
            TextView skill_2View;
            TextView skill_3View;
            TextView skill_4View;

            //Personal details
            TextView nameView;
            TextView lastNameView;
            TextView emailView;
            TextView ageView;
            TextView nationality_1View;
            TextView nationality_2View;

            TextView language_1View;
            TextView language_2View;
            TextView language_3View;
            TextView language_4View;

            //Academice experiences
            //1
            TextView acExpName_1View;
            TextView acExpPlace_1View;
            TextView acExpTimeFrom_1View;
            TextView acExpTimeTo_1View;
            //2
            TextView acExpName_2View;
            TextView acExpPlace_2View;
            TextView acExpTimeFrom_2View;
            TextView acExpTimeTo_2View;
            //3
            TextView acExpName_3View;
            TextView acExpPlace_3View;
            TextView acExpTimeFrom_3View;
            TextView acExpTimeTo_3View;

            //Work experiences
            //1
            TextView wExpName_1View;
            TextView wExpPlace_1View;
            TextView wExpTimeFrom_1View;
            TextView wExpTimeTo_1View;
            //2
            TextView wExpPlace_2View;
            TextView wExpTimeFrom_2View;
            TextView wExpTimeTo_2View;
            //3
            TextView wExpName_3View;
            TextView wExpPlace_3View;
            TextView wExpTimeFrom_3View;
            TextView wExpTimeTo_3View;

            TextView wExpName_2View;


            LinearLayout acExp_1Layout;
            LinearLayout acExp_2Layout;
            LinearLayout acExp_3Layout;

            LinearLayout wExp_1Layout;
            LinearLayout wExp_2Layout;
            LinearLayout wExp_3Layout;

            LinearLayout meritsLayout;
            LinearLayout skillsLayout;
            LinearLayout languagesLayout;

            LinearLayout academicExperienceLayout;
            LinearLayout workExperienceLayout;

            ImageView profileImage;
            ImageButton linkedInButton;

            Android.Views.View view;

            /// <summary>
            /// Stores the activity used for inflating and the profile to show.
            /// </summary>
            public Dialog_ContactProfile(Activity _context, UserProfile _contactProfile) : base()
            {
                context = _context;
                contactProfile = _contactProfile;
            }

            /// <summary>
            /// Asks for a window without a title, inflates with the stored activity's inflater in
            /// place of the one passed in, and wires the back text to Dismiss. SetCalls must run
            /// before SetValues, because SetValues writes to the views SetCalls finds.
            /// </summary>
            public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                CalendarManager calendarManager = new CalendarManager();
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                Dialog.Window.SetLayout(Android.Widget.LinearLayout.LayoutParams.WrapContent, Android.Widget.LinearLayout.LayoutParams.WrapContent);

                inflater = LayoutInflater.From(context);
                // Inflated with no parent, so the root's XML layout parameters are not applied;
                // OnResume sets the window size instead.
                view = inflater.Inflate(Resource.Layout.HomeScreen_F2, null, true);
                backButton = view.FindViewById<TextView>(Resource.Id.HomeScreen_2_BackButton);
                backButton.Click += delegate (object sender, EventArgs e)
                {
                    Dismiss();
                };

                SetCalls();
                SetValues();

                return view;
            }

            /// <summary>
            /// On each resume the window width comes from
            /// PlayingWithScreenSize.GetPxWidthPerPercentage for 95, with wrapped height and a
            /// transparent background.
            /// </summary>
            public override void OnResume()
            {
                Dialog.Window.SetLayout(Tools.PlayingWithScreenSize.GetPxWidthPerPercentage(context, 95), Android.Widget.LinearLayout.LayoutParams.WrapContent);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
                base.OnResume();
            }
            /// <summary>
            /// Looks up each view once by id inside the inflated view; an id missing from that
            /// layout leaves its field null.
            /// </summary>
            public void SetCalls()
            {
                //setting calls
                profileImage = view.FindViewById<ImageView>(Resource.Id.HomeScreen_F2_ProfileImage);
                linkedInButton = view.FindViewById<ImageButton>(Resource.Id.HomeScreen_F2_LinkedInButton);
                //personal layouts
                acExp_1Layout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_AcExp1Layout);
                acExp_2Layout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_AcExp2Layout);
                acExp_3Layout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_AcExp3Layout);

                wExp_1Layout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_WExp1Layout);
                wExp_2Layout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_WExp2Layout);
                wExp_3Layout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_WExp3Layout);
                //Professional profile/background
                professionView = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_ProfessionView);
                professionPlaceView = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_ProfessionPlaceView);
                professionSinceView = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_ProfessionSinceView);
                //Merits and skills details
                meritsLayout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_MeritsLayout);
                skillsLayout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_SkillsLayout);
                languagesLayout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_LanguagesLayout);
                academicExperienceLayout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_AcademicExperience);
                workExperienceLayout = view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_WorkExperience);

                merit_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Merit1View);
                merit_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Merit2View);
                merit_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Merit3View);
                merit_4View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Merit4View);

                skill_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Skill1View);
                skill_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Skill2View);
                skill_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Skill3View);
                skill_4View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Skill4View);
                //Personal details
                nameView = view.FindViewById<TextView>(Resource.Id.ContactActivity_NameTextView);
                lastNameView = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_LastNameView);
                emailView = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_EmailView);
                nationality_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Nationality1View);
                nationality_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Nationality2View);

                language_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Language1View);
                language_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Language2View);
                language_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Language3View);
                language_4View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_Language4View);
                //Academice experiences
                //1
                acExpName_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpNameView_1);
                acExpPlace_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpPlaceView_1);
                acExpTimeFrom_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpTimeFromView_1);
                acExpTimeTo_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpTimeToView_1);
                //2
                acExpName_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpNameView_2);
                acExpPlace_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpPlaceView_2);
                acExpTimeFrom_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpTimeFromView_2);
                acExpTimeTo_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpTimeToView_2);
                //3
                acExpName_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpNameView_3);
                acExpPlace_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpPlaceView_3);
                acExpTimeFrom_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpTimeFromView_3);
                acExpTimeTo_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_AcExpTimeToView_3);

                //Work experiences
                //1
                wExpName_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpNameView_1);
                wExpPlace_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpPlaceView_1);
                wExpTimeFrom_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpTimeFromView_1);
                wExpTimeTo_1View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpTimeToView_1);
                //2
                wExpName_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpNameView_2);
                wExpPlace_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpPlaceView_2);
                wExpTimeFrom_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpTimeFromView_2);
                wExpTimeTo_2View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpTimeToView_2);
                //3
                wExpName_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpNameView_3);
                wExpPlace_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpPlaceView_3);
                wExpTimeFrom_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpTimeFromView_3);
                wExpTimeTo_3View = view.FindViewById<TextView>(Resource.Id.HomeScreen_F2_PrExpTimeToView_3);
            }
            /// <summary>
            /// Fills the views from the profile. Optional entries are hidden when null or empty,
            /// years of 0 show as blank, and a section is hidden when all its entries are null or
            /// empty. The first academic and work entries and the first language are always
            /// written, even when empty.
            /// </summary>
            void SetValues()
            {
                nameView.Text = contactProfile.name;
                lastNameView.Text = contactProfile.lastName;
                nationality_1View.Text = contactProfile.nationality_1;
                // Same base64 avatar rule as the activity header.
                if (contactProfile.imageUrl != "" && contactProfile.imageUrl != null)
                {
                    byte[] bytesFromImage = Convert.FromBase64String(contactProfile.imageUrl);
                    Bitmap bitmapFromImage = BitmapFactory.DecodeByteArray(bytesFromImage, 0, bytesFromImage.Length);

                    profileImage.SetImageBitmap(bitmapFromImage);
                }

                if (contactProfile.nationality_2 == "" || contactProfile.nationality_2 == null)
                {
                    nationality_2View.Visibility = ViewStates.Gone;
                }
                else
                {
                    nationality_2View.Text = contactProfile.nationality_2;
                }

                // Without a profession, its place, year and since row are hidden too.
                if (contactProfile.profession == "" || contactProfile.profession == null)
                {
                    professionView.Visibility = ViewStates.Gone;
                    professionPlaceView.Visibility = ViewStates.Gone;
                    professionSinceView.Visibility = ViewStates.Gone;
                    view.FindViewById<LinearLayout>(Resource.Id.HomeScreen_F2_SinceLayout).Visibility = ViewStates.Gone;
                }
                else
                {
                    professionView.Text = contactProfile.profession;
                    professionPlaceView.Text = contactProfile.professionPlace;
                    // The year is shown as it is, so 0 shows "0" here, while the header leaves it
                    // out.
                    professionSinceView.Text = contactProfile.professionSince.ToString();
                }

                language_1View.Text = contactProfile.language_1;
                if (contactProfile.language_2 == "" || contactProfile.language_2 == null)
                {
                    language_2View.Visibility = ViewStates.Gone;
                }
                else
                {
                    language_2View.Text = contactProfile.language_2;
                }
                if (contactProfile.language_3 == "" || contactProfile.language_3 == null)
                {
                    language_3View.Visibility = ViewStates.Gone;
                }
                else
                {
                    language_3View.Text = contactProfile.language_3;
                }
                if (contactProfile.language_4 == "" || contactProfile.language_4 == null)
                {
                    language_4View.Visibility = ViewStates.Gone;
                }
                else
                {
                    language_4View.Text = contactProfile.language_4;
                }
                // A missing language (null) counts as empty here, so the block is hidden when all
                // four are empty or null.
                if (string.IsNullOrEmpty(contactProfile.language_1) && string.IsNullOrEmpty(contactProfile.language_2) && string.IsNullOrEmpty(contactProfile.language_3) && string.IsNullOrEmpty(contactProfile.language_4))
                {
                    languagesLayout.Visibility = ViewStates.Gone;
                }

                //academic experience
                acExpName_1View.Text = contactProfile.acExpName_1;
                acExpPlace_1View.Text = contactProfile.acExpPlace_1;
                // A year of 0 means none and shows empty text; 2012 shows "2012".
                if (contactProfile.acExpTimeFrom_1 != 0)
                    acExpTimeFrom_1View.Text = contactProfile.acExpTimeFrom_1.ToString();
                else
                    acExpTimeFrom_1View.Text = "";
                if (contactProfile.acExpTimeTo_1 != 0)
                    acExpTimeTo_1View.Text = contactProfile.acExpTimeTo_1.ToString();
                else
                    acExpTimeTo_1View.Text = "";

                // A missing name hides the whole second entry, place and years included.
                if (contactProfile.acExpName_2 == "" || contactProfile.acExpName_2 == null)
                {
                    acExp_2Layout.Visibility = ViewStates.Gone;
                }
                else
                {
                    acExpName_2View.Text = contactProfile.acExpName_2;
                    acExpPlace_2View.Text = contactProfile.acExpPlace_2;
                    if (contactProfile.acExpTimeFrom_2 != 0)
                        acExpTimeFrom_2View.Text = contactProfile.acExpTimeFrom_2.ToString();
                    else
                        acExpTimeFrom_2View.Text = "";
                    if (contactProfile.acExpTimeTo_2 != 0)
                        acExpTimeTo_2View.Text = contactProfile.acExpTimeTo_2.ToString();
                    else
                        acExpTimeTo_2View.Text = "";
                }
                if (contactProfile.acExpName_3 == "" || contactProfile.acExpName_3 == null)
                {
                    acExp_3Layout.Visibility = ViewStates.Gone;
                }
                else
                {
                    acExpName_3View.Text = contactProfile.acExpName_3;
                    acExpPlace_3View.Text = contactProfile.acExpPlace_3;
                    if (contactProfile.acExpTimeFrom_3 != 0)
                        acExpTimeFrom_3View.Text = contactProfile.acExpTimeFrom_3.ToString();
                    else
                        acExpTimeFrom_3View.Text = "";
                    if (contactProfile.acExpTimeTo_3 != 0)
                        acExpTimeTo_3View.Text = contactProfile.acExpTimeTo_3.ToString();
                    else
                        acExpTimeTo_3View.Text = "";
                }

                // The section is judged by names alone: it goes only when all three are null or
                // empty.
                if (string.IsNullOrEmpty(contactProfile.acExpName_1) && string.IsNullOrEmpty(contactProfile.acExpName_2) && string.IsNullOrEmpty(contactProfile.acExpName_3))
                {
                    academicExperienceLayout.Visibility = ViewStates.Gone;
                }

                //work experience
                wExpName_1View.Text = contactProfile.wExpName_1;
                wExpPlace_1View.Text = contactProfile.wExpPlace_1;
                if (contactProfile.wExpTimeFrom_1 != 0)
                    wExpTimeFrom_1View.Text = contactProfile.wExpTimeFrom_1.ToString();
                else
                    wExpTimeFrom_1View.Text = "";
                if (contactProfile.wExpTimeTo_1 != 0)
                    wExpTimeTo_1View.Text = contactProfile.wExpTimeTo_1.ToString();
                else
                    wExpTimeTo_1View.Text = "";

                if (contactProfile.wExpName_2 == "" || contactProfile.wExpName_2 == null)
                {
                    wExp_2Layout.Visibility = ViewStates.Gone;
                }
                else
                {
                    wExpName_2View.Text = contactProfile.wExpName_2;
                    wExpPlace_2View.Text = contactProfile.wExpPlace_2;
                    if (contactProfile.wExpTimeFrom_2 != 0)
                        wExpTimeFrom_2View.Text = contactProfile.wExpTimeFrom_2.ToString();
                    else
                        wExpTimeFrom_2View.Text = "";
                    if (contactProfile.wExpTimeTo_2 != 0)
                        wExpTimeTo_2View.Text = contactProfile.wExpTimeTo_2.ToString();
                    else
                        wExpTimeTo_2View.Text = "";
                }
                if (contactProfile.wExpName_3 == "" || contactProfile.wExpName_3 == null)
                {
                    wExp_3Layout.Visibility = ViewStates.Gone;
                }
                else
                {
                    wExpName_3View.Text = contactProfile.wExpName_3;
                    wExpPlace_3View.Text = contactProfile.wExpPlace_3;
                    if (contactProfile.wExpTimeFrom_3 != 0)
                        wExpTimeFrom_3View.Text = contactProfile.wExpTimeFrom_3.ToString();
                    else
                        wExpTimeFrom_3View.Text = "";
                    if (contactProfile.wExpTimeTo_3 != 0)
                        wExpTimeTo_3View.Text = contactProfile.wExpTimeTo_3.ToString();
                    else
                        wExpTimeTo_3View.Text = "";
                }

                // As with academic entries, the work section goes only when all three names are
                // null or empty.
                if (string.IsNullOrEmpty(contactProfile.wExpName_1) && string.IsNullOrEmpty(contactProfile.wExpName_2) && string.IsNullOrEmpty(contactProfile.wExpName_3))
                {
                    workExperienceLayout.Visibility = ViewStates.Gone;
                }

                //merits
                if (contactProfile.merit_1 == "" || contactProfile.merit_1 == null)
                {
                    merit_1View.Visibility = ViewStates.Gone;
                }
                else
                {
                    merit_1View.Text = contactProfile.merit_1;
                }
                if (contactProfile.merit_2 == "" || contactProfile.merit_2 == null)
                {
                    merit_2View.Visibility = ViewStates.Gone;
                }
                else
                {
                    merit_2View.Text = contactProfile.merit_2;
                }
                if (contactProfile.merit_3 == "" || contactProfile.merit_3 == null)
                {
                    merit_3View.Visibility = ViewStates.Gone;
                }
                else
                {
                    merit_3View.Text = contactProfile.merit_3;
                }
                if (contactProfile.merit_4 == "" || contactProfile.merit_4 == null)
                {
                    merit_4View.Visibility = ViewStates.Gone;
                }
                else
                {
                    merit_4View.Text = contactProfile.merit_4;
                }
                // Each merit above is shown only when it has text; the whole merits block goes
                // when none has.
                if (string.IsNullOrEmpty(contactProfile.merit_1) && string.IsNullOrEmpty(contactProfile.merit_2) && string.IsNullOrEmpty(contactProfile.merit_3) && string.IsNullOrEmpty(contactProfile.merit_4))
                {
                    meritsLayout.Visibility = ViewStates.Gone;
                }
                //skills
                if (contactProfile.skill_1 == "" || contactProfile.skill_1 == null)
                {
                    skill_1View.Visibility = ViewStates.Gone;
                }
                else
                {
                    skill_1View.Text = contactProfile.skill_1;
                }
                if (contactProfile.skill_2 == "" || contactProfile.skill_2 == null)
                {
                    skill_2View.Visibility = ViewStates.Gone;
                }
                else
                {
                    skill_2View.Text = contactProfile.skill_2;
                }
                if (contactProfile.skill_3 == "" || contactProfile.skill_3 == null)
                {
                    skill_3View.Visibility = ViewStates.Gone;
                }
                else
                {
                    skill_3View.Text = contactProfile.skill_3;
                }
                if (contactProfile.skill_4 == "" || contactProfile.skill_4 == null)
                {
                    skill_4View.Visibility = ViewStates.Gone;
                }
                else
                {
                    skill_4View.Text = contactProfile.skill_4;
                }
                // Same rule for the four skills: each empty one is hidden, and the block goes when
                // all are empty.
                if (string.IsNullOrEmpty(contactProfile.skill_1) && string.IsNullOrEmpty(contactProfile.skill_2) && string.IsNullOrEmpty(contactProfile.skill_3) && string.IsNullOrEmpty(contactProfile.skill_4))
                {
                    skillsLayout.Visibility = ViewStates.Gone;
                }
            } 
        }
    }
}
