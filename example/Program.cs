using System;
using System.IO;
using System.Reflection;
using SocialNetworks;
using Stubs;

namespace Example
{
    /// <summary>
    /// The start: does the host's part as Android would. It starts the phone and the sign-in
    /// stand-in, points the app's server and social-network settings at this machine, launches the
    /// launcher activity and hands the console to the person.
    /// Usage: dotnet run --project example [DATA_FOLDER [SERVER_FOLDER]]; phones started with other
    /// data folders and the same server folder are other users of one server.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "welmeto-phone");
            WelmeTo.Droid.WelmeToService.WelmeToService.StateFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "welmeto-server"));
            using (var signIn = SignInServer.Start())
            {
                WelmeTo.SettingProject.ServerAddress = signIn.BaseAddress;
                WelmeTo.SettingProject.VkOAuthAddress = signIn.BaseAddress + "vk/oauth/";
                WelmeTo.SettingProject.VkApiAddress = signIn.BaseAddress + "vk/method/";
                WelmeTo.SettingProject.FacebookApiAddress = signIn.BaseAddress + "fb/";
                var phone = new Phone(dataFolder);
                phone.Launch(Assembly.Load("WelmeToDroid"));
                phone.RunConsole(Console.In, Console.Out);
            }
        }
    }
}
