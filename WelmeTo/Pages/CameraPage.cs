/*
 * Empty page that only passes true to the BasePage constructor.
 */
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class CameraPage : BasePage
    {
        public CameraPage():base(true)
        {
         
        }

     
    }
}
