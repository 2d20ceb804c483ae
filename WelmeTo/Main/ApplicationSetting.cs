/*
 * Static helpers shared across pages. MainPage holds the navigation page that
 * MasterDetailPage.NavigationPage registers in its constructor, and the navigation methods do
 * nothing while it is null. Other members show or hide the root master pane, resolve the user's
 * avatar and base64-encode a file.
 */
using Xamarin.Forms;
using WelmeTo.Pages.GeneralPages;
using System;
using System.Linq;

namespace WelmeTo.Main
{
    public static class ApplicationSetting
    {
        public static MasterDetailPage.NavigationPage MainPage;

        public static void Initilize()
        {
        }

        /// <summary>
        /// A local file path wins over a URI. With neither, the bundled "plus_image" source is
        /// returned.
        /// </summary>
        public static ImageSource AvatarImageSource
        {
            get
            {
                if (!string.IsNullOrEmpty(User.AvatarImagePath))
                    return ImageSource.FromFile(User.AvatarImagePath);
                if(!string.IsNullOrEmpty(User.AvatarImageSource))
                    return ImageSource.FromUri(new Uri(User.AvatarImageSource));
                return "plus_image";
            }
        }

        public static User User => App.UserRepository.User;

        public static string ImageToBase64(string imagePath)
        {
            var file = DependencyService.Get<IFileHelper>().ReadFile(imagePath);
            return Convert.ToBase64String(file);
        }

        public static void GoBack()
        {
            // With a null MainPage the lifted comparison is false. Requiring more than one page
            // means the root page is never removed.
            if (MainPage?.Navigation.NavigationStack.Count > 1)
            {
                var page = MainPage.Navigation.NavigationStack.Last();
                MainPage.Navigation.RemovePage(page);
            }
        }

        public static void GoToPage(Page page)
        {
            MainPage?.GoToPage(page);
        }

        public static void ClosePage(Page page)
        {
            // This keeps the same one-page floor as GoBack. The page being removed does not need
            // to be on top.
            if (MainPage?.Navigation.NavigationStack.Count > 1)
            {
                MainPage.Navigation.RemovePage(page);
            }
        }

        public static void CloseSlider()
        {
            // This only has an effect when the application root is a MasterDetailPage. Otherwise
            // it is skipped silently.
            var mainPage = Application.Current.MainPage as MasterDetailPage;
            if (mainPage != null)
                mainPage.IsPresented = false;
        }

        public static void ShowSlider()
        {
            var mainPage = Application.Current.MainPage as MasterDetailPage;
            if (mainPage != null)
                mainPage.IsPresented = true;
        }
    }
}
