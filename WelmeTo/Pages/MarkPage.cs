/*
 * Runs a pairwise photo vote in which two photos from the service are shown side by side. The user
 * taps one photo to fill its heart, and a bottom bar then sends either the vote or a complaint.
 * After either action the photos are hidden and disabled, the pick is reset and the next pair is
 * fetched. The controls return only when both images have finished loading. If the service returns
 * no pair, the page closes itself after a short wait.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class MarkPage : BasePage
    {
        private readonly RelativeLayout _relativeFoto1;
        private readonly RelativeLayout _relativeFoto2;
        private readonly RelativeLayout _bottomActionBar;
        private readonly Image _oneImage;
        private readonly Image _twoImage;
        /// <summary>
        /// Ids of the left and right photos of the current pair. Both are sent with a vote, and
        /// only the left one with a complaint.
        /// </summary>
        private int _photoFirst;
        private int _photoSecond;
        private List<ActualPhotos> _actualPhotos;
        private readonly Image _voitingImage1;
        private readonly Image _voitingImage2;
        private bool _isSelect;
        /// <summary>
        /// -1 means no pick, 0 the left photo and 1 the right one. _isSelect is true exactly when
        /// this value is 0 or 1.
        /// </summary>
        private int _selectNum = -1; 

        public MarkPage() : base(true)
        {
            _voitingImage1 = new Image { Aspect = Aspect.AspectFill };
            _voitingImage2 = new Image { Aspect = Aspect.AspectFill };
            _voitingImage1.PropertyChanged += VoitingImage_PropertyChanged;
            _voitingImage2.PropertyChanged += VoitingImage_PropertyChanged;
            // Runs before the layouts exist, so it only sets the image sources. Its result decides
            // below whether the images are added at all.
            GetNewPhoto();

            _relativeFoto1 = new RelativeLayout
            {
                BackgroundColor = MyColor.Gray
            };
            _relativeFoto1.GestureRecognizers.Add(new TapGestureRecognizer { Command = CommandForOne() });
            _relativeFoto2 = new RelativeLayout
            {
                BackgroundColor = MyColor.Gray
            };
            _relativeFoto2.GestureRecognizers.Add(new TapGestureRecognizer { Command = CommandForTwo() });
            
            _bottomActionBar = CreatorElements.CreateBottomActionBarMark();
            // Child 1 sends the vote and does nothing until a photo has been picked. A pick of 0
            // sends the flags true, false; otherwise it sends false, true, so the flags mirror the
            // pick.
            _bottomActionBar.Children[1].GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(o =>
            {
                if (_isSelect)
                {
                    if (_selectNum == 0)
                    {
                        SettingProject.Service.AddNewVote(_photoFirst, _photoSecond, true, false);
                    }
                    else
                    {
                        SettingProject.Service.AddNewVote(_photoFirst, _photoSecond, false, true);
                    }
                    // Hides and locks the photos before the next fetch, so taps on the old pair
                    // are ignored until the new images have loaded.
                    SetEnabledAndVisible(false);
                    ClearSetting();
                    GetNewPhoto();
                }
            }) });
            // Child 0 reports only the first photo and needs no pick, but a shown pair; the server
            // reply is shown as a toast.
            _bottomActionBar.Children[0].GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(o =>
            {
                if (_actualPhotos == null)
                    return;
                SettingProject.CreateToast(SettingProject.Service.AddNewComplain(_photoFirst), ToastNotificationType.Info);
                SetEnabledAndVisible(false);
                ClearSetting();
                GetNewPhoto();
            })});

            // The images are attached only if the first fetch returned a pair; otherwise the page
            // is already set to close.
            if (_actualPhotos != null)
            {
                _relativeFoto1.Children.Add(_voitingImage1, Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));
                _relativeFoto2.Children.Add(_voitingImage2, Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));
            }

            _oneImage = new Image()
            {
                Source = "ye_ico_heart",
                Aspect = Aspect.AspectFit,
                WidthRequest = 50,
                HeightRequest = 47,
            };
            // The heart's position is computed from its own size, which is known only after
            // measuring, so a size change forces the photo layout to run again.
            _oneImage.SizeChanged += (sender, e) =>
            {
                _relativeFoto1.ForceLayout();
            };
            _oneImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = CommandForOne() });
            // The heart is centered, rests DefPadding above the photo's bottom edge, and is sized
            // to a square of the photo width divided by 3.5, for example about 57 for a photo 200
            // wide.
            _relativeFoto1.Children.Add(_oneImage,
                Constraint.RelativeToParent(
                    parent => parent.Width/2 - _oneImage.Width/2),
                Constraint.RelativeToParent(
                    parent => parent.Height - _oneImage.Height - Design.DefPadding),
                Constraint.RelativeToParent(
                    parent => parent.Width/3.5),
                Constraint.RelativeToParent(
                    parent => parent.Width/3.5));

            _twoImage = new Image
            {
                Source = "ye_ico_heart",
                Aspect = Aspect.AspectFit,
                WidthRequest = 50,
                HeightRequest = 47,
            };
            _twoImage.SizeChanged += (sender, e) =>
            {
                _relativeFoto2.ForceLayout();
            };
            _twoImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = CommandForTwo() });
            _relativeFoto2.Children.Add(_twoImage,
                Constraint.RelativeToParent(
                    parent => parent.Width/2 - _twoImage.Width/2),
                Constraint.RelativeToParent(
                    parent => parent.Height -_twoImage.Height - Design.DefPadding),
                Constraint.RelativeToParent(
                    parent => parent.Width/3.5),
                Constraint.RelativeToParent(
                    parent => parent.Width/3.5));

            // The 80-high bar sits at the bottom. The photos fill the height between it and the
            // 60-high action bar, so on a page 800 high they are 660 high and start at 60.
            Rl.Children.Add(_bottomActionBar, Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Height - 80), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => 80));
            // Each photo takes half the width minus 1, and the right one starts at half plus 1,
            // which leaves a 2-unit gap. For example, on a page 360 wide the photos are 179 wide,
            // at x 0 and x 181.
            Rl.Children.Add(_relativeFoto1, Constraint.Constant(0), Constraint.RelativeToParent(parent => 60),
                Constraint.RelativeToParent(parent => (parent.Width/2) - 1), Constraint.RelativeToView(_bottomActionBar, (parent, v) => parent.Height - 140));
            Rl.Children.Add(_relativeFoto2, Constraint.RelativeToParent(parent => (parent.Width / 2) + 1), Constraint.RelativeToParent(parent => 60),
                Constraint.RelativeToParent(parent => (parent.Width / 2) - 1), Constraint.RelativeToView(_bottomActionBar, (parent, v) => parent.Height - 140));

            Rl.Children.Add(new ActionBar { IsBackCommand = true }, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(60));

            Rl.Children.Add(ActivityIndicator, Constraint.RelativeToParent(parent => (parent.Width / 2) - (ActivityIndicator.Width / 2)), Constraint.RelativeToParent(parent => (parent.Height / 2) - (ActivityIndicator.Height / 2)));

            Content = Rl;
        }

        private void ClearSetting()
        {
            // Resets both hearts to the outline icon and clears the pick, so the vote button waits
            // for a new tap.
            _oneImage.Source = "ye_ico_heart";
            _twoImage.Source = "ye_ico_heart";
            _isSelect = false;
            _selectNum = -1;
        }

        private void GetNewPhoto()
        {
            IsLoading = true;
            // Blocks on the service task through Result. A non-null list is expected to hold at
            // least two photos, read from indexes 0 and 1.
            _actualPhotos = SettingProject.Service.GetActualPhotos().Result;
            if (_actualPhotos != null)
            {
                _photoFirst = _actualPhotos[0].Id;
                _photoSecond = _actualPhotos[1].Id;
                _voitingImage1.Source = _actualPhotos[0].ImageSource;
                _voitingImage2.Source = _actualPhotos[1].ImageSource;
            }
            else AwaitAndClose();
        }

        private void VoitingImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when the last of the two images stops loading. Then the photos are shown
            // and enabled, the spinner is hidden and the vote button is enabled.
            if (e.PropertyName == "IsLoading" && !_voitingImage1.IsLoading && !_voitingImage2.IsLoading)
            {
                SetEnabledAndVisible(true);
                IsLoading = false;
                _bottomActionBar.Children[1].IsEnabled = true;
            }
        }

        /// <summary>
        /// Waits about one second, as 100 delays of 10 ms off the main thread, and then closes the
        /// page back on the main thread.
        /// </summary>
        private async void AwaitAndClose()
        {
            await Task.Run(async () =>
            {
                for (int i = 0; i < 100; i++)
                {
                    await Task.Delay(10);
                }
                Device.BeginInvokeOnMainThread(() =>
                    WelmeTo.Main.ApplicationSetting.ClosePage(this));
            });
            
        }

        private void SetEnabledAndVisible(bool value)
        {
            try
            {
                _voitingImage1.IsVisible = value;
                _voitingImage2.IsVisible = value;
                _oneImage.IsEnabled = value;
                _twoImage.IsEnabled = value;
                _relativeFoto1.IsEnabled = value;
                _relativeFoto2.IsEnabled = value;
            }
            catch { }
        }

        /// <summary>
        /// Shared by the left photo and its heart. A tap counts only while both are enabled; it
        /// fills the left heart and resets the right one.
        /// </summary>
        private Command CommandForOne()
        {
            return new Command((o) =>
            {
                if (_relativeFoto1.IsEnabled && _oneImage.IsEnabled)
                {
                    _isSelect = true;
                    _selectNum = 0;
                    _oneImage.Source = "heart_80_yellow";
                    _twoImage.Source = "ye_ico_heart";
                }
            });
        }

        private Command CommandForTwo()
        {
            return new Command((o) =>
            {
                if (_relativeFoto2.IsEnabled && _twoImage.IsEnabled)
                {
                    _isSelect = true;
                    _selectNum = 1;
                    _oneImage.Source = "ye_ico_heart";
                    _twoImage.Source = "heart_80_yellow";
                }
            });
        }
    }
}
