/*
 * Binds the profile layout's views, copies the working profile copy (preSavedEditedProfile) into
 * display views and edit fields section by section, and takes a newly picked picture. UpdateInfo
 * leans on three helpers: Fill sets a text view and its edit field and hides the view when the
 * value is empty, Close shows a section and hides its editor, and Year turns 0 into a blank.
 * InstanciateVariables must run before UpdateInfo or OnActivityResult, since both use the fields
 * it sets. A picked picture also adds the save menu item, at most once, tracked by
 * MainScreen.showingSaveButton.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using DataClasses;
using Tools;

namespace TaltaTra
{
    public partial class MainScreen
    {
        public partial class Profile
        {
            /// <summary>
            /// Looks up the views of fragment_profile; each id is the name of its field.
            /// </summary>
            public void InstanciateVariables(View v)
            {
                // Set from Base64 in UpdateInfo on a full refresh and from the picked bitmap in
                // OnActivityResult.
                image_layout = v.FindViewById<ImageView>(Resource.Id.image_layout);
                changePasswordButton = v.FindViewById<LinearLayout>(Resource.Id.changePasswordButton);

                // Basic info
                button_Edit_Basic_Info = v.FindViewById<ImageButton>(Resource.Id.button_Edit_Basic_Info);
                // Display views for basic info; Fill hides any of them whose value is null or
                // empty.
                nameView = v.FindViewById<TextView>(Resource.Id.nameView);
                lastNameView = v.FindViewById<TextView>(Resource.Id.lastNameView);
                emailView = v.FindViewById<TextView>(Resource.Id.emailView);
                nationality_1View = v.FindViewById<TextView>(Resource.Id.nationality_1View);
                nationality_2View = v.FindViewById<TextView>(Resource.Id.nationality_2View);
                // Basic info has one TextInputLayout per field rather than a single edit layout,
                // so UpdateInfo hides these four wrappers one by one instead of calling Close.
                editName_view = v.FindViewById<TextInputLayout>(Resource.Id.editName_view);
                editSecondName_view = v.FindViewById<TextInputLayout>(Resource.Id.editSecondName_view);
                editNationality_1_view = v.FindViewById<TextInputLayout>(Resource.Id.editNationality_1_view);
                editNationality2_view = v.FindViewById<TextInputLayout>(Resource.Id.editNationality2_view);
                // UpdateInfo refills these with the stored values, so opening the editor starts
                // from what is shown.
                editName_text = v.FindViewById<EditText>(Resource.Id.editName_text);
                editSecondName_text = v.FindViewById<EditText>(Resource.Id.editSecondName_text);
                editNationality1_text = v.FindViewById<EditText>(Resource.Id.editNationality1_text);
                editNationality2_text = v.FindViewById<EditText>(Resource.Id.editNationality2_text);

                // Profession
                button_Edit_Profession = v.FindViewById<ImageButton>(Resource.Id.button_Edit_Profession);
                // professionLayout and editProfession_layout form the display/edit pair that Close
                // switches between.
                professionLayout = v.FindViewById<LinearLayout>(Resource.Id.professionLayout);
                professionView = v.FindViewById<TextView>(Resource.Id.professionView);
                professionPlaceView = v.FindViewById<TextView>(Resource.Id.professionPlaceView);
                // A TextView here, filled through Year, so a stored 0 leaves it blank and hidden.
                professionSince = v.FindViewById<TextView>(Resource.Id.professionSince);
                editProfession_layout = v.FindViewById<LinearLayout>(Resource.Id.editProfession_layout);
                editProfessionName_text = v.FindViewById<EditText>(Resource.Id.editProfessionName_text);
                editProfessionPlace_text = v.FindViewById<EditText>(Resource.Id.editProfessionPlace_text);
                editProfessionSince_text = v.FindViewById<EditText>(Resource.Id.editProfessionSince_text);

                // Work experience
                button_Edit_Work_Experience = v.FindViewById<ImageButton>(Resource.Id.button_Edit_Work_Experience);
                // workExperienceLayout and the editor below are the pair for Close; entry 1 has no
                // row layout of its own, only its four views.
                workExperienceLayout = v.FindViewById<LinearLayout>(Resource.Id.workExperienceLayout);
                // Rows 2 and 3 are wrapped, so UpdateInfo can hide a whole entry when its name is
                // empty.
                wExp_2Layout = v.FindViewById<LinearLayout>(Resource.Id.wExp_2Layout);
                wExp_3Layout = v.FindViewById<LinearLayout>(Resource.Id.wExp_3Layout);
                wExpName_1View = v.FindViewById<TextView>(Resource.Id.wExpName_1View);
                wExpPlace_1View = v.FindViewById<TextView>(Resource.Id.wExpPlace_1View);
                wExpTimeFrom_1View = v.FindViewById<TextView>(Resource.Id.wExpTimeFrom_1View);
                wExpTimeTo_1View = v.FindViewById<TextView>(Resource.Id.wExpTimeTo_1View);
                wExpName_2View = v.FindViewById<TextView>(Resource.Id.wExpName_2View);
                wExpPlace_2View = v.FindViewById<TextView>(Resource.Id.wExpPlace_2View);
                wExpTimeFrom_2View = v.FindViewById<TextView>(Resource.Id.wExpTimeFrom_2View);
                wExpTimeTo_2View = v.FindViewById<TextView>(Resource.Id.wExpTimeTo_2View);
                wExpName_3View = v.FindViewById<TextView>(Resource.Id.wExpName_3View);
                wExpPlace_3View = v.FindViewById<TextView>(Resource.Id.wExpPlace_3View);
                wExpTimeFrom_3View = v.FindViewById<TextView>(Resource.Id.wExpTimeFrom_3View);
                wExpTimeTo_3View = v.FindViewById<TextView>(Resource.Id.wExpTimeTo_3View);
                // One editor holds all three entries' fields; Close hides it after a refresh.
                editWorkExperience_layot = v.FindViewById<LinearLayout>(Resource.Id.editWorkExperience_layot);
                editWEName1_text = v.FindViewById<EditText>(Resource.Id.editWEName1_text);
                editWEPlace1_text = v.FindViewById<EditText>(Resource.Id.editWEPlace1_text);
                editWEFrom1_text = v.FindViewById<EditText>(Resource.Id.editWEFrom1_text);
                editWETo1_text = v.FindViewById<EditText>(Resource.Id.editWETo1_text);
                editWEName2_text = v.FindViewById<EditText>(Resource.Id.editWEName2_text);
                editWEPlace2_text = v.FindViewById<EditText>(Resource.Id.editWEPlace2_text);
                editWEFrom2_text = v.FindViewById<EditText>(Resource.Id.editWEFrom2_text);
                editWETo2_text = v.FindViewById<EditText>(Resource.Id.editWETo2_text);
                editWEName3_text = v.FindViewById<EditText>(Resource.Id.editWEName3_text);
                editWEPlace3_text = v.FindViewById<EditText>(Resource.Id.editWEPlace3_text);
                editWEFrom3_text = v.FindViewById<EditText>(Resource.Id.editWEFrom3_text);
                editWETo3_text = v.FindViewById<EditText>(Resource.Id.editWETo3_text);

                // Academic experience
                button_Edit_Academic_Experience = v.FindViewById<ImageButton>(Resource.Id.button_Edit_Academic_Experience);
                // Same structure as work experience: wrapped rows for entries 2 and 3, and none
                // for entry 1.
                academicExperienceLayout = v.FindViewById<LinearLayout>(Resource.Id.academicExperienceLayout);
                acExp_2Layout = v.FindViewById<LinearLayout>(Resource.Id.acExp_2Layout);
                acExp_3Layout = v.FindViewById<LinearLayout>(Resource.Id.acExp_3Layout);
                acExpName_1View = v.FindViewById<TextView>(Resource.Id.acExpName_1View);
                acExpPlace_1View = v.FindViewById<TextView>(Resource.Id.acExpPlace_1View);
                acExpTimeFrom_1View = v.FindViewById<TextView>(Resource.Id.acExpTimeFrom_1View);
                acExpTimeTo_1View = v.FindViewById<TextView>(Resource.Id.acExpTimeTo_1View);
                acExpName_2View = v.FindViewById<TextView>(Resource.Id.acExpName_2View);
                acExpPlace_2View = v.FindViewById<TextView>(Resource.Id.acExpPlace_2View);
                acExpTimeFrom_2View = v.FindViewById<TextView>(Resource.Id.acExpTimeFrom_2View);
                acExpTimeTo_2View = v.FindViewById<TextView>(Resource.Id.acExpTimeTo_2View);
                acExpName_3View = v.FindViewById<TextView>(Resource.Id.acExpName_3View);
                acExpPlace_3View = v.FindViewById<TextView>(Resource.Id.acExpPlace_3View);
                acExpTimeFrom_3View = v.FindViewById<TextView>(Resource.Id.acExpTimeFrom_3View);
                acExpTimeTo_3View = v.FindViewById<TextView>(Resource.Id.acExpTimeTo_3View);
                // Editor for all three academic entries, switched with academicExperienceLayout by
                // Close.
                editAcademicExperience_layout = v.FindViewById<LinearLayout>(Resource.Id.editAcademicExperience_layout);
                editAEName1_text = v.FindViewById<EditText>(Resource.Id.editAEName1_text);
                editAEPlace1_text = v.FindViewById<EditText>(Resource.Id.editAEPlace1_text);
                editAEFrom1_text = v.FindViewById<EditText>(Resource.Id.editAEFrom1_text);
                editAETo1_text = v.FindViewById<EditText>(Resource.Id.editAETo1_text);
                editAEName2_text = v.FindViewById<EditText>(Resource.Id.editAEName2_text);
                editAEPlace2_text = v.FindViewById<EditText>(Resource.Id.editAEPlace2_text);
                editAEFrom2_text = v.FindViewById<EditText>(Resource.Id.editAEFrom2_text);
                editAETo2_text = v.FindViewById<EditText>(Resource.Id.editAETo2_text);
                editAEName3_text = v.FindViewById<EditText>(Resource.Id.editAEName3_text);
                editAEPlace3_text = v.FindViewById<EditText>(Resource.Id.editAEPlace3_text);
                editAEFrom3_text = v.FindViewById<EditText>(Resource.Id.editAEFrom3_text);
                editAETo3_text = v.FindViewById<EditText>(Resource.Id.editAETo3_text);

                // Languages
                button_Edit_Languages = v.FindViewById<ImageButton>(Resource.Id.button_Edit_Languages);
                // Languages, achievements and skills each have four fixed slots and no row
                // layouts; only single empty views are hidden.
                languagesLayout = v.FindViewById<LinearLayout>(Resource.Id.languagesLayout);
                language_1View = v.FindViewById<TextView>(Resource.Id.language_1View);
                language_2View = v.FindViewById<TextView>(Resource.Id.language_2View);
                language_3View = v.FindViewById<TextView>(Resource.Id.language_3View);
                language_4View = v.FindViewById<TextView>(Resource.Id.language_4View);
                editLanguages_layout = v.FindViewById<LinearLayout>(Resource.Id.editLanguages_layout);
                editLanguage1_text = v.FindViewById<EditText>(Resource.Id.editLanguage1_text);
                editLanguage2_text = v.FindViewById<EditText>(Resource.Id.editLanguage2_text);
                editLanguage3_text = v.FindViewById<EditText>(Resource.Id.editLanguage3_text);
                editLanguage4_text = v.FindViewById<EditText>(Resource.Id.editLanguage4_text);

                // Achievements
                button_Edit_Achievements = v.FindViewById<ImageButton>(Resource.Id.button_Edit_Achievements);
                // The achievement views are filled from the profile's merit_1 to merit_4 fields.
                achievementsLayout = v.FindViewById<LinearLayout>(Resource.Id.achievementsLayout);
                achievement1_View = v.FindViewById<TextView>(Resource.Id.achievement1_View);
                achievement2_View = v.FindViewById<TextView>(Resource.Id.achievement2_View);
                achievement3_View = v.FindViewById<TextView>(Resource.Id.achievement3_View);
                achievement4_View = v.FindViewById<TextView>(Resource.Id.achievement4_View);
                editAchievements_layout = v.FindViewById<LinearLayout>(Resource.Id.editAchievements_layout);
                editAchievement1_text = v.FindViewById<EditText>(Resource.Id.editAchievement1_text);
                editAchievement2_text = v.FindViewById<EditText>(Resource.Id.editAchievement2_text);
                editAchievement3_text = v.FindViewById<EditText>(Resource.Id.editAchievement3_text);
                editAchievement4_text = v.FindViewById<EditText>(Resource.Id.editAchievement4_text);

                // Skills
                button_Edit_Skills = v.FindViewById<ImageButton>(Resource.Id.button_Edit_Skills);
                // Skills follow the same four-slot pattern as languages.
                skillsLayout = v.FindViewById<LinearLayout>(Resource.Id.skillsLayout);
                skill_1View = v.FindViewById<TextView>(Resource.Id.skill_1View);
                skill_2View = v.FindViewById<TextView>(Resource.Id.skill_2View);
                skill_3View = v.FindViewById<TextView>(Resource.Id.skill_3View);
                skill_4View = v.FindViewById<TextView>(Resource.Id.skill_4View);
                editSkills_layout = v.FindViewById<LinearLayout>(Resource.Id.editSkills_layout);
                editSkill1_text = v.FindViewById<EditText>(Resource.Id.editSkill1_text);
                editSkill2_text = v.FindViewById<EditText>(Resource.Id.editSkill2_text);
                editSkill3_text = v.FindViewById<EditText>(Resource.Id.editSkill3_text);
                editSkill4_text = v.FindViewById<EditText>(Resource.Id.editSkill4_text);
            }

            /// <summary>
            /// Shows the section named (the names the edit buttons use, "" for all) from
            /// preSavedEditedProfile: the text views show the values, the edit fields hold them for
            /// the next edit, and the edit layouts are closed. Empty entries are hidden.
            /// </summary>
            public void UpdateInfo(string section)
            {
                // Reads only preSavedEditedProfile, the same object OnActivityResult writes the
                // new picture into, so a picked picture shows up on the next full refresh.
                UserProfile p = preSavedEditedProfile;
                // An unrecognised name, for example "Foo", matches no block and changes nothing.
                bool all = section == "";
                // Email and picture are refreshed only on a full update; no section name reaches
                // them.
                if (all)
                {
                    emailView.Text = p.email;
                    // imageUrl holds Base64 image bytes here, decoded and passed to BitmapFactory;
                    // OnActivityResult stores Base64 PNG in the same field.
                    if (p.imageUrl != "" && p.imageUrl != null)
                    {
                        byte[] imageBytes = Convert.FromBase64String(p.imageUrl);
                        image_layout.SetImageBitmap(BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length));
                    }
                }
                if (all || section == "Basic_Info")
                {
                    Fill(nameView, editName_text, p.name);
                    Fill(lastNameView, editSecondName_text, p.lastName);
                    Fill(nationality_1View, editNationality1_text, p.nationality_1);
                    Fill(nationality_2View, editNationality2_text, p.nationality_2);
                    // Basic info has no separate display layout to reveal, so only the edit
                    // wrappers are hidden and the text views stay as Fill left them.
                    editName_view.Visibility = editSecondName_view.Visibility = editNationality_1_view.Visibility = editNationality2_view.Visibility = ViewStates.Gone;
                }
                if (all || section == "Profession")
                {
                    Fill(professionView, editProfessionName_text, p.profession);
                    Fill(professionPlaceView, editProfessionPlace_text, p.professionPlace);
                    // A professionSince of 2015 shows "2015", while 0 gives "", which Fill hides
                    // and also puts blank in the edit field.
                    Fill(professionSince, editProfessionSince_text, Year(p.professionSince));
                    Close(professionLayout, editProfession_layout);
                }
                if (all || section == "Work_Experience")
                {
                    Fill(wExpName_1View, editWEName1_text, p.wExpName_1);
                    Fill(wExpPlace_1View, editWEPlace1_text, p.wExpPlace_1);
                    Fill(wExpTimeFrom_1View, editWEFrom1_text, Year(p.wExpTimeFrom_1));
                    Fill(wExpTimeTo_1View, editWETo1_text, Year(p.wExpTimeTo_1));
                    Fill(wExpName_2View, editWEName2_text, p.wExpName_2);
                    Fill(wExpPlace_2View, editWEPlace2_text, p.wExpPlace_2);
                    Fill(wExpTimeFrom_2View, editWEFrom2_text, Year(p.wExpTimeFrom_2));
                    Fill(wExpTimeTo_2View, editWETo2_text, Year(p.wExpTimeTo_2));
                    Fill(wExpName_3View, editWEName3_text, p.wExpName_3);
                    Fill(wExpPlace_3View, editWEPlace3_text, p.wExpPlace_3);
                    Fill(wExpTimeFrom_3View, editWEFrom3_text, Year(p.wExpTimeFrom_3));
                    Fill(wExpTimeTo_3View, editWETo3_text, Year(p.wExpTimeTo_3));
                    // The whole row is hidden when its name is empty, even if place or years are
                    // set; for example, wExpName_2 "" with wExpPlace_2 "X" hides row 2.
                    wExp_2Layout.Visibility = Shown(p.wExpName_2);
                    wExp_3Layout.Visibility = Shown(p.wExpName_3);
                    // Done after filling so the section comes back in display mode; a section-only
                    // call leaves other sections' edit state as it was.
                    Close(workExperienceLayout, editWorkExperience_layot);
                }
                if (all || section == "Academic_Experience")
                {
                    Fill(acExpName_1View, editAEName1_text, p.acExpName_1);
                    Fill(acExpPlace_1View, editAEPlace1_text, p.acExpPlace_1);
                    Fill(acExpTimeFrom_1View, editAEFrom1_text, Year(p.acExpTimeFrom_1));
                    Fill(acExpTimeTo_1View, editAETo1_text, Year(p.acExpTimeTo_1));
                    Fill(acExpName_2View, editAEName2_text, p.acExpName_2);
                    Fill(acExpPlace_2View, editAEPlace2_text, p.acExpPlace_2);
                    Fill(acExpTimeFrom_2View, editAEFrom2_text, Year(p.acExpTimeFrom_2));
                    Fill(acExpTimeTo_2View, editAETo2_text, Year(p.acExpTimeTo_2));
                    Fill(acExpName_3View, editAEName3_text, p.acExpName_3);
                    Fill(acExpPlace_3View, editAEPlace3_text, p.acExpPlace_3);
                    Fill(acExpTimeFrom_3View, editAEFrom3_text, Year(p.acExpTimeFrom_3));
                    Fill(acExpTimeTo_3View, editAETo3_text, Year(p.acExpTimeTo_3));
                    // Same rule as for work rows: an empty name hides the entire academic row.
                    acExp_2Layout.Visibility = Shown(p.acExpName_2);
                    acExp_3Layout.Visibility = Shown(p.acExpName_3);
                    Close(academicExperienceLayout, editAcademicExperience_layout);
                }
                if (all || section == "Languages")
                {
                    Fill(language_1View, editLanguage1_text, p.language_1);
                    Fill(language_2View, editLanguage2_text, p.language_2);
                    Fill(language_3View, editLanguage3_text, p.language_3);
                    Fill(language_4View, editLanguage4_text, p.language_4);
                    // Close switches only this section back to display; no row hiding applies to
                    // languages.
                    Close(languagesLayout, editLanguages_layout);
                }
                if (all || section == "Achievements")
                {
                    Fill(achievement1_View, editAchievement1_text, p.merit_1);
                    Fill(achievement2_View, editAchievement2_text, p.merit_2);
                    Fill(achievement3_View, editAchievement3_text, p.merit_3);
                    Fill(achievement4_View, editAchievement4_text, p.merit_4);
                    Close(achievementsLayout, editAchievements_layout);
                }
                if (all || section == "Skills")
                {
                    Fill(skill_1View, editSkill1_text, p.skill_1);
                    Fill(skill_2View, editSkill2_text, p.skill_2);
                    Fill(skill_3View, editSkill3_text, p.skill_3);
                    Fill(skill_4View, editSkill4_text, p.skill_4);
                    Close(skillsLayout, editSkills_layout);
                }
            }

            /// <summary>
            /// Null and "" are treated alike; whitespace-only text counts as present and stays
            /// visible.
            /// </summary>
            static ViewStates Shown(string text)
            {
                return text == "" || text == null ? ViewStates.Gone : ViewStates.Visible;
            }

            // A year of 0 means unset and is shown blank, as the edit handlers store a blank as 0.
            static string Year(int year)
            {
                // For example 1999 gives "1999" and 0 gives "", so Fill hides the view.
                return year != 0 ? year.ToString() : "";
            }

            static void Fill(TextView view, EditText edit, string text)
            {
                // Null text clears both the view and the edit field; the editor always mirrors
                // what is displayed.
                view.Text = text;
                view.Visibility = Shown(text);
                edit.Text = text;
            }

            static void Close(LinearLayout showLayout, LinearLayout editLayout)
            {
                // Display is forced visible even if the section has no non-empty values; the empty
                // views inside it stay hidden.
                showLayout.Visibility = ViewStates.Visible;
                editLayout.Visibility = ViewStates.Gone;
            }

            /// <summary>
            /// The picture picked for request 0 is shown and kept in the profile as Base64 PNG,
            /// to be uploaded with the save item.
            /// </summary>
            public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // Only request code 0 with an OK result and an intent is handled; a cancelled pick
                // leaves both the image and the profile unchanged.
                if (requestCode != 0 || resultCode != Result.Ok || data == null)
                    return;
                // The picked Uri is kept alongside the Base64 copy written below.
                newImageUri = data.Data;
                Bitmap bitmap = ImageTools.GetBitmap(Activity, newImageUri);
                // Shown at once, before any save, while the bytes go only into the working profile
                // copy.
                image_layout.SetImageBitmap(bitmap);
                using (var stream = new MemoryStream())
                {
                    // PNG is lossless and ignores the quality argument; the full PNG is held in
                    // memory and again as a Base64 string about 4/3 its size.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                    preSavedEditedProfile.imageUrl = Convert.ToBase64String(stream.ToArray());
                }
                // The flag lives on MainScreen and is shared, so the save item is inflated into
                // actionBarMenu once rather than once per picked picture.
                if (!MainScreen.showingSaveButton)
                {
                    Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                    MainScreen.showingSaveButton = true;
                }
            }
        }
    }
}
