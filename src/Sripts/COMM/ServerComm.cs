/*
 * Each server call is wrapped in a subclass that fetches text through ServerConnection and mostly
 * deserializes it with Newtonsoft.Json. A static queue chains the calls so each starts only after
 * the previous one's task completes. Subclasses read credentials and tokens from
 * Application.userProfile at the moment Request runs. Start goes through the queue, logs
 * exceptions and delivers replies on the UI thread; StartAsync awaits directly and lets exceptions
 * reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using DataClasses;
using Newtonsoft.Json;
using static Tools.CommunitactionTools.ServerConnection;

namespace TaltaTra.Sripts.COMM.ServerComm
{
    /// <summary>
    /// One call to the backend for the signed-in user. Start queues it behind the calls started
    /// before it and raises OnResponse on the UI thread, so a handler sees the replies of the
    /// calls started earlier; StartAsync runs it at once and raises OnResponseAsync before it
    /// returns.
    /// </summary>
    public abstract class ServerRequest<T>
    {
        Activity activity;
        /// <summary>
        /// Checked only after the reply has arrived, so a cancelled request still makes its server
        /// call but raises no event.
        /// </summary>
        CancellationToken cancellationToken;
        public event Action<T> OnResponse;
        public event Action<T> OnResponseAsync;

        /// <summary>
        /// Read on each access, so a request uses the profile as it is when it runs, not as it was
        /// when it was created or queued.
        /// </summary>
        protected UserProfile User { get { return Application.userProfile; } }

        public ServerRequest(Activity _activity, CancellationToken _cancellationToken)
        {
            activity = _activity;
            cancellationToken = _cancellationToken;
        }

        protected abstract Task<T> Request();

        public void Start()
        {
            // The try/catch sits inside the queued work, so a failing request only logs, raises no
            // event and does not stop later queued requests from running.
            ServerQueue.Add(async () =>
            {
                try
                {
                    T response = await Request();
                    if (!cancellationToken.IsCancellationRequested)
                        activity.RunOnUiThread(() => OnResponse?.Invoke(response));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            });
        }

        public async Task StartAsync()
        {
            // Bypasses ServerQueue, so this call can overlap queued requests; the handler runs on
            // whatever thread the await resumes on, and exceptions from Request propagate to the
            // awaiter.
            T response = await Request();
            if (!cancellationToken.IsCancellationRequested)
                OnResponseAsync?.Invoke(response);
        }
    }

    static class ServerQueue
    {
        /// <summary>
        /// Tail of the chain, and each Add replaces it; the lock keeps two concurrent Adds from
        /// both continuing off the same tail.
        /// </summary>
        static Task last = Task.CompletedTask;
        static readonly object lastLock = new object();

        public static void Add(Func<Task> work)
        {
            // ContinueWith returns a Task<Task>; Unwrap makes the new tail complete only when
            // work's own task completes. So with A then B queued, B starts after A's awaited
            // Request finishes, not merely after A starts. The continuation runs whatever state
            // the previous task ended in.
            lock (lastLock)
                last = last.ContinueWith(_ => work(), TaskScheduler.Default).Unwrap();
        }
    }
}

namespace TaltaTra.Sripts.COMM.ServerComm.ContactsData
{
    public class GetContacts : ServerRequest<GetContacts.Object>
    {
        public class Object : RetrievedContacts { }

        public GetContacts(Activity activity, CancellationToken cancellationToken) : base(activity, cancellationToken) { }

        protected override async Task<Object> Request()
        {
            return JsonConvert.DeserializeObject<Object>(await UserFunctions.DownloadContactsData(User.email, User.tokenSession, User.email));
        }
    }
}

namespace TaltaTra.Sripts.COMM.ServerComm.EventAgendaData
{
    public class GetEventAgenda : ServerRequest<AgendaData.EventAgenda>
    {
        public GetEventAgenda(Activity activity, CancellationToken cancellationToken) : base(activity, cancellationToken) { }

        protected override async Task<AgendaData.EventAgenda> Request()
        {
            // Any reply is passed straight to the JSON parser, so the body must be EventAgenda
            // JSON.
            return JsonConvert.DeserializeObject<AgendaData.EventAgenda>(await EventFunctions.DownloadEventAgenda(User.email, User.tokenSession, User.eventID, User.tokenEventAgenda));
        }
    }
}

namespace TaltaTra.Sripts.COMM.ServerComm.EventMapData
{
    public class GetEventMap : ServerRequest<CompleteMapInfo>
    {
        public GetEventMap(Activity activity, CancellationToken cancellationToken) : base(activity, cancellationToken) { }

        protected override async Task<CompleteMapInfo> Request()
        {
            return JsonConvert.DeserializeObject<CompleteMapInfo>(await EventFunctions.DownloadEventMap(User.email, User.tokenSession, User.tokenEventMap));
        }
    }
}

namespace TaltaTra.Sripts.COMM.ServerComm.UserAgendaData
{
    public class GetUserAgenda : ServerRequest<RetrievedUserAgenda>
    {
        public GetUserAgenda(Activity activity, CancellationToken cancellationToken) : base(activity, cancellationToken) { }

        /// <summary>
        /// When the stored token is current the server sends no agenda; empty fields then tell the
        /// handler to keep what it has.
        /// </summary>
        protected override async Task<RetrievedUserAgenda> Request()
        {
            var response = await UserFunctions.DownloadUserAgendaData(User.email, User.tokenSession, User.tokenUserAgenda);
            // This exact reply is plain text, not JSON, so it is matched before deserializing,
            // which would otherwise fail on it.
            if (response == "Personal agenda allready updated")
                return new RetrievedUserAgenda { tokenPersAgenda = "", personalAgendaJson = "" };
            return JsonConvert.DeserializeObject<RetrievedUserAgenda>(response);
        }
    }

    /// <summary>
    /// Uploads Application.agendaData.personalAgenda; the reply is the server's text.
    /// </summary>
    public class UploadUserAgenda : ServerRequest<string>
    {
        public UploadUserAgenda(Activity activity, CancellationToken cancellationToken) : base(activity, cancellationToken) { }

        protected override Task<string> Request()
        {
            // The agenda is serialized when Request runs; under Start that is when this request
            // reaches the head of the queue, so later edits made while it waits are included.
            return UserFunctions.UploadUserAgendaData(User.email, User.tokenSession, JsonConvert.SerializeObject(Application.agendaData.personalAgenda));
        }
    }
}

namespace TaltaTra.Sripts.COMM.ServerComm.EventUsersData
{
    public class GetEventUsers : ServerRequest<List<UserProfile>>
    {
        public GetEventUsers(Activity activity, CancellationToken cancellationToken) : base(activity, cancellationToken) { }

        protected override async Task<List<UserProfile>> Request()
        {
            return JsonConvert.DeserializeObject<List<UserProfile>>(await EventFunctions.DownloadEventUsers(User.email, User.tokenSession));
        }
    }
}

namespace TaltaTra.Sripts.COMM.ServerComm.EventInfoData
{
    public class GetEventInfo : ServerRequest<EventInfo>
    {
        public GetEventInfo(Activity activity, CancellationToken cancellationToken) : base(activity, cancellationToken) { }

        protected override async Task<EventInfo> Request()
        {
            return JsonConvert.DeserializeObject<EventInfo>(await EventFunctions.DownloadEventInfo(User.email, User.tokenSession, User.tokenEventInfo));
        }
    }
}
