/*
 * Builds the app's master-detail shell, with the menu view as master and a nested navigation page
 * as detail. On construction, that navigation page registers itself as the shared navigation
 * target in ApplicationSetting and SettingProject.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace WelmeTo.Main
{
    public class MasterDetailPage : Xamarin.Forms.MasterDetailPage
    {
        public MasterDetailPage()
        {
            Title = "Look&Like";
            MasterBehavior = MasterBehavior.SplitOnLandscape;
            Detail = new NavigationPage();
            Master = new Pages.MenuView();
        }

        public class NavigationPage : Xamarin.Forms.NavigationPage
        {
            public NavigationPage()
            {
                ApplicationSetting.MainPage = this;
                SettingProject.PMain = this;
            }

            public async void GoToPage(Page page)
            {
                // If the new page has the same type as the top page, it is not pushed; the
                // existing page is only laid out again, so repeated taps don't stack duplicates.
                if (Navigation.NavigationStack.Count > 0 && page.GetType() == Navigation.NavigationStack.Last().GetType())
                {
                    Navigation.NavigationStack.Last().ForceLayout();
                }
                else
                {
                    await Navigation.PushAsync(page, true);
                }
            }
        }
    }
}
