using Xamarin.Forms;

namespace WelmeTo.Pages
{
    /// <summary>
    /// Боковое меню; its commands come from the MenuViewModel set in the XAML.
    /// </summary>
    public partial class MenuView : ContentPage
    {
        public MenuView()
        {
            InitializeComponent();
        }
    }
}
