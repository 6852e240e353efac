/*
 * Shows an incoming meeting request and lets the user decline it. It takes the notification picked
 * on Home, downloads the sender's profile and agenda, and fills a header, three collapsible
 * sections (profile, time and place), a day calendar and a zoomable map of the meeting area.
 * OnCreate copies the notification into static fields through InsertSelections, which starts
 * RetrieveContactData on the UI thread. RetrieveContactData fills the profile views and then runs
 * ContactCalendarDataRetrieve, which adjusts the user's agenda for this request and installs
 * MeetingRequestCalendarFragment; that fragment's day buttons install DayFragment. The nested
 * fragments, the map view and the profile dialog read the outer static selection fields and
 * contactProfile instead of taking them as arguments, so those statics must be set before the
 * views are created. Declining runs SendRejectRequest, which rewrites both users' notification
 * lists and agendas on the server and then returns to MainScreen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;


using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using Adapters;
using DataClasses;
using static DataClasses.AgendaData;
using static DataClasses.AgendaData.DayData;
using static TaltaTra.MainScreen;
using Managers;
using Newtonsoft.Json;
using Tools;
using static Tools.CommunitactionTools.ServerConnection;

namespace TaltaTra
{
    /// <summary>
    /// Portrait activity for one incoming request. OnCreate registers the running instance in the
    /// static CurrentMeetingRequestActivity, and the date check compares
    /// Application.CurrentActivity against it.
    /// </summary>
    [Activity(Label = "IncomingMeetingRequest", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", Icon = "@drawable/logo_round_75x75")]
    public class IncomingMeetingRequest : Activity
    {
        public IncomingMeetingRequest() { }

        /// <summary>
        /// Target height in pixels for the when and where open animations. It stays 0 until the
        /// first OnWindowFocusChanged copies the when panel's laid-out height into it, and the zero
        /// check there keeps that first value from being replaced later.
        /// </summary>
        private int wantedHeight = 0;

        /// <summary>
        /// Collapsible content panels. Each one opens and closes through a height animation when
        /// its matching ExpandableButton is clicked.
        /// </summary>
        public LinearLayout profileExpandable;
        public LinearLayout whenExpandable;
        public LinearLayout whereExpandable;

        /// <summary>
        /// Outer row that holds the when section. Its layout weight is set to 0 before the when
        /// panel collapses, so the row's height comes from its params and not from a share of spare
        /// space while the panel shrinks.
        /// </summary>
        private LinearLayout whenExpandableLayout;

        /// <summary>
        /// Container that receives the GestureRecognizerView the first time the where section
        /// finishes opening.
        /// </summary>
        private FrameLayout mapLayout;

        public TextView whenExpandableButton;
        public TextView whereExpandableButton;
        public TextView profileExpandableButton;

        /// <summary>
        /// contactAgenda holds the sender's agenda as parsed in Refresh. collatedAgenda is what the
        /// calendar fragments display: ContactCalendarDataRetrieve takes it from the user's
        /// personal agenda, and Refresh rebuilds it by collation.
        /// </summary>
        private PersonalAgenda contactAgenda;
        private PersonalAgenda collatedAgenda;

        /// <summary>
        /// lastExpanded is the button whose section is open or closing, null when none is. toExpand
        /// is the button waiting to open once that section has closed. Example: profile is open and
        /// the user taps where. toExpand becomes the where button and profile is clicked closed;
        /// profile's AnimationEnd then clicks where, which now passes the toExpand test and opens.
        /// </summary>
        public TextView lastExpanded;
        public TextView toExpand;

        /// <summary>
        /// Set after the map view has been added once, so later openings of the where section reuse
        /// that view instead of adding another one.
        /// </summary>
        private bool mapOpenFirstTime = false;

        /// <summary>
        /// Natural height of the when panel, captured in OnWindowFocusChanged and used as the exact
        /// height spec when the panel is measured on opening.
        /// </summary>
        public int whenExpandableHeight;

        /// <summary>
        /// Setting this to true hides the decline button and setting it to false shows it again.
        /// cydariaButton must already be assigned, which OnCreate does before anything else uses it.
        /// </summary>
        public bool Modified
        {
            get { return modified; }
            set
            {
                modified = value;
                if (modified)
                {
                    cydariaButton.Visibility = ViewStates.Gone;
                }
                else
                {
                    cydariaButton.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Snackbars come from the Application object. UserSnackbar carries the server error
        /// messages in the decline flow.
        /// </summary>
        private Snackbar UserSnackbar
        {
            get { return Application.UserSnackBar; }
        }

        private Snackbar DeveloperSnackbar
        {
            get { return Application.DeveloperSnackBar; }
        }

        /// <summary>
        /// Spinner created in OnCreate and made non-cancelable, so the user cannot dismiss it. The
        /// decline flow hides it itself on each path that shows it and then finishes.
        /// </summary>
        public ProgressDialog ProgressDialog { get; set; }

        /// <summary>
        /// Builds the screen. The order matters: cydariaButton must be found before InsertSelections
        /// and the date checks use it, and CurrentMeetingRequestActivity and
        /// Application.CurrentActivity are set before the branch that compares
        /// Application.CurrentActivity.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // The progress dialog exists before anything else so the decline flow can show it at
            // any time.
            base.OnCreate(bundle);

            ProgressDialog = new ProgressDialog(this);
            ProgressDialog.Indeterminate = true;
            ProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            ProgressDialog.SetCancelable(false);

            // The content view must be set before every FindViewById below, including those inside
            // InsertSelections.
            SetContentView(Resource.Layout.IncomingMeetingRequest);

            firstSelectEvent = new CalendarEvent();

            // notificationData is the copy the decline flow uses for the day and cell to remove.
            // InsertSelections reads the same Home.selectedNotification into selectedNotification.
            notificationData = Home.selectedNotification;

            CurrentMeetingRequestActivity = this;
            Application.CurrentActivity = this;

            cydariaButton = FindViewById<ImageButton>(Resource.Id.confirmRequestButton);

            InsertSelections();

            // No section is open or queued at start. OnWindowFocusChanged then clicks the profile
            // button, which takes the open path because lastExpanded is null.
            lastExpanded = null;
            toExpand = null;

            ////////// expandable profile info
            profileExpandable = FindViewById<LinearLayout>(Resource.Id.profileExpandableLayout);
            // The profile panel starts collapsed. Its height is animated from 0 up to its measured
            // height when it opens.
            profileExpandable.Visibility = ViewStates.Gone;

            profileExpandableButton = FindViewById<TextView>(Resource.Id.profileExpandableButton);
            profileExpandableButton.Click += (s, e) =>
            {
                // opens it
                if (profileExpandable.Visibility.Equals(ViewStates.Gone))
                {
                    // Opens directly when nothing is open, or when this click is the queued reopen
                    // fired from another section's close animation.
                    if (lastExpanded == null || toExpand == profileExpandableButton)
                    {
                        profileExpandable.Visibility = ViewStates.Visible;

                        // Measuring with unspecified specs gives the height the panel wants
                        // without a limit, and that height becomes the animation's end value.
                        int widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        int heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        profileExpandable.Measure(widthSpec, heightSpec);

                        var mAnimator = ProfileSlideAnimator(0, profileExpandable.MeasuredHeight);

                        // toExpand is cleared before the start, so the next close of this section
                        // only resets lastExpanded and reopens nothing.
                        toExpand = null;
                        lastExpanded = profileExpandableButton;

                        mAnimator.Start();
                    }
                    else
                    {
                        // Another section is open: this button is queued and that section is
                        // clicked closed. Its AnimationEnd handler then clicks this button again.
                        toExpand = profileExpandableButton;
                        lastExpanded.PerformClick();
                    }
                }
                // closes it
                else
                {
                    // The collapse starts from the panel's current on-screen height, so it
                    // animates from wherever the panel is.
                    int profileHeight = profileExpandable.Height;

                    var mAnimator = ProfileSlideAnimator(profileHeight, 0);

                    mAnimator.Start();
                    // AnimationEnd is raised on a later frame, so subscribing right after Start
                    // still catches it.
                    mAnimator.AnimationEnd += delegate
                    {
                        // Visibility becomes Gone only after the height reaches 0, so the panel
                        // shrinks visibly first. After that, any queued section is opened, or the
                        // open marker is cleared.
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

            //////////// expandable When info
            whenExpandable = FindViewById<LinearLayout>(Resource.Id.whenExpandableLayout);
            // The click handler below captures this local button and stores it in lastExpanded and
            // toExpand.
            TextView whenExpandableButton = FindViewById<TextView>(Resource.Id.whenExpandableButton);
            whenExpandableLayout = FindViewById<LinearLayout>(Resource.Id.whenLayout);

            whenExpandableButton.Click += (s, e) =>
            {
                // opens it
                if (whenExpandable.Visibility.Equals(ViewStates.Gone))
                {
                    // Same queueing rule as the profile section: open now, or queue this button
                    // and close the open one first.
                    if (lastExpanded == null || toExpand == whenExpandableButton)
                    {
                        whenExpandable.Visibility = ViewStates.Visible;

                        int widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        // Uses an exact height spec of whenExpandableHeight. The animation
                        // itself runs to wantedHeight rather than to the measured value.
                        int heightSpec = View.MeasureSpec.MakeMeasureSpec(whenExpandableHeight, MeasureSpecMode.Exactly);
                        whenExpandable.Measure(widthSpec, heightSpec);

                        System.Console.WriteLine(wantedHeight);

                        // wantedHeight was recorded at first focus from the when panel's laid-out
                        // height. The panel grows from 0 to that value.
                        var mAnimator = SlideAnimator(0, wantedHeight, whenExpandable);

                        toExpand = null;
                        lastExpanded = whenExpandableButton;

                        mAnimator.Start();
                    }
                    else
                    {
                        // Queue this section and close the open one; the reopen comes from that
                        // section's AnimationEnd.
                        toExpand = whenExpandableButton;
                        lastExpanded.PerformClick();
                    }
                }
                // closes it
                else
                {
                    int whenHeight = whenExpandable.Height;

                    // Weight on the outer when row is dropped to 0 before collapsing, as
                    // OnWindowFocusChanged also does, so the row follows the panel's animated
                    // height.
                    LinearLayout.LayoutParams mParam = (LinearLayout.LayoutParams)whenExpandableLayout.LayoutParameters;
                    mParam.Weight = 0.0f;
                    whenExpandableLayout.LayoutParameters = mParam;

                    var mAnimator = SlideAnimator(whenHeight, 0, whenExpandable);

                    mAnimator.Start();
                    mAnimator.AnimationEnd += delegate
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


            ////////// expandable where info
            whereExpandable = FindViewById<LinearLayout>(Resource.Id.whereExpandableLayout);
            whereExpandableButton = FindViewById<TextView>(Resource.Id.whereExpandableButton);
            mapLayout = FindViewById<FrameLayout>(Resource.Id.mapLayoutMeetingRequest);
            // The where panel starts collapsed. The map inside it is created lazily.
            whereExpandable.Visibility = ViewStates.Gone;

            whereExpandableButton.Click += (s, e) =>
            {
                // opens it
                if (whereExpandable.Visibility.Equals(ViewStates.Gone))
                {
                    if (lastExpanded == null || toExpand == whereExpandableButton)
                    {
                        whereExpandable.Visibility = ViewStates.Visible;

                        int widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        int heightSpec = 1000;
                        whereExpandable.Measure(widthSpec, heightSpec);

                        // The where panel is passed in the third layout slot, so SlideAnimator
                        // updates it and ignores the two null slots. It opens to wantedHeight like
                        // the when panel.
                        var mAnimator = SlideAnimator(0, wantedHeight, null, null, whereExpandable);

                        toExpand = null;
                        lastExpanded = whereExpandableButton;

                        mAnimator.Start();
                        // The map view is built only after the panel has finished opening, so it
                        // sits in a container that already has its final height. OnDraw takes that
                        // size as the container size on its first draw.
                        mAnimator.AnimationEnd += delegate
                        {
                            if (!mapOpenFirstTime)
                            {
                                Bitmap image = ImageTools.Base64ToBitmap(Application.mapInfo.areaInfo[selectedArea].areaImage);

                                // GestureRecognizerView reads selectedArea itself, which
                                // InsertSelections has set from the notification's area.
                                mapGestureRecognicer = new GestureRecognizerView(this);
                                mapLayout.AddView(mapGestureRecognicer);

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
                // closes it
                else
                {
                    int whereHeight = whereExpandable.Height;

                    var mAnimator = SlideAnimator(whereHeight, 0, null, null, whereExpandable);

                    mAnimator.Start();
                    mAnimator.AnimationEnd += delegate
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

            // Current local time as hours and minutes only. For example, 9:05 builds the string
            // "9:5", which TimeSpan.Parse reads as 09:05:00, so seconds play no part in the
            // comparison below.
            string now = DateTime.Now.Hour + ":" + DateTime.Now.Minute;
            TimeSpan time = TimeSpan.Parse(now);
            // Only month and day are compared below; the year is not.
            int month = DateTime.Now.ToLocalTime().Month;

            // Hides the decline button when the requested slot is already over. The first branch
            // looks up the event day by the notification's day index.
            if (Application.CurrentActivity == Contact.currentContactClass || Application.CurrentActivity == IncomingMeetingRequest.CurrentMeetingRequestActivity)
            {

                // Example with today as month 5, day 12, at 14:30. An event day in month 4 hides
                // the button. Month 5, day 10 hides it. Month 5, day 12 hides it only if the
                // cell's timeTo is before 14:30, such as 14:00. Any later day or later month
                // leaves the button visible.
                if (Application.agendaData.eventAgenda.dayData[selectedNotification.day].dayMonth >= month)
                {
                    if (Application.agendaData.eventAgenda.dayData[selectedNotification.day].dayMonth == month)
                    {
                        int day = DateTime.Now.ToLocalTime().Day;
                        if (Application.agendaData.eventAgenda.dayData[selectedNotification.day].dayNumber >= day)
                        {
                            if (Application.agendaData.eventAgenda.dayData[selectedNotification.day].dayNumber == day)
                            {
                                // selectedCell is the request's cell copied from the notification
                                // in InsertSelections. Its end time decides the same-day case.
                                if (time > selectedCell.timeTo)
                                {
                                    cydariaButton.Visibility = ViewStates.Gone;
                                }
                            }
                        }
                        else if (Application.agendaData.eventAgenda.dayData[selectedNotification.day].dayNumber < day)
                        {
                            cydariaButton.Visibility = ViewStates.Gone;
                        }
                    }
                }
                else if (Application.agendaData.eventAgenda.dayData[selectedNotification.day].dayMonth < month)
                {
                    cydariaButton.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                // Same rule as the first branch, but the event day is looked up by
                // Application.selectedDay.
                if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth >= month)
                {
                    if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth == month)
                    {
                        int day = DateTime.Now.ToLocalTime().Day;
                        if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber >= day)
                        {
                            if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayNumber == day)
                            {
                                if (time > selectedCell.timeTo)
                                {
                                    cydariaButton.Visibility = ViewStates.Gone;
                                }
                            }
                        }
                        else
                        {
                            cydariaButton.Visibility = ViewStates.Gone;
                        }
                    }
                }
                else if (Application.agendaData.eventAgenda.dayData[Application.selectedDay].dayMonth < month)
                {
                    cydariaButton.Visibility = ViewStates.Gone;
                }
            }

            cydariaButton.Click += (sender, e) =>
            {
                // The decline acts on the sender's data, so it waits for the profile download.
                if (contactProfile != null)
                    SendRejectRequest();
            };

            LinearLayout profileButton = FindViewById<LinearLayout>(Resource.Id.profileButton);
            profileButton.Click += (sender, e) =>
            {
                // Shows the full profile of the sender in a dialog. contactProfile is filled in by
                // the async RetrieveContactData, so a tap before the download finishes does
                // nothing.
                if (contactProfile == null)
                    return;
                Dialog_ContactProfile contactProfileDialog = new Dialog_ContactProfile(this, contactProfile);
                contactProfileDialog.Show(FragmentManager, "Send ContactDialog");
            };
        }

        /// <summary>
        /// Called once the window has focus, when view sizes are known. It records the when panel's
        /// natural height, pins it, collapses that panel and opens the profile section. hasFocus is
        /// not checked, so each focus change repeats these steps, including the click on the
        /// profile button.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            //measure height of when info bar
            whenExpandable = FindViewById<LinearLayout>(Resource.Id.whenExpandableLayout);

            // MeasuredHeight comes from the last layout pass, taken before this method collapses
            // the panel.
            whenExpandableHeight = whenExpandable.MeasuredHeight;

            // Fixing the params to that height with weight 0 stops the panel from stretching to
            // fill space. The later animations between 0 and wantedHeight can then work in plain
            // pixels.
            LinearLayout.LayoutParams mParam = (LinearLayout.LayoutParams)whenExpandable.LayoutParameters;
            mParam.Weight = 0.0f;
            mParam.Height = whenExpandableHeight;
            whenExpandable.LayoutParameters = mParam;

            // wantedHeight is taken only while it is still 0, so later focus changes keep the
            // first value.
            if (wantedHeight == 0)
                wantedHeight = whenExpandable.Height;
            int whenHeight = whenExpandable.Height;

            LinearLayout.LayoutParams mParam2 = (LinearLayout.LayoutParams)whenExpandableLayout.LayoutParameters;
            mParam2.Weight = 0.0f;
            whenExpandableLayout.LayoutParameters = mParam2;


            var mAnimator = SlideAnimator(whenHeight, 0, whenExpandable);

            // Collapses the when panel at once, without an animation.
            whenExpandable.Visibility = ViewStates.Gone;

            // Opens the profile section. On the first focus lastExpanded is still null, so the
            // click takes the open path.
            profileExpandableButton.PerformClick();
        }

        /// <summary>
        /// Statics shared with the nested fragments and the map view, filled by InsertSelections
        /// from the selected notification. The day buttons also change selectedDay. It indexes both
        /// the button list and collatedAgenda.dayData, so it must be below both counts.
        /// </summary>
        public static int selectedDay = 0;

        /// <summary>
        /// Compared in OnDraw with each meeting point's index, and selectedArea with
        /// selectedMeetingPlaceArea, to choose which star is highlighted.
        /// </summary>
        public static int selectedMeetingPlace = 999;
        public static int selectedMeetingPlaceArea = 999;
        public static int selectedArea = 0;
        public static int selectedCellDay = 0;

        /// <summary>
        /// Set to this instance in OnCreate. The date check compares Application.CurrentActivity
        /// with it.
        /// </summary>
        public static IncomingMeetingRequest CurrentMeetingRequestActivity;

        /// <summary>
        /// Sender's profile, filled by RetrieveContactData. Because it is static, InsertSelections
        /// clears it, and the decline and profile buttons check it for null before use.
        /// </summary>
        public static UserProfile contactProfile;

        /// <summary>
        /// Cell of the request, taken from the notification. The date check reads it,
        /// ContactCalendarDataRetrieve reads it, and the decline flow uses its waiting user and
        /// linked notification time.
        /// </summary>
        public static CalendarEvent selectedCell;

        NotificationsData notificationData;

        private CalendarEvent fixedEvent;
        /// <summary>
        /// Button whose click starts SendRejectRequest. The date check or Modified can hide it.
        /// </summary>
        private ImageButton cydariaButton;
        private ImageView profileImage;
        public CalendarEvent selectedEvent;
        private CalendarEvent calendarEventToDialog;

        /// <summary>
        /// Refresh runs only while this is true and clears it before its downloads.
        /// </summary>
        public static bool needsToRecreate;

        /// <summary>
        /// Copies the chosen notification into the static selection fields, writes the day and
        /// start time into the header and starts the profile download. Example: dayNumber 14 and
        /// timeFrom 9:30 give "On day 14 at 09:30", because the TimeSpan format hh\:mm pads hours
        /// and minutes to two digits.
        /// </summary>
        public void InsertSelections()
        {
            selectedNotification = Home.selectedNotification;
            selectedCell = selectedNotification.selectedCell;

            selectedMeetingPlace = selectedNotification.place;
            selectedMeetingPlaceArea = selectedNotification.area;
            selectedCellDay = selectedNotification.day;
            selectedDay = selectedNotification.day;
            selectedArea = selectedNotification.area;

            FindViewById<TextView>(Resource.Id.meetingRequestTimeDate).Text = "On day " + Application.agendaData.eventAgenda.dayData[selectedNotification.day].dayNumber + " at " + selectedNotification.selectedCell.timeFrom.ToString("hh\\:mm");
            // Area name from the map info, indexed by the notification's area, the same index
            // stored in selectedArea.
            FindViewById<TextView>(Resource.Id.meetingRequestLocation).Text = Application.mapInfo.areaInfo[selectedNotification.area].areaName;

            // The download is awaited inside a lambda run on the UI thread, so the views it fills
            // are touched on the UI thread. Until it finishes there is no sender's profile, not
            // the one of an earlier request.
            contactProfile = null;
            RunOnUiThread(async () => await RetrieveContactData(selectedNotification.sender));
        }
                
        #region Gui Init and Events

        /// <summary>
        /// Map view added to mapLayout the first time the where section opens.
        /// </summary>
        private View mapGestureRecognicer;

        /// <summary>
        /// Downloads the sender's profile using the current user's email and session token and
        /// fills the header from it. It then awaits ContactCalendarDataRetrieve, which reads
        /// contactProfile.email, so the profile must be parsed before the agenda step starts.
        /// </summary>
        public async Task RetrieveContactData(string profileEmail, bool animated = true)
        {
            //get the contact profile
            string contactProfileString = await ContactFunctions.DownloadContactProfile(Application.userProfile.email, Application.userProfile.tokenSession, profileEmail);

            // Assigning the static here enables the decline and profile buttons, which ignore taps
            // while it is null.
            contactProfile = JsonConvert.DeserializeObject<UserProfile>(contactProfileString);

            profileImage = FindViewById<ImageView>(Resource.Id.profileImageView);

            // imageUrl holds base64 image data, not a link. An empty or null value keeps the
            // layout's default image.
            if (contactProfile.imageUrl != "" && contactProfile.imageUrl != null)
            {
                byte[] imageBytes = Convert.FromBase64String(contactProfile.imageUrl);

                Bitmap imageBitMap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);

                profileImage.SetImageBitmap(imageBitMap);
            }

            // Name and last name joined by one space.
            FindViewById<TextView>(Resource.Id.meetingRequestName).Text = contactProfile.name + " " + contactProfile.lastName;

            // Profession details are written only when a profession is set. Otherwise those views
            // keep their layout text.
            if (contactProfile.profession != "" && contactProfile.profession != null)
            {
                FindViewById<TextView>(Resource.Id.meetingRequestProfession).Text = contactProfile.profession;

                // professionSince 0 means no year. With place "City Hospital" and 2015 the line
                // reads "City Hospital since 2015"; with 0 it reads only "City Hospital".
                if (contactProfile.professionSince != 0)
                {
                    FindViewById<TextView>(Resource.Id.meetingRequestMoreInfo).Text = contactProfile.professionPlace + " since " + contactProfile.professionSince;
                }
                else
                {
                    FindViewById<TextView>(Resource.Id.meetingRequestMoreInfo).Text = contactProfile.professionPlace;
                }

                // Only "" clears the line. A null language gives "First language: " with nothing
                // after it.
                if (contactProfile.language_1 != "")
                    FindViewById<TextView>(Resource.Id.meetingRequestFirstLanguage).Text = "First language: " + contactProfile.language_1;
                else
                    FindViewById<TextView>(Resource.Id.meetingRequestFirstLanguage).Text = "";
            }

            await ContactCalendarDataRetrieve();
        }

        /// <summary>
        /// Sender's agenda token from the last agenda download, updated by
        /// ContactCalendarDataRetrieve and Refresh. SendRejectRequest reads its own fresh token
        /// into a local of the same name.
        /// </summary>
        private string contactTokenPersAgenda;
        public DataClasses.AgendaData.DayData.CalendarEvent firstSelectEvent;

        /// <summary>
        /// Downloads the sender's agenda to read its token, then checks the requested cell against
        /// the user's own events on the request's day. It adjusts the user's events that wait for
        /// this user and shows the calendar fragment with the result. Here collatedAgenda is the
        /// user's personal agenda; the sender's agenda JSON is not parsed in this method.
        /// </summary>
        public async Task ContactCalendarDataRetrieve()
        {
            string contactAgendaString = await ContactFunctions.DownloadContactAgenda(Application.userProfile.email,
                                                                                      Application.userProfile.tokenSession,
                                                                                      contactProfile.email);

            RetrievedUserAgenda retrievedContactAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(contactAgendaString);

            contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;

            collatedAgenda = Application.agendaData.personalAgenda;


            // Becomes false when the request overlaps an event, which skips the replacement pass
            // below.
            bool canContinue = true;

            // Checks each event on the request's day, skipping events of dataType 7, 1 or 0 and
            // events waiting for the current user.
            for (int i = 0; i < collatedAgenda.dayData[selectedNotification.day].calendarEvent.Count; i++)
            {
                if (collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].dataType != 7 &&
                collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].waitingForUser != Application.userProfile.email &&
                   collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].dataType != 1 &&
                   collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].dataType != 0)
                {
                    // Overlap test on closed intervals: true if the request starts inside the
                    // event, ends inside it, or spans it. Example: a 10:00-10:30 request matches a
                    // 10:15-11:00 event by its end. It also matches a 10:30-11:00 event, because
                    // touching ends count.
                    if ((selectedNotification.selectedCell.timeFrom >= collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].timeFrom &&
                        selectedNotification.selectedCell.timeFrom <= collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].timeTo) ||
                       (selectedNotification.selectedCell.timeTo >= collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].timeFrom &&
                       selectedNotification.selectedCell.timeTo <= collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].timeTo) ||
                       (selectedNotification.selectedCell.timeFrom <= collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].timeFrom &&
                       selectedNotification.selectedCell.timeTo >= collatedAgenda.dayData[selectedNotification.day].calendarEvent[i].timeTo))
                    {
                        if (!secondTime)
                            RunOnUiThread(() =>
                           {
                           });

                        // On an overlap, calendarManager.RemoveEvent removes from that day the
                        // events that wait for this user and are linked to this notification by
                        // its timePosted.
                        for (int x = 0; x < collatedAgenda.dayData[selectedNotification.day].calendarEvent.Count; x++)
                        {
                            if (collatedAgenda.dayData[selectedNotification.day].calendarEvent[x].waitingForUser == Application.userProfile.email &&
                                collatedAgenda.dayData[selectedNotification.day].calendarEvent[x].linkedNotificationTimeReceived == selectedNotification.timePosted)
                                Application.calendarManager.RemoveEvent(collatedAgenda.dayData[selectedNotification.day], x);
                        }
                        canContinue = false;
                    }
                    else
                    {
                        Console.WriteLine("");
                    }
                }
            }

            // With no overlap, each dataType 4 event waiting for this user, on any day, is
            // replaced. The one with the same start and end as the request becomes the request's
            // cell; any other becomes an occupied cell titled with the sender's full name followed
            // by "is occupied".
            if (canContinue && selectedCell != null)
            {
                for (int i = 0; i < collatedAgenda.dayData.Count; i++)
                {
                    for (int y = 0; y < collatedAgenda.dayData[i].calendarEvent.Count; y++)
                    {
                        if (collatedAgenda.dayData[i].calendarEvent[y].waitingForUser == Application.userProfile.email && collatedAgenda.dayData[i].calendarEvent[y].dataType == 4)
                        {
                            if (collatedAgenda.dayData[i].calendarEvent[y].timeFrom == selectedCell.timeFrom &&
                        collatedAgenda.dayData[i].calendarEvent[y].timeTo == selectedCell.timeTo)
                            {
                                collatedAgenda.dayData[i].calendarEvent[y] = selectedCell;
                            }
                            else
                            {
                                collatedAgenda.dayData[i].calendarEvent[y] = Application.calendarManager.CreateOccupedCell(
                                                                                                collatedAgenda.dayData[i].calendarEvent[y].timeFrom,
                                                                                                collatedAgenda.dayData[i].calendarEvent[y].timeTo,
                                                                                                contactProfile.name + " " + contactProfile.lastName + " is occupied",
                                                                                                "",
                                                                                                "",
                                                                                                "");
                            }

                        }

                    }
                }
            }

            // Replaces whatever is in datesContainerLayout with a calendar built from
            // collatedAgenda. The constructor does not store the second agenda argument.
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.enter, Resource.Animation.exit);
            transaction.Replace(Resource.Id.datesContainerLayout, new MeetingRequestCalendarFragment(collatedAgenda, collatedAgenda, this));

            transaction.Commit();
        }

        /// <summary>
        /// Row of day buttons above a day list. Clicking a button highlights it, records the day in
        /// the outer static selectedDay and in the activity's currentSelectedDay, and swaps in a
        /// DayFragment for that day. OnCreateView clicks the button at selectedDay, so a day shows
        /// at once.
        /// </summary>
        public class MeetingRequestCalendarFragment : Fragment
        {
            /// <summary>
            /// A button's index in myButtons equals its day index in calendarData.dayData and its
            /// Id. lastButtonPushed is the highlighted button, null before the first click.
            /// </summary>
            List<Android.Widget.Button> myButtons;
            Button lastButtonPushed;
            PersonalAgenda calendarData;
            public LinearLayout dayFragmentBase;

            public View personalCalendarFragment;

            IncomingMeetingRequest contactClass;

            /// <summary>
            /// Keeps the agenda to show and the owning activity.
            /// </summary>
            public MeetingRequestCalendarFragment(PersonalAgenda _calendarData, PersonalAgenda _collatedAgenda, IncomingMeetingRequest _contactClass)
            {
                calendarData = _calendarData;
                this.contactClass = _contactClass;
            }

            public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle bundle)
            {

                personalCalendarFragment = inflater.Inflate(Resource.Layout.PersonalCalendarFragment, container, false);

                // The editing controls of the shared calendar layout are hidden on this screen, as
                // is the time zone spinner below.
                personalCalendarFragment.FindViewById<LinearLayout>(Resource.Id.editCalendarLayout).Visibility = ViewStates.Gone;

                myButtons = new System.Collections.Generic.List<Button>();
                LinearLayout buttonLayout = personalCalendarFragment.FindViewById<LinearLayout>(Resource.Id.buttonsLayout);
                // Every day button is added at 50 by 50 dp, converted to pixels for this activity.
                ActionBar.LayoutParams layoutParam = new ActionBar.LayoutParams(
                    (int)new UnitsTransformation().DipToPixel(this.Activity, 50),
                (int)new UnitsTransformation().DipToPixel(this.Activity, 50));

                // One button per day. AddDayButton appends to the list and returns the same list.
                for (int i = 0; i < calendarData.dayData.Count; i++)
                {
                    myButtons = AddDayButton(calendarData, myButtons, calendarData.dayData[i].dayNumber, calendarData.dayData[i]);
                }

                for (int i = 0; i < myButtons.Count; i++)
                {
                    buttonLayout.AddView(myButtons[i], layoutParam);
                    myButtons[i].SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(this.Activity, Resource.Color.grey_2)));
                }

                Spinner timeZoneSpinner = personalCalendarFragment.FindViewById<Spinner>(Resource.Id.timeZonesSpinner);
                timeZoneSpinner.Visibility = ViewStates.Gone;

                // Reset so that the click below counts as a change and builds the DayFragment.
                lastButtonPushed = null;
                if (myButtons.Count != 0)
                {
                    Console.WriteLine(selectedDay);
                    // selectedDay is the request's day from InsertSelections, so that day opens
                    // first. It must be less than the number of days, or this index throws.
                    myButtons[selectedDay].PerformClick();
                }

                dayFragmentBase = personalCalendarFragment.FindViewById<LinearLayout>(Resource.Id.dayFragment);

                return personalCalendarFragment;
            }

            /// <summary>
            /// Appends a themed button whose position in the list is its day index, labels it from
            /// _calendarData.dayData at that position and wires its click.
            /// </summary>
            public List<Android.Widget.Button> AddDayButton(PersonalAgenda _calendarData, List<Android.Widget.Button> _buttons, int _numberOfDay, DayData _daydata)
            {
                PersonalAgenda calendarData = _calendarData;

                var contextWrapper = new ContextThemeWrapper(Activity, Resource.Style.DayButtonX);

                _buttons.Add(new Button(contextWrapper));

                // The click lambda captures position, so each button keeps its own index. For
                // example, the third button added has position 2 and Id 2.
                int position = _buttons.Count - 1;

                _buttons[position].Text = _calendarData.dayData[position].dayNumber.ToString();
                _buttons[position].Id = position;

                _buttons[position].SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
                // The theme's background, kept so the highlight can be undone when another button
                // is pressed.
                Drawable defaultBackground = _buttons[position].Background;

                _buttons[position].Click += (s, e) =>
                {
                    // Clicking the button that is already highlighted does nothing.
                    if (lastButtonPushed != _buttons[position])
                    {
                        selectedDay = position;
                        _buttons[position].SetBackgroundResource(Resource.Color.grey_2);

                        UnitsTransformation unitsTransformation = new UnitsTransformation();
                        float widthOfButton = unitsTransformation.DipToPixel(40);
                        float heightOfButton = unitsTransformation.DipToPixel(40);

                        // The 40 dp size and 13 sp text set here are replaced below, because
                        // lastButtonPushed then refers to this same button. The pressed button
                        // ends at 50 dp and 17 sp, with the grey_2 background and grey_1 text.
                        _buttons[position].LayoutParameters = new LinearLayout.LayoutParams((int)widthOfButton, (int)heightOfButton); //Modyfing the layout of the new pressed button

                        _buttons[position].SetTextSize(Android.Util.ComplexUnitType.Sp, 13);
                        _buttons[position].SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(this.Activity, Resource.Color.grey_1)));

                        // The previously highlighted button gets back a default background and
                        // grey_2 text.
                        if (lastButtonPushed != null)
                        {
                            lastButtonPushed.Background = defaultBackground;
                            lastButtonPushed.SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(this.Activity, Resource.Color.grey_2)));
                        }

                        lastButtonPushed = _buttons[position];

                        unitsTransformation = new UnitsTransformation();
                        widthOfButton = unitsTransformation.DipToPixel(50);
                        heightOfButton = unitsTransformation.DipToPixel(50);


                        lastButtonPushed.LayoutParameters = new LinearLayout.LayoutParams((int)widthOfButton, (int)heightOfButton); //Modyfing the layout of the new pressed button

                        lastButtonPushed.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);

                        FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        transaction.SetCustomAnimations(Resource.Animation.enter, Resource.Animation.exit);

                        // The nested class sets the outer activity's private field, so the
                        // activity keeps the shown day index.
                        contactClass.currentSelectedDay = position;

                        // The day list is built for selectedDay, which was just set to this
                        // button's position.
                        transaction.Replace(Resource.Id.dayFragment,
                                            new DayFragment(this.Activity,
                                            calendarData.dayData[selectedDay], true, calendarData));

                        transaction.Commit();
                    }
                };

                return _buttons;
            }
        }

        /// <summary>
        /// Lists the events of the selected day. Its data lives in static fields, so only one
        /// DayFragment's state exists at a time.
        /// </summary>
        public class DayFragment : Fragment
        {
            public static ListView contactListView;
            public static DaysListAdapter contactListAdapter;
            public static DayData dayData;
            public static bool personal;

            public View dayFragment;
            public Context context;

            PersonalAgenda collatedAgenda;

            /// <summary>
            /// Writes the day and flag into the shared statics and keeps the agenda for
            /// OnCreateView.
            /// </summary>
            public DayFragment(Context _context, DayData _dayData, bool _personal, PersonalAgenda _collatedAgenda)
            {
                DayFragment.dayData = _dayData;
                DayFragment.personal = _personal;
                this.collatedAgenda = _collatedAgenda;
            }

            public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle bundle)
            {
                dayFragment = inflater.Inflate(Resource.Layout.CalendarDayFragment, container, false);

                contactListView = dayFragment.FindViewById<ListView>(Resource.Id.dayListView);

                contactListView.ItemClick += OnListItemClick;

                // The list is built from collatedAgenda at IncomingMeetingRequest.selectedDay, not
                // from the DayData passed to the constructor.
                contactListAdapter =
                    new DaysListAdapter(this.Activity,
                                        collatedAgenda.dayData[IncomingMeetingRequest.selectedDay].calendarEvent,
                    DayFragment.personal,
                    collatedAgenda.dayData[IncomingMeetingRequest.selectedDay],
                    true, collatedAgenda, false, null, "yes");
                contactListView.Adapter = DayFragment.contactListAdapter;

                return dayFragment;
            }

            void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e) { }

            /// <summary>
            /// Animates a height from start to end, writing each frame's value into the params of
            /// layout when given, otherwise into those of layout2. One of the two must be non-null.
            /// </summary>
            public ValueAnimator SlideAnimator(int start, int end, LinearLayout layout = null, FrameLayout layout2 = null)
            {
                ValueAnimator animator = ValueAnimator.OfInt(start, end);

                animator.Update += (sender, e) =>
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
        #endregion

        /// <summary>
        /// Day index last picked with the calendar fragment's buttons.
        /// </summary>
        private int currentSelectedDay = 0;

        bool modified = false;
        public bool secondTime = false;

        #region Accept and Reject Meeting

        /// <summary>
        /// When needsToRecreate is set, rebuilds collatedAgenda from fresh server data and replaces
        /// the calendar fragment. It reloads the user's agenda, creates one day per event day if
        /// that agenda is empty and uploads it, then downloads the sender's agenda and collates the
        /// two. contactProfile must already be loaded, since its email selects the sender's agenda.
        /// </summary>
        public async Task Refresh()
        {
            if (needsToRecreate)
            {
                // The flag is cleared before the awaits, so a second call made while this one is
                // running does nothing.
                needsToRecreate = false;

                collatedAgenda = new PersonalAgenda();

                //get user agenda and collate
                string response_downloadUserAgenda = await UserFunctions.DownloadUserAgendaData(Application.userProfile.email,
                                                                    Application.userProfile.tokenSession,
                                                                    Application.userProfile.tokenUserAgenda);

                // That reply carries no JSON, so parsing is skipped and the cached personal agenda
                // stays as it is.
                if (response_downloadUserAgenda != "Personal agenda allready updated")
                {
                    RetrievedUserAgenda retrievedUserAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(response_downloadUserAgenda);
                    // An empty token or empty agenda JSON leaves the cached value in place.
                    if (retrievedUserAgenda.tokenPersAgenda != "")
                        Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;

                    if (retrievedUserAgenda.personalAgendaJson != "")
                        Application.agendaData.personalAgenda = JsonConvert.DeserializeObject<PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);
                }

                // An agenda with no days gets one day per event day, with the same number and
                // month, filled by NewUserDay from the first arena's events. It is then uploaded
                // so the server holds the same days.
                if (Application.agendaData.personalAgenda.dayData.Count == 0)
                {
                    for (int i = 0; i < Application.agendaData.eventAgenda.dayData.Count; i++)
                    {
                        Application.agendaData.personalAgenda.dayData.Add(new DayData() { dayNumber = Application.agendaData.eventAgenda.dayData[i].dayNumber, dayMonth = Application.agendaData.eventAgenda.dayData[i].dayMonth });
                        Application.agendaData.personalAgenda.dayData[i] = Application.calendarManager.NewUserDay(
                            Application.agendaData.eventAgenda.dayData[i].arenaData[0].eventData,
                            Application.agendaData.personalAgenda.dayData[i]);
                    }

                    await UserFunctions.UploadUserAgendaData(Application.userProfile.email,
                                                                       Application.userProfile.tokenSession,
                                                                       JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                }

                string contactAgendaString = await ContactFunctions.DownloadContactAgenda(Application.userProfile.email,
                                                                        Application.userProfile.tokenSession,
                                                                        contactProfile.email);

                RetrievedUserAgenda retrievedContactAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(contactAgendaString);

                contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;

                contactAgenda = JsonConvert.DeserializeObject<PersonalAgenda>(retrievedContactAgenda.personalAgendaJson);

                //merge contact event data with user event data

                collatedAgenda = Application.calendarManager.NewCollatedDay(Application.agendaData.personalAgenda, collatedAgenda);
                // The user's agenda passes through NewCollatedDay first, then CollateAgendas adds
                // the sender's agenda with the sender's profile. Each result replaces
                // collatedAgenda.
                collatedAgenda = Application.calendarManager.CollateAgendas(contactAgenda, collatedAgenda, contactProfile);


                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.enter, Resource.Animation.exit);
                transaction.Replace(Resource.Id.datesContainerLayout, new MeetingRequestCalendarFragment(collatedAgenda, collatedAgenda, this));

                transaction.Commit();
            }
        }

        //Reject meeting
        public void SendRejectRequest()
        {
            // Asks for confirmation. On Yes, the handler removes this request from both users'
            // notifications on the server, adds a cancel notice for the sender, deletes the
            // meeting from both agendas and returns to MainScreen. The tokens read from each
            // download are sent back with the matching uploads.
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage("Are you sure you want to decline the meeting request?");

            builder.SetPositiveButton("Yes", async (s, e) =>
            {
                bool canContinue = true;

                // The progress dialog is shown before the network calls and hidden at the end or
                // when a refused session or an unreadable send reply returns early. The return in
                // the first catch below leaves it showing.
                RunOnUiThread(() =>
                {
                    ProgressDialog.SetMessage("Sending request...");
                    ProgressDialog.Show();
                });

                //remove event in sender user
                string contactAgendaString = await ContactFunctions.DownloadContactAgenda(Application.userProfile.email,
                                                                Application.userProfile.tokenSession,
                                                                contactProfile.email);

                // The first reply already shows a refused session; it is not JSON, so nothing is
                // parsed or sent and the user is told.
                if (contactAgendaString == "Something failed checking the tokenSession")
                {
                    RunOnUiThread(delegate { ProgressDialog.Hide(); });
                    UserSnackbar.SetText("Could not connect to the server. Please, try again in a while").Show();
                    return;
                }

                // Past the session check, the reply is parsed as an agenda wrapper. Its token is
                // the sender's agenda token passed to SendMeetingRequest below.
                RetrievedUserAgenda retrievedContactAgenda = JsonConvert.DeserializeObject<RetrievedUserAgenda>(contactAgendaString);

                string contactTokenPersAgenda = retrievedContactAgenda.tokenPersAgenda;
                PersonalAgenda contactAgenda = JsonConvert.DeserializeObject<PersonalAgenda>(retrievedContactAgenda.personalAgendaJson);

                //retrieve notifications of user, remove repeated notifications and get the string again
                string retrievedSelfNotificationsJson = await ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email,
                                                                                                         Application.userProfile.tokenSession,
                                                                                                         Application.userProfile.email);

                // The user's own notifications arrive as a wrapper holding a token and a JSON
                // list, so the list is parsed a second time from its notificationsData string.
                RetrievedNotificationsData retrievedselfNotificationsData = JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedSelfNotificationsJson);

                List<NotificationsData> selfNotificationsData = JsonConvert.DeserializeObject<List<NotificationsData>>(retrievedselfNotificationsData.notificationsData);

                string selfNotificationsToken = retrievedselfNotificationsData.tokenNotifications;

                // Receives the timePosted of the matched request notification, which keys the
                // removal from the sender's list below.
                string _timePosted = "";

                // The matching loop below removes items from the list while iterating forward, so
                // the item after each removed one is not checked. Notifications without a
                // selectedCell (a cancel notice) are skipped.
                int currentCount = selfNotificationsData.Count;
                try
                {
                    for (int i = 0; i < selfNotificationsData.Count; i++)
                    {
                        // A notification matches when its cell waits for the same user as this
                        // request's cell and its timePosted equals the cell's
                        // linkedNotificationTimeReceived.
                        if (selfNotificationsData[i].selectedCell != null && selfNotificationsData[i].selectedCell.waitingForUser == selectedCell.waitingForUser)
                        {
                            if (selfNotificationsData[i].timePosted == selectedCell.linkedNotificationTimeReceived)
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

                // The shortened list of the user's own notifications goes back to the server with
                // SendMeetingRequest, together with its token.
                string newSelfNotificationsData = JsonConvert.SerializeObject(selfNotificationsData);

                //retrieve notifications of sender user and remove repeated notifications
                string retrievedContactNotificationsToken = await ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email,
                                                                                                      Application.userProfile.tokenSession,
                                                                                                      contactProfile.email);

                RetrievedNotificationsData retrievedContactNotificationsData = JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedContactNotificationsToken);

                List<NotificationsData> contactNotificationsData = JsonConvert.DeserializeObject<List<NotificationsData>>(retrievedContactNotificationsData.notificationsData);

                string contactNotificationsToken = retrievedContactNotificationsData.tokenNotifications;

                // Drops the sender's copies of notifications sent by this user that carry the
                // matched timePosted.
                for (int i = 0; i < contactNotificationsData.Count; i++)
                {
                    if (contactNotificationsData[i].sender == Application.userProfile.email &&
                        contactNotificationsData[i].timePosted == _timePosted)
                    {
                        contactNotificationsData.Remove(contactNotificationsData[i]);
                    }
                }



                // Cancel notice appended to the sender's list. Its timePosted has hours and
                // minutes without padding, so 9:05 becomes "9:5".
                string timeString = DateTime.Now.Hour + ":" + DateTime.Now.Minute;
                contactNotificationsData.Add(new NotificationsData()
                {
                    title = Application.userProfile.name + " " + Application.userProfile.lastName + " has canceled the meeting",
                    subTitle = "Tap to see details",
                    timePosted = timeString,

                    sender = Application.userProfile.email,

                    message = "Canceled_meeting_request"
                });
                string newNotificationsData = JsonConvert.SerializeObject(contactNotificationsData);

                // Server writes happen only when this reply is not the refused-session text. In
                // either case the screen then moves on to MainScreen.
                if (retrievedContactNotificationsToken != "Something failed checking the tokenSession")
                {
                    // Both notification lists and their tokens go in one call, together with the
                    // sender's agenda token. The reply is parsed below as the sender's agenda.
                    string response = await MeetingFunctions.SendMeetingRequest(Application.userProfile.email,
                                                          Application.userProfile.tokenSession, contactProfile.email, contactTokenPersAgenda,
                                                          contactNotificationsToken,
                                                          newNotificationsData,
                                                          selfNotificationsToken,
                                                          newSelfNotificationsData,
                                                          Application.userProfile.name + " " + Application.userProfile.lastName + " has canceled the meeting",
                                                          "Tap to see details");


                    // Removes the first event on the notification's day that starts at the
                    // request's start time, then uploads the whole personal agenda.
                    for (int i = 0; i < Application.agendaData.personalAgenda.dayData[notificationData.day].calendarEvent.Count; i++)
                    {
                        if (Application.agendaData.personalAgenda.dayData[notificationData.day].calendarEvent[i].timeFrom == notificationData.selectedCell.timeFrom)
                        {
                            Application.calendarManager.RemoveEvent(Application.agendaData.personalAgenda.dayData[notificationData.day], i);
                            break;
                        }
                    }

                    string uploadResponse = await UserFunctions.UploadUserAgendaData(Application.userProfile.email,
                                                                                   Application.userProfile.tokenSession,
                                                                                   JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                    try
                    {
                        // If parsing this reply fails, or the removal or upload throws, the catch
                        // hides the spinner, shows the server message and returns without leaving
                        // the screen.
                        RetrievedUserAgenda retrievedContactAgendaData = JsonConvert.DeserializeObject<RetrievedUserAgenda>(response);

                        PersonalAgenda retrievedContactAgenda2 = JsonConvert.DeserializeObject<PersonalAgenda>(retrievedContactAgendaData.personalAgendaJson);
                        // Removes from the sender's agenda each event, on any day, that has the
                        // request's start and end and waits for this user. The upload uses the
                        // token from this reply.
                        for (int i = 0; i < retrievedContactAgenda2.dayData.Count; i++)
                        {
                            for (int y = 0; y < retrievedContactAgenda2.dayData[i].calendarEvent.Count; y++)
                            {
                                if (retrievedContactAgenda2.dayData[i].calendarEvent[y].timeFrom == notificationData.selectedCell.timeFrom &&
                                    retrievedContactAgenda2.dayData[i].calendarEvent[y].timeTo == notificationData.selectedCell.timeTo &&
                                    retrievedContactAgenda2.dayData[i].calendarEvent[y].waitingForUser == Application.userProfile.email)
                                    Application.calendarManager.RemoveEvent(retrievedContactAgenda2.dayData[i], y);
                            }
                        }

                        string responseToUploadContact = await ContactFunctions.UploadContactAgendaData(Application.userProfile.email, Application.userProfile.tokenSession,
                                                                                   retrievedContactAgendaData.tokenPersAgenda, JsonConvert.SerializeObject(retrievedContactAgenda2), contactProfile.email);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                        RunOnUiThread(delegate { ProgressDialog.Hide(); });
                        UserSnackbar.SetText("Could not connect to the server. Please, try again in a while").Show();
                        return;
                    }
                }
                Android.Content.Intent intent = new Android.Content.Intent(this, typeof(MainScreen));
                StartActivity(intent);


                RunOnUiThread(delegate { ProgressDialog.Hide(); });
            });

            // No closes the dialog without sending anything.
            builder.SetNegativeButton("No", (s, e) =>
            {
                builder.Dispose();
            });

            builder.Create().Show();
        }

        /// <summary>
        /// Notification shown on this screen, set in InsertSelections from
        /// Home.selectedNotification and read by the date check and the agenda step.
        /// </summary>
        private NotificationsData selectedNotification;
        #endregion

        #region Expandable functions

        /// <summary>
        /// Returns an animator, not yet started, that writes each frame's value into
        /// profileExpandable's height. The caller starts it and may attach AnimationEnd. For
        /// example, 0 to 300 grows the panel from 0 to 300 pixels.
        /// </summary>
        public ValueAnimator ProfileSlideAnimator(int start, int end)
        {
            ValueAnimator animator = ValueAnimator.OfInt(start, end);

            animator.Update += (sender, e) =>
            {
                int value = (int)animator.AnimatedValue;

                ViewGroup.LayoutParams layoutParams = profileExpandable.LayoutParameters;
                layoutParams.Height = value;
                profileExpandable.LayoutParameters = layoutParams;
            };
            return animator;
        }

        /// <summary>
        /// Works like ProfileSlideAnimator for any of three slots: each frame updates the first
        /// non-null of layout, layout2 and layout3, so callers fill just one. With all three null,
        /// the animator runs but changes nothing.
        /// </summary>
        public ValueAnimator SlideAnimator(int start, int end, LinearLayout layout = null, FrameLayout layout2 = null, LinearLayout layout3 = null)
        {
            ValueAnimator animator = ValueAnimator.OfInt(start, end);

            animator.Update += (sender, e) =>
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
        /// Draws the selected area's map image with stars for meeting points and numbered boxes for
        /// stands, and lets the user pan with one finger and pinch to zoom. _posX and _posY are pan
        /// offsets in view pixels, at most 0, and _scaleFactor scales the image. OnDraw fits the
        /// map to the view on its first call and recomputes the offsets the touch handler uses.
        /// </summary>
        public class GestureRecognizerView : View
        {
            private static readonly int InvalidPointerId = -1;

            private Context context;

            private Activity _activity;

            /// <summary>
            /// Pointer whose motion pans the map; InvalidPointerId when no finger is down.
            /// </summary>
            int _activePointerId = InvalidPointerId;

            Drawable mapImage;

            /// <summary>
            /// Zoom limits start at 0 and 2.5. The first draw resets them to the fitted scale and
            /// to that scale plus 2.5.
            /// </summary>
            private float _scaleFactor = 1f;
            private float _minimunScaleFactor = 0f;
            private float _maximunScaleFactor = 2.5f;

            private readonly ScaleGestureDetector _scaleDetector;

            /// <summary>
            /// Last position of the active pointer, used to get each move's delta.
            /// </summary>
            private float _lastTouchX;
            private float _lastTouchY;
            private float _posX;
            private float _posY;

            /// <summary>
            /// View size, read on the first draw and 0 until then.
            /// </summary>
            private float containerHeight;
            private float containerWidth;

            /// <summary>
            /// xOffset and yOffset are the lowest allowed pan values: container size minus scaled
            /// map size. For example, a 1000 px wide view and a 1500 px wide map give xOffset -500,
            /// so _posX stays between -500 and 0.
            /// </summary>
            private float xOffset;
            private float yOffset;
            private float widthOffset;
            private float heightOffset;

            private float mapHeight;
            private float mapWidth;
            /// <summary>
            /// Values in image pixels. mapHeightOffset and mapWidthOffset say how far into the
            /// image the visible area starts; containerHeightOffset and containerWidthOffset say
            /// how many image pixels the view spans.
            /// </summary>
            float mapHeightOffset;
            float mapWidthOffset;
            float containerHeightOffset;
            float containerWidthOffset;

            /// <summary>
            /// Touch position converted to image pixels, then stored in finalYPos and finalXPos as
            /// fractions of the image, with y counted from the bottom.
            /// </summary>
            float realYPos;
            float realXPos;

            private float finalYPos;
            private float finalXPos;
            private Canvas mainCanvas;

            protected Snackbar DeveloperSnackbar
            {
                get { return Application.DeveloperSnackBar; }
            }

            private CompleteMapInfo MapInfo
            {
                get { return Application.mapInfo; }
            }

            /// <summary>
            /// Decodes the area image once, bounded to its intrinsic pixel size. A later change of
            /// selectedArea changes the points drawn, but not the image.
            /// </summary>
            public GestureRecognizerView(Context _context) : base(_context, null, 0)
            {
                mapImage = new BitmapDrawable(_context.Resources, ImageTools.Base64ToBitmap(MapInfo.areaInfo[selectedArea].areaImage));
                mapImage.SetBounds(0, 0, mapImage.IntrinsicWidth, mapImage.IntrinsicHeight);
                // The detector calls MyScaleListener, which changes this view's _scaleFactor.
                _scaleDetector = new ScaleGestureDetector(_context, new MyScaleListener(this));

                context = _context;

                Touch += InTouchEvent;
            }

            private void Initialize()
            {
            }

            /// <summary>
            /// Guards the one-time fit in OnDraw.
            /// </summary>
            private bool firstOpen = false;

            /// <summary>
            /// Multiplies the zoom by each pinch step and clamps it. For example, at 1.0 with a
            /// maximum of 2.5, a step of 3 gives 3.0, which is clamped to 2.5.
            /// </summary>
            private class MyScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
            {
                private readonly GestureRecognizerView _view;

                public MyScaleListener(GestureRecognizerView view)
                {
                    _view = view;
                }

                public override bool OnScale(ScaleGestureDetector detector)
                {
                    _view._scaleFactor *= detector.ScaleFactor;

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
            /// <summary>
            /// Passes every event to the scale detector first, then handles the action. Down
            /// records the pointer and converts the touch to map coordinates, Move pans, Up and
            /// Cancel drop the pointer, and PointerUp hands panning to the remaining finger.
            /// </summary>
            public void InTouchEvent(object sender, View.TouchEventArgs touchEventArgs)
            {
                var evt = touchEventArgs.Event;

                _scaleDetector.OnTouchEvent(evt);

                switch (evt.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Down:
                        _lastTouchX = evt.GetX();
                        _lastTouchY = evt.GetY();
                        _activePointerId = evt.GetPointerId(0);

                         // The *100 and /100 cancel out, so realYPos = mapHeightOffset + touchY /
                         // containerHeight * containerHeightOffset. Example: a 2000 px tall image
                         // at scale 1 in a 1000 px view, panned to _posY -500, gives 500 and 1000,
                         // so a touch at y 250 maps to 500 + 250 = 750 image pixels.
                         realYPos = mapHeightOffset + _lastTouchY * 100 / containerHeight * containerHeightOffset / 100;
                         realXPos = mapWidthOffset + _lastTouchX * 100 / containerWidth * containerWidthOffset / 100;

                        // In the example above, (2000 - 750) / 2000 gives finalYPos 0.625,
                        // measured up from the bottom edge. finalXPos is realXPos over the image
                        // width, measured from the left.
                        finalYPos = (mapImage.IntrinsicHeight - realYPos) * 100 / mapImage.IntrinsicHeight / 100;
                        finalXPos = realXPos * 100 / mapImage.IntrinsicWidth / 100;

                        for (int i = 0; i < MapInfo.areaInfo[selectedArea].meetingPoints.Count; i++)
                        {
                            float squareHeight = 4000f / mapImage.IntrinsicHeight / 100;
                            float squareWidth = 4000f / mapImage.IntrinsicWidth / 100;

                            if (finalXPos < MapInfo.areaInfo[selectedArea].meetingPoints[i].x + squareWidth && finalXPos > MapInfo.areaInfo[selectedArea].meetingPoints[i].x)
                            {
                                if (finalYPos < MapInfo.areaInfo[selectedArea].meetingPoints[i].y && finalYPos > MapInfo.areaInfo[selectedArea].meetingPoints[i].y - squareHeight)
                                {
                                }
                            }
                        }

                        
                        break;
                    case MotionEventActions.Move:
                        {
                            // Once a second finger is down, the active pointer's index can differ
                            // from 0, so it is looked up by id.
                            int pointerIndex = evt.FindPointerIndex(_activePointerId);
                            float x = evt.GetX(pointerIndex);
                            float y = evt.GetY(pointerIndex);

                            // No panning while a pinch is in progress. The last touch is still
                            // updated below, so panning resumes without a jump.
                            if (!_scaleDetector.IsInProgress)
                            {
                                // A delta is applied only while the position is inside the allowed
                                // range; afterwards the position is clamped to xOffset..0 and
                                // yOffset..0. For example, with xOffset -500 and _posX -480, a 50
                                // px drag to the left gives -530, which is clamped to -500.
                                if (_posX <= 0 && _posX >= xOffset && _posY <= 0 && _posY >= yOffset)
                                {
                                    float dx = x - _lastTouchX;
                                    float dy = y - _lastTouchY;


                                    _posX += dx;
                                    _posY += dy;
                                }
                                if (_posX < xOffset)
                                {
                                    _posX = xOffset;
                                }
                                if (_posX > 0)
                                {
                                    _posX = 0;
                                }

                                if (_posY < yOffset)
                                {
                                    _posY = yOffset;
                                }
                                if (_posY > 0)
                                {
                                    _posY = 0;
                                }

                                Invalidate();
                            }


                            _lastTouchX = x;
                            _lastTouchY = y;

                            break;
                        }
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        {
                            // Lifting the last finger, or a cancel, clears the pointer until the
                            // next Down.
                            _activePointerId = InvalidPointerId;
                            break;
                        }

                    case MotionEventActions.PointerUp:
                        {
                            // Index of the finger that went up, taken from the action bits with
                            // the pointer index mask and shift.
                            int pointerIndex = ((int)evt.Action & (int)MotionEventActions.PointerIndexMask) >>
                                               (int)MotionEventActions.PointerIndexShift;
                            int pointerId = evt.GetPointerId(pointerIndex);
                            if (pointerId == _activePointerId)
                            {
                                // If the panning finger lifted, the other of the first two
                                // pointers takes over, and the last touch is reset to it so the
                                // map does not jump.
                                int newPointerIndex = pointerIndex == 0 ? 1 : 0;
                                _lastTouchX = evt.GetX(newPointerIndex);
                                _lastTouchY = evt.GetY(newPointerIndex);
                                _activePointerId = evt.GetPointerId(newPointerIndex);
                            }

                            break;
                        }
                }
            }

            /// <summary>
            /// Scales and translates the canvas, draws the map, the meeting point stars and the
            /// stand boxes in image coordinates, and updates the offsets the touch handler uses.
            /// </summary>
            protected override void OnDraw(Canvas canvas)
            {
                base.OnDraw(canvas);

                mapHeight = mapImage.IntrinsicHeight * _scaleFactor;
                mapWidth = mapImage.IntrinsicWidth * _scaleFactor;

                // These offsets use the sizes at the start of this draw. On the first draw
                // containerWidth and containerHeight are still 0 here; the next draw recomputes
                // the offsets.
                yOffset = containerHeight - mapHeight;
                xOffset = containerWidth - mapWidth;

                mainCanvas = canvas;

                // First draw only: fit the map to the view along its shorter side. For example, a
                // 1080 px wide view and a 2160 by 3000 image, which is taller than wide, give
                // _scaleFactor 1080 / 2160 = 0.5, a minimum of 0.5 and a maximum of 3.0.
                if (!firstOpen)
                {
                    containerWidth = Width;
                    containerHeight = Height;

                    if (mapHeight > mapWidth)
                    {
                        _scaleFactor = containerWidth * 100 / mapWidth / 100;
                        _minimunScaleFactor = _scaleFactor;
                        _maximunScaleFactor = _minimunScaleFactor + 2.5f;
                    }
                    else if (mapHeight <= mapWidth)
                    {
                        _scaleFactor = containerHeight * 100 / mapHeight / 100;
                        _minimunScaleFactor = _scaleFactor;
                        _maximunScaleFactor = _minimunScaleFactor + 2.5f;
                    }

                    firstOpen = true;
                }

                // Sizes are recomputed after a possible fit, so the offsets below use the current
                // scale.
                mapHeight = mapImage.IntrinsicHeight * _scaleFactor;
                mapWidth = mapImage.IntrinsicWidth * _scaleFactor;

                // mapHeightOffset converts the pan into image pixels hidden above the view, and
                // containerHeightOffset is the view height in image pixels. For example, a 2000 px
                // image at scale 1 in a 1000 px view with _posY -500 gives 500 and 1000.
                mapHeightOffset = mapImage.IntrinsicHeight * (-_posY * 100 / mapHeight / 100);
                containerHeightOffset = mapImage.IntrinsicHeight * ((containerHeight) * 100 / mapHeight / 100);

                mapWidthOffset = mapImage.IntrinsicWidth * (-_posX * 100 / mapWidth / 100);
                containerWidthOffset = mapImage.IntrinsicWidth * ((containerWidth) * 100 / mapWidth / 100);

                canvas.Save();

                // The canvas is translated first and scaled second, so the pan stays in view
                // pixels while everything drawn after it uses image pixels.
                canvas.Translate(_posX, _posY);

                canvas.Scale(_scaleFactor, _scaleFactor);

                mapImage.Draw(canvas);

                for (int i = 0; i < MapInfo.areaInfo[selectedArea].meetingPoints.Count; i++)
                {
                    CompleteMapInfo.MeetingPoint meetingPoint = MapInfo.areaInfo[selectedArea].meetingPoints[i];

                    Paint myPaint = new Paint();
                    myPaint.Color = Color.Red;

                    Drawable image;
                    // The pink star marks the request's meeting place, but only when the shown
                    // area is the request's area. Every other point gets a white star.
                    if (selectedMeetingPlace == i && selectedArea == selectedMeetingPlaceArea)
                        image = Android.Support.V4.Content.ContextCompat.GetDrawable(context, Resource.Drawable.starpink_96);
                    else
                        image = Android.Support.V4.Content.ContextCompat.GetDrawable(context, Resource.Drawable.starwhite_96);
                    // Point coordinates and sizes are fractions of the image. For example, x 0.25
                    // on a 2000 px wide image puts the left edge at 500.
                    image.SetBounds((int)(mapImage.IntrinsicWidth * meetingPoint.x),
                        (int)(mapImage.IntrinsicHeight * meetingPoint.y),
                        (int)(mapImage.IntrinsicWidth * meetingPoint.x + mapImage.IntrinsicWidth * meetingPoint.squareWidth),
                        (int)(mapImage.IntrinsicHeight * meetingPoint.y + mapImage.IntrinsicHeight * meetingPoint.squareHeight)
                        );

                    image.Draw(canvas);
                }

                for (int i = 0; i < MapInfo.areaInfo[selectedArea].standInfo.Count; i++)
                {
                    CompleteMapInfo.Stand stand = MapInfo.areaInfo[selectedArea].standInfo[i];

                    Paint myPaint = new Paint();
                    myPaint.Color = new Color(Android.Support.V4.Content.ContextCompat.GetColor(context, Resource.Color.grey_2));

                    // Each stand is a grey rectangle at fractional image coordinates. Its 1-based
                    // number is drawn in white at the rectangle's centre, shifted by -3
                    // horizontally and +4.5 vertically.
                    canvas.DrawRect(mapImage.IntrinsicWidth * stand.x, mapImage.IntrinsicHeight * stand.y, mapImage.IntrinsicWidth * stand.x + mapImage.IntrinsicWidth * stand.squareWidth, mapImage.IntrinsicHeight * stand.y + mapImage.IntrinsicHeight * stand.squareHeight, myPaint);

                    float top = mapImage.IntrinsicHeight * stand.y;
                    float left = mapImage.IntrinsicWidth * stand.x;
                    float right = mapImage.IntrinsicWidth * stand.x + mapImage.IntrinsicWidth * stand.squareWidth;
                    float bottom = mapImage.IntrinsicHeight * stand.y + mapImage.IntrinsicHeight * stand.squareHeight;

                    canvas.DrawText((i + 1).ToString(), left + (right - left) / 2 - 3, top + (bottom - top) / 2 + 4.5f, new Paint() { Color = Color.White, TextSize = 30 });
                }

                // Requests another draw, so the view keeps redrawing while it is shown.
                Invalidate();
            }

        }
        #endregion

        /// <summary>
        /// Dialog listing the sender's full profile. SetCalls finds the views and SetValues fills
        /// them from contactProfile, hiding empty entries and sections. Both need the inflated
        /// view, so OnCreateView calls them in that order after inflating.
        /// </summary>
        public class Dialog_ContactProfile : Android.App.DialogFragment
        {
            private Activity context;
            private CalendarEvent item;

            private TextView backButton;

            private UserProfile contactProfile;

            private TextView professionView;
            private TextView professionPlaceView;
            private TextView professionSinceView;

            private TextView merit_1View;
            private TextView merit_2View;
            private TextView merit_3View;
            private TextView merit_4View;

            private TextView skill_1View;
            private TextView skill_2View;
            private TextView skill_3View;
            private TextView skill_4View;

            private TextView nameView;
            private TextView lastNameView;
            private TextView emailView;

            private TextView ageView;
            private TextView nationality_1View;
            private TextView nationality_2View;

            private TextView language_1View;
            private TextView language_2View;
            private TextView language_3View;
            private TextView language_4View;

            private TextView acExpName_1View;
            private TextView acExpPlace_1View;
            private TextView acExpTimeFrom_1View;
            private TextView acExpTimeTo_1View;

            private TextView acExpName_2View;
            private TextView acExpPlace_2View;
            private TextView acExpTimeFrom_2View;
            private TextView acExpTimeTo_2View;

            private TextView acExpName_3View;
            private TextView acExpPlace_3View;
            private TextView acExpTimeFrom_3View;
            private TextView acExpTimeTo_3View;


            private TextView wExpName_1View;
            private TextView wExpPlace_1View;
            private TextView wExpTimeFrom_1View;
            private TextView wExpTimeTo_1View;

            private TextView wExpPlace_2View;
            private TextView wExpTimeFrom_2View;
            private TextView wExpTimeTo_2View;

            private TextView wExpName_3View;
            private TextView wExpPlace_3View;
            private TextView wExpTimeFrom_3View;
            private TextView wExpTimeTo_3View;

            private TextView wExpName_2View;

            private LinearLayout acExp_1Layout;
            private LinearLayout acExp_2Layout;
            private LinearLayout acExp_3Layout;

            private LinearLayout wExp_1Layout;
            private LinearLayout wExp_2Layout;
            private LinearLayout wExp_3Layout;

            private LinearLayout meritsLayout;
            private LinearLayout skillsLayout;

            private LinearLayout languagesLayout;

            private LinearLayout academicExperienceLayout;
            private LinearLayout workExperienceLayout;

            private ImageView profileImage;

            private ImageButton linkedInButton;



            View view;

            public Dialog_ContactProfile(Activity _context, UserProfile _contactProfile)
            {
                context = _context;

                contactProfile = _contactProfile;
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                CalendarManager calendarManager = new CalendarManager();

                // No title
                this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                // Wrap content until OnResume sets the final width.
                this.Dialog.Window.SetLayout(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);

                // Inflates through the owning activity's inflater, not the one passed in.
                inflater = LayoutInflater.From(context);

                view = inflater.Inflate(Resource.Layout.ContactProfileDialog, null, true);

                backButton = view.FindViewById<TextView>(Resource.Id.topProfileBackButton);
                backButton.Click += delegate
                {
                    this.Dismiss();
                };

                #region MyRegion

                SetCalls();

                #endregion

                SetValues();

                return view;
            }

            // Screen size
            public override void OnResume()
            {
                // Width comes from PlayingWithScreenSize.GetPxWidthPerPercentage with 95. The
                // window background is made transparent, so only the layout's own background
                // shows.
                this.Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(context, 95), ViewGroup.LayoutParams.WrapContent);
                this.Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
                base.OnResume();
            }

            /// <summary>
            /// Looks up every view once from the inflated ContactProfileDialog layout. SetValues
            /// relies on these fields being set.
            /// </summary>
            public void SetCalls()
            {
                profileImage = view.FindViewById<ImageView>(Resource.Id.profileImageView);

                linkedInButton = view.FindViewById<ImageButton>(Resource.Id.requestMinutesButton);

                acExp_1Layout = view.FindViewById<LinearLayout>(Resource.Id.academicExperience_1);
                acExp_2Layout = view.FindViewById<LinearLayout>(Resource.Id.academicExperience_2);
                acExp_3Layout = view.FindViewById<LinearLayout>(Resource.Id.academicExperience_3);

                wExp_1Layout = view.FindViewById<LinearLayout>(Resource.Id.workExperience_1);
                wExp_2Layout = view.FindViewById<LinearLayout>(Resource.Id.workExperience_2);
                wExp_3Layout = view.FindViewById<LinearLayout>(Resource.Id.workExperience_3);

                professionView = view.FindViewById<TextView>(Resource.Id.profession);
                professionPlaceView = view.FindViewById<TextView>(Resource.Id.professionPlace);
                professionSinceView = view.FindViewById<TextView>(Resource.Id.professionSince);

                meritsLayout = view.FindViewById<LinearLayout>(Resource.Id.meritsLayout);
                skillsLayout = view.FindViewById<LinearLayout>(Resource.Id.skillsLayout);

                languagesLayout = view.FindViewById<LinearLayout>(Resource.Id.languagesLayout);

                academicExperienceLayout = view.FindViewById<LinearLayout>(Resource.Id.academicExperienceLayout);
                workExperienceLayout = view.FindViewById<LinearLayout>(Resource.Id.workExperienceLayout);

                merit_1View = view.FindViewById<TextView>(Resource.Id.merit_1);
                merit_2View = view.FindViewById<TextView>(Resource.Id.merit_2);
                merit_3View = view.FindViewById<TextView>(Resource.Id.merit_3);
                merit_4View = view.FindViewById<TextView>(Resource.Id.merit_4);

                skill_1View = view.FindViewById<TextView>(Resource.Id.skill_1);
                skill_2View = view.FindViewById<TextView>(Resource.Id.skill_2);
                skill_3View = view.FindViewById<TextView>(Resource.Id.skill_3);
                skill_4View = view.FindViewById<TextView>(Resource.Id.skill_4);

                nameView = view.FindViewById<TextView>(Resource.Id.meetingRequestName);
                lastNameView = view.FindViewById<TextView>(Resource.Id.lastName);
                emailView = view.FindViewById<TextView>(Resource.Id.userEmail);

                nationality_1View = view.FindViewById<TextView>(Resource.Id.nationality_1);
                nationality_2View = view.FindViewById<TextView>(Resource.Id.nationality_2);

                language_1View = view.FindViewById<TextView>(Resource.Id.language_1);
                language_2View = view.FindViewById<TextView>(Resource.Id.language_2);
                language_3View = view.FindViewById<TextView>(Resource.Id.language_3);
                language_4View = view.FindViewById<TextView>(Resource.Id.language_4);

                acExpName_1View = view.FindViewById<TextView>(Resource.Id.acExpName_1);
                acExpPlace_1View = view.FindViewById<TextView>(Resource.Id.acExpPlace_1);
                acExpTimeFrom_1View = view.FindViewById<TextView>(Resource.Id.acExpTimeFrom_1);
                acExpTimeTo_1View = view.FindViewById<TextView>(Resource.Id.acExpTimeTo_1);

                acExpName_2View = view.FindViewById<TextView>(Resource.Id.acExpName_2);
                acExpPlace_2View = view.FindViewById<TextView>(Resource.Id.acExpPlace_2);
                acExpTimeFrom_2View = view.FindViewById<TextView>(Resource.Id.acExpTimeFrom_2);
                acExpTimeTo_2View = view.FindViewById<TextView>(Resource.Id.acExpTimeTo_2);

                acExpName_3View = view.FindViewById<TextView>(Resource.Id.acExpName_3);
                acExpPlace_3View = view.FindViewById<TextView>(Resource.Id.acExpPlace_3);
                acExpTimeFrom_3View = view.FindViewById<TextView>(Resource.Id.acExpTimeFrom_3);
                acExpTimeTo_3View = view.FindViewById<TextView>(Resource.Id.acExpTimeTo_3);

                wExpName_1View = view.FindViewById<TextView>(Resource.Id.wExpName_1);
                wExpPlace_1View = view.FindViewById<TextView>(Resource.Id.wExpPlace_1);
                wExpTimeFrom_1View = view.FindViewById<TextView>(Resource.Id.wExpTimeFrom_1);
                wExpTimeTo_1View = view.FindViewById<TextView>(Resource.Id.wExpTimeTo_1);

                wExpName_2View = view.FindViewById<TextView>(Resource.Id.wExpName_2);
                wExpPlace_2View = view.FindViewById<TextView>(Resource.Id.wExpPlace_2);
                wExpTimeFrom_2View = view.FindViewById<TextView>(Resource.Id.wExpTimeFrom_2);
                wExpTimeTo_2View = view.FindViewById<TextView>(Resource.Id.wExpTimeTo_2);

                wExpName_3View = view.FindViewById<TextView>(Resource.Id.wExpName_3);
                wExpPlace_3View = view.FindViewById<TextView>(Resource.Id.wExpPlace_3);
                wExpTimeFrom_3View = view.FindViewById<TextView>(Resource.Id.wExpTimeFrom_3);
                wExpTimeTo_3View = view.FindViewById<TextView>(Resource.Id.wExpTimeTo_3);
            }

            /// <summary>
            /// Writes the profile into the views. Optional single entries are hidden when "" or
            /// null, and a year of 0 shows as blank. The first academic and first work entries are
            /// filled even when empty.
            /// </summary>
            private void SetValues()
            {
                nameView.Text = contactProfile.name;
                lastNameView.Text = contactProfile.lastName;

                nationality_1View.Text = contactProfile.nationality_1;

                // Same base64 image handling as the header in RetrieveContactData: an empty or
                // null value keeps the layout image.
                if (contactProfile.imageUrl != "" && contactProfile.imageUrl != null)
                {
                    byte[] imageBytes = Convert.FromBase64String(contactProfile.imageUrl);
                    Bitmap imageBitMap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    profileImage.SetImageBitmap(imageBitMap);
                }

                if (contactProfile.nationality_2 == "" || contactProfile.nationality_2 == null)
                {
                    nationality_2View.Visibility = ViewStates.Gone;
                }
                else
                {
                    nationality_2View.Text = contactProfile.nationality_2;
                }

                // Without a profession, the whole profession block is hidden. With one,
                // professionSince is shown as its number even when it is 0.
                if (contactProfile.profession == "" || contactProfile.profession == null)
                {
                    professionView.Visibility = ViewStates.Gone;
                    professionPlaceView.Visibility = ViewStates.Gone;
                    professionSinceView.Visibility = ViewStates.Gone;
                    LinearLayout professionLayout = view.FindViewById<LinearLayout>(Resource.Id.profesionLayout);
                    professionLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    professionView.Text = contactProfile.profession;
                    professionPlaceView.Text = contactProfile.professionPlace;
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

                // A whole section is hidden only when every entry in it is "" or null.
                if (string.IsNullOrEmpty(contactProfile.language_1) && string.IsNullOrEmpty(contactProfile.language_2) &&
                    string.IsNullOrEmpty(contactProfile.language_3) && string.IsNullOrEmpty(contactProfile.language_4))
                {
                    languagesLayout.Visibility = ViewStates.Gone;
                }

                acExpName_1View.Text = contactProfile.acExpName_1;
                acExpPlace_1View.Text = contactProfile.acExpPlace_1;

                // A year of 0 shows as blank; any other value shows as its number.
                if (contactProfile.acExpTimeFrom_1 != 0)
                    acExpTimeFrom_1View.Text = contactProfile.acExpTimeFrom_1.ToString();
                else
                    acExpTimeFrom_1View.Text = "";

                if (contactProfile.acExpTimeTo_1 != 0)
                    acExpTimeTo_1View.Text = contactProfile.acExpTimeTo_1.ToString();
                else
                    acExpTimeTo_1View.Text = "";

                // The second and third entries hide their whole row when the name is empty,
                // leaving place and years unset.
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

                if (string.IsNullOrEmpty(contactProfile.acExpName_1) && string.IsNullOrEmpty(contactProfile.acExpName_2) && string.IsNullOrEmpty(contactProfile.acExpName_3))
                {
                    academicExperienceLayout.Visibility = ViewStates.Gone;
                }

                // Work experience follows the same rules as academic experience: the first entry
                // is filled directly, and the second and third hide their rows when the name is
                // empty.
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

                if (string.IsNullOrEmpty(contactProfile.wExpName_1) && string.IsNullOrEmpty(contactProfile.wExpName_2) && string.IsNullOrEmpty(contactProfile.wExpName_3))
                {
                    workExperienceLayout.Visibility = ViewStates.Gone;
                }

                // An empty first merit hides only its own view; the section is hidden below when
                // every merit is empty. The same applies to the first skill.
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

                if (string.IsNullOrEmpty(contactProfile.merit_1) && string.IsNullOrEmpty(contactProfile.merit_2) && string.IsNullOrEmpty(contactProfile.merit_3) && string.IsNullOrEmpty(contactProfile.merit_4))
                {
                    meritsLayout.Visibility = ViewStates.Gone;
                }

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

                if (string.IsNullOrEmpty(contactProfile.skill_1) && string.IsNullOrEmpty(contactProfile.skill_2) && string.IsNullOrEmpty(contactProfile.skill_3) && string.IsNullOrEmpty(contactProfile.skill_4))
                {
                    skillsLayout.Visibility = ViewStates.Gone;
                }
            }
        }
    }
}
