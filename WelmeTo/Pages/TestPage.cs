/*
 * Layout test page with the up action bar at the top and a 264-unit bottom panel. An image loaded
 * from a fixed file path has its top-left corner at the page centre. When the panel reports a
 * change in whether it is showing, it is moved to the front or back of the page's children.
 */
using System;
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;
using WelmeTo.Main;

namespace WelmeTo.Pages
{
    public class TestPage : BasePage
    {
        private BottomScrollAnimatePannel _bottomActionBar;

        public TestPage()
            : base(false)
        {
            _bottomActionBar = new BottomScrollAnimatePannel(false);
            _bottomActionBar.ShowChanged += BottomActionBar_ShowChanged;
            // Only the width is constrained, so the action bar keeps its own requested height.
            Rl.Children.Add(UpActionBar, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width));
            Rl.Children.Add(_bottomActionBar, Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height - 264), Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(264));
            

            var image = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = ImageSource.FromFile("/storage/emulated/0/Android/data/ru.evlatro.welmeto.android/files/Pictures/temp/IMG_20151128_155849.jpg")
            };
            image.SizeChanged += image_SizeChanged;
            // Only x and y are given, so the image takes its own size; its SizeChanged handler
            // forces a re-layout once that size is known.
            Rl.Children.Add(image, Constraint.RelativeToParent(parent => parent.Width / 2),
                Constraint.RelativeToParent(parent => parent.Height / 2));
            Content = Rl;
        }

        private void image_SizeChanged(object sender, EventArgs e)
        {
            Rl.ForceLayout();
        }

        private void BottomActionBar_ShowChanged(object sender, EventArgs e)
        {
            // A hidden panel is raised to the front of the layout's children and a shown one is
            // lowered behind them.
            if (!_bottomActionBar.PanelShowing)
            { 
                Rl.RaiseChild(_bottomActionBar);
            }
            else
            { 
                Rl.LowerChild(_bottomActionBar);
            }
        }
    }
}
