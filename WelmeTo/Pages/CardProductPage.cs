/*
 * Builds a product card page from a Product. A 60-high action bar sits at the top, with a 315-high
 * white area below it holding the product image loaded from product.Path. Under that area, the
 * title, the price in roubles and the description are stacked. Each label is positioned relative
 * to the view above it. A handler moves UpActionBar up or down in the draw order according to its
 * PanelShowing flag.
 */
using System;
using System.CodeDom;
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class CardProductPage : BasePage
    {
        private RelativeLayout _relative;
        private RelativeLayout _relativePoduct;
        private NameCardProductLabel _nameProductLabel;
        private PriceCardProductLabel _price;
        private DescriptionCardProductLabel _description;
        private Product _product;

        public CardProductPage(Product product):base(true)
        {
            
            // _relative fills Rl and holds the bar, the image area and all three labels.
            _relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent
            };
            Rl.Children.Add(_relative, Constraint.RelativeToParent(parent => { return 0; }),
                Constraint.RelativeToParent(parent => { return 0; }),
                Constraint.RelativeToParent(parent => { return parent.Width; }),
                Constraint.RelativeToParent(parent => { return parent.Height; }));
            _relative.Children.Add(new ActionBar(), Constraint.RelativeToParent(parent => { return 0; }),
                Constraint.RelativeToParent(parent => { return 0; }),
                Constraint.RelativeToParent(parent => { return parent.Width; }),
                Constraint.RelativeToParent(parent => { return 60; }));
            _relativePoduct = new RelativeLayout()
            {
                BackgroundColor = MyColor.White,
               
            };
            // AspectFit keeps the whole picture visible inside the area, letterboxed where the
            // ratios differ.
            _relativePoduct.Children.Add(new Image()
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromUri((product.Path))
            }
                
                , 
                Constraint.Constant(0),Constraint.Constant(0),
                Constraint.RelativeToParent(parent => { return parent.Width; }),
                Constraint.RelativeToParent(parent => { return parent.Height; }));
            // The product area has a fixed height of 315 and runs from y 60 to 375, directly under
            // the 60-high bar.
            _relative.Children.Add(_relativePoduct, Constraint.RelativeToParent(parent => { return 0; }),
                Constraint.RelativeToParent(parent => { return 60; }),
                Constraint.RelativeToParent(parent => { return parent.Width; }),
                Constraint.RelativeToParent(parent => { return 315; }));
            _nameProductLabel = new NameCardProductLabel()
            {
                Text = product.Title
            };
            _price = new PriceCardProductLabel()
            {
                Text = product.Price.ToString() + " руб."
            };
            _description = new DescriptionCardProductLabel()
            {
                Text = product.Description
            };

            // The labels are chained: the name starts 5 below the product area at y 380, the price
            // starts 10 below the name's bottom and the description 10 below the price's, so a
            // taller label pushes those under it down.
            _relative.Children.Add(_nameProductLabel, Constraint.RelativeToView(_relativePoduct,
                (parent, v) => { return v.X + Design.DefPadding; }),
                Constraint.RelativeToView(_relativePoduct, (parent, v) => { return v.Y + v.Height + 5; }));
            _relative.Children.Add(_price, Constraint.RelativeToView(_nameProductLabel, (parent, v) => { return v.X; }),
                Constraint.RelativeToView(_nameProductLabel, (parent, v) => { return v.Y + v.Height + 10; }));
            _relative.Children.Add(_description, Constraint.RelativeToView(_price, (parent, v) => { return v.X; }),
                Constraint.RelativeToView(_price, (parent, v) => { return v.Y + v.Height + 10; }));
            Content = Rl;
        }


        /// <summary>
        /// Brings UpActionBar to the top of _relative's draw order while PanelShowing is false and
        /// sends it to the bottom while it is true.
        /// </summary>
        private void UpActionBar_ShowChanged(object sender, EventArgs e)
        {
            if (!UpActionBar.PanelShowing)
            {
                _relative.RaiseChild(UpActionBar);

            }
            else
            {
                _relative.LowerChild(UpActionBar);

            }
        }
    }

}
