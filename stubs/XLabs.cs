// Stand-in for XLabs (Forms.Controls, Ioc, Platform.Device, Platform.Services.Media, Serialization
// and Serialization.JsonNET):
// only the members that the app calls. The device and its camera are the Phone stand-in's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class ExtendedLabel : Label
    {
        public static readonly BindableProperty IsUnderlineProperty =
            BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(ExtendedLabel), false);

        public bool IsUnderline
        {
            get { return (bool)GetValue(IsUnderlineProperty); }
            set { SetValue(IsUnderlineProperty, value); }
        }
    }

    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(ExtendedEntry), true);

        public static readonly BindableProperty PlaceholderTextColorProperty =
            BindableProperty.Create(nameof(PlaceholderTextColor), typeof(Color), typeof(ExtendedEntry), Color.Default);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public Color PlaceholderTextColor
        {
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
            set { SetValue(PlaceholderTextColorProperty, value); }
        }
    }

    public class ExtendedButton : Button
    {
        public static readonly BindableProperty HorizontalContentAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(TextAlignment), typeof(ExtendedButton), TextAlignment.Center);

        public TextAlignment HorizontalContentAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }
    }

    public class ExtendedScrollView : ScrollView
    {
    }
}

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }

    public interface IDependencyContainer
    {
    }

    public class SimpleContainer : IDependencyContainer, IResolver
    {
        private readonly Dictionary<Type, Func<IResolver, object>> _registrations = new Dictionary<Type, Func<IResolver, object>>();

        public SimpleContainer Register<T>(Func<IResolver, T> func) where T : class
        {
            _registrations[typeof(T)] = func;
            return this;
        }

        public SimpleContainer Register<T, TImpl>() where T : class where TImpl : class, T
        {
            _registrations[typeof(T)] = r => Activator.CreateInstance(typeof(TImpl));
            return this;
        }

        public IResolver GetResolver()
        {
            return this;
        }

        public T Resolve<T>() where T : class
        {
            Func<IResolver, object> func;
            return _registrations.TryGetValue(typeof(T), out func) ? (T)func(this) : null;
        }
    }

    public static class Resolver
    {
        private static IResolver _resolver;

        public static void SetResolver(IResolver resolver)
        {
            _resolver = resolver;
        }

        public static T Resolve<T>() where T : class
        {
            return _resolver.Resolve<T>();
        }
    }
}

namespace XLabs.Serialization
{
    public interface IJsonSerializer
    {
    }
}

namespace XLabs.Serialization.JsonNET
{
    /// <summary>
    /// XLabs' Json.NET serializer; the app registers it and calls none of its members.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
    }
}

namespace XLabs.Platform.Services.Media
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class CameraMediaStorageOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public bool SaveMediaOnCapture { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
        public int? MaxPixelDimension { get; set; }
        public int? PercentQuality { get; set; }
    }

    public class MediaFile
    {
        public string Path { get; set; }
        public Stream Source { get; set; }
    }

    public interface IMediaPicker
    {
        Task<MediaFile> TakePhotoAsync(CameraMediaStorageOptions options);
    }

    /// <summary>
    /// The camera: the photo is the file that the person at the console names with "camera FILE".
    /// </summary>
    public class MediaPicker : IMediaPicker
    {
        /// <summary>
        /// The options are ignored in this stub, so the camera choice, saving, file name, size
        /// limit and quality have no effect; the photo is the named file read unchanged, whereas
        /// XLabs opens the device camera and applies these options.
        /// </summary>
        public async Task<MediaFile> TakePhotoAsync(CameraMediaStorageOptions options)
        {
            var path = await Stubs.Phone.Current.RequestPhoto("camera");
            return path == null ? null : new MediaFile { Path = path, Source = new MemoryStream(File.ReadAllBytes(path)) };
        }
    }
}

namespace XLabs.Platform.Device
{
    using XLabs.Platform.Services.Media;

    public interface IDisplay
    {
        int Width { get; }
        int Height { get; }
        double Xdpi { get; }
        double Ydpi { get; }
    }

    public interface IDevice
    {
        IDisplay Display { get; }
        IMediaPicker MediaPicker { get; }
    }

    public class AndroidDevice : IDevice, IDisplay
    {
        private static readonly AndroidDevice _device = new AndroidDevice();
        private readonly IMediaPicker _mediaPicker = new MediaPicker();

        public static IDevice CurrentDevice => _device;

        public IDisplay Display => this;
        public IMediaPicker MediaPicker => _mediaPicker;
        public int Width => Stubs.Phone.DisplayWidth;
        public int Height => Stubs.Phone.DisplayHeight;
        public double Xdpi => Stubs.Phone.Dpi;
        public double Ydpi => Stubs.Phone.Dpi;
    }
}
