/*
 * Asks the user whether to find the nearest store for a given partner. It shows a question label
 * and a yes and a no button under a 60-unit action bar. The partner passed to the constructor is
 * kept until yes is tapped and is then handed to the next page; no simply leaves this page.
 */
using System;
using WelmeTo.DesignFiles;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class FindStorePage : BasePage
    {
        private StackLayout _stack;
        private MainButton _yesButton;
        private MainButton _noButton;
        /// <summary>
        /// Kept only so it can be passed to WayToStorePage when the user answers yes.
        /// </summary>
        private readonly Partner _partner;

        public FindStorePage(Partner partner)  : base(false)
        {
            _partner = partner;
            Rl.BackgroundColor = MyColor.DarkGray;

            Rl.Children.Add(new ActionBar(), Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(60));

            _stack = new StackLayout
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(Design.DefPadding*2.5, Design.DefPadding*4, Design.DefPadding*2.5, Design.DefPadding * 4),
                Spacing = Design.DefPadding * 3
            };

            // Holds the two buttons as their own vertical group, spaced closer together than the
            // label above them.
            var searchStore = new StackLayout()
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = Design.DefPadding
            };

            var promoLabel = new LabelForPushOption()
            {
                Text = "найти ближайший магазин?".ToUpper(),
                TextColor = MyColor.White,
                XAlign = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 1,
            };
            _stack.Children.Add(promoLabel);
            _yesButton = CreatorElements.CreateFillButton("Да");
            _yesButton.Clicked += YesButton_Clicked;
            searchStore.Children.Add(_yesButton);
            _noButton = CreatorElements.CreateStrokeButton("Нет");
            _noButton.Clicked += NoButton_Clicked;
            _noButton.TextColor = MyColor.White;
            searchStore.Children.Add(_noButton);
            _stack.Children.Add(searchStore);

            // Placed below the 60-unit action bar and given the rest of the height, for example
            // 740 on a page 800 high.
            Rl.Children.Add(_stack, Constraint.RelativeToParent(parent => 0), Constraint.Constant(60), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height - 60));
            
            Content = Rl;
        }

        private void NoButton_Clicked(object sender, EventArgs e)
        {
            // Pops this page, which returns to the page that pushed it.
            Navigation.PopAsync();
        }

        private void YesButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new WayToStorePage(_partner), true);
        }
    }
}
