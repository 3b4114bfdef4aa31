// Stand-in for the GCM client library and Google's push service (not the real ones): registration
// hands out an id kept on the device and delivers it to the app's receiver; messages reach the app
// through the same receiver, whose service calls OnRegistered and OnMessage off the UI thread. The
// registration callback can also say that the device was unregistered, or that registering failed.
using System;
using System.Linq;
using Android.App;
using Android.Content;

namespace Gcm.Client
{
    public static class Constants
    {
        public const string INTENT_FROM_GCM_REGISTRATION_CALLBACK = "com.google.android.c2dm.intent.REGISTRATION";
        public const string INTENT_FROM_GCM_MESSAGE = "com.google.android.c2dm.intent.RECEIVE";
        public const string INTENT_FROM_GCM_LIBRARY_RETRY = "com.google.android.gcm.intent.RETRY";
        public const string EXTRA_REGISTRATION_ID = "registration_id";
        public const string EXTRA_UNREGISTERED = "unregistered";
        public const string EXTRA_ERROR = "error";
        public const string ERROR_SERVICE_NOT_AVAILABLE = "SERVICE_NOT_AVAILABLE";
    }

    public class Resource
    {
        public class String
        {
            public static int library_name;
        }
    }

    public static class GcmClient
    {
        const string Preferences = "com.google.android.gcm";
        const string RegistrationId = "regId";

        /// <summary>The device has Google's services; nothing to check.</summary>
        public static void CheckDevice(Context context) { }

        /// <summary>The app must declare a receiver for GCM's registrations and messages under its package.</summary>
        public static void CheckManifest(Context context)
        {
            foreach (var action in new[] { Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK, Constants.INTENT_FROM_GCM_MESSAGE })
                if (!ActivityThread.FindReceivers(new Intent(action).AddCategory(context.PackageName)).Any())
                    throw new InvalidOperationException("No receiver for " + action + " in category " + context.PackageName);
        }

        /// <summary>Obtains the device's registration id for the senders, keeps it and delivers it to the app.</summary>
        public static void Register(Context context, params string[] senderIds)
        {
            var id = GetRegistrationId(context);
            if (id.Length == 0)
            {
                id = "APA91" + Guid.NewGuid().ToString("N");
                SetRegistrationId(context, id);
            }
            var intent = new Intent(Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK).AddCategory(context.PackageName);
            intent.PutExtra(Constants.EXTRA_REGISTRATION_ID, id);
            context.SendBroadcast(intent);
        }

        public static string GetRegistrationId(Context context)
        {
            return context.GetSharedPreferences(Preferences, FileCreationMode.Private).GetString(RegistrationId, "");
        }

        internal static void SetRegistrationId(Context context, string id)
        {
            context.GetSharedPreferences(Preferences, FileCreationMode.Private).Edit().PutString(RegistrationId, id).Commit();
        }
    }

    /// <summary>Hands each GCM broadcast on to the app's service T.</summary>
    public abstract class GcmBroadcastReceiverBase<T> : BroadcastReceiver where T : IntentService
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var service = new Intent(context, typeof(T)) { Action = intent.Action };
            service.PutExtras(intent.Extras);
            context.StartService(service);
        }
    }

    public abstract class GcmServiceBase : IntentService
    {
        readonly string[] senderIds;

        protected GcmServiceBase(params string[] senderIds) { this.senderIds = senderIds; }

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnError(Context context, string errorId);

        protected virtual bool OnRecoverableError(Context context, string errorId) { return true; }

        protected override void OnHandleIntent(Intent intent)
        {
            if (intent.Action == Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK)
                OnRegistrationCallback(intent);
            else if (intent.Action == Constants.INTENT_FROM_GCM_MESSAGE)
                OnMessage(this, intent);
        }

        /// <summary>
        /// An error that only says the service can't be reached now is retried when the app agrees;
        /// unregistering hands on the id the device kept and forgets it.
        /// </summary>
        void OnRegistrationCallback(Intent intent)
        {
            var error = intent.GetStringExtra(Constants.EXTRA_ERROR);
            if (error == Constants.ERROR_SERVICE_NOT_AVAILABLE)
            {
                if (OnRecoverableError(this, error))
                    GcmClient.Register(this, senderIds);
            }
            else if (error != null)
                OnError(this, error);
            else if (intent.GetStringExtra(Constants.EXTRA_UNREGISTERED) != null)
            {
                var registrationId = GcmClient.GetRegistrationId(this);
                GcmClient.SetRegistrationId(this, "");
                OnUnRegistered(this, registrationId);
            }
            else
                OnRegistered(this, intent.GetStringExtra(Constants.EXTRA_REGISTRATION_ID));
        }
    }
}
