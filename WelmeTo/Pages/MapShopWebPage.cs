/*
 * Shows a web page for a given address under an action bar that has a back command, with a spinner
 * centered over it while it loads. Two web view events can clear the spinner. A flag records the
 * first completed load, so the spinner does not restart when the page appears again.
 */
using System;
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class MapShopWebPage : BasePage
    {
        /// <summary>
        /// Set by the first Navigated event and never reset, so later appearances skip the spinner.
        /// </summary>
        private bool _isNavigated;

        public MapShopWebPage(Uri url) : base(true)
        {
            var source = new UrlWebViewSource {Url = url.ToString()};
            Rl.Children.Add(new ActionBar {IsBackCommand = true}, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(60));
            var webView = new WebView
            {
                Source = source,
            };
            // The spinner is cleared once the view has loaded a page, or on a property change
            // after which it reports CanGoBack.
            webView.Navigated += (sender, e) =>
            {
                _isNavigated = true;
                IsLoading = false;
            };
            webView.PropertyChanged += webView_PropertyChanged;

            Rl.Children.Add(webView, Constraint.Constant(0), Constraint.Constant(60),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - 60));
            // Added after the web view so it is drawn above it. Its offsets subtract half its own
            // size to center it on the page.
            Rl.Children.Add(ActivityIndicator, Constraint.RelativeToParent(parent => (parent.Width / 2) - (ActivityIndicator.Width / 2)), Constraint.RelativeToParent(parent => (parent.Height / 2) - (ActivityIndicator.Height / 2)));

            Content = Rl;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The spinner runs on appearing until the view has loaded its first page.
            IsLoading = !_isNavigated;
        }

        void webView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This handler runs on every property change, so the check repeats until the view
            // reports that it has history.
            if ((sender as WebView).CanGoBack)
            {
                IsLoading = false;
            }
        }
    }
}
