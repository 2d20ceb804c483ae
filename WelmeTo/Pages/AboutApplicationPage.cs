/*
 * Fills the base page's layout Rl with a back-enabled action bar across the top 60 units and,
 * beneath it, the privacy policy HTML in a web view.
 */
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    /// <summary>
    /// О приложении: политика конфиденциальности под верхней панелью
    /// </summary>
    public class AboutApplicationPage : BasePage
    {
        public AboutApplicationPage() : base(true)
        {
            Rl.Children.Add(new ActionBar { IsBackCommand = true }, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(60));
            // Top 60, height parent minus 60: on a 1280-high screen the web view spans 60 to 1280.
            Rl.Children.Add(new WebView { Source = new HtmlWebViewSource { Html = Policy.Text } }, Constraint.Constant(0), Constraint.Constant(60),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - 60));

            Content = Rl;
        }
    }
}
