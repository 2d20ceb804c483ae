/*
 * Shows two photos side by side and runs a timed vote on them. The view model, taken from the
 * binding context that the XAML sets up, raises property changes. The page reacts by rebuilding
 * the left or right image, or, on StartVoiting, by covering the grid with a waiting panel. While
 * the panel shows, one background task uploads both photos and stores the returned IDs in
 * _fotoIds, and a second task counts down 40 seconds. When the countdown ends, the page either
 * opens the result page with those IDs and closes itself, or shows a toast and removes the panel
 * if no IDs arrived.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using WelmeTo.ViewModels;

namespace WelmeTo.Pages
{
    /// <summary>
    /// Класс страницы фотографий для голосования
    /// </summary>
    public partial class TwoPhotoView : ContentPage
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        private readonly TwoPhotoViewModel _viewModel;

        /// <summary>
        /// Модель IDs. Содержит информацию об отправленном запросе
        /// </summary>
        private FotoIds _fotoIds;

        /// <summary>
        /// Конструктор
        /// </summary>
        public TwoPhotoView()
        {
            InitializeComponent();
            // If InitializeComponent did not leave a TwoPhotoViewModel as the binding context,
            // _viewModel stays null. No handler is then attached, and OnAppearing skips
            // initialization, so nothing from the view model ever reaches this page.
            _viewModel = BindingContext as TwoPhotoViewModel;
            if (_viewModel != null)
                _viewModel.PropertyChanged += _viewModel_PropertyChanged;
        }

        /// <summary>
        /// События при открытии страницы
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Initialize runs on every appearance, not just the first, and receives the page
            // itself.
            _viewModel?.Initialize(this);
        }

        /// <summary>
        /// События при изменении значений в ViewModel
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Значения события</param>
        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only three property names are handled, and any other change is ignored. Names are
            // matched as plain strings, so renaming a view model property silently stops its case
            // from running.
            switch (e.PropertyName)
            {
                    //Изменение изображния слева
                case "FirstImageSource":
                    {
                        // Clearing first keeps exactly one image in the layout after each change.
                        // The new image fills the whole layout from its top-left corner.
                        LeftRelativeLayout.Children.Clear();
                        LeftRelativeLayout.Children.Add(
                            new Image
                            {
                                Source = _viewModel.FirstImageSource,
                                Aspect = Aspect.AspectFit,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand
                            },
                            Constraint.Constant(0),
                            Constraint.Constant(0),
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToParent(parent => parent.Height));
                        break;
                    }
                    //Изменение изображения справа
                case "SecondImageSource":
                    {
                        // Same rebuild as the left side. The zero offsets are written as
                        // parent-relative constraints but give the same position as constants
                        // would.
                        RightRelativeLayout.Children.Clear();
                        RightRelativeLayout.Children.Add(
                            new Image
                            {
                                Source = _viewModel.SecondImageSource,
                                Aspect = Aspect.AspectFit,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand
                            },
                            Constraint.RelativeToParent(parent => 0),
                            Constraint.RelativeToParent(parent => 0),
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToParent(parent => parent.Height));
                        break;
                    }
                //Старт голосования
                case "StartVoiting":
                    {
                        // Adds a dimming layer over columns 0–1 and rows 1–2; the right and bottom
                        // indices are exclusive. It is added before the panel so it sits beneath
                        // it, and the failure path relies on it being the grid's last child once
                        // the panel is removed.
                        MainGrid.Children.Add(new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.Black,
                            Opacity = 0.75
                        }, 0, 2, 1, 3);

                        // Height is -1 until the page has been laid out, so before layout the top
                        // padding falls back to three default paddings. After layout, a page 800
                        // high gets a top padding of 200.
                        var stack = new StackLayout
                        {
                            BackgroundColor =
                                MyColor.Transparent,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions =
                                LayoutOptions.FillAndExpand,
                            Padding = new Thickness(Design.DefPadding*3,
                                Height > -1 ? Height/4 : Design.DefPadding*3,
                                Design.DefPadding*3,
                                Design.DefPadding*4),
                            Spacing = Design.DefPadding*2
                        };

                        var waitIndicator = new ActivityIndicatorYellow
                        {
                            IsRunning = true
                        };

                        // The time label is kept in a local so the countdown task can update it.
                        // It shows a placeholder until the first tick.
                        var timeLabel = new TwoFotoPageWaitLabel
                                {Text = "... сек."};

                        var textLabel = new TwoFotoPageWaitLabel
                        {
                            Text =
                                "Пока за Вас голосуют, посмотрите образы других пользователей."
                        };

                        var lookLabel = new TwoFotoPageWaitLabel
                        {
                            Text = "Посмотреть",
                            IsUnderline = true
                        };
                        // Tapping this link opens the MarkPage without stopping the upload or
                        // countdown, and this page is not closed.
                        lookLabel.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command =
                                    new Command(
                                        f =>
                                        {
                                            WelmeTo.Main.ApplicationSetting
                                                .GoToPage(
                                                    new MarkPage
                                                ());
                                        })
                            });

                        // The order of adding sets the vertical order inside the panel: spinner,
                        // time, message, link.
                        stack.Children.Add(waitIndicator);
                        stack.Children.Add(timeLabel);
                        stack.Children.Add(textLabel);
                        stack.Children.Add(lookLabel);

                        MainGrid.Children.Add(stack, 0, 2, 1, 3);

                        // A new GUID is created for each vote and sent along with the two encoded
                        // photos.
                        var photosGuid = Guid.NewGuid().ToString();

                        var cts = new CancellationTokenSource();
                        // The upload runs off the UI thread. Its result is written to _fotoIds,
                        // which the countdown reads only after it finishes.
                        Task.Run(() =>
                            {
                                _fotoIds =
                                    SettingProject.Service.SendFotos(
                                        Main.ApplicationSetting.ImageToBase64(
                                            _viewModel.FirstImagePath),
                                        Main.ApplicationSetting.ImageToBase64(
                                            _viewModel.SecondImagePath),
                                        null,
                                        photosGuid);
                            }, cts.Token);

                        // The countdown does not wait for the upload. _fotoIds is checked only
                        // after 40 one-second steps, so IDs stored after that point are not seen
                        // by this page.
                        Task.Run(async () =>
                            {
                                int i = 40;

                                while (i > 0)
                                {
                                    // The loop runs on a background thread, so the label update is
                                    // posted to the main thread. The displayed count starts from
                                    // 40.
                                    Device
                                        .BeginInvokeOnMainThread(
                                            () =>
                                            {
                                                timeLabel.Text = i +
                                                             " сек.";
                                            });
                                    await Task.Delay(1000);
                                    i--;
                                }
 
                                //Действия после голосования
                                Device.BeginInvokeOnMainThread(()=>
                                {
                                    // A null _fotoIds means the upload had not stored IDs by the
                                    // end of the countdown.
                                    if (_fotoIds != null)
                                    {
                                        Main.ApplicationSetting.GoToPage(new VoitingResultPage(_fotoIds, _viewModel.FirstImagePath, _viewModel.SecondImagePath, null));
                                        // The result page is opened before this page is closed,
                                        // using the same two image paths that were uploaded.
                                        Main.ApplicationSetting.ClosePage(this);
                                    }
                                    else
                                    {
                                        SettingProject.CreateToast("Не удалось отправить фотографии для оценки, пожалуйста, попробуйте еще раз.", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Info);
                                        cts.Cancel();
                                        // Removes the waiting panel first. The dimming layer then
                                        // becomes the last child and is removed next, returning
                                        // the grid to the two photos so the user can try again.
                                        MainGrid.Children.Remove(stack);
                                        MainGrid.Children.Remove(MainGrid.Children.Last());
                                    }
  
                                });
                            });

                        break;
                    }
            }
        }
    }
}
