/*
 * A navigation page that registers itself as SettingProject.PMain and opens pages by type. It
 * builds each page through Activator with zero, one or three constructor arguments, which must
 * match a constructor of the given BasePage type. Construction errors are swallowed, so a failed
 * NewPage leaves the stack unchanged. Close pops the top page without animation and reports
 * whether that worked.
 */
using System;
using WelmeTo.Main;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace WelmeTo.Pages.GeneralPages
{
    public class MainPage : NavigationPage
    {
        public MainPage()
        {
            SettingProject.PMain = this;
        }

        public async void GoToPage(Page page)
        {
            await Navigation.PushAsync(page, true);
        }

        public void MyUpdate()
        {
        }

        public void ActionSettings()
        {
        }

        public void NewPage(Type _pageType, object sett)
        {
            try
            {
                // The page is built inside the command, which runs at once, so a failing
                // constructor throws into the surrounding catch; the push is not awaited.
                var command = new Command<Type>((pageType) =>
                {
                    var page = (BasePage)Activator.CreateInstance(pageType, sett);
                    Navigation.PushAsync(page, true);
                });
                command.Execute(_pageType);
            }
            catch
            {
            }
        }

        public void NewPage(Type _pageType, object sett1, object sett2, object sett3)
        {
            try
            {
                var command = new Command<Type>((pageType) =>
                    {
                        // The arguments are passed in this order, so the type needs a matching
                        // three-parameter constructor; a mismatch throws and is caught below.
                        var page = (BasePage)Activator.CreateInstance(pageType, sett1, sett2, sett3);
                        Navigation.PushAsync(page, true);
                    });
                command.Execute(_pageType);
            }
            catch
            {
            }
        }

        public void NewPage(Type _pageType)
        {
            try
            {
                var command = new Command<Type>((pageType) =>
                    {
                        // The type must have a public parameterless constructor and derive from
                        // BasePage, or the cast fails and the call is silently ignored.
                        var page = (BasePage)Activator.CreateInstance(pageType);
                        Navigation.PushAsync(page, true);
                    });
                command.Execute(_pageType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any exception from PopAsync becomes a false result. True means the pop completed.
        /// </summary>
        public async Task<bool> Close()
        {
            try
            {
                await Navigation.PopAsync(false);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
