/*
 * Keeps app-wide state in static properties that any screen can read or replace: the user profile,
 * local database, map and event data, agenda, contact, user and notification lists, the current
 * selection, and the activity and fragment now on screen. Each read of a snackbar property builds
 * a new snackbar on the current activity's root view, so `CurrentActivity` must be set before
 * either one is read. `LoadingStates` raises an event each time one of its flags is set, and it
 * raises a combined event once both agenda flags are true. `ResetAllData` swaps most of the data
 * for fresh, empty instances.
 */
using System;
using System.Collections.Generic;
using Android.App;
using DataClasses;
using Managers;
using Tools;
using Android.Support.Design.Widget;

namespace TaltaTra
{
    public class Application
    {
        public static UserProfile userProfile { get; set; } = new UserProfile();
        public static Database localDataBase { get; set; } = new Database();
        public static CompleteMapInfo mapInfo { get; set; } = new CompleteMapInfo();
        public static CalendarManager calendarManager { get; private set; } = new CalendarManager();
        public static AgendaData agendaData { get; set; } = new AgendaData();
        public static List<NotificationsData> notifications { get; set; } = new List<NotificationsData>();
        public static List<ContactData> contactsData { get; set; } = new List<ContactData>();
        public static List<UserProfile> usersList { get; set; } = new List<UserProfile>();
        public static EventInfo eventInfo { get; set; } = new EventInfo();
        public static string sharingContactTo { get; set; } = "";
        public static string selectedSharedContact { get; set; } = "";
        public static string selectedDialogContactProffile { get; set; } = "";
        public static int selectedDay { get; set; } = 0;
        /// <summary>
        /// `ResetAllData` restores this same starting value.
        /// </summary>
        public static int cellPushed { get; set; } = 999999999;

        private static Snackbar userSnackBar { get; set; } = null;
        private static Snackbar developerSnackBar { get; set; } = null;
        /// <summary>
        /// Each read dismisses the previous user snackbar and returns a new one with empty text, a
        /// long duration and the app's background colour. Callers set the text and call `Show` on
        /// the instance they get back. If `CurrentActivity` is null, the read throws.
        /// </summary>
        public static Snackbar UserSnackBar { get 
            { 
                if (userSnackBar != null) userSnackBar.Dismiss();
                userSnackBar = Snackbar.Make(CurrentActivity.FindViewById(Android.Resource.Id.Content).RootView, "", Snackbar.LengthLong);
                
                userSnackBar.View.SetBackgroundResource(Resource.Color.snack_bar_background);
                
                return userSnackBar;
            } 
        }

        /// <summary>
        /// Each read returns a new snackbar with empty text, a long duration and a coloured action
        /// text. Unlike the user snackbar, its background is left at the default.
        /// </summary>
        public static Snackbar DeveloperSnackBar
        {
            get
            {
                if (userSnackBar != null) userSnackBar.Dismiss();
                developerSnackBar = Snackbar.Make(CurrentActivity.FindViewById(Android.Resource.Id.Content).RootView, "", Snackbar.LengthLong).SetActionTextColor(Android.Support.V4.Content.ContextCompat.GetColor(CurrentActivity, Resource.Color.fui_bgGithub));

                return developerSnackBar;
            }
        }

        public static Activity CurrentActivity { get; set; }
        public static Android.App.Fragment CurrentFragment { get; set; }

        public static bool developerMode = false;

        /// <summary>
        /// Each public setter stores the value and then raises its event with that value, even if
        /// the value has not changed. Handlers run synchronously on the thread that set the flag.
        /// </summary>
        public static class LoadingStates
        {
            private static bool agendasLoaded = false;
            public static event Action<bool> OnContactsLoaded;
            public static event Action<bool> OnEventAgendaLoaded;
            public static event Action<bool> OnUserAgendaLoaded;
            public static event Action<bool> OnEventMapLoaded;
            public static event Action<bool> OnEventUsersLoaded;
            public static event Action<bool> OnEventInfoLoaded;
            public static event Action<bool> OnAgendasLoaded;
            /// <summary>
            /// This flag is set only to true, and only from the two agenda setters. Nothing in this
            /// class sets it back to false.
            /// </summary>
            private static bool AgendasLoaded { get => agendasLoaded; set { agendasLoaded = value; OnAgendasLoaded?.Invoke(value); } }

            private static bool contactsLoaded = false;
            private static bool eventAgendaLoaded = false;
            private static bool userAgendaLoaded = false;
            private static bool eventMapLoaded = false;
            private static bool eventUsersLoaded = false;
            private static bool eventInfoLoaded = false;

            public static bool ContactsLoaded { get => contactsLoaded; set { contactsLoaded = value; OnContactsLoaded?.Invoke(value); } }
            public static bool EventAgendaLoaded { get => eventAgendaLoaded; 
                set 
                { 
                    eventAgendaLoaded = value; 
                    OnEventAgendaLoaded?.Invoke(value);
                    // For example, setting `UserAgendaLoaded = true` raises only
                    // `OnUserAgendaLoaded`. A later `EventAgendaLoaded = true` raises
                    // `OnEventAgendaLoaded` and then `OnAgendasLoaded(true)`. Setting either flag
                    // again while both are true raises `OnAgendasLoaded` again.
                    if (eventAgendaLoaded && userAgendaLoaded)
                        AgendasLoaded = true;
                } 
            }
            public static bool UserAgendaLoaded 
            { get => userAgendaLoaded;
                set
                {
                    userAgendaLoaded = value;
                    OnUserAgendaLoaded?.Invoke(value);
                    if (eventAgendaLoaded && userAgendaLoaded)
                        AgendasLoaded = true;
                }
            }
            public static bool EventMapLoaded { get => eventMapLoaded; set { eventMapLoaded = value; OnEventMapLoaded?.Invoke(value); } }
            public static bool EventUsersLoaded { get => eventUsersLoaded; set { eventUsersLoaded = value; OnEventUsersLoaded?.Invoke(value); } }
            public static bool EventInfoLoaded { get => eventInfoLoaded; set { eventInfoLoaded = value; OnEventInfoLoaded?.Invoke(value); } }
        }

        public static class DeveloperOptions
        {
            public static bool activityToasts = false;
        }

        /// <summary>
        /// Replaces the data objects with new instances and restores `selectedDay` and
        /// `cellPushed`. The sharing and selection strings, `CurrentActivity`, `CurrentFragment`,
        /// `developerMode` and the `LoadingStates` flags keep their values.
        /// </summary>
        public static void ResetAllData()
        {
            userProfile = new UserProfile();
            localDataBase = new Database();
            mapInfo = new CompleteMapInfo();
            calendarManager = new CalendarManager();
            agendaData = new AgendaData();
            notifications = new List<NotificationsData>();
            contactsData = new List<ContactData>();
            usersList = new List<UserProfile>();
            eventInfo = new EventInfo();
            selectedDay = 0;
            cellPushed = 999999999;
            // These lines only drop the stored references, so a snackbar still showing is not
            // dismissed.
            userSnackBar = null;
            developerSnackBar = null;
    }
    }
}
