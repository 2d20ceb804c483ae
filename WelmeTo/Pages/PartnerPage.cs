/*
 * Shows the partners as a two-column grid of square, tappable tiles inside a scroll view, and each
 * tile opens FindStorePage for its partner. Every time the page appears, OnAppearing sets
 * IsLoading, fetches the partner list and builds a fresh grid off the UI thread. It then swaps the
 * grid into _scrolling on the main thread, replacing whatever was there. The action bar is
 * stretched over the whole page and lowered beneath the scroll view and the centred activity
 * indicator.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using WelmeTo.DesignFiles;
using WelmeTo.Main;
using WelmeTo.Pages.GeneralPages;

namespace WelmeTo.Pages
{
    public class PartnerPage : BasePage
    {
        #region Fields

        private ClientScrollView _scrolling;

        #endregion

        #region Constructors

        public PartnerPage() : base(true)
        {
            // The scroll view's top is derived from UpActionBar.Y, so a change in the bar's size
            // has to trigger a new layout.
            UpActionBar.SizeChanged += (sender, e) => Rl.ForceLayout();
            Rl.Children.Add(UpActionBar, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            _scrolling = new ClientScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Leaves a 5-unit margin on each side (width minus 10) and starts the scroll view 80
            // plus DefPadding below the bar's Y; its height subtracts that 80 and two paddings.
            Rl.Children.Add(_scrolling,
                Constraint.Constant(5),
                Constraint.RelativeToView(UpActionBar, (parent, v) => v.Y + 80 + Design.DefPadding),
                Constraint.RelativeToParent(parent => parent.Width - 10),
                Constraint.RelativeToParent(parent => parent.Height - 80 - 2 * Design.DefPadding));

            // Only X and Y are constrained, so the indicator keeps its own size and is centred
            // using its measured Width and Height.
            Rl.Children.Add(ActivityIndicator,
                Constraint.RelativeToParent(parent => parent.Width / 2 - ActivityIndicator.Width / 2),
                Constraint.RelativeToParent(parent => parent.Height / 2 - ActivityIndicator.Height / 2));

            // The bar covers the full page, so it is moved to the bottom of the z-order to keep it
            // from hiding the scroll view and the indicator.
            Rl.LowerChild(UpActionBar);

            Content = Rl;
        }

        #endregion

        #region Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsLoading = true;
            // The fetch and grid build run off the UI thread; only assigning the content and
            // clearing the loading flag are marshalled back to the main thread. A failed fetch
            // (already reported through ErrorEvent) leaves the page empty.
            Task.Run(async () =>
            {
                var partners = SettingProject.Service.GetPartners();
                var grid = partners == null ? null : GetImagesGrid(partners);
                Device.BeginInvokeOnMainThread(() =>
                {
                    _scrolling.Content = grid;
                    IsLoading = false;
                });
            });
        }

        private Grid GetImagesGrid(List<Partner> partners)
        {
            // Ceiling of Count / 2: 5 partners give 2 + 1 = 3 rows, 4 give 2, and an empty list
            // gives 0 rows.
            var countRow = partners.Count/2;
            countRow += partners.Count%2 > 0 ? 1 : 0;
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                RowSpacing = 5
            };
            for (var i = 0; i < 2; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
            }
            for (var i = 0; i < countRow; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            }

            foreach (var partner in partners)
            {
                // Each tile is a square with a side of Xdpi / 2 - 20; an Xdpi of 320 gives 140.
                var relative = new RelativeLayout
                {
                    BackgroundColor = MyColor.GrayForPartner,
                    WidthRequest = SettingProject.Device.Display.Xdpi/2 - 20,
                    HeightRequest = SettingProject.Device.Display.Xdpi/2 - 20
                };
                var img = new Image
                {
                    Aspect = Aspect.AspectFit,
					Source = partner.ImageSource
                };
                // The image's Y depends on its own measured height, so the tile must be laid out
                // again once that height is known.
                img.SizeChanged += (sender, e) => relative.ForceLayout();
                // Inset by a ninth of the tile width from the left, 7/9 of the tile width wide and
                // as tall as it is wide, and centred vertically.
                relative.Children.Add(img,
                    Constraint.RelativeToParent(parent => parent.Width/9),
                    Constraint.RelativeToParent(parent => parent.Height/2 - img.Height/2),
                    Constraint.RelativeToParent(parent => parent.Width*7/9),
                    Constraint.RelativeToParent(parent => parent.Width*7/9));
                
                relative.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(o =>
                    {
                        // The foreach variable is a fresh variable on each iteration, so every
                        // tile's command opens its own partner.
                        ApplicationSetting.GoToPage(new FindStorePage(partner));
                    })
                });

                grid.Children.Add(relative);
            }
            // Places the children in row-major order, so child k lands in row k / 2, column k % 2.
            // With 5 partners the fifth tile goes to row 2, column 0, and the breaks stop the loop
            // once the children run out in a partly filled last row.
            var indexItem = 0;
            for (var i = 0; i < countRow; i++)
            {
                if (indexItem >= grid.Children.Count)
                    break;
                for (var j = 0; j < 2; j++)
                {
                    if (indexItem >= grid.Children.Count)
                        break;
                    Grid.SetRow(grid.Children[indexItem], i);
                    Grid.SetColumn(grid.Children[indexItem], j);
                    indexItem++;
                }
            }
            return grid;
        }

        #endregion
    }
}
