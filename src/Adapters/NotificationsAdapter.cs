/*
 * Shows a list of notifications, one row per entry with its title and a fixed hint, and acts on a
 * tap according to the notification type held in its message field. Meeting requests open the
 * IncomingMeetingRequest screen. A meeting end syncs the app-wide notification list with the
 * server, removes the entry, uploads the list and opens SendContactDialog. Rejected or cancelled
 * requests remove the entry, upload the list and show RejectedDialog. All of this works through
 * shared static state: Application.userProfile, Application.notifications,
 * Application.sharingContactTo, Home.selectedNotification and the progress dialog of
 * MainScreen.currentActivity. The meeting-end branch sets Application.sharingContactTo before
 * creating SendContactDialog, because that dialog uses it to find the other user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Managers;
using static Tools.CommunitactionTools.ServerConnection;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using DataClasses;
using Tools;
using Android.OS;
using Newtonsoft.Json;
using static TaltaTra.MainScreen;
using TaltaTra;
using Application = TaltaTra.Application;

namespace Adapters
{
    /// <summary>
    /// Wraps the list passed to the constructor. The list is a reference type, so removals made by
    /// the click handlers also change the caller's list.
    /// </summary>
    public class NotificationsAdapter : BaseAdapter<NotificationsData>
    {
        Activity context;
        List<NotificationsData> list;
        /// <summary>
        /// These three view fields are shared by all rows. Each GetView call overwrites them
        /// through InstantiateViews, so they only point at the row built most recently.
        /// </summary>
        TextView titleView;
        TextView messageView;
        TextView newNotificationView;

        /// <summary>
        /// Holds the row being built. InstantiateViews reads from it, so it must be set before that
        /// call.
        /// </summary>
        View view;

        /// <summary>
        /// The dialog is read from MainScreen.currentActivity on every access, not from the
        /// adapter's context, so it follows whichever activity is current at the time.
        /// </summary>
        ProgressDialog ProgressDialog
        {
            get { return MainScreen.currentActivity.ProgressDialog; }
        }

        public NotificationsAdapter(Activity _context, List<NotificationsData> _list)
        {
            context = _context;
            list = _list;
        }

        /// <summary>
        /// The count follows the live list. After list.Remove, NotifyDataSetChanged must be called
        /// so the ListView redraws with the new count.
        /// </summary>
        public override int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// The id is the position, so the ids of later rows shift down by one when an earlier item
        /// is removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override NotificationsData this[int index]
        {
            get { return list[index]; }
        }

        /// <summary>
        /// A fresh row is inflated on every call instead of reusing convertView, and each new row
        /// gets its own click handler.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            view = convertView;

            // Passing false for attachToRoot lets the ListView attach the row itself while the
            // parent still supplies layout parameters.
            view = context.LayoutInflater.Inflate(Resource.Layout.NotificationsAdapter, parent, false);
            InstantiateViews();

            // The click lambda below captures this item, so a tap always acts on this notification
            // even after the list changes.
            NotificationsData item = this[position];
            titleView.Text = item.title;
            // The row shows fixed text because the message field does not hold readable text. It
            // holds the type string that the switch below branches on.
            messageView.Text = "Tap to see details";

            titleView.Selected = true;
            messageView.Selected = true;

            // The new-notification badge is hidden on every row.
            newNotificationView.Visibility = ViewStates.Gone;
            

            view.Click += async (sender, e) => {
                NotificationsData notificationData = new NotificationsData();
                Intent intent;
                // Routing is by exact string match on item.message. A value that matches no case
                // makes the tap do nothing.
                switch (item.message)
                {
                    case "Meeting_request":
                        {
                            // Fetches the server copy of the user's notifications together with
                            // its token. The current user's own email is passed as the third
                            // argument, so the record fetched is the user's own.
                            string retrievedNotificationsString = await ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                            RetrievedNotificationsData retrivedNotificationsData = JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedNotificationsString);

                            // Set before either branch, so the request screen can read the tapped
                            // item whenever it is started below.
                            Home.selectedNotification = item;

                            // Equal tokens mean the local list matches the server's, so the screen
                            // opens with the local data and no reload.
                            if (Application.userProfile.tokenNotifications == retrivedNotificationsData.tokenNotifications)
                            {
                                intent = new Intent(context, typeof(IncomingMeetingRequest));
                                context.StartActivity(intent);
                            }
                            else
                            {
                                // The token differs, so the server list replaces the local one.
                                // The request screen opens only if the tapped notification,
                                // matched by timePosted, is still in the server list. Otherwise
                                // the data is refreshed and nothing opens.
                                // A missing server list (null, empty or the literal "null")
                                // counts as an empty one.
                                List<NotificationsData> newNotData = JsonConvert.DeserializeObject<List<NotificationsData>>(retrivedNotificationsData.notificationsData ?? "") ?? new List<NotificationsData>();
                                // canContinue records whether a match was found and
                                // selectedNotIndex holds its position. For example, with server
                                // timePosted values [100, 250] and a tapped item at 250, the loop
                                // ends with index 1 and canContinue true.
                                bool canContinue = false;
                                int selectedNotIndex = 0;
                                for (int i = 0; i < newNotData.Count; i++)
                                {
                                    // The break keeps the first match when several entries share
                                    // the same timePosted.
                                    if(newNotData[i].timePosted == item.timePosted)
                                    {
                                        selectedNotIndex = i;
                                        canContinue = true;
                                        break;
                                    }
                                }
                                if(canContinue)
                                {
                                    // The server token and list become the local ones in both
                                    // branches; the branches differ only in whether the screen
                                    // opens.
                                    Application.userProfile.tokenNotifications = retrivedNotificationsData.tokenNotifications;
                                    Application.notifications = newNotData;
                                    intent = new Intent(context, typeof(IncomingMeetingRequest));
                                    context.StartActivity(intent);
                                }
                                else
                                {
                                    Application.userProfile.tokenNotifications = retrivedNotificationsData.tokenNotifications;
                                    Application.notifications = newNotData;
                                }
                                
                            }

                        }
                        
                        break;

                    case "Meeting_end":
                        {
                            // The progress message is changed through RunOnUiThread because
                            // Android views may only be changed on the UI thread.
                            context.RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Retrieving user profile data");
                            });

                            // This must be set before SendContactDialog is created, because both
                            // its profile download and GetContactContacts look up the other user
                            // by this value.
                            Application.sharingContactTo = item.sender;
                            string retrievedNotificationsString = await ContactFunctions.RetrieveContactNotificationsToken(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email);
                            RetrievedNotificationsData retrivedNotificationsData = JsonConvert.DeserializeObject<RetrievedNotificationsData>(retrievedNotificationsString);
                            // The server list is used only when it holds something. The literal
                            // "null" covers a JSON null that was stored as text.
                            if (retrivedNotificationsData.notificationsData != "" && retrivedNotificationsData.notificationsData != "null" && retrivedNotificationsData.notificationsData != null)
                            {
                                Application.notifications = JsonConvert.DeserializeObject<List<NotificationsData>>(retrivedNotificationsData.notificationsData);
                            }
                            else
                            {
                                // When the server has no list, the local list is uploaded instead
                                // to seed it. This upload still uses the old local token, because
                                // the token is only replaced on the next step.
                                await UserFunctions.UploadNotificationsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenNotifications, JsonConvert.SerializeObject(Application.notifications));
                            }

                            // From here on, the token returned by the server is the one used,
                            // including for the upload below.
                            Application.userProfile.tokenNotifications = retrivedNotificationsData.tokenNotifications;

                            // Entries are matched on timePosted, which serves as the
                            // notification's identity here, rather than on object reference. The
                            // list is walked from the end so no entry after a removal is skipped.
                            for (int i = Application.notifications.Count - 1; i >= 0; i--)
                                if (Application.notifications[i].timePosted == item.timePosted)
                                    Application.notifications.Remove(Application.notifications[i]);

                            // Sends the list without the ended meeting, so the server copy no
                            // longer holds it.
                            await UserFunctions.UploadNotificationsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenNotifications, JsonConvert.SerializeObject(Application.notifications));



                            // The dialog is created with the notification itself before that
                            // notification is removed from the adapter list.
                            DialogFragment dialog = new SendContactDialog(context, item);
                            // Removes the item by reference from the adapter's list, and the next
                            // call redraws the rows.
                            list.Remove(item);
                            NotifyDataSetChanged();

                            dialog.Show(context.FragmentManager, "Send ContactDialog");

                            context.RunOnUiThread(() =>
                            {
                                // The progress dialog is hidden only after the contact dialog has
                                // been shown.
                                ProgressDialog.Hide();
                            });
                        }
                        break;

                    case "Rejected_meeting_request":
                        {
                            context.RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Retrieving user profile data");
                            });

                            // The item is removed from both the app-wide list (by timePosted, as it
                            // may have been reloaded) and the adapter list before the upload, so
                            // the server receives the list without it.
                            Application.notifications.RemoveAll(n => n.timePosted == item.timePosted);
                            list.Remove(item);
                            NotifyDataSetChanged();

                            await UserFunctions.UploadNotificationsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenNotifications, JsonConvert.SerializeObject(Application.notifications));

                            // The "Reject" string selects the declined-request title in
                            // RejectedDialog.
                            DialogFragment dialog = new RejectedDialog(context, "Reject");
                            dialog.Show(context.FragmentManager, "Send ContactDialog");

                            context.RunOnUiThread(() =>
                           {
                               ProgressDialog.Hide();
                           });
                        }
                        break;

                    case "Canceled_meeting_request":
                        {
                            context.RunOnUiThread(() =>
                            {
                                ProgressDialog.SetMessage("Retrieving user profile data");
                            });

                            // Same steps as the rejected case; only the string passed to the
                            // dialog differs.
                            Application.notifications.RemoveAll(n => n.timePosted == item.timePosted);
                            list.Remove(item);
                            NotifyDataSetChanged();

                            await UserFunctions.UploadNotificationsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenNotifications, JsonConvert.SerializeObject(Application.notifications));

                            // "Cancel" selects the cancelled-request title.
                            DialogFragment dialog = new RejectedDialog(context, "Cancel");
                            dialog.Show(context.FragmentManager, "Send ContactDialog");

                            context.RunOnUiThread(() =>
                            {
                                ProgressDialog.Hide();
                            });
                        }
                        break;

                    // This case and the next one open the request screen at once with local data,
                    // without the token comparison that the Meeting_request case makes.
                    case "Waiting_meeting_request":
                        {
                            Home.selectedNotification = item;
                            intent = new Intent(context, typeof(IncomingMeetingRequest));
                            context.StartActivity(intent);
                        }
                        break;

                    case "Meeting_someone":
                        {
                            Home.selectedNotification = item;
                            intent = new Intent(context, typeof(IncomingMeetingRequest));
                            context.StartActivity(intent);
                        }
                        break;

                }
            };

            return view;
        }

        /// <summary>
        /// Must run after the row is inflated into view, since every lookup reads from that field.
        /// </summary>
        void InstantiateViews()
        {
            titleView = view.FindViewById<TextView>(Resource.Id.titleView);
            messageView = view.FindViewById<TextView>(Resource.Id.messageView);
            newNotificationView = view.FindViewById<TextView>(Resource.Id.newNotificationView);
        }

        #region --- RejectedDialog ---

        /// <summary>
        /// Shows a one-line notice chosen by the mode string and a back button that dismisses the
        /// dialog.
        /// </summary>
        public class RejectedDialog : DialogFragment
        {
            Activity context;
            AgendaData.DayData.CalendarEvent item;

            ImageButton backButton;

            /// <summary>
            /// Expected to be "Cancel" or "Reject". Any other value leaves the title text as the
            /// layout defines it.
            /// </summary>
            string _cancelOrRejected;

            public RejectedDialog(Activity _context, string cancelOrRejected)
            {
                context = _context;
                _cancelOrRejected = cancelOrRejected;
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                CalendarManager CalendarManagerInstance = new CalendarManager();

                // The no-title feature is requested here, before the dialog's content view is set,
                // which Android requires.
                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                // The supplied inflater is replaced with one built from the stored activity.
                // Inflating with a null root drops the layout's root parameters, which is why the
                // size is set on the window in OnResume.
                inflater = LayoutInflater.From(context);
                View view = inflater.Inflate(Resource.Layout.Dialog_rejectedMeetingRequest, null);

                backButton = view.FindViewById<ImageButton>(Resource.Id.button1);

                switch(_cancelOrRejected)
                {
                    case "Cancel":
                        view.FindViewById<TextView>(Resource.Id.titleView).Text = "The other user has cancelled the request";
                        break;
                    case "Reject":
                        view.FindViewById<TextView>(Resource.Id.titleView).Text = "Sorry, your request has been declined";
                        break;
                }

                backButton.Click += (object sender, EventArgs e) =>
                {
                    this.Dismiss();
                };

                return view;
            }

            public override void OnResume()
            {
                // The width comes from PlayingWithScreenSize.GetPxWidthPerPercentage, called with
                // the activity and 85; the height wraps the content. The transparent window
                // background lets the layout's own background show.
                Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(context, 85), ViewGroup.LayoutParams.WrapContent);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);

                base.OnResume();
            }
        }

        #endregion

        #region --- SendContactDialog ---

        /// <summary>
        /// Shows the other user's profile. If the checkbox is ticked, it adds an entry for the
        /// current user, with the email and phone typed in, to that other user's contact list.
        /// </summary>
        public class SendContactDialog : DialogFragment
        {

            Activity context;
            NotificationsData _item;
            /// <summary>
            /// Mirrors the checkbox. The Done handler reads this field, not the checkbox.
            /// </summary>
            bool checkBoxState = false;
            CheckBox checkBox;
            LinearLayout contactDetailsExpandable;
            TextView doneButton;

            TextView jobTitleView, jobPlaceView, extra3, nameView, firstLanguageView;
            ImageView avatarView;

            UserProfile contactProfile;
            List<ContactData> contactsData;
            string contactsToken;
            EditText emailTextBox, phoneTextBox;
            /// <summary>
            /// These are copied from the text boxes on the UI thread before the Task.Run work
            /// starts. GetContactContacts reads only these fields and never the views.
            /// </summary>
            string emailText = "", phoneNumber = "";

            public SendContactDialog(Activity _context, NotificationsData item)
            {
                context = _context;
                _item = item;
            }


            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                CalendarManager CalendarManagerInstance = new CalendarManager();

                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                inflater = LayoutInflater.From(context);
                View view = inflater.Inflate(Resource.Layout.Dialog_give_your_contact, null);

                // Must run before SetData, which writes into the views that SetCalls looks up.
                SetCalls(view);
                contactDetailsExpandable = view.FindViewById<LinearLayout>(Resource.Id.editContainerLayout); ;
                checkBox = view.FindViewById<CheckBox>(Resource.Id.checkBox);
                // The contact-details section starts hidden and is shown or hidden again by each
                // checkbox click.
                contactDetailsExpandable.Visibility = ViewStates.Gone;
                checkBox.Click += (sender, e) =>
                {
                    if (checkBox.Checked)
                    {
                        contactDetailsExpandable.Visibility = ViewStates.Visible;
                        checkBoxState = true;
                    }
                    else
                    {
                        contactDetailsExpandable.Visibility = ViewStates.Gone;
                        checkBoxState = false;
                    }
                };

                doneButton = view.FindViewById<TextView>(Resource.Id.doneButton);
                doneButton.Click += async (sender, e) =>
                {
                    // With the box unticked, Done only closes the dialog and nothing is uploaded.
                    if (checkBoxState == true)
                    {
                        emailText = emailTextBox.Text.ToString();
                        phoneNumber = phoneTextBox.Text.ToString();
                        // The other user's contacts are downloaded and uploaded on a thread-pool
                        // thread. This is awaited, so the removal and the second upload below
                        // happen only after it finishes.
                        await Task.Run(async () =>
                        {
                            await GetContactContacts();
                        });

                        // Removes the notification object given to the constructor from the
                        // app-wide list.
                        Application.notifications.Remove(_item);

                        // Uploads the current user's own contacts under their own email and
                        // tokenContacts, separately from the other user's list uploaded in
                        // GetContactContacts.
                        await UserFunctions.UploadContactsData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.email, Application.userProfile.tokenContacts, JsonConvert.SerializeObject(Application.contactsData));

                        Dismiss();
                    }
                    else
                    {
                        Dismiss();
                    }
                };

                // SetData is started but not awaited, so the view is returned before the profile
                // download ends and the fields fill in later.
                Activity.RunOnUiThread(() =>
                {
                    SetData(view);
                });

                return view;
            }

            public override void OnResume()
            {
                // Same window setup as RejectedDialog, but at 95 percent width.
                Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(context, 95), ViewGroup.LayoutParams.WrapContent);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                
                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);

                base.OnResume();
            }

            /// <summary>
            /// Downloads the profile of Application.sharingContactTo and then that user's contacts
            /// and token, appends an entry for the current user, and uploads the list back with the
            /// token it was given.
            /// </summary>
            async Task GetContactContacts()
            {
                string contactProfileString = await ContactFunctions.DownloadContactProfile(Application.userProfile.email, Application.userProfile.tokenSession, Application.sharingContactTo);
                contactProfile = JsonConvert.DeserializeObject<UserProfile>(contactProfileString);
                string contactsJson = await UserFunctions.DownloadContactsData(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email);
                RetrievedContacts retrievedContacts = JsonConvert.DeserializeObject<RetrievedContacts>(contactsJson);

                // A null or empty contacts string gives an empty list, so the new entry becomes
                // the only one.
                if (retrievedContacts.contactsData != null && retrievedContacts.contactsData != "")
                {
                    contactsData = JsonConvert.DeserializeObject<List<ContactData>>(retrievedContacts.contactsData);
                }
                else
                {
                    contactsData = new List<ContactData>();
                }

                contactsToken = retrievedContacts.tokenContacts;

                // Duplicates are judged by email alone. For example, with existing emails [a@x,
                // b@x] and b@x typed in, canUpload becomes false; nothing is added, but the
                // unchanged list is still uploaded.
                bool canUpload = true;
                for (int i = 0; i < contactsData.Count; i++)
                {
                    if (contactsData[i].email == emailText)
                    {
                        canUpload = false;
                    }
                }

                // The typed email and phone go into the entry, and the remaining fields come from
                // the current user's profile. realEmail always carries the account email, even
                // when a different address was typed.
                if (canUpload) contactsData.Add(new ContactData()
                {
                    realEmail = Application.userProfile.email,
                    email = emailText,
                    phoneNumber = phoneNumber,
                    linkedInURL = Application.userProfile.linkedInURL,
                    avatar = Application.userProfile.imageUrl,
                    name = Application.userProfile.name,
                    lastName = Application.userProfile.lastName
                });

                await UserFunctions.UploadContactsData(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email, contactsToken, JsonConvert.SerializeObject(contactsData));
            }

            /// <summary>
            /// Looks up the input boxes and profile display views once and keeps them in fields for
            /// the Done handler and SetData.
            /// </summary>
            void SetCalls(View view)
            {
                emailTextBox = view.FindViewById<EditText>(Resource.Id.editText1);
                phoneTextBox = view.FindViewById<EditText>(Resource.Id.phoneTexEdit);
                jobTitleView = view.FindViewById<TextView>(Resource.Id.jobTitle);
                nameView = view.FindViewById<TextView>(Resource.Id.personName);
                jobPlaceView = view.FindViewById<TextView>(Resource.Id.jobPlace);
                firstLanguageView = view.FindViewById<TextView>(Resource.Id.firstLanguage);
                avatarView = view.FindViewById<ImageView>(Resource.Id.contactImageProfile);
            }

            /// <summary>
            /// Downloads the other user's profile again and fills in the name, avatar and
            /// profession details.
            /// </summary>
            async Task SetData(View view)
            {
                string contactProfileString = await ContactFunctions.DownloadContactProfile(Application.userProfile.email, Application.userProfile.tokenSession, Application.sharingContactTo);
                contactProfile = JsonConvert.DeserializeObject<UserProfile>(contactProfileString);
                Console.WriteLine(Application.sharingContactTo);
                Console.WriteLine(contactProfile.name);
                Console.WriteLine("");
                try
                {
                    // imageUrl holds base64 image data. A null value passes this check, but
                    // decoding throws on null just as it does on bad base64, and the catch below
                    // logs the error so the text fields are still filled.
                    if (contactProfile.imageUrl != "")
                    {
                        byte[] imageBytes = Convert.FromBase64String(contactProfile.imageUrl);
                        Bitmap imageBitMap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                        avatarView.SetImageBitmap(imageBitMap);
                    }   
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex);
                    Console.WriteLine("");
                }
                

                // String concatenation treats a null name or last name as empty, so this line does
                // not throw on missing parts.
                nameView.Text = contactProfile.name + " " + contactProfile.lastName;
                // The job place and language lines are only written when a profession is present.
                // For example, place "Lab" with year 2015 gives "Lab since 2015", and a year of 0
                // shows the place alone.
                if (contactProfile.profession != "" && contactProfile.profession != null)
                {
                    jobTitleView.Text = contactProfile.profession;
                    if (contactProfile.professionSince != 0)
                    {
                        jobPlaceView.Text = contactProfile.professionPlace + " since " +contactProfile.professionSince;
                    }
                    else
                    {
                        jobPlaceView.Text = contactProfile.professionPlace;
                    }

                    if (contactProfile.language_1 != "") firstLanguageView.Text = "First language: " + contactProfile.language_1;
                }
            }
        }

        #endregion

        #region --- GiveContact ---

        /// <summary>
        /// Uses the same layout as SendContactDialog to show the profile of
        /// Application.sharingContactTo, without any upload step.
        /// </summary>
        public class GiveContact : DialogFragment
        {

            Activity context;
            NotificationsData item;
            CheckBox shareDetailsButton;
            TextView nameView;
            TextView jobName;
            TextView jobPlace;
            TextView firstLanguage;
            TextView doneButton;
            TextView mailtext;
            TextView phoneText, savingDataView;
            ImageView contactImageProfile;
            UserProfile contactProfile;
            NotificationsAdapter adapter;
            LinearLayout shareContactExpandable;
            List<NotificationsData> notificationsList;
            View view;

            public GiveContact(Activity _context, string _contactEmail, NotificationsData _item, NotificationsAdapter _adapter, List<NotificationsData> _notificationsList)
            {
                context = _context;
                // The constructor seeds a profile holding only the given email. LoadData replaces
                // it with the downloaded profile, which is keyed by Application.sharingContactTo
                // rather than by this email.
                contactProfile = new UserProfile() {
                    email = _contactEmail
                };
                item = _item;
                adapter = _adapter;
                notificationsList = _notificationsList;
            }

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                CalendarManager CalendarManagerInstance = new CalendarManager();

                Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                inflater = LayoutInflater.From(context);
                view = inflater.Inflate(Resource.Layout.Dialog_give_your_contact, null);

                shareDetailsButton = view.FindViewById<CheckBox>(Resource.Id.checkBox);
                nameView = view.FindViewById<TextView>(Resource.Id.personName);
                jobName = view.FindViewById<TextView>(Resource.Id.jobTitle);
                jobPlace = view.FindViewById<TextView>(Resource.Id.jobPlace);
                firstLanguage = view.FindViewById<TextView>(Resource.Id.firstLanguage);
                mailtext = view.FindViewById<EditText>(Resource.Id.editText1);
                phoneText = view.FindViewById<EditText>(Resource.Id.phoneTexEdit);
                shareContactExpandable = view.FindViewById<LinearLayout>(Resource.Id.editContainerLayout);
                contactImageProfile = view.FindViewById<ImageView>(Resource.Id.contactImageProfile);
                doneButton = view.FindViewById<TextView>(Resource.Id.doneButton);
                savingDataView = view.FindViewById<TextView>(Resource.Id.savingDataTextView);

                // LoadData is not awaited, so the view is returned first and the fields fill in
                // once the download finishes.
                LoadData();

                return view;
            }

            public override void OnResume()
            {
                // Same window setup as the other dialogs, at 90 percent width.
                Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(context, 90), ViewGroup.LayoutParams.WrapContent);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);

                base.OnResume();
            }

            public async Task LoadData()
            {
                string contactProfileString = await ContactFunctions.DownloadContactProfile(Application.userProfile.email, Application.userProfile.tokenSession, Application.sharingContactTo);
                contactProfile = JsonConvert.DeserializeObject<UserProfile>(contactProfileString);
                nameView.Text = contactProfile.name + " " + contactProfile.lastName;
                jobName.Text = contactProfile.profession;
                jobPlace.Text = contactProfile.professionPlace;
                // The "Since" year is written into the view found as firstLanguage, and only when
                // the year is not 0.
                if (contactProfile.professionSince != 0) firstLanguage.Text = "Since " + contactProfile.professionSince;
                // Unlike SetData, decoding here is not wrapped in a try block, so a decoding error
                // ends LoadData at this point.
                if (contactProfile.imageUrl != null && contactProfile.imageUrl != "")
                {
                    byte[] imageBytes = Convert.FromBase64String(contactProfile.imageUrl);
                    Bitmap imageBitMap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    contactImageProfile.SetImageBitmap(imageBitMap);
                }



            }
        }

        #endregion

    }
}
