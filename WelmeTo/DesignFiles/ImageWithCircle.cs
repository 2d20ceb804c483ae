/*
 * An Image subclass with only an empty constructor and no added behaviour.
 */
using WelmeTo.ViewModels;
using Xamarin.Forms;

namespace WelmeTo.DesignFiles
{
	public class ImageWithCircle:Image
	{

		public ImageWithCircle()
		{
		}
	}
}
