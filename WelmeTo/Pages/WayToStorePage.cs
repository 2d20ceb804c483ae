/*
 * Finds the given partner's shop nearest to the device and shows its address, distance, opening
 * and closing times and directions; tapping the bottom bar opens a route map. The constructor
 * builds the whole view tree with the details stack hidden. OnAppearing gets a position through
 * the Geolocator plugin on a background task, asks SettingProject.Service for the nearest shop,
 * and fills the labels on the main thread. The device coordinates and the shop are kept in fields,
 * so FindWay can build a Google Maps route on Android or an Apple Maps destination elsewhere.
 */
using Geolocator.Plugin;
using Geolocator.Plugin.Abstractions;
using WelmeTo.DesignFiles;
using WelmeTo.Main;
using WelmeTo.Pages.GeneralPages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class WayToStorePage : BasePage
    {
        private RelativeLayout _bottomActionBar, _relative;
        private StackLayout _stack;
        private Image _partneLogo;
        private WayToStoreMainLabel _address;
        private Partner _partner;
        private Shop _shop;
        private Label _distance;
        private Label _startTime;
        private Label _closeTime;
        private WayToStoreLabel _firstWay;
        private double _latitude;
        private double _longitude;
        /// <summary>
        /// base(true) asks BasePage for a top panel with a back button. Layers from bottom to top
        /// are a full-page background image, the transparent _relative overlay holding all content,
        /// and the activity indicator, which is added last so it draws above everything.
        /// </summary>
        public WayToStorePage(Partner partner)
            : base(true)
        {
            _partner = partner;
            Rl.Children.Add(new Image { Aspect = Aspect.AspectFill, Source = "adresses" },
                 Constraint.RelativeToParent(parent => 0),
                 Constraint.RelativeToParent(parent => 0),
                 Constraint.RelativeToParent(parent => parent.Width),
                 Constraint.RelativeToParent(parent => parent.Height));


            _relative = new RelativeLayout { BackgroundColor = MyColor.Transparent, };
            Rl.Children.Add(_relative,
                 Constraint.RelativeToParent(parent => 0),
                 Constraint.RelativeToParent(parent => 0),
                 Constraint.RelativeToParent(parent => parent.Width),
                 Constraint.RelativeToParent(parent => parent.Height));
            // The action bar is 60 high at the top, and the details stack starts at y 60 so it
            // sits below it.
            _relative.Children.Add(new ActionBar { IsBackCommand = true },
                      Constraint.RelativeToParent(parent => 0),
                      Constraint.RelativeToParent(parent => 0),
                      Constraint.RelativeToParent(parent => parent.Width),
                      Constraint.RelativeToParent(parent => 60));

            _bottomActionBar = CreatorElements.CreateBottomActionBarMap();
            // The bottom bar takes the lowest ninth of the overlay: with a height of 900 it sits
            // at y 800 and is 100 high.
            _relative.Children.Add(_bottomActionBar,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height - parent.Height / 9),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height / 9));
            _bottomActionBar.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(o => { FindWay(); }) });


            var top1 = new StackLayout { BackgroundColor = MyColor.Yellow };
            var top2 = new StackLayout { BackgroundColor = MyColor.Yellow };

            _distance = new Label
            {
                XAlign = TextAlignment.Center,
                TextColor = MyColor.Yellow,
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
            };
            // The Y of _distance depends on its own Height, which is only known after measuring,
            // so each size change makes the overlay recompute positions.
            _distance.SizeChanged += (sender, e) =>
            {
                _relative.ForceLayout();
            };

            var circle1 = new Image
            {
                Source = "yellowCircle"
            };
            var circle2 = new Image
            {
                Source = "yellowCircle"
            };



            // top1 and top2 are 3-high yellow lines just above the bottom bar, each 3/8 of the
            // width, leaving a quarter-width gap in the middle for the distance label; at width
            // 400 top1 covers 0 to 150 and top2 covers 250 to 400.
            _relative.Children.Add(top1, Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToView(_bottomActionBar, (parent, v) => v.Y - Design.DefPadding),
            Constraint.RelativeToParent(parent => parent.Width / 2 - parent.Width / 8),
            Constraint.RelativeToParent(parent => 3));

            // Each 15 by 15 circle is centred on the inner end of its line: circle1 on the right
            // edge of top1, circle2 on the left edge of top2.
            _relative.Children.Add(circle1,
                 Constraint.RelativeToView(top1, (parent, v) => v.X + v.Width - circle1.Width / 2),
                 Constraint.RelativeToView(top1, (parent, v) => v.Y + v.Height / 2 - circle1.Height / 2),
                 Constraint.Constant(15),
                 Constraint.Constant(15)
                 );

            _relative.Children.Add(top2,
                Constraint.RelativeToParent(parent => parent.Width / 2 + parent.Width / 8),
                Constraint.RelativeToView(_bottomActionBar, (parent, v) => v.Y - Design.DefPadding),
                Constraint.RelativeToParent(parent => parent.Width / 2 - parent.Width / 8),
                Constraint.RelativeToParent(parent => 3));
            _relative.Children.Add(circle2,
                Constraint.RelativeToView(top2, (parent, v) => v.X - circle2.Width / 2),
                Constraint.RelativeToView(top2, (parent, v) => v.Y + v.Height / 2 - circle1.Height / 2),
                Constraint.Constant(15),
                Constraint.Constant(15)
                );

            // The distance label is a fifth of the width and centred horizontally (160 to 240 at
            // width 400) and vertically on the lines; with no height constraint it uses its
            // measured height.
            _relative.Children.Add(_distance,
                  Constraint.RelativeToParent(parent => parent.Width / 2 - parent.Width / 10),
                  Constraint.RelativeToView(_bottomActionBar, (parent, v) => v.Y - Design.DefPadding - _distance.Height / 2),
                  Constraint.RelativeToParent(parent => parent.Width / 5),
                  null);
            // Hidden until a shop has been loaded, so empty labels are not shown.
            _stack = new StackLayout
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = Design.DefPadding,
                Padding = new Thickness(Design.DefPadding * 4, Design.DefPadding * 2, Design.DefPadding * 4, 0),
                IsVisible = false,
            };

            _partneLogo = new Image
            {
                BackgroundColor = MyColor.Transparent,
                Aspect = Aspect.AspectFit,
                Source = _partner.ImageSource,
                HeightRequest = 48,
            };
            _stack.Children.Add(_partneLogo);


            _address = new WayToStoreMainLabel();
            _stack.Children.Add(_address);

            var workTime = new WayToStoreWorkTimeLabel { Text = "\nГрафик работы" };
            _stack.Children.Add(workTime);

            // The work-time row is 35 high, with the opening time in the left third and the
            // closing time in the right third. A 2-high yellow bar spans the middle third at half
            // height minus 1, which centres it vertically.
            var rl = new RelativeLayout
            {
                BackgroundColor = MyColor.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 35
            };
            var rlStart = new RelativeLayout { BackgroundColor = MyColor.Yellow };
            _startTime = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            rlStart.Children.Add(_startTime,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
            var rlEnd = new RelativeLayout { BackgroundColor = MyColor.Yellow };
            _closeTime = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            rlEnd.Children.Add(_closeTime,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));
            rl.Children.Add(rlStart,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Width / 3),
                Constraint.RelativeToParent(parent => parent.Height));
            rl.Children.Add(rlEnd,
                Constraint.RelativeToParent(parent => parent.Width * 2 / 3),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Width / 3),
                Constraint.RelativeToParent(parent => parent.Height));
            rl.Children.Add(new RelativeLayout { BackgroundColor = MyColor.Yellow },
                Constraint.RelativeToParent(parent => parent.Width / 3),
                Constraint.RelativeToParent(parent => parent.Height / 2 - 1),
                Constraint.RelativeToParent(parent => parent.Width / 3),
                Constraint.RelativeToParent(parent => 2));
            _stack.Children.Add(rl);


            var first = new WayToStoreLabel { Text = "Проезд:" };
            _stack.Children.Add(first);


            _firstWay = new WayToStoreLabel();
            _stack.Children.Add(_firstWay);



            // The stack fills the space between the 60-high action bar and the bottom bar: at
            // height 900 it spans y 60 to 800, so it is 740 high.
            _relative.Children.Add(_stack,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 60),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height - parent.Height / 9 - 60));

            // The indicator is centred by its own size, and BasePage relays out when that size
            // changes, so the centre is right once it is measured.
            Rl.Children.Add(ActivityIndicator,
                     Constraint.RelativeToParent(parent => parent.Width / 2 - ActivityIndicator.Width / 2),
                     Constraint.RelativeToParent(parent => parent.Height / 2 - ActivityIndicator.Height / 2));

            Content = Rl;
        }

        private void UpActionBar_ShowChanged(object sender, System.EventArgs e)
        {
            if (UpActionBar.PanelShowing)
                _relative.LowerChild(UpActionBar);
            else
                _relative.RaiseChild(UpActionBar);
        }




        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading is switched on from the UI thread before the background work starts; the
            // page stays disabled until one of the two branches below clears it.
            IsLoading = true;
            // Location and shop lookup run off the UI thread; the service call in GetShop is not
            // awaited, so it blocks this task rather than the UI.
            Task.Run(async () =>
            {
                Shop shop = null;
                try
                {
                    shop = await GetShop();
                }
                catch (Exception)
                {
                    // No position: permission denied or no fix in time.
                    SettingProject.CreateToast("Ошибка", "Не удалось определить местоположение", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                }
                // Views may only be changed on the main thread, so the result is passed back there
                // before any label is touched.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // _shop is assigned only here, so FindWay does nothing until a lookup has
                    // succeeded. A failed one (the server's error is already reported) leaves the
                    // details hidden.
                    _shop = shop;
                    if (_shop == null)
                    {
                        IsLoading = false;
                        return;
                    }
                    _address.Text = _shop.Address;


                    // The format "#.#" keeps at most one decimal: 2.345 gives "2.3 км" and 0.5
                    // gives ".5 км".
                    _distance.Text = _shop.Distantion.ToString("#.#") + " км";
                    _startTime.Text = _shop.OpenTime;
                    _closeTime.Text = _shop.CloseTime;

                    _firstWay.Text = _shop.Way;
                    // The stack is shown and laid out again only after every label has been
                    // filled.
                    _stack.IsVisible = true;
                    _stack.ForceLayout();
                    IsLoading = false;

                });
            });

        }
        /// <summary>
        /// The device coordinates are stored in fields before the lookup, because FindWay reuses
        /// them as the route start on Android. Exceptions from the location request are not caught
        /// here and reach the catch in OnAppearing.
        /// </summary>
        public async Task<Shop> GetShop()
        {
            var loc = await GetLoc();
            _latitude = loc.Latitude;
            _longitude = loc.Longitude;

            return SettingProject.Service.GetNearestShop(_latitude, _longitude, _partner.Id);
        }
        /// <summary>
        /// Requests a fix with a desired accuracy of 50 and a timeout of 10000 ms; failures pass to
        /// the caller.
        /// </summary>
        public async Task<Position> GetLoc()
        {
            var locator = CrossGeolocator.Current;

            locator.DesiredAccuracy = 50;
            return await locator.GetPositionAsync(10000);
        }
        public void FindWay()
        {
            if (_shop == null)
                return;
            Uri uri;
            if (Device.OS == TargetPlatform.Android)
            {
                // double.ToString uses the current culture, which may write a comma as the decimal
                // separator; the replacement turns a value such as 55,75 into 55.75 for the URL.
                var slat = _latitude.ToString().Replace(",", ".");
                var slang = _longitude.ToString().Replace(",", ".");

                var tlat = _shop.Latitude.ToString().Replace(",", ".");
                var tlang = _shop.Longitude.ToString().Replace(",", ".");

                // On Android the Google Maps URL takes saddr from the device position and daddr
                // from the shop.
                uri = new Uri(string.Format("http://maps.google.com/maps?saddr={0},{1}&daddr={2},{3}",
                    slat, slang, tlat, tlang));
            }
            else
            {
                var tlat = _shop.Latitude.ToString().Replace(",", ".");
                var tlang = _shop.Longitude.ToString().Replace(",", ".");
                // On other platforms only daddr is given, so no start point is passed.
                uri = new Uri(string.Format("http://maps.apple.com/?daddr={0},{1}",
                   tlat, tlang));
            }



            // The URL is opened inside the app's own MapShopWebPage, reached through
            // ApplicationSetting.GoToPage.
            WelmeTo.Main.ApplicationSetting.GoToPage(new MapShopWebPage(uri));

        }
    }
}
