/*
 * Handles Google Cloud Messaging callbacks for the app. The base class is built with the sender
 * IDs from PushHandlerBroadcastReceiver. A successful registration stores the registration ID in a
 * static property and, if a user with a non-empty Guid is set, calls AddNewDevice with that Guid.
 * Each incoming message with extras becomes a local notification that opens MainActivity, while
 * unregistration and errors are only logged.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Gcm.Client;
using WelmeTo.Main;
using Android.Graphics;

namespace WelmeTo.Droid
{
    [Service] // Must use the service tag
    public class GcmService : GcmServiceBase
    {
        /// <summary>
        /// Shared across the process and null until OnRegistered has run at least once.
        /// </summary>
        public static string RegistrationId { get; private set; }
        public GcmService()
            : base(PushHandlerBroadcastReceiver.SenderIds)
        {
            Log.Info("GoogleCloudMessaging", "GcmService() constructor");
        }

        protected override void OnRegistered(Context context, string registrationId)
        {
            Log.Verbose("GoogleCloudMessaging", "GCM Registered: " + registrationId);
            // This is assigned before AddNewDevice is called, so anything that reads
            // RegistrationId during that call already sees the new value.
            RegistrationId = registrationId;

            // With no user, or a user whose Guid is null or empty, the device is not added here,
            // and no other member of this class retries it later.
            if (ApplicationSetting.User != null)
            {
                if (!string.IsNullOrEmpty(ApplicationSetting.User.Guid))
                {
                    new WorkWithWelmeToService().AddNewDevice(ApplicationSetting.User.Guid);
                }
            }
        }

        protected override void OnUnRegistered(Context context, string registrationId)
        {
            Log.Verbose("GoogleCloudMessaging", "GCM Unregistered: " + registrationId);
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            Log.Info("GoogleCloudMessaging", "GCM Message Received!");
            try
            {
                // Without extras there is nothing to show, so no notification is posted.
                if (intent?.Extras == null)
                    return;

                // A missing "text" or "caption" key gives null, and the notification is still
                // posted with an empty text or title.
                var message = intent.Extras?.GetString("text");
                var title = intent.Extras?.GetString("caption");
                
                // Any exception while the notification is built or posted is discarded, so that
                // message shows nothing and leaves no log entry.
                CreatePushNotification(title, message);
            }
            catch (Exception)
            {
            }
        }

        protected override bool OnRecoverableError(Context context, string errorId)
        {
            Log.Warn("GoogleCloudMessaging", "Recoverable Error: " + errorId);
            return base.OnRecoverableError(context, errorId);
        }

        protected override void OnError(Context context, string errorId)
        {
            Log.Error("GoogleCloudMessaging", "GCM Error: " + errorId);
        }

        public void CreatePushNotification(string title, string message)
        {
            var intent = new Intent(this, typeof(MainActivity));

            // OneShot lets the pending intent be sent only once, so the notification opens
            // MainActivity a single time.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var builder = new Notification.Builder(this)
                          .SetContentIntent(pendingIntent)
                          .SetContentTitle(title)
                          .SetContentText(message)
                          .SetSmallIcon(Resource.Drawable.icon_new);

            builder.SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.logo));

            builder.SetDefaults(NotificationDefaults.Vibrate | NotificationDefaults.Sound);

            // Build the notification:
            var notification = builder.Build();

            // Get the notification manager:
            var notificationManager =
                GetSystemService(NotificationService) as NotificationManager;

            // Publish the notification:
            const int notificationId = 0;
            // Every notification uses the fixed id 0, so a new message replaces the one already
            // shown instead of adding a second entry.
            notificationManager?.Notify(notificationId, notification);
        }
    }
}
