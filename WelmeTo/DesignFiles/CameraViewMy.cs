/*
 * A view that carries a bindable Camera device, a PhotoImageSource string that notifies on change,
 * and a NeedNewPhoto event that NeedNewPhotoM raises as a plain signal.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WelmeTo.Annotations;
using XLabs.Forms;
using XLabs.Platform.Services.Media;
using Xamarin.Forms;

namespace WelmeTo.DesignFiles
{
    public class CameraViewMy : View
    {
        private string _photoImageSource;

        public static readonly BindableProperty CameraProperty =
            BindableProperty.Create<CameraViewMy, CameraDevice>(p => p.Camera, default(CameraDevice));

        public CameraViewMy()
        {
        }

        public string PhotoImageSource
        {
            get { return _photoImageSource; }
            set
            {
                // Skips the notification when the same value is assigned again.
                if (value != _photoImageSource)
                {
                    _photoImageSource = value;

                    // With no argument, CallerMemberName supplies PhotoImageSource as the changed
                    // property name.
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler NeedNewPhoto;

        public void NeedNewPhotoM()
        {
            // The event args carry only the fixed name NeedNewPhoto; no photo data travels with
            // the event.
            NeedNewPhoto?.Invoke(this, new PropertyChangedEventArgs("NeedNewPhoto"));
        }

        public CameraDevice Camera
        {
            get { return (CameraDevice) this.GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }
    }
}
