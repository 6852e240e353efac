/*
 * Loads the signed-in user's contacts from the server into the shared Application.contactsData
 * list and binds them to the fragment's list view, and keeps the action bar title in step with a
 * navigation drawer. LoadData wraps the download in a progress dialog that is shown and hidden on
 * the UI thread, and stores any fresh tokenContacts on the shared user profile. The drawer toggle
 * sets a fixed title when the drawer opens and the current fragment's title when it closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Adapters;
using Newtonsoft.Json;
using SQLite;
using static Tools.CommunitactionTools;
using Debug = System.Diagnostics.Debug;
using Environment = Android.OS.Environment;
using File = System.IO.File;
using Uri = Android.Net.Uri;

namespace TaltaTra {
    public partial class MainScreen : Activity {
        public partial class Contacts : Fragment {
            public async Task LoadData() {
                parentActivity.RunOnUiThread(() => {
                    ProgressDialog.SetMessage("Loading contacts...");
                    ProgressDialog.Show();
                });
                try {
                    // The signed-in email is sent twice, along with the session token. The reply's
                    // contactsData field is itself a JSON string, which is why it is deserialized
                    // a second time below.
                    var contactsJson = await ServerConnection.UserFunctions.DownloadContactsData(TaltaTra.Application.userProfile.email, TaltaTra.Application.userProfile.tokenSession, TaltaTra.Application.userProfile.email);
                    var retrievedContacts = JsonConvert.DeserializeObject<DataClasses.RetrievedContacts>(contactsJson);
                    // A null or empty contactsData leaves the previously loaded
                    // Application.contactsData in place rather than clearing it, and the adapter
                    // below is then rebuilt over that older list.
                    if (retrievedContacts.contactsData != null && retrievedContacts.contactsData != "")
                        TaltaTra.Application.contactsData = JsonConvert.DeserializeObject<List<DataClasses.ContactData>>(retrievedContacts.contactsData);
                    if (retrievedContacts.tokenContacts != null && retrievedContacts.tokenContacts != "")
                        TaltaTra.Application.userProfile.tokenContacts = retrievedContacts.tokenContacts;
                    var adapter = new ContactsAdapter(Activity, TaltaTra.Application.contactsData);
                    contactsListView.Adapter = adapter;
                    adapter.NotifyDataSetChanged();
                    Console.WriteLine(TaltaTra.Application.contactsData.Count);
                    Console.WriteLine("");
                } catch (Exception e) {
                    Console.WriteLine(e);
                }
                // Runs whether or not the download threw, so after a logged exception the snackbar
                // reflects whatever list was left from an earlier load.
                if (TaltaTra.Application.contactsData.Count == 0)
                    UserSnackbar
                        .SetText("Your contacts list is empty")
                        .Show();
                parentActivity.RunOnUiThread(() => {
                    ProgressDialog.Hide();
                });
            }
        }
    }

    public class MyActionBarDrawerToggle : Android.Support.V7.App.ActionBarDrawerToggle {
        private readonly Activity mHostActivity;
        private int mOpenedResource;
        private int mClosedResource;

        public MyActionBarDrawerToggle(Activity host,
            Android.Support.V4.Widget.DrawerLayout drawerLayout,
            int openedResource, int closedResource)
            : base(host, drawerLayout, openedResource, closedResource) {
            this.mHostActivity = host;
            this.mOpenedResource = openedResource;
            // The closed title comes from MainScreen.currentFragmentTitle, not from
            // closedResource, which reaches only the base constructor.
            this.mClosedResource = MainScreen.currentFragmentTitle;
        }

        public override void OnDrawerOpened(Android.Views.View drawerView) {
            base.OnDrawerOpened(drawerView);

            mHostActivity.ActionBar.SetTitle(mOpenedResource);
        }

        public override void OnDrawerClosed(Android.Views.View drawerView) {
            base.OnDrawerClosed(drawerView);
            // Read again on every close, so the title follows whichever fragment became current
            // while the drawer was open.
            mClosedResource = MainScreen.currentFragmentTitle;
            mHostActivity.ActionBar.SetTitle(mClosedResource);
        }

      public override void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) {
            base.OnDrawerSlide(drawerView, slideOffset);      
        }
    }   
}
