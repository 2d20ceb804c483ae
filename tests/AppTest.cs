using System;
using System.IO;
using System.Reflection;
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
        /// Starts (or restarts) the app on the same data folder and waits for the splash to end.
        /// </summary>
        protected void Start()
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
            Assert.True(Phone.WaitFor(() => !(Phone.TopPage is Pages.StartPage), 15000));
        }

        protected string Screen => Phone.Screen();

        protected void WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            Assert.True(Phone.WaitFor(condition, timeoutMs), Phone.Screen());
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
