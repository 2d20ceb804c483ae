using System.Linq;
using Newtonsoft.Json.Linq;
using WelmeTo.Pages;
using Xunit;

namespace WelmeTo.Tests
{
    /// <summary>
    /// Start, registration, sign-in and the welcome screen (jobs 1–4, 16).
    /// </summary>
    public class SignInTests : AppTest
    {
        [Fact]
        public void StartShowsTheSplashThenRestoresTheSavedSession()
        {
            Assert.IsType<EnterPage>(Phone.TopPage);
            RegisterByPhone("Анна");

            Start(false);
            Phone.WaitIdle();
            var splash = Screen;
            Assert.Contains("Совет:", splash);
            Assert.Contains("%", splash);
            WaitForPage<ClientView>(15000);
            Assert.Contains("Анна", Screen);
        }

        [Fact]
        public void RegistrationMasksThePhoneAndRefusesEmptyFields()
        {
            Tap("Регистрация");
            Assert.True(Toasted("Заполните поля!"));

            Type("Имя", "Анна");
            Type("Номер телефона", "912345678");
            Assert.Contains("<Номер телефона: +7 912 345 67 8>", Screen);
            Tap("Регистрация");
            Assert.IsType<EnterPage>(Phone.TopPage);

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
            Tap("Выслать ещё раз");
            Tap("Ввод");
            WaitFor(() => Toasted("Неверный пароль"));
            Assert.IsType<RegistrationPage>(Phone.TopPage);

            var sms = Phone.Shown.Last(s => s.StartsWith("SMS"));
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
            Assert.True(Phone.Open("https://oauth.vk.com/blank.html#code=nobody"));
            WaitFor(() => Toasted("Не удалось войти через VK"));
            Assert.IsType<EnterPage>(Phone.TopPage);

            Tap("Вконтакте");
            WaitForPage<SotialLoginPage>();
            Phone.Open("https://oauth.vk.com/blank.html#code=anna");
            WaitForPage<ClientView>();
            Assert.Contains("Анна Смирнова", Screen);
            Assert.Equal("VK1001", (string)ServerUser()["SotialId"]);

            Start();
            Assert.IsType<ClientView>(Phone.TopPage);
        }

        [Fact]
        public void FacebookSignInReadsTheProfile()
        {
            Tap("Facebook");
            WaitForPage<SotialLoginPage>();
            Phone.Open("http://www.facebook.com/connect/login_success.html?code=olga&state=1");
            WaitForPage<ClientView>();
            Assert.Contains("Ольга Петрова", Screen);
            Assert.Contains("fb/photo/2001.jpg", Screen);
        }
    }
}
