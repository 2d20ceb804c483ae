using System;
using WelmeTo.Main;
using Toasts.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace WelmeTo
{
    /// <summary>
    /// Общие настройки и объекты проекта
    /// </summary>
    public static class SettingProject
    {
        /// <summary>
        /// Адрес сервера, к которому сервер отдаёт относительные пути фотографий
        /// </summary>
        public static string ServerAddress = "http://203.0.113.10/";

        /// <summary>
        /// Адреса API социальных сетей, через которые идёт вход и публикация
        /// </summary>
        public static string VkOAuthAddress = "https://oauth.vk.com/";
        public static string VkApiAddress = "https://api.vk.com/method/";
        public static string FacebookApiAddress = "https://graph.facebook.com/";

        private static WorkWithWelmeToService _service;

        public static App MainApp;
        public static XLabs.Platform.Device.IDevice Device;
        public static IToastNotificator Notificator;

        /// <summary>
        /// Created on first use, so it exists before App subscribes to its ErrorEvent.
        /// </summary>
        public static WorkWithWelmeToService Service => _service ?? (_service = new WorkWithWelmeToService());

        /// <summary>
        /// The navigation stack that every page navigates through.
        /// </summary>
        public static NavigationPage PMain;
        public static Page CurrentPage;

        #region Фотографии для голосования
        public static ImageSource Foto1;
        public static ImageSource Foto2;
        public static bool IsFirstImageTap;

        public static string ImageToBase64(bool first)
        {
            var foto = (first ? Foto1 : Foto2) as FileImageSource;
            return ApplicationSetting.ImageToBase64(foto?.File);
        }

        public static void RemovePhotoInformation()
        {
            Foto1 = null;
            Foto2 = null;
        }
        #endregion

        public static void ClearToolBar()
        {
            CurrentPage?.ToolbarItems.Clear();
        }

        #region Уведомления
        public static void CreateToast(string message)
        {
            CreateToast(message, ToastNotificationType.Info);
        }

        public static void CreateToast(string message, ToastNotificationType type)
        {
            CreateToast(null, message, type);
        }

        public static void CreateToast(string title, string message, ToastNotificationType type)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Notificator?.Notify(type, title, message, TimeSpan.FromSeconds(3)));
        }
        #endregion
    }
}
