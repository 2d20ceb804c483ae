/*
 * A view model with no state, properties or commands; its InitilizeFunc does nothing.
 */
using System.Net.Http;

namespace WelmeTo.ViewModels
{
    public class SelectedPhotoViewModel : BaseViewModel
    {
        public SelectedPhotoViewModel() : base()
        {
        }

        public override void InitilizeFunc(object obj = null)
        {
        }
    }
}
