/*
 * Builds the application at startup. The constructor stores itself in SettingProject, sets the
 * master-detail root page, resolves the device and toast services, routes service errors to
 * toasts, creates three repositories and then opens the start page. The lifecycle overrides are
 * empty.
 */
using System;
using Xamarin.Forms;
using WelmeTo.Pages;
using WelmeTo.Main;
using Xamarin.Forms.Xaml;

namespace WelmeTo
{
    public class App : Application
    {
        #region Обїклти бази даних на клієнті
        /// <summary>
        /// Static so any page can reach these without holding the App. They stay null until the
        /// constructor assigns them.
        /// </summary>
        public static UserRepository UserRepository;
        public static FigureRepository FigureRepository;
        public static ProductRepository ProductRepository;
        #endregion

        public App()
        {
            //Збереження objectMain
            WelmeTo.SettingProject.MainApp = this;

            //Встановлення панелі
            MainPage = new WelmeTo.Main.MasterDetailPage();
                        
            #region Ініціалізація обїкту пристрою та токена встановлення з'єднання з додатком
            WelmeTo.SettingProject.Device = XLabs.Ioc.Resolver.Resolve<XLabs.Platform.Device.IDevice>();
            WelmeTo.SettingProject.Notificator = Xamarin.Forms.DependencyService.Get<Toasts.Forms.Plugin.Abstractions.IToastNotificator>();
            // Every error event raised by the shared service ends up as an info toast via
            // service_ErrorEvent.
            SettingProject.Service.ErrorEvent += new EventHandler(service_ErrorEvent);
            #endregion

            // Each repository is given its own database file name.
            FigureRepository = new FigureRepository("Figure.db");
            UserRepository = new UserRepository("User.db");
            ProductRepository = new ProductRepository("WelmeTo.db");
            UserInformation.Sotial = new SotialWork();

            //Первый запуск программы
            ApplicationSetting.GoToPage(new StartPage());

            //Нужно, что бы включить NavigationPage
            NavigationPage.SetHasNavigationBar(this, false);

        }
        void service_ErrorEvent(object sender, EventArgs e)
        {
            // The message comes from sender.ToString(), not from the EventArgs, so a null sender
            // would throw here.
            WelmeTo.SettingProject.CreateToast(sender.ToString(), Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Info);
        }
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
