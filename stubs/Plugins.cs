// Stand-ins for Toasts.Forms.Plugin 2.x, Geolocator.Plugin 1.x, Media.Plugin 1.x, ZXing.Net.Mobile and
// Xamarin.Forms.Maps: only the members that the app calls. Toasts, the GPS, the gallery and the QR
// scanner are the Phone stand-in's; ZXing.Net decodes the QR image for real.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace Toasts.Forms.Plugin.Abstractions
{
    public enum ToastNotificationType
    {
        Info,
        Success,
        Warning,
        Error,
        Custom
    }

    public interface IToastNotificator
    {
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration);
    }
}

namespace Toasts.Forms.Plugin.Droid
{
    using Toasts.Forms.Plugin.Abstractions;

    public class ToastNotificatorImplementation : IToastNotificator
    {
        public static void Init(object customRenderer)
        {
            DependencyService.Register<IToastNotificator, ToastNotificatorImplementation>();
        }

        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration)
        {
            Stubs.Phone.Current.Show("тост: " + (string.IsNullOrEmpty(title) ? "" : title + ": ") + description);
            return Task.FromResult(false);
        }
    }
}

namespace Geolocator.Plugin.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds = -1, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Geolocator.Plugin
{
    using Geolocator.Plugin.Abstractions;

    /// <summary>
    /// The GPS: the position is the one set with "gps LAT LON"; without one it waits for it until the
    /// timeout.
    /// </summary>
    public class CrossGeolocator : IGeolocator
    {
        public static IGeolocator Current { get; } = new CrossGeolocator();

        public double DesiredAccuracy { get; set; }

        public async Task<Position> GetPositionAsync(int timeoutMilliseconds = -1, CancellationToken? token = null, bool includeHeading = false)
        {
            var position = await Stubs.Phone.Current.GetPosition(timeoutMilliseconds);
            return new Position { Latitude = position[0], Longitude = position[1] };
        }
    }
}

namespace Media.Plugin.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }

    public interface IMedia
    {
        Task<MediaFile> PickPhotoAsync();
    }
}

namespace Media.Plugin
{
    using Media.Plugin.Abstractions;

    /// <summary>
    /// The gallery: the picked photo is the file that the person at the console names with
    /// "gallery FILE".
    /// </summary>
    public class CrossMedia : IMedia
    {
        public static IMedia Current { get; } = new CrossMedia();

        public async Task<MediaFile> PickPhotoAsync()
        {
            var path = await Stubs.Phone.Current.RequestPhoto("gallery");
            return path == null ? null : new MediaFile(path);
        }
    }
}

namespace ZXing.Mobile
{
    /// <summary>
    /// The scanner: the camera frame is the image file named with "qr FILE", decoded by ZXing.Net.
    /// </summary>
    public class MobileBarcodeScanner
    {
        public async Task<Result> Scan()
        {
            var path = await Stubs.Phone.Current.RequestPhoto("qr");
            if (path == null)
            {
                return null;
            }
            using (var bitmap = SKBitmap.Decode(path).Copy(SKColorType.Bgra8888))
            {
                var source = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                return new BarcodeReaderGeneric().Decode(source);
            }
        }
    }
}

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public double Meters { get; private set; }

        public static Distance FromMiles(double miles)
        {
            return new Distance { Meters = miles * 1609.344 };
        }
    }

    public class MapSpan
    {
        public Position Center { get; private set; }
        public Distance Radius { get; private set; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan { Center = center, Radius = radius };
        }
    }

    public class Geocoder
    {
    }

    /// <summary>
    /// Holds the region it shows; the screen prints its centre.
    /// </summary>
    public class Map : View
    {
        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public bool IsShowingUser { get; set; }
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan region)
        {
            VisibleRegion = region;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }
}
