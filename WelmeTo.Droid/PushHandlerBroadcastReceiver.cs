using Gcm.Client;

namespace WelmeTo.Droid
{
    /// <summary>
    /// Receives the push service's broadcasts for GcmService (declared in AndroidManifest.xml).
    /// </summary>
    public class PushHandlerBroadcastReceiver : GcmBroadcastReceiverBase<GcmService>
    {
        /// <summary>
        /// The same sender id that MainActivity registers with.
        /// </summary>
        public static string[] SenderIds = { "GCM_SENDER_ID" };
    }
}
