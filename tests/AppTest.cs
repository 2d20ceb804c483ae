using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SocialNetworks;
using Stubs;
using WelmeTo;
using WelmeTo.Main;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelmeTo.Tests
{
    /// <summary>
    /// Starts the app as the start does: a fresh data folder, the sign-in stand-in, the settings
    /// pointed at this machine, and MainActivity launched on the phone stand-in.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "welmeto-test-" + Guid.NewGuid().ToString("N"));
        protected readonly SignInServer SignIn = SignInServer.Start();
        protected Phone Phone;

        protected AppTest()
        {
            Start();
        }

        /// <summary>
        /// The server stand-in that the app talks to, for what other users do and for what the server
        /// now holds.
        /// </summary>
        protected Droid.WelmeToService.WelmeToService Server { get; } = new Droid.WelmeToService.WelmeToService();

        /// <summary>
        /// Starts (or restarts) the app on the same data folder and waits for the splash to end.
        /// </summary>
        protected void Start(bool waitForSplash = true)
        {
            foreach (var type in new[] { typeof(UserInformation), typeof(SettingProject), typeof(ApplicationSetting), typeof(App), typeof(ForPublishSotial), typeof(Droid.GcmService) })
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsInitOnly && !field.IsLiteral)
                        field.SetValue(null, null);
                }
            }
            SettingProject.ServerAddress = SignIn.BaseAddress;
            SettingProject.VkOAuthAddress = SignIn.BaseAddress + "vk/oauth/";
            SettingProject.VkApiAddress = SignIn.BaseAddress + "vk/method/";
            SettingProject.FacebookApiAddress = SignIn.BaseAddress + "fb/";
            Phone = new Phone(Folder);
            Phone.Launch(typeof(Droid.MainActivity).Assembly);
            if (waitForSplash)
                WaitFor(() => !(Phone.TopPage is Pages.StartPage), 15000);
        }

        /// <summary>
        /// A new user registers with name and phone and goes through the welcome screen to home.
        /// </summary>
        protected void RegisterByPhone(string name = "Анна", string phone = "9123456789")
        {
            Type("Имя", name);
            Type("Номер телефона", phone);
            Tap("Регистрация");
            WaitForPage<Pages.RegistrationPage>();
            Tap("Ввод");
            WaitFor(() => Phone.Screen().Contains("Начать"));
            Tap("Начать");
            WaitForPage<Pages.OptionPushPage>();
            Tap("Нет");
            WaitForPage<Pages.ClientView>();
        }

        /// <summary>
        /// Another user, on another phone, has sent two photos to the vote; their ids.
        /// </summary>
        protected int[] OtherUsersPair(string phone = "9000000001")
        {
            var guid = OtherUser(phone, "Вера");
            var photo = Convert.ToBase64String(File.ReadAllBytes(Photo("other.jpg")));
            var data = JObject.Parse(Server.addNewPhotos(guid, photo, photo, null, Guid.NewGuid().ToString()))["Data"];
            return new[] { (int)data[0]["Id"], (int)data[1]["Id"] };
        }

        /// <summary>
        /// Another user, on another phone, registered and signed in with phone and password; the
        /// user's guid.
        /// </summary>
        protected string OtherUser(string phone, string name)
        {
            var password = (string)JObject.Parse(Server.registerNewUser(phone, name))["Data"][0]["Password"];
            return (string)JObject.Parse(Server.authorizeWithPhone(phone, password))["Data"][0]["Guid"];
        }

        /// <summary>
        /// A small JPEG photo in the test's folder.
        /// </summary>
        protected string Photo(string name, uint color = 0xFFCC3366)
        {
            var path = Path.Combine(Folder, name);
            using (var bitmap = new SKBitmap(64, 48))
            {
                bitmap.Erase(new SKColor(color));
                File.WriteAllBytes(path, SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray());
            }
            return path;
        }

        /// <summary>
        /// The current user as the server knows it.
        /// </summary>
        protected JObject ServerUser()
        {
            return (JObject)ServerState()["Users"].First(u => (string)u["Guid"] == UserInformation.UserGuid);
        }

        /// <summary>
        /// The server's state file; read again while the server is writing it.
        /// </summary>
        protected JObject ServerState()
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    return JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Documents", "WelmeToServer.json")));
                }
                catch (Exception) when (i < 20)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        protected bool Toasted(string text)
        {
            return Phone.Shown.Any(s => s.Contains(text));
        }

        protected string Screen => Phone.Screen();

        protected void WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            Assert.True(Phone.WaitFor(() =>
            {
                try
                {
                    return condition();
                }
                catch (Exception)
                {
                    return false;
                }
            }, timeoutMs), Phone.Screen());
        }

        protected void WaitForPage<T>(int timeoutMs = 10000)
        {
            WaitFor(() => Phone.TopPage is T, timeoutMs);
        }

        protected void Tap(string text, int index = 1)
        {
            Assert.True(Phone.Tap(text, index), "no " + text + " on\n" + Phone.Screen());
            Phone.WaitIdle();
        }

        protected void Type(string entry, string text)
        {
            Assert.True(Phone.Type(entry, text), "no entry " + entry + " on\n" + Phone.Screen());
            Phone.WaitIdle();
        }

        public void Dispose()
        {
            Phone.WaitIdle();
            SignIn.Dispose();
        }
    }
}
