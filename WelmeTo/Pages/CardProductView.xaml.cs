/*
 * Page code-behind that keeps the product passed to its constructor and hands it to the view model
 * declared in XAML each time the page appears.
 */
using WelmeTo.ViewModels;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
	public partial class CardProductView : ContentPage
	{
		private readonly CardProductViewModel _viewModel;
		private readonly Product _product;

		public CardProductView(Product product)
		{
			_product = product;
			InitializeComponent();
			// The cast yields null if XAML sets no CardProductViewModel context.
			_viewModel = BindingContext as CardProductViewModel;
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			_viewModel?.Initialize(_product);
		}
	}
}
