/*
 * Filters and reshapes the profile list in the Find fragment. The base box and each per-field box
 * save their text into a shared term field, then rebuild the list from the full finalListData with
 * all seven terms passed together, and put a new ProfileListAdapter on listView. The spinner picks
 * which detail key, extraInfo, that adapter gets. Click handlers open one filter panel while
 * hiding the other five, remeasuring and sliding the mLinearLayout container after each change.
 * Clear handlers empty one box, shrink its panel and reset the spinner. Static predicates do
 * lower-cased substring tests over UserProfile fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Content;
using Android.Views.InputMethods;
using Android.Util;
using Android.Animation;
using Java.Lang;
using Object = Java.Lang.Object;
using Exception = System.Exception;
using Uri = Android.Net.Uri;
using Newtonsoft.Json;
using DataClasses;
using Adapters;

namespace TaltaTra {
    public partial class MainScreen : Activity {
		public partial class Find: Fragment {
			/// <summary>
			/// Maps the spinner's displayed text to the key kept in extraInfo and rebuilds the list
			/// with it. The match is on exact text, so any item whose text is none of the four
			/// labels leaves extraInfo and the current adapter as they were. Each case runs
			/// CombineListData again with all seven current terms, so the rows still reflect every
			/// filter box when only the shown detail changes.
			/// </summary>
			protected void SpinnerItemSelectedHandler(object sender, AdapterView.ItemSelectedEventArgs e) {
			switch(showSpinner.SelectedItem.ToString()){
                  case "Profession":
						extraInfo = "Profession";
						// The last constructor argument is passed as null here and in every other
						// adapter built in this file.
						filteredResultsAdapter = new ProfileListAdapter(Activity, CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm), extraInfo, null);
						listView.Adapter = filteredResultsAdapter;
						break;
                  case"Languages":
						extraInfo = "Languages";
						filteredResultsAdapter = new ProfileListAdapter(Activity, CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm), extraInfo, null);
						listView.Adapter = filteredResultsAdapter;
						break;
                  // The stored key differs from the label: the text "Academic experience" becomes
                  // "Academic_Experience", and the adapter receives that key as it stands.
                  case "Academic experience":
						extraInfo = "Academic_Experience";
						filteredResultsAdapter = new ProfileListAdapter(Activity, CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm), extraInfo, null);
						listView.Adapter = filteredResultsAdapter;
						break;
                  // Same pattern as the academic case: the label's space becomes an underscore in
                  // the key.
                  case "Work experience":
						extraInfo = "Work_Experience";
						filteredResultsAdapter = new ProfileListAdapter(Activity, CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm), extraInfo, null);
						listView.Adapter = filteredResultsAdapter;
						break;          
			      }
				}
			/// <summary>
			/// Opens the activity's shared progress dialog. ShowResults is the method here that
			/// hides it, so a load that never reaches ShowResults leaves the dialog showing.
			/// </summary>
			void ShowLoadingDialog() {
				currentActivity.ProgressDialog.SetMessage("Retrieving data...");
				currentActivity.ProgressDialog.Show();
                }
                /// <summary>
                /// The response replaces the shared list in TaltaTra.Application, so every other
                /// reader of usersList sees the new data.
                /// </summary>
                void finalTotalListHandler(List<UserProfile> response) {
                    global::TaltaTra.Application.usersList = response;
                }
                /// <summary>
                /// Selector that returns the profile's name unchanged, with no lower-casing and no
                /// null handling.
                /// </summary>
                string nameQueryFunction(UserProfile item) {
                    return item.name;
                }
				/// <summary>
				/// Runs on each edit of the general search box. It saves the text and filters the
				/// full finalListData again with all seven terms, not the previous result, so
				/// deleting characters widens the list again. finalTotalData gets one result, and
				/// the adapter is built from a second CombineListData call with the same arguments.
				/// </summary>
				void TextChangedHandlerBase(object sender, Android.Text.TextChangedEventArgs e) {
					baseSearchTerm = _inputSearchBase.Text;
					finalTotalData = CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm);
 					filteredResultsAdapter = new ProfileListAdapter(Activity, CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm), extraInfo, null);
					listView.Adapter = filteredResultsAdapter;
				}				
				/// <summary>
				/// Name box: only nameSearchTerm changes, then the list is filtered from
				/// finalListData with every term together, so text already in other boxes still
				/// applies. The adapter wraps finalTotalData and keeps the current extraInfo, so
				/// the detail chosen in the spinner survives typing.
				/// </summary>
				void TextChangedHandlerNameFilter(object sender, Android.Text.TextChangedEventArgs e) {
					nameSearchTerm = _inputSearchName.Text;
					finalTotalData = CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm);
					filteredResultsAdapter = new ProfileListAdapter(Activity, finalTotalData, extraInfo, null);
					listView.Adapter = filteredResultsAdapter;	
				}				
				/// <summary>
				/// Profession box: same recompute as the name box, with professionSearchTerm as the
				/// only term that changes.
				/// </summary>
				void TextChangedHandlerProfessionFilter(object sender, Android.Text.TextChangedEventArgs e) {
					professionSearchTerm = _inputSearchProfession.Text;
					finalTotalData = CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm);
					filteredResultsAdapter = new ProfileListAdapter(Activity, finalTotalData, extraInfo, null);
					listView.Adapter = filteredResultsAdapter;	
    		    }
				/// <summary>
				/// Education box: saves educationSearchTerm and refilters from the full list.
				/// finalTotalData and the adapter's list are the same result here.
				/// </summary>
				void TextChangedHandlerEducationFilter(object sender, Android.Text.TextChangedEventArgs e) {
					educationSearchTerm = _inputSearchEducation.Text;
					finalTotalData = CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm);
					filteredResultsAdapter = new ProfileListAdapter(Activity, finalTotalData, extraInfo, null);
					listView.Adapter = filteredResultsAdapter;	
    		    }
				/// <summary>
				/// Skills box: saves skillsSearchTerm, then follows the shared refilter and adapter
				/// swap used by the other boxes.
				/// </summary>
				void TextChangedHandlerSkillFilter(object sender, Android.Text.TextChangedEventArgs e) {
					skillsSearchTerm = _inputSearchSkills.Text;
					finalTotalData = CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm);
					filteredResultsAdapter = new ProfileListAdapter(Activity, finalTotalData, extraInfo, null);
					listView.Adapter = filteredResultsAdapter;	
    		    }
				/// <summary>
				/// Language box. The field written is LanguageSearchTerm, capitalised unlike the
				/// other term fields. It is the sixth term argument in every CombineListData call
				/// in this file.
				/// </summary>
				void TextChangedHandlerLanguageFilter(object sender, Android.Text.TextChangedEventArgs e) {
					LanguageSearchTerm = _inputSearchLanguage.Text;
					finalTotalData = CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm);
					filteredResultsAdapter = new ProfileListAdapter(Activity, finalTotalData, extraInfo, null);
					listView.Adapter = filteredResultsAdapter;	
    		    }
				/// <summary>
				/// Interests box: the last of the seven terms. It refilters and replaces the
				/// adapter like the others.
				/// </summary>
				void TextChangedHandlerInterestsFilter(object sender, Android.Text.TextChangedEventArgs e) {
					interestsSearchTerm = _inputSearchInterests.Text;
					finalTotalData = CombineListData(finalListData, baseSearchTerm, nameSearchTerm, professionSearchTerm, educationSearchTerm, skillsSearchTerm, LanguageSearchTerm, interestsSearchTerm);
					filteredResultsAdapter = new ProfileListAdapter(Activity, finalTotalData, extraInfo, null);
					listView.Adapter = filteredResultsAdapter;	
    		    }
                /// <summary>
                /// Cached AnimationEnd handler for collapsing the filter container. It is created
                /// on the first collapse and reused after that, so every collapse attaches the same
                /// delegate, which sets mLinearLayout to Gone.
                /// </summary>
                EventHandler _updateEventHandler;

                /// <summary>
                /// Hides the container at once with no slide. The next ClickHandlerClearAllBase
                /// call then sees Gone and takes the expanding branch.
                /// </summary>
                void HideFilterLayout() {
                    mLinearLayout.Visibility = ViewStates.Gone;
                }

                /// <summary>
                /// Toggles the filter container. Only its visibility decides the direction, and it
                /// stays Visible until a collapse's end handler runs, so a click during a collapse
                /// starts another collapse from the current height.
                /// </summary>
                void ClickHandlerClearAllBase(object s, EventArgs e) {
                if (mLinearLayout.Visibility.Equals(ViewStates.Gone)) {
                        // Visibility is set before measuring and sliding so that the growing
                        // container is drawn while it expands.
                        mLinearLayout.Visibility = ViewStates.Visible;
                        // A size of 0 with Unspecified mode sets no limit from the parent, so
                        // Measure yields the container's natural height. For example, if
                        // MeasuredHeight comes out as 240, the slide runs from 0 to 240.
                        int widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        int heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        mLinearLayout.Measure(widthSpec, heightSpec);
                        var mAnimatorUp = SlideAnimator(0, mLinearLayout.MeasuredHeight);
                        mAnimatorUp.Start();
                    } 
                else {
						// The collapse starts from the laid-out Height, the size currently on
						// screen, rather than from a fresh measure.
						int finalHeight = mLinearLayout.Height;
						var mAnimatorDown = SlideAnimator(finalHeight, 0);
                        mAnimatorDown.Start();
                        // Gone is set only when the slide ends; setting it earlier would remove
                        // the container before the shrink could be seen. The ?? with assignment
                        // creates the lambda on the first collapse and reuses the stored one after
                        // that.
                        mAnimatorDown.AnimationEnd += _updateEventHandler ?? (_updateEventHandler = (animator, arg) => { mLinearLayout.Visibility = ViewStates.Gone; });
                    }
                }
                /// <summary>
                /// Opens the name panel and hides the other five filter panels, so after a click
                /// only this one of the six panels is Visible.
                /// </summary>
                void ClickHandlerFilterName(object s, EventArgs e){
                    var mAnimator = new ValueAnimator();
				    nameFilterLayout.Visibility = ViewStates.Visible;
                    // MeasuredHeight is read before the container is measured further down. A
                    // LinearLayout skips Gone children when it measures, so if this panel was
                    // Gone, the value may come from an older pass, possibly 0.
                    mAnimator = NameFilterAnimator(nameFilterLayout.Height, nameFilterLayout.MeasuredHeight);
				    mAnimator.Start();
                    // Runs the same expansion again after the first container slide ends. By then
                    // the container has been measured with this panel Visible, so MeasuredHeight
                    // holds its current natural height. The lambda reassigns the captured
                    // mAnimator.
                    EventHandler firstUpdateEventHandler = new EventHandler((animator, arg) => {
                        nameFilterLayout.Visibility = ViewStates.Visible;
                        mAnimator = NameFilterAnimator(nameFilterLayout.Height, nameFilterLayout.MeasuredHeight);
                        mAnimator.Start();
                    });
				    {
				        // Hides the profession panel, measures the container again and slides it
				        // from its current Height to its new natural height. Only this first slide
				        // carries the repeat handler.
				        professionFilterLayout.Visibility = ViewStates.Gone;
						var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						mLinearLayout.Measure(widthSpec, heightSpec);
						var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
						mAnimatorDown.Start();
                        mAnimatorDown.AnimationEnd += firstUpdateEventHandler;
				    }
				    // Each remaining panel is hidden in turn and the container measured again, so
				    // each new slide targets a height with one more panel gone. All five slides
				    // start one after another, and the last one uses the height with all five
				    // removed.
				    educationFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec1 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec1 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec1, heightSpec1);
				    var mAnimatorDown1 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown1.Start();
				    skillsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec2, heightSpec2);
				    var mAnimatorDown2 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown2.Start();
				    languageFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec3, heightSpec3);
				    var mAnimatorDown3 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown3.Start();
				    interestsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec4, heightSpec4);
				    var mAnimatorDown4 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown4.Start();
                }
                /// <summary>
                /// Same steps as the name handler with roles swapped: the profession panel opens,
                /// and hiding the name panel is the slide that carries the repeat handler.
                /// </summary>
                void ClickHandlerFilterProfession(object s, EventArgs e) {
                    var mAnimator = new ValueAnimator();
				    professionFilterLayout.Visibility = ViewStates.Visible;
                    mAnimator = ProfesionFilterAnimator(professionFilterLayout.Height, professionFilterLayout.MeasuredHeight);
				    mAnimator.Start();
                    // This local differs from the _updateEventHandler field. A new delegate is
                    // made on each click and attached only to that click's first container slide.
                    EventHandler updateEventHandler = new EventHandler((animator, arg) => {
                        professionFilterLayout.Visibility = ViewStates.Visible;
                        mAnimator = ProfesionFilterAnimator(professionFilterLayout.Height, professionFilterLayout.MeasuredHeight);
                        mAnimator.Start();
                    });
				    {
				        nameFilterLayout.Visibility = ViewStates.Gone;
						var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						mLinearLayout.Measure(widthSpec, heightSpec);
						var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
						mAnimatorDown.Start();
                        mAnimatorDown.AnimationEnd += updateEventHandler;
				    }
				    // Hides education, skills, language and interests in turn, measuring again
				    // before each slide, as in the name handler.
				    educationFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec1 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec1 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec1, heightSpec1);
				    var mAnimatorDown1 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown1.Start();
				    skillsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec2, heightSpec2);
				    var mAnimatorDown2 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown2.Start();
				    languageFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec3, heightSpec3);
				    var mAnimatorDown3 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown3.Start();
				    interestsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec4, heightSpec4);
				    var mAnimatorDown4 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown4.Start();
                }
                /// <summary>
                /// Opens the education panel. The other five are hidden, with the name panel's
                /// slide triggering the second expansion pass.
                /// </summary>
                void ClickHandlerFilterEducation(object s, EventArgs e) {
                    var mAnimator = new ValueAnimator();
				    educationFilterLayout.Visibility = ViewStates.Visible;
                    mAnimator = EducationFilterAnimator(educationFilterLayout.Height, educationFilterLayout.MeasuredHeight);
				    mAnimator.Start();
                    EventHandler updateEventHandler = new EventHandler((animator, arg) => {
                        educationFilterLayout.Visibility = ViewStates.Visible;
                        mAnimator = EducationFilterAnimator(educationFilterLayout.Height, educationFilterLayout.MeasuredHeight);
                        mAnimator.Start();
                    });
				    {
				        nameFilterLayout.Visibility = ViewStates.Gone;
						var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						mLinearLayout.Measure(widthSpec, heightSpec);
						var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
						mAnimatorDown.Start();
                        mAnimatorDown.AnimationEnd += updateEventHandler;
				    }
				    // Hides profession, skills, language and interests one by one, each followed
				    // by a fresh measure and container slide.
				    professionFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec2= View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec2, heightSpec2);
				    var mAnimatorDown2 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown2.Start();
				    skillsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec3, heightSpec3);
				    var mAnimatorDown3 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown3.Start();
				    languageFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec4, heightSpec4);
				    var mAnimatorDown4 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown4.Start();
				    interestsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec5, heightSpec5);
				    var mAnimatorDown5 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown5.Start();
                }
                /// <summary>
                /// Opens the skills panel and hides the other five panels, in the same order of
                /// measure-then-slide steps as the other open handlers.
                /// </summary>
                void ClickHandlerFilterSkills(object s, EventArgs e) {
                    var mAnimator = new ValueAnimator();
				    skillsFilterLayout.Visibility = ViewStates.Visible;
                    mAnimator = SkillsFilterAnimator(skillsFilterLayout.Height, skillsFilterLayout.MeasuredHeight);
				    mAnimator.Start();
                    EventHandler updateEventHandler = new EventHandler((animator, arg) => {
                        skillsFilterLayout.Visibility = ViewStates.Visible;
                        mAnimator = SkillsFilterAnimator(skillsFilterLayout.Height, skillsFilterLayout.MeasuredHeight);
                        mAnimator.Start();
                    });
				    {
				        nameFilterLayout.Visibility = ViewStates.Gone;
						var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						mLinearLayout.Measure(widthSpec, heightSpec);
						var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
						mAnimatorDown.Start();
                        mAnimatorDown.AnimationEnd += updateEventHandler;
				    }
				    // Hides profession, education, language and interests in turn, sliding the
				    // container after each measure.
				    professionFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec2= View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec2, heightSpec2);
				    var mAnimatorDown2 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown2.Start();
				    educationFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec3, heightSpec3);
				    var mAnimatorDown3 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown3.Start();
				    languageFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec4, heightSpec4);
				    var mAnimatorDown4 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown4.Start();
				    interestsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec5, heightSpec5);
				    var mAnimatorDown5 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown5.Start();
                }
                /// <summary>
                /// Opens the language panel. Name is hidden first so that its slide can rerun the
                /// language expansion with a fresh measured height.
                /// </summary>
                void ClickHandlerFilterLanguage(object s, EventArgs e) {
                    var mAnimator = new ValueAnimator();
				    languageFilterLayout.Visibility = ViewStates.Visible;
                    mAnimator = LanguageFilterAnimator(languageFilterLayout.Height, languageFilterLayout.MeasuredHeight);
				    mAnimator.Start();
                    EventHandler updateEventHandler = new EventHandler((animator, arg) => {
                        languageFilterLayout.Visibility = ViewStates.Visible;
                        mAnimator = LanguageFilterAnimator(languageFilterLayout.Height, languageFilterLayout.MeasuredHeight);
                        mAnimator.Start();
                    });
				    {
				        nameFilterLayout.Visibility = ViewStates.Gone;
						var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						mLinearLayout.Measure(widthSpec, heightSpec);
						var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
						mAnimatorDown.Start();
                        mAnimatorDown.AnimationEnd += updateEventHandler;
				    }
				    // Hides profession, skills, education and interests, each followed by its own
				    // measure and slide.
				    professionFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec2, heightSpec2);
				    var mAnimatorDown2 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown2.Start();
				    skillsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec3, heightSpec3);
				    var mAnimatorDown3 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown3.Start();
				    educationFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec4, heightSpec4);
				    var mAnimatorDown4 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown4.Start();
				    interestsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec5, heightSpec5);
				    var mAnimatorDown5 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown5.Start();
                }
                /// <summary>
                /// Opens the interests panel and hides the five others, again using the name
                /// panel's slide end for the repeat expansion.
                /// </summary>
                void ClickHandlerFilterInterests(object s, EventArgs e) {
                    var mAnimator = new ValueAnimator();
				    interestsFilterLayout.Visibility = ViewStates.Visible;
                    mAnimator = InterestsFilterAnimator(interestsFilterLayout.Height, interestsFilterLayout.MeasuredHeight);
				    mAnimator.Start();
                    EventHandler updateEventHandler = new EventHandler((animator, arg) => {
                        interestsFilterLayout.Visibility = ViewStates.Visible;
                        mAnimator = InterestsFilterAnimator(interestsFilterLayout.Height, interestsFilterLayout.MeasuredHeight);
                        mAnimator.Start();
                    });
				    {
				        nameFilterLayout.Visibility = ViewStates.Gone;
						var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
						mLinearLayout.Measure(widthSpec, heightSpec);
						var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
						mAnimatorDown.Start();
                        mAnimatorDown.AnimationEnd += updateEventHandler;
				    }
				    // Hides profession, skills, language and education in turn, measuring and
				    // sliding the container after each.
				    professionFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec2, heightSpec2);
				    var mAnimatorDown2 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown2.Start();
				    skillsFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec3 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec3, heightSpec3);
				    var mAnimatorDown3 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown3.Start();
				    languageFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec4 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec4, heightSpec4);
				    var mAnimatorDown4 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown4.Start();
				    educationFilterLayout.Visibility = ViewStates.Gone;
				    var widthSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    var heightSpec5 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
				    mLinearLayout.Measure(widthSpec5, heightSpec5);
				    var mAnimatorDown5 = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);	    
				    mAnimatorDown5.Start();
                }
                /// <summary>
                /// Hides the profession panel, then measures the container without it and slides it
                /// from its current height down to the smaller natural height, closing the space
                /// the panel used. Its signature matches an AnimationEnd handler, like the three
                /// other ...ClosedHandler methods.
                /// </summary>
                void ProfessionFilterClosedHandler(object animator, EventArgs arg) {
                    professionFilterLayout.Visibility = ViewStates.Gone;
                    var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    mLinearLayout.Measure(widthSpec, heightSpec);
                    var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                    mAnimatorDown.Start();
                }
                /// <summary>
                /// Clears the education box, shrinks its panel and resets the spinner. The text is
                /// set to an empty string, not null.
                /// </summary>
                void ClickHandlerClearEducation(object s, EventArgs e) {
                    _inputSearchEducation.Text = "";
                    // The start height adds top and bottom padding to MeasuredHeight. For example,
                    // 120 plus padding of 8 and 8 gives 136, so the panel animates from 136 to 0.
                    int fullHeight = educationFilterLayout.MeasuredHeight + educationFilterLayout.PaddingBottom + educationFilterLayout.PaddingTop;
                    var mAnimator = EducationFilterAnimator(fullHeight, 0);
                    mAnimator.Start();
                    // The panel becomes Gone only in EducationFilterClosedHandler, after the
                    // shrink ends; that handler also resizes the container.
                    mAnimator.AnimationEnd += EducationFilterClosedHandler;
                    // Selects spinner position 0. SpinnerItemSelectedHandler changes extraInfo
                    // only if that item's text is one of its four labels. If position 0 is already
                    // selected, Android raises no new selection event.
                    selectFilter_Spinner.SetSelection(0);
                }
                /// <summary>
                /// Runs when the education shrink ends. It hides the panel, measures the container
                /// without it and slides the container to its new height.
                /// </summary>
                void EducationFilterClosedHandler(object animator, EventArgs arg) {
                    educationFilterLayout.Visibility = ViewStates.Gone;
                    var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    mLinearLayout.Measure(widthSpec, heightSpec);
                    var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                    mAnimatorDown.Start();
                }
                /// <summary>
                /// Skills version of the clear flow: empty text, shrink from measured height plus
                /// padding to 0, hide at the end, spinner back to position 0.
                /// </summary>
                void ClickHandlerClearSkills(object s, EventArgs e) {
                    _inputSearchSkills.Text = "";
                    int fullHeight = skillsFilterLayout.MeasuredHeight + skillsFilterLayout.PaddingBottom + skillsFilterLayout.PaddingTop;
                    var mAnimator = SkillsFilterAnimator(fullHeight, 0);
                    mAnimator.Start();
                    mAnimator.AnimationEnd += SkillsFilterClosedHandler;
                    selectFilter_Spinner.SetSelection(0);
                }
                /// <summary>
                /// End of the skills shrink: the panel goes Gone before the measure so that the
                /// container's new height leaves it out.
                /// </summary>
                void SkillsFilterClosedHandler(object animator, EventArgs arg) {
                    skillsFilterLayout.Visibility = ViewStates.Gone;
                    var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    mLinearLayout.Measure(widthSpec, heightSpec);
                    var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                    mAnimatorDown.Start();
                }
                /// <summary>
                /// Language version of the clear flow. The shrink starts at MeasuredHeight plus
                /// both paddings, and LanguageFilterClosedHandler finishes the collapse.
                /// </summary>
                void ClickHandlerClearLanguage(object s, EventArgs e) {
                    _inputSearchLanguage.Text = "";
                    int fullHeight = languageFilterLayout.MeasuredHeight + languageFilterLayout.PaddingBottom + languageFilterLayout.PaddingTop;
                    var mAnimator = LanguageFilterAnimator(fullHeight, 0);
                    mAnimator.Start();
                    mAnimator.AnimationEnd += LanguageFilterClosedHandler;
                    selectFilter_Spinner.SetSelection(0);
                }
                /// <summary>
                /// Hides the language panel once its shrink ends, then measures and slides the
                /// container to fit what remains.
                /// </summary>
                void LanguageFilterClosedHandler(object animator, EventArgs arg) {
                    languageFilterLayout.Visibility = ViewStates.Gone;
                    var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    mLinearLayout.Measure(widthSpec, heightSpec);
                    var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                    mAnimatorDown.Start();
                }
                /// <summary>
                /// Interests version of the clear flow: clear the box, shrink the panel to 0, hide
                /// it at the end and reset the spinner selection.
                /// </summary>
                void ClickHandlerClearInterests(object s, EventArgs e) {
                    _inputSearchInterests.Text = "";
                    int fullHeight = interestsFilterLayout.MeasuredHeight + interestsFilterLayout.PaddingBottom + interestsFilterLayout.PaddingTop;
                    var mAnimator = InterestsFilterAnimator(fullHeight, 0);
                    mAnimator.Start();
                    mAnimator.AnimationEnd += InterestsFilterClosedHandler;
                    selectFilter_Spinner.SetSelection(0);
                }
                /// <summary>
                /// Final step of clearing interests: hide the panel, measure the container and
                /// slide it to its reduced height.
                /// </summary>
                void InterestsFilterClosedHandler(object animator, EventArgs arg) {
                    interestsFilterLayout.Visibility = ViewStates.Gone;
                    var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                    mLinearLayout.Measure(widthSpec, heightSpec);
                    var mAnimatorDown = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                    mAnimatorDown.Start();
                }
                /// <summary>
                /// This puts the loaded adapter on the list, changes the heading, and closes the
                /// dialog that was opened in ShowLoadingDialog.
                /// </summary>
                void ShowResults() {
                    // _adapter is a separate field from filteredResultsAdapter. The next keystroke
                    // in a filter box or a spinner choice replaces it with a new
                    // ProfileListAdapter.
                    listView.Adapter = _adapter;
                    loadingText.Text = "Results";
                    currentActivity.ProgressDialog.Hide();
                }
                /// <summary>
                /// Null-safe substring test: a null field gives false. Only the field is
                /// lower-cased, so searchTerm must already be lower case; "Java Developer" matches
                /// "java" but never "Java". An empty term matches any non-null field, and a null
                /// term throws once the field is non-null.
                /// </summary>
                static bool FieldContains(string field, string searchTerm) {
                    return field != null && field.ToLower().Contains(searchTerm);
                }
                /// <summary>
                /// True if the term is found in the name, profession, academic, skills or language
                /// groups. The || stops at the first match, in that order. Interests fields are not
                /// part of this check.
                /// </summary>
                static bool MatchesAnyField(UserProfile tableItem, string searchTerm) {
                    return MatchesName(tableItem, searchTerm)
                        || MatchesProfession(tableItem, searchTerm)
                        || MatchesAcademicExperience(tableItem, searchTerm)
                        || MatchesSkills(tableItem, searchTerm)
                        || MatchesLanguages(tableItem, searchTerm);
                }
                /// <summary>
                /// Lower-cases the name and looks for the term. Unlike FieldContains, there is no
                /// null check, so a null name throws NullReferenceException.
                /// </summary>
                static bool MatchesName(UserProfile tableItem, string searchTerm) {
                    return tableItem.name.ToLower().Contains(searchTerm);
                }
                /// <summary>
                /// Checks profession and place through FieldContains. professionSince is compared
                /// through its ToString text, lower-cased, so a term can match part of that printed
                /// form.
                /// </summary>
                static bool MatchesProfession(UserProfile tableItem, string searchTerm) {
                    return FieldContains(tableItem.profession, searchTerm)
                        || FieldContains(tableItem.professionPlace, searchTerm)
                        || tableItem.professionSince.ToString().ToLower().Contains(searchTerm);
                }
                /// <summary>
                /// Covers three academic slots, each with name, place, start and end, for twelve
                /// checks in all. Names and places go through FieldContains, and the time values
                /// through their lower-cased ToString text.
                /// </summary>
                static bool MatchesAcademicExperience(UserProfile tableItem, string searchTerm) {
                    return FieldContains(tableItem.acExpName_1, searchTerm)
                        || FieldContains(tableItem.acExpPlace_1, searchTerm)
                        || tableItem.acExpTimeFrom_1.ToString().ToLower().Contains(searchTerm)
                        || tableItem.acExpTimeTo_1.ToString().ToLower().Contains(searchTerm)
                        || FieldContains(tableItem.acExpName_2, searchTerm)
                        || FieldContains(tableItem.acExpPlace_2, searchTerm)
                        || tableItem.acExpTimeFrom_2.ToString().ToLower().Contains(searchTerm)
                        || tableItem.acExpTimeTo_2.ToString().ToLower().Contains(searchTerm)
                        || FieldContains(tableItem.acExpName_3, searchTerm)
                        || FieldContains(tableItem.acExpPlace_3, searchTerm)
                        || tableItem.acExpTimeFrom_3.ToString().ToLower().Contains(searchTerm)
                        || tableItem.acExpTimeTo_3.ToString().ToLower().Contains(searchTerm);
                }
                /// <summary>
                /// True if any of the four skill slots contains the term. Null slots count as no
                /// match.
                /// </summary>
                static bool MatchesSkills(UserProfile tableItem, string searchTerm) {
                    return FieldContains(tableItem.skill_1, searchTerm)
                        || FieldContains(tableItem.skill_2, searchTerm)
                        || FieldContains(tableItem.skill_3, searchTerm)
                        || FieldContains(tableItem.skill_4, searchTerm);
                }
                /// <summary>
                /// True if any of the four language slots contains the term, with each slot checked
                /// through FieldContains, so null slots are skipped safely.
                /// </summary>
                static bool MatchesLanguages(UserProfile tableItem, string searchTerm) {
                    return FieldContains(tableItem.language_1, searchTerm)
                        || FieldContains(tableItem.language_2, searchTerm)
                        || FieldContains(tableItem.language_3, searchTerm)
                        || FieldContains(tableItem.language_4, searchTerm);
                }
			}
		}
	}
