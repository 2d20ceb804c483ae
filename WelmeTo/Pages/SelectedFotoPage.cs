/*
 * Shows a chosen photo between a top action bar and an animated bottom panel. Below the photo is a
 * two-column grid of special offers fetched from the service. Tapping the panel's save control
 * stores the figure locally, sends it to the service and opens ClientView. The scroll view holding
 * the photo, label and grid is attached to Rl on the first OnAppearing. Offer images and price
 * buttons open the product card for their offer.
 */
using WelmeTo.Pages.GeneralPages;
using System;
using Xamarin.Forms;
using WelmeTo.DesignFiles;
using Xamarin.Forms.Xaml;
using WelmeTo.Main;
using System.Threading.Tasks;
using System.Collections.Generic;
using XLabs.Forms.Controls;

namespace WelmeTo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SelectedFotoPage : BasePage
    {
        private StackLayout _stack;
        private BottomScrollAnimatePannel _bottomActionBar;
        private Image _image;
        private ClientScrollView _scroll;
        private ImageSource _imageSource;
        private int _mark;
        private decimal _photoId;
        private string _imageFilePath;

        public SelectedFotoPage(ImageSource imageSource, string uri, string imageFilePath, int idPhoto, int mark, bool isVatch) : base(true)
        {
            // new Uri needs an absolute URI string; a null or malformed uri throws before any
            // field is set.
            UserInformation.SourceForPullOnWall = new System.Uri(uri);

            _imageFilePath = imageFilePath;
            // The int id is held as a decimal and cast back to int in SaveFigure.
            _photoId = idPhoto;
            _mark = mark;
            _imageSource = imageSource;
            Rl.HeightRequest = SettingProject.Device.Display.Ydpi;

            // The panel's ShowChanged event drives Rl's z-order in BottomActionBar_ShowChanged.
            _bottomActionBar = new BottomScrollAnimatePannel(isVatch);
            _bottomActionBar.ShowChanged += BottomActionBar_ShowChanged;

            Rl.Children.Add(new DesignFiles.ActionBar(),
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.Constant(60));

            ((_bottomActionBar.Children[2] as RelativeLayout).Children[0]).GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(o =>
                {
                    // Runs on a tap of the first child of the panel's third child, which must be a
                    // RelativeLayout. SaveFigure runs synchronously on the UI thread and clears
                    // IsLoading itself.
                    IsLoading = true;

                    SaveFigure();
                })
            });
            // Y of parent height minus 204 matches the fixed 204 height, pinning the panel to the
            // bottom edge.
            Rl.Children.Add(_bottomActionBar,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height - 204),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.Constant(204));

            _scroll = new ClientScrollView
            {
                BackgroundColor = MyColor.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // The scroll view and the image share this handler, so a size change of either re-runs
            // layout of both layouts.
            _scroll.SizeChanged += Element_SizeChanged;

            _image = new Image
            {
                Source = _imageSource,
                Aspect = Aspect.AspectFill
            };
            _image.SizeChanged += Element_SizeChanged;

            _stack = new StackLayout();
            _stack.Children.Add(_image);

            var scrollLabel = new SelectedFotoLabel
            {
                Text = "Твой образ дополнят",
            };

            _stack.Children.Add(scrollLabel);

            // Offers are fetched off the UI thread and the grid is added on the main thread, below
            // the label. A null result adds nothing. The grid's column widths are taken from the
            // page Width, so before the first layout (Width still -1) the grid waits for it.
            Task.Run(() =>
            {
                // GetSpecialOffers is called synchronously on the pool thread, and the list it
                // returns goes straight to CreateGrid.
                var collection = SettingProject.Service
                    .GetSpecialOffers(UserInformation.UserGuid, idPhoto, null);

                if (collection != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // addGrid starts as null so the lambda can refer to itself and unsubscribe
                        // after running with a positive Width. The immediate call covers a page
                        // that is already laid out, and the grid is added only once.
                        EventHandler addGrid = null;
                        addGrid = (sender, e) =>
                        {
                            if (Width <= 0)
                                return;
                            SizeChanged -= addGrid;
                            var grid = CreateGrid(collection);
                            _stack.Children.Add(grid);
                        };
                        SizeChanged += addGrid;
                        addGrid(this, EventArgs.Empty);
                    });

                }
            });

            _scroll.Content = _stack;

            // Here the indicator's top-left corner, not its centre, is placed at the middle of Rl.
            Rl.Children.Add(ActivityIndicator, Constraint.RelativeToParent(parent => parent.Width / 2),
                Constraint.RelativeToParent(parent => parent.Height / 2));

            Rl.LowerChild(UpActionBar);
            Content = Rl;
        }

        private void SaveFigure()
        {
            // ImageSource comes from UserInformation.BestPhoto, not from the source this page
            // displays. The local save happens before the service call and the navigation.
            FigureBd fig = new FigureBd
            {
                Id = 0,
                ImagePath = _imageFilePath,
                ImageSource = UserInformation.BestPhoto.ToString(),
                Mark = _mark,
                PhotoId = (int)_photoId
            };

            App.FigureRepository.SaveItem(fig);

            SettingProject.Service
                .AddNewFigure(null, _photoId, _mark);

            ApplicationSetting.GoToPage(new ClientView());

            // Cleared only after navigation is requested, ending the loading state set by the tap
            // handler.
            IsLoading = false;
        }

        void BottomActionBar_ShowChanged(object sender, EventArgs e)
        {
            if (!_bottomActionBar.PanelShowing)
            {
                Rl.RaiseChild(_bottomActionBar);
            }
            else
            {
                Rl.LowerChild(_bottomActionBar);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reapplied on every appearance: the image takes the page width, and the page height
            // less 143 roughly matches the scroll view's height of parent less 143.5.
            _image.WidthRequest = Width;
            _image.HeightRequest = Height - 143;
            // The scroll starts below the 60-high top bar; it is added on the first appearance
            // only.
            if (_scroll.Parent != null)
                return;
            Rl.Children.Add(_scroll,
                Constraint.RelativeToParent(parent => 0),
                Constraint.Constant(60),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height - 143.5));
        }
        private void Element_SizeChanged(object sender, EventArgs e)
        {
            // Both layouts are forced so constraints that depend on the changed size are
            // recomputed.
            _scroll.ForceLayout();
            Rl.ForceLayout();
        }
        private Grid CreateGrid(List<SpecialOffer> source)
        {
            // Rows are the ceiling of Count / 2. Five offers give 2 + 1 = 3 rows and four give 2.
            // An empty list gives 0 rows and an empty grid.
            int rows = source.Count / 2;

            rows += source.Count % 2 > 0 ? 1 : 0;

            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                ColumnSpacing = 5,
                RowSpacing = 10
            };

            for (int i = 0; i < 2; i++)
            {
                // Each column is (page Width - 25) / 2 wide, so a 375-wide page gives two 175
                // columns, 355 wide with the spacing. This is why the grid waits for a positive
                // Width.
                grid.ColumnDefinitions.Add(
                    new ColumnDefinition { Width = (this.Width - 25) / 2 });
            }

            for (int i = 0; i < rows; i++)
            {
                grid.RowDefinitions.Add(
                    new RowDefinition { Height = GridLength.Auto });
            }

            foreach (var item in source)
            {
                StackLayout stack = new StackLayout
                {
                    BackgroundColor = MyColor.Transparent,
                    Spacing = 10,
                };

                // The image is a square whose side equals the column width.
                Image image = new Image
                {
                    BackgroundColor = MyColor.White,
                    Aspect = Aspect.AspectFit,
                    WidthRequest = (this.Width - 25) / 2,
                    HeightRequest = (this.Width - 25) / 2,
                    Source = ImageSource.FromUri(item.Path)
                };
                // The tap fetches the product on a pool thread and opens its card on the main
                // thread; a null product does nothing. Each foreach iteration has its own item, so
                // each closure targets its own offer.
                image.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(act =>
                    {
                        Task.Run(() =>
                        {
                            Product product = SettingProject.Service.GetProductCart(item.OfferId);
                            if (product != null)
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ApplicationSetting.GoToPage(new CardProductView(product));
                                });
                        });
                    })
                });
                stack.Children.Add(image);

                stack.Children.Add(new XLabs.Forms.Controls.ExtendedLabel
                {
                    Text = item.Title,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                });

                var priceButton = CreatorElements.CreateFillButton(item.Price.ToString());
                priceButton.VerticalOptions = LayoutOptions.End;
                stack.Children.Add(priceButton);
                // Unlike the image tap, the price button fetches the product synchronously on the
                // UI thread.
                priceButton.Clicked += (e, f) =>
                {
                    Product product = SettingProject.Service.GetProductCart(item.OfferId);
                    if (product != null)
                        ApplicationSetting.GoToPage(new CardProductView(product));
                };

                // Stacks are added in offer order with no row or column set; the loop below
                // assigns them.
                grid.Children.Add(stack);
            }

            // k walks the children in order and fills the grid row by row: k=0 goes to (0,0), 1 to
            // (0,1) and 2 to (1,0). With an odd count the inner break leaves the last row's second
            // column empty.
            int k = 0;

            for (int i = 0; i < rows; i++)
            {
                if (k >= grid.Children.Count)
                    break;

                for (int j = 0; j < 2; j++)
                {
                    if (k >= grid.Children.Count)
                        break;

                    Grid.SetRow(grid.Children[k], i);
                    Grid.SetColumn(grid.Children[k], j);

                    k++;
                }
            }
            return grid;
        }
    }
}
