/*
 * Edits the current user's profile. The constructor copies the stored user from ApplicationSetting
 * into bindable properties, and InitilizeFunc then overwrites most of them with the profile the
 * service returns, when there is one. SaveUserProfileCommand writes the edited values back to the
 * stored user and the local repository, sends them to the service in the background, and goes back
 * without waiting. SelectPhotoCommand stores a picked avatar path the same way and uploads the
 * image as Base64. A failed or missing service reply shows an error toast on the main thread.
 */
using WelmeTo.Main;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using XLabs.Platform.Services.Media;

namespace WelmeTo.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        private ImageSource _avatarSource;
        private string _name;
        private string _famaliName;
        private DateTime _birthday;
        private string _email;
        private string _closesSize;
        private string _braSize;
        private string _pantsSize;
        
        /// <summary>
        /// Reads ApplicationSetting.User with no null check, so a user must already be set when
        /// this view model is built.
        /// </summary>
        public ProfileViewModel() : base()
        {
            AvatarSource = ApplicationSetting.AvatarImageSource;
            Name = ApplicationSetting.User.Name;
            FamaliName = ApplicationSetting.User.FamaliName;
            Birthday = ApplicationSetting.User.Birthday;
            Email = ApplicationSetting.User.Email;
            ClosesSize = ApplicationSetting.User.ClosesSize;
            BraSize = ApplicationSetting.User.BraSize;
            PantsSize = ApplicationSetting.User.PantsSize;
        }

        /// <summary>
        /// The service call runs on the calling thread, and only the property updates are posted to
        /// the main thread. Email is not taken from the server profile, so it keeps its stored
        /// value. Nothing is overwritten when there is no user or no Guid.
        /// </summary>
        public override void InitilizeFunc(object obj = null)
        {
            if (ApplicationSetting.User != null && !string.IsNullOrEmpty(ApplicationSetting.User.Guid))
            {
                // Only the first entry of data is used; a null response, or a missing or empty data
                // array, yields null here.
                ProfileDeserializeData info = SettingProject.Service.GetUserProfile(ApplicationSetting.User.Guid)?.data?.FirstOrDefault();
                if (info != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Name = info.name;
                        FamaliName = info.secondNmae;
                        Birthday = info.birthday;
                        ClosesSize = info.closesSize;
                        BraSize = info.braSize;
                        PantsSize = info.pantsSize;
                    });

                }

            }
        }

        #region Property
        public ImageSource AvatarSource
        {
            get
            {
                return _avatarSource;
            }
            set
            {
                if (value != _avatarSource)
                {
                    _avatarSource = value;
                    OnPropertyChanged("AvatarSource");
                }
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string FamaliName
        {
            get
            {
                return _famaliName;
            }
            set
            {
                if (value != _famaliName)
                {
                    _famaliName = value;
                    OnPropertyChanged("FamaliName");
                }
            }
        }

        public DateTime Birthday
        {
            get
            {
                return _birthday;
            }
            set
            {
                if (value != _birthday)
                {
                    _birthday = value;
                    OnPropertyChanged("Birthday");
                }
            }
        }
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (value != _email)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }
        public string ClosesSize
        {
            get
            {
                return _closesSize;
            }
            set
            {
                if (value != _closesSize)
                {
                    _closesSize = value;
                    OnPropertyChanged("ClosesSize");
                }
            }
        }
        public string BraSize
        {
            get
            {
                return _braSize;
            }
            set
            {
                if (value != _braSize)
                {
                    _braSize = value;
                    OnPropertyChanged("BraSize");
                }
            }
        }
        public string PantsSize
        {
            get
            {
                return _pantsSize;
            }
            set
            {
                if (value != _pantsSize)
                {
                    _pantsSize = value;
                    OnPropertyChanged("PantsSize");
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// The edited values go to the stored user and the local repository first. The background
        /// call reads its values from ApplicationSetting.User when it runs.
        /// </summary>
        public ICommand SaveUserProfileCommand
        {
            get
            {
                return new Command((act) =>
                {
                    User user = ApplicationSetting.User;
                    user.Name = Name;
                    user.FamaliName = FamaliName;
                    user.Birthday = Birthday;
                    user.Email = Email;
                    user.ClosesSize = ClosesSize;
                    user.BraSize = BraSize;
                    user.PantsSize = PantsSize;
                    App.UserRepository.SaveItem(user);

                    Task.Run(()=>
                    {
                        // A null reply and a reply whose Success is false or null all count as
                        // failure, because only true passes the comparison.
                        if (SettingProject.Service.SetUserProfile(ApplicationSetting.User.Guid, ApplicationSetting.User.Name, ApplicationSetting.User.FamaliName, ApplicationSetting.User.Birthday,
                         ApplicationSetting.User.Email, ApplicationSetting.User.ClosesSize, ApplicationSetting.User.BraSize,
                         ApplicationSetting.User.PantsSize)?.Success != true)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                              {
                                  SettingProject.CreateToast("Ошибка", "Произошла ошибка при сохранении данных!", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                              });
                        }
                    });

                    // Navigation happens at once, so a failure toast can arrive after the page has
                    // already closed.
                    ApplicationSetting.GoBack();
                });
            }
        }

        /// <summary>
        /// Lets the user pick an image from the gallery; a cancelled pick returns null and changes
        /// nothing. The local path is saved on the user and in the repository before the upload
        /// starts, so the new avatar stays even if the upload fails.
        /// </summary>
        public ICommand SelectPhotoCommand
        {
            get
            {
                return new Command(async (act) =>
                {
                    var photo = await Media.Plugin.CrossMedia.Current.PickPhotoAsync();
                    if (photo != null)
                    {

                        User user = ApplicationSetting.User;
                        user.AvatarImagePath = photo.Path;
                        App.UserRepository.SaveItem(user);
                        // The displayed image is loaded from the saved path, not from the picked
                        // file's stream.
                        var img = ImageSource.FromFile(ApplicationSetting.User.AvatarImagePath);

                        Device.BeginInvokeOnMainThread(() =>
                            {
                                this.AvatarSource = img;
                            // Started from the main-thread callback but run on a background task,
                            // so reading and encoding the file does not hold up the UI.
                            Task.Run(() =>
                            {
                                using (Stream stream = photo.GetStream())
                                {
                                    // The buffer is read until it is full; the whole image is then
                                    // sent as Base64 text.
                                    byte[] bytes = new byte[stream.Length];
                                    stream.ReadExactly(bytes, 0, bytes.Length);
                                    string bytePhotoData = Convert.ToBase64String(bytes);
                                    // As with the profile save, any reply other than Success equal
                                    // to true shows the error toast.
                                    if (SettingProject.Service.SetUserPhoto(ApplicationSetting.User.Guid, bytePhotoData)?.Success != true)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            SettingProject.CreateToast("Ошибка", "Произошла ошибка при сохранении данных!", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                                        });
                                    }
                                }
                            });
                        });
                    }
                });
            }
        }
        #endregion
    }
}
