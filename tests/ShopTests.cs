/*
 * Covers the catalogue, the product card with its favourite toggle and sections, favourites
 * restored after the local database is deleted, the way to a partner's nearest store, and the
 * map's position. Every test starts from a user registered by phone. OpenCard is the shared path
 * from the menu to a loaded product card. Tests that make the server unreachable flip a static
 * flag and reset it in a finally block, so later tests see a working server.
 */
using System.Linq;
using WelmeTo.Pages;
using Xunit;

namespace WelmeTo.Tests
{
    /// <summary>
    /// Catalogue, product card, partners' stores and the map.
    /// </summary>
    public class ShopTests : AppTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own fresh
        /// registration.
        /// </summary>
        public ShopTests()
        {
            RegisterByPhone();
        }

        private void OpenCard()
        {
            Phone.Menu();
            Tap("Каталог");
            WaitFor(() => Phone.Screen().Contains("Блузка шелковая"));
            Tap("Блузка шелковая");
            WaitForPage<CardProductView>();
            // The card's data loads after the page appears. The test waits for IsInitialize before
            // reading it.
            WaitFor(() => ((ViewModels.BaseViewModel)Phone.TopPage.BindingContext).IsInitialize);
        }

        [Fact]
        public void CatalogueOpensAProductCard()
        {
            OpenCard();
            var card = Screen;
            Assert.Contains("3490 руб.", card);
            Assert.Contains("Артикул: BL-2002", card);

            // The last of an odd number of products has a row of its own.
            Phone.Back();
            // Scrolls until the last product comes into view, since it may lie below the first
            // screen.
            WaitFor(() =>
            {
                Phone.Scroll();
                return Phone.Screen().Contains("Шарф вязаный");
            });
            Tap("Шарф вязаный");
            WaitFor(() => Phone.Screen().Contains("Артикул: SH-7007"));
        }

        [Fact]
        public void ProductCardKeepsTheFavouriteAndOpensItsSections()
        {
            OpenCard();

            Tap("В избранное");
            // The button's label switches at once, while the server's Favorites list fills in only
            // later.
            Assert.Contains("[В избранном]", Screen);
            WaitFor(() => ServerUser()["Favorites"].Any());
            Assert.True(App.ProductRepository.HaveThisIdInFavorite(2));

            // Section contents stay hidden until their heading is tapped.
            Assert.DoesNotContain("Шелк 90%", Screen);
            Tap("Состав");
            Assert.Contains("Шелк 90%", Screen);

            Tap("Купить");
            // "Купить" opens the product's store address, which the test phone reports as a toast.
            Assert.True(Toasted("открыт адрес: http://store.example/products/2"));

            // A second tap removes the favourite, switching the label back and emptying the
            // server's list.
            Tap("В избранном");
            Assert.Contains("[В избранное]", Screen);
            WaitFor(() => !ServerUser()["Favorites"].Any());
            Phone.Back();
            Phone.Back();
            WaitForPage<ClientView>();
            Tap("Избранное");
            // The check waits until the view model has left selection mode and its collection is
            // empty, so it does not read a half-loaded screen.
            WaitFor(() => !((ViewModels.ClientViewModel)Phone.TopPage.BindingContext).IsSelectedImages && ((ViewModels.ClientViewModel)Phone.TopPage.BindingContext).CoollectionImage.Count == 0);
            Assert.DoesNotContain("products/2.jpg", Screen);
        }

        [Fact]
        public void FavouritesComeBackFromTheServerAfterTheLocalStoreIsLost()
        {
            OpenCard();
            Tap("В избранное");
            WaitFor(() => ServerUser()["Favorites"].Any());

            // Deleting the database file and restarting removes every local favourite. The tab can
            // then show products/2.jpg only from the server's copy.
            System.IO.File.Delete(System.IO.Path.Combine(Folder, "Documents", "WelmeTo.db"));
            Start();
            Tap("Избранное");
            WaitFor(() => Phone.Screen().Contains("products/2.jpg"));
        }

        [Fact]
        public void TheWayToTheNearestStoreOfAPartner()
        {
            // The flag is reset in finally, so a failed wait cannot leave the server unreachable
            // for later tests.
            Droid.WelmeToService.WelmeToService.Unreachable = true;
            try
            {
                Phone.Menu();
                Tap("Партнеры");
                WaitFor(() => Toasted("Сервер недоступен"));
                // Once the refusal is handled, the "(time)" loading marker must be gone.
                WaitFor(() => !Phone.Screen().Contains("(time)"));
            }
            finally
            {
                Droid.WelmeToService.WelmeToService.Unreachable = false;
            }
            Phone.Back();
            Phone.Menu();
            Tap("Партнеры");
            WaitFor(() => Phone.Screen().Contains("partners/1.png"));
            Tap("partners/1.png");
            WaitForPage<FindStorePage>();

            // No GPS fix within 10 s: the page stops loading and the route waits for a shop.
            Tap("Да");
            WaitForPage<WayToStorePage>();
            // The 15000 limit exceeds the 10 s position timeout.
            WaitFor(() => Toasted("Не удалось определить местоположение"), 15000);
            Assert.DoesNotContain("(time)", Screen);
            // With no shop found, the route button keeps the page in place and raises no error.
            Tap("Проложить маршрут");
            Assert.IsType<WayToStorePage>(Phone.TopPage);
            Assert.Empty(Phone.Errors);
            Phone.Back();

            Tap("Да");
            WaitForPage<WayToStorePage>();
            // Once a position fix arrives, the page finds the nearest store and shows its address
            // and a distance ending in ".2 км".
            Phone.SetPosition(55.788, 37.677);
            WaitFor(() => Phone.Screen().Contains("Проезд:"));
            Assert.Contains("Москва, ул. Русаковская, д. 31", Screen);
            Assert.Contains(".2 км", Screen);

            Tap("Проложить маршрут");
            WaitForPage<MapShopWebPage>();
            WaitFor(() => !Phone.Screen().Contains("(time)"));
            // The route URL uses the phone's position as saddr and the store's coordinates as
            // daddr.
            Assert.Contains("saddr=55.788,37.677&daddr=55.789,37.679", Screen);
        }

        [Fact]
        public void MapShowsMyPosition()
        {
            Phone.Menu();
            Tap("Карта");
            WaitForPage<MapPage>();
            // With no position fix, the map reports the failure instead of raising an error.
            WaitFor(() => Toasted("Не удалось определить местоположение"), 15000);
            Assert.Empty(Phone.Errors);
            Phone.Back();

            Phone.Menu();
            Tap("Карта");
            WaitForPage<MapPage>();
            Phone.SetPosition(55.7, 37.6);
            WaitFor(() => Phone.Screen().Contains("карта: 55.7, 37.6"));

            Phone.Back();
            Phone.WaitIdle();
            // A position set while the map is closed is the one shown when it opens again.
            Phone.SetPosition(55.66, 37.49);
            Phone.Menu();
            Tap("Карта");
            WaitFor(() => Phone.Screen().Contains("карта: 55.66, 37.49"));
            Assert.Empty(Phone.Errors);
        }
    }
}
