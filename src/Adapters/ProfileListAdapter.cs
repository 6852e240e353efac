/*
 * Binds user profiles to Android list rows in one of two modes, chosen by the extraInfo string
 * given to the constructor. "Contacts" fills contact rows from userContactList; any other value
 * fills profile rows from list and picks which profile fields the row's four detail lines show.
 * Every GetView call inflates a new row and attaches fresh click handlers to it. In profile rows,
 * a tap serializes a copy of the profile to JSON and opens ProfileDataLayout with it under the
 * "tarjetUserProfile" extra, and the CYDARIA button sends a smaller copy to TaltaTra.Contact. The
 * LinkedIn button in either mode opens the stored URL with a view intent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using DataClasses;
using System.Collections.Generic;
using System;
using Android.Graphics;
using TaltaTra;
using static Android.Content.ContentResolver;

namespace Adapters
{
    public class ProfileListAdapter : BaseAdapter<UserProfile> {
        /// <summary>
        /// Activity used to inflate rows and start activities; it is also handed to each
        /// CydariaButtonListener.
        /// </summary>
        Activity context;
        /// <summary>
        /// Stays null when the constructor receives null, and the profile-row branch of GetView
        /// runs only when it is non-null.
        /// </summary>
        private List<UserProfile> list;
        /// <summary>
        /// "Contacts" selects contact rows; otherwise it names the detail category, and a value
        /// matching no switch case leaves the detail TextViews with the layout's own text.
        /// </summary>
        private string extraInfo;
        /// <summary>
        /// Overwritten on every profile-row GetView call, so it holds the ImageView of the most
        /// recently bound row, not of any particular position.
        /// </summary>
        ImageView imageView;
        /// <summary>
        /// Read only in Contacts mode, by the same position GetView receives for list.
        /// </summary>
        List<UserProfile> userContactList;
        /// <summary>
        /// Both lists are stored by reference, so later changes to the caller's lists show up on
        /// the next GetView call.
        /// </summary>
        public ProfileListAdapter(Activity _context,List<UserProfile> _list,string _extraInfo,List<UserProfile> _userContactList = null) {
            context = _context;
            if(_list != null)
                list = _list;
            extraInfo = _extraInfo;
            userContactList = _userContactList;
        }

        /// <summary>
        /// The row count always comes from list, even in Contacts mode where rows read
        /// userContactList by position. There, userContactList needs at least list.Count entries.
        /// </summary>
        public override int Count {
            get {
                return list.Count;
            }
        }

        /// <summary>
        /// The position doubles as the id, so ids are not stable when items are inserted or
        /// removed.
        /// </summary>
        public override long GetItemId(int position) {
            return position;
        }
        /// <summary>
        /// Reads list in both modes, never userContactList.
        /// </summary>
        public override UserProfile this[int index] {
            get {
                return list[index];
            }
        }

        /// <summary>
        /// Both branches discard convertView and inflate a new row. convertView comes back
        /// unchanged only when extraInfo is not "Contacts" and list is null.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) {
            View view = convertView;


            
            
           // String == is an ordinal, case-sensitive comparison, so "contacts" falls through to
           // the profile-row branch.
           if (extraInfo == "Contacts") //Contact list is being created
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ContactList_Activity_UserRow, parent, false);

                TextView Mail = view.FindViewById<TextView>(Resource.Id.eMail); 
                TextView Company = view.FindViewById<TextView>(Resource.Id.company);
                TextView Name = view.FindViewById<TextView>(Resource.Id.name);
                ImageView profileCircleIcon = view.FindViewById<ImageView>(Resource.Id.imageViewProfile);
                ImageButton linkedIn = view.FindViewById<ImageButton>(Resource.Id.linkedInPersonBtn);
                
                

                // A TextView whose layout uses marquee ellipsizing scrolls its text only while
                // selected.
                Mail.Selected = true;
                Company.Selected = true;
                Name.Selected = true;
                



                // Contact rows read userContactList at this position, not the item returned by the
                // indexer.
                Mail.Text = userContactList[position].email;
                Name.Text = userContactList[position].name + " " + userContactList[position].lastName;



                
                //If a url with an image is included in the profile then the image is shown
                if (userContactList[position].imageUrl != null && userContactList[position].imageUrl != "")
                {
                    // imageUrl holds Base64-encoded image bytes, not a URL; they are decoded and
                    // turned into a Bitmap directly.
                    byte[] imageBytes = System.Convert.FromBase64String(userContactList[position].imageUrl);
                    Bitmap bitmapImage = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                    profileCircleIcon.SetImageBitmap(bitmapImage);
                }

                //IF there is no linkedIn URL, then th button to check is not shown, else then it is made visible.
                if (userContactList[position].linkedInURL == "" || userContactList[position].linkedInURL == null)
                {

                    // A null or empty URL hides the button entirely, and Gone also frees its
                    // layout space.
                    linkedIn.Visibility = ViewStates.Gone;
                }
                else if (userContactList[position].linkedInURL != "" && userContactList[position].linkedInURL != null)
                {
                    linkedIn.Visibility = ViewStates.Visible;
                }
                // The handler reads userContactList[position] when tapped, not when bound, so it
                // opens whatever entry sits at that index at tap time.
                linkedIn.Click += delegate
                {

                    System.Console.WriteLine(userContactList[position].linkedInURL);
                    // Android.Net.Uri.Parse does not validate; a URL without a scheme reaches
                    // StartActivity, whose ActivityNotFoundException when no app handles it is
                    // logged.
                    var uri = Android.Net.Uri.Parse(userContactList[position].linkedInURL);
                    var intent = new Intent(Intent.ActionView, uri);

                    

                    try {
                        context.StartActivity(intent);
                    } catch (System.Exception e) {
                        System.Console.WriteLine(e);
                    }

                };

                
            } else if(list != null){ //IF a list of users is te one being created
                // Profile rows use a separate layout that has the name, icon, detail lines,
                // CYDARIA button and LinkedIn button.
                view = context.LayoutInflater.Inflate(Resource.Layout.ListsLayoutRow, parent, false);
                // The row's profile, which every handler below captures.
                UserProfile item = this[position];
                view.FindViewById<TextView>(Resource.Id.nameTextView).Text = item.name +" "+ item.lastName; //Each row in list has user's name

                imageView = view.FindViewById<ImageView>(Resource.Id.imageViewProfile);

                // An empty string and null are treated alike: both get the default icon.
                if (item.imageUrl != null && item.imageUrl != "") {
                    //Each row has user's profile icon if available
                    byte[] imageBytes = System.Convert.FromBase64String(item.imageUrl);
                    // Only the bitmap decoding and assignment sit inside the try. A failure there
                    // is logged and the row keeps the image its layout already shows.
                    try {
                        Bitmap bitmapImage = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                        imageView.SetImageBitmap(bitmapImage);
                    } catch (System.Exception e) {
                        System.Console.WriteLine(e);
                        System.Console.WriteLine();
                    }


                } else {//If no profile icon is available a default icon is shown
                    // The drawable resource is shown when the profile carries no image data.
                    imageView.SetImageResource(Resource.Drawable.ProfileIcon);

                }
                //Depending on the data fields to need to be show in the row separate text views show the information in each row
                switch (extraInfo)
                {
                    // pField names the category and p1 to p4 take its values. For example, a
                    // professionSince that prints as 2015 makes p3 read "Since 2015", and p4 is
                    // blanked.
                    case "Profession":
                        view.FindViewById<TextView>(Resource.Id.pField).Text = "Profession:";
                        view.FindViewById<TextView>(Resource.Id.p1).Text = item.profession;
                        view.FindViewById<TextView>(Resource.Id.p2).Text = item.professionPlace;
                        view.FindViewById<TextView>(Resource.Id.p3).Text = "Since " + item.professionSince.ToString();
                        view.FindViewById<TextView>(Resource.Id.p4).Text = "";
                        break;
                    // Languages and Interests are the only categories that fill all four lines.
                    case "Languages":
                        view.FindViewById<TextView>(Resource.Id.pField).Text = "Languages:";
                        view.FindViewById<TextView>(Resource.Id.p1).Text = item.language_1;
                        view.FindViewById<TextView>(Resource.Id.p2).Text = item.language_2;
                        view.FindViewById<TextView>(Resource.Id.p3).Text = item.language_3;
                        view.FindViewById<TextView>(Resource.Id.p4).Text = item.language_4;
                        break;
                    // Academic and work categories have three entries, so p4 is set to empty text
                    // instead of keeping the layout's placeholder.
                    case "Academic_Experience":
                        view.FindViewById<TextView>(Resource.Id.pField).Text = "Academics:";
                        view.FindViewById<TextView>(Resource.Id.p1).Text = item.acExpName_1;
                        view.FindViewById<TextView>(Resource.Id.p2).Text = item.acExpName_2;
                        view.FindViewById<TextView>(Resource.Id.p3).Text = item.acExpName_3;
                        view.FindViewById<TextView>(Resource.Id.p4).Text = "";
                        break;
                    case "Work_Experience":
                        view.FindViewById<TextView>(Resource.Id.pField).Text = "Work Experience:";
                        view.FindViewById<TextView>(Resource.Id.p1).Text = item.wExpName_1;
                        view.FindViewById<TextView>(Resource.Id.p2).Text = item.wExpName_2;
                        view.FindViewById<TextView>(Resource.Id.p3).Text = item.wExpName_3;
                        view.FindViewById<TextView>(Resource.Id.p4).Text = "";
                        break;
                    case "Interests":
                        view.FindViewById<TextView>(Resource.Id.pField).Text = "Interests:";
                        view.FindViewById<TextView>(Resource.Id.p1).Text = item.interest_1;
                        view.FindViewById<TextView>(Resource.Id.p2).Text = item.interest_2;
                        view.FindViewById<TextView>(Resource.Id.p3).Text = item.interest_3;
                        view.FindViewById<TextView>(Resource.Id.p4).Text = item.interest_4;
                        break;

                }


                //Generates the CYDARIA Button that corresponds to a y CYDARIA is enabled for that particular user 
                //and disabled in ohther rows
                var cydariaButton = view.FindViewById<Button>(Resource.Id.buttonRow);
                // The listener keeps the row's profile; its own OnClick decides whether anything
                // opens.
                cydariaButton.SetOnClickListener(new CydariaButtonListener(context, item));

                // A value of 0 hides the button. Any other value, such as 3, leaves the visibility
                // the freshly inflated layout gives it.
                if (item.connectedAnyTime == 0) {
                    cydariaButton.Visibility = ViewStates.Gone;
                }

                //A click listener is added to each row in the list so that when users tap on a row
                //the app shows the data card of the user whose row was tapped
                TextView name = view.FindViewById<TextView>(Resource.Id.nameTextView);
                // Tapping anywhere on the row opens the profile card; the linkedIn and CYDARIA buttons
                // consume their own taps.
                view.Click += (sender, e) => {

                    // The copy is built at tap time from the captured item. Only the fields listed
                    // here are set, and any other UserProfile member reaches the JSON with the
                    // value a new UserProfile holds.
                    UserProfile userData = new UserProfile(){
                        imageUrl = item.imageUrl,
                        name = item.name,
                        lastName= item.lastName,
                        connectedAnyTime=item.connectedAnyTime,
                        email = item.email,
                        linkedInURL = item.linkedInURL,
                        nationality_1= item.nationality_1,
                        nationality_2= item.nationality_2,
                        language_1 = item.language_1,
                        language_2 = item.language_2,
                        language_3 = item.language_3,
                        language_4 = item.language_4,
                        profession = item.profession,
                        professionPlace = item.professionPlace,
                        professionSince = item.professionSince,
                        interest_1 = item.interest_1,
                        interest_1_more = item.interest_1_more,
                        interest_2 = item.interest_2,
                        interest_2_more = item.interest_2_more,
                        interest_3 = item.interest_3,
                        interest_3_more = item.interest_3_more,
                        interest_4 = item.interest_4,
                        interest_4_more = item.interest_4_more,
                        acExpName_1 = item.acExpName_1,
                        acExpPlace_1 = item.acExpPlace_1,
                        acExpTimeFrom_1 = item.acExpTimeFrom_1,
                        acExpTimeTo_1 = item.acExpTimeTo_1,
                        acExpName_2 = item.acExpName_2,
                        acExpPlace_2 = item.acExpPlace_2,
                        acExpTimeFrom_2 = item.acExpTimeFrom_2,
                        acExpTimeTo_2 = item.acExpTimeTo_2,
                        acExpName_3 = item.acExpName_3,
                        acExpPlace_3 = item.acExpPlace_3,
                        acExpTimeFrom_3 = item.acExpTimeFrom_3,
                        acExpTimeTo_3 = item.acExpTimeTo_3,
                        wExpName_1 = item.wExpName_1,
                        wExpPlace_1 = item.wExpPlace_1,
                        wExpTimeFrom_1 = item.wExpTimeFrom_1,
                        wExpTimeTo_1 = item.wExpTimeTo_1,
                        wExpName_2 = item.wExpName_2,
                        wExpPlace_2 = item.wExpPlace_2,
                        wExpTimeFrom_2 = item.wExpTimeFrom_2,
                        wExpTimeTo_2 = item.wExpTimeTo_2,
                        wExpName_3 = item.wExpName_3,
                        wExpPlace_3 = item.wExpPlace_3,
                        wExpTimeFrom_3 = item.wExpTimeFrom_3,
                        wExpTimeTo_3 = item.wExpTimeTo_3,
                        merit_1 = item.merit_1,
                        merit_2 = item.merit_2,
                        merit_3 = item.merit_3,
                        merit_4 = item.merit_4,
                        skill_1 = item.skill_1,
                        skill_2 = item.skill_2,
                        skill_3 = item.skill_3,
                        skill_4 = item.skill_4,
                    };
                    // The profile travels as a JSON string extra. The receiving activity has to
                    // read the same key, spelled as here.
                    Intent intent = new Intent(context, typeof(ProfileDataLayout));
                    string info = Newtonsoft.Json.JsonConvert.SerializeObject(userData);
                    intent.PutExtra("tarjetUserProfile", info);

                    context.StartActivity(intent);
                };
                //If a user has no linkedin account then a linkedIn button is shown as a button or invisible depending
                // on if the user has a linkedIn account or notc
                ImageButton linkedIn = view.FindViewById<ImageButton>(Resource.Id.linkedInPersonBtn);

                // Same rule as in contact rows: null or empty hides the button, anything else
                // shows it.
                if (item.linkedInURL == "" || item.linkedInURL == null) {
                    linkedIn.Visibility = ViewStates.Gone;
                } else if (item.linkedInURL != "" && item.linkedInURL != null) {
                    linkedIn.Visibility = ViewStates.Visible;
                }

                // item is captured per row, so each button opens its own row's URL. As in contact
                // rows, a StartActivity exception is only written to the console.
                linkedIn.Click += delegate {

                    System.Console.WriteLine(item.linkedInURL);

                    var uri = Android.Net.Uri.Parse(item.linkedInURL);
                    var intent = new Intent(Intent.ActionView, uri);

                    try {
                        context.StartActivity(intent);
                    } catch (System.Exception e) {
                        System.Console.WriteLine(e);
                    }

                };
            }

            // The row is returned with its handlers attached; nothing is cached for reuse.
            return view;
        }

        /// <summary>
        /// Deriving from Java.Lang.Object lets the instance be passed to Android as a Java click
        /// listener. OnClick builds the same detailed copy as the row tap in GetView, minus
        /// connectedAnyTime, and opens ProfileDataLayout.
        /// </summary>
        class NameViewListener : Java.Lang.Object, View.IOnClickListener {
            Activity activity;
            UserProfile _data;

            public NameViewListener(Activity activity, UserProfile data) {
                this.activity = activity;
                this._data = data;
            }
            public void OnClick(View v) {
                // The whole copy-serialize-start sequence is inside one try. Any exception is
                // logged, and no activity opens.
                try {
                    UserProfile userData = new UserProfile() {
                        imageUrl = _data.imageUrl,
                        name = _data.name,
                        lastName = _data.lastName,
                        email = _data.email,
                        linkedInURL = _data.linkedInURL,
                        nationality_1 = _data.nationality_1,
                        nationality_2 = _data.nationality_2,
                        language_1 = _data.language_1,
                        language_2 = _data.language_2,
                        language_3 = _data.language_3,
                        language_4 = _data.language_4,
                        profession = _data.profession,
                        professionPlace = _data.professionPlace,
                        professionSince = _data.professionSince,
                        interest_1 = _data.interest_1,
                        interest_1_more = _data.interest_1_more,
                        interest_2 = _data.interest_2,
                        interest_2_more = _data.interest_2_more,
                        interest_3 = _data.interest_3,
                        interest_3_more = _data.interest_3_more,
                        interest_4 = _data.interest_4,
                        interest_4_more = _data.interest_4_more,
                        acExpName_1 = _data.acExpName_1,
                        acExpPlace_1 = _data.acExpPlace_1,
                        acExpTimeFrom_1 = _data.acExpTimeFrom_1,
                        acExpTimeTo_1 = _data.acExpTimeTo_1,
                        acExpName_2 = _data.acExpName_2,
                        acExpPlace_2 = _data.acExpPlace_2,
                        acExpTimeFrom_2 = _data.acExpTimeFrom_2,
                        acExpTimeTo_2 = _data.acExpTimeTo_2,
                        acExpName_3 = _data.acExpName_3,
                        acExpPlace_3 = _data.acExpPlace_3,
                        acExpTimeFrom_3 = _data.acExpTimeFrom_3,
                        acExpTimeTo_3 = _data.acExpTimeTo_3,
                        wExpName_1 = _data.wExpName_1,
                        wExpPlace_1 = _data.wExpPlace_1,
                        wExpTimeFrom_1 = _data.wExpTimeFrom_1,
                        wExpTimeTo_1 = _data.wExpTimeTo_1,
                        wExpName_2 = _data.wExpName_2,
                        wExpPlace_2 = _data.wExpPlace_2,
                        wExpTimeFrom_2 = _data.wExpTimeFrom_2,
                        wExpTimeTo_2 = _data.wExpTimeTo_2,
                        wExpName_3 = _data.wExpName_3,
                        wExpPlace_3 = _data.wExpPlace_3,
                        wExpTimeFrom_3 = _data.wExpTimeFrom_3,
                        wExpTimeTo_3 = _data.wExpTimeTo_3,
                        merit_1 = _data.merit_1,
                        merit_2 = _data.merit_2,
                        merit_3 = _data.merit_3,
                        merit_4 = _data.merit_4,
                        skill_1 = _data.skill_1,
                        skill_2 = _data.skill_2,
                        skill_3 = _data.skill_3,
                        skill_4 = _data.skill_4,
                    };
                    // Uses the stored activity as the intent's context and the same extra key as
                    // the row tap.
                    Intent intent = new Intent(activity, typeof(ProfileDataLayout));
                    string info = Newtonsoft.Json.JsonConvert.SerializeObject(userData);
                    intent.PutExtra("tarjetUserProfile", info);

                    activity.StartActivity(intent);
                } catch (System.Exception e) {
                    System.Console.WriteLine("010101010   " + e);
                }
            }
        }
        

        /// <summary>
        /// Click listener for the CYDARIA button. It opens TaltaTra.Contact for another user's
        /// profile, with a reduced field set.
        /// </summary>
        public class CydariaButtonListener : Java.Lang.Object, View.IOnClickListener
        {
            UserProfile item;
            Android.Content.Context context;
            public CydariaButtonListener(Android.Content.Context _context,UserProfile _item) {
                 item = _item;
                context = _context;
            }
            public void OnClick(View v)
            {
               
                // The row's email is compared with the signed-in user's profile held statically in
                // TaltaTra.Application. Tapping the button on one's own row does nothing.
                if (item.email !=TaltaTra.Application.userProfile.email) {

                    // Only image, email, names, first nationality, first language, profession and
                    // three interests are copied; every other field keeps a new UserProfile's
                    // value.
                    UserProfile userData = new UserProfile() {
                        imageUrl = item.imageUrl,
                        email = item.email,
                        name = item.name,
                        lastName = item.lastName,
                        nationality_1 = item.nationality_1,

                        language_1 = item.language_1,

                        profession = item.profession,

                        interest_1 = item.interest_1,
                        interest_2 = item.interest_2,
                        interest_3 = item.interest_3,
                    };
                    // Unlike the row tap, this opens TaltaTra.Contact, but it passes the profile
                    // under the same "tarjetUserProfile" key.
                    Intent intent = new Intent(context, typeof(TaltaTra.Contact));
                    string info = Newtonsoft.Json.JsonConvert.SerializeObject(userData);
                    intent.PutExtra("tarjetUserProfile", info);

                    context.StartActivity(intent);

                }
            }

            public System.Action HandleOnClick
            {
                get;
                set;
            }
        }
    }

   
}
