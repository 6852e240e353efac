/*
 * Runs the app's login screen and the whole sign-in sequence that follows it. On creation it first
 * tries a stored email and password through AutoLogIn, then wires the form, the developer switch,
 * the password-restore dialog and the register button; a manual submit goes through LogIn. Both
 * login methods repeat one sequence on a worker thread: get a session token, refresh the user
 * profile, sync notifications, start requests whose callbacks fill shared Application state and
 * set LoadingStates flags, await the event info, renew the Firebase instance token, then open
 * SplashEventImage. They share the static ProgressDialog and marshal every dialog update through
 * RunOnUiThread. The nested dialog fragment posts an email to a password-restore endpoint and,
 * once destroyed, shows an alert chosen by the server's reply.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using DataClasses;
using Tools;
using static Tools.Database;
using Android.Content;
using System;
using System.Threading.Tasks;
using System.IO;
using Android.Views;
using View = Android.Views.View;
using Android.Graphics.Drawables;
using Android.Graphics;
using static Tools.CommunitactionTools.ServerConnection;
using Android.Support.Design.Widget;
using Firebase.Iid;
using Android.Net;
using Android.Text;
using System.Net.Http;
using System.Collections.Generic;
using Android.Util;
using TaltaTra.Sripts.COMM.ServerComm.ContactsData;
using TaltaTra.Sripts.COMM.ServerComm.EventAgendaData;
using TaltaTra.Sripts.COMM.ServerComm.EventMapData;
using TaltaTra.Sripts.COMM.ServerComm.UserAgendaData;
using TaltaTra.Sripts.COMM.ServerComm.EventUsersData;
using TaltaTra.Sripts.COMM.ServerComm.EventInfoData;
using Newtonsoft.Json;

namespace TaltaTra
{
    /// <summary>
    /// MainLauncher makes this the activity the launcher opens, so the auto-login attempt in
    /// OnCreate runs on every cold start; the screen is locked to portrait.
    /// </summary>
    [Activity(Label = "TaltaTra", MainLauncher = true, Icon = "@drawable/cydaria_logo_round", ScreenOrientation = ScreenOrientation.Portrait, Theme = ("@style/AppTheme"), HardwareAccelerated = true)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// user and pass are also read from the worker task inside LogIn, so their Text values are
        /// taken as they stand when that task reaches each read.
        /// </summary>
        private EditText user, pass;
        private TextView mSubmit, restorePasswordLink;
        private Button registerButton;
        private Switch activityToastSwitch;
        /// <summary>
        /// Forwards to Application.userProfile, so assigning here replaces the profile object
        /// everyone else reads; the login code uses both this property and Application.userProfile
        /// directly and both name the same object.
        /// </summary>
        private UserProfile UserProfile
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
        /// <summary>
        /// Read-only access to the app-wide snackbar used for messages meant for the user.
        /// </summary>
        private Snackbar UserSnackbar
        {
            get
            {
                return Application.UserSnackBar;
            }

        }
        /// <summary>
        /// Read-only access to the app-wide snackbar used for developer messages, shown only when
        /// the activityToasts developer option is on.
        /// </summary>
        private Snackbar DeveloperSnackbar
        {
            get
            {
                return Application.DeveloperSnackBar;
            }

        }
        /// <summary>
        /// Static so LogIn and AutoLogIn share one instance; OnCreate builds a new one each time,
        /// bound to the current activity.
        /// </summary>
        private static ProgressDialog ProgressDialog { get; set; }
        protected override void OnCreate(Bundle bundle)
        {
            // Registered before the auto-login task is queued, so anything that reads
            // Application.CurrentActivity during that task sees this instance.
            Application.CurrentActivity = this;
            // AutoLogIn only queues its work and returns at once, so the layout below is always
            // built; any exception from loading the stored credentials is swallowed and the manual
            // form is the fallback.
            try
            {
                var autoLogInData = AutoLoginDB.LoadAutoLogin();
                AutoLogIn(autoLogInData);
            }
            catch { }
            SetContentView(Resource.Layout.activity_login);

            // Lets the window draw behind the system bars using the theme's bar colours.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Android.Widget.Toolbar toolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.main_toolbar_view);
            mSubmit = FindViewById<TextView>(Resource.Id.button_login);
            restorePasswordLink = FindViewById<TextView>(Resource.Id.restorePasswordButton);
            activityToastSwitch = FindViewById<Switch>(Resource.Id.activityToastSwitch);
            registerButton = FindViewById<Button>(Resource.Id.registerButton);
            // Starts the switch from the current option value so the first toggle flips the real
            // state.
            activityToastSwitch.Checked = Application.DeveloperOptions.activityToasts;
            // Captured by the Enter handler below; after the first Enter submit it stays false for
            // the life of this activity instance, while clicks on mSubmit never consult it.
            bool canSummit = true;

            ProgressDialog = null;
            // Indeterminate spinner that cannot be cancelled by the user, so it stays up until one
            // of the login paths calls Hide.
            ProgressDialog = new ProgressDialog(this);
            ProgressDialog.Indeterminate = true;
            ProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

            ProgressDialog.SetCancelable(false);

            // Flags 0 asks for no extra package data; only VersionName is shown in the version
            // label.
            PackageInfo packageInfo = this.PackageManager.GetPackageInfo(this.PackageName, 0);
            string version = packageInfo.VersionName;

            TextView appVersion = FindViewById<TextView>(Resource.Id.versionTextView);
            appVersion.Text = version;
            base.OnCreate(bundle);
            user = (EditText)FindViewById(Resource.Id.username);
            pass = (EditText)FindViewById(Resource.Id.password);
            // Handled = false lets every key, Enter included, keep its normal effect on the field;
            // Enter also raises mSubmit's Click, which calls LogIn.
            pass.KeyPress += (s, e) =>
            {
                e.Handled = false;
                if (e.KeyCode == Keycode.Enter)
                {
                    if (canSummit)
                    {
                        mSubmit.PerformClick();
                        canSummit = false;
                    }
                }
            };
            // Flips the developer option and confirms it on the developer snackbar, printing On or
            // Of depending on the new value.
            activityToastSwitch.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs e)
           {
               Application.DeveloperOptions.activityToasts = e.IsChecked;
               DeveloperSnackbar.SetText(("ActivityToasts are " + (Application.DeveloperOptions.activityToasts ? "On" : "Of"))).Show();
           };

            mSubmit.Click += delegate (object sender, EventArgs e)
            {
                LogIn();
            };
            restorePasswordLink.Click += delegate (object sender, EventArgs e)
            {
                // The dialog receives this activity as its context for inflating its layout and
                // measuring the screen; the string is only the fragment manager tag.
                CustomDialogFragment restorePasswordDialogFragment = new CustomDialogFragment(this);
                restorePasswordDialogFragment.Show(FragmentManager, "Send ContactDialog");
            };
            registerButton.Click += RegisterButtonAction;

        }
        public override void OnBackPressed()
        {
            // FinishAffinity finishes this activity and the ones below it in the task with the
            // same affinity, so Back leaves the app instead of returning to an earlier screen.
            FinishAffinity();
        }
        private void RegisterButtonAction(object s, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(TaltaTra.Scripts.Activities.Register));
            this.StartActivity(intent);
        }

        /// <summary>
        /// True only when a stored record loads and its Email is non-empty; the password is not
        /// checked, and any exception while loading counts as false.
        /// </summary>
        private bool checkIfAutologin()
        {
            try
            {
                var autoLogInData = AutoLoginDB.LoadAutoLogin();
                if (autoLogInData.Email != "")
                    return true;
                else return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// The whole flow runs on a thread-pool task that nobody awaits, so the method returns at
        /// once and reports progress and results only through the progress dialog, the snackbars
        /// and the next activity.
        /// </summary>
        private void LogIn()
        {
            Task.Run(async () =>
            {
                // Both fields must be non-empty; otherwise no request is made and only the prompt
                // snackbar appears.
                if (user.Text != "" && pass.Text != "")
                {
                    RunOnUiThread(() =>
                    {
                        ProgressDialog.SetMessage("Connecting to server...");
                        ProgressDialog.Show();
                    });
                    try
                    {
                        // Any reply other than the literal failure marker is taken as the session
                        // token and stored on the profile below.
                        var responseFromLogin = await Tools.CommunitactionTools.ServerConnection.ServerFunctions.ConnectToServer(user.Text, pass.Text);
                        if (responseFromLogin != "failure")
                        {
                            RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Retrieving user profile data");
                            });
                            // The email and the new token are set on the current profile before
                            // the download so the request carries them along with the cached
                            // tokenProfile, which lets the server answer with the already-updated
                            // marker instead of a full profile.
                            UserProfile.email = user.Text;
                            UserProfile.tokenSession = responseFromLogin;

                            var responseFromUserProfileRetrieve = await UserFunctions.DownloadUserProfileData(UserProfile.email, UserProfile.tokenSession, UserProfile.tokenProfile);

                            // Any other reply is parsed as a complete profile that replaces the
                            // shared one; email and session token are written again so the new
                            // object holds this session's values whatever the JSON contained, and
                            // only then is it saved locally.
                            if (responseFromUserProfileRetrieve != "profile allready updated")
                            {
                                UserProfile = JsonConvert.DeserializeObject<UserProfile>(responseFromUserProfileRetrieve);
                                UserProfile.email = user.Text;
                                UserProfile.tokenSession = responseFromLogin;
                                Application.localDataBase.userProfileDatabase.SaveUserProfile();
                            }
                            else
                            {
                            }

                            RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Retrieving notifications");
                            });

                            // The user's email is passed both as the requester and as the target,
                            // so the reply holds this user's own notifications JSON and
                            // notifications token.
                            var retrievedNotificationsString = await ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                            var retrievedNotificationsData = JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedNotificationsString);
                            // Three forms count as no server data: empty, the text null and a real
                            // null. With any of them the local list is serialized and uploaded
                            // under the current tokenNotifications; otherwise the server list
                            // replaces Application.notifications.
                            if(retrievedNotificationsData.notificationsData!="" && retrievedNotificationsData.notificationsData != "null" && retrievedNotificationsData.notificationsData != null)
                            {
                                Application.notifications = JsonConvert.DeserializeObject<List<NotificationsData>>(retrievedNotificationsData.notificationsData);
                            }else
                            {
                                await UserFunctions.UploadNotificationsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenNotifications, JsonConvert.SerializeObject(Application.notifications));
                            }
                            // Runs after the possible upload, so that upload still uses the
                            // previous token and only afterwards is the server's token adopted.
                            Application.userProfile.tokenNotifications = retrievedNotificationsData.tokenNotifications;


                            Console.WriteLine("");

                            // Each request gets a token from a CancellationTokenSource that is
                            // never kept, so none of these requests can be cancelled from this
                            // method.
                            var contactsRequest = new GetContacts(this, new System.Threading.CancellationTokenSource().Token);
                            // Only non-empty values overwrite contacts or their token, yet
                            // ContactsLoaded is set in every case, so the flag records that a
                            // reply arrived, not that data exists.
                            contactsRequest.OnResponse += (GetContacts.Object response) =>
                            {
                                if (response.contactsData != null && response.contactsData != "")
                                    Application.contactsData = JsonConvert.DeserializeObject<List<ContactData>>(response.contactsData);
                                if (response.tokenContacts != null && response.tokenContacts != "")
                                    Application.userProfile.tokenContacts = response.tokenContacts;
                                Application.LoadingStates.ContactsLoaded = true;
                            };
                            // Start is not awaited, unlike the event-info request further down;
                            // completion of each of these requests is tracked only through its
                            // LoadingStates flag.
                            contactsRequest.Start();
                            Console.WriteLine("");

                            var eventAgendaRequest = new GetEventAgenda(this, new System.Threading.CancellationTokenSource().Token);
                            eventAgendaRequest.OnResponse += (AgendaData.EventAgenda response) =>
                            {

                                // The event agenda stored here is what the user-agenda callback
                                // reads when it has to build an empty personal agenda.
                                Application.agendaData.eventAgenda = response;
                                Application.LoadingStates.EventAgendaLoaded = true;
                            };
                            eventAgendaRequest.Start();
                            Console.WriteLine("");

                            var eventMapRequest = new GetEventMap(this, new System.Threading.CancellationTokenSource().Token);
                            eventMapRequest.OnResponse += (CompleteMapInfo response) =>
                            {
                                Application.mapInfo = response;
                                Application.LoadingStates.EventMapLoaded = true;
                            };
                            eventMapRequest.Start();
                            Console.WriteLine("");

                            var userAgendaRequest = new GetUserAgenda(this, new System.Threading.CancellationTokenSource().Token);
                            // A non-empty personal token or JSON replaces the stored values; if
                            // the personal agenda then has no days, one day is built per
                            // event-agenda day and the result is uploaded.
                            userAgendaRequest.OnResponse += (RetrievedUserAgenda response) =>
                            {
                                RetrievedUserAgenda buildedResponse = new RetrievedUserAgenda();
                                try
                                {
                                    buildedResponse = response;
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine("");
                                    Console.WriteLine(e);
                                    Console.WriteLine("");

                                }
                                // Empty strings leave the stored token and personal agenda as they
                                // were, so a reply without data keeps whatever was loaded before.
                                if (buildedResponse.tokenPersAgenda != "")
                                    Application.userProfile.tokenUserAgenda = buildedResponse.tokenPersAgenda;
                                if (buildedResponse.personalAgendaJson != "")
                                    Application.agendaData.personalAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(buildedResponse.personalAgendaJson);
                                // Reads Application.agendaData.eventAgenda, so this branch depends
                                // on the event-agenda callback having stored it first.
                                if (Application.agendaData.personalAgenda.dayData.Count == 0)
                                {
                                    for (int i = 0; i < Application.agendaData.eventAgenda.dayData.Count; i++)
                                    {
                                        // Example: an event agenda of 3 days and an empty personal
                                        // list gives Add at index 0, 1 and 2, each copying
                                        // dayNumber and dayMonth from the matching event day.
                                        Application.agendaData.personalAgenda.dayData.Add(
                                            new AgendaData.DayData
                                            {
                                                dayNumber = Application.agendaData.eventAgenda.dayData[i].dayNumber,
                                                dayMonth = Application.agendaData.eventAgenda.dayData[i].dayMonth
                                            });
                                        // Index i is the entry just added because the list started
                                        // empty; NewUserDay gets only arena 0's events plus that
                                        // day and its result replaces the entry, so every event
                                        // day must have at least one arena.
                                        Application.agendaData.personalAgenda.dayData[i] = Application.calendarManager.NewUserDay(Application.agendaData.eventAgenda.dayData[i].arenaData[0].eventData, Application.agendaData.personalAgenda.dayData[i]);
                                    }
                                    // Upload is started only when a new personal agenda was built
                                    // here; a personal agenda already holding days is not sent
                                    // back.
                                    var personalAgendaRequest = new UploadUserAgenda(this, new System.Threading.CancellationTokenSource().Token);
                                    personalAgendaRequest.Start();
                                }
                                Application.LoadingStates.UserAgendaLoaded = true;
                            };
                            userAgendaRequest.Start();
                            Console.WriteLine("");

                            var eventUsersRequest = new GetEventUsers(this, new System.Threading.CancellationTokenSource().Token);
                            // The reply list replaces Application.usersList outright, with no
                            // merge with earlier data.
                            eventUsersRequest.OnResponse += (List<UserProfile> response) =>
                            {
                                Application.usersList = response;
                                Application.LoadingStates.EventUsersLoaded = true;
                            };
                            eventUsersRequest.Start();
                            Console.WriteLine("");

                            var eventInfoRequest = new GetEventInfo(this, new System.Threading.CancellationTokenSource().Token);
                            // Event info uses OnResponseAsync and StartAsync, and StartAsync is
                            // awaited, so the flow moves to Finishing only after this request has
                            // run.
                            eventInfoRequest.OnResponseAsync += (EventInfo response) =>
                            {
                                Application.eventInfo = response;
                                Application.LoadingStates.EventInfoLoaded = true;

                            };
                            await eventInfoRequest.StartAsync();
                            Console.WriteLine("");
                            RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Finishing");
                            });

                            // DeleteInstanceId drops the current instance ID and its tokens, and
                            // GetToken with the sender id and the messaging scope asks for a new
                            // registration token; these are blocking calls and run here on the
                            // worker thread.
                            FirebaseInstanceId instanceID = FirebaseInstanceId.Instance;
                            instanceID.DeleteInstanceId();
                            var iid1 = instanceID.Token;
                            string iid2 = instanceID.GetToken(GetString(Resource.String.defaultSenderId), Firebase.Messaging.FirebaseMessaging.InstanceIdScope);
                            Log.Debug("login", "Iid1: {0}, iid2: {1}", iid1, iid2);
                            Log.Debug("login", "InstanceID token: " +
                                FirebaseInstanceId.Instance.Token);
                            // Only when the remember-me box is checked are the typed email and
                            // password saved; the next OnCreate then loads them and passes them to
                            // AutoLogIn.
                            CheckBox rememberMeCheckBox = FindViewById<CheckBox>(Resource.Id.rememberMeCheckBox);
                            if (rememberMeCheckBox.Checked)
                            {
                                var userCreds = new UserCreds
                                {
                                    Email = user.Text,
                                    Password = pass.Text
                                };
                                AutoLoginDB.SaveAutoLogin(userCreds);
                            }
                            else
                                Console.WriteLine("not checked");
                            // The splash activity is started first and the progress dialog is
                            // hidden after, so the spinner stays up until the next screen has been
                            // requested.
                            Intent intent = new Intent(this, typeof(TaltaTra.Scripts.Activities.SplashEventImage));
                            StartActivity(intent);
                            RunOnUiThread(() => ProgressDialog.Hide());

                        }
                        else
                        {
                            // A rejected login hides the spinner and shows the failure message,
                            // leaving the typed fields as they are for another try.
                            RunOnUiThread(() => ProgressDialog.Hide());
                            UserSnackbar.SetText("Email and/ors password failed.").Show();

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the network calls, JSON parsing or callbacks reached
                        // in this try ends here: the spinner is hidden and the exception text goes
                        // to the user snackbar, and to the developer snackbar too when that option
                        // is on.
                        RunOnUiThread(() => ProgressDialog.Hide());
                        if (Application.DeveloperOptions.activityToasts)
                            DeveloperSnackbar.SetText("Something happened trying to connect to the server: " + ex).Show();
                        UserSnackbar.SetText("Something happened trying to connect to the server: " + ex).Show();
                        Console.WriteLine(ex);
                    }
                }
                else
                {
                    // Reached when either field is empty; no spinner is shown on this path.
                    UserSnackbar.SetText("You need to put a user and a password").Show();
                }

            });


        }
        /// <summary>
        /// Repeats LogIn's sequence with stored credentials instead of the form fields; it has no
        /// remember-me step, and it deletes the stored credentials when the server rejects them. A
        /// change to one of these two methods must be repeated in the other.
        /// </summary>
        private void AutoLogIn(UserCreds userCreds)
        {
            Task.Run(async () =>
            {
                // A stored record with an empty email or password shows the same prompt snackbar
                // as an empty form in LogIn.
                if (userCreds.Email != "" && userCreds.Password != "")
                {
                    RunOnUiThread(() =>
                    {
                        ProgressDialog.SetMessage("Connecting to server...");
                        ProgressDialog.Show();
                    });
                    try
                    {
                        var responseFromLogin = await Tools.CommunitactionTools.ServerConnection.ServerFunctions.ConnectToServer(userCreds.Email, userCreds.Password);
                        if (responseFromLogin != "failure")
                        {
                            RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Retrieving user profile data");
                            });
                            // The stored email, not the form field, becomes the profile email for
                            // the rest of this session.
                            UserProfile.email = userCreds.Email;
                            UserProfile.tokenSession = responseFromLogin;

                            var responseFromUserProfileRetrieve = await UserFunctions.DownloadUserProfileData(UserProfile.email, UserProfile.tokenSession, UserProfile.tokenProfile);

                            // As in LogIn, the already-updated marker keeps the cached profile;
                            // any other reply replaces it and is saved with the stored email and
                            // the new session token.
                            if (responseFromUserProfileRetrieve != "profile allready updated")
                            {
                                UserProfile = JsonConvert.DeserializeObject<UserProfile>(responseFromUserProfileRetrieve);
                                UserProfile.email = userCreds.Email;
                                UserProfile.tokenSession = responseFromLogin;
                                Application.localDataBase.userProfileDatabase.SaveUserProfile();
                            }
                            else
                            {
                            }

                            RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Retrieving notifications");
                            });

                            var retrievedNotificationsString = await ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                            var retrievedNotificationsData = JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedNotificationsString);
                            // The same three no-data forms decide between taking the server's
                            // notifications and uploading the local list, and the token is swapped
                            // only after that choice.
                            if (retrievedNotificationsData.notificationsData != "" && retrievedNotificationsData.notificationsData != "null" && retrievedNotificationsData.notificationsData != null)
                            {
                                Application.notifications = JsonConvert.DeserializeObject<List<NotificationsData>>(retrievedNotificationsData.notificationsData);
                            }
                            else
                            {
                                await UserFunctions.UploadNotificationsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenNotifications, JsonConvert.SerializeObject(Application.notifications));
                            }
                            Application.userProfile.tokenNotifications = retrievedNotificationsData.tokenNotifications;
                            Console.WriteLine("");

                            var contactsRequest = new GetContacts(this, new System.Threading.CancellationTokenSource().Token);
                            contactsRequest.OnResponse += (GetContacts.Object response) =>
                            {
                                if (response.contactsData != null && response.contactsData != "")
                                    Application.contactsData = JsonConvert.DeserializeObject<List<ContactData>>(response.contactsData);
                                if (response.tokenContacts != null && response.tokenContacts != "")
                                    Application.userProfile.tokenContacts = response.tokenContacts;
                                Application.LoadingStates.ContactsLoaded = true;
                            };
                            contactsRequest.Start();
                            Console.WriteLine("");

                            var eventAgendaRequest = new GetEventAgenda(this, new System.Threading.CancellationTokenSource().Token);
                            eventAgendaRequest.OnResponse += (AgendaData.EventAgenda response) =>
                            {

                                Application.agendaData.eventAgenda = response;
                                Application.LoadingStates.EventAgendaLoaded = true;
                            };
                            eventAgendaRequest.Start();
                            Console.WriteLine("");

                            var eventMapRequest = new GetEventMap(this, new System.Threading.CancellationTokenSource().Token);
                            eventMapRequest.OnResponse += (CompleteMapInfo response) =>
                            {
                                Application.mapInfo = response;
                                Application.LoadingStates.EventMapLoaded = true;
                            };
                            eventMapRequest.Start();
                            Console.WriteLine("");

                            var userAgendaRequest = new GetUserAgenda(this, new System.Threading.CancellationTokenSource().Token);
                            // Identical to LogIn's user-agenda handling: it fills in tokens and
                            // JSON when present and builds then uploads a personal agenda when it
                            // has no days.
                            userAgendaRequest.OnResponse += (RetrievedUserAgenda response) =>
                            {
                                RetrievedUserAgenda buildedResponse = new RetrievedUserAgenda();
                                try
                                {
                                    buildedResponse = response;
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine("");
                                    Console.WriteLine(e);
                                    Console.WriteLine("");

                                }
                                if (buildedResponse.tokenPersAgenda != "")
                                    Application.userProfile.tokenUserAgenda = buildedResponse.tokenPersAgenda;
                                if (buildedResponse.personalAgendaJson != "")
                                    Application.agendaData.personalAgenda = JsonConvert.DeserializeObject<AgendaData.PersonalAgenda>(buildedResponse.personalAgendaJson);
                                if (Application.agendaData.personalAgenda.dayData.Count == 0)
                                {
                                    for (int i = 0; i < Application.agendaData.eventAgenda.dayData.Count; i++)
                                    {
                                        Application.agendaData.personalAgenda.dayData.Add(
                                            new AgendaData.DayData
                                            {
                                                dayNumber = Application.agendaData.eventAgenda.dayData[i].dayNumber,
                                                dayMonth = Application.agendaData.eventAgenda.dayData[i].dayMonth
                                            });
                                        // As in LogIn, the entry at index i is the one just added
                                        // and only arena 0's events feed NewUserDay.
                                        Application.agendaData.personalAgenda.dayData[i] = Application.calendarManager.NewUserDay(Application.agendaData.eventAgenda.dayData[i].arenaData[0].eventData, Application.agendaData.personalAgenda.dayData[i]);
                                    }
                                    var personalAgendaRequest = new UploadUserAgenda(this, new System.Threading.CancellationTokenSource().Token);
                                    personalAgendaRequest.Start();
                                }
                                Application.LoadingStates.UserAgendaLoaded = true;
                            };
                            userAgendaRequest.Start();
                            Console.WriteLine("");

                            var eventUsersRequest = new GetEventUsers(this, new System.Threading.CancellationTokenSource().Token);
                            eventUsersRequest.OnResponse += (List<UserProfile> response) =>
                            {
                                Application.usersList = response;
                                Application.LoadingStates.EventUsersLoaded = true;
                            };
                            eventUsersRequest.Start();
                            Console.WriteLine("");

                            var eventInfoRequest = new GetEventInfo(this, new System.Threading.CancellationTokenSource().Token);
                            eventInfoRequest.OnResponseAsync += (EventInfo response) =>
                            {
                                Application.eventInfo = response;
                                Application.LoadingStates.EventInfoLoaded = true;

                            };
                            // The flow waits here for event info only; the other requests started
                            // above are not awaited.
                            await eventInfoRequest.StartAsync();
                            Console.WriteLine("");
                            RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Finishing");
                            });
                            // The Firebase token is renewed the same way as after a manual login,
                            // on this worker thread.
                            FirebaseInstanceId instanceID = FirebaseInstanceId.Instance;
                            instanceID.DeleteInstanceId();
                            var iid1 = instanceID.Token;
                            string iid2 = instanceID.GetToken(GetString(Resource.String.defaultSenderId), Firebase.Messaging.FirebaseMessaging.InstanceIdScope);
                            Log.Debug("login", "Iid1: {0}, iid2: {1}", iid1, iid2);
                            Log.Debug("login", "InstanceID token: " +
                                FirebaseInstanceId.Instance.Token);
                            Console.WriteLine("");

                            // Without a remember-me step the stored credentials stay as they were,
                            // so the next launch logs in with them again.
                            Intent intent = new Intent(this, typeof(TaltaTra.Scripts.Activities.SplashEventImage));
                            StartActivity(intent);
                            RunOnUiThread(() => ProgressDialog.Hide());

                        }
                        else
                        {
                            // The server rejected the stored credentials, so besides the message
                            // the stored record is deleted and the next launch shows the plain
                            // form; an exception from the delete is swallowed.
                            RunOnUiThread(() => ProgressDialog.Hide());
                            UserSnackbar.SetText("Email and/ors password failed.").Show();
                            try
                            {
                                AutoLoginDB.DeleteTableAutologin();
                            }
                            catch { }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Network or parse exceptions keep the stored credentials, so the next
                        // launch tries them again.
                        RunOnUiThread(() => ProgressDialog.Hide());
                        if (Application.DeveloperOptions.activityToasts)
                            DeveloperSnackbar.SetText("Something happened trying to connect to the server: " + ex).Show();
                        UserSnackbar.SetText("Something happened trying to connect to the server: " + ex).Show();
                        Console.WriteLine(ex);
                    }
                }
                else
                {
                    UserSnackbar.SetText("You need to put a user and a password").Show();
                }

            });

        }
        /// <summary>
        /// The restore-password dialog keeps the activity passed to it for inflating its layout and
        /// sizing itself; Done posts the email, the server's reply sets one of two flags before
        /// Dismiss, and OnDestroy turns that flag into an alert.
        /// </summary>
        public class CustomDialogFragment : DialogFragment
        {
            Activity context;
            private EditText email;
            Button cancelButton;
            Button doneButton;
            private ProgressDialog ProgressDialog { get; set; }
            private UserProfile preSavedEditedProfile;
            /// <summary>
            /// emailSended and failed are each set just before Dismiss for their reply; when
            /// neither is set, OnDestroy shows no alert.
            /// </summary>
            private bool emailSended = false;
            private bool failed = false;
            public CustomDialogFragment(Activity _context)
            {
                context = _context;
            }
            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                // RequestFeature has to come before the dialog's content is set, which is why it
                // is called at the start of OnCreateView.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

                // Only the starting size; OnResume sets the width again to a share of the screen.
                Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                // The inflater passed in is replaced by one built from the stored activity; with a
                // null root the attach flag has no effect and the inflated view is returned for
                // the fragment to host.
                inflater = LayoutInflater.From(context);
                View backgroundView = inflater.Inflate(Resource.Layout.restore_password_dialog, null, true);
                // A separate spinner, not the activity's static one, created from the fragment's
                // Context and not cancelable by the user.
                ProgressDialog = new ProgressDialog(this.Context);
                ProgressDialog.Indeterminate = true;
                ProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);

                ProgressDialog.SetCancelable(false);
                email = backgroundView.FindViewById<EditText>(Resource.Id.editTextEmail);
                cancelButton = backgroundView.FindViewById<Button>(Resource.Id.buttonCancelRestorePassword);
                doneButton = backgroundView.FindViewById<Button>(Resource.Id.buttonDoneRestorePassword);

                // Cancel only dismisses; with neither flag set, no alert follows.
                cancelButton.Click += delegate (object sender, EventArgs e)
                {
                    Dismiss();
                };

                // The post runs on a worker task; the string the task returns is not read by this
                // handler, so all results are reported through the flags, the spinner and the
                // snackbar.
                doneButton.Click += delegate (object sender, EventArgs e)
                {
                    Task.Run(async () =>
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            ProgressDialog.SetMessage("Connecting to server...");
                            ProgressDialog.Show();
                        });
                        try
                        {
                            using (var client = new HttpClient())
                            {
                                // TimeSpan(0, 1, 15) is 0 hours, 1 minute, 15 seconds, so 75
                                // seconds; when it runs out, HttpClient throws a cancellation
                                // exception that the catch below turns into the generic message.
                                client.Timeout = new TimeSpan(0, 1, 15);

                                // The only field sent is email, url-encoded from the field's text
                                // at the moment the task reads it.
                                var formContent = new FormUrlEncodedContent(new[]
                                {
                                         new KeyValuePair<string, string>("email",email.Text)
                                  });

                                // The endpoint string passes through ServerConnection.Url before
                                // the post.
                                using (HttpResponseMessage response = await client.PostAsync(
                                Tools.CommunitactionTools.ServerConnection.Url("https://www.app-server.example/COMAPP/app_restorePasswordTokenSender.php"), formContent))

                                using (HttpContent content = response.Content)
                                {

                                    string mycontent = await content.ReadAsStringAsync();

                                    // A null body ends the task with an empty result and no alert
                                    // or message.
                                    if (mycontent == null)
                                        return "";

                                    System.Console.WriteLine("Login Response: " + mycontent);
                                    // Replies are matched exactly, so any extra whitespace or
                                    // casing falls through to the default branch.
                                    switch (mycontent)
                                    {
                                        case "Enviado!":
                                            // Success: the flag is set and the dialog dismissed,
                                            // and OnDestroy then shows the confirmation alert.
                                            emailSended = true;
                                            Activity.RunOnUiThread(() => ProgressDialog.Hide());
                                            Dismiss();
                                            break;
                                        case "no email in db":
                                            // The server does not know this email: the failed flag
                                            // makes OnDestroy show the not-in-database alert.
                                            failed = true;
                                            Activity.RunOnUiThread(() => ProgressDialog.Hide());
                                            Dismiss();
                                            break;
                                        default:
                                            // Any other reply is a failure: the dialog stays open
                                            // for another try.
                                            Activity.RunOnUiThread(() =>
                                            {
                                                ProgressDialog.Hide();
                                                Application.UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                                            });
                                            break;

                                    }
                                    // Hide runs again after every branch so the spinner ends
                                    // hidden on all paths through the switch.
                                    Activity.RunOnUiThread(() => ProgressDialog.Hide());
                                    return mycontent;
                                }


                            }
                        }
                        catch (Exception)
                        {
                            // Any exception, the 75-second timeout included, hides the spinner and
                            // shows the retry message while the dialog stays open.
                            Activity.RunOnUiThread(() =>
                            {
                                ProgressDialog.Hide();
                                Application.UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                            });
                            return "";
                        }
                    });

                };

                return backgroundView;
            }

            public override void OnResume()
            {
                // Width is 85 percent of the screen width in pixels as computed by
                // PlayingWithScreenSize and height wraps the content; the transparent background
                // leaves only the inflated layout visible.
                Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(context, 85), ViewGroup.LayoutParams.WrapContent);
                Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
                base.OnResume();
            }
            /// <summary>
            /// The alert is built on the host activity from base.Activity so it can show after this
            /// fragment goes away; emailSended is checked first, and the ok buttons have empty
            /// handlers that only close the alert.
            /// </summary>
            public override void OnDestroy()
            {
                if (emailSended)
                {
                    base.OnDestroy();

                    AlertDialog.Builder alert = new AlertDialog.Builder(base.Activity);
                    alert.SetMessage("An email has sent to you. Follow the instructions to reset your password.");
                    alert.SetPositiveButton("ok", (s, args) =>
                    {

                    });
                    alert.Create().Show();
                }
                else if (failed)
                {
                    base.OnDestroy();

                    AlertDialog.Builder alert = new AlertDialog.Builder(base.Activity);
                    alert.SetMessage("The email is not in our database");
                    alert.SetPositiveButton("ok", (s, args) =>
                    {

                    });
                    alert.Create().Show();
                }

                base.OnDestroy();
            }

        }
    }
}
