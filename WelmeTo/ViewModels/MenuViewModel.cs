/*
 * Provides the side menu's navigation commands: each one opens a newly created page through
 * ApplicationSetting.GoToPage and then closes the slider with ApplicationSetting.CloseSlider, in
 * that order. The view model holds no state.
 */
using WelmeTo.Main;
using WelmeTo.Pages;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelmeTo.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        public MenuViewModel() : base()
        {

        }

        /// <summary>
        /// Empty, because the menu needs no input.
        /// </summary>
        public override void InitilizeFunc(object obj = null)
        {
        }

        #region Commands
        /// <summary>
        /// Every read of a command property returns a new Command, and every execution builds a new
        /// page instance, so no page is reused between visits.
        /// </summary>
        public ICommand GoToClientViewCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new ClientView());
                    ApplicationSetting.CloseSlider();
                });
            }
        }

        public ICommand GoToProfileCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new ProfileView());
                    ApplicationSetting.CloseSlider();
                });
            }
        }


        public ICommand GoToPhotoCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new TwoPhotoView());
                    ApplicationSetting.CloseSlider();
                });
            }
        }

        public ICommand GoToEstimateCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new MarkPage());
                    ApplicationSetting.CloseSlider();
                });
            }
        }

        public ICommand GoToCatalogCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new CatalogView());
                    ApplicationSetting.CloseSlider();
                });
            }
        }
        public ICommand GoToPartnersCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new PartnerPage());
                    ApplicationSetting.CloseSlider();
                });
            }
        }

        public ICommand GoToMapCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new MapPage());
                    ApplicationSetting.CloseSlider();
                });
            }
        }

        public ICommand GoToAboutViewCommand
        {
            get
            {
                return new Command((act) =>
                {
                    ApplicationSetting.GoToPage(new AboutApplicationPage());
                    ApplicationSetting.CloseSlider();
                });
            }
        }
        #endregion
    }
}
