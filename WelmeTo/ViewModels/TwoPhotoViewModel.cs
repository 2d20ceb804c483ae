/*
 * Lets the user fill two image slots, left and right, each from the camera or the gallery, and
 * signal once both are filled. InitilizeFunc must receive the page first, because both add-photo
 * commands use it to ask where the image comes from and do nothing while it is unset. Each slot
 * keeps an ImageSource for display and the file path beside it. StartVoitingCommand raises
 * PropertyChanged with the name StartVoiting, which is not a property here, as a signal to
 * listeners once both sources are set.
 */
using WelmeTo.Main;
using System;
using System.IO;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Forms;
using XLabs.Platform.Services.Media;

namespace WelmeTo.ViewModels
{
    public class TwoPhotoViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by InitilizeFunc. An obj of any type other than ContentPage leaves it null, and a
        /// null obj keeps the page already stored.
        /// </summary>
        private Xamarin.Forms.ContentPage _view;
        private ImageSource _firstImageSource;
        private ImageSource _secondImageSource;

        public override void InitilizeFunc(object obj = null)
        {
            if(obj != null)
            {
                _view = obj as ContentPage;
            }
        }

        public ImageSource FirstImageSource
        {
            get
            {
                return _firstImageSource;
            }
            set
            {
                if (value != _firstImageSource)
                {
                    _firstImageSource = value;
                    OnPropertyChanged("FirstImageSource");
                }
            }
        }
        /// <summary>
        /// The path auto-properties raise no change event; each is set together with its matching
        /// source.
        /// </summary>
        public string FirstImagePath { get; set; }
        public ImageSource SecondImageSource
        {
            get
            {
                return _secondImageSource;
            }
            set
            {
                if (value != _secondImageSource)
                {
                    _secondImageSource = value;
                    OnPropertyChanged("SecondImageSource");
                }
            }
        }
        public string SecondImagePath { get; set; }

        #region Commands
        /// <summary>
        /// Nothing is raised unless both slots hold a source; the paths are not checked.
        /// </summary>
        public ICommand StartVoitingCommand
        {
            get
            {
                return new Command((act) =>
                {
                    if(FirstImageSource != null && SecondImageSource != null)
                    OnPropertyChanged("StartVoiting");
                });
            }
        }
        /// <summary>
        /// Fills the left slot; CreateNewPhotoRightCommand repeats the same steps for the right
        /// one.
        /// </summary>
        public ICommand CreateNewPhotoLeftCommand
        {
            get
            {
                return new Command(async (act) =>
                {
                    try
                    {
                        if (_view != null)
                        {
                            // DisplayAlert returns true for the accept button, so the first choice
                            // opens the gallery and the second opens the camera.
                            bool fromGallery = await _view.DisplayAlert("Look&Like", "Как добавить образ?", "Из галерии", "Сделать фото");
                            if (!fromGallery)
                            {
                                // The capture uses the front camera, is saved on the device under
                                // the WelmeTo directory with a name of WelmeTo_ followed by the
                                // current time, and is taken with MaxPixelDimension 1024 and 95
                                // percent quality.
                                CameraMediaStorageOptions options = new CameraMediaStorageOptions
                                {
                                    DefaultCamera = CameraDevice.Front,
                                    SaveMediaOnCapture = true,
                                    Directory = "WelmeTo",
                                    Name = string.Format("WelmeTo_{0}", DateTime.Now.ToString("yyMMddhhmmss")),
                                    MaxPixelDimension = 1024,
                                    PercentQuality = 95
                                };
                                MediaFile mediaFile = await SettingProject.Device.MediaPicker.TakePhotoAsync(options);
                                // A cancelled or failed capture, which gives a null file or a null
                                // Source, leaves the slot unchanged.
                                if(mediaFile?.Source != null)
                                {
                                        // A fresh stream of the saved capture is opened each time
                                        // the image loads.
                                        FirstImageSource = ImageSource.FromStream(() => File.OpenRead(mediaFile.Path));
                                        FirstImagePath = mediaFile.Path;
                                }
                            }
                            else
                            {
                                var photo = await Media.Plugin.CrossMedia.Current.PickPhotoAsync();
                                // A null result, as when picking is cancelled, leaves the slot
                                // unchanged; otherwise the update is posted to the main thread.
                                if (photo != null)
                                {
                                        Device.BeginInvokeOnMainThread(() =>
                                       {
                                           // As on the camera path, a fresh stream is opened each
                                           // time the image loads.
                                           FirstImageSource = ImageSource.FromStream(() => photo.GetStream());
                                           FirstImagePath = photo.Path;
                                       });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the dialog, the camera or the picker ends in this one
                        // error toast, and the slot keeps its old image.
                        SettingProject.CreateToast("Ошибка", "Не удалось добавить фотографию", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                    }
                });
            }
        }

        /// <summary>
        /// Same flow as the left command, but it writes SecondImageSource and SecondImagePath.
        /// </summary>
        public ICommand CreateNewPhotoRightCommand
        {
            get
            {
                return new Command(async (act) =>
                {
                    try
                    {
                        if(_view != null)
                        {
                            bool fromGallery = await _view.DisplayAlert("Look&Like", "Как добавить образ?", "Из галерии", "Сделать фото");
                            if(!fromGallery)
                            {
                                CameraMediaStorageOptions options = new CameraMediaStorageOptions
                                {
                                    DefaultCamera = CameraDevice.Front,
                                    SaveMediaOnCapture = true,
                                    Directory = "WelmeTo",
                                    Name = string.Format("WelmeTo_{0}", DateTime.Now.ToString("yyMMddhhmmss")),
                                    MaxPixelDimension = 1024,
                                    PercentQuality = 95
                                };
                                MediaFile mediaFile = await SettingProject.Device.MediaPicker.TakePhotoAsync(options);
                                if(mediaFile?.Source != null)
                                {
                                        // As on the left, the image stream is reopened from the
                                        // saved file each time the image loads.
                                        SecondImageSource = ImageSource.FromStream(() => File.OpenRead(mediaFile.Path));
                                        SecondImagePath = mediaFile.Path;
                                }
                            }
                            else
                            {
                                var photo = await Media.Plugin.CrossMedia.Current.PickPhotoAsync();
                                if (photo != null)
                                {
                                        Device.BeginInvokeOnMainThread(()=> 
                                       {
                                           SecondImageSource = ImageSource.FromStream(() => photo.GetStream());
                                           SecondImagePath = photo.Path;
                                       });
                                }
                            }
                        }
                        
                    }
                    catch(Exception ex)
                    {
                        SettingProject.CreateToast("Ошибка", "Не удалось добавить фотографию", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                    }
                });
            }
        }
        #endregion
    }
}
