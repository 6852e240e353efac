/*
 * Shows the profile of the contact picked in the contacts list. OnCreate sets the layout and
 * InstantiateViews then looks up the views; only after that does UpdateInfo run, since it writes
 * into those fields. UpdateInfo downloads the profile for Application.selectedSharedContact, using
 * the user's email and session token, and fills each section. An optional entry that is empty or
 * null is hidden, and a section is hidden when all of its entries are. The LinkedIn button gets a
 * click handler only when the profile has a link.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using DataClasses;
using Newtonsoft.Json;
using static Tools.CommunitactionTools;
using System.Net.Http;
using Android.Graphics;
using Android.Content.Res;
using Android.Content.PM;
using Android.Content;
using Android.Provider;
using Tools;
using System.Net.Mail;
using System.Net.Mime;
using Android.Net;
using System.Threading.Tasks;
using Android.Text;
using static Android.Widget.CompoundButton;
using Android.Util;

namespace TaltaTra
{
    [Activity(Label = "TaltaTra", Icon = "@drawable/logo_round_75x75", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    class Activity_SharedContactProfile : Activity
    {
        /// <summary>
        /// Set once the download succeeds and read again by the LinkedIn click handler, which uses
        /// the profile held at the moment of the tap.
        /// </summary>
        private UserProfile _userProfile;

        // Initializing the views

        ImageButton linkedInButton;

        /// <summary>
        /// The profession row's three text views, hidden together when the profile has no
        /// profession.
        /// </summary>
        TextView professionView;
        TextView professionPlaceView;
        TextView professionSinceView;

        /// <summary>
        /// Merits, skills and languages each have four fixed slots, and each slot is its own view
        /// that can be hidden by itself.
        /// </summary>
        TextView merit_1View;
        TextView merit_2View;
        TextView merit_3View;
        TextView merit_4View;


        TextView skill_1View;
        TextView skill_2View;
        TextView skill_3View;
        TextView skill_4View;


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

        /// <summary>
        /// Each experience entry has a name, a place, and from and to times; there are three
        /// academic and three work entries, each wrapped in its own layout.
        /// </summary>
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

        TextView wExpPlace_2View;
        TextView wExpTimeFrom_2View;
        TextView wExpTimeTo_2View;

        TextView wExpName_3View;
        TextView wExpPlace_3View;
        TextView wExpTimeFrom_3View;
        TextView wExpTimeTo_3View;

        TextView wExpName_2View;


        // EXPERIENCE LAYOUTS 

        LinearLayout acExp_1Layout;
        /// <summary>
        /// The second and third entry layouts are hidden when their name is empty; the first entry
        /// layout is always left visible.
        /// </summary>
        LinearLayout acExp_2Layout;
        LinearLayout acExp_3Layout;

        LinearLayout wExp_1Layout;
        LinearLayout wExp_2Layout;
        LinearLayout wExp_3Layout;

        // Initializing the views
        LinearLayout meritsLayout;
        LinearLayout skillsLayout;
        LinearLayout languagesLayout;
        LinearLayout academicExperienceLayout;
        LinearLayout workExperienceLayout;

        ImageView profileImage;


        /// <summary>
        /// OnCreate returns before the profile arrives, so the screen shows the inflated layout as
        /// it is until UpdateInfo fills it.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // Important to call the onCreate() method in the inherited class
            base.OnCreate(bundle);


            // This must come before InstantiateViews, because FindViewById searches the content
            // view set here.
            SetContentView(Resource.Layout.usersProfile);

            InstantiateViews();

            // RunOnUiThread with an async lambda means the UI is updated after the await with no
            // extra marshalling. A failed download or a reply that is not a profile is caught
            // here and the user is told.
            RunOnUiThread(async () =>
            {
                // JsonSerializationException derives from JsonException, so the empty-reply
                // exception thrown by UpdateInfo lands here along with malformed JSON. Errors of
                // other types are not caught by this handler.
                try
                {
                    await UpdateInfo();
                }
                catch (JsonException ex)
                {
                    Console.WriteLine(ex);
                    // Deserialization is the only step that throws a JSON exception, and it runs
                    // before any view is written, so the screen keeps its layout defaults.
                    Application.UserSnackBar.SetText("Could not connect to the server. Please, try again in a while").Show();
                }
            });

        }
        /// <summary>
        /// Meaningful only after SetContentView with the profile layout. It caches every view
        /// UpdateInfo writes to except the LinkedIn button and the profession container, which
        /// UpdateInfo finds itself.
        /// </summary>
        public void InstantiateViews()
        {
            // FindViewById returns null for an id that is not in the current layout, and that null
            // only surfaces later when UpdateInfo uses the field.
            profileImage = FindViewById<ImageView>(Resource.Id.userImage);

            // The six entry layouts let UpdateInfo hide a whole experience entry, labels and all,
            // with one call.
            acExp_1Layout = FindViewById<LinearLayout>(Resource.Id.academicExperienceLayout_1);
            acExp_2Layout = FindViewById<LinearLayout>(Resource.Id.academicExperienceLayout_2);
            acExp_3Layout = FindViewById<LinearLayout>(Resource.Id.academicExperienceLayout_3);

            wExp_1Layout = FindViewById<LinearLayout>(Resource.Id.workExperienceLayout_1);
            wExp_2Layout = FindViewById<LinearLayout>(Resource.Id.workExperienceLayout_2);
            wExp_3Layout = FindViewById<LinearLayout>(Resource.Id.workExperienceLayout_3);

            professionView = FindViewById<TextView>(Resource.Id.professionView);
            professionPlaceView = FindViewById<TextView>(Resource.Id.professionPlaceView);
            professionSinceView = FindViewById<TextView>(Resource.Id.professionSinceView);

            // These containers let UpdateInfo hide a whole section with one call once none of its
            // entries has text.
            meritsLayout = FindViewById<LinearLayout>(Resource.Id.meritsLayout);
            skillsLayout = FindViewById<LinearLayout>(Resource.Id.skillsLayout);
            languagesLayout = FindViewById<LinearLayout>(Resource.Id.languagesLayout);
            academicExperienceLayout = FindViewById<LinearLayout>(Resource.Id.academicExperienceLayout);
            workExperienceLayout = FindViewById<LinearLayout>(Resource.Id.workExperienceLayout);

            merit_1View = FindViewById<TextView>(Resource.Id.merit_1View);
            merit_2View = FindViewById<TextView>(Resource.Id.merit_2View);
            merit_3View = FindViewById<TextView>(Resource.Id.merit_3View);
            merit_4View = FindViewById<TextView>(Resource.Id.merit_4View);

            skill_1View = FindViewById<TextView>(Resource.Id.skill_1View);
            skill_2View = FindViewById<TextView>(Resource.Id.skill_2View);
            skill_3View = FindViewById<TextView>(Resource.Id.skill_3View);
            skill_4View = FindViewById<TextView>(Resource.Id.skill_4View);

            nameView = FindViewById<TextView>(Resource.Id.nameView);
            lastNameView = FindViewById<TextView>(Resource.Id.lastNameView);
            emailView = FindViewById<TextView>(Resource.Id.userEmailView);

            nationality_1View = FindViewById<TextView>(Resource.Id.nationality_1View);
            nationality_2View = FindViewById<TextView>(Resource.Id.nationality_2View);

            language_1View = FindViewById<TextView>(Resource.Id.language_1View);
            language_2View = FindViewById<TextView>(Resource.Id.language_2View);
            language_3View = FindViewById<TextView>(Resource.Id.language_3View);
            language_4View = FindViewById<TextView>(Resource.Id.language_4View);


            acExpName_1View = FindViewById<TextView>(Resource.Id.acExpName_1View);
            acExpPlace_1View = FindViewById<TextView>(Resource.Id.acExpPlace_1View);
            acExpTimeFrom_1View = FindViewById<TextView>(Resource.Id.acExpTimeFrom_1View);
            acExpTimeTo_1View = FindViewById<TextView>(Resource.Id.acExpTimeTo_1View);

            acExpName_2View = FindViewById<TextView>(Resource.Id.acExpName_2View);
            acExpPlace_2View = FindViewById<TextView>(Resource.Id.acExpPlace_2View);
            acExpTimeFrom_2View = FindViewById<TextView>(Resource.Id.acExpTimeFrom_2View);
            acExpTimeTo_2View = FindViewById<TextView>(Resource.Id.acExpTimeTo_2View);


            acExpName_3View = FindViewById<TextView>(Resource.Id.acExpName_3View);
            acExpPlace_3View = FindViewById<TextView>(Resource.Id.acExpPlace_3View);
            acExpTimeFrom_3View = FindViewById<TextView>(Resource.Id.acExpTimeFrom_3View);
            acExpTimeTo_3View = FindViewById<TextView>(Resource.Id.acExpTimeTo_3View);

            wExpName_1View = FindViewById<TextView>(Resource.Id.wExpName_1View);
            wExpPlace_1View = FindViewById<TextView>(Resource.Id.wExpPlace_1View);
            wExpTimeFrom_1View = FindViewById<TextView>(Resource.Id.wExpTimeFrom_1View);
            wExpTimeTo_1View = FindViewById<TextView>(Resource.Id.wExpTimeTo_1View);

            wExpName_2View = FindViewById<TextView>(Resource.Id.wExpName_2View);
            wExpPlace_2View = FindViewById<TextView>(Resource.Id.wExpPlace_2View);
            wExpTimeFrom_2View = FindViewById<TextView>(Resource.Id.wExpTimeFrom_2View);
            wExpTimeTo_2View = FindViewById<TextView>(Resource.Id.wExpTimeTo_2View);

            wExpName_3View = FindViewById<TextView>(Resource.Id.wExpName_3View);
            wExpPlace_3View = FindViewById<TextView>(Resource.Id.wExpPlace_3View);
            wExpTimeFrom_3View = FindViewById<TextView>(Resource.Id.wExpTimeFrom_3View);
            wExpTimeTo_3View = FindViewById<TextView>(Resource.Id.wExpTimeTo_3View);

        }


        /// <summary>
        /// Hides in here set Gone and never set Visible again. That is enough because this runs
        /// once per activity on a freshly inflated layout, where every view starts as the layout
        /// defines it.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateInfo()
        {

            // The server returns JSON for the whole profile. A failed download ("") or a "null"
            // reply gives no profile, which is thrown to the caller like any other bad reply.
            string contactProfileString = await Tools.CommunitactionTools.ServerConnection.ContactFunctions.DownloadContactProfile(Application.userProfile.email, Application.userProfile.tokenSession, Application.selectedSharedContact);
            // The raw reply is put into the exception message, so the log written by OnCreate
            // shows exactly what the server sent.
            _userProfile = JsonConvert.DeserializeObject<UserProfile>(contactProfileString) ?? throw new JsonSerializationException("No profile in the reply: \"" + contactProfileString + "\"");
            nameView.Text = "caca";
            Console.WriteLine(_userProfile.name);
            Console.WriteLine("");
            nameView.Text = _userProfile.name;

            lastNameView.Text = _userProfile.lastName;

            // Profile picture

            nationality_1View.Text = _userProfile.nationality_1;

            // imageUrl is decoded as Base64 image bytes, the same way as the avatar in the
            // contacts list. When it is empty, the image view keeps whatever the layout gives it.
            if (_userProfile.imageUrl != "" && _userProfile.imageUrl != null)
            {
                byte[] imageBytes = Convert.FromBase64String(_userProfile.imageUrl);
                Bitmap imageBitMap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                profileImage.SetImageBitmap(imageBitMap);
            }

            if (_userProfile.nationality_2 == "" || _userProfile.nationality_2 == null)
            {
                nationality_2View.Visibility = ViewStates.Gone;
            }
            else
            {
                nationality_2View.Text = _userProfile.nationality_2;
            }

            // The profession decides for the whole row: place and since are hidden with it, and
            // are shown, even if empty, whenever a profession is present.
            if (_userProfile.profession == "" || _userProfile.profession == null)
            {
                professionView.Visibility = ViewStates.Gone;
                professionPlaceView.Visibility = ViewStates.Gone;
                professionSinceView.Visibility = ViewStates.Gone;
                // The row's container has no field and is looked up here by its id.
                FindViewById<LinearLayout>(Resource.Id.professionLayout).Visibility = ViewStates.Gone;
            }
            else
            {
                professionView.Text = _userProfile.profession;
                professionPlaceView.Text = _userProfile.professionPlace;
                // professionSince is turned to text with ToString and no zero check, unlike the
                // experience times below.
                professionSinceView.Text = _userProfile.professionSince.ToString();
            }

            //Languages
            language_1View.Text = _userProfile.language_1;
            // Languages 2 to 4 are each hidden on their own, so gaps close up: with language_2 and
            // language_4 set and language_3 empty, two rows show.
            if (_userProfile.language_2 == "" || _userProfile.language_2 == null)
            {
                language_2View.Visibility = ViewStates.Gone;
            }
            else
            {
                language_2View.Text = _userProfile.language_2;
            }
            if (_userProfile.language_3 == "" || _userProfile.language_3 == null)
            {
                language_3View.Visibility = ViewStates.Gone;
            }
            else
            {
                language_3View.Text = _userProfile.language_3;
            }
            if (_userProfile.language_4 == "" || _userProfile.language_4 == null)
            {
                language_4View.Visibility = ViewStates.Gone;
            }
            else
            {
                language_4View.Text = _userProfile.language_4;
            }
            // The whole section is hidden only when every field is empty or null.
            if (string.IsNullOrEmpty(_userProfile.language_1) && string.IsNullOrEmpty(_userProfile.language_2) && string.IsNullOrEmpty(_userProfile.language_3) && string.IsNullOrEmpty(_userProfile.language_4))
            {
                // Reached, for example, when all four are null. A profile with only language_3 set
                // keeps the section and shows a blank first row above language_3.
                languagesLayout.Visibility = ViewStates.Gone;
            }
            // acexp

            acExpName_1View.Text = _userProfile.acExpName_1;
            acExpPlace_1View.Text = _userProfile.acExpPlace_1;
            // A time of 0 means unset and is shown as an empty string: 2015 shows "2015", while 0
            // shows "".
            if (_userProfile.acExpTimeFrom_1 != 0)
                acExpTimeFrom_1View.Text = _userProfile.acExpTimeFrom_1.ToString();
            else
                acExpTimeFrom_1View.Text = "";
            if (_userProfile.acExpTimeTo_1 != 0)
                acExpTimeTo_1View.Text = _userProfile.acExpTimeTo_1.ToString();
            else
                acExpTimeTo_1View.Text = "";


            // The second entry is judged by its name only, so with no name its place and times are
            // not shown even if they are present.
            if (_userProfile.acExpName_2 == "" || _userProfile.acExpName_2 == null)
            {
                acExp_2Layout.Visibility = ViewStates.Gone;
            }
            else
            {
                acExpName_2View.Text = _userProfile.acExpName_2;
                acExpPlace_2View.Text = _userProfile.acExpPlace_2;
                if (_userProfile.acExpTimeFrom_2 != 0)
                    acExpTimeFrom_2View.Text = _userProfile.acExpTimeFrom_2.ToString();
                else
                    acExpTimeFrom_2View.Text = "";
                if (_userProfile.acExpTimeTo_2 != 0)
                    acExpTimeTo_2View.Text = _userProfile.acExpTimeTo_2.ToString();
                else
                    acExpTimeTo_2View.Text = "";
            }
            // The third entry is checked by itself, so it can show while the second is hidden.
            if (_userProfile.acExpName_3 == "" || _userProfile.acExpName_3 == null)
            {
                acExp_3Layout.Visibility = ViewStates.Gone;
            }
            else
            {
                acExpName_3View.Text = _userProfile.acExpName_3;
                acExpPlace_3View.Text = _userProfile.acExpPlace_3;
                if (_userProfile.acExpTimeFrom_3 != 0)
                    acExpTimeFrom_3View.Text = _userProfile.acExpTimeFrom_3.ToString();
                else
                    acExpTimeFrom_3View.Text = "";
                if (_userProfile.acExpTimeTo_3 != 0)
                    acExpTimeTo_3View.Text = _userProfile.acExpTimeTo_3.ToString();
                else
                    acExpTimeTo_3View.Text = "";
            }
            // The section is only collapsed when all three names are empty or null.
            if (string.IsNullOrEmpty(_userProfile.acExpName_1) && string.IsNullOrEmpty(_userProfile.acExpName_2) && string.IsNullOrEmpty(_userProfile.acExpName_3))
            {
                academicExperienceLayout.Visibility = ViewStates.Gone;
            }
            // wexp

            wExpName_1View.Text = _userProfile.wExpName_1;
            wExpPlace_1View.Text = _userProfile.wExpPlace_1;
            if (_userProfile.wExpTimeFrom_1 != 0)
                wExpTimeFrom_1View.Text = _userProfile.wExpTimeFrom_1.ToString();
            else
                wExpTimeFrom_1View.Text = "";
            if (_userProfile.wExpTimeTo_1 != 0)
                wExpTimeTo_1View.Text = _userProfile.wExpTimeTo_1.ToString();
            else
                wExpTimeTo_1View.Text = "";

            // Work entries follow the academic rules: the first is always shown, while the second
            // and third are hidden as a whole when they have no name.
            if (_userProfile.wExpName_2 == "" || _userProfile.wExpName_2 == null)
            {
                wExp_2Layout.Visibility = ViewStates.Gone;
            }
            else
            {
                wExpName_2View.Text = _userProfile.wExpName_2;
                wExpPlace_2View.Text = _userProfile.wExpPlace_2;
                if (_userProfile.wExpTimeFrom_2 != 0)
                    wExpTimeFrom_2View.Text = _userProfile.wExpTimeFrom_2.ToString();
                else
                    wExpTimeFrom_2View.Text = "";
                if (_userProfile.wExpTimeTo_2 != 0)
                    wExpTimeTo_2View.Text = _userProfile.wExpTimeTo_2.ToString();
                else
                    wExpTimeTo_2View.Text = "";
            }
            if (_userProfile.wExpName_3 == "" || _userProfile.wExpName_3 == null)
            {
                wExp_3Layout.Visibility = ViewStates.Gone;
            }
            else
            {
                wExpName_3View.Text = _userProfile.wExpName_3;
                wExpPlace_3View.Text = _userProfile.wExpPlace_3;
                if (_userProfile.wExpTimeFrom_3 != 0)
                    wExpTimeFrom_3View.Text = _userProfile.wExpTimeFrom_3.ToString();
                else
                    wExpTimeFrom_3View.Text = "";
                if (_userProfile.wExpTimeTo_3 != 0)
                    wExpTimeTo_3View.Text = _userProfile.wExpTimeTo_3.ToString();
                else
                    wExpTimeTo_3View.Text = "";
            }
            // This uses the same empty-or-null rule as the academic section above.
            if (string.IsNullOrEmpty(_userProfile.wExpName_1) && string.IsNullOrEmpty(_userProfile.wExpName_2) && string.IsNullOrEmpty(_userProfile.wExpName_3))
            {
                workExperienceLayout.Visibility = ViewStates.Gone;
            }
            //Merits
            if (_userProfile.merit_1 == "" || _userProfile.merit_1 == null)
            {
                // Unlike languages, the first merit and the first skill can be hidden as well,
                // because all four slots are checked.
                merit_1View.Visibility = ViewStates.Gone;
            }
            else
            {
                merit_1View.Text = _userProfile.merit_1;
            }
            if (_userProfile.merit_2 == "" || _userProfile.merit_2 == null)
            {
                merit_2View.Visibility = ViewStates.Gone;
            }
            else
            {
                merit_2View.Text = _userProfile.merit_2;
            }
            if (_userProfile.merit_3 == "" || _userProfile.merit_3 == null)
            {
                merit_3View.Visibility = ViewStates.Gone;
            }
            else
            {
                merit_3View.Text = _userProfile.merit_3;
            }
            if (_userProfile.merit_4 == "" || _userProfile.merit_4 == null)
            {
                merit_4View.Visibility = ViewStates.Gone;
            }
            else
            {
                merit_4View.Text = _userProfile.merit_4;
            }
            // The section is hidden only when every merit is empty or null.
            if (string.IsNullOrEmpty(_userProfile.merit_1) && string.IsNullOrEmpty(_userProfile.merit_2) && string.IsNullOrEmpty(_userProfile.merit_3) && string.IsNullOrEmpty(_userProfile.merit_4))
            {
                meritsLayout.Visibility = ViewStates.Gone;
            }
            //Skills
            if (_userProfile.skill_1 == "" || _userProfile.skill_1 == null)
            {
                skill_1View.Visibility = ViewStates.Gone;
            }
            else
            {
                skill_1View.Text = _userProfile.skill_1;
            }
            if (_userProfile.skill_2 == "" || _userProfile.skill_2 == null)
            {
                skill_2View.Visibility = ViewStates.Gone;
            }
            else
            {
                skill_2View.Text = _userProfile.skill_2;
            }
            if (_userProfile.skill_3 == "" || _userProfile.skill_3 == null)
            {
                skill_3View.Visibility = ViewStates.Gone;
            }
            else
            {
                skill_3View.Text = _userProfile.skill_3;
            }
            if (_userProfile.skill_4 == "" || _userProfile.skill_4 == null)
            {
                skill_4View.Visibility = ViewStates.Gone;
            }
            else
            {
                skill_4View.Text = _userProfile.skill_4;
            }
            // The skills section collapses under the same all-empty rule as the merits above it.
            if (string.IsNullOrEmpty(_userProfile.skill_1) && string.IsNullOrEmpty(_userProfile.skill_2) && string.IsNullOrEmpty(_userProfile.skill_3) && string.IsNullOrEmpty(_userProfile.skill_4))
            {
                skillsLayout.Visibility = ViewStates.Gone;
            }

            // Found here rather than in InstantiateViews; the profession container is the only
            // other view looked up inside UpdateInfo.
            linkedInButton = FindViewById<ImageButton>(Resource.Id.linkedInButton);

            // The else-if condition is the exact complement, so one of the two branches always
            // runs.
            if (_userProfile.linkedInURL == "" || _userProfile.linkedInURL == null)
            {
                linkedInButton.Visibility = ViewStates.Gone;
            }
            else if (_userProfile.linkedInURL != "" && _userProfile.linkedInURL != null)
            {
                linkedInButton.Visibility = ViewStates.Visible;
                // The handler is added only when a link exists, and UpdateInfo runs once per
                // activity, so each tap starts a single intent.
                linkedInButton.Click += (sender, e) =>
                {
                    var uri = Android.Net.Uri.Parse(_userProfile.linkedInURL);
                    var intent = new Intent(Intent.ActionView, uri);
                    // A link with no scheme, or one no app handles, cannot be started.
                    try
                    {
                        // This is the activity's own StartActivity, while the contacts adapter
                        // goes through its stored context.
                        StartActivity(intent);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                };
            }




        }

        /// <summary>
        /// A click listener for Android's view API. Deriving from Java.Lang.Object is how a C#
        /// class implements a Java interface in Xamarin.Android. It keeps the activity and a
        /// profile for its OnClick.
        /// </summary>
        private class ButtonClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private Activity activity;
            private UserProfile _data;

            public ButtonClickListener(Activity activity, UserProfile data)
            {
                this.activity = activity;
                _data = data;
            }

            public void OnClick(Android.Views.View v)
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }
    }
}
