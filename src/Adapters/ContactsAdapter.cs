/*
 * Binds a list of contact records to rows of a list view, each row showing name, email, phone and
 * avatar, plus a LinkedIn button and a cancel button. A row tap stores the contact's realEmail in
 * the shared Application state and opens Activity_SharedContactProfile, which loads the profile
 * for that value. Confirming cancel runs a background round trip: it downloads the user's full
 * contact list, drops the entries matching this row's email and phone, and uploads the rest with
 * the current contacts token. It then refreshes the Contacts fragment and this adapter on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DataClasses;
using TaltaTra;
using Newtonsoft.Json;
using Tools;

namespace Adapters
{
    public class ContactsAdapter : BaseAdapter<ContactData>
    {
        Activity context;

        /// <summary>
        /// The constructor lets this list be omitted, yet Count, the indexer and GetView all read
        /// it with no null check, so a list must be passed before the adapter is attached to a
        /// view.
        /// </summary>
        List<ContactData> userContactList;

        /// <summary>
        /// Reassigned on every GetView call, so it only ever holds the image view of the row built
        /// most recently.
        /// </summary>
        ImageView contactImage;
        public ContactsAdapter(Activity _context, List<ContactData> _userContactList = null)
        {

            context = _context;
            userContactList = _userContactList;
        }
        public override int Count
        {
            get
            {
                return userContactList.Count;
            }
        }
        public override long GetItemId(int position)
        {
            return position;
        }

        public override ContactData this[int index]
        {
            get
            {
                return userContactList[index];
            }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            View view = convertView;


            // A new cell is inflated on every call and convertView is not used, so each row's
            // click handlers go onto a fresh view and do not build up on a recycled one.
            view = context.LayoutInflater.Inflate(Resource.Layout.contactCell, parent, false);

            TextView emailTV = view.FindViewById<TextView>(Resource.Id.userEmail);

            TextView phoneTV = view.FindViewById<TextView>(Resource.Id.userPhoneNumber);

            TextView usernameTV = view.FindViewById<TextView>(Resource.Id.userName);
            contactImage = view.FindViewById<ImageView>(Resource.Id.userImage);
            ImageButton linkedInButton = view.FindViewById<ImageButton>(Resource.Id.communication_icon);
            ImageButton cancelButton = view.FindViewById<ImageButton>(Resource.Id.contact_cancel_ImageButton);
            // A TextView only runs marquee scrolling of long text while it is selected, so this
            // matters only if the layout turns marquee on.
            emailTV.Selected = true;
            phoneTV.Selected = true;
            usernameTV.Selected = true;
            emailTV.Text = userContactList[position].email;
            phoneTV.Text = userContactList[position].phoneNumber;
            // A null part is joined as an empty string, so a name "Ana" with a null lastName shows
            // as "Ana " with a trailing space.
            usernameTV.Text = userContactList[position].name + " " + userContactList[position].lastName;
            // The avatar is Base64 image data: a string that is not Base64 makes Convert throw,
            // and bytes that are not an image give a null bitmap.
            if (userContactList[position].avatar != "" && userContactList[position].avatar != null)
            {
                byte[] imageBytes = Convert.FromBase64String(userContactList[position].avatar);
                Bitmap imageBitMap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                contactImage.SetImageBitmap(imageBitMap);

            }
            if (userContactList[position].linkedInURL == "" || userContactList[position].linkedInURL == null)
            {
                linkedInButton.Visibility = ViewStates.Gone;
            }
            else if (userContactList[position].linkedInURL != "" && userContactList[position].linkedInURL != null)
            {
                linkedInButton.Visibility = ViewStates.Visible;

            }
            // Сode for linkedIn button
            linkedInButton.Click += (sender, e) =>
            {
                // The link is read at tap time, from whatever item is then at the position
                // captured when the row was built.
                var uri = Android.Net.Uri.Parse(userContactList[position].linkedInURL);
                var intent = new Intent(Intent.ActionView, uri);
                // A link with no scheme, or one no app handles, cannot be started.
                try
                {
                    context.StartActivity(intent);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            };
            // Cancel button code

            cancelButton.Click += (sender, e) =>
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(context);
                builder.SetMessage("Are you sure you want to cancel the meeting?");

                builder.SetPositiveButton("Yes", (object x, DialogClickEventArgs v) =>
                {

                    // The network work runs on a pool thread, so the dialog callback does not
                    // block the UI thread while it waits.
                    Task.Run(async () =>
                    {
                        string contactsJson = await Tools.CommunitactionTools.ServerConnection.UserFunctions.DownloadContactsData(TaltaTra.Application.userProfile.email, TaltaTra.Application.userProfile.tokenSession, TaltaTra.Application.userProfile.email);
                        // The reply carries the contact list as a JSON string inside contactsData,
                        // which is why that list is deserialized a second time.
                        RetrievedContacts retrievedContacts = JsonConvert.DeserializeObject<RetrievedContacts>(contactsJson);
                        if (retrievedContacts.contactsData != null)
                            TaltaTra.Application.contactsData = JsonConvert.DeserializeObject<List<ContactData>>(retrievedContacts.contactsData);
                        // A token sent back by the server replaces the stored one, and the upload
                        // below passes that newer token.
                        if (retrievedContacts.tokenContacts != null)
                            TaltaTra.Application.userProfile.tokenContacts = retrievedContacts.tokenContacts;
                        // Contacts are matched on both email and phone. The list is walked from
                        // the end, so a removal never skips the element that follows it and every
                        // duplicate goes.
                        for (int i = TaltaTra.Application.contactsData.Count - 1; i >= 0; i--)
                        {
                            // Both fields must match: an entry with the same email but a different
                            // phone number stays in the list.
                            if (TaltaTra.Application.contactsData[i].email == userContactList[position].email && TaltaTra.Application.contactsData[i].phoneNumber == userContactList[position].phoneNumber)
                                TaltaTra.Application.contactsData.Remove(TaltaTra.Application.contactsData[i]);
                        }
                        // The whole trimmed list is serialized back to JSON and uploaded, with the
                        // user's email in both email slots, as in the download above.
                        await Tools.CommunitactionTools.ServerConnection.UserFunctions.UploadContactsData(TaltaTra.Application.userProfile.email, TaltaTra.Application.userProfile.tokenSession, TaltaTra.Application.userProfile.email, TaltaTra.Application.userProfile.tokenContacts, JsonConvert.SerializeObject(TaltaTra.Application.contactsData));
                        // The fragment is compared by reference, so the Contacts list reloads only
                        // when it is the fragment now shown.
                        if (TaltaTra.Application.CurrentFragment == TaltaTra.MainScreen.Contacts.currentFragment)
                            context.RunOnUiThread(async () => await ((TaltaTra.MainScreen.Contacts)TaltaTra.MainScreen.Contacts.currentFragment).LoadData());

                        // Posted to the UI thread, as the list view must be told there.
                        context.RunOnUiThread(() => NotifyDataSetChanged());//This will notify the list view object that your underlying data has been changed 
                    });
                });
                builder.SetNegativeButton("No", (object x, DialogClickEventArgs v) =>
                {
                    // An AlertDialog closes by itself when one of its buttons is pressed, so this
                    // branch only disposes the builder.
                    builder.Dispose();
                });

                AlertDialog dialog = builder.Create();
                dialog.Show();
            };
            
            view.Click += (sender, e) =>
            {
                // This must be set before StartActivity, because the profile screen reads
                // selectedSharedContact when it loads.
                TaltaTra.Application.selectedSharedContact = userContactList[position].realEmail;

                Intent intent = new Intent(context, typeof(Activity_SharedContactProfile));

                context.StartActivity(intent);

            };
            return view;
        }

    }


}
