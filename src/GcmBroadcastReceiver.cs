using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Gcm.Client;
using Mono.Data.Sqlite;
using System.Data.SqlClient;


[assembly: Permission(Name = "LorlaLio.permission.C2D_MESSAGE")]
[assembly: UsesPermission(Name = "com.google.android.c2dm.permission.RECEIVE")]

[assembly: UsesPermission(Name = "LorlaLio.permission.C2D_MESSAGE")]
[assembly: UsesPermission(Name = "android.permission.INTERNET")]
[assembly: UsesPermission(Name = "android.permission.GET_ACCOUNTS")]
[assembly: UsesPermission(Name = "android.permission.ACCESS_NETWORK_STATE")]
[assembly: UsesPermission(Name = "android.permission.WAKE_LOCK")]

namespace LorlaLio
{
    /// <summary>
    /// Only senders holding the GCM send permission can deliver to this receiver; the categories
    /// must match the package the app is registered under.
    /// </summary>
    [BroadcastReceiver(Permission="com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new string[]{Gcm.Client.Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK}, Categories = new string[] { "cylato.LorlaLio" })]
    [IntentFilter(new string[]{Gcm.Client.Constants.INTENT_FROM_GCM_MESSAGE}, Categories = new string[] { "cylato.LorlaLio" })]
    [IntentFilter(new string[]{Gcm.Client.Constants.INTENT_FROM_GCM_LIBRARY_RETRY}, Categories = new string[] { "cylato.LorlaLio" })]
    public class GcmBroadcastReceiver : GcmBroadcastReceiverBase<PushHandlerService>
    {
		public const string TAG = "PushSharp-GCM";

		// Registration uses these sender ids; messages from any other sender id are not accepted.
		public static string[] SENDER_IDS = new string[] {"YOUR_GCM_SENDER_ID"};
    }

	[Service]
	public class PushHandlerService : GcmServiceBase
	{
		private const string TAG = "GCM-SAMPLE";
		private const string ActionDialog = "LorlaLio.action.DIALOG";
		public PushHandlerService() : base(GcmBroadcastReceiver.SENDER_IDS) { }

		/// <summary>
		/// Records the device id on the server for the logged-in user; the trailing 1 asks the
		/// procedure to register, while unregistering passes 2.
		/// </summary>
		protected override void OnRegistered(Context context, string registrationId)
		{
			Log.Verbose(TAG, "GCM Registered: " + registrationId);
			//Send this registrationID to your server
			try
			{
				using (var con = new SqlConnection(Varios.GetConnectionString() ))
				{
					con.Open();
					using (var cmd = con.CreateCommand())
					{
						String IDUsuario = Varios.GetConfig("IDUsuario");
						String sCommand = "EXEC [dbo].[GCM] @IDUsuario, @RegistrationId, 1 ";
						cmd.CommandText = sCommand;
						// A missing user id or registration id is sent as a database null rather
						// than failing the call.
						cmd.Parameters.AddWithValue("@IDUsuario", (object)IDUsuario ?? DBNull.Value);
						cmd.Parameters.AddWithValue("@RegistrationId", (object)registrationId ?? DBNull.Value);

						cmd.ExecuteNonQuery();
					}
				}
			}
			catch (Exception e)
			{
				// Failures are only logged, so the server can miss this device's id without the
				// user being told.
				Varios.WriteLog("GCM Registration Exception : " + e.Message.ToString());
			}
		}
		
		protected override void OnUnRegistered(Context context, string registrationId)
		{
			Log.Verbose(TAG, "GCM Unregistered: " + registrationId);
			try
			{
				using (var con = new SqlConnection(Varios.GetConnectionString() ))
				{
					con.Open();
					using (var cmd = con.CreateCommand())
					{
						String IDUsuario = Varios.GetConfig("IDUsuario");
						String sCommand = "EXEC [dbo].[GCM] @IDUsuario, @RegistrationId, 2";
						cmd.CommandText = sCommand;
						cmd.Parameters.AddWithValue("@IDUsuario", (object)IDUsuario ?? DBNull.Value);
						cmd.Parameters.AddWithValue("@RegistrationId", (object)registrationId ?? DBNull.Value);
						cmd.ExecuteScalar();
					}
				}
			}
			catch (Exception e)
			{
				Varios.WriteLog("GCM UnRegistration Exception : " + e.Message.ToString());
			}
		}
		
		/// <summary>
		/// Every extra is kept as "key=value" lines under last_msg, so only the latest message is
		/// stored.
		/// </summary>
		protected override void OnMessage(Context context, Intent intent)
		{
			Log.Info(TAG, "CYLATO INFO!");
			var sb = new System.Text.StringBuilder();

			if (intent != null && intent.Extras != null)
			{
				foreach (var key in intent.Extras.KeySet())
					sb.AppendLine(key + "=" + intent.Extras.Get(key));
			}
			
			// Store the message
			var prefs = GetSharedPreferences(context.PackageName, FileCreationMode.Private);
			var edit = prefs.Edit();
			edit.PutString("last_msg", sb.ToString());
			edit.Commit();
			
			// A payload without a "message" extra is notified with no text.
			createNotification("Cylato", intent.Extras.GetString("message"));
		}
		
		protected override bool OnRecoverableError(Context context, string errorId)
		{
			Log.Warn(TAG, "Recoverable Error: " + errorId);
			return base.OnRecoverableError(context, errorId);
		}

		protected override void OnError(Context context, string errorId)
		{
			Log.Error(TAG, "GCM Error: " + errorId);
		}

		private PendingIntent GetDialogPendingIntent(String title, String desc) {
			Bundle extras = new Bundle();
			extras.PutString("title", title);
			extras.PutString("desc", desc);

			Intent intent = new Intent(this, typeof(NotificationActivity));
			intent.PutExtras(extras);
			intent.AddFlags (ActivityFlags.NewTask);
			// The title's hash is the request code, so notifications with the same title share one
			// pending intent, whose extras each new notification replaces.
			return PendingIntent.GetActivity(this, title.GetHashCode(), intent, PendingIntentFlags.UpdateCurrent);
		}

		private void createNotification(string title, string desc)
		{
			/** Creates an Android Notification appended with an intent serving as an
			  * onClickListener
			 **/

			//Create a resouce which is capable of referring to images. Used to parse the logo
			Android.Content.Res.Resources res = this.Resources;

			//Convert the icon to a bitmap for use in the notification
			Bitmap icon = BitmapFactory.DecodeResource(res, Resource.Drawable.Icon);

			//Create a scaled icon, for use within the status bar or notification dropdown
			Bitmap scaledicon = Bitmap.CreateScaledBitmap(icon, res.GetDimensionPixelSize(Android.Resource.Dimension.NotificationLargeIconHeight), res.GetDimensionPixelSize(Android.Resource.Dimension.NotificationLargeIconHeight), false);


			//Build the notification and adjust its basic properties such as icon etc.
			Notification.Builder notification = new Notification.Builder(this).SetContentTitle(title).SetAutoCancel(true).SetSmallIcon(Resource.Drawable.Icon).SetLargeIcon(scaledicon).SetContentText(desc).SetContentIntent(GetDialogPendingIntent(title,desc));

			// Start and call upon the system's NotificationManager service and create the notification
			NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);

			//id 1 just in case of a cancellation.
			notificationManager.Notify(1, notification.Notification);
		}


	}
}
