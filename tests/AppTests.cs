using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using WelmeTo.Pages;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;

namespace WelmeTo.Tests
{
    /// <summary>
    /// Profile, push, menus, about, server errors and the platform services.
    /// </summary>
    public class AppTests : AppTest
    {
        [Fact]
        public void ProfileIsEditedAndSaved()
        {
            RegisterByPhone();
            Phone.Menu();
            Tap("Профиль");
            WaitForPage<ProfileView>();
            // Values are entered only after the view model reports IsInitialize; the base WaitFor
            // counts an exception, such as a BindingContext that is not yet set, as not ready.
            WaitFor(() => ((ViewModels.BaseViewModel)Phone.TopPage.BindingContext).IsInitialize);
            Type("Email", "anna@example.com");
            Tap("ye_ico_clothes");
            // The clothes icon leads to size pickers whose choices 46 and M are checked on the
            // server below as ClosesSize and PantsSize.
            Assert.True(Phone.Pick(null, "46"));
            Assert.True(Phone.Pick("Бельё", "M"));
            // The date is entered day first, so 01.05.1990 is expected back as 1 May 1990.
            Assert.True(Phone.Pick("дата", "01.05.1990"));
            Tap("plus_image");
            Phone.Give("gallery", Photo("avatar.jpg"));
            WaitFor(() => File.Exists(Path.Combine(Folder, "Documents", "server", "avatars", UserInformation.UserGuid + ".jpg")));

            Tap("Сохранить");
            WaitForPage<ClientView>();
            Assert.Contains("avatar.jpg", Screen);
            // The server record is polled until the email appears, because saving reaches the
            // server state file asynchronously; the other fields are read only after that.
            WaitFor(() => (string)ServerUser()["Email"] == "anna@example.com");
            var user = ServerUser();
            Assert.Equal("46", (string)user["ClosesSize"]);
            Assert.Equal("M", (string)user["PantsSize"]);
            Assert.Equal(new DateTime(1990, 5, 1), (DateTime)user["Birthday"]);
        }

        [Fact]
        public void PushRegistersTheDeviceAndShowsANotification()
        {
            RegisterByPhone();
            // The app is restarted on the same data folder, and the device registration is
            // expected on the server after this second start.
            Start();
            WaitFor(() => ServerUser()["Devices"].Any());
            Assert.Equal("Android", (string)ServerUser()["Devices"][0]["Platform"]);

            Assert.True(Phone.Push("Новое предложение", "Скидка 10%"));
            // A notification is listed as title and text joined by a colon and a space.
            WaitFor(() => Phone.Notifications.Contains("Новое предложение: Скидка 10%"));
        }

        [Fact]
        public void SideMenuAndPanelMenuNavigateAndBackReturns()
        {
            RegisterByPhone();
            Phone.Menu();
            Assert.IsType<MenuView>(Phone.TopPage);
            Tap("Партнеры");
            WaitForPage<PartnerPage>();
            WaitFor(() => !Phone.Screen().Contains("(time)"));

            // The bracketed entry appears only after the panel menu button is tapped, which shows
            // that the panel opens on tap.
            Assert.DoesNotContain("[Оценить]", Screen);
            Tap("menu");
            Assert.Contains("[Оценить]", Screen);
            Tap("О приложении");
            WaitForPage<AboutApplicationPage>();

            // Back from About lands on the partners page, not home, so About was pushed over it.
            Phone.Back();
            WaitForPage<PartnerPage>();
            WaitFor(() => !Phone.Screen().Contains("(time)"));
            Tap("back");
            WaitForPage<ClientView>();
        }

        [Fact]
        public void AboutShowsThePrivacyPolicy()
        {
            RegisterByPhone();
            Phone.Menu();
            Tap("О приложении");
            WaitForPage<AboutApplicationPage>();
            Assert.Contains("веб: Политика конфиденциальности Добро пожаловать в Look&Like", Screen);
        }

        [Fact]
        public void ServerRefusalsAreShownAsToasts()
        {
            RegisterByPhone();
            Phone.Menu();
            Tap("Оценить");
            // Only one user exists, so there is nothing to rate; the refusal shows as a toast and
            // the app returns to home.
            WaitFor(() => Toasted("Нет новых образов для оценки"));
            WaitForPage<ClientView>();
        }

        [Fact]
        public async Task QrScanningAndPhotoResizeServicesWork()
        {
            var qr = Path.Combine(Folder, "qr.png");
            // The 200 by 200 QR matrix is copied into the bitmap pixel by pixel as black and
            // white.
            var matrix = new MultiFormatWriter().encode("shop:7", BarcodeFormat.QR_CODE, 200, 200);
            using (var bitmap = new SKBitmap(200, 200))
            {
                for (var x = 0; x < 200; x++)
                    for (var y = 0; y < 200; y++)
                        bitmap.SetPixel(x, y, matrix[x, y] ? SKColors.Black : SKColors.White);
                File.WriteAllBytes(qr, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
            Assert.NotNull(XLabs.Ioc.Resolver.Resolve<XLabs.Serialization.IJsonSerializer>());

            // ScanAsync runs on another task because it waits until the phone is given a file;
            // IsWaitingFor ensures the request is pending before the file is given.
            var scan = Task.Run(() => DependencyService.Get<IQrCodeScanningService>().ScanAsync());
            WaitFor(() => Phone.IsWaitingFor("qr"));
            Phone.Give("qr", qr);
            Assert.Equal("shop:7", await scan);

            var photo = File.ReadAllBytes(Photo("big.jpg"));
            // Photo makes a 64 by 48 image, so the width stays 64 after resizing while the byte
            // count must still drop.
            var resized = DependencyService.Get<IResizeImage>().Resize(photo);
            Assert.True(resized.Length < photo.Length);
            using (var bitmap = SKBitmap.Decode(resized))
            {
                Assert.Equal(64, bitmap.Width);
            }
        }
    }
}
