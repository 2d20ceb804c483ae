/*
 * Content page that builds a shared root RelativeLayout, a loading indicator and a top panel, and
 * registers itself with SettingProject as the current page. Subclasses add their views to Rl,
 * place ActivityIndicator in it and set Content. IsLoading then switches the indicator and the
 * enabled state of Rl and its children together.
 */
using WelmeTo.DesignFiles;
using Xamarin.Forms;

namespace WelmeTo.Pages.GeneralPages
{
using System;
    public class BasePage : ContentPage
    {
        public RelativeLayout Rl;
        public ActivityIndicatorYellow ActivityIndicator;
        public ScrollAnimatePannel UpActionBar;

        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Equal values return early, so repeated assignments do not toggle the indicator
                // again or walk the children again.
                if (value == _isLoading)
                    return;

                _isLoading = value;

                ActivityIndicator.IsRunning = value;
                ActivityIndicator.IsVisible = value;
                Rl.IsEnabled = !value;

                // Only direct children of Rl are visited; nested views are not touched here.
                foreach (View v in Rl.Children)
                {
                    v.IsEnabled = !value;
                }
            }
        }

        public BasePage(bool withBackButton)
        {
            Rl = CreateRl();
            ActivityIndicator = new ActivityIndicatorYellow();
            // The shared toolbar is cleared and this page becomes SettingProject.CurrentPage as
            // soon as it is constructed, not when it appears.
            SettingProject.ClearToolBar();
            SettingProject.CurrentPage = this;
            NavigationPage.SetHasBackButton(this, false);


            UpActionBar = new ScrollAnimatePannel(withBackButton);
            UpActionBar.ShowChanged += UpActionBar_ShowChanged;

            ActivityIndicator = new ActivityIndicatorYellow
            {
                IsRunning = false,
                IsVisible = false
            };
            ActivityIndicator.SizeChanged += activityIndicator_SizeChanged;
            NavigationPage.SetHasNavigationBar(this, false);

        }

        private void UpActionBar_ShowChanged(object sender, System.EventArgs e)
        {
            if (UpActionBar.PanelShowing)
                Rl.LowerChild(UpActionBar);
            else
                Rl.RaiseChild(UpActionBar);
        }

        void activityIndicator_SizeChanged(object sender, EventArgs e)
        {
            // Constraints that read the indicator's Width and Height, such as the centring in
            // WayToStorePage, are only right after a relayout once its size is known.
            Rl.ForceLayout();
        }
        public void Close()
        {
            SettingProject.PMain.Navigation.RemovePage(this);
        }

        public  RelativeLayout CreateRl()
        {
            return new RelativeLayout
            {
                BackgroundColor = MyColor.WhiteGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }
    }
}
