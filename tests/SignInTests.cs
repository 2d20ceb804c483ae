/*
 * Tests startup, registration with a one-time password, the welcome screen, and sign-in through VK
 * and Facebook. Registration tests type into the masked phone field and wait for RegistrationPage.
 * Social tests open the provider's redirect URL on SotialLoginPage and check where the app lands.
 * Two tests reach into the service: one sets its static Unreachable flag, the other holds its
 * private static _sync lock through reflection.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelmeTo.Pages;
using Xunit;

namespace WelmeTo.Tests
{
    /// <summary>
    /// Start, registration, sign-in and the welcome screen.
    /// </summary>
    public class SignInTests : AppTest
    {
        [Fact]
        public void StartShowsTheSplashThenRestoresTheSavedSession()
        {
            // A fresh install opens on EnterPage.
            Assert.IsType<EnterPage>(Phone.TopPage);
            RegisterByPhone("Анна");

            // The server is busy for 10 s, so the sign-in outlasts the 5.5 s splash.
            var sync = typeof(Droid.WelmeToService.WelmeToService).GetField("_sync", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var busy = new ManualResetEventSlim();
            // A background task takes the service lock and holds it for 10 s.
            Task.Run(() =>
            {
                lock (sync)
                {
                    busy.Set();
                    Thread.Sleep(10000);
                }
            });
            // Start runs only once the task holds the lock, so the restored sign-in is sure to
            // block behind it.
            busy.Wait();
            Start(false);
            Phone.WaitIdle();
            var splash = Screen;
            Assert.Contains("Совет:", splash);
            Assert.Contains("%", splash);
            WaitFor(() => Phone.Screen().Contains("100%"));
            // The splash reaches 100% yet the app stays on StartPage until the sign-in finishes.
            Assert.IsType<StartPage>(Phone.TopPage);
            // The 15000 limit covers the 10 s the lock is held.
            WaitForPage<ClientView>(15000);
            Assert.Contains("Анна", Screen);
        }

        [Fact]
        public void RegistrationMasksThePhoneAndRefusesEmptyFields()
        {
            Tap("Регистрация");
            // With both fields empty, registration is refused with a toast.
            Assert.True(Toasted("Заполните поля!"));

            Type("Имя", "Анна");
            // Nine digits give a partial mask, and registration stays on EnterPage.
            Type("Номер телефона", "912345678");
            Assert.Contains("<Номер телефона: +7 912 345 67 8>", Screen);
            Tap("Регистрация");
            Assert.IsType<EnterPage>(Phone.TopPage);

            // One more digit completes the ten-digit number, so registration goes on to the
            // password page.
            Type("Номер телефона", "9");
            Tap("Регистрация");
            WaitForPage<RegistrationPage>();
            Assert.Contains("На номер +7 912 345 67 89 был выслан одноразовый пароль:", Screen);
        }

        [Fact]
        public void SignInTakesOnlyTheLastPasswordSent()
        {
            Type("Имя", "Анна");
            Type("Номер телефона", "9123456789");
            Tap("Регистрация");
            WaitForPage<RegistrationPage>();
            Droid.WelmeToService.WelmeToService.Unreachable = true;
            try
            {
                // A first attempt while the server is unreachable must fail cleanly, with a toast
                // and no loading marker left.
                Tap("Ввод");
                WaitFor(() => Toasted("Сервер недоступен"));
                WaitFor(() => !Phone.Screen().Contains("(time)"));
            }
            finally
            {
                Droid.WelmeToService.WelmeToService.Unreachable = false;
            }

            // After a new password is sent, the code already in the field is rejected as wrong.
            Tap("Выслать ещё раз");
            Tap("Ввод");
            WaitFor(() => Toasted("Неверный пароль"));
            Assert.IsType<RegistrationPage>(Phone.TopPage);

            // The newest SMS shown ends with the current four-character code.
            var sms = Phone.Shown.Last(s => s.StartsWith("SMS"));
            // The field is cleared first, so only the new code is entered.
            Phone.Clear("Ввести пароль");
            Type("Ввести пароль", sms.Substring(sms.Length - 4));
            Tap("Ввод");
            WaitFor(() => Phone.Screen().Contains("Приветствуем в"));
        }

        [Fact]
        public void WelcomeScreenLeadsToTheOffersOptInAndHome()
        {
            Type("Имя", "Анна");
            Type("Номер телефона", "9123456789");
            Tap("Регистрация");
            WaitForPage<RegistrationPage>();
            Tap("Ввод");
            WaitFor(() => Phone.Screen().Contains("Приветствуем в"));
            Tap("Начать");
            WaitForPage<OptionPushPage>();
            Tap("Да");
            WaitForPage<ClientView>();
            Assert.True((bool)ServerUser()["Followed"]);
        }

        [Fact]
        public void VkSignInEndsOnHomeAndIsKeptAcrossARestart()
        {
            Tap("Вконтакте");
            WaitForPage<SotialLoginPage>();
            // A denied VK login returns to EnterPage with no loading marker left.
            Assert.True(Phone.Open("https://oauth.vk.com/blank.html#error=access_denied&error_reason=user_denied"));
            WaitForPage<EnterPage>();
            Assert.DoesNotContain("(time)", Screen);

            Tap("Вконтакте");
            WaitForPage<SotialLoginPage>();
            Assert.True(Phone.Open("https://oauth.vk.com/blank.html#code=nobody"));
            WaitFor(() => Toasted("Не удалось войти через VK"));
            Phone.WaitIdle();
            // An unknown code gives exactly one failure toast, even after the app goes idle.
            Assert.Single(Phone.Shown, s => s.Contains("Не удалось войти через VK"));
            Assert.IsType<EnterPage>(Phone.TopPage);

            Tap("Вконтакте");
            WaitForPage<SotialLoginPage>();
            Phone.Open("https://oauth.vk.com/blank.html#code=anna");
            WaitForPage<ClientView>();
            Assert.Contains("Анна Смирнова", Screen);
            // The server records the user's VK id as SotialId.
            Assert.Equal("VK1001", (string)ServerUser()["SotialId"]);

            Start();
            // After a restart the saved session opens home directly.
            Assert.IsType<ClientView>(Phone.TopPage);
        }

        [Fact]
        public void FacebookSignInReadsTheProfile()
        {
            Tap("Facebook");
            WaitForPage<SotialLoginPage>();
            // The redirect carries the access token in its fragment. The app reads the Facebook
            // profile's name and photo from it.
            Phone.Open("http://www.facebook.com/connect/login_success.html?code=olga#access_token=t2001&expires_in=5183999");
            WaitForPage<ClientView>();
            Assert.Contains("Ольга Петрова", Screen);
            Assert.Contains("fb/photo/2001.jpg", Screen);
        }
    }
}
