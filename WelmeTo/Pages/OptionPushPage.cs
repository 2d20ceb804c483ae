/*
 * Asks the user whether they want to receive special offers and then moves on to ClientView either
 * way. Yes calls SettingProject.Service.NewFollower before navigating, while No navigates straight
 * away, and both go through GoNext. The constructor first calls IsFollower, then pins the action
 * bar to the top of the relative layout at a fixed height of 264. It places the question and the
 * two buttons in a stack below the bar.
 */
using System;
using WelmeTo.DesignFiles;
using WelmeTo.Main;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class OptionPushPage : BasePage
    {
        #region Fields

        private readonly StackLayout _stack;

        private readonly MainButton _yesButton;

        private readonly MainButton _noButton;

        #endregion

        #region Constructors

        public OptionPushPage() : base(false)
        {
            // Runs before any layout is built; nothing it returns is used on this page.
            SettingProject.Service.IsFollower();
            Rl.BackgroundColor = MyColor.DarkGray;

            // The stack's Y and height constraints are computed from UpActionBar.Y, so the layout
            // must be re-run whenever the bar changes size.
            UpActionBar.SizeChanged += (sender, e) => Rl.ForceLayout();
            Rl.Children.Add(UpActionBar, Constraint.Constant(0), Constraint.Constant(0),
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToParent(parent => 264));

            // Padding and spacing scale with DefPadding; with a DefPadding of 4 this gives 10 on
            // the left and right, 16 on the top and bottom, and 12 between children.
            _stack = new StackLayout
						{
							BackgroundColor = MyColor.Transparent,
							HorizontalOptions = LayoutOptions.FillAndExpand,
							VerticalOptions = LayoutOptions.FillAndExpand,
							Padding =
								new Thickness(Design.DefPadding*5 / 2f, Design.DefPadding * 4f, Design.DefPadding * 5 / 2f,
											  Design.DefPadding*4f),
							Spacing = Design.DefPadding*3
						};

			// Holds the two buttons one above the other with the tighter DefPadding spacing, and
			// is nested inside _stack under the label.
			var stackOption = new StackLayout
								{
									BackgroundColor = MyColor.Transparent,
									HorizontalOptions = LayoutOptions.FillAndExpand,
									VerticalOptions = LayoutOptions.FillAndExpand,
									Spacing = Design.DefPadding
								};

            var label = new LabelForPushOption { Text = "хотите ли получать\nспециальные\nпредложения?".ToUpper() };
            _stack.Children.Add(label);

            _yesButton = CreatorElements.CreateFillButton("Да");
            _yesButton.Clicked += YesButton_Clicked;
            stackOption.Children.Add(_yesButton);


            _noButton = CreatorElements.CreateStrokeButton("Нет");
            _noButton.Clicked += NoButton_Clicked;
            _noButton.TextColor = MyColor.White;
            stackOption.Children.Add(_noButton);

            _stack.Children.Add(stackOption);
            
            // The stack starts a ninth of the page height below the bar's Y and runs to the bottom
            // of the page: with a page height of 900 and a bar Y of 0, it gets Y 100 and height
            // 800.
            Rl.Children.Add(_stack,
                            Constraint.RelativeToParent(parent => 0),
                            Constraint.RelativeToView(UpActionBar,
                                                      (parent, v) => v.Y + parent.Height / 9),
                            Constraint.RelativeToParent(parent => parent.Width),
                            Constraint.RelativeToView(UpActionBar,
                                                      (parent, v) => parent.Height - v.Y - parent.Height / 9));

            Content = Rl;
        }

        #endregion

        #region Methods

        private void NoButton_Clicked(object sender, EventArgs e)
        {
            GoNext();
        }

        private void YesButton_Clicked(object sender, EventArgs e)
        {
            // Only the Yes path registers the user before navigating.
            SettingProject.Service.NewFollower();
            GoNext();
        }

		private void GoNext()
		{
			ApplicationSetting.GoToPage(new ClientView());
		}

        #endregion
    }
}
