/*
 * Shows a full-screen camera preview with a 3x3 grid over a square area, a close bar across the
 * top and a shutter panel below the square. The white lines, the top bar and the bottom panel are
 * added after the preview, so they draw over it. Tapping the shutter asks CameraViewMy for a new
 * photo and starts listening for its PhotoImageSource property. Once a non-null photo arrives, the
 * page stops listening, passes the image out through PhotoChanged and closes itself. Tapping the
 * cross closes the page without raising the event.
 */
using System.ComponentModel;
using WelmeTo.DesignFiles;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public partial class CameraView : ContentPage
    {
        public CameraView()
        {
            InitializeComponent();
            // The preview fills the whole layout and is added first, so every later child is drawn
            // on top of it.
            var camPhotoPanel=new CameraViewMy()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            MainRelativeLayout.Children.Add(camPhotoPanel, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => { return parent.Width; }),
                Constraint.RelativeToParent(parent => { return parent.Height; }));
            // The four 1-pixel white lines split the square from y = 60 to y = width + 60 into
            // thirds; on a page 360 wide the horizontal lines sit at y 180 and 300 and the
            // vertical ones at x 120 and 240.
            MainRelativeLayout.Children.Add(new StackLayout()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            }, Constraint.Constant(0), Constraint.RelativeToParent(parent => { return (parent.Width/3)+60; }),
                Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.Constant(1));
            MainRelativeLayout.Children.Add(new StackLayout()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            }, Constraint.Constant(0), Constraint.RelativeToParent(parent => { return 2*parent.Width/3+60; }),
                Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.Constant(1));
            // Vertical lines span the full height, but the top bar and the bottom panel are added
            // later and cover the parts outside the square.
            MainRelativeLayout.Children.Add(new StackLayout()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            }, Constraint.RelativeToParent(parent => { return (parent.Width/3); }), Constraint.Constant(0),
                Constraint.Constant(1),
                Constraint.RelativeToParent(parent => { return parent.Height; }));
            MainRelativeLayout.Children.Add(new StackLayout()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            }, Constraint.RelativeToParent(parent => { return (2 * parent.Width/3); }), Constraint.Constant(0),
                Constraint.Constant(1),
                Constraint.RelativeToParent(parent => { return parent.Height; }));
            // The bar is 60 high, which is the same 60 offset used by the grid lines and the
            // bottom panel.
            MainRelativeLayout.Children.Add(new StackLayout()
            {
                BackgroundColor = MyColor.DarkGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10,0,10,0),
                Children =
                {
                    new Image()
                     {
                         HeightRequest = 20,
                         HorizontalOptions = LayoutOptions.StartAndExpand,
                         VerticalOptions = LayoutOptions.Center,
                         Aspect = Aspect.AspectFit,
                         Source = "cross.png",
                         GestureRecognizers =
           {
               new TapGestureRecognizer
               {
                   Command = new Command(act =>
                   {
                     // Closes without raising PhotoChanged, so subscribers get no image.
                     Main.ApplicationSetting.ClosePage(this);
                   })
               }
           }
                     }
                }
            }, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.Constant(60));
            // Declared as null first so the lambda can name itself when it unsubscribes.
            PropertyChangedEventHandler photoTaken = null;
            photoTaken = (sender, e) =>
            {
                // Only a change of PhotoImageSource to a non-null value counts; other property
                // changes and a cleared source are ignored.
                if (e.PropertyName == "PhotoImageSource"&&camPhotoPanel.PhotoImageSource!=null)
                {
                    // Unsubscribing before raising the event keeps the event and the close from
                    // running again for the same subscription.
                    camPhotoPanel.PropertyChanged -= photoTaken;
                    // The sender passed to subscribers is the ImageSource itself, not this page.
                    PhotoChanged?.Invoke(camPhotoPanel.PhotoImageSource,new PropertyChangedEventArgs("PhotoChanged"));
                    Main.ApplicationSetting.ClosePage(this);
                }
            };
            var photoPanel = new RelativeLayout()
            {
                BackgroundColor = MyColor.DarkGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Shutter icon is a width/6 square offset by width/12 from the panel centre, so it
            // stays centred; on a page 360 wide it is 60 across.
            photoPanel.Children.Add(new Image()
                    {
                        Aspect = Aspect.AspectFit,
                        Source = "photo_c",
                        GestureRecognizers =
           {
               new TapGestureRecognizer
               {
                   // Every tap asks for a new photo; the one handler below is subscribed again only
                   // after it has been removed, so the first photo runs it, and the close, once.
                   Command = new Command(act =>
                   {
                       camPhotoPanel.NeedNewPhotoM();
                       camPhotoPanel.PropertyChanged -= photoTaken;
                       camPhotoPanel.PropertyChanged += photoTaken;
                   })
               }
           }
                    }, Constraint.RelativeToParent(parent=>{return (parent.Width/2)-(parent.Width/12);}), Constraint.RelativeToParent(parent=>{return (parent.Height/2)-(parent.Width/12);}),
Constraint.RelativeToParent(parent => { return parent.Width/6; }), Constraint.RelativeToParent(parent => { return parent.Width/6; }));
            // The panel takes whatever lies below the square, height - (width + 60), so it only
            // has room when the page is taller than width + 60.
            MainRelativeLayout.Children.Add(photoPanel, Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width + 60; }),
                Constraint.RelativeToParent(parent => { return parent.Width; }),
                Constraint.RelativeToParent(parent => { return parent.Height - (parent.Width + 60); }));
        }

        #region public events

        /// <summary>
        /// Handlers must cast the sender to ImageSource to get the photo; the event is raised at
        /// most once per shutter subscription.
        /// </summary>
        public event PropertyChangedEventHandler PhotoChanged;

        #endregion
    }
}
