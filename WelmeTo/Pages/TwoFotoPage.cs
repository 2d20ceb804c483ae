/*
 * Shows two side-by-side photo slots and a bottom bar that sends both photos off to be rated.
 * Tapping a slot records in SettingProject which slot was chosen and opens CameraPage. When the
 * page appears again, OnAppearing puts SettingProject.Foto1 and Foto2 into their slots, and once
 * both are set it removes the white overlay that blocks the bar. Tapping the bar calls Wait, which
 * covers the page with a waiting panel, uploads the photos on a background task and counts down.
 * Only when the countdown ends does it check whether the upload returned ids, then either calls
 * Close or shows a toast and removes the panel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Threading;
using XLabs.Platform.Services;
using WelmeTo.Pages.GeneralPages;

namespace WelmeTo.Pages
{
    public class TwoFotoPage : BasePage
	{
	    /// <summary>
	    /// The two photo slots are built once here; OnAppearing adds images to them and replaces
	    /// those images later.
	    /// </summary>
	    private readonly RelativeLayout _relativeFoto1;
        private readonly RelativeLayout _relativeFoto2;
        private readonly RelativeLayout _bottomActionBarHome;
        private readonly RelativeLayout _whiteRelativeEnabled;

        /// <summary>
        /// Written by the background upload in Wait and read on the main thread when the countdown
        /// ends; null at that point is treated as a failed upload.
        /// </summary>
        private FotoIds _fotoIds;
        /// <summary>
        /// Holds the Image now in each slot so the next OnAppearing can remove it before adding the
        /// new one.
        /// </summary>
        private Image _image1;
        private Image _image2;
        private RelativeLayout _newBottomActionBar;
        /// <summary>
        /// A new source is created on each Wait call, and its token is passed to the upload task.
        /// </summary>
        private CancellationTokenSource _ctc;

        public TwoFotoPage ()
            : base(true)
        {
            // Runs before any slot is built; OnAppearing later fills the slots from
            // SettingProject.Foto1 and Foto2.
            SettingProject.RemovePhotoInformation();

            _relativeFoto1 = CreatorElements.CreateDarkRelativeWithFoto();
            _relativeFoto1.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command =
                    new Command(o =>
                    {
                        // This flag is the only thing that tells the two taps apart before the
                        // same CameraPage is pushed.
                        SettingProject.IsFirstImageTap = true;
                        SettingProject.PMain.Navigation.PushAsync(new CameraPage());
                    })
            });
            _relativeFoto2 = CreatorElements.CreateDarkRelativeWithFoto();
            _relativeFoto2.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command =
                    new Command(o =>
                    {
                        SettingProject.IsFirstImageTap = false;
                        SettingProject.PMain.Navigation.PushAsync(new CameraPage());
                    })
            });

            _bottomActionBarHome = CreatorElements.CreateBottomActionBarHomeStore("home", "Оценить");
            _bottomActionBarHome.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command =
                    new Command(o =>
                    {
                        // Waits a countdown of 90 seconds; no partner id or qr value is passed.
                        Wait(90);
                    })
            });

            // The bar is pinned to the bottom 58.5 units; for example, on a page 640 high it spans
            // y 581.5 to 640.
            Rl.Children.Add(_bottomActionBarHome,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height - 58.5),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => 58.5));

            _whiteRelativeEnabled = new RelativeLayout
            {
                BackgroundColor = MyColor.White,
                Opacity = 0.75
            };
            // The white overlay covers the bottom bar, so the upload cannot start until
            // OnAppearing removes it once both photos exist.
            Rl.Children.Add(_whiteRelativeEnabled,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height - 58.5),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => 58.5));
            // The two slots split the width with a 3-unit gap. With a width of 360, each is 178.5
            // wide and the right one starts at 181.5. Each height stops at the top of the bottom
            // bar: 640 - 58.5 - 82.5 = 499, starting at y 82.5.
            Rl.Children.Add(_relativeFoto1,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => 82.5),
                Constraint.RelativeToParent(parent => parent.Width / 2 - 1.5),
                Constraint.RelativeToView(_bottomActionBarHome, (parent, v) => parent.Height - v.Height - 82.5));
            
            Rl.Children.Add(_relativeFoto2,
                Constraint.RelativeToParent(parent => parent.Width / 2 + 1.5),
                Constraint.RelativeToParent(parent => 82.5),
                Constraint.RelativeToParent(parent => parent.Width / 2 - 1.5),
                Constraint.RelativeToView(_bottomActionBarHome, (parent, v) => parent.Height - v.Height - 82.5));

            // UpActionBar covers the whole page, so LowerChild moves it behind the other children,
            // which are then drawn over it.
            Rl.Children.Add(UpActionBar,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
            Rl.LowerChild(UpActionBar);

            Content = Rl;
        }

        protected override void OnAppearing()
	    {
            base.OnAppearing();

            // Each slot is only refreshed when its photo exists, so a slot without one keeps its
            // dark placeholder.
            if (SettingProject.Foto2 != null)
            {
                if (_image2 != null)
                    _relativeFoto2.Children.Remove(_image2);
                _image2 = new Image
                {
                    Source = SettingProject.Foto2,
                    Aspect = Aspect.AspectFit
                };
                // The Image of an earlier appearance is replaced, so repeated returns keep one
                // image in the slot.
                _relativeFoto2.Children.Add(_image2,
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height));
                _relativeFoto2.ForceLayout();
            }
            // Works like the second slot: any earlier image is removed before the new one is
            // added.
            if (SettingProject.Foto1 != null)
            {
                if (_image1 != null)
                    _relativeFoto1.Children.Remove(_image1);
                _image1 = new Image
                {
                    Source = SettingProject.Foto1,
                    Aspect = Aspect.AspectFit
                };
                _relativeFoto1.Children.Add(_image1,
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height));
                _relativeFoto1.ForceLayout();
            }
            // Both photos must exist before the overlay is removed, so the upload bar stays
            // covered until then.
            if (SettingProject.Foto1 != null && SettingProject.Foto2 != null)
            {
                Rl.Children.Remove(_whiteRelativeEnabled);
                Rl.ForceLayout();
            }
        }

        /// <summary>
        /// Waits at least time seconds before judging the upload, even if it finished sooner. If
        /// _fotoIds is still null at that point, it counts as a failure. partnerId goes to
        /// SendFotos and also decides whether _newBottomActionBar is removed on failure.
        /// </summary>
        async void Wait(int time, decimal? partnerId = null, string qr = null)
        {
            // A translucent dark layer over the whole page sits under the waiting panel added
            // next.
            var relativeBalckOpacity = new RelativeLayout
            {
                BackgroundColor = MyColor.DarkGray,
                Opacity = 0.75
            };
            Rl.Children.Add(relativeBalckOpacity,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            var stack = new StackLayout
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(Design.DefPadding * 3, Design.DefPadding * 2, Design.DefPadding * 3,
                    Design.DefPadding * 4),
                Spacing = Design.DefPadding * 2
            };
            // The panel starts a quarter of the way down the page.
            Rl.Children.Add(stack,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Height / 4),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            var waitIndicator = new ActivityIndicatorYellow() { IsRunning = true };
            var timeLabel = new TwoFotoPageWaitLabel() { Text = "... сек." };
            var descriptionLabel = new TwoFotoPageWaitLabel()
            {
                Text = "Пока за Вас голосуют, посмотрите образы других пользователей."
            };
            var lookLabel = new TwoFotoPageWaitLabel
            {
                Text = "Посмотреть",
                IsUnderline = true,
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        // Lets the user open MarkPage while the countdown keeps running.
                        Command = new Command(f =>
                        {
                            SettingProject.PMain.Navigation.PushAsync(new MarkPage());
                        })
                    }
                }
            };
            stack.Children.Add(waitIndicator);
            stack.Children.Add(timeLabel);
            stack.Children.Add(descriptionLabel);
            stack.Children.Add(lookLabel);

            // A fresh id for each call is sent along with both encoded photos.
            var photosGuid = Guid.NewGuid().ToString();
            _ctc = new CancellationTokenSource();
            // The upload is not awaited; it only sets _fotoIds, and nothing else watches it until
            // the countdown ends.
            Task.Run(() =>
            {
                _fotoIds = SettingProject.Service.SendFotos(SettingProject.ImageToBase64(true), SettingProject.ImageToBase64(false), partnerId, photosGuid);
            }, _ctc.Token);

            Rl.ForceLayout();

            // The loop runs time times with a one-second delay each time, so Wait(90) checks for
            // ids after about 90 seconds. Label updates are sent to the main thread.
            await Task.Run(async () =>
            {
                for (var i = time; i > 0; i--)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        timeLabel.Text = i + " сек.";
                    });
                    await Task.Delay(1000);
                }

                // The final check runs on the main thread because it changes the layout and shows
                // a toast.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_fotoIds != null)
                    {
                        Close();
                    }
                    else
                    {
                        SettingProject.CreateToast("Не удалось отправить фотографии для оценки, пожалуйста, попробуйте еще раз.");
                        // Cancelling the source on failure, then removing the panel and overlay,
                        // brings the page back so the user can tap the bar again.
                        _ctc.Cancel();

                        Rl.Children.Remove(stack);
                        Rl.Children.Remove(relativeBalckOpacity);
                        if (partnerId != null) Rl.Children.Remove(_newBottomActionBar);

                        Rl.ForceLayout();
                    }
                });
            });
        }
	}
}
