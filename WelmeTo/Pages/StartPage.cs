/*
 * Splash page that shows a background image, a bottom progress bar with a percentage label above
 * it, and an advice line placed above that label. Each time the page appears, two worker tasks
 * start. The first restores the stored user into UserInformation and checks the saved guid with
 * the server, then fills the figure and product stores if they are empty. The second animates the
 * bar from 0 to 100 percent over about 5.5 seconds and waits for the first task. It then opens
 * ClientView if the check passed or EnterPage otherwise, and closes itself. The two tasks share a
 * single local flag.
 */
using System;
using System.Threading.Tasks;
using WelmeTo.Main;
using WelmeTo.Pages.GeneralPages;
using XLabs.Ioc;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class StartPage : BasePage
    {
        /// <summary>
        /// Yellow fill of the progress bar; its WidthRequest starts at 0 and grows with the
        /// percentage.
        /// </summary>
        private RelativeLayout _yellowRelative;
        private AdviceLabel _pircient;
        private AdviceLabel _advice;
        private AdviceLabel _adviceText;

        public StartPage()
            :base(false)
        {
            {
                Rl.Children.Add(new Image
                {
                    Aspect = Aspect.AspectFit,
                    Source = "MyFirstScreen",
                }, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

                // Gray track 17 units high along the page bottom; the yellow fill is added after
                // it, so it draws on top.
                Rl.Children.Add(new RelativeLayout
                {
                    BackgroundColor = MyColor.Gray
                },
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => (parent.Height - 17)),
                    Constraint.RelativeToParent(parent => parent.Width),
                    Constraint.RelativeToParent(parent => 17));

                _yellowRelative = new RelativeLayout()
                {
                    BackgroundColor = MyColor.Yellow,
                    WidthRequest = 0,
                    HeightRequest = 17,
                };
                // Only x and y are constrained, so the width comes from WidthRequest; changing it
                // and forcing layout resizes the fill.
                Rl.Children.Add(_yellowRelative
                    , Constraint.RelativeToParent(parent => 0)
                    , Constraint.RelativeToParent(parent => (parent.Height - 17)));

                _pircient = new AdviceLabel()
                {
                    Text = "0%",
                    FontSize = 12.5,
                };
                // The x constraint reads the label's own width, so a layout pass after each text
                // change keeps it centred.
                _pircient.SizeChanged += (sender, e) => Rl.ForceLayout();
                // On iOS the label sits 17 above the bar. Elsewhere the offset grows with display
                // height: for a height of 760 it is (10 - 3) + 15 = 22 units above the bar.
                Rl.Children.Add(_pircient
                    , Constraint.RelativeToParent(parent => parent.Width / 2 - _pircient.Width / 2)

                    , Constraint.RelativeToView(_yellowRelative,
                            (parent, v) => Xamarin.Forms.Device.OS != TargetPlatform.iOS ? v.Y - (SettingProject.Device.Display.Height * (1d / 76) - 3) - 15 : v.Y - 17));

                //лейбл совет
                var relativeLabel = new RelativeLayout();
                _advice = new AdviceLabel
                {
                    Text = "Совет:",
                    IsUnderline = true
                };
                // The advice text's x is taken from this label's width, so its size changes must
                // trigger a re-layout.
                _advice.SizeChanged += (sender, e) => relativeLabel.ForceLayout();
                _adviceText = new AdviceLabel
                {
                    TextColor = MyColor.GrayToLabel,
                    Text = SettingProject.Service.GetAdvice()
                };
                _adviceText.SizeChanged += (sender, e) => relativeLabel.ForceLayout();
                relativeLabel.Children.Add(_advice
                    , Constraint.RelativeToParent(parent => 0)
                    , Constraint.RelativeToParent(parent => 0));
                // The advice text starts 2 units right of the heading label, on the same row.
                relativeLabel.Children.Add(_adviceText
                    , Constraint.RelativeToView(_advice, (parent, v) => v.X + v.Width + 2)
                    , Constraint.RelativeToView(_advice, (parent, v) => v.Y));

                // Indented by four default paddings and four paddings narrower on each side, so
                // the margins are equal; the row sits 55 units above the percentage label.
                Rl.Children.Add(relativeLabel
                    , Constraint.RelativeToParent(parent => parent.X + Design.DefPadding * 4)
                    , Constraint.RelativeToView(_pircient, (parent, v) => v.Y - 55)
                    , Constraint.RelativeToParent(parent => parent.Width - 8 * Design.DefPadding));

            }
            Content = Rl;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading restarts on every appearance, not only the first.
            StartLoading();
        }

        /// <summary>
        /// Two background tasks run here: one restores the session, the other drives the progress
        /// animation and, once both are done, the final navigation.
        /// </summary>
        private void StartLoading()
        {
            // Written only by the sign-in task and read by the animation task only after it has
            // awaited that task.
            bool canGoToClientPage = false;
           

           var signIn = Task.Run(() =>
            {
                // Reads the stored user with id 0; when there is none, the flag stays false and
                // EnterPage opens.
                var user = App.UserRepository.GetItem(0);
                if (user != null)
                {
                    UserInformation.Name = user.Name;
                    UserInformation.FamaliName = user.FamaliName;
                    UserInformation.UserGuid = user.Guid;
                    UserInformation.Sotial.UserTypeAuth = user.UserTypeAuth;
                    UserInformation.Sotial.Token = user.Token;
                    if (!string.IsNullOrEmpty(user.AvatarImageSource))
                    {
                        UserInformation.AvatarImage = new Uri(user.AvatarImageSource);
                    }
                    if (!string.IsNullOrEmpty(user.AvatarImagePath))
                    {
                        UserInformation.AvatarImagePath = user.AvatarImagePath;
                    }

                    if (!string.IsNullOrEmpty(UserInformation.UserGuid))
                    {
                        // Figures and favourite products are fetched only when the server accepts
                        // the guid.
                        canGoToClientPage = SettingProject.Service.AuthorizeWithGuid(ApplicationSetting.User.Guid);
                        if (canGoToClientPage)
                        {
                            // The store is cleared before saving, and only figures whose image is
                            // a UriImageSource are kept, each saved with Id 0 and its address as a
                            // string.
                            if (App.FigureRepository.Count == 0)
                            {
                                var collections = SettingProject.Service.GetFigures();
                                App.FigureRepository.ClearItems();
                                foreach (var figure in collections.CollectionFigure)
                                {
                                    var source = figure.ImageSource as UriImageSource;
                                    if (source != null)
                                        App.FigureRepository.SaveItem(new FigureBd
                                        {
                                            Id = 0,
                                            PhotoId = figure.Id,
                                            ImageSource = source.Uri.ToString(),
                                            Mark = figure.Mark
                                        });
                                }
                            }

                            if (App.ProductRepository.Count == 0)
                            {
                                // Runs only when no products are stored locally.
                                SettingProject.Service.GetFavoriteProducts(ApplicationSetting.User.Guid);
                            }
                        }
                    }
                }
            });
            Task.Run(async () =>
            {
                // 101 steps, 0 through 100 inclusive, 55 ms apart, so the animation lasts at least
                // about 5.5 seconds.
                for (int i = 0; i < 101; i++)
                {
                    // UI properties are changed on the main thread because this loop runs on a
                    // worker task; each step keeps its own percentage.
                    var percent = i;
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        _pircient.Text = percent + "%";
                        // The bar is percent % of the page width, so 100 % fills it exactly; before
                        // the first layout (width -1) it stays empty.
                        _yellowRelative.WidthRequest = Math.Max(0, Rl.Width) * percent / 100;
                        Rl.ForceLayout();
                    });
                    await Task.Delay(55);
                }
                // The value is read once the animation has ended and sign-in has finished, however
                // long the server takes; an exception there leaves the flag as it stood.
                await Task.WhenAny(signIn);
                // Navigation runs on the main thread, and the next page is opened before this one
                // is closed.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    if (canGoToClientPage)
                    {
                        ApplicationSetting.GoToPage(new ClientView());
                        ApplicationSetting.ClosePage(this);
                    }
                    else
                    {
                        ApplicationSetting.GoToPage(new EnterPage());
                        ApplicationSetting.ClosePage(this);
                    }
                });
            });


            
        }
    }
}
