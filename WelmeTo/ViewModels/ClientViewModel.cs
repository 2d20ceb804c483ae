/*
 * Backs the client screen, which shows the user's name and avatar and a list of images from one of
 * two local repositories: figures or favorite products, chosen by IsSelectedImages. The view model
 * listens to its own PropertyChanged, so any change of IsSelectedImages, as made by the two tab
 * commands, rebuilds the list. LoadImagesList builds it on a background task and publishes it on
 * the main thread. The first list is built only when InitilizeFunc receives the screen width.
 * DeleteCommand removes the ids in ListIdsForDelete from the matching local repository at once,
 * sends the same deletions to the service in the background, and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using WelmeTo.Main;
using WelmeTo.Pages;

namespace WelmeTo.ViewModels
{
    public class ClientViewModel : BaseViewModel
    {
        /// <summary>
        /// True while items are being picked for deletion; each tab switch sets it back to false,
        /// and so does each finished round of server deletions.
        /// </summary>
        private bool _selectedMode;
        private bool _loadingList;
        private string _userName;
        private ImageSource _avatarImageSource;
        private ObservableCollection<TwoImageClass> _collectionOfImages;
        private ObservableCollection<ImageClass> _coollectionImage;
        /// <summary>
        /// Server ids picked for deletion on the current tab. Each tab switch replaces it with an
        /// empty list, and DeleteCommand reads it for the tab that is shown when the command runs.
        /// </summary>
        public List<int> ListIdsForDelete;
        private bool _isSelectedImages;
        private double _screenWidht;
        public ClientViewModel() : base()
        {
            // The field is set directly, so no change event fires and no list loads until
            // InitilizeFunc runs.
            _isSelectedImages = true;
            ListIdsForDelete = new List<int>();
            // The line break puts the name and the family name on two lines.
            UserName = ApplicationSetting.User.Name + "\n" + ApplicationSetting.User.FamaliName;
            AvatarImageSource = ApplicationSetting.AvatarImageSource;

            // Subscribing to its own event makes the IsSelectedImages setter the single trigger
            // for tab reloads; the handler ignores every other property.
            this.PropertyChanged += ClientViewModel_PropertyChanged;
        }

        /// <summary>
        /// Re-reads the shared avatar so that a change saved elsewhere shows up here; the setter
        /// raises an event only when the source object differs.
        /// </summary>
        public void UpdateUserAvatarImage()
        {
            AvatarImageSource = ApplicationSetting.AvatarImageSource;
        }

        void ClientViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelectedImages")
            {
                LoadImagesList();
            }   
        }

        /// <summary>
        /// Rebuilds CoollectionImage from scratch. A new collection is filled off the main thread
        /// and swapped in whole, so bound views see one replacement rather than changes item by
        /// item.
        /// </summary>
        private void LoadImagesList()
        {
            LoadingList = true;
            // The tab is read when the load starts; a tab switch during the build starts a second
            // load, and a load for a tab no longer shown is dropped on the main thread.
            var isSelectedImages = IsSelectedImages;
            Task.Run(() =>
            {
                ObservableCollection<ImageClass> tempCollection = new ObservableCollection<ImageClass>();
                if (isSelectedImages)
                {
                    // Figures keep their server mark and are flagged as figures.
                    for (int i = 0; i < App.FigureRepository.Count; i++)
                    {
                        tempCollection.Add(new ImageClass()
                        {
                            Source = ImageSource.FromUri(new System.Uri(App.FigureRepository.Figures[i].ImageSource)),
                            ImageUri = App.FigureRepository.Figures[i].ImageSource,
                            ServerId = App.FigureRepository.Figures[i].PhotoId,
                            Mark = App.FigureRepository.Figures[i].Mark,
                            ThisIsFigure = true
                        });
                    }
                }
                else
                {
                    // Products have no mark, so -1 is stored, and ThisIsFigure is false.
                    for (int i = 0; i < App.ProductRepository.Count; i++)
                    {
                        tempCollection.Add(new ImageClass()
                        {
                            Source = ImageSource.FromUri(new System.Uri(App.ProductRepository.GetItems()[i].ImageSourceUrl)),
                            ImageUri = App.ProductRepository.GetItems()[i].ImageSourceUrl,
                            ServerId = App.ProductRepository.GetItems()[i].ServerId,
                            Mark = -1,
                            ThisIsFigure = false
                        });
                    }
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // When the result is dropped, LoadingList stays true until the newer load for
                    // the current tab clears it.
                    if (isSelectedImages != IsSelectedImages)
                        return;
                    CoollectionImage = tempCollection;
                    LoadingList = false;
                });
            });
        }

        /// <summary>
        /// obj must be a boxed double holding the screen width, because any other non-null type
        /// makes the cast throw on the main thread. A null obj does nothing, and no list is loaded.
        /// </summary>
        public override void InitilizeFunc(object obj = null)
        {
            if (obj != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ScreenWidht = (double)obj;
                    LoadImagesList();
                });
            }
        }

        #region Property

        public bool SelectedMode
        {
            get
            {
                return _selectedMode;
            }
            set
            {
                if (value != _selectedMode)
                {
                    _selectedMode = value;
                    OnPropertyChanged("SelectedMode");
                }
            }
        }

        public bool LoadingList
        {
            get
            {
                return _loadingList;
            }
            set
            {
                if (value != _loadingList)
                {
                    _loadingList = value;
                    OnPropertyChanged("LoadingList");
                }
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                if (value != _userName)
                {
                    _userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public ImageSource AvatarImageSource
        {
            get
            {
                return _avatarImageSource;
            }
            set
            {
                if (value != _avatarImageSource)
                {
                    _avatarImageSource = value;
                    OnPropertyChanged("AvatarImageSource");
                }
            }
        }

        public ObservableCollection<TwoImageClass> CollectionOfImages
        {
            get
            {
                return _collectionOfImages;
            }
            set
            {
                if (value != _collectionOfImages)
                {
                    _collectionOfImages = value;
                    OnPropertyChanged("CollectionOfImages");
                }
            }
        }

        public ObservableCollection<ImageClass> CoollectionImage
        {
            get
            {
                return _coollectionImage;
            }
            set
            {
                if (value != _coollectionImage)
                {
                    _coollectionImage = value;
                    OnPropertyChanged("CoollectionImage");
                }
            }
        }

        public bool IsSelectedImages
        {
            get
            {
                return _isSelectedImages;
            }
            set
            {
                if (value != _isSelectedImages)
                {
                    _isSelectedImages = value;
                    OnPropertyChanged("IsSelectedImages");
                }
            }
        }




        public double ScreenWidht
        {
            get { return _screenWidht; }
            set
            {
                // Any nonzero difference counts as a change, so setting an equal width raises no
                // event.
                if (Math.Abs(value - _screenWidht) > 0)
                {
                    this._screenWidht = value;
                    OnPropertyChanged("ScreenWidht");
                }
            }
        }
        #endregion


        #region Commands
        /// <summary>
        /// Each read of a command property builds a new Command; this one opens a new profile page.
        /// </summary>
        public ICommand GoToProfileCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new ProfileView());
                });
            }
        }

        /// <summary>
        /// Does nothing when the figures tab is already shown. Otherwise it clears the pending
        /// deletions and the selection mode before the switch, and the switch itself reloads the
        /// list through the PropertyChanged handler.
        /// </summary>
        public ICommand SelectImagesCommand
        {
            get
            {
                return new Command((act) =>
                {
                    if (!IsSelectedImages)
                    {
                        ListIdsForDelete = new List<int>();
                        SelectedMode = false;
                        IsSelectedImages = true;
                    }
                });
            }
        }

        /// <summary>
        /// Mirror of SelectImagesCommand for the favorites tab, with the same reset before the
        /// switch.
        /// </summary>
        public ICommand SelectFavoritesCommand
        {
            get
            {
                return new Command((act) =>
                {
                    if (IsSelectedImages)
                    {
                        ListIdsForDelete = new List<int>();
                        SelectedMode = false;
                        IsSelectedImages = false;
                    }
                    
                });
            }
        }

        /// <summary>
        /// Local rows are removed first, so the reload at the end already shows them gone. The
        /// server calls follow on a background task and do not hold up the reload.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new Command((act) =>
                {
                    
                    // With no ids picked, only the reload at the end runs.
                    if (ListIdsForDelete != null && ListIdsForDelete.Count > 0)
                    {                      
                        if (IsSelectedImages)
                        {
                            foreach (int item in ListIdsForDelete)
                            {
                                App.FigureRepository.DeleteItemForServerId(item);
                            }
                        }
                        else
                        {
                            foreach (int item in ListIdsForDelete)
                            {
                                App.ProductRepository.DeleteItemFromServerId(item);
                            }
                        }

                        // The background loop uses the list and the tab as they were when the
                        // command fired, so a tab switch in between changes neither.
                        var ids = ListIdsForDelete;
                        var isSelectedImages = IsSelectedImages;
                        Task.Run(() =>
                        {
                            if (isSelectedImages)
                            {
                                foreach (int item in ids)
                                {
                                    SettingProject.Service.DeleteFigure(ApplicationSetting.User.Guid, item);
                                }
                            }
                            else
                            {
                                foreach (int item in ids)
                                {
                                    SettingProject.Service.DeleteProductFromFavorites(ApplicationSetting.User.Guid, item);
                                }
                            }

                            // Selection mode stays on until the loop over every picked id has
                            // finished.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                SelectedMode = false;
                            });
                        });
                    }

                    // Runs on every execution, including the empty case, and reads whichever tab
                    // is current at that moment.
                    LoadImagesList();
                  
                });
            }
        }
        #endregion
    }
}
