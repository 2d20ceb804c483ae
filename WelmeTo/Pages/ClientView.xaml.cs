/*
 * Shows a client page whose image collection is laid out as a two-column grid of square tiles,
 * rebuilt from scratch each time the view model raises a change for CoollectionImage. The
 * constructor takes the view model from the binding context and subscribes to its change
 * notifications. OnAppearing squares the avatar, refreshes the avatar once the view model reports
 * it is initialized, and passes the page width to Initialize. Each tile stacks a photo, an
 * optional heart sized by Mark, a tinted tap overlay and a selection icon. Taps either open a
 * detail page or toggle the item's id in the view model's ListIdsForDelete.
 */
using System;
using System.ComponentModel;
using System.Linq;
using WelmeTo.Main;
using WelmeTo.ViewModels;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeTo.Pages
{
    public partial class ClientView
    {
        private readonly ClientViewModel _viewModel;

        public ClientView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The as-cast yields null when the binding context is not a ClientViewModel, and then
            // no change handler is attached.
            _viewModel = BindingContext as ClientViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += _viewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Only the CoollectionImage notification is handled, and it replaces the whole ScrollView
        /// content with a new grid. A null collection leaves the previous grid in place.
        /// </summary>
        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CoollectionImage":
                    if (_viewModel.CoollectionImage != null)
                    {
                        Grid grid = CreateGridForScrolling();
                        ImageScrollView.Content = grid;
                    }
                    break;
                default:
                    break;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Setting the width request to the rendered height keeps the avatar square; the check
            // skips the assignment when they already match.
            if (Math.Abs(AvatarImageWithCircle.WidthRequest - AvatarImageWithCircle.Height) > 0)
            {
                AvatarImageWithCircle.WidthRequest = AvatarImageWithCircle.Height;
            }

            if (_viewModel.IsInitialize)
            {
                _viewModel.UpdateUserAvatarImage();
            }

            _viewModel?.Initialize(Width);
        }

        private Grid CreateGridForScrolling()
        {
            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5, 10, 5),
                ColumnSpacing = 10
            };

            // This is the ceiling of Count / 2, so an odd image gets its own row. For example, 5
            // images give 2 + 1 = 3 rows.
            int rows = _viewModel.CoollectionImage.Count / 2 + (_viewModel.CoollectionImage.Count % 2 > 0 ? 1 : 0);

            for (int i = 0; i < 2; i++)
            {
                // Columns and rows share the same size, ScreenWidht / 2 - 15, so every cell is
                // square. With ScreenWidht 360 each cell is 165 by 165.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = _viewModel.ScreenWidht / 2 - 15});
            }

            for (int i = 0; i < rows; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = _viewModel.ScreenWidht / 2 - 15});
            }

            foreach (var item in _viewModel.CoollectionImage)
            {
                RelativeLayout relativeLayout = new RelativeLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                relativeLayout.Children.Add(
                    new Image
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Aspect = Aspect.AspectFill,
                        Source = item.Source
                    },
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => parent.Height));


                // A Mark of -1 or below draws no heart. Higher marks draw a larger heart: for
                // example, Mark 55 falls in the 41–60 band and gets a 17-unit heart.
                if (item.Mark > -1)
                {
                    var markImage = new Image
                    {
                        Aspect = Aspect.Fill,
                        Source = ImageSource.FromFile("heart_100.png"),
                    };

                    if (item.Mark >= 0 && item.Mark < 41)
                    {
                        markImage.HeightRequest = 14;
                        markImage.WidthRequest = 14;

                    }
                    else if (item.Mark >= 41 && item.Mark < 61)
                    {
                        markImage.HeightRequest = 17;
                        markImage.WidthRequest = 17;

                    }
                    else if (item.Mark >= 61 && item.Mark < 81)
                    {
                        markImage.HeightRequest = 20;
                        markImage.WidthRequest = 20;
                    }
                    else if (item.Mark >= 81 && item.Mark < 99)
                    {
                        markImage.HeightRequest = 22;
                        markImage.WidthRequest = 22;
                    }
                    else
                    {
                        // Marks of 99 and above reach this branch and get the largest size.
                        markImage.HeightRequest = 24;
                        markImage.WidthRequest = 24;
                    }

                    // The heart's left edge sits 25 units in from the tile's right edge and 5
                    // units down, placing it in the top-right corner.
                    relativeLayout.Children.Add(markImage, Constraint.RelativeToParent(parent => parent.Width - 25),
                        Constraint.Constant(5));
                }

                // The overlay is added after the photo and heart, so it lies on top of them and
                // receives taps on the tile. It stays invisible until the item is selected, then
                // shows as a half-transparent yellow tint.
                var opacityStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = MyColor.Yellow,
                    Opacity = 0
                };

                opacityStack.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(act =>
                    {
                        // Outside selection mode a tap opens a detail page. Inside it, a tap
                        // toggles the item's selection instead.
                        if (!_viewModel.SelectedMode)
                        {
                            if (item.ThisIsFigure)
                            {
                                // The figure's image source is looked up in FigureRepository by
                                // matching PhotoId to the item's ServerId.
                                ApplicationSetting.GoToPage(new SelectedFotoPage(
                                    App.FigureRepository.Figures.FirstOrDefault(t => t.PhotoId == item.ServerId).ImageSource,item.ImageUri,string.Empty,
                                    item.ServerId, item.Mark, true));
                            }
                            else
                            {
                                // The product is fetched on a background task. Navigation is
                                // marshalled back to the main thread because pages must be pushed
                                // from the UI thread. When the service returns null, the tap does
                                // nothing.
                                global::System.Threading.Tasks.Task.Run(() =>
                                {
                                    var product = SettingProject.Service.GetProductCartByProductId(ApplicationSetting.User.Guid, item.ServerId);
                                    if (product != null)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            ApplicationSetting.GoToPage(new CardProductView(product));
                                        });
                                    }
                                });
                            }
                        }
                        else
                        {
                            item.IsSelected = !item.IsSelected;
                            
                            if (item.IsSelected)
                            {
                                _viewModel.ListIdsForDelete.Add(item.ServerId);

                            }
                            else
                            {
                                _viewModel.ListIdsForDelete.Remove(item.ServerId);
                                // Deselecting the last remaining item leaves selection mode, so
                                // the next tap on a tile opens it again.
                                if (_viewModel.ListIdsForDelete.Count == 0)
                                {
                                    _viewModel.SelectedMode = false;
                                }
                            }
                        }
                    })
                });

                relativeLayout.Children.Add(opacityStack, Constraint.Constant(0), Constraint.Constant(0),
                        Constraint.RelativeToParent(parent => parent.Width)
                        , Constraint.RelativeToParent(parent => parent.Height)
                    );

                // The icon is added after the overlay, so it sits above it and handles its own
                // taps.
                var selectImage = new Image
                {
                    Aspect = Aspect.Fill,
                    HeightRequest = 25,
                    WidthRequest = 25,
                    Source = ImageSource.FromFile("select.png"),
                };


                selectImage.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(act =>
                    {
                        // Unlike the overlay tap, this works whether or not selection mode is on.
                        // Selecting through the icon is what turns selection mode on.
                        item.IsSelected = !item.IsSelected;

                        if (item.IsSelected)
                        {
                            _viewModel.SelectedMode = true;
                            _viewModel.ListIdsForDelete.Add(item.ServerId);
                        }
                        else
                        {
                            _viewModel.ListIdsForDelete.Remove(item.ServerId);
                            if (_viewModel.ListIdsForDelete.Count == 0)
                            {
                                _viewModel.SelectedMode = false;
                            }
                        }
                    })
                });

                relativeLayout.Children.Add(selectImage, Constraint.Constant(5), Constraint.Constant(5));

                // Both tap handlers only flip IsSelected. This handler is what repaints the tile,
                // tinting the overlay and swapping the icon whenever that property changes.
                item.PropertyChanged+= (sender, e) =>
                {
                    switch (e.PropertyName)
                    {
                        case "IsSelected":
                            var image = sender as ImageClass;
                            if (image != null && image.IsSelected)
                            {
                                opacityStack.Opacity = 0.5;
                                selectImage.Source = "selected.png";
                            }
                            else
                            {
                                opacityStack.Opacity = 0;
                                selectImage.Source = "select.png";
                            }
                            break;
                    }
                };

                grid.Children.Add(relativeLayout);
            }

            // Children are placed in insertion order, row by row. Child k goes to row k / 2 and
            // column k % 2, so with 5 images the fifth lands at row 2, column 0. The break checks
            // stop at the empty cell of an odd last row.
            int indexChild = 0;
            for (int i = 0; i < rows; i++)
            {
                if (indexChild >= grid.Children.Count)
                {
                    break;
                }


                for (int j = 0; j < 2; j++)
                {
                    if (indexChild >= grid.Children.Count)
                    {
                        break;
                    }

                    Grid.SetRow(grid.Children[indexChild], i);
                    Grid.SetColumn(grid.Children[indexChild], j);
                    indexChild++;
                }
            }

            return grid;
        }


    }
}
