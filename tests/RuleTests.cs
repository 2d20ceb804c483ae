/*
 * Checks smaller rules directly: the phone field's mask, the scaling of mockup sizes, the tie rule
 * of a vote result, how the local repositories order, update and delete rows, and how the service
 * wrapper reports server refusals. Refusals come through two channels: each method's return value
 * and the ErrorEvent, whose sender is the message text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelmeTo.Pages;
using Xunit;

namespace WelmeTo.Tests
{
    /// <summary>
    /// The rules that the app rests on: the phone mask, the tie rule, the local stores and the
    /// server wrapper's reading of refusals.
    /// </summary>
    public class RuleTests : AppTest
    {
        [Fact]
        public void PhoneMaskKeepsThePrefixAndClearsItOnLeaving()
        {
            // Extra digits are dropped: of "91234567890123" only the first ten are kept, grouped
            // 3-3-2-2 after the prefix as "+7 912 345 67 89".
            Type("Номер телефона", "91234567890123");
            Assert.Contains("<Номер телефона: +7 912 345 67 89>", Screen);
            // Clearing the field keeps the "+7 " prefix rather than emptying it.
            Assert.True(Phone.Clear("Номер телефона"));
            var cleared = Screen;
            Assert.True(cleared.Contains("<Номер телефона: +7 >"), cleared);
            // A bare prefix counts as no number, so registration stays on EnterPage.
            Tap("Регистрация");
            Assert.IsType<EnterPage>(Phone.TopPage);
            Type("Имя", "Анна");
            // Once focus moves to the name field, the lone prefix is removed and the field is
            // empty.
            Assert.Contains("<Номер телефона: >", Screen);
        }

        [Fact]
        public void MockupSizesScaleToTheDisplayWidth()
        {
            // A mockup size of 640 scales to 720 on the test display.
            Assert.Equal(720f, Design.CalculateNewSize(640));
        }

        [Fact]
        public void ATieGoesToTheFirstPhoto()
        {
            // With equal shares, 50 and 50, the first photo wins. It loses only when its share is
            // lower, as with 49 against 51.
            Assert.True(new VotingResult { VotingFirstFoto = 50, VotingSecondFoto = 50 }.IsFirstImageVin);
            Assert.False(new VotingResult { VotingFirstFoto = 49, VotingSecondFoto = 51 }.IsFirstImageVin);
        }

        [Fact]
        public void LocalStoresInsertUpdateAndDeleteByServerId()
        {
            Phone.Invoke(() =>
            {
                var figures = App.FigureRepository;
                figures.SaveItem(new FigureBd { PhotoId = 3, Mark = 10 });
                figures.SaveItem(new FigureBd { PhotoId = 7, Mark = 20 });
                figures.SaveItem(new FigureBd { PhotoId = 5, Mark = 30 });
                // Figures are listed with the highest PhotoId first: saved as 3, 7 and 5, they
                // come back as 7, 5 and 3.
                Assert.Equal(new[] { 7, 5, 3 }, figures.Figures.Select(f => f.PhotoId));
                Assert.Equal(5, figures.GetItem(figures.Figures[1].Id).PhotoId);
                var saved = figures.Figures[0];
                saved.Mark = 99;
                // Saving a row that already has an Id updates it in place and returns that Id, so
                // Count stays 3.
                Assert.Equal(saved.Id, figures.SaveItem(saved));
                Assert.Equal(3, figures.Count);
                Assert.Equal(99, figures.Figures[0].Mark);
                figures.DeleteItemForServerId(5);
                // Deleting a PhotoId that is not stored, here 42, changes nothing and does not
                // throw.
                figures.DeleteItemForServerId(42);
                Assert.Equal(new[] { 7, 3 }, figures.Figures.Select(f => f.PhotoId));

                var products = App.ProductRepository;
                products.SaveItem(new FavoriteProduct { ServerId = 2 });
                // Two saves with the same ServerId are not merged: one delete by that id still
                // leaves a row behind.
                products.SaveItem(new FavoriteProduct { ServerId = 2 });
                Assert.True(products.HaveThisIdInFavorite(2));
                products.DeleteItemFromServerId(2);
                Assert.Equal(1, products.Count);

                App.UserRepository.SaveItem(new User { Name = "Первый" });
                App.UserRepository.SaveItem(new User { Name = "Второй" });
                // The User property gives the first user saved, not the most recent.
                Assert.Equal("Первый", App.UserRepository.User.Name);
            });
        }

        [Fact]
        public async Task ServerRefusalsRaiseErrorsAndGiveEachMethodsFailureValue()
        {
            var errors = new List<string>();
            var service = SettingProject.Service;
            // The sender string is collected under a lock, since the event may be raised off the
            // test thread.
            service.ErrorEvent += (sender, e) =>
            {
                lock (errors)
                    errors.Add((string)sender);
            };

            // Each call is refused and returns its own failure value: null, a message, Success
            // false, null, an empty string, false, null, and true for AddNewPublication. Together
            // they raise seven errors.
            Assert.Null(service.GetUserProfile("unknown"));
            Assert.Equal("Пользователь не найден", service.AddNewDevice("unknown"));
            Assert.False(service.SetUserProfile("unknown", "", "", System.DateTime.Now, "", "", "", "").Success);
            Assert.Null(service.Registration("123", "Анна"));
            Assert.Equal("", await service.AuthorizeWithPhone("9123456789", "0000"));
            Assert.False(service.AuthorizeWithGuid("unknown"));
            Assert.Null(service.GetProductCartByProductId("unknown", 2));
            Assert.True(service.AddNewPublication(null, 5, "VK"));
            WaitFor(() => { lock (errors) return errors.Count == 7; });

            // AddNewVote returns false, but the count checked after WaitIdle shows it raised no
            // eighth error.
            Assert.False(service.AddNewVote(1, 2, true, false));
            Phone.WaitIdle();
            lock (errors)
            {
                Assert.Equal(7, errors.Count);
                // One of the seven messages is the rule that a phone number must have ten digits.
                Assert.Contains("Номер телефона должен состоять из 10 цифр", errors);
            }
        }
    }
}
