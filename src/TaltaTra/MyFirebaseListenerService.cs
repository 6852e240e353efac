/*
 * Handles each incoming Firebase message by logging it and posting a notification that opens
 * `MainScreen`. A background task then refreshes the personal agenda from the server, and if it is
 * still empty, builds one from the event agenda and uploads it. When the main screen's home
 * fragment is showing, its notifications list is also reloaded. All of this reads and writes the
 * shared static state in `Application`.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Firebase.Iid;
using Firebase.Messaging;

namespace TaltaTra
{
    /// <summary>
    /// The intent filter routes Firebase messaging events to this service.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseListenerService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        // A data-only message has no notification part: its title and body are then left empty.
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            Log.Debug(TAG, "Notification Message Body: " + message.GetNotification()?.Body);
            base.OnMessageReceived(message);
            SendNotification(message);
        }
        void SendNotification(RemoteMessage message)
        {
            var intent = new Intent(this, typeof(MainScreen));
            // `OneShot` lets the pending intent be used only once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);
            var largeIcon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.Logo);
            var defaultSoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                                                                                    .SetLargeIcon(largeIcon)
                                                                                    .SetSmallIcon(Resource.Drawable.Logo)
                                                                                    .SetContentTitle(message.GetNotification()?.Title)
                                                                                    .SetContentText(message.GetNotification()?.Body)
                                                                                    .SetAutoCancel(true)
                                                                                    .SetSound(defaultSoundUri)
                                                                                    .SetContentIntent(pendingIntent);
            var notificationManager = NotificationManager.FromContext(this);

            // Every message is posted with id 0, so each new notification replaces the one this
            // service showed before.
            notificationManager.Notify(0, notificationBuilder.Build());

            // The task is not awaited, so this method returns before the download finishes, and
            // the caller never sees exceptions raised inside the task.
            System.Threading.Tasks.Task.Run(async () =>
            {
                string response_downloadUserAgenda = await Tools.CommunitactionTools.ServerConnection.UserFunctions.DownloadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Application.userProfile.tokenUserAgenda);
                // This reply means the local personal agenda is already current and is kept.
                if (response_downloadUserAgenda != "Personal agenda allready updated")
                {
                    DataClasses.RetrievedUserAgenda retrievedUserAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<DataClasses.RetrievedUserAgenda>(response_downloadUserAgenda);

                    // An empty token or empty agenda JSON in the reply leaves the current value in
                    // place.
                    if (retrievedUserAgenda.tokenPersAgenda != "") Application.userProfile.tokenUserAgenda = retrievedUserAgenda.tokenPersAgenda;
                    if (retrievedUserAgenda.personalAgendaJson != "") Application.agendaData.personalAgenda = Newtonsoft.Json.JsonConvert.DeserializeObject<DataClasses.AgendaData.PersonalAgenda>(retrievedUserAgenda.personalAgendaJson);
                }

                // With an empty personal agenda, one personal day is made for each event-agenda
                // day. For example, three event days give three personal days, each filled by
                // `NewUserDay` from the first arena's events, and the result is uploaded. Every
                // event day must have at least one arena, or `arenaData[0]` throws.
                if (Application.agendaData.personalAgenda.dayData.Count == 0)
                {
                    for (int i = 0; i < Application.agendaData.eventAgenda.dayData.Count; i++)
                    {
                        // The list starts empty, so the day added here sits at index `i` and is
                        // then replaced in place.
                        Application.agendaData.personalAgenda.dayData.Add(new DataClasses.AgendaData.DayData() { dayNumber = Application.agendaData.eventAgenda.dayData[i].dayNumber, dayMonth = Application.agendaData.eventAgenda.dayData[i].dayMonth });
                        Application.agendaData.personalAgenda.dayData[i] = Application.calendarManager.NewUserDay(Application.agendaData.eventAgenda.dayData[i].arenaData[0].eventData, Application.agendaData.personalAgenda.dayData[i]);
                    }
                    await Tools.CommunitactionTools.ServerConnection.UserFunctions.UploadUserAgendaData(Application.userProfile.email, Application.userProfile.tokenSession, Newtonsoft.Json.JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
                }
            });

            // Compares references with the main screen's stored instance and home fragment. The
            // reload runs on its own task and does not wait for the agenda task above.
            if ((Application.CurrentActivity == MainScreen.mainScreenCurrentContext) && (Application.CurrentFragment == MainScreen.Home.thisFragment))
                System.Threading.Tasks.Task.Run(() => MainScreen.Home.homeInstance.LoadNotificationsData());
        }
    }
}
