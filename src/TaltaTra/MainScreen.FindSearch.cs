/*
 * Builds the Find fragment's people search. ScanAsync downloads the event's users, then keeps only
 * those with connectedAnyTime equal to 1 who are not the signed-in user, sorts them by name and
 * shows them. It also sets up the three spinners, the six filter rows and seven text boxes. Every
 * text change re-runs CombineListData on the unfiltered list finalTotalData with all seven box
 * values, stores the result in finalListData and binds a new ProfileListAdapter that also receives
 * extraInfo. Choosing a filter opens its row in two animated steps: the panel mLinearLayout grows
 * first, then the row grows; delete buttons undo this. ScanAsync uses the view fields without null
 * checks, so they must be set before it runs.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Text;
using Android.Animation;

using Adapters;
using DataClasses;
using TaltaTra.Sripts.COMM.ServerComm.EventUsersData;

namespace TaltaTra
{
    public partial class MainScreen : Activity
    {

        public partial class Find: Fragment
        { 
            /// <summary>
            /// The show spinner's current choice, passed as the third argument to every
            /// ProfileListAdapter built here; it starts as "Profession" until that spinner reports
            /// a selection.
            /// </summary>
            string extraInfo = "Profession";

            /// <summary>
            /// Set on the first filter-spinner selection. From then on, choosing a filter while the
            /// panel is hidden reopens the panel first.
            /// </summary>
            private Boolean started = false;

            // BaseSearch
            string baseSearchTerm = "";

            // Custom Filter
            string nameSearchTerm = "";
            string professionSearchTerm = "";
            string educationSearchTerm = "";
            string skillsSearchTerm = "";
            string LanguageSearchTerm = "";
            string interestsSearchTerm = "";


            public Find() { }


            #region // ASYNC Scan
            /// <summary>
            /// Runs in a fixed order. It empties the old user list and waits for the download, then
            /// attaches adapters and handlers to the views. Last, it builds and binds the first
            /// result list. Views are only changed inside RunOnUiThread, so this may run on any
            /// thread. Handlers are added with += on each call.
            /// </summary>
            public async Task ScanAsync()
            {
                // CLEAR ALL USERS (the list in place now, not the one the download puts in place)
                var previousUsersList = Application.usersList;
                currentActivity.RunOnUiThread(() => { previousUsersList.Clear(); });

                // Get ALL Event Users
                GetEventUsers eventUsersRequest = new GetEventUsers(Activity, new CancellationTokenSource().Token);
                // Only swaps the shared reference. The filtering loop further down reads
                // Application.usersList after the await, so it works on whatever list this handler
                // stored by then, or else on the previous list.
                eventUsersRequest.OnResponseAsync += (List<UserProfile> usersList) =>
                {
                    Application.usersList = usersList;
                };
                // Nothing below runs until the request task completes, so the spinners and
                // handlers are attached only after the download step.
                await eventUsersRequest.StartAsync();


                // The search-category spinner. CombineListData reads its selected text each time
                // it filters, to pick which profile fields the main search box is matched against.
                ArrayAdapter searchCategory_Spinner_adapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.SearchFilter_Spinner, Resource.Layout.spinner_item);
                searchCategory_Spinner_adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                // Assigning an adapter touches the view, so it is posted to the UI thread. The
                // handler subscriptions that follow are not.
                Activity.RunOnUiThread(() => { searchCategory_Spinner.Adapter = searchCategory_Spinner_adapter; });

                // EVENT HANDLERS FOR SEARCH FILTER CATEGORY
                searchCategory_Spinner.ItemSelected += (sender, e) =>
                {
                    // Clearing the main box raises its TextChanged, so the list is filtered again
                    // under the new category with no main term.
                    _inputSearchBase.Text = "";
                };


                // The add-filter spinner. Its selected text picks which filter row to open in the
                // switch below.
                ArrayAdapter selectFilter_Spinner_adapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.selectFilter_Spinner, Resource.Layout.spinner_item);
                selectFilter_Spinner_adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                Activity.RunOnUiThread(() => { selectFilter_Spinner.Adapter = selectFilter_Spinner_adapter; });

                addFilterLayout.Click += (a, e) =>
                {
                    // The add-filter area has no menu of its own. Clicking it opens the spinner's
                    // drop-down, which reaches the ItemSelected handler below.
                    selectFilter_Spinner.PerformClick();
                };

                // EVENT HANDLER FOR ADD FILTER BUTTON
                selectFilter_Spinner.ItemSelected += (sender, e) =>
                {
                    // Declared outside the AnimationEnd delegates so each case can assign the row
                    // animator it starts there.
                    ValueAnimator mAnimator;

                    // Get current selected filter state
                    var buttonText = selectFilter_Spinner.SelectedItem.ToString();

                    // Collapse other layouts
                    if (mLinearLayout.Visibility == ViewStates.Gone && started == true)
                    {
                        // Auto call the expand method to do the collapse
                        mLinearLayoutHeader.PerformClick();
                    }
                    // The first selection only sets the flag. The panel is reopened on later
                    // selections only.
                    if (started == false)
                    {
                        started = true;
                    }

                    // Expand selected filter

                    switch (buttonText)
                    {
                        // If user selected name filter
                        case "Name":
                            // Only a hidden row is expanded. Picking a filter whose row is already
                            // open does nothing. A spinner text that matches no case (for example
                            // the first entry the delete buttons return to) also does nothing.
                            if (nameFilterLayout.Visibility == ViewStates.Gone)
                            {
                                // Get the height of the hidden search filter prior to expand
                                int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                // A zero size with UNSPECIFIED mode lets the view report its
                                // natural height, even while hidden, with no limit from the
                                // parent.
                                int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                // After this, nameFilterLayout.MeasuredHeight holds the height the
                                // row will grow to.
                                nameFilterLayout.Measure(widthMeasureSpec, heightMeasureSpec);

                                int widthMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                // Measures the panel as it is now, so the sum below is the panel's
                                // height with the new row added.
                                mLinearLayout.Measure(widthMeasureSpec2, heightMeasureSpec2);

                                // The panel grows first, from its on-screen height to its measured
                                // height plus the row's. Example: panel 300 px with a 120 px row
                                // gives 300 → 420.
                                var mExpandBeforeAnimator = SlideAnimator(mLinearLayout.Height, (mLinearLayout.MeasuredHeight + nameFilterLayout.MeasuredHeight));
                                // Start only schedules the animation for later frames, so the
                                // AnimationEnd handler added next still runs when it finishes.
                                mExpandBeforeAnimator.Start();
                                mExpandBeforeAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                                {
                                    // The row becomes visible only once the panel has room for it,
                                    // which avoids pushing the other content down.
                                    nameFilterLayout.Visibility = ViewStates.Visible;

                                    // Expand the filter
                                    mAnimator = NameFilterAnimator(nameFilterLayout.Height, nameFilterLayout.MeasuredHeight);
                                    // Second step: the row's own height animates from its current
                                    // layout height up to the 120 px (in the example) measured
                                    // above.
                                    mAnimator.Start();
                                };
                            }
                            break;
                        // If user selected profession filter
                        case "Profession":
                            // Same two-step expand as the Name case, applied to the profession row
                            // and ProfesionFilterAnimator.
                            if (professionFilterLayout.Visibility == ViewStates.Gone)
                            {
                                // Get the height of the hidden search filter prior to expand
                                int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                professionFilterLayout.Measure(widthMeasureSpec, heightMeasureSpec);

                                int widthMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                mLinearLayout.Measure(widthMeasureSpec2, heightMeasureSpec2);

                                // The panel target is its measured height plus the profession
                                // row's measured height.
                                var mExpandBeforeAnimator = SlideAnimator(mLinearLayout.Height, (mLinearLayout.MeasuredHeight + professionFilterLayout.MeasuredHeight));
                                mExpandBeforeAnimator.Start();
                                mExpandBeforeAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                                {
                                    // The row is shown only after the panel has finished growing.
                                    professionFilterLayout.Visibility = ViewStates.Visible;

                                    // Expand the filter
                                    mAnimator = ProfesionFilterAnimator(professionFilterLayout.Height, professionFilterLayout.MeasuredHeight);
                                    mAnimator.Start();
                                };
                            }
                            break;
                        // If user selected education filter
                        case "Education":
                            // Same two-step expand for the education row, using
                            // EducationFilterAnimator.
                            if (educationFilterLayout.Visibility == ViewStates.Gone)
                            {
                                // Get the height of the hidden search filter prior to expand
                                int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                educationFilterLayout.Measure(widthMeasureSpec, heightMeasureSpec);

                                int widthMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                mLinearLayout.Measure(widthMeasureSpec2, heightMeasureSpec2);

                                // The panel grows by the education row's measured height before
                                // the row itself appears.
                                var mExpandBeforeAnimator = SlideAnimator(mLinearLayout.Height, (mLinearLayout.MeasuredHeight + educationFilterLayout.MeasuredHeight));
                                mExpandBeforeAnimator.Start();
                                mExpandBeforeAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                                {
                                    educationFilterLayout.Visibility = ViewStates.Visible;

                                    // Expand the filter
                                    mAnimator = EducationFilterAnimator(educationFilterLayout.Height, educationFilterLayout.MeasuredHeight);
                                    mAnimator.Start();
                                };
                            }
                            break;
                        // If user selected skills filter
                        case "Skills":
                            // Same two-step expand for the skills row, using SkillsFilterAnimator.
                            if (skillsFilterLayout.Visibility == ViewStates.Gone)
                            {
                                // Get the height of the hidden search filter prior to expand
                                int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                skillsFilterLayout.Measure(widthMeasureSpec, heightMeasureSpec);

                                int widthMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                mLinearLayout.Measure(widthMeasureSpec2, heightMeasureSpec2);

                                // The panel grows by the skills row's measured height before the
                                // row appears.
                                var mExpandBeforeAnimator = SlideAnimator(mLinearLayout.Height, (mLinearLayout.MeasuredHeight + skillsFilterLayout.MeasuredHeight));
                                mExpandBeforeAnimator.Start();
                                mExpandBeforeAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                                {
                                    skillsFilterLayout.Visibility = ViewStates.Visible;

                                    // Expand the filter
                                    mAnimator = SkillsFilterAnimator(skillsFilterLayout.Height, skillsFilterLayout.MeasuredHeight);
                                    mAnimator.Start();
                                };
                            }
                            break;
                        // If user selected language filter
                        case "Language":
                            // Same two-step expand for the language row, using
                            // LanguageFilterAnimator.
                            if (languageFilterLayout.Visibility == ViewStates.Gone)
                            {
                                // Get the height of the hidden search filter prior to expand
                                int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                languageFilterLayout.Measure(widthMeasureSpec, heightMeasureSpec);

                                int widthMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                mLinearLayout.Measure(widthMeasureSpec2, heightMeasureSpec2);

                                // The panel grows by the language row's measured height before the
                                // row appears.
                                var mExpandBeforeAnimator = SlideAnimator(mLinearLayout.Height, (mLinearLayout.MeasuredHeight + languageFilterLayout.MeasuredHeight));
                                mExpandBeforeAnimator.Start();
                                mExpandBeforeAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                                {
                                    languageFilterLayout.Visibility = ViewStates.Visible;

                                    // Expand the filter
                                    mAnimator = LanguageFilterAnimator(languageFilterLayout.Height, languageFilterLayout.MeasuredHeight);
                                    mAnimator.Start();
                                };
                            }
                            break;
                        // If user selected interests filter
                        case "Interests":
                            // Same two-step expand for the interests row, using
                            // InterestsFilterAnimator.
                            if (interestsFilterLayout.Visibility == ViewStates.Gone)
                            {
                                // Get the height of the hidden search filter prior to expand
                                int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                interestsFilterLayout.Measure(widthMeasureSpec, heightMeasureSpec);

                                int widthMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                int heightMeasureSpec2 = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                                mLinearLayout.Measure(widthMeasureSpec2, heightMeasureSpec2);

                                // The panel grows by the interests row's measured height before
                                // the row appears.
                                var mExpandBeforeAnimator = SlideAnimator(mLinearLayout.Height, (mLinearLayout.MeasuredHeight + interestsFilterLayout.MeasuredHeight));
                                mExpandBeforeAnimator.Start();
                                mExpandBeforeAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                                {
                                    interestsFilterLayout.Visibility = ViewStates.Visible;

                                    // Expand the filter
                                    mAnimator = InterestsFilterAnimator(interestsFilterLayout.Height, interestsFilterLayout.MeasuredHeight);
                                    mAnimator.Start();
                                };
                            }
                            break;
                    }
                };


                // Feeds the show spinner. Its selected text becomes extraInfo in its ItemSelected
                // handler further down.
                ArrayAdapter showSpinner_adapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.messageList_Spinner, Resource.Layout.smallspinner_item);
                showSpinner_adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                // Posted to the UI thread like the other adapter assignments.
                Activity.RunOnUiThread(() => { showSpinner.Adapter = showSpinner_adapter; });


                // EVENT HANDLER (DELETE NAME FILTER)
                deleteNameFilter.Click += (a, e) =>
                {
                    // Reset filter search
                    _inputSearchName.Text = "";
                    // The collapse starts from the measured height plus top and bottom padding.
                    // Example: 120 px content with 8 px padding on each side gives 136 → 0.
                    int measuredHeight = nameFilterLayout.MeasuredHeight + nameFilterLayout.PaddingBottom + nameFilterLayout.PaddingTop;
                    // Clearing the text above has already raised TextChanged, so the list is
                    // re-filtered without this term before the row starts shrinking.
                    var Collapse = NameFilterAnimator(measuredHeight, 0);
                    Collapse.Start();
                    Collapse.AnimationEnd += (animator, arg) =>
                    {
                        // The row is hidden only after it reaches zero height, so the shrink is
                        // visible for its whole run.
                        nameFilterLayout.Visibility = ViewStates.Gone;

                        // The panel then moves from its on-screen height to its MeasuredHeight,
                        // which is the value from the panel's last Measure call.
                        var CollapseBefore = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                        CollapseBefore.Start();
                    };

                    // Runs at once, not after the animation. Returning to the first entry lets a
                    // later pick of the same filter count as a new selection, because a spinner
                    // reports only changes of selection.
                    selectFilter_Spinner.SetSelection(0);

                }; // END OF DELETE NAME FILTER EVENT HANDLER


                // EVENT HANDLER (DELETE PROFESSION FILTER)
                deleteProfessionFilter.Click += (a, e) =>
                {
                    // Reset filter search
                    _inputSearchProfession.Text = "";
                    // Same collapse as the name row: padded measured height down to 0 for the
                    // profession row.
                    int measuredHeight = professionFilterLayout.MeasuredHeight + professionFilterLayout.PaddingBottom + professionFilterLayout.PaddingTop;
                    var Collapse = ProfesionFilterAnimator(measuredHeight, 0);
                    Collapse.Start();
                    Collapse.AnimationEnd += (animator, arg) =>
                    {
                        // Hidden at zero height, then the panel is slid to its last measured
                        // height.
                        professionFilterLayout.Visibility = ViewStates.Gone;

                        var CollapseBefore = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                        CollapseBefore.Start();
                    };

                    // Select the default selection 
                    selectFilter_Spinner.SetSelection(0);
                }; // END OF DELETE PROFESSION FILTER EVENT HANDLER


                // EVENT HANDLER (DELETE EDUCATION FILTER)
                deleteEducationFilter.Click += (a, e) =>
                {
                    // Reset filter search
                    _inputSearchEducation.Text = "";
                    // Education row collapse from its padded measured height to 0.
                    int measuredHeight = educationFilterLayout.MeasuredHeight + educationFilterLayout.PaddingBottom + educationFilterLayout.PaddingTop;
                    var Collapse = EducationFilterAnimator(measuredHeight, 0);
                    Collapse.Start();
                    Collapse.AnimationEnd += (animator, arg) =>
                    {
                        // After the row is gone, the panel slides to its last measured height.
                        educationFilterLayout.Visibility = ViewStates.Gone;

                        var CollapseBefore = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                        CollapseBefore.Start();
                    };

                    // Sets the add-filter spinner back to its first entry, so the education filter
                    // can be chosen again.
                    selectFilter_Spinner.SetSelection(0);
                }; // END OF DELETE EDUCATION FILTER EVENT HANDLER


                //EVENT HANDLER (DELETE SKILLS FILTER)
                deleteSkillsFilter.Click += (a, e) =>
                {
                    // Reset filter search
                    _inputSearchSkills.Text = "";
                    // Skills row collapse from its padded measured height to 0.
                    int measuredHeight = skillsFilterLayout.MeasuredHeight + skillsFilterLayout.PaddingBottom + skillsFilterLayout.PaddingTop;
                    var Collapse = SkillsFilterAnimator(measuredHeight, 0);
                    Collapse.Start();
                    Collapse.AnimationEnd += (animator, arg) =>
                    {
                        // After the row is gone, the panel slides to its last measured height.
                        skillsFilterLayout.Visibility = ViewStates.Gone;

                        var CollapseBefore = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                        CollapseBefore.Start();
                    };

                    // Sets the add-filter spinner back to its first entry, so the skills filter
                    // can be chosen again.
                    selectFilter_Spinner.SetSelection(0);
                }; // END OF DELETE SKILLS FILTER EVENT HANDLER


                // EVENT HANDLER (DELETE LANGUAGE FILTER)
                deletelanguageFilter.Click += (a, e) =>
                {
                    // Reset filter search
                    _inputSearchLanguage.Text = "";
                    // Language row collapse from its padded measured height to 0.
                    int measuredHeight = languageFilterLayout.MeasuredHeight + languageFilterLayout.PaddingBottom + languageFilterLayout.PaddingTop;
                    var Collapse = LanguageFilterAnimator(measuredHeight, 0);
                    Collapse.Start();
                    Collapse.AnimationEnd += (animator, arg) =>
                    {
                        // After the row is gone, the panel slides to its last measured height.
                        languageFilterLayout.Visibility = ViewStates.Gone;

                        var CollapseBefore = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                        CollapseBefore.Start();
                    };

                    // Sets the add-filter spinner back to its first entry, so the language filter
                    // can be chosen again.
                    selectFilter_Spinner.SetSelection(0);
                }; // END OF DELETE LANGUAGE FILTER EVENT HANDLER


                // EVENT HANDLER (DELETE INTEREST FILTER)
                deleteInterestsFilter.Click += (a, e) =>
                {
                    // Reset filter search
                    _inputSearchInterests.Text = "";
                    // Interests row collapse from its padded measured height to 0.
                    int measuredHeight = interestsFilterLayout.MeasuredHeight + interestsFilterLayout.PaddingBottom + interestsFilterLayout.PaddingTop;
                    var Collapse = InterestsFilterAnimator(measuredHeight, 0);
                    Collapse.Start();
                    Collapse.AnimationEnd += (animator, arg) =>
                    {
                        // After the row is gone, the panel slides to its last measured height.
                        interestsFilterLayout.Visibility = ViewStates.Gone;

                        var CollapseBefore = SlideAnimator(mLinearLayout.Height, mLinearLayout.MeasuredHeight);
                        CollapseBefore.Start();
                    };

                    // Sets the add-filter spinner back to its first entry, so the interests filter
                    // can be chosen again.
                    selectFilter_Spinner.SetSelection(0);
                }; // END OF DELETE INTEREST FILTER EVENT HANDLER


                #region // SEARCH INPUT BOX WATCHER

                // All seven box watchers do the same work. Each reads every box and always starts
                // from finalTotalData, not from the current result. Terms therefore combine with
                // AND, and the order of edits does not change the result.
                _inputSearchBase.TextChanged += (a, e) =>
                {
                    // The result replaces finalListData. The show spinner handler reuses it when
                    // it rebinds with a new extraInfo.
                    finalListData = CombineListData(finalTotalData, _inputSearchBase.Text, _inputSearchName.Text, _inputSearchProfession.Text, _inputSearchEducation.Text, _inputSearchSkills.Text, _inputSearchLanguage.Text, _inputSearchInterests.Text);

                    // A new adapter is built on every keystroke rather than updating the old one.
                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);
                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };


                _inputSearchName.TextChanged += (a, e) =>
                {
                    // Same full recompute, from the name box.
                    finalListData = CombineListData(finalTotalData, _inputSearchBase.Text, _inputSearchName.Text, _inputSearchProfession.Text, _inputSearchEducation.Text, _inputSearchSkills.Text, _inputSearchLanguage.Text, _inputSearchInterests.Text);

                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);

                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };

                _inputSearchProfession.TextChanged += (a, e) =>
                {
                    // Same full recompute, from the profession box.
                    finalListData = CombineListData(finalTotalData, _inputSearchBase.Text, _inputSearchName.Text, _inputSearchProfession.Text, _inputSearchEducation.Text, _inputSearchSkills.Text, _inputSearchLanguage.Text, _inputSearchInterests.Text);

                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);

                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };

                _inputSearchEducation.TextChanged += (a, e) =>
                {
                    // Same full recompute, from the education box.
                    finalListData = CombineListData(finalTotalData, _inputSearchBase.Text, _inputSearchName.Text, _inputSearchProfession.Text, _inputSearchEducation.Text, _inputSearchSkills.Text, _inputSearchLanguage.Text, _inputSearchInterests.Text);

                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);

                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };

                _inputSearchSkills.TextChanged += (a, e) =>
                {
                    // Same full recompute, from the skills box.
                    finalListData = CombineListData(finalTotalData, _inputSearchBase.Text, _inputSearchName.Text, _inputSearchProfession.Text, _inputSearchEducation.Text, _inputSearchSkills.Text, _inputSearchLanguage.Text, _inputSearchInterests.Text);

                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);

                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };

                _inputSearchLanguage.TextChanged += (a, e) =>
                {
                    // Same full recompute, from the language box.
                    finalListData = CombineListData(finalTotalData, _inputSearchBase.Text, _inputSearchName.Text, _inputSearchProfession.Text, _inputSearchEducation.Text, _inputSearchSkills.Text, _inputSearchLanguage.Text, _inputSearchInterests.Text);

                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);

                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };

                _inputSearchInterests.TextChanged += (a, e) =>
                {
                    // Same full recompute, from the interests box.
                    finalListData = CombineListData(finalTotalData, _inputSearchBase.Text, _inputSearchName.Text, _inputSearchProfession.Text, _inputSearchEducation.Text, _inputSearchSkills.Text, _inputSearchLanguage.Text, _inputSearchInterests.Text);

                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);

                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };

                #endregion

                #region // EXPANDABLE HEIGHT LISTENER
                // EVENT HANDLER
                Activity.RunOnUiThread(() =>
                {
                    // This is for hiding and expanding the LinearLayout
                    mLinearLayoutHeader.Click += (a, e) =>
                    {
                        // The header toggles the panel. Visibility decides the direction: Gone
                        // means expand, anything else means collapse. The add-filter handler also
                        // clicks the header in code to reopen a hidden panel.
                        if (mLinearLayout.Visibility == ViewStates.Gone)
                        {
                            // Get the height of the hidden search filter prior to expand
                            int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                            int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                            // Measuring while hidden gives the full height to grow to, because the
                            // panel's on-screen height is not usable while it is Gone.
                            mLinearLayout.Measure(widthMeasureSpec, heightMeasureSpec);
                            int mExpandedHeight = mLinearLayout.MeasuredHeight;
                            int mCollapsedHeight = 0;

                            // Animate the expand, on the panel shown from a height of 0
                            var mExpandAnimator = SlideAnimator(mCollapsedHeight, mExpandedHeight);
                            // Made visible before the animation starts, so the growth from 0 px is
                            // drawn frame by frame.
                            mLinearLayout.Visibility = ViewStates.Visible;
                            mExpandAnimator.Start();
                            mExpandAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                            {
                                // The panel is already visible; it stays so once the height
                                // animation completes.
                                mLinearLayout.Visibility = ViewStates.Visible;
                            };
                        }
                        else
                        {
                            // Animate the collapse
                            int measuredHeight = mLinearLayout.MeasuredHeight;
                            // Shrinks from the last measured height, not the on-screen height,
                            // down to 0.
                            var mCollapseAnimator = SlideAnimator(measuredHeight, 0);
                            mCollapseAnimator.Start();
                            mCollapseAnimator.AnimationEnd += delegate (Object animator, EventArgs arg)
                            {
                                // Gone is set only at the end, so the panel stays drawn while it
                                // shrinks and takes no space afterwards.
                                mLinearLayout.Visibility = ViewStates.Gone;
                            };
                        }

                    };
                });
                #endregion


                #region // LIST SORTING & LISTVIEW
                // Create ListView Adapter 
                finalListData = new List<UserProfile>();

                // ONLY DISPLAY USERS WHOM ARE CONNECTED TO AT LEAST ONE OTHER USER
                for (int x = 0; x < Application.usersList.Count; x++)
                {
                    // Only users with connectedAnyTime equal to 1 are listed.
                    if (Application.usersList[x].connectedAnyTime == 1)
                    {
                        // The signed-in user, matched by email, is left out of the list.
                        if (Application.usersList[x].email != Application.userProfile.email)
                        {
                            finalListData.Add(Application.usersList[x]);
                        }
                    }
                }
                // LINQ OrderBy sorts by name with the default string comparer, keeps the relative
                // order of equal names and builds a new list.
                finalListData = finalListData.OrderBy(UserProfile => UserProfile.name).ToList();
                // Both fields now point to the same list. The text watchers replace finalListData
                // with filter results, but finalTotalData stays as this full, sorted set.
                finalTotalData = finalListData;


                // SET SHOW SPINNER SELECTION
                showSpinner.ItemSelected += (sender, e) =>
                {
                    // Stores the chosen text so that adapters built later by the text watchers use
                    // it too.
                    extraInfo = showSpinner.SelectedItem.ToString();

                    // Rebinds the current filtered list (not the full one) with the new extraInfo.
                    _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);
                    Activity.RunOnUiThread(() => { listView.Adapter = _adapter; });
                };


                listView.ItemClick += OnListItemClick;

                // First adapter, over the full sorted list. It is bound to the view later, by
                // ShowResults on the UI thread.
                _adapter = new ProfileListAdapter(Activity, finalListData, extraInfo);

                Activity.RunOnUiThread(ShowResults);
                #endregion

            }
            #endregion


            // SLIDE/EXPAND MAIN LAYOUT
            private ValueAnimator SlideAnimator(int start, int end)
            {
                // Shared by every panel animation. OfInt produces integer steps between the two
                // heights; the caller starts the animator and may add an AnimationEnd handler.
                ValueAnimator animator = ValueAnimator.OfInt(start, end);
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    // The cast holds because OfInt yields integers.
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = mLinearLayout.LayoutParameters;
                    layoutParams.Height = value;
                    // The params object is assigned back so the view is laid out again with the
                    // new height on each frame.
                    mLinearLayout.LayoutParameters = layoutParams;
                };
                return animator;
            }

            // SLIDE/EXPAND NAME FILTER
            private ValueAnimator NameFilterAnimator(int start, int end)
            {
                // Same pattern as SlideAnimator, but drives the name row's layout height. It is
                // used to grow the row after the panel expands and to shrink it to 0 on delete.
                ValueAnimator animator = ValueAnimator.OfInt(start, end);
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = nameFilterLayout.LayoutParameters;
                    layoutParams.Height = value;
                    // Reassigning the params makes the row lay out at the new height on each
                    // frame.
                    nameFilterLayout.LayoutParameters = layoutParams;
                };
                return animator;
            }

            // SLIDE/EXPAND PROFESSION FILTER
            private ValueAnimator ProfesionFilterAnimator(int start, int end)
            {
                // Drives the profession row's layout height between the two values, in integer
                // steps, each frame.
                ValueAnimator animator = ValueAnimator.OfInt(start, end);
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = professionFilterLayout.LayoutParameters;
                    layoutParams.Height = value;
                    // Reassigned so the row lays out again at each step.
                    professionFilterLayout.LayoutParameters = layoutParams;
                };
                return animator;
            }

            // SLIDE/EXPAND EDUCATION FILTER
            private ValueAnimator EducationFilterAnimator(int start, int end)
            {
                // Drives the education row's layout height between the two values, in integer
                // steps, each frame.
                ValueAnimator animator = ValueAnimator.OfInt(start, end);
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = educationFilterLayout.LayoutParameters;
                    layoutParams.Height = value;
                    // Reassigned so the row lays out again at each step.
                    educationFilterLayout.LayoutParameters = layoutParams;
                };
                return animator;
            }

            // SLIDE/EXPAND SKILLS FILTER
            private ValueAnimator SkillsFilterAnimator(int start, int end)
            {
                // Drives the skills row's layout height between the two values, in integer steps,
                // each frame.
                ValueAnimator animator = ValueAnimator.OfInt(start, end);
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = skillsFilterLayout.LayoutParameters;
                    layoutParams.Height = value;
                    // Reassigned so the row lays out again at each step.
                    skillsFilterLayout.LayoutParameters = layoutParams;
                };
                return animator;
            }

            // SLIDE/EXPAND LANGUAGE FILTER
            private ValueAnimator LanguageFilterAnimator(int start, int end)
            {
                // Drives the language row's layout height between the two values, in integer
                // steps, each frame.
                ValueAnimator animator = ValueAnimator.OfInt(start, end);
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = languageFilterLayout.LayoutParameters;
                    layoutParams.Height = value;
                    // Reassigned so the row lays out again at each step.
                    languageFilterLayout.LayoutParameters = layoutParams;
                };
                return animator;
            }

            // SLIDE/EXPAND INTERESTS FILTER
            private ValueAnimator InterestsFilterAnimator(int start, int end)
            {
                // Drives the interests row's layout height between the two values, in integer
                // steps, each frame.
                ValueAnimator animator = ValueAnimator.OfInt(start, end);
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
                {
                    int value = (int)animator.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = interestsFilterLayout.LayoutParameters;
                    layoutParams.Height = value;
                    // Reassigned so the row lays out again at each step.
                    interestsFilterLayout.LayoutParameters = layoutParams;
                };
                return animator;
            }


            // SEARCH LIST AND RETURN RESULT LIST
            private List<UserProfile> CombineListData(List<UserProfile> _baseList, string _baseSearchTerm, string _nameSearchTerm, string _professionSearchTerm, string _educationSearchTerm,
                string _skillsSearchTerm, string _languagesSearchTerm, string _interestsSearchTerm)
            {
                // Seven stages run in a fixed order, each narrowing the previous stage's result.
                // An empty term skips its stage and passes the same list on. When every term is
                // empty, the method returns _baseList itself, not a copy.
                var _matches1 = _baseList;
                
                // BASE SEARCH
                List<UserProfile> _matches2;
                // Matching everywhere lowercases both sides and tests for a substring. Example:
                // term "ANN" matches the name "Joanna". Every field compared must be non-null,
                // since ToLower is called on it.
                if (_baseSearchTerm != "")
                {
                    // The category is read from the spinner each time this runs, not passed in.
                    switch (searchCategory_Spinner.SelectedItem.ToString())
                    {
                        case "All":
                            // "All" keeps a profile if any one of its six fields contains the
                            // term.
                            _matches2 = _matches1.Where(c => c.name.ToLower().Contains(_baseSearchTerm.ToLower())
                                                            || c.profession.ToLower().Contains(_baseSearchTerm.ToLower())
                                                            || c.education.ToLower().Contains(_baseSearchTerm.ToLower())
                                                            || c.skills.ToLower().Contains(_baseSearchTerm.ToLower())
                                                            || c.languages.ToLower().Contains(_baseSearchTerm.ToLower())
                                                            || c.interests.ToLower().Contains(_baseSearchTerm.ToLower())).ToList();
                            break;
                        case "Name":
                            _matches2 = _matches1.Where(c => c.name.ToLower().Contains(_baseSearchTerm.ToLower())).ToList();
                            break;
                        case "Profession":
                            _matches2 = _matches1.Where(c => c.profession.ToLower().Contains(_baseSearchTerm.ToLower())).ToList();
                            break;
                        case "Education":
                            _matches2 = _matches1.Where(c => c.education.ToLower().Contains(_baseSearchTerm.ToLower())).ToList();
                            break;
                        case "Skills":
                            _matches2 = _matches1.Where(c => c.skills.ToLower().Contains(_baseSearchTerm.ToLower())).ToList();
                            break;
                        case "Language":
                            _matches2 = _matches1.Where(c => c.languages.ToLower().Contains(_baseSearchTerm.ToLower())).ToList();
                            break;
                        default:
                            // A category not listed above, such as Interests, falls to this
                            // default and passes every profile through unfiltered.
                            _matches2 = _matches1;
                            break;
                    }
                }
                else
                {
                    // With no main term, the category spinner has no effect.
                    _matches2 = _matches1;
                }

                // CUSTOM FILTER
                List<UserProfile> _matches3;
                if (_nameSearchTerm != "")
                {
                    // Example: main term "dev" under Profession, then name term "jo": only
                    // profiles whose profession contains "dev" and whose name contains "jo"
                    // remain.
                    _matches3 = _matches2.Where(c => c.name.ToLower().Contains(_nameSearchTerm.ToLower())).ToList();
                }
                else 
                {
                    _matches3 = _matches2;
                }

                List<UserProfile> _matches4;
                if(_professionSearchTerm != "")
                {
                    // The profession term narrows what the name stage left.
                    _matches4 = _matches3.Where(c => c.profession.ToLower().Contains(_professionSearchTerm.ToLower())).ToList();
                }
                else
                {
                    _matches4 = _matches3;
                }

                List<UserProfile> _matches5;
                if(_educationSearchTerm != "")
                {
                    // The education term narrows the profession stage's result.
                    _matches5 = _matches4.Where(c => c.education.ToLower().Contains(_educationSearchTerm.ToLower())).ToList();
                }
                else
                {
                    _matches5 = _matches4;
                }

                List<UserProfile> _matches6;
                if(_skillsSearchTerm != "")
                {
                    // The skills term narrows the education stage's result.
                    _matches6 = _matches5.Where(c => c.skills.ToLower().Contains(_skillsSearchTerm.ToLower())).ToList();
                }
                else
                {
                    _matches6 = _matches5;
                }

                List<UserProfile> _matches7;
                if(_languagesSearchTerm != "")
                {
                    // The language term is matched against the languages field.
                    _matches7 = _matches6.Where(c => c.languages.ToLower().Contains(_languagesSearchTerm.ToLower())).ToList();
                }
                else
                {
                    _matches7 = _matches6;
                }

                List<UserProfile> _matches;
                if(_interestsSearchTerm != "")
                {
                    // The last stage. Its result, or the list passed straight through, is what the
                    // caller stores in finalListData.
                    _matches = _matches7.Where(c => c.interests.ToLower().Contains(_interestsSearchTerm.ToLower())).ToList();
                }
                else
                {
                    _matches = _matches7;
                }
                
                // The result can be the caller's finalTotalData itself when no term is set, so
                // changing the returned list would also change the full list.
                return _matches;
            }
        }
    }
}
