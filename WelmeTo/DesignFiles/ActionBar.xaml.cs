/*
 * A grid-based bar whose right stack holds an image that works as either a back button or a menu
 * button. Setting IsBackCommand swaps the image and its tap handler: the handler calls
 * ApplicationSetting to pop the top page or to open the master pane. The constructor starts the
 * bar in back mode.
 */
using Xamarin.Forms;

namespace WelmeTo.DesignFiles
{
    public partial class ActionBar : Grid
    {
        public ActionBar()
        {
            InitializeComponent();

            IsBackCommand = true;
        }

        /// <summary>
        /// Write-only. It does nothing if the first child of RightStackLayout is not an Image, and
        /// it throws if RightStackLayout has no children.
        /// </summary>
        public bool IsBackCommand
        {
            set
            {
                var image = RightStackLayout.Children[0] as Image;
                if (image != null)
                {
                    image.HeightRequest = 30;
                    image.VerticalOptions = LayoutOptions.Center;
                    if (value)
                    {
                        image.Source = "back";
                        // The old handlers are cleared first, so setting the property again still
                        // leaves only one tap handler.
                        RightStackLayout.GestureRecognizers.Clear();
                        RightStackLayout.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command((act) =>
                            {
                                Main.ApplicationSetting.GoBack();
                            })
                        });
                    }
                    else
                    {
                        image.Source = "menu";
                        RightStackLayout.GestureRecognizers.Clear();
                        RightStackLayout.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command((act) =>
                            {
                                Main.ApplicationSetting.ShowSlider();
                            })
                        });
                    }
                }
            }
        }
    }
}
