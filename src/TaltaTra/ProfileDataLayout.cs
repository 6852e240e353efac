/*
 * Shows a read-only profile card for one user, passed in as JSON under the "tarjetUserProfile"
 * intent extra. OnCreate deserializes the profile and decides whether the contact and LinkedIn
 * buttons appear. It then binds every view field in InstantiateViews and fills them in UpdateInfo,
 * which must come after it. UpdateInfo hides each optional entry that is null or empty, collapses
 * a whole section once all its entries are blank, and treats a zero year as unset. The contact
 * button passes a reduced copy of the profile to the Contact activity under the same extra key,
 * and the LinkedIn button opens the stored link through ACTION_VIEW.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Net;
using Debug = System.Diagnostics.Debug;
using File = System.IO.File;
using Uri = Android.Net.Uri;
using SQLite;

namespace TaltaTra
{
    /// <summary>
    /// Locks the screen to portrait, so the card is laid out only in that orientation.
    /// </summary>
    [Activity(Label = "TaltaTra", Icon = "@drawable/logo_round_75x75", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]

    public class ProfileDataLayout : Activity {

        private class ButtonClickListener : Java.Lang.Object , Android.Views.View.IOnClickListener  {
            private Activity activity;
            private DataClasses.UserProfile _data;

            public ButtonClickListener(Activity activity, DataClasses.UserProfile data) {
                this.activity = activity;
                this._data = data;
            }

            public void OnClick(Android.Views.View v) {
                try {
                } catch (Exception e) {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// The profile on display, deserialized once in OnCreate. UpdateInfo reads every displayed
        /// value from it, and the button handlers read it when tapped.
        /// </summary>
        private DataClasses.UserProfile _userProfile;
        // Icons
        private ImageButton cydariaButton;
        private ImageButton linkedInButton;
        // Data view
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
        // Layouts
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

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            // Has to come before any FindViewById call, since those look up views in this inflated
            // layout.
            SetContentView(Resource.Layout.ProfileDataLayout);
            
            #region Menu Buttons

            // Looked up here rather than in InstantiateViews, because its visibility and click
            // handler are set before InstantiateViews runs.
            cydariaButton = FindViewById<ImageButton>(Resource.Id.TaltaTraButton);
            // The caller must put the profile JSON under this key. The profile is dereferenced
            // just below and in every later step, so a missing extra stops the screen from being
            // built.
            var databaseUserDataJson = Intent.GetStringExtra("tarjetUserProfile");
            // "FromFriends" defaults to false, so callers that omit it keep the cydaria button unless
            // the contact check below hides it.
            bool fromFriends = Intent.GetBooleanExtra("FromFriends",false);
            // This check and the connectedAnyTime check below can only hide the button and never
            // show it again. The button therefore stays visible only when FromFriends is false and
            // connectedAnyTime is nonzero.
            if (fromFriends) cydariaButton.Visibility = ViewStates.Gone;
            _userProfile = Newtonsoft.Json.JsonConvert.DeserializeObject<DataClasses.UserProfile>(databaseUserDataJson);

            // Hide cydaria button if is not a contact
            if (_userProfile.connectedAnyTime == 0) cydariaButton.Visibility = ViewStates.Gone;
            
            // To contact info
            cydariaButton.Click += (sender, e) => {
                // A tap on a card showing the signed-in user's own email does nothing. For any
                // other email it opens the Contact activity.
                if (_userProfile.email != TaltaTra.Application.userProfile.email) {
                    // Only the image, email, names, first nationality, first language, profession
                    // and the three interests are copied. Every other field of the new profile
                    // keeps its default, so the Contact screen receives no merits, skills,
                    // experience or LinkedIn link.
                    DataClasses.UserProfile tempProfile = new DataClasses.UserProfile() {
                        imageUrl = _userProfile.imageUrl,
                        email = _userProfile.email,
                        name = _userProfile.name,
                        lastName = _userProfile.lastName,
                        nationality_1 = _userProfile.nationality_1,
                        language_1 = _userProfile.language_1,
                        profession = _userProfile.profession,
                        interest_1 = _userProfile.interest_1,
                        interest_2 = _userProfile.interest_2,
                        interest_3 = _userProfile.interest_3
                    };
                    Intent intent = new Intent(this, typeof(Contact));
                    string dataProfile = Newtonsoft.Json.JsonConvert.SerializeObject(tempProfile);
                    // The same extra key is reused, so the Contact activity reads its profile
                    // under "tarjetUserProfile" just as this screen does.
                    intent.PutExtra("tarjetUserProfile", dataProfile);
                    StartActivity(intent);
                }
            };

            linkedInButton = FindViewById<ImageButton>(Resource.Id.LinkedInAppButton);
            // The else-if condition is the exact negation of this one, so exactly one of the two
            // branches runs.
            if (_userProfile.linkedInURL == "" || _userProfile.linkedInURL == null) {
                linkedInButton.Visibility = ViewStates.Gone;
            } else if (_userProfile.linkedInURL != "" && _userProfile.linkedInURL != null) {
                // The click handler is attached only in this branch, so a profile with no link
                // gets no handler, and each OnCreate adds one handler at most.
                linkedInButton.Visibility = ViewStates.Visible;
                linkedInButton.Click += (sender, e) => {
                    // The stored URL is parsed as is, with no scheme check; whatever activity
                    // handles ACTION_VIEW for it is launched. A link with no scheme, or one no app
                    // handles, cannot be started.
                    Uri webpage = Uri.Parse(_userProfile.linkedInURL);
                    Intent myIntent = new Intent(Intent.ActionView, webpage);
                    // A failed start is only written to the console, so a tap on a link that
                    // cannot be opened shows nothing to the user.
                    try {
                        StartActivity(myIntent);
                    } catch (Exception ex) {
                        Console.WriteLine(ex);
                    }
                };              
            }
            #endregion
            
            // InstantiateViews must run first, because UpdateInfo dereferences every field it
            // assigns. Both also depend on _userProfile having been set above.
            InstantiateViews();
            UpdateInfo();
           
        }

        /// <summary>
        /// Binds each field to its view in ProfileDataLayout by resource id, so it has to run after
        /// SetContentView. The ProfessionLayout container is not kept in a field, and UpdateInfo
        /// looks it up directly when it hides it.
        /// </summary>
        public void InstantiateViews() {
            // Icons
            profileImage = FindViewById<ImageView>(Resource.Id.ProfileImage);
            // Layouts
            acExp_1Layout = FindViewById<LinearLayout>(Resource.Id.AcExp_1Layout);
            acExp_2Layout = FindViewById<LinearLayout>(Resource.Id.AcExp_2Layout);
            acExp_3Layout = FindViewById<LinearLayout>(Resource.Id.AcExp_3Layout);
            wExp_1Layout = FindViewById<LinearLayout>(Resource.Id.WExp_1Layout);
            wExp_2Layout = FindViewById<LinearLayout>(Resource.Id.WExp_2Layout);
            wExp_3Layout = FindViewById<LinearLayout>(Resource.Id.WExp_3Layout);
            meritsLayout = FindViewById<LinearLayout>(Resource.Id.MeritsLayout);
            skillsLayout = FindViewById<LinearLayout>(Resource.Id.SkillsLayout);
            languagesLayout = FindViewById<LinearLayout>(Resource.Id.LanguagesLayout);
            academicExperienceLayout = FindViewById<LinearLayout>(Resource.Id.AcademicExperienceLayout);
            workExperienceLayout = FindViewById<LinearLayout>(Resource.Id.WorkExperienceLayout);

            nameView = FindViewById<TextView>(Resource.Id.Name);
            lastNameView = FindViewById<TextView>(Resource.Id.LastName);
            emailView = FindViewById<TextView>(Resource.Id.Email);
            // nationality
            nationality_1View = FindViewById<TextView>(Resource.Id.Nationality_1);
            nationality_2View = FindViewById<TextView>(Resource.Id.Nationality_2);
            // profession
            professionView = FindViewById<TextView>(Resource.Id.Profession);
            professionPlaceView = FindViewById<TextView>(Resource.Id.ProfessionPlace);
            professionSinceView = FindViewById<TextView>(Resource.Id.ProfessionSince);
            // merits
            merit_1View = FindViewById<TextView>(Resource.Id.Merit_1);
            merit_2View = FindViewById<TextView>(Resource.Id.Merit_2);
            merit_3View = FindViewById<TextView>(Resource.Id.Merit_3);
            merit_4View = FindViewById<TextView>(Resource.Id.Merit_4);
            // skills
            skill_1View = FindViewById<TextView>(Resource.Id.Skill_1);
            skill_2View = FindViewById<TextView>(Resource.Id.Skill_2);
            skill_3View = FindViewById<TextView>(Resource.Id.Skill_3);
            skill_4View = FindViewById<TextView>(Resource.Id.Skill_4);
            // Languages
            language_1View = FindViewById<TextView>(Resource.Id.Language_1);
            language_2View = FindViewById<TextView>(Resource.Id.Language_2);
            language_3View = FindViewById<TextView>(Resource.Id.Language_3);
            language_4View = FindViewById<TextView>(Resource.Id.Language_4);
            // academicExperience 
            acExpName_1View = FindViewById<TextView>(Resource.Id.AcExpName_1);
            acExpPlace_1View = FindViewById<TextView>(Resource.Id.AcExpPlace_1);
            acExpTimeFrom_1View = FindViewById<TextView>(Resource.Id.AcExpTimeFrom_1);
            acExpTimeTo_1View = FindViewById<TextView>(Resource.Id.AcExpTimeTo_1);
            acExpName_2View = FindViewById<TextView>(Resource.Id.AcExpName_2);
            acExpPlace_2View = FindViewById<TextView>(Resource.Id.AcExpPlace_2);
            acExpTimeFrom_2View = FindViewById<TextView>(Resource.Id.AcExpTimeFrom_2);
            acExpTimeTo_2View = FindViewById<TextView>(Resource.Id.AcExpTimeTo_2);
            acExpName_3View = FindViewById<TextView>(Resource.Id.AcExpName_3);
            acExpPlace_3View = FindViewById<TextView>(Resource.Id.AcExpPlace_3);
            acExpTimeFrom_3View = FindViewById<TextView>(Resource.Id.AcExpTimeFrom_3);
            acExpTimeTo_3View = FindViewById<TextView>(Resource.Id.AcExpTimeTo_3);
            // workExperience 
            wExpName_1View = FindViewById<TextView>(Resource.Id.WExpName_1);
            wExpPlace_1View = FindViewById<TextView>(Resource.Id.WExpPlace_1);
            wExpTimeFrom_1View = FindViewById<TextView>(Resource.Id.WExpTimeFrom_1);
            wExpTimeTo_1View = FindViewById<TextView>(Resource.Id.WExpTimeTo_1);
            wExpName_2View = FindViewById<TextView>(Resource.Id.WExpName_2);
            wExpPlace_2View = FindViewById<TextView>(Resource.Id.WExpPlace_2);
            wExpTimeFrom_2View = FindViewById<TextView>(Resource.Id.WExpTimeFrom_2);
            wExpTimeTo_2View = FindViewById<TextView>(Resource.Id.WExpTimeTo_2);
            wExpName_3View = FindViewById<TextView>(Resource.Id.WExpName_3);
            wExpPlace_3View = FindViewById<TextView>(Resource.Id.WExpPlace_3);
            wExpTimeFrom_3View = FindViewById<TextView>(Resource.Id.WExpTimeFrom_3);
            wExpTimeTo_3View = FindViewById<TextView>(Resource.Id.WExpTimeTo_3);

        }

        /// <summary>
        /// Fills the card from _userProfile. A blank optional entry hides its view; a section hides
        /// as a whole only when all its entries are "" or null.
        /// </summary>
        public void UpdateInfo() {
            // Name     
            nameView.Text = _userProfile.name;  // Name
            // Name, last name and first nationality are assigned without any check, so a null
            // value shows as empty text and these views always stay visible.
            lastNameView.Text = _userProfile.lastName; // Last name
            // Nationality
            nationality_1View.Text = _userProfile.nationality_1;
            // Profile Image

            if (_userProfile.imageUrl != "" && _userProfile.imageUrl != null) {
                // imageUrl holds base64-encoded image bytes rather than a link, and they are
                // decoded straight into a bitmap. When it is null or empty, the layout's default
                // image stays in place.
                var imageBytes = Convert.FromBase64String(_userProfile.imageUrl);
                var temporaryImage = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                profileImage.SetImageBitmap(temporaryImage);
            }

            // Throughout this method views are only ever set to Gone, never back to Visible.
            // Running it a second time with a fuller profile would leave the earlier hidden views
            // hidden.
            if (_userProfile.nationality_2 == "" || _userProfile.nationality_2 == null) {
                nationality_2View.Visibility = ViewStates.Gone; 
            } else {
                nationality_2View.Text = _userProfile.nationality_2;
            }
            //Profession
            if (_userProfile.profession == "" || _userProfile.profession == null) {
                // A null or empty profession hides the profession, place and since views along
                // with their container, so place and since are shown only when a profession is
                // set.
                professionView.Visibility = ViewStates.Gone;
                professionPlaceView.Visibility = ViewStates.Gone;
                professionSinceView.Visibility = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.ProfessionLayout).Visibility = ViewStates.Gone;
            }
            else {
                professionView.Text = _userProfile.profession;
                professionPlaceView.Text = _userProfile.professionPlace;
                // Unlike the experience years below, this value goes through ToString with no zero
                // check, so it is always displayed when a profession exists.
                professionSinceView.Text = (_userProfile.professionSince).ToString();
            }

            // Language
            language_1View.Text = _userProfile.language_1;
            // The first language is assigned unconditionally above and never hidden on its own.
            // Languages 2 to 4 each hide when null or empty, for example a profile with only
            // language_1 and language_3 shows two rows.
            if (_userProfile.language_2 == "" || _userProfile.language_2 == null) {
                language_2View.Visibility = ViewStates.Gone;
            } else {
                language_2View.Text = _userProfile.language_2;
            }
            if (_userProfile.language_3 == "" || _userProfile.language_3 == null) {
                language_3View.Visibility = ViewStates.Gone;
            } else {
                language_3View.Text = _userProfile.language_3;
            }
            if (_userProfile.language_4 == "" || _userProfile.language_4 == null) {
                language_4View.Visibility = ViewStates.Gone;
            } else {
                language_4View.Text = _userProfile.language_4;
            }
            // The whole-section checks count null entries as empty, like the row checks above.
            if (string.IsNullOrEmpty(_userProfile.language_1) && string.IsNullOrEmpty(_userProfile.language_2) && string.IsNullOrEmpty(_userProfile.language_3) && string.IsNullOrEmpty(_userProfile.language_4)) {
                languagesLayout.Visibility = ViewStates.Gone;
            }
            // academicExperience
            acExpName_1View.Text = _userProfile.acExpName_1;
            // The first academic row is filled without any check and is never hidden on its own.
            // If acExpName_1 is "" while acExpName_2 is set, the section stays visible with a
            // blank first row above the second.
            acExpPlace_1View.Text = _userProfile.acExpPlace_1;
            // A year of 0 means unset and gives empty text while the view stays visible. For
            // example, acExpTimeFrom_1 = 2010 shows "2010", and 0 shows nothing.
            if(_userProfile.acExpTimeFrom_1 != 0) acExpTimeFrom_1View.Text = _userProfile.acExpTimeFrom_1.ToString();
            else acExpTimeFrom_1View.Text = "";
            if (_userProfile.acExpTimeTo_1 != 0) acExpTimeTo_1View.Text = _userProfile.acExpTimeTo_1.ToString();
            else acExpTimeTo_1View.Text = "";
            // Rows 2 and 3 are decided by the name alone. A row with an empty name is hidden even
            // if its place or years are set, and its place and year views are then left untouched.
            if (_userProfile.acExpName_2 == "" || _userProfile.acExpName_2 == null) {
                acExp_2Layout.Visibility = ViewStates.Gone;
            } else {
                acExpName_2View.Text = _userProfile.acExpName_2;
                acExpPlace_2View.Text = _userProfile.acExpPlace_2;
                if (_userProfile.acExpTimeFrom_2 != 0)
                    acExpTimeFrom_2View.Text = _userProfile.acExpTimeFrom_2.ToString();
                else acExpTimeFrom_2View.Text = "";
                if (_userProfile.acExpTimeTo_2 != 0)
                    acExpTimeTo_2View.Text = _userProfile.acExpTimeTo_2.ToString();
                else acExpTimeTo_2View.Text = "";
            }
            if (_userProfile.acExpName_3== "" || _userProfile.acExpName_3 == null) {
                acExp_3Layout.Visibility = ViewStates.Gone;
            } else {
                acExpName_3View.Text = _userProfile.acExpName_3;
                acExpPlace_3View.Text = _userProfile.acExpPlace_3;
                if (_userProfile.acExpTimeFrom_3 != 0) acExpTimeFrom_3View.Text = _userProfile.acExpTimeFrom_3.ToString();
                else acExpTimeFrom_3View.Text = "";
                if (_userProfile.acExpTimeTo_3 != 0)
                    acExpTimeTo_3View.Text = _userProfile.acExpTimeTo_3.ToString();
                else acExpTimeTo_3View.Text = "";
            }
            // Academic rows 2 and 3 hide on null or empty names, and so does this section when all
            // three names are null or empty.
            if (string.IsNullOrEmpty(_userProfile.acExpName_1) && string.IsNullOrEmpty(_userProfile.acExpName_2) && string.IsNullOrEmpty(_userProfile.acExpName_3)) {
                academicExperienceLayout.Visibility = ViewStates.Gone;
            }
            // workExperience
            wExpName_1View.Text = _userProfile.wExpName_1;
            // The work experience section follows the academic pattern: row 1 is always filled,
            // rows 2 and 3 hide on an empty name, and zero years show as empty text.
            wExpPlace_1View.Text = _userProfile.wExpPlace_1;
            if (_userProfile.wExpTimeFrom_1 != 0) wExpTimeFrom_1View.Text = _userProfile.wExpTimeFrom_1.ToString();
            else wExpTimeFrom_1View.Text = "";
            if (_userProfile.wExpTimeTo_1 != 0) wExpTimeTo_1View.Text = _userProfile.wExpTimeTo_1.ToString();
            else wExpTimeTo_1View.Text = "";
            // Like the academic rows, a blank second work name hides the whole row, whatever its
            // place and years hold.
            if (_userProfile.wExpName_2 == "" || _userProfile.wExpName_2 == null) {
                wExp_2Layout.Visibility = ViewStates.Gone;
            } else {
                wExpName_2View.Text = _userProfile.wExpName_2;
                wExpPlace_2View.Text = _userProfile.wExpPlace_2;
                if (_userProfile.wExpTimeFrom_2 != 0)
                    wExpTimeFrom_2View.Text = _userProfile.wExpTimeFrom_2.ToString();
                else wExpTimeFrom_2View.Text = "";
                if (_userProfile.wExpTimeTo_2 != 0) wExpTimeTo_2View.Text = _userProfile.wExpTimeTo_2.ToString();
                else wExpTimeTo_2View.Text = "";
            }
            if (_userProfile.wExpName_3 == "" || _userProfile.wExpName_3 == null) {
                wExp_3Layout.Visibility = ViewStates.Gone;
            } else {
                wExpName_3View.Text = _userProfile.wExpName_3;
                wExpPlace_3View.Text = _userProfile.wExpPlace_3;
                if (_userProfile.wExpTimeFrom_3 != 0)
                    wExpTimeFrom_3View.Text = _userProfile.wExpTimeFrom_3.ToString();
                else wExpTimeFrom_3View.Text = "";
                if (_userProfile.wExpTimeTo_3 != 0)
                    wExpTimeTo_3View.Text = _userProfile.wExpTimeTo_3.ToString();
                else wExpTimeTo_3View.Text = "";
            }
            // The section disappears only when all three work names are null or empty, so a lone
            // row 3 keeps the section and blank row 1 on screen.
            if (string.IsNullOrEmpty(_userProfile.wExpName_1) && string.IsNullOrEmpty(_userProfile.wExpName_2) && string.IsNullOrEmpty(_userProfile.wExpName_3)) {
                workExperienceLayout.Visibility = ViewStates.Gone;
            }
            // merits

            if (_userProfile.merit_1 == "" || _userProfile.merit_1 == null) {
                // Each merit row hides on its own. For example, with only merit_3 set, merits 1, 2
                // and 4 are gone while the section and merit 3 remain.
                merit_1View.Visibility = ViewStates.Gone;
            } else {
                merit_1View.Text = _userProfile.merit_1;
            }
            if (_userProfile.merit_2 == "" || _userProfile.merit_2 == null) {
                merit_2View.Visibility = ViewStates.Gone;
            } else {
                merit_2View.Text = _userProfile.merit_2;
            }
            if (_userProfile.merit_3 == "" || _userProfile.merit_3 == null) {
                merit_3View.Visibility = ViewStates.Gone;
            } else {
                merit_3View.Text = _userProfile.merit_3;
            }
            if (_userProfile.merit_4 == "" || _userProfile.merit_4 == null) {
                merit_4View.Visibility = ViewStates.Gone;
            } else {
                merit_4View.Text = _userProfile.merit_4;
            }
            // Collapses the merits container only when all four merits are null or empty, using
            // the same blank test as the rows above.
            if(string.IsNullOrEmpty(_userProfile.merit_1) && string.IsNullOrEmpty(_userProfile.merit_2) && string.IsNullOrEmpty(_userProfile.merit_3) && string.IsNullOrEmpty(_userProfile.merit_4)) {
                meritsLayout.Visibility = ViewStates.Gone;
            }
            // skills

            if (_userProfile.skill_1 == "" || _userProfile.skill_1 == null) {
                // Skills follow the same per-row and whole-section rules as merits.
                skill_1View.Visibility = ViewStates.Gone;
            } else {
                skill_1View.Text = _userProfile.skill_1;
            }
            if (_userProfile.skill_2 == "" || _userProfile.skill_2 == null) {
                skill_2View.Visibility = ViewStates.Gone;
            } else {
                skill_2View.Text = _userProfile.skill_2;
            }
            if (_userProfile.skill_3 == "" || _userProfile.skill_3 == null) {
                skill_3View.Visibility = ViewStates.Gone;
            } else {
                skill_3View.Text = _userProfile.skill_3;
            }
            if (_userProfile.skill_4 == "" || _userProfile.skill_4 == null) {
                skill_4View.Visibility = ViewStates.Gone;
            } else {
                skill_4View.Text = _userProfile.skill_4;
            }
            // The skills container is hidden only when none of the four skills has text, so a
            // single skill is enough to keep the section visible.
            if (string.IsNullOrEmpty(_userProfile.skill_1) && string.IsNullOrEmpty(_userProfile.skill_2) && string.IsNullOrEmpty(_userProfile.skill_3) && string.IsNullOrEmpty(_userProfile.skill_4)) {
                skillsLayout.Visibility = ViewStates.Gone;
            }
        }
    }
}
