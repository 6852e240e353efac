/*
 * Runs the app's main screen: an activity with a toolbar and a left navigation drawer whose
 * content frame is swapped between fragments. Picking a drawer item only records a numeric code in
 * menuItemSelected and closes the drawer. The DrawerClosed handler then compares that code with
 * lastMenuItemSelected and either replaces the frame, opens a web page or logs out. Shared state
 * lives in statics such as currentActivity, currentFragmentTitle and showingSaveButton, and in
 * Application fields such as userProfile and notifications, which the Home and Profile fragments
 * read and write. Home loads notifications on a background task and turns past meetings into
 * ended-meeting entries before listing them, while Profile edits are saved from the toolbar's save
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Graphics;
using Android.Net;

using DataClasses;
using Tools;
using static Tools.CommunitactionTools;
using static Tools.Database;
using System.Net;
using Newtonsoft.Json;
using Adapters;
using Newtonsoft.Json.Linq;
using Android.Util;
using System.Runtime;

namespace TaltaTra
{
    [Activity(Icon = "@drawable/cydaria_logo_round", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = true)]
    public partial class MainScreen : Activity
    {
        #region VARIABLES

        #region Elements

        /// <summary>
        /// Installed as the activity's action bar in OnCreate, so ActionBar and the options menu
        /// both refer to this toolbar.
        /// </summary>
        Android.Widget.Toolbar mToolbar;
        /// <summary>
        /// Ties the drawer to the action bar's home button; OnOptionsItemSelected forwards the home
        /// item to it, which opens or closes the drawer.
        /// </summary>
        MyActionBarDrawerToggle mDrawerToggle;
        public DrawerLayout _drawerLayout;
        public NavigationView mLeftDrawer;
        public static List<NotificationsData> homeNotificationsList;

        #endregion

        #region Vars

        /// <summary>
        /// Holds the string resource id of the screen being shown and is set on each fragment
        /// switch along with currentFragmentTitle.
        /// </summary>
        int currentFragment;
        string state;
        TextView nameView;
        TextView lastNameView;
        TextView emailView;
        ImageView imageView;
        /// <summary>
        /// Code of the fragment now in the frame. The DrawerClosed handler compares
        /// menuItemSelected with it, so choosing the item already shown does nothing.
        /// </summary>
        public int lastMenuItemSelected;
        /// <summary>
        /// Code of the latest drawer choice: 1 home, 2 profile, 3 agenda, 4 find, 5 map, 7 legal
        /// notice, 8 log out, 9 event, 10 contacts. It becomes 0 after Back returns to Home, and it
        /// starts at 0, so Back on a fresh launch moves the task to the background.
        /// </summary>
        public int menuItemSelected;
        /// <summary>
        /// Static so fragments that switch screens themselves, as Home's buttons do, can update it.
        /// The value it holds during OnCreate is also passed to the drawer toggle.
        /// </summary>
        public static int currentFragmentTitle;
        /// <summary>
        /// Captured in OnCreateOptionsMenu and replaced each time Android rebuilds the menu, for
        /// example after InvalidateOptionsMenu.
        /// </summary>
        public static IMenu actionBarMenu;
        /// <summary>
        /// Set only when Profile is opened from the drawer. The save menu item and saveProfile
        /// reach the profile fragment through this field.
        /// </summary>
        Profile profileClass;

        public static int selectedArena;

        /// <summary>
        /// Assigned to this activity in OnCreate and never cleared in the code shown.
        /// </summary>
        public static Context mainScreenCurrentContext;

        #endregion

        #region Classes

        /// <summary>
        /// Set in OnResume and cleared in OnDestroy, so it is null between OnDestroy and the next
        /// OnResume. Home's shortcut buttons write this activity's selection codes through it.
        /// </summary>
        public static MainScreen currentActivity;

        #endregion

        #region Progress Dialog

        /// <summary>
        /// Non-cancelable indeterminate spinner built in OnCreate; it is public so other classes
        /// can show or hide it.
        /// </summary>
        public Android.App.ProgressDialog ProgressDialog;

        #endregion


        #endregion

        #region GET & SET

        /// <summary>
        /// Reads and writes Application.userProfile directly, so the drawer header, the Profile
        /// fragment and the save path all work on the same shared value.
        /// </summary>
        UserProfile UserProfile
        {
            get
            {
                return Application.userProfile;
            }
            set
            {
                Application.userProfile = value;
            }
        }
        protected Android.Support.Design.Widget.Snackbar DeveloperSnackbar
        {
            get
            {
                return Application.DeveloperSnackBar;
            }
        }

        #endregion

        #region CLASS BASE FUNCIONALITY

        /// <summary>
        /// Setup order matters: the layout must be set before any FindViewById, the toolbar must be
        /// installed before ActionBar is touched, and the DrawerClosed handler is attached before
        /// the first Home fragment and the header are filled.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            #region Loading Dialog Create

            // The dialog is created here, but no shown code opens it.
            ProgressDialog = new Android.App.ProgressDialog(this);
            ProgressDialog.Indeterminate = true;
            ProgressDialog.SetProgressStyle(Android.App.ProgressDialogStyle.Spinner);
            ProgressDialog.SetCancelable(false);

            #endregion

            // The FindViewById calls that follow look up views in this layout, so this call must
            // come first.
            SetContentView(Resource.Layout.activity_main_screen);

            // Lets the window draw the backgrounds of the status and navigation bars.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.AddFlags(WindowManagerFlags.HardwareAccelerated);

            mToolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.ContentScreenToolbar);
            // The ActionBar calls further down operate on this toolbar, so it must be installed
            // before them.
            SetActionBar(mToolbar);

            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            mLeftDrawer = FindViewById<NavigationView>(Resource.Id.leftDrawer);

            // Draws the whole content view into a hardware layer.
            Window.FindViewById(Android.Resource.Id.Content).SetLayerType(LayerType.Hardware, null);

            mainScreenCurrentContext = this;
            currentFragment = Resource.String.home;
            state = "available";
            currentFragmentTitle = Resource.String.home;

            mLeftDrawer.NavigationItemSelected += NavigationView_NavigationItemSelected;

            // currentFragmentTitle is still the home string here, so the toggle receives that
            // resource id.
            mDrawerToggle = new MyActionBarDrawerToggle(this, _drawerLayout, Resource.String.open, currentFragmentTitle);
            _drawerLayout.AddDrawerListener(mDrawerToggle);
            ActionBar.SetHomeButtonEnabled(true);
            ActionBar.SetDisplayShowTitleEnabled(true);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Aligns the toggle's indicator with the drawer's current open or closed state once
            // setup is complete.
            mDrawerToggle.SyncState();

            // Fragment switches happen here, only after the drawer has fully closed, not when the
            // item is tapped. A code that no case lists, such as 0, leaves the frame unchanged.
            _drawerLayout.DrawerClosed += (object s, DrawerLayout.DrawerClosedEventArgs e) =>
            {
                // A transaction is begun on every close, even when no case commits it; a
                // transaction that is never committed has no effect.
                Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction();

                switch (menuItemSelected)
                {
                    //HOME
                    case 1:
                        // Example: Profile is shown (last is 2) and the user picks Profile again;
                        // 2 == 2, so the existing fragment and its on-screen state are kept.
                        if (menuItemSelected != lastMenuItemSelected)
                        {
                            // A new Home is created each time, and its OnCreateView starts a fresh
                            // notification load.
                            ft.Replace(Resource.Id.frameLayout, new Home());
                            ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                            ft.Commit();
                            currentFragment = Resource.String.home;
                            lastMenuItemSelected = menuItemSelected;
                            currentFragmentTitle = Resource.String.home;
                        }
                        break;


                    //PROFILE
                    case 2:
                        if (menuItemSelected != lastMenuItemSelected)
                        {
                            // Kept in profileClass so the toolbar's save item and saveProfile can
                            // reach this instance.
                            profileClass = new Profile(UserProfile, this);
                            ft.Replace(Resource.Id.frameLayout, profileClass);
                            ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                            ft.Commit();
                            currentFragment = Resource.String.profile;
                            lastMenuItemSelected = menuItemSelected;
                            currentFragmentTitle = Resource.String.profile;
                        }
                        break;


                    //AGENDA
                    case 3:
                        if (menuItemSelected != lastMenuItemSelected)
                        {
                            ft.Replace(Resource.Id.frameLayout, new Agenda());
                            ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                            ft.Commit();
                            currentFragment = Resource.String.agenda;
                            lastMenuItemSelected = menuItemSelected;
                            currentFragmentTitle = Resource.String.agenda;
                        }
                        break;


                    //FIND
                    case 4:
                        if (menuItemSelected != lastMenuItemSelected)
                        {
                            ft.Replace(Resource.Id.frameLayout, new Find());
                            ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                            ft.Commit();
                            currentFragment = Resource.String.find;
                            lastMenuItemSelected = menuItemSelected;
                            currentFragmentTitle = Resource.String.find;
                        }
                        break;


                    //MAP
                    case 5:
                        if (menuItemSelected != lastMenuItemSelected)
                        {
                            ft.Replace(Resource.Id.frameLayout, new Map());
                            ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                            ft.Commit();
                            currentFragment = Resource.String.map;
                            lastMenuItemSelected = menuItemSelected;
                            currentFragmentTitle = Resource.String.map;
                        }
                        break;

                    //LEGAL NOTICE      
                    case 7:
                        // Opens a fixed web page through an ACTION_VIEW intent; the frame is not
                        // replaced.
                        Android.Net.Uri webpage = Android.Net.Uri.Parse("https://www.eventnetworking.example/#legal");
                        Intent webIntent = new Intent(Intent.ActionView, webpage);
                        StartActivity(webIntent);
                        // Restoring the previous code keeps menuItemSelected matched to the
                        // fragment still on screen, so Back and later drawer choices compare
                        // against it.
                        menuItemSelected = lastMenuItemSelected;
                        break;

                    //LOG OUT
                    case 8:
                        // Clears the shared Application data, then deletes the auto-login table.
                        // Any exception from that deletion is swallowed, so logout still goes on
                        // to start MainActivity.
                        Application.ResetAllData();
                        try
                        {
                            AutoLoginDB.DeleteTableAutologin();
                        }
                        catch { }
                        // lastMenuItemSelected is left unchanged here.
                        Intent intent1 = new Intent(this, typeof(MainActivity));
                        StartActivity(intent1);
                        break;

                    //EVENT
                    case 9:
                        if (menuItemSelected != lastMenuItemSelected)
                        {
                            ft.Replace(Resource.Id.frameLayout, new Event());
                            ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                            ft.Commit();
                            currentFragment = Resource.String.event_;
                            lastMenuItemSelected = menuItemSelected;
                            currentFragmentTitle = Resource.String.event_;
                        }
                        break;

                    //CONTACTS
                    case 10:
                        if (menuItemSelected != lastMenuItemSelected)
                        {
                            // Contacts is the only fragment in this switch that receives this
                            // activity as a constructor argument.
                            ft.Replace(Resource.Id.frameLayout, new Contacts(this));
                            ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                            ft.Commit();
                            currentFragment = Resource.String.contacts;
                            lastMenuItemSelected = menuItemSelected;
                            currentFragmentTitle = Resource.String.contacts;
                        }
                        break;
                }
            };

            // First fragment home

            Android.App.FragmentTransaction first_t = FragmentManager.BeginTransaction();
            // Home is shown at creation without going through the drawer, so both selection codes
            // stay 0 and this transaction uses the fade_in_finish animation.
            first_t.Replace(Resource.Id.frameLayout, new Home());
            first_t.SetCustomAnimations(Resource.Animation.fade_in_finish, Resource.Animation.fade_out);
            first_t.Commit();

            // Inicializamos variables con los datos del usuario
            View hView = mLeftDrawer.GetHeaderView(0);
            imageView = hView.FindViewById<ImageView>(Resource.Id.profile_image);
            // imageUrl holds base64-encoded image bytes, not a link. Null or empty keeps the
            // layout's default image, and a string that is not valid base64 makes
            // Convert.FromBase64String throw FormatException.
            if(UserProfile.imageUrl != null && UserProfile.imageUrl != "")
            {
                Byte[] bitmapData = Convert.FromBase64String(UserProfile.imageUrl);

                // BitmapFactory.DecodeByteArray returns null when the bytes are not a decodable
                // image, and SetImageBitmap(null) then clears the view.
                Bitmap bitmap = BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length);

                imageView.SetImageBitmap(bitmap);
            }

            nameView = hView.FindViewById<TextView>(Resource.Id.name);
            lastNameView = hView.FindViewById<TextView>(Resource.Id.lastName);
            emailView = hView.FindViewById<TextView>(Resource.Id.email);

            // The header is filled from the shared profile; after a save, OnOptionsItemSelected
            // refreshes the name fields but not the email.
            nameView.Text = UserProfile.name;
            lastNameView.Text = UserProfile.lastName;
            emailView.Text = UserProfile.email;

            // marquee LR

            emailView.Selected = true;
        }

        /// <summary>
        /// Created when the activity object is constructed, before OnCreate runs.
        /// </summary>
        public Managers.CalendarManager calendarManager = new Managers.CalendarManager();

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clearing the static lets fragments see that no activity is live;
            // openCalendarFragment checks for this.
            currentActivity = null;
        }

        protected override void OnRestart()
        {
            base.OnRestart();


        }

        /// <summary>
        /// Runs on first display and on every return. It sets both Application.CurrentActivity and
        /// the static currentActivity, which OnCreate does not set.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Application.CurrentActivity = this;
            currentActivity = this;
        }

        /// <summary>
        /// Back works in two steps. Example: Agenda is shown (code 3); Back shows a new Home and
        /// sets both codes to 0; a second Back then calls MoveTaskToBack.
        /// </summary>
        public override void OnBackPressed()
        {
            if (menuItemSelected != 0)
            {
                // Checks the Home item in the drawer so the highlighted entry matches the fragment
                // being shown.
                mLeftDrawer.SetCheckedItem(Resource.Id.home);

                Android.App.FragmentTransaction first_t = FragmentManager.BeginTransaction();
                first_t.Replace(Resource.Id.frameLayout, new Home());
                first_t.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);
                first_t.Commit();

                // Both codes are set to 0 rather than 1, so picking Home from the drawer
                // afterwards (1 != 0) replaces Home with a fresh instance.
                menuItemSelected = 0;
                lastMenuItemSelected = 0;
                currentFragment = Resource.String.home;
                currentFragmentTitle = Resource.String.home;
            }
            else
            {
                // Moves the whole task behind other tasks without finishing this activity.
                MoveTaskToBack(true);
            }
        }

        #region OPTION BAR ITEMS

        /// <summary>
        /// No items are inflated here. The method stores the menu and returns true so Android
        /// displays it.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            actionBarMenu = menu;

            return true;
        }

        /// <summary>
        /// Cleared when the save item is used and when Profile's view is destroyed.
        /// </summary>
        public static bool showingSaveButton = false;

        public static AgendaData agendaData = new AgendaData();

        /// <summary>
        /// The drawer toggle handles the home button; the save item pushes pending Profile edits
        /// and starts the save. All other items fall through to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Passing the home item to the toggle opens or closes the drawer.
                    mDrawerToggle.OnOptionsItemSelected(item);
                    return true;
                case Resource.Id.save_layout:
                    // Makes Android call OnCreateOptionsMenu again, which replaces actionBarMenu.
                    InvalidateOptionsMenu();
                    showingSaveButton = false;
                    if (profileClass != null) {
                        // PerformClick runs the Click handlers of the edit button pressed last,
                        // before the save starts.
                        if (profileClass.lastEditButtonsPushed != null)
                            profileClass.lastEditButtonsPushed.PerformClick();
                    }
                    // Runs on the thread pool and is not awaited. The header updates below read
                    // UserProfile immediately, so they show its current contents, not any server
                    // reply.
                    Task.Run(() => saveProfile());

                    if (UserProfile.imageUrl != null && UserProfile.imageUrl != "")
                    {
                        Byte[] bitmapData = Convert.FromBase64String(UserProfile.imageUrl);

                        Bitmap bitmap = BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length);

                        imageView.SetImageBitmap(bitmap);
                    }

                    // Only the name and last name are refreshed; the email text stays as it was
                    // set in OnCreate.
                    nameView.Text = UserProfile.name;
                    lastNameView.Text = UserProfile.lastName;

                    return true;

            }
            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #endregion

        #region METHODS

        /// <summary>
        /// Only records the choice as a numeric code; the swap itself happens in the DrawerClosed
        /// handler. An id not listed here leaves menuItemSelected as it was.
        /// </summary>
        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            switch (e.MenuItem.ItemId)
            {
                //HOME
                case Resource.Id.home:
                    menuItemSelected = 1;
                    break;


                //PROFILE
                case Resource.Id.profile:
                    menuItemSelected = 2;
                    break;


                //AGENDA
                case Resource.Id.Agenda:
                    menuItemSelected = 3;
                    break;


                //FIND
                case Resource.Id.find:
                    menuItemSelected = 4;
                    break;


                //MAP
                case Resource.Id.map:
                    menuItemSelected = 5;
                    break;


                //LEGAL NOTICE             
                case Resource.Id.legalNotice:
                    menuItemSelected = 7;
                    break;


                //LOG OUT
                case Resource.Id.logout:
                    menuItemSelected = 8;
                    break;


                //EVENT
                case Resource.Id.myEvent:
                    menuItemSelected = 9;


                    break;

                case Resource.Id.contacts:
                    menuItemSelected = 10;

                    break;
            }
            // Closing the drawers raises DrawerClosed, which acts on the code just stored.
            _drawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Downloads synchronously with WebClient.DownloadData, so the calling thread blocks until
        /// the data arrives. Network errors throw out of the method as WebException. An empty
        /// response, or bytes that cannot be decoded, yields null.
        /// </summary>
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            using (var webClient = new WebClient())
            {
                var imageBytes = webClient.DownloadData(url);
                if (imageBytes != null && imageBytes.Length > 0)
                {
                    imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                }
            }
            return imageBitmap;
        }

        /// <summary>
        /// Lets Task.Run await Profile.SaveProfile. profileClass is non-null only after Profile was
        /// opened from the drawer; otherwise the NullReferenceException is captured in the returned
        /// task.
        /// </summary>
        private async Task saveProfile()
        {
           await profileClass.SaveProfile();
        }

        #endregion
    }


    #region HOME

    public partial class MainScreen
    {
        /// <summary>
        /// Home screen: shows the event image and title, three shortcut buttons, and a
        /// notifications list filled asynchronously after the view is returned.
        /// </summary>
        public class Home : Android.App.Fragment
        {
            static public bool actualized = true;

            #region ELEMENTS

            private ImageButton button_taltatra;
            private ImageButton calendarButton;
            private ImageButton mapButton;
            private ListView notificationsListView;
            NotificationsAdapter adapter;
            List<NotificationsData> notificationsListData;

            #endregion

            #region VARIABLES

            /// <summary>
            /// Holds the inflated view that OnCreateView returns; InstantiateVariables replaces it.
            /// </summary>
            View home;
            /// <summary>
            /// The inflater, container and bundle are kept so InstantiateVariables can inflate with
            /// them.
            /// </summary>
            LayoutInflater inflater;
            ViewGroup container;
            Bundle bundle;

            /// <summary>
            /// Read-only view of the shared Application.userProfile.
            /// </summary>
            UserProfile UserProfile
            {
                get
                {
                    return Application.userProfile;
                }
            }

            /// <summary>
            /// Read-only view of the shared Application.eventInfo, whose image and name fill the
            /// header.
            /// </summary>
            EventInfo EventInfo
            {
                get
                {
                    return Application.eventInfo;
                }
            }

            private ImageView eventImage;
            private TextView eventTitle;

            #endregion

            #region CLASS BASE FUNCIONALITY

            public override Android.Views.View OnCreateView(Android.Views.LayoutInflater _inflater, Android.Views.ViewGroup _container, Android.OS.Bundle _bundle)
            {
                inflater = _inflater;
                container = _container;
                bundle = _bundle;

                // InstantiateVariables inflates the layout again and assigns the result to home,
                // so the view returned at the end is that second one, whose children the fields
                // point to.
                home = inflater.Inflate(Resource.Layout.fragment_home, container, false);

                InstantiateVariables();

                // Registers this fragment as current in Application and in both statics, so other
                // code can reach this instance.
                Application.CurrentFragment = this;

                thisFragment = this;

                homeInstance = this;

                button_taltatra.Click += new EventHandler(openFindFragment);
                calendarButton.Click += new EventHandler(openCalendarFragment);
                mapButton.Click += new EventHandler(openMapFragment);

                // Fire-and-forget: the view is returned before the data arrives, and the list is
                // bound later on the UI thread.
                Task.Run(() => LoadNotificationsData());


                return home;
            }

            /// <summary>
            /// Clears homeInstance and Application.CurrentFragment; thisFragment keeps its
            /// reference.
            /// </summary>
            public override void OnDestroy()
            {
                base.OnDestroy();
                homeInstance = null;
                Application.CurrentFragment = null;
            }

            public override void OnResume()
            {
                base.OnResume();
            }

            #endregion



            public static Home homeInstance;

            public static NotificationsData selectedNotification;

            public static Fragment thisFragment;

            #region NOTIFICATIONS

            /// <summary>
            /// Fetches the stored notifications, uses the server list if one exists and otherwise
            /// uploads the local list, then stores the returned token. On the UI thread it turns
            /// past meetings into ended-meeting entries and binds a reversed copy to the list view.
            /// </summary>
            public async Task LoadNotificationsData()
            {

                // The user's email is passed twice along with the session token, and the response
                // comes back as JSON text.
                string retrievedNotificationsString = await ServerConnection.ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);

                // notificationsData inside this response is itself a JSON string and is
                // deserialized a second time below.
                RetrievedNotificationsData retrievedNotificationsData = JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedNotificationsString);

                // An empty string, the literal text "null" and null all mean the server has no
                // stored list. In that case the local Application.notifications is uploaded and
                // kept.
                if (retrievedNotificationsData.notificationsData != "" && retrievedNotificationsData.notificationsData != "null" && retrievedNotificationsData.notificationsData != null)
                {
                    Application.notifications = JsonConvert.DeserializeObject<List<NotificationsData>>(retrievedNotificationsData.notificationsData);
                }
                else
                {
                    // This upload uses the tokenNotifications held before this call; the token
                    // from the response is stored only afterwards.
                    await ServerConnection.UserFunctions.UploadNotificationsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenNotifications, JsonConvert.SerializeObject(Application.notifications));
                }
                // Stored whichever branch ran above.
                Application.userProfile.tokenNotifications = retrievedNotificationsData.tokenNotifications;

                // Activity is null if the fragment was detached before the server answered; the
                // list is then not shown.
                Activity?.RunOnUiThread(() =>
                {
                    // Time of day only, in hours, minutes and seconds, for comparison with a
                    // same-day meeting's timeTo.
                    TimeSpan now = new TimeSpan(DateTime.Now.ToLocalTime().Hour, DateTime.Now.ToLocalTime().Minute, DateTime.Now.ToLocalTime().Second);

                    // Entries are replaced by index inside the loop; doing that inside a foreach
                    // over a List<T> would throw InvalidOperationException.
                    for (int i = 0; i < Application.notifications.Count; ++i)
                    {
                        // Only "Meeting_someone" entries with a selectedCell are checked.
                        // Converted "Meeting_end" entries are skipped, so running the load again
                        // does not convert them twice.
                        if (Application.notifications[i].message == "Meeting_someone")
                        {
                            if (Application.notifications[i].selectedCell != null)
                            {
                                int month = DateTime.Now.ToLocalTime().Month;
                                // A meeting counts as past when its month is earlier than the
                                // current month, and never in a later month. In the current month,
                                // the agenda day number is compared with today. On the same day,
                                // the meeting ends when timeTo <= now. For example, at 14:30 on
                                // day 12, a meeting on day 12 ending at 14:00 becomes
                                // "Meeting_end". Years are never compared, so a meeting in
                                // December is not seen as past in January.
                                if (Application.notifications[i].selectedCell.retrievedMonth == month)
                                {


                                    int today = DateTime.Now.ToLocalTime().Day;
                                    // The notification's day field indexes eventAgenda.dayData,
                                    // and dayNumber is compared with today's day of the month.
                                    // Example: today is 12; a dayNumber of 12 goes on to the time
                                    // check, while a dayNumber of 11 is converted whatever the
                                    // time.
                                    if (Application.agendaData.eventAgenda.dayData[Application.notifications[i].day].dayNumber >= today)
                                    {
                                        if (Application.agendaData.eventAgenda.dayData[Application.notifications[i].day].dayNumber == today)
                                        {
                                            if (Application.notifications[i].selectedCell.timeTo <= now)
                                            {
                                                NotificationsData old = Application.notifications[i];
                                                // The replacement keeps timePosted, takes its sender
                                                // from the meeting's waitingForUser, and gets an
                                                // empty CalendarEvent in place of the old slot.
                                                NotificationsData diffNotification = new NotificationsData()
                                                {
                                                    title = "Meeting with " + old.nameAndLastNameOfTheOtherGuy + " has ended",
                                                    subTitle = "Tap to share your contact data",
                                                    timePosted = old.timePosted,
                                                    sender = old.selectedCell.waitingForUser,
                                                    message = "Meeting_end",
                                                    selectedCell = new AgendaData.DayData.CalendarEvent(),
                                                };
                                                Application.notifications[i] = diffNotification;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (Application.agendaData.eventAgenda.dayData[Application.notifications[i].day].dayNumber < today)
                                        {
                                            // Writes the day index and today's day number to the
                                            // console output.
                                            System.Console.WriteLine(Application.notifications[i].day);
                                            System.Console.WriteLine(today);
                                            NotificationsData old = Application.notifications[i];
                                            NotificationsData diffNotification = new NotificationsData()
                                            {
                                                title = "Meeting with " + old.nameAndLastNameOfTheOtherGuy + " has ended",
                                                subTitle = "Tap to share your contact data",
                                                timePosted = old.timePosted,
                                                sender = old.selectedCell.waitingForUser,
                                                message = "Meeting_end",
                                                selectedCell = new AgendaData.DayData.CalendarEvent(),
                                            };

                                            Application.notifications[i] = diffNotification;
                                        }
                                    }
                                }
                                else
                                {
                                    // A meeting from an earlier month is converted without
                                    // checking the day or time; a later month is left unchanged.
                                    if (Application.notifications[i].selectedCell.retrievedMonth < month)
                                    {
                                        NotificationsData old = Application.notifications[i];
                                        NotificationsData diffNotification = new NotificationsData()
                                        {
                                            title = "Meeting with " + old.nameAndLastNameOfTheOtherGuy + " has ended",
                                            subTitle = "Tap to share your contact data",
                                            timePosted = old.timePosted,
                                            sender = old.selectedCell.waitingForUser,
                                            message = "Meeting_end",
                                            selectedCell = new AgendaData.DayData.CalendarEvent(),
                                        };

                                        Application.notifications[i] = diffNotification;
                                    }
                                }
                            }
                        }
                    }

                    // A copy, so Reverse does not reorder Application.notifications, which is
                    // uploaded as it is.
                    notificationsListData = new List<NotificationsData>(Application.notifications);

                    // Reverses the copy in place, so the entries stored last are listed first.
                    notificationsListData.Reverse();
                    // Each load builds a new adapter over the hosting activity rather than
                    // updating the previous one.
                    adapter = new NotificationsAdapter(Activity, notificationsListData);
                    notificationsListView.Adapter = adapter;
                });
            }

            #endregion

            #region UI ITEMS

            /// <summary>
            /// Inflates fragment_home again, binds every field to that new view and fills the event
            /// header. Called alone, it would replace home and its buttons without attaching the
            /// Click handlers again.
            /// </summary>
            public void InstantiateVariables()
            {
                home = inflater.Inflate(Resource.Layout.fragment_home, container, false);

                calendarButton = home.FindViewById<ImageButton>(Resource.Id.calendarButton);
                mapButton = home.FindViewById<ImageButton>(Resource.Id.mapButton);
                notificationsListView = home.FindViewById<ListView>(Resource.Id.notificationsList);

                button_taltatra = home.FindViewById<ImageButton>(Resource.Id.taltatraButton);

                eventImage = home.FindViewById<ImageView>(Resource.Id.eventImage);
                eventTitle = home.FindViewById<TextView>(Resource.Id.eventTitle);

                // eventImage holds base64 text decoded by ImageTools; null or empty keeps the
                // layout's default picture.
                if (EventInfo.eventImage != "" && EventInfo.eventImage != null)
                {
                    eventImage.SetImageBitmap(ImageTools.Base64ToBitmap(EventInfo.eventImage));
                }

                eventTitle.Text = EventInfo.eventName;
            }

            #endregion

            #region BUTTONS FUNCIONALITY

            /// <summary>
            /// Shortcut buttons switch the frame outside the drawer, so each one also sets
            /// currentActivity's codes. Example: after the map button, both codes are 5, so
            /// choosing Map in the drawer finds 5 == 5 and does nothing, while Back returns to
            /// Home.
            /// </summary>
            private void openFindFragment(object s, EventArgs e)
            {
                Android.App.FragmentTransaction first_t = FragmentManager.BeginTransaction();
                first_t.Replace(Resource.Id.frameLayout, new TaltaTra.MainScreen.Find());
                first_t.SetCustomAnimations(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                first_t.Commit();

                currentActivity.menuItemSelected = 4;
                currentActivity.lastMenuItemSelected = 4;
                currentActivity.currentFragment = Resource.String.home;
                // The title is set from literal text, while currentFragmentTitle is set to a
                // resource id.
                Activity.Title = "Find Users";
                currentFragmentTitle = Resource.String.find;
            }

            private void openCalendarFragment(object s, EventArgs e)
            {
                Android.App.FragmentTransaction first_t = FragmentManager.BeginTransaction();
                first_t.Replace(Resource.Id.frameLayout, new TaltaTra.MainScreen.Agenda());
                first_t.SetCustomAnimations(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                first_t.Commit();

                // The codes are written only while an activity is registered in currentActivity.
                if (currentActivity != null)
                {
                    currentActivity.menuItemSelected = 3;
                    currentActivity.lastMenuItemSelected = 3;
                    currentActivity.currentFragment = Resource.String.agenda;
                }
                Activity.Title = "Agenda";
                currentFragmentTitle = Resource.String.agenda;
            }

            private void openMapFragment(object s, EventArgs e)
            {
                Android.App.FragmentTransaction first_t = FragmentManager.BeginTransaction();
                first_t.Replace(Resource.Id.frameLayout, new TaltaTra.MainScreen.Map());
                first_t.SetCustomAnimations(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
                first_t.Commit();

                currentActivity.menuItemSelected = 5;
                currentActivity.lastMenuItemSelected = 5;
                currentActivity.currentFragment = Resource.String.map;
                Activity.Title = "Interactive Map";
                currentFragmentTitle = Resource.String.map;
            }

            #endregion
        }
    }

    #endregion

    #region PROFILE

    public partial class MainScreen
    {
        public partial class Profile : Fragment
        {
            #region ELEMENTS
            #region TEXTVIEW SHOW

            ImageView image_layout;
            Android.Net.Uri newImageUri;
            Context context;

            TextView professionView;
            TextView professionPlaceView;
            TextView professionSince;
            TextView skill_1View;
            TextView skill_2View;
            TextView skill_3View;
            TextView skill_4View;
            TextView nameView;
            TextView lastNameView;
            TextView emailView;

            TextView nationality_1View;
            TextView nationality_2View;
            TextView language_1View;
            TextView language_2View;
            TextView language_3View;
            TextView language_4View;

            TextView acExpName_1View;
            TextView acExpPlace_1View;
            TextView acExpTimeFrom_1View;
            TextView acExpTimeTo_1View;
            TextView acExpName_2View;
            TextView acExpPlace_2View;
            TextView acExpTimeFrom_2View;
            TextView acExpTimeTo_2View;
            TextView acExpName_3View;
            TextView acExpPlace_3View;
            TextView acExpTimeFrom_3View;
            TextView acExpTimeTo_3View;

            TextView wExpName_1View;
            TextView wExpPlace_1View;
            TextView wExpTimeFrom_1View;
            TextView wExpTimeTo_1View;
            TextView wExpName_2View;
            TextView wExpPlace_2View;
            TextView wExpTimeFrom_2View;
            TextView wExpTimeTo_2View;
            TextView wExpName_3View;
            TextView wExpPlace_3View;
            TextView wExpTimeFrom_3View;
            TextView wExpTimeTo_3View;

            TextView achievement1_View;
            TextView achievement2_View;
            TextView achievement3_View;
            TextView achievement4_View;
            #endregion

            LinearLayout professionLayout;
            LinearLayout workExperienceLayout;
            LinearLayout wExp_1Layout;
            LinearLayout wExp_2Layout;
            LinearLayout wExp_3Layout;
            LinearLayout academicExperienceLayout;
            LinearLayout acExp_1Layout;
            LinearLayout acExp_2Layout;
            LinearLayout acExp_3Layout;
            LinearLayout languagesLayout;
            LinearLayout achievementsLayout;
            LinearLayout skillsLayout;

            #region BUTTONS
            ImageButton button_Edit_Basic_Info;
            ImageButton button_Edit_Profession;
            ImageButton button_Edit_Work_Experience;
            ImageButton button_Edit_Academic_Experience;
            ImageButton button_Edit_Languages;
            ImageButton button_Edit_Achievements;
            ImageButton button_Edit_Skills;

            LinearLayout editNationality_layout;

            LinearLayout editProfession_layout;
            LinearLayout editWorkExperience_layot;
            LinearLayout editAcademicExperience_layout;
            LinearLayout editLanguages_layout;
            LinearLayout editAchievements_layout;
            LinearLayout editSkills_layout;

            LinearLayout changeImageButton;

            LinearLayout changePasswordButton;

            #endregion

            #region TEXTVIEW EDIT

            //Basic Info Edit

            TextInputLayout editName_view;
            TextInputLayout editSecondName_view;
            TextInputLayout editNationality_1_view;
            TextInputLayout editNationality2_view;

            EditText editName_text;
            EditText editSecondName_text;
            EditText editNationality1_text;
            EditText editNationality2_text;

            EditText editProfessionName_text;
            EditText editProfessionPlace_text;
            EditText editProfessionSince_text;

            EditText editWEName1_text;
            EditText editWEPlace1_text;
            EditText editWEFrom1_text;
            EditText editWETo1_text;
            EditText editWEName2_text;
            EditText editWEPlace2_text;
            EditText editWEFrom2_text;
            EditText editWETo2_text;
            EditText editWEName3_text;
            EditText editWEPlace3_text;
            EditText editWEFrom3_text;
            EditText editWETo3_text;

            EditText editAEName1_text;
            EditText editAEPlace1_text;
            EditText editAEFrom1_text;
            EditText editAETo1_text;
            EditText editAEName2_text;
            EditText editAEPlace2_text;
            EditText editAEFrom2_text;
            EditText editAETo2_text;
            EditText editAEName3_text;
            EditText editAEPlace3_text;
            EditText editAEFrom3_text;
            EditText editAETo3_text;

            EditText editLanguage1_text;
            EditText editLanguage2_text;
            EditText editLanguage3_text;
            EditText editLanguage4_text;

            EditText editAchievement1_text;
            EditText editAchievement2_text;
            EditText editAchievement3_text;
            EditText editAchievement4_text;

            EditText editSkill1_text;
            EditText editSkill2_text;
            EditText editSkill3_text;
            EditText editSkill4_text;


            #endregion

            #endregion

            #region VARIABLES

            /// <summary>
            /// The profile passed to the constructor; MainScreen passes Application.userProfile.
            /// </summary>
            DataClasses.UserProfile userProfile;
            /// <summary>
            /// Public so MainScreen's save item can click it before saving; it is skipped there
            /// when null.
            /// </summary>
            public ImageButton lastEditButtonsPushed;
            /// <summary>
            /// Set to userProfile in OnCreateView and on every resume, and passed to the
            /// change-password dialog.
            /// </summary>
            public DataClasses.UserProfile preSavedEditedProfile;
            private int lastInfoEdited = 0;

            #endregion

            #region CLASSES

            /// <summary>
            /// Points at the Profile whose view was created most recently.
            /// </summary>
            public static Profile profileClass;

            #endregion

            #region PROGRESS DIALOG

            /// <summary>
            /// Built in OnCreateView as a non-cancelable spinner using the fragment's Context.
            /// </summary>
            Android.App.ProgressDialog ProgressDialog { get; set; }

            #endregion

            #region GET & SET

            private Android.Support.Design.Widget.Snackbar UserSnackbar
            {
                get
                {
                    return Application.UserSnackBar;
                }
            }

            #endregion

            #region CLASS BASE FUNCIONALITY

            /// <summary>
            /// MainScreen passes the shared user profile and itself as the context.
            /// </summary>
            public Profile(DataClasses.UserProfile _userProfile, Context _context)
            {
                this.userProfile = _userProfile;
                this.context = _context;
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
            {
                View v = inflater.Inflate(Resource.Layout.fragment_profile, container, false);
                // Set before the views are bound, so other code can reach this instance through
                // the static.
                profileClass = this;

                InstanciateVariables(v);

                changeImageButton = v.FindViewById<LinearLayout>(Resource.Id.imageHexagonLayout);

                Application.CurrentFragment = this;

                #region Loading Dialog Create

                ProgressDialog = new Android.App.ProgressDialog(this.Context);
                ProgressDialog.Indeterminate = true;
                ProgressDialog.SetProgressStyle(Android.App.ProgressDialogStyle.Spinner);
                ProgressDialog.SetCancelable(false);

                #endregion

                // preSavedEditedProfile is set from userProfile before UpdateInfo("") fills the
                // views.
                preSavedEditedProfile = userProfile;
                InstanciateVariables(v);
                UpdateInfo("");
                
                #region BUTTON ACTIONS

                button_Edit_Basic_Info.Click += RotateBasicInfo;
                button_Edit_Profession.Click += RotateProfession;
                button_Edit_Work_Experience.Click += RotateWorkExperience;
                button_Edit_Academic_Experience.Click += RotateAcademicExperience;
                button_Edit_Languages.Click += RotateLanguages;
                button_Edit_Achievements.Click += RotateAchievements;
                button_Edit_Skills.Click += RotateSkills;

                // Asks for any image through ACTION_GET_CONTENT wrapped in a chooser; Android
                // returns the result to OnActivityResult with request code 0.
                changeImageButton.Click += (object sender, EventArgs e) =>
                {
                    Intent intent = new Intent();
                    intent.SetType("image/*");
                    intent.SetAction(Intent.ActionGetContent);
                    StartActivityForResult(Intent.CreateChooser(intent, "Select photo"), 0);
                };

                changePasswordButton.Click += (object sender, EventArgs e) =>
                {
                    // Opens the password dialog with the hosting activity and the working profile,
                    // under a fixed tag.
                    DialogFragment newFragment = new CustomDialogFragment(Activity, preSavedEditedProfile);
                    newFragment.Show(FragmentManager, "401010");
                };

                #endregion

                return v;
            }

            /// <summary>
            /// On every resume, preSavedEditedProfile is pointed back at userProfile and the views
            /// are redrawn through UpdateInfo.
            /// </summary>
            public override void OnResume()
            {
                base.OnResume();
                preSavedEditedProfile = userProfile;
                UpdateInfo("");
            }

            /// <summary>
            /// Clears the static save flag and has the activity rebuild its options menu through
            /// OnCreateOptionsMenu once the profile view is gone.
            /// </summary>
            public override void OnDestroyView()
            {
                base.OnDestroyView();

                showingSaveButton = false;
                Activity.InvalidateOptionsMenu();
            }

            #endregion
        }
    }

    #endregion

}
