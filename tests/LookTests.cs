/*
 * Drives the app through its look flows: sending two photos for a vote, reading the result and
 * saving the winning look, showing saved looks and favourites on home, deleting selected looks,
 * opening and publishing a saved look, and rating other users' pairs. Each test acts through taps
 * and waits, then checks the screen text and the server state (ServerUser, ServerState) or the
 * local repositories. SendTwoPhotos starts from a registered user on home. SignInWithSavedLooks
 * first seeds a VK user on the server with one pair and two figures, then signs in through the VK
 * redirect.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using WelmeTo.Pages;
using Xunit;

namespace WelmeTo.Tests
{
    /// <summary>
    /// Looks: home, voting, the result, saved looks, publishing and rating others.
    /// </summary>
    public class LookTests : AppTest
    {
        /// <summary>
        /// Both photos are chosen, one from the gallery and one from the camera, and sent.
        /// </summary>
        private void SendTwoPhotos()
        {
            Tap("camera");
            WaitForPage<TwoPhotoView>();
            // Waits for the view model to finish initialising, so the taps below act on a loaded
            // page.
            WaitFor(() => ((ViewModels.BaseViewModel)Phone.TopPage.BindingContext).IsInitialize);
            // Tapping start before any photo is picked must not begin the countdown: no seconds
            // counter may appear.
            Tap("Начать голосование");
            Assert.DoesNotContain("сек.", Screen);
            Tap("photo_c", 1);
            Assert.True(Phone.Answer("Из галерии"));
            // The photo is handed over only once the app is really waiting for a gallery result;
            // giving it earlier would have nothing to receive it.
            WaitFor(() => Phone.IsWaitingFor("gallery"));
            Phone.Give("gallery", Photo("left.jpg"));
            // Lets the app finish taking in the first photo before the slot is tapped again for
            // the camera path.
            Phone.WaitIdle();
            Tap("photo_c", 1);
            Assert.True(Phone.Answer("Сделать фото"));
            WaitFor(() => Phone.IsWaitingFor("camera"));
            Phone.Give("camera", Photo("right.jpg", 0xFF3366CC));
            Phone.WaitIdle();
            // With both photos set, this tap starts the vote. The callers then expect the seconds
            // countdown.
            Tap("Начать голосование");
        }

        [Fact]
        public void VotingShowsTheResultOfTheVotesAndSavesTheBestLook()
        {
            RegisterByPhone();
            SendTwoPhotos();
            // A countdown of the form "N сек." shows that voting has started.
            WaitFor(() => System.Text.RegularExpressions.Regex.IsMatch(Phone.Screen(), "[0-9]+ сек."));
            // The vote below needs a pair on the server to attach to, so the test waits until the
            // server has at least one.
            WaitFor(() => ServerPairs() > 0);
            var voter = OtherUser("9000000002", "Борис");
            // This single vote from another user decides the outcome: the result shows 0 % and 100
            // %, and the second photo, photos/2.jpg, becomes the best look.
            Server.addNewVote(voter, 1, 2, false, true);

            // The result page appears only after voting ends, so this wait is given an explicit
            // limit of 50000.
            WaitForPage<VoitingResultPage>(50000);
            var result = Screen;
            Assert.Contains("0 %", result);
            Assert.Contains("100 %", result);
            Tap("Далее");
            WaitForPage<SelectedFotoPage>();
            // The leading slash is trimmed so the URI path compares equal to the relative
            // "photos/2.jpg".
            Assert.Equal("photos/2.jpg", UserInformation.BestPhoto.AbsolutePath.TrimStart('/'));
            // Keeps scrolling until the offer text is on screen. Because of the &&, the screen is
            // read only after a scroll that returned true.
            WaitFor(() => Phone.Scroll() && Phone.Screen().Contains("Скидка 20% на летние платья"));

            Tap("Сохранить");
            WaitForPage<ClientView>();
            Assert.Contains("(photos/2.jpg)", Screen);
            // Saving stores the look on the server with the winning share, 100, as the first
            // figure's Vote.
            Assert.Equal(100, (int)ServerUser()["Figures"][0]["Vote"]);
        }

        private int ServerPairs()
        {
            // The number of entries in the server state's Pairs array. The voting test polls it
            // until it is above zero.
            return ServerState()["Pairs"].Count();
        }

        /// <summary>
        /// A user signed in with VK whose saved looks come from the server.
        /// </summary>
        private void SignInWithSavedLooks()
        {
            // Registers the VK user straight on the server and takes the Guid from the first Data
            // entry of the JSON reply.
            var guid = (string)JObject.Parse(Server.registerNewUserByNetwork("VK1001", "Анна"))["Data"][0]["Guid"];
            // The same base64 image fills both photos of the seeded pair.
            var photo = System.Convert.ToBase64String(System.IO.File.ReadAllBytes(Photo("look.jpg")));
            Server.addNewPhotos(guid, photo, photo, null, "pair");
            // Two figures are seeded so home lists two looks, photos/1.jpg and photos/2.jpg.
            Server.addNewFigure(guid, null, 1, 70);
            Server.addNewFigure(guid, null, 2, 30);
            Tap("Вконтакте");
            WaitForPage<SotialLoginPage>();
            // Opening the VK blank redirect with a code completes the login that the page started.
            Phone.Open("https://oauth.vk.com/blank.html#code=anna");
            WaitForPage<ClientView>();
            // Home is ready only once the seeded looks have loaded, not just when the page
            // appears.
            WaitFor(() => Phone.Screen().Contains("photos/1.jpg"));
        }

        [Fact]
        public void HomeShowsTheUserTheLooksWithMarksAndTheFavourites()
        {
            SignInWithSavedLooks();
            var home = Screen;
            Assert.Contains("Анна Смирнова", home);
            Assert.Contains("(vk/photo/1001.jpg)", home);
            Assert.Contains("(photos/2.jpg)", home);
            // Each of the two seeded looks carries one heart_100.png mark, counted line by line.
            Assert.Equal(2, home.Split('\n').Count(l => l.Contains("heart_100.png")));

            // The favourite is added on the server and in the local repository, so the tab has a
            // product to show.
            Server.addProductToFavorites(UserInformation.UserGuid, 3);
            App.ProductRepository.SaveItem(new FavoriteProduct { ServerId = 3, ImageSourceUrl = SettingProject.ServerAddress + "products/3.jpg" });
            Tap("Избранное");
            WaitFor(() => Phone.Screen().Contains("products/3.jpg"));
            // The favourites tab replaces the looks: photos/1.jpg is no longer on screen.
            Assert.DoesNotContain("photos/1.jpg", Screen);
        }

        [Fact]
        public void SelectedLooksAreDeleted()
        {
            SignInWithSavedLooks();
            // Selecting the look at index 1 picks photos/2.jpg, which brings up the delete action.
            Tap("select.png", 1);
            Assert.Contains("Удалить выбранные", Screen);
            Tap("Удалить выбранные");
            WaitFor(() => !Phone.Screen().Contains("photos/2.jpg"));
            Assert.Contains("photos/1.jpg", Screen);
            // The delete also reaches the server, where one figure is left, and the local
            // repository matches it.
            WaitFor(() => ServerUser()["Figures"].Count() == 1);
            Assert.Equal(1, App.FigureRepository.Count);
        }

        [Fact]
        public void ASavedLookOpensAndIsPublishedOnTheWall()
        {
            SignInWithSavedLooks();
            // The main thread is busy while the look opens, so its offers come before its first
            // layout.
            Phone.Post(() =>
            {
                Phone.Tap("photos/1.jpg");
                System.Threading.Thread.Sleep(1000);
            });
            WaitForPage<SelectedFotoPage>();
            // A look opened from the saved list has no Save button, unlike the one reached after
            // voting.
            Assert.DoesNotContain("Сохранить", Screen);

            // The look appears again after a product card.
            WaitFor(() => Phone.Scroll() && Phone.Screen().Contains("Скидка 20% на летние платья"));
            Tap("2390");
            WaitForPage<CardProductView>();
            Phone.Back();
            WaitForPage<SelectedFotoPage>();
            // After returning from the product card, the offer appears exactly once, so returning
            // adds no second copy.
            Assert.Single(Screen.Split('\n'), l => l.Contains("Скидка 20% на летние платья"));
            // Opening the card and going back must report no errors on the phone.
            Assert.Empty(Phone.Errors);

            Tap("share");
            Tap("ВКОНТАКТЕ");
            WaitFor(() => Toasted("Образ опубликован"));
            // The list is locked while it is searched, so no thread holding the same lock can
            // change it during the check.
            lock (SignIn.Posts)
            {
                // The post is tied to the VK id 1001 and ends with the published photo's URL.
                Assert.Contains(SignIn.Posts, p => p.StartsWith("VK 1001:") && p.EndsWith("photos/1.jpg"));
            }
        }

        [Fact]
        public void OtherUsersLooksAreRatedAndComplainedAbout()
        {
            // Two pairs from other users are seeded before sign-in. Each array holds the ids of
            // the pair's two photos.
            var first = OtherUsersPair("9000000001");
            var second = OtherUsersPair("9000000003");
            RegisterByPhone();
            Phone.Menu();
            Tap("Оценить");
            WaitFor(() => Phone.Screen().Contains("photos/" + first[1] + ".jpg"));

            // Tapping "Следующий" shows the first pair's other photo.
            Tap("Следующий");
            Assert.Contains("photos/" + first[0] + ".jpg", Screen);
            // Picking the second photo and going on records a vote: the server then gives that
            // photo 100 percent.
            Tap("photos/" + first[1] + ".jpg");
            Tap("Следующий");
            WaitFor(() => Phone.Screen().Contains("photos/" + second[0] + ".jpg"));
            var result = JObject.Parse(Server.getVotingResultByPhotoId(first[0], first[1]))["Data"][0];
            Assert.Equal(100, (int)result["SecondPhotoPercent"]);

            // A complaint on the second pair ends the queue, so the page reports there is nothing
            // left to rate and returns home.
            Tap("Пожаловаться");
            WaitFor(() => Toasted("Жалоба отправлена"));
            WaitFor(() => Toasted("Нет новых образов для оценки"));
            WaitForPage<ClientView>();
        }
    }
}
