// Stand-in for the parts of Xamarin.Android (Mono.Android) and Gcm.Client that the app calls. An
// activity is created and started by the Phone stand-in the way Android starts the launcher activity;
// notifications, push messages and drawables go to the Phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SkiaSharp;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        SensorPortrait = 12
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void PutString(string key, string value)
        {
            _values[key] = value;
        }

        public string GetString(string key)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : null;
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Unlike Android's Log, which writes to logcat, these lines reach standard error only
        /// while Phone.Verbose is set.
        /// </summary>
        public static void Info(string tag, string message) => Stubs.Phone.Log("I", tag, message);
        public static void Verbose(string tag, string message) => Stubs.Phone.Log("V", tag, message);
        public static void Warn(string tag, string message) => Stubs.Phone.Log("W", tag, message);
        public static void Error(string tag, string message) => Stubs.Phone.Log("E", tag, message);
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        public enum CompressFormat
        {
            Jpeg,
            Png
        }

        internal Bitmap(SKBitmap bitmap)
        {
            Skia = bitmap;
        }

        internal SKBitmap Skia { get; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Skia))
            using (var data = image.Encode(format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, quality))
            {
                data.SaveTo(stream);
            }
            return true;
        }

        public void Recycle()
        {
            Skia.Dispose();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bitmap = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return bitmap == null ? null : new Bitmap(bitmap);
        }

        public static Bitmap DecodeResource(Content.Res.Resources resources, int id)
        {
            var bitmap = SKBitmap.Decode(resources.GetDrawablePath(id));
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Finds a drawable by the id that the app's generated Resource class gives it.
    /// </summary>
    public class Resources
    {
        private readonly Assembly _assembly;

        internal Resources(Assembly assembly)
        {
            _assembly = assembly;
        }

        internal string GetDrawablePath(int id)
        {
            var drawable = _assembly.GetTypes().First(t => t.Name == "Drawable" && t.DeclaringType?.Name == "Resource");
            var field = drawable.GetFields().First(f => (int)f.GetValue(null) == id);
            return Path.Combine(Path.GetDirectoryName(_assembly.Location), "Resources", "drawable", field.Name + ".png");
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        public Res.Resources Resources => new Res.Resources(GetType().Assembly);

        public object GetSystemService(string name)
        {
            // Any name but the notification service gives null here, where Android returns a
            // service for each name it knows.
            return name == NotificationService ? new App.NotificationManager() : null;
        }
    }

    public class Intent
    {
        public Intent(Context context, Type type)
        {
            Type = type;
        }

        internal Intent()
        {
        }

        public Type Type { get; }
        public OS.Bundle Extras { get; internal set; }
    }
}

namespace Android.App
{
    using Android.Content;

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    public class ActionBar
    {
        public bool IsShowing { get; private set; } = true;

        public void Hide()
        {
            IsShowing = false;
        }
    }

    public class Activity : Context
    {
        public ActionBar ActionBar { get; } = new ActionBar();

        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        internal void Create(OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }

    public class Service : Context
    {
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// requestCode and flags are ignored; the intent is only kept.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2
    }

    public class Notification
    {
        public string Title { get; private set; }
        public string Text { get; private set; }

        public class Builder
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            /// <summary>
            /// Content intent, icons and defaults are accepted and dropped; only title and text
            /// reach the Phone's notification.
            /// </summary>
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Graphics.Bitmap icon) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Notification Build() => _notification;
        }
    }

    public class NotificationManager
    {
        public void Notify(int id, Notification notification)
        {
            Stubs.Phone.Current.ShowNotification(id, notification.Title, notification.Text);
        }
    }
}

namespace Gcm.Client
{
    using Android.App;
    using Android.Content;

    public abstract class GcmServiceBase : Service
    {
        protected GcmServiceBase(params string[] senderIds)
        {
        }

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnError(Context context, string errorId);

        protected virtual bool OnRecoverableError(Context context, string errorId)
        {
            return true;
        }

        internal void Registered(string registrationId) => OnRegistered(this, registrationId);

        internal void Message(Intent intent) => OnMessage(this, intent);
    }

    /// <summary>
    /// The push service: registering starts the app's [Service] GcmServiceBase and hands it a new
    /// registration id; a push sent in from the Phone reaches that service's OnMessage.
    /// </summary>
    public static class GcmClient
    {
        /// <summary>
        /// Both checks do nothing here; Gcm.Client's real checks throw when the device or the
        /// manifest is not set up for push.
        /// </summary>
        public static void CheckDevice(Context context)
        {
        }

        public static void CheckManifest(Context context)
        {
        }

        /// <summary>
        /// No request goes to the push service: senderIds are ignored and the first [Service]
        /// GcmServiceBase in the app's assembly is created directly.
        /// </summary>
        public static void Register(Context context, params string[] senderIds)
        {
            var type = context.GetType().Assembly.GetTypes().First(t => typeof(GcmServiceBase).IsAssignableFrom(t) && t.GetCustomAttribute<ServiceAttribute>() != null);
            var service = (GcmServiceBase)Activator.CreateInstance(type);
            // One registration id per app install, as the push service gives.
            var registrationId = "APA91" + Stubs.Phone.Current.GetMD5Hash(Stubs.Phone.Current.DataFolder);
            Stubs.Phone.Current.PushReceiver = (caption, text) =>
            {
                var extras = new Android.OS.Bundle();
                extras.PutString("caption", caption);
                extras.PutString("text", text);
                service.Message(new Intent { Extras = extras });
            };
            // The registration answer comes back later, as the push service's broadcast does.
            Stubs.Phone.Current.Post(() => System.Threading.Tasks.Task.Run(() => service.Registered(registrationId)));
        }
    }
}

namespace Gcm.Client
{
    /// <summary>
    /// The receiver of the push service's broadcasts for the service T.
    /// </summary>
    public abstract class GcmBroadcastReceiverBase<T> where T : GcmServiceBase
    {
    }
}
