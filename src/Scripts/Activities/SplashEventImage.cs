/*
 * Shows the event image, if one is stored, while the app's data finishes loading. One handler is
 * subscribed to six LoadingStates events and is also called once directly, to catch flags that
 * were already set before it subscribed. Each call checks all six flags on the UI thread, and a
 * guard field makes MainScreen start only once. The handlers are removed in OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Tools;

namespace TaltaTra.Scripts.Activities
{
    /// <summary>
    /// Shows the event image after sign-in while the data still loading comes in, and opens
    /// MainScreen once every loading flag is set, whichever is set last.
    /// </summary>
    [Activity(Label = "TaltaTra", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashEventImage : Activity
    {
        /// <summary>
        /// Several events can fire after every flag is already true; without this guard each one
        /// would start another MainScreen. It is read and written only on the UI thread.
        /// </summary>
        bool mainScreenOpened = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_splash_event_image);

            // Decoded only for a non-empty, non-null Base64 string; otherwise the layout's own
            // image stays.
            if (Application.eventInfo.eventImage != "" && Application.eventInfo.eventImage != null)
                FindViewById<ImageView>(Resource.Id.splashEventImage).SetImageBitmap(ImageTools.Base64ToBitmap(Application.eventInfo.eventImage));

            Application.LoadingStates.OnContactsLoaded += Loaded;
            Application.LoadingStates.OnEventAgendaLoaded += Loaded;
            Application.LoadingStates.OnUserAgendaLoaded += Loaded;
            Application.LoadingStates.OnEventMapLoaded += Loaded;
            Application.LoadingStates.OnEventUsersLoaded += Loaded;
            Application.LoadingStates.OnEventInfoLoaded += Loaded;
            // If all six flags were set before these subscriptions, no event would fire again, so
            // this direct call is what opens MainScreen in that case.
            Loaded(true);
        }

        /// <summary>
        /// Unsubscribing keeps the shared LoadingStates events from calling Loaded on this
        /// destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Application.LoadingStates.OnContactsLoaded -= Loaded;
            Application.LoadingStates.OnEventAgendaLoaded -= Loaded;
            Application.LoadingStates.OnUserAgendaLoaded -= Loaded;
            Application.LoadingStates.OnEventMapLoaded -= Loaded;
            Application.LoadingStates.OnEventUsersLoaded -= Loaded;
            Application.LoadingStates.OnEventInfoLoaded -= Loaded;
        }

        /// <summary>
        /// The result argument is ignored; only the six flags decide. For example, with five flags
        /// true and EventMapLoaded false, nothing happens until the map event fires and all six are
        /// true.
        /// </summary>
        void Loaded(bool result)
        {
            RunOnUiThread(() =>
            {
                if (mainScreenOpened || !(Application.LoadingStates.ContactsLoaded && Application.LoadingStates.EventAgendaLoaded && Application.LoadingStates.UserAgendaLoaded
                    && Application.LoadingStates.EventMapLoaded && Application.LoadingStates.EventUsersLoaded && Application.LoadingStates.EventInfoLoaded))
                    return;
                mainScreenOpened = true;
                StartActivity(new Intent(this, typeof(MainScreen)));
                Finish();
            });
        }
    }
}
