/*
 * Starts the app through a single portrait activity. It fills an XLabs container with device,
 * display, media picker and JSON serializer services, then starts GCM registration. Next it
 * installs the resolver, initializes maps, toasts and Xamarin.Forms, loads the shared App and
 * hides the action bar.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Gcm.Client;
using Toasts.Forms.Plugin.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Media;
using XLabs.Serialization;

namespace WelmeTo.Droid
{
    /// <summary>
    /// Listing orientation and screen-size changes keeps Android from recreating the activity on
    /// rotation, so OnCreate does not run again for those changes.
    /// </summary>
    [Activity(Label = "WelmeTo", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var resolverContainer = new SimpleContainer();
            resolverContainer.Register<IDevice>(t => AndroidDevice.CurrentDevice);
            resolverContainer.Register<IDisplay>(t => t.Resolve<IDevice>().Display);
            // The container registers itself, so resolved code can ask for IDependencyContainer
            // and get this same instance.
            resolverContainer.Register<IDependencyContainer>(t => resolverContainer);
            resolverContainer.Register<IMediaPicker, MediaPicker>();
            resolverContainer.Register<IJsonSerializer, XLabs.Serialization.JsonNET.JsonSerializer>();

            // The device and manifest checks run before Register, so registration is attempted
            // only after both checks have returned.
            GcmClient.CheckDevice(this);
            GcmClient.CheckManifest(this);
            GcmClient.Register(this, PushHandlerBroadcastReceiver.SenderIds);

            // The resolver is set before LoadApplication, so App code that resolves these services
            // finds the registrations above.
            Resolver.SetResolver(resolverContainer.GetResolver());
            Xamarin.FormsMaps.Init(this, bundle);
            ToastNotificatorImplementation.Init(null);
            Forms.SetTitleBarVisibility(AndroidTitleBarVisibility.Never);
            Forms.Init(this, bundle);
            LoadApplication(new App());
            ActionBar.Hide();
        }
    }
}
