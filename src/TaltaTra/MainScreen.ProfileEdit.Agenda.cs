/*
 * Lets the user edit profile sections, save the profile and change the password, and shows the
 * agenda screen, which switches between an event calendar and a personal calendar. The seven
 * Rotate handlers share lastInfoEdited and lastEditButtonsPushed. Opening one section clicks the
 * previously open section's button first, and closing a section copies its edit fields into
 * preSavedEditedProfile and calls UpdateInfo with the section's name. SaveProfile then makes that
 * profile Application.userProfile, uploads it and saves it locally. The Agenda fragment waits
 * until both agendas are loaded, then uses the static lastAgendaShowed to choose which calendar
 * fragment fills its container.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Activity = Android.App.Activity;
using Java.Lang;
using Android.Graphics;
using Firebase.Iid;
using Android.Provider;
using Android;
using Android.Content.PM;
using MenuItem = Android.Views.IMenuItem;
using Firebase.Messaging;
using static TaltaTra.MainScreen.Profile;
using Tools;
using Android.Support.Design.Widget;
using static TaltaTra.MainScreen.Agenda;
using static TaltaTra.MainScreen.Agenda.EventCalendarFragment;
using DataClasses;
using Object = Java.Lang.Object;

namespace TaltaTra
{
    public partial class MainScreen : Activity
    {
        public partial class Profile : Android.App.Fragment
        {
            /// <summary>
            /// Click handler for basic info, which toggles between two branches. If another section
            /// (or none) is open, it opens the basic info editor. If basic info is already open, it
            /// copies the four edit fields into preSavedEditedProfile and closes the section.
            /// Section numbers are 1 basic info, 2 profession, 3 work, 4 academic, 5 languages, 6
            /// achievements and 7 skills; 0 means none is open.
            /// </summary>
            private void RotateBasicInfo(object sender, EventArgs e)
            {
                // The value 1 is this section's code. Any other value, including 0, takes the
                // opening branch.
                if (lastInfoEdited != 1)
                {
                    // The static flag keeps the save menu from being inflated into the action bar
                    // more than once. Inflating again would add its items a second time.
                    if (!MainScreen.showingSaveButton)
                    {
                        this.Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                        MainScreen.showingSaveButton = true;
                    }

                    // Hides the read-only views and shows the matching edit views. The closing
                    // branch does not switch them back itself.
                    nameView.Visibility = ViewStates.Gone;
                    lastNameView.Visibility = ViewStates.Gone;
                    nationality_1View.Visibility = ViewStates.Gone;
                    nationality_2View.Visibility = ViewStates.Gone;

                    editName_view.Visibility = ViewStates.Visible;
                    editSecondName_view.Visibility = ViewStates.Visible;
                    editNationality_1_view.Visibility = ViewStates.Visible;
                    editNationality2_view.Visibility = ViewStates.Visible;

                    // Clicks the previously open section's button while lastInfoEdited still holds
                    // that section's code. A handler built like these methods therefore takes its
                    // closing branch and stores that section's fields before this section takes
                    // over. If the two assignments below ran first, that handler would see a
                    // different code and reopen its section instead.
                    if (lastEditButtonsPushed != null)
                    {
                        lastEditButtonsPushed.PerformClick();
                    }

                    // Recorded only after the click above, so that the previous section's handler
                    // has already reset both fields to 0 and null.
                    lastInfoEdited = 1;
                    lastEditButtonsPushed = button_Edit_Basic_Info;
                }
                else
                {
                    // Only the in-memory draft is changed here. Nothing reaches
                    // Application.userProfile or the server until SaveProfile runs.
                    preSavedEditedProfile.name = editName_text.Text;
                    preSavedEditedProfile.lastName = editSecondName_text.Text;
                    preSavedEditedProfile.nationality_1 = editNationality1_text.Text;
                    preSavedEditedProfile.nationality_2 = editNationality2_text.Text;

                    // The section name tells UpdateInfo which part of the profile was edited.
                    // Afterwards both fields are cleared so the next click on any section's button
                    // opens that section.
                    UpdateInfo("Basic_Info");
                    lastInfoEdited = 0;
                    lastEditButtonsPushed = null;
                }
            }

            /// <summary>
            /// Same open/close toggle as RotateBasicInfo, using code 2 and a single layout pair for
            /// the profession views.
            /// </summary>
            private void RotateProfession(object sender, EventArgs e)
            {
                if (lastInfoEdited != 2)
                {
                    if (!MainScreen.showingSaveButton)
                    {
                        this.Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                        MainScreen.showingSaveButton = true;
                    }

                    professionLayout.Visibility = ViewStates.Gone;
                    editProfession_layout.Visibility = ViewStates.Visible;

                    if (lastEditButtonsPushed != null)
                    {
                        lastEditButtonsPushed.PerformClick();
                    }

                    lastInfoEdited = 2;
                    lastEditButtonsPushed = button_Edit_Profession;
                }
                else
                {
                    preSavedEditedProfile.profession = editProfessionName_text.Text;
                    preSavedEditedProfile.professionPlace = editProfessionPlace_text.Text;
                    // An empty year is stored as 0. Any other text goes through Convert.ToInt32,
                    // so input that is not a whole number throws FormatException and an
                    // out-of-range number throws OverflowException. In either case the rest of the
                    // closing branch does not run. For example, "2015" stores 2015 and "" stores
                    // 0.
                    if (editProfessionSince_text.Text != "") preSavedEditedProfile.professionSince = Convert.ToInt32(editProfessionSince_text.Text);
                    else if (editProfessionSince_text.Text == "") preSavedEditedProfile.professionSince = 0;

                    UpdateInfo("Profession");
                    lastInfoEdited = 0;
                    lastEditButtonsPushed = null;
                }
            }

            /// <summary>
            /// Same toggle with code 3. On closing, it reads three work experience entries, each
            /// with a name, a place and from/to years.
            /// </summary>
            private void RotateWorkExperience(object sender, EventArgs e)
            {
                if (lastInfoEdited != 3)
                {
                    if (!MainScreen.showingSaveButton)
                    {
                        this.Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                        MainScreen.showingSaveButton = true;
                    }

                    workExperienceLayout.Visibility = ViewStates.Gone;
                    editWorkExperience_layot.Visibility = ViewStates.Visible;


                    if (lastEditButtonsPushed != null)
                    {
                        lastEditButtonsPushed.PerformClick();
                    }

                    lastInfoEdited = 3;
                    lastEditButtonsPushed = button_Edit_Work_Experience;
                }
                else
                {
                    preSavedEditedProfile.wExpName_1 = editWEName1_text.Text;
                    preSavedEditedProfile.wExpPlace_1 = editWEPlace1_text.Text;
                    // Each of the six year fields follows the same rule: empty text becomes 0, and
                    // anything else must parse as an int.
                    if (editWEFrom1_text.Text == "")
                    {
                        preSavedEditedProfile.wExpTimeFrom_1 = 0;
                    }
                    else
                    {
                        // Throws on text that is not a whole number. The fields already copied
                        // above keep their new values, but UpdateInfo is not reached and
                        // lastInfoEdited stays 3.
                        preSavedEditedProfile.wExpTimeFrom_1 = Convert.ToInt32(editWEFrom1_text.Text);
                    }

                    if (editWETo1_text.Text == "")
                    {
                        preSavedEditedProfile.wExpTimeTo_1 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.wExpTimeTo_1 = Convert.ToInt32(editWETo1_text.Text);
                    }

                    preSavedEditedProfile.wExpName_2 = editWEName2_text.Text;
                    preSavedEditedProfile.wExpPlace_2 = editWEPlace2_text.Text;
                    if (editWEFrom2_text.Text == "")
                    {
                        preSavedEditedProfile.wExpTimeFrom_2 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.wExpTimeFrom_2 = Convert.ToInt32(editWEFrom2_text.Text);
                    }

                    if (editWETo2_text.Text == "")
                    {
                        preSavedEditedProfile.wExpTimeTo_2 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.wExpTimeTo_2 = Convert.ToInt32(editWETo2_text.Text);
                    }

                    preSavedEditedProfile.wExpName_3 = editWEName3_text.Text;
                    preSavedEditedProfile.wExpPlace_3 = editWEPlace3_text.Text;
                    if (editWEFrom3_text.Text == "")
                    {
                        preSavedEditedProfile.wExpTimeFrom_3 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.wExpTimeFrom_3 = Convert.ToInt32(editWEFrom3_text.Text);
                    }

                    if (editWETo3_text.Text == "")
                    {
                        preSavedEditedProfile.wExpTimeTo_3 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.wExpTimeTo_3 = Convert.ToInt32(editWETo3_text.Text);
                    }


                    UpdateInfo("Work_Experience");
                    lastInfoEdited = 0;
                    lastEditButtonsPushed = null;
                }
            }

            /// <summary>
            /// Same toggle with code 4, for three academic entries. The year fields are handled
            /// with the same empty-to-0 rule as work experience.
            /// </summary>
            private void RotateAcademicExperience(object sender, EventArgs e)
            {
                if (lastInfoEdited != 4)
                {
                    if (!MainScreen.showingSaveButton)
                    {
                        this.Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                        MainScreen.showingSaveButton = true;
                    }

                    academicExperienceLayout.Visibility = ViewStates.Gone;
                    editAcademicExperience_layout.Visibility = ViewStates.Visible;

                    if (lastEditButtonsPushed != null)
                    {
                        lastEditButtonsPushed.PerformClick();
                    }

                    lastInfoEdited = 4;
                    lastEditButtonsPushed = button_Edit_Academic_Experience;
                }
                else
                {
                    preSavedEditedProfile.acExpName_1 = editAEName1_text.Text;
                    preSavedEditedProfile.acExpPlace_1 = editAEPlace1_text.Text;
                    if (editAEFrom1_text.Text == "")
                    {
                        preSavedEditedProfile.acExpTimeFrom_1 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.acExpTimeFrom_1 = Convert.ToInt32(editAEFrom1_text.Text);
                    }

                    if (editAETo1_text.Text == "")
                    {
                        preSavedEditedProfile.acExpTimeTo_1 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.acExpTimeTo_1 = Convert.ToInt32(editAETo1_text.Text);
                    }

                    preSavedEditedProfile.acExpName_2 = editAEName2_text.Text;
                    preSavedEditedProfile.acExpPlace_2 = editAEPlace2_text.Text;
                    if (editAEFrom2_text.Text == "")
                    {
                        preSavedEditedProfile.acExpTimeFrom_2 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.acExpTimeFrom_2 = Convert.ToInt32(editAEFrom2_text.Text);
                    }

                    if (editAETo2_text.Text == "")
                    {
                        preSavedEditedProfile.acExpTimeTo_2 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.acExpTimeTo_2 = Convert.ToInt32(editAETo2_text.Text);
                    }

                    preSavedEditedProfile.acExpName_3 = editAEName3_text.Text;
                    preSavedEditedProfile.acExpPlace_3 = editAEPlace3_text.Text;
                    if (editAEFrom3_text.Text == "")
                    {
                        preSavedEditedProfile.acExpTimeFrom_3 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.acExpTimeFrom_3 = Convert.ToInt32(editAEFrom3_text.Text);
                    }

                    if (editAETo3_text.Text == "")
                    {
                        preSavedEditedProfile.acExpTimeTo_3 = 0;
                    }
                    else
                    {
                        preSavedEditedProfile.acExpTimeTo_3 = Convert.ToInt32(editAETo3_text.Text);
                    }

                    UpdateInfo("Academic_Experience");
                    lastInfoEdited = 0;
                    lastEditButtonsPushed = null;
                }
            }

            /// <summary>
            /// Same toggle with code 5. It copies the four language fields as plain text, with no
            /// conversion.
            /// </summary>
            private void RotateLanguages(object sender, EventArgs e)
            {
                if (lastInfoEdited != 5)
                {
                    if (!MainScreen.showingSaveButton)
                    {
                        this.Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                        MainScreen.showingSaveButton = true;
                    }

                    languagesLayout.Visibility = ViewStates.Gone;
                    editLanguages_layout.Visibility = ViewStates.Visible;

                    if (lastEditButtonsPushed != null)
                    {
                        lastEditButtonsPushed.PerformClick();
                    }

                    lastInfoEdited = 5;
                    lastEditButtonsPushed = button_Edit_Languages;
                }
                else
                {
                    preSavedEditedProfile.language_1 = editLanguage1_text.Text;
                    preSavedEditedProfile.language_2 = editLanguage2_text.Text;
                    preSavedEditedProfile.language_3 = editLanguage3_text.Text;
                    preSavedEditedProfile.language_4 = editLanguage4_text.Text;

                    UpdateInfo("Languages");
                    lastInfoEdited = 0;
                    lastEditButtonsPushed = null;
                }
            }

            /// <summary>
            /// Same toggle with code 6. It copies the four achievement fields into merit_1 to
            /// merit_4.
            /// </summary>
            private void RotateAchievements(object sender, EventArgs e)
            {
                if (lastInfoEdited != 6)
                {
                    if (!MainScreen.showingSaveButton)
                    {
                        this.Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                        MainScreen.showingSaveButton = true;
                    }

                    achievementsLayout.Visibility = ViewStates.Gone;
                    editAchievements_layout.Visibility = ViewStates.Visible;

                    if (lastEditButtonsPushed != null)
                    {
                        lastEditButtonsPushed.PerformClick();
                    }

                    lastInfoEdited = 6;
                    lastEditButtonsPushed = button_Edit_Achievements;
                }
                else
                {
                    preSavedEditedProfile.merit_1 = editAchievement1_text.Text;
                    preSavedEditedProfile.merit_2 = editAchievement2_text.Text;
                    preSavedEditedProfile.merit_3 = editAchievement3_text.Text;
                    preSavedEditedProfile.merit_4 = editAchievement4_text.Text;

                    UpdateInfo("Achievements");
                    lastInfoEdited = 0;
                    lastEditButtonsPushed = null;
                }
            }

            /// <summary>
            /// Same toggle with code 7. It copies the four skill fields into skill_1 to skill_4.
            /// </summary>
            private void RotateSkills(object sender, EventArgs e)
            {
                if (lastInfoEdited != 7)
                {
                    if (!MainScreen.showingSaveButton)
                    {
                        this.Activity.MenuInflater.Inflate(Resource.Menu.menu_save_settings, MainScreen.actionBarMenu);
                        MainScreen.showingSaveButton = true;
                    }

                    skillsLayout.Visibility = ViewStates.Gone;
                    editSkills_layout.Visibility = ViewStates.Visible;

                    if (lastEditButtonsPushed != null)
                    {
                        lastEditButtonsPushed.PerformClick();
                    }

                    lastInfoEdited = 7;
                    lastEditButtonsPushed = button_Edit_Skills;
                }
                else
                {
                    preSavedEditedProfile.skill_1 = editSkill1_text.Text;
                    preSavedEditedProfile.skill_2 = editSkill2_text.Text;
                    preSavedEditedProfile.skill_3 = editSkill3_text.Text;
                    preSavedEditedProfile.skill_4 = editSkill4_text.Text;

                    UpdateInfo("Skills");
                    lastInfoEdited = 0;
                    lastEditButtonsPushed = null;
                }
            }

            /// <summary>
            /// Publishes the edited draft as the app's profile, uploads it, stores the server's
            /// reply in tokenProfile, then saves the profile to the local database. Dialog changes
            /// are posted to the UI thread because the method may continue on another thread after
            /// the await.
            /// </summary>
            public async Task SaveProfile()
            {
                Activity.RunOnUiThread(() =>
                {
                    ProgressDialog.SetMessage("Saving profile...");
                    ProgressDialog.Show();
                });
                // Local Save
                Application.userProfile = preSavedEditedProfile;

                // Server Save
                Application.userProfile.tokenProfile = await Tools.CommunitactionTools.ServerConnection.UserFunctions.UploadUserProfileData(Application.userProfile);

                // This local save runs whatever the upload replied, so the reply text is saved
                // together with the profile.
                Application.localDataBase.userProfileDatabase.SaveUserProfile();

                Activity.RunOnUiThread(() => ProgressDialog.Hide());
                // A failed upload answers "", "HttpClient error" or "couldnt upload profile", and the
                // user is told the profile was not sent.
                string reply = Application.userProfile.tokenProfile;
                UserSnackbar.SetText(reply == "" || reply == "HttpClient error" || reply == "couldnt upload profile" ? "Could not connect to the server. Please, try again in a while" : "Profile Saved on cloud!").Show();
            }

            /// <summary>
            /// Password change dialog. It checks the three entries locally, then sends the old and
            /// new password with the user's email and session token.
            /// </summary>
            public class CustomDialogFragment : DialogFragment
            {
                Activity context;

                EditText oldPass;
                EditText newPass1;
                EditText newPass2;
                Button cancelButton;
                Button doneButton;

                UserProfile preSavedEditedProfile;

                /// <summary>
                /// Keeps the activity used for inflating the layout and posting work to the UI
                /// thread.
                /// </summary>
                public CustomDialogFragment(Activity _context, UserProfile _preSavedEditedProfile)
                {
                    this.context = _context;
                    this.preSavedEditedProfile = _preSavedEditedProfile;
                }

                ProgressDialog ProgressDialog { get; set; }

                /// <summary>
                /// Builds the dialog's view. The click handlers are attached on every call, each
                /// time to the freshly inflated view.
                /// </summary>
                public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
                {
                    // Removes the title bar before the content is shown. The wrap-content layout
                    // set here is replaced in OnResume.
                    this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                    this.Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                // Create the view
                inflater = LayoutInflater.From(context);
                    // Inflated through the stored activity rather than the inflater argument, with
                    // no parent attached.
                    View view = inflater.Inflate(Resource.Layout.edit_password_alert, null, true);

                    // A spinner that the user cannot cancel, shown only while the password request
                    // is running.
                    ProgressDialog = new ProgressDialog(this.Context);
                    ProgressDialog.Indeterminate = true;
                    ProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
                    ProgressDialog.SetCancelable(false);

                //Bind
                oldPass = view.FindViewById<EditText>(Resource.Id.editText_OldPass_Settings);
                    newPass1 = view.FindViewById<EditText>(Resource.Id.editText_NewPass1_Settings);
                    newPass2 = view.FindViewById<EditText>(Resource.Id.editText_NewPass2_Settings);
                    cancelButton = view.FindViewById<Button>(Resource.Id.button_Cancel_Settings);
                    doneButton = view.FindViewById<Button>(Resource.Id.button_Done_Settings);

                    cancelButton.Click += (sender, e) =>
                    {
                        this.Dismiss();
                    };

                    doneButton.Click += (sender, e) =>
                    {
                        // The validation and the network call run on a thread-pool thread, so the
                        // await does not block the UI. Dialog updates are posted back through
                        // context.RunOnUiThread.
                        Task.Run(async () =>
                        {
                            // All three fields must be non-empty. The check uses the empty string
                            // only, so whitespace counts as input.
                            if (oldPass.Text != "" && newPass1.Text != "" && newPass2.Text != "")
                            {
                                // The two new entries are compared exactly, so case and spacing
                                // must match.
                                if (newPass1.Text == newPass2.Text)
                                {
                                    context.RunOnUiThread(() =>
                                    {
                                        ProgressDialog.SetMessage("Saving new password...");
                                        ProgressDialog.Show();
                                    });



									// Uses the stored session token together with the typed old
									// password.
									string reply = await Tools.CommunitactionTools.ServerConnection.UserFunctions.ChangePassword(Application.userProfile.email, Application.userProfile.tokenSession,oldPass.Text, newPass1.Text);
                                    // Only this exact reply string counts as a wrong old password,
                                    // and an empty one as a failed request. Any other reply is
                                    // treated as success and closes the dialog.
                                    if (reply != "old password doesnt match" && reply != "")
                                    {
                                        context.RunOnUiThread(() =>
                                        {
                                            ProgressDialog.Hide();
                                            Application.UserSnackBar.SetText("Password changed").Show();
                                        });

                                        // Closes the dialog only on the success path; on a failure
                                        // the dialog stays open so the user can retry.
                                        this.Dismiss();
                                    }
                                    else
                                    {
                                        context.RunOnUiThread(() => ProgressDialog.Hide());
                                        Application.UserSnackBar.SetText(reply == "" ? "Could not connect to the server. Please, try again in a while" : "Your old password doesn't match").Show();
                                    }
                                }
                                else
                                {
                                    Application.UserSnackBar.SetText("New passwords must match").Show();
                                }
                            }
                            else
                            {
                                Application.UserSnackBar.SetText("You need to write all passwords").Show();
                            }
                        });
                    };

                    return view;
                }



                /// <summary>
                /// Runs each time the dialog becomes visible. It sets the final width to the value
                /// from PlayingWithScreenSize.GetPxWidthPerPercentage with 85, and a wrap-content
                /// height.
                /// </summary>
                public override void OnResume()
                {
                    this.Dialog.Window.SetLayout(PlayingWithScreenSize.GetPxWidthPerPercentage(context, 85), ViewGroup.LayoutParams.WrapContent);
                    // A transparent window background, so only the inflated layout is drawn.
                    this.Dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
                    this.SetStyle(DialogFragmentStyle.NoFrame, Android.Resource.Style.Theme);
                    base.OnResume();
                }
            }


        }

		[Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "Agenda")]
		public partial class Agenda : Android.App.Fragment
		{
			/// <summary>
			/// Static, so other code can reach the personal agenda button without a reference to
			/// this fragment.
			/// </summary>
			public static TextView personalAgButton;
			TextView eventAgButton;
			TextView eventAgText;
			TextView personalAgText;
			/// <summary>
			/// Which calendar is on screen: 0 for event, 1 for personal. Because the field is
			/// static, the choice survives when the fragment is recreated.
			/// </summary>
			public static int lastAgendaShowed = 0;

			FragmentTransaction transaction;

			/// <summary>
			/// Set in Init and cleared in OnDestroy, so it is null while no initialised Agenda is
			/// alive.
			/// </summary>
			public static Agenda currentAgendaActivity;
			public static Android.App.Fragment thisFragment;

			View calendar;

			LayoutInflater inflater;
			ViewGroup container;
			Bundle bundle;

			public partial class EventCalendarFragment : Android.App.Fragment
			{



				/// <summary>
				/// Static, so the chosen arena index is shared by every instance of this fragment.
				/// </summary>
				public static int selectedArena;
				List<Button> myButtons;
				Button lastButtonPushed;
				AgendaData.EventAgenda calendarData;
				Spinner arenaSelector;
				EventHandler<AdapterView.ItemSelectedEventArgs> arenaSelected;

				/// <summary>
				/// Builds the event calendar: one button per day in the event agenda, placed in a
				/// row. The day stored in Application.selectedDay is then clicked again.
				/// </summary>
				public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
				{

					View view = inflater.Inflate(Resource.Layout.calendar_layout, container, false);

					// Reads the shared agenda data. This assumes it is already loaded, which
					// Agenda checks before creating this fragment.
					agendaData = Application.agendaData;
					calendarData = Application.agendaData.eventAgenda;

					arenaSelector = view.FindViewById<Spinner>(Resource.Id.spinner_Arenas);
					arenaSelector.Visibility = ViewStates.Visible;

					myButtons = new List<Button>();

					LinearLayout daysLayout;
					daysLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayout_Days);
					ViewGroup.LayoutParams LParams;
					// Each day button is a 50×50 dip square. The size is converted to pixels for
					// this device.
					LParams = new ViewGroup.LayoutParams((int)new UnitsTransformation().DipToPixel(Activity, 50), (int)new UnitsTransformation().DipToPixel(Activity, 50));


					for (int i = 0; i < calendarData.dayData.Count; i++)
					{
						// AddDayButton receives the list and returns the list to keep. It is
						// called once per day, in dayData order, so button index i matches
						// dayData[i].
						myButtons = AddDayButton(myButtons, calendarData.dayData[i].dayNumber);
					}

					for (int i = 0; i < myButtons.Count; i++)
					{
						daysLayout.AddView(myButtons[i], LParams);
						myButtons[i].SetTextColor(new Color(Android.Support.V4.Content.ContextCompat.GetColor(Activity, Resource.Color.colorBlack)));
					}

					// A button never added to any layout, so lastButtonPushed is never null before
					// the first real day is pushed.
					lastButtonPushed = new Button(Activity);

					if (Application.selectedDay < myButtons.Count)
					{
						// Selects the day stored in Application.selectedDay. With no days, or a
						// stored day past the last one, no day is selected.
						myButtons[Application.selectedDay].PerformClick();
					}


					return view;
				}
			}
			/// <summary>
			/// Inflates the agenda layout. If both the event and user agendas are loaded, it
			/// initialises at once. Otherwise it shows the activity's progress dialog and defers
			/// setup to PostInit when the loading event fires.
			/// </summary>
			public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
			{
				calendar = inflater.Inflate(Resource.Layout.agenda_layout, container, false);
				this.inflater = inflater;
				this.container = container;
				this.bundle = bundle;
				// Both flags must be true, since the event calendar reads Application.agendaData
				// as soon as it is created.
				if (Application.LoadingStates.EventAgendaLoaded && Application.LoadingStates.UserAgendaLoaded)
				{
					Init();
				}
				else
				{
					Activity.RunOnUiThread(() =>
					{
						((MainScreen)Activity).ProgressDialog.SetMessage("Loading info...");
						((MainScreen)Activity).ProgressDialog.Show();
					});

					// Removed again in OnDestroy, so a destroyed fragment is not initialised by a
					// later load.
					Application.LoadingStates.OnAgendasLoaded += PostInit;
				}
				return calendar;
			}

			/// <summary>
			/// Restores the calendar last shown. This also switches the fragment committed by Init
			/// to the personal one when lastAgendaShowed is 1.
			/// </summary>
			public override void OnResume()
			{
				base.OnResume();
				// Any exception from SwapAgenda is discarded. For example, before Init has run the
				// title and button fields are still null.
				try
				{
					SwapAgenda(lastAgendaShowed);
				}
				catch
				{
				}
			}

			/// <summary>
			/// Clears the static reference and unsubscribes PostInit. Removing a handler that was
			/// never added does nothing.
			/// </summary>
			public override void OnDestroy()
			{
				base.OnDestroy();
				currentAgendaActivity = null;
				Application.LoadingStates.OnAgendasLoaded -= PostInit;
			}

			/// <summary>
			/// Registers this fragment in the static fields, always starts with a new event
			/// calendar, binds the two switch buttons and hides the loading dialog. The result
			/// argument is not read.
			/// </summary>
			void Init(bool result = true)
			{
				Application.CurrentFragment = this;
				thisFragment = this;
				currentAgendaActivity = this;
								
				// Set the agenda type

				transaction = FragmentManager.BeginTransaction();
				// The event calendar slides in from the left the first time it is shown.
				transaction.SetCustomAnimations(Resource.Animation.left_to_center, Resource.Animation.center_to_left);
				transaction.Replace(Resource.Id.agenda_fragment, new EventCalendarFragment());
				transaction.Commit();

				// Get the widgets
				eventAgButton = calendar.FindViewById<TextView>(Resource.Id.textView_EventAg_In);
				eventAgText = calendar.FindViewById<TextView>(Resource.Id.textView_EventAg_Title);
				personalAgButton = calendar.FindViewById<TextView>(Resource.Id.textView_PersonalAg_In);
				personalAgText = calendar.FindViewById<TextView>(Resource.Id.textView_PersonalAg_Title);

				// SwapAgenda runs before lastAgendaShowed is updated, because it reads the old
				// value as the screen it is switching from. For example, with 0 stored, tapping
				// personal runs the event-to-personal case with slide animations, then stores 1.
				eventAgButton.Click += delegate
				{
					SwapAgenda(0);
					lastAgendaShowed = 0;
				};

				personalAgButton.Click += delegate
				{
					SwapAgenda(1);
					lastAgendaShowed = 1;
				};

				// Hides the dialog shown when loading was still in progress. If none was shown,
				// this has no visible effect.
				Activity.RunOnUiThread(() => ((MainScreen)Activity).ProgressDialog.Hide());
			}

			/// <summary>
			/// Handler for the agenda-loaded event. It initialises the fragment, then calls
			/// OnResume so the stored choice of calendar is applied.
			/// </summary>
			void PostInit(bool result = true)
			{
				Init(result);
				OnResume();
			}

			/// <summary>
			/// agenda is the one to show: 0 for event, 1 for personal. Any other value changes
			/// nothing, and the transaction is never committed. Each switch replaces the hosted
			/// fragment with a new instance and swaps which of the title and button views is
			/// visible.
			/// </summary>
			void SwapAgenda(int agenda, bool restore = false)
			{
				// A new local transaction, separate from the transaction field used in Init.
				var transaction = FragmentManager.BeginTransaction();

				// Switches on the screen being left. Only the values 0 and 1 are ever stored in
				// lastAgendaShowed, and any other value skips both cases.
				switch (lastAgendaShowed)
				{
					case 0: //EVENT
						switch (agenda)
						{
							case 0: // EVENT -> EVENT
								personalAgText.Visibility = ViewStates.Gone;
								personalAgButton.Visibility = ViewStates.Visible;
								eventAgButton.Visibility = ViewStates.Gone;
								eventAgText.Visibility = ViewStates.Visible;

								// Both routes into the event calendar use the same right-side
								// animations.
								transaction.SetCustomAnimations(Resource.Animation.right_to_center, Resource.Animation.center_to_right);
								transaction.Replace(Resource.Id.agenda_fragment, new EventCalendarFragment());
								transaction.Commit();
								break;
							case 1: // EVENT -> PERSONAL
								personalAgButton.Visibility = ViewStates.Gone;
								personalAgText.Visibility = ViewStates.Visible;
								eventAgText.Visibility = ViewStates.Gone;
								eventAgButton.Visibility = ViewStates.Visible;

								// Entering the personal calendar from the event calendar slides it
								// in.
								transaction.SetCustomAnimations(Resource.Animation.slide_from_left, Resource.Animation.slide_to_left);
								transaction.Replace(Resource.Id.agenda_fragment, new PersonalCalendarFragment());
								transaction.Commit();
								break;
						}
						break;
					case 1: // PERSONAL
						switch (agenda)
						{
							case 0:// PERSONAL -> EVENT
								personalAgText.Visibility = ViewStates.Gone;
								personalAgButton.Visibility = ViewStates.Visible;
								eventAgButton.Visibility = ViewStates.Gone;
								eventAgText.Visibility = ViewStates.Visible;

								transaction.SetCustomAnimations(Resource.Animation.right_to_center, Resource.Animation.center_to_right);
								transaction.Replace(Resource.Id.agenda_fragment, new EventCalendarFragment());
								transaction.Commit();
								break;
							case 1:// PERSONAL -> PERSONAL
								personalAgButton.Visibility = ViewStates.Gone;
								personalAgText.Visibility = ViewStates.Visible;
								eventAgText.Visibility = ViewStates.Gone;
								eventAgButton.Visibility = ViewStates.Visible;
								// Personal to personal sets no animation, so reapplying the same
								// calendar in OnResume replaces the fragment without motion.
								transaction.Replace(Resource.Id.agenda_fragment, new PersonalCalendarFragment());
								transaction.Commit();
								break;
						}
						break;
				}
			}
		}
    }
}
