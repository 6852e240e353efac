/*
 * Shows the other meeting participant's profile once a meeting is finalized and lets the user
 * optionally send their own contact details to that person. Ticking the checkbox reveals the email
 * and phone fields and sets checkBoxState. Pressing done copies the field values, starts
 * GetContactContacts on a background task and opens MainScreen without waiting for it. When the
 * box was ticked, that task downloads the participant's profile and contact list. It then appends
 * the user's details unless the entered email is already listed, and uploads the list back with
 * the token that came with the download.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DataClasses;
using Tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TaltaTra
{
    [Activity(Label = "Meeting finalized", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    class FinalEventAlert : Activity
    {
        Android.Widget.Toolbar mToolbar;
        CheckBox checkBox;
        LinearLayout contactDetailsExpandable;
        TextView doneButton;
        /// <summary>
        /// Set only by the checkbox click handler and read by GetContactContacts on the background
        /// task to decide whether anything is sent.
        /// </summary>
        bool checkBoxState = false;
        /// <summary>
        /// emailText and phoneNumber are copied from the text boxes on the UI thread when done is
        /// pressed, and the background task reads these copies.
        /// </summary>
        string emailText = "";
        string phoneNumber = "";
        UserProfile contactProfile;
        List<ContactData> contactsData;
        /// <summary>
        /// Token returned alongside the downloaded contact list and passed back unchanged on the
        /// upload.
        /// </summary>
        string contactsToken;
        EditText emailTextBox;
        EditText phoneTextBox;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.final_detail_layout);
            this.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            mToolbar = FindViewById<Android.Widget.Toolbar>(Resource.Id.toolbar);
            SetActionBar(mToolbar);

            // The other participant is the one whose email was stored in
            // Application.sharingContactTo; the profile shown is the one in the event's users list.
            contactProfile = Application.usersList.Find(user => user.email == Application.sharingContactTo);

            var avatarImage = FindViewById<ImageView>(Resource.Id.avatar_image);
            // imageUrl holds base64 text that is decoded to bytes and then to a bitmap, so the
            // avatar is set only when that text is non-empty.
            if(contactProfile.imageUrl != "" && contactProfile.imageUrl != null)
            {
                var imageBytes = Convert.FromBase64String(contactProfile.imageUrl);
                Bitmap theImage = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                avatarImage.SetImageBitmap(theImage);
            }
            var fullNameText = FindViewById<TextView>(Resource.Id.name_text);
            fullNameText.Text = contactProfile.name + " " + contactProfile.lastName;
            if (contactProfile.profession != "" && contactProfile.profession != null)
            {
                var jobText = FindViewById<TextView>(Resource.Id.work_position_text);
                jobText.Text = contactProfile.profession;
                var jobArea = FindViewById<TextView>(Resource.Id.work_position_area_text);
                // A professionSince of zero leaves out the year; a place of "Clinic" with 2015
                // shows "Clinic since 2015".
                if (contactProfile.professionSince != 0)
                {
                    jobArea.Text = contactProfile.professionPlace + " since " + contactProfile.professionSince;
                }
                else
                {
                    jobArea.Text = contactProfile.professionPlace;
                }

                // The language line sits inside the profession check, so it is filled only when a
                // profession is present.
                if (contactProfile.language_1 != "")
                {
                    var mainLanguage = FindViewById<TextView>(Resource.Id.language_text);
                    mainLanguage.Text = "First language: " + contactProfile.language_1;
                }
            }
            contactDetailsExpandable = FindViewById<LinearLayout>(Resource.Id.contact_details_expandable);
            checkBox = FindViewById<CheckBox>(Resource.Id.checkbox);
            emailTextBox = FindViewById<EditText>(Resource.Id.editText1);
            phoneTextBox = FindViewById<EditText>(Resource.Id.phoneTexEdit);

            // Starts hidden to match the unticked checkbox.
            contactDetailsExpandable.Visibility = Android.Views.ViewStates.Gone;

            checkBox.Click += delegate {
                if (checkBox.Checked)
                {
                    contactDetailsExpandable.Visibility = Android.Views.ViewStates.Visible;
                    checkBoxState = true;
                }
                else
                {
                    contactDetailsExpandable.Visibility = Android.Views.ViewStates.Gone;
                    checkBoxState = false;
                }
            };

            doneButton = FindViewById<TextView>(Resource.Id.done_button);
            doneButton.Click += delegate
            {
                emailText = emailTextBox.Text;
                phoneNumber = phoneTextBox.Text;
                // The task is not awaited, so MainScreen starts at once while the download and
                // upload run in the background.
                Task.Run(() => GetContactContacts());

                Intent intent = new Intent(this, typeof(MainScreen));
                this.StartActivity(intent);
            };
        }

        /// <summary>
        /// Does nothing unless the checkbox was ticked; otherwise it makes three server calls in a
        /// fixed order: download the profile, download its contact list, then upload the changed
        /// list.
        /// </summary>
        async Task GetContactContacts()
        {
            if(checkBoxState)
            {
                var contactProfileString = await CommunitactionTools.ServerConnection.ContactFunctions.DownloadContactProfile(Application.userProfile.email, Application.userProfile.tokenSession,
                    Application.sharingContactTo);

                // Replaces the profile shown on screen with the downloaded one; its email
                // addresses both later calls.
                contactProfile = JsonConvert.DeserializeObject<UserProfile>(contactProfileString);

                var contactsJson = await CommunitactionTools.ServerConnection.UserFunctions.DownloadContactsData(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email);
                RetrievedContacts retrievedContacts = JsonConvert.DeserializeObject<RetrievedContacts>(contactsJson); 

                // The contact list arrives as a JSON string nested inside the response, so it is
                // deserialized a second time; null or empty gives a new empty list.
                if (retrievedContacts.contactsData != null && retrievedContacts.contactsData != "")
                {
                    contactsData = JsonConvert.DeserializeObject<List<ContactData>>(retrievedContacts.contactsData);
                }
                else
                {
                    contactsData = new List<ContactData>();
                }
                contactsToken = retrievedContacts.tokenContacts;

                bool canUpload = true;
                // Only email is compared; if the list already holds an entry with the entered
                // email, nothing is added, yet the unchanged list is still uploaded.
                for(int i = 0; i < contactsData.Count; i++)
                {
                    if(contactsData[i].email == emailText)
                    {
                        canUpload = false;
                    }
                }
                if(canUpload)
                contactsData.Add(new ContactData()
                {
                    realEmail = Application.userProfile.email,
                    email = emailText,
                    phoneNumber = phoneNumber,
                    linkedInURL = Application.userProfile.linkedInURL,
                    avatar = Application.userProfile.imageUrl,
                    name = Application.userProfile.name,
                    lastName = Application.userProfile.lastName
                });

                // The whole list is serialized and sent, not just the new entry.
                await CommunitactionTools.ServerConnection.UserFunctions.UploadContactsData(Application.userProfile.email, Application.userProfile.tokenSession, contactProfile.email, contactsToken,
                    JsonConvert.SerializeObject(contactsData));
            }
        }
    }
}
