/*
 * Page code-behind that starts its XAML-declared view model each time the page appears, passing
 * half the page width.
 */
using WelmeTo.ViewModels;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
	public partial class CatalogView : ContentPage
	{
		private readonly CatalogViewModel _viewModel;
		public CatalogView()
		{
			InitializeComponent();
			_viewModel = BindingContext as CatalogViewModel;
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Runs on every appearance.
			_viewModel?.Initialize(Width / 2);
		}
	}
}
