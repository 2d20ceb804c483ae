/*
 * Shows a map with the user's location under an action bar that has a back command, and recenters
 * the map once the device reports a position. The constructor starts the position request before
 * the map exists. The request reads the map only after its await has completed.
 */
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Geolocator.Plugin;

namespace WelmeTo.Pages
{
    public class MapPage : BasePage
    {
        private Map _mainMap;
        private Geocoder _geoCoder;
        
        public MapPage() : base(true)
        {
            Rl.Children.Add(new ActionBar { IsBackCommand = true }, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(60));

            _geoCoder = new Geocoder();
            GetLoc();

            // The 0,0 center is only a starting value. GetLoc moves the region when a position
            // comes back.
            _mainMap = new Map(MapSpan.FromCenterAndRadius(new Position(0, 0), Distance.FromMiles(0.3)))
            {
                IsShowingUser = true,
                HeightRequest = 100,
                WidthRequest = 960,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var stackLayout = new StackLayout {Spacing = 0};
            stackLayout.Children.Add(_mainMap);

            Rl.Children.Add(stackLayout, Constraint.Constant(0), Constraint.Constant(60), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - 60));
           
            Content = Rl;
        }

        /// <summary>
        /// An exception from the locator, such as a timeout or denied permission, is caught here,
        /// because this method is async void; the map then stays where it is.
        /// </summary>
        public async void GetLoc()
        {
            var locator = CrossGeolocator.Current;
            // Asks the plugin for an accuracy of 50 and waits at most 10000 ms, that is 10
            // seconds, for a fix.
            locator.DesiredAccuracy = 50;
            // Declared outside the try so it can still be read after the catch, which returns on
            // failure.
            Geolocator.Plugin.Abstractions.Position position;
            try
            {
                position = await locator.GetPositionAsync(timeoutMilliseconds: 10000);
            }
            catch (System.Exception)
            {
                SettingProject.CreateToast("Ошибка", "Не удалось определить местоположение", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                return;
            }
            // Keeps the same 0.3-mile radius as the starting span and changes only the center.
            _mainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMiles(0.3)));
        }
    }
}
