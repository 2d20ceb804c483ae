/*
 * Shows the one-time-password screen. Its RelativeLayout constraints chain off the logo and the
 * password field. The enter button sends the phone and typed password to the service off the UI
 * thread. On a non-empty guid it stores the user, replaces the local figures with the server's,
 * opens a welcome page and closes this one. The resend button calls Registration with the phone,
 * reformatted the same way.
 */
using WelmeTo.Main;
using WelmeTo.Pages.GeneralPages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeTo.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class RegistrationPage : BasePage
	{
        private RelativeLayout _relative;
        private StackLayout _logo;
        private MainButton _entry;
        private MainButton _recovery;
        /// <summary>
        /// Field initializers run before the constructor body, so the field is prefilled with
        /// UserInformation.Password as it was when the page was created.
        /// </summary>
        private EnterEntry _password = new EnterEntry
        {
            Placeholder = "Ввести пароль",
            IsPassword = true,
            Text = UserInformation.Password
        };

        public RegistrationPage() : base(false)
        {
            _relative = new RelativeLayout
            {
                BackgroundColor = MyColor.Transparent,
            };

            _logo = CreatorElements.CreateMainLogo();
            // The logo's X uses its own Width, which is -1 before the first measure, so the
            // centring is off until the SizeChanged handler below forces another pass. Its size is
            // fixed at 170 by 60.
            _relative.Children.Add(
                _logo,
                Constraint.RelativeToParent(parent => parent.Width / 2 - _logo.Width / 2),
                Constraint.RelativeToParent(parent => parent.Height / 7),
                Constraint.Constant(170),
                Constraint.Constant(60));
            // Re-running layout once the logo has a real width recomputes its X and every
            // constraint chained to the logo.
            _logo.SizeChanged += (sender, e) =>
            {
                _relative.ForceLayout();
            };

            var textLabel = new RegistrationLabel
            {
                Text = $"На номер {UserInformation.Phone} был\nвыслан одноразовый пароль:",
            };
            // The label overhangs the logo by two DefPadding on each side: X subtracts 2 paddings
            // and the width adds 4. With the 170-wide logo it is 170 + 4·DefPadding wide and stays
            // centred under it.
            _relative.Children.Add(
                textLabel,
                Constraint.RelativeToView(_logo, (parent, v) => v.X - 2 * Design.DefPadding),
                Constraint.RelativeToView(_logo, (parent, v) => v.Y + v.Height + Design.DefPadding * 2),
                Constraint.RelativeToView(_logo, (parent, v) => v.Width + 4 * Design.DefPadding));

            // X of 2·DefPadding and a width of parent minus 4·DefPadding give equal margins on
            // both sides.
            _relative.Children.Add(
                _password,
                Constraint.RelativeToParent(parent => Design.DefPadding * 2),
                Constraint.RelativeToView(textLabel, (parent, v) => v.Y + v.Height + Design.DefPadding * 2),
                Constraint.RelativeToParent(parent => parent.Width - Design.DefPadding * 4));

            var line = new RelativeLayout
            {
                BackgroundColor = MyColor.Gray
            };
            // A 0.5-high gray strip 5 units above the field's bottom edge serves as its underline
            // and follows the field's position and width.
            _relative.Children.Add(
                line,
                Constraint.RelativeToView(_password, (parent, v) => v.X),
                Constraint.RelativeToView(_password, (parent, v) => v.Y + v.Height - 5),
                Constraint.RelativeToView(_password, (parent, v) => v.Width),
                Constraint.RelativeToView(_password, (parent, v) => 0.5));

            _entry = CreatorElements.CreateFillButton("Ввод");
            _entry.FontSize = 15;
            _entry.Clicked += Entry_Clicked;
            // The two buttons split the field: each is half its width minus 4, and the second
            // starts at half plus 4, leaving an 8-unit gap. A 300-wide field gives two 146-wide
            // buttons at X+0 and X+154.
            _relative.Children.Add(
                _entry,
                Constraint.RelativeToView(_password, (parent, v) => v.X),
                Constraint.RelativeToView(_password, (parent, v) => v.Y + v.Height + Design.DefPadding),
                Constraint.RelativeToView(_password, (parent, v) => v.Width / 2 - 4),
                Constraint.RelativeToParent(parent => parent.Height / 14));

            _recovery = CreatorElements.CreateStrokeButton("Выслать ещё раз");
            _recovery.FontSize = 15;
            _recovery.Clicked += Recovery_Clicked;
            _relative.Children.Add(
                _recovery,
                Constraint.RelativeToView(_password, (parent, v) => v.X + v.Width / 2 + 4),
                Constraint.RelativeToView(_password, (parent, v) => v.Y + v.Height + Design.DefPadding),
                Constraint.RelativeToView(_password, (parent, v) => v.Width / 2 - 4),
                Constraint.RelativeToParent(parent => parent.Height / 14));

            _relative.Children.Add(ActivityIndicator,
            Constraint.RelativeToParent(parent => parent.Width / 2 - ActivityIndicator.Width / 2),
            Constraint.RelativeToView(_entry, (parent, v) => v.Y + v.Height + 15));

            // The whole layout sits inside the base page's Rl with a 5-unit inset on every side.
            Rl.Children.Add(_relative,
                Constraint.Constant(5),
                Constraint.Constant(5),
                Constraint.RelativeToParent(parent => parent.Width - 10),
                Constraint.RelativeToParent(parent => parent.Height - 10));

            Content = Rl;
        }

        void Recovery_Clicked(object sender, EventArgs e)
        {
            // Remove(0, 3) drops the first three characters and Replace strips spaces, so "ab 12
            // 34" becomes "1234". A phone shorter than three characters throws
            // ArgumentOutOfRangeException.
            SettingProject.Service.Registration(UserInformation.Phone.Remove(0, 3).Replace(" ", ""), UserInformation.Name);
        }

        private void Entry_Clicked(object sender, EventArgs e)
        {
            // IsLoading is cleared on the main thread after the call returns or throws, whether or
            // not a guid came back.
            this.IsLoading = true;
            System.Threading.Tasks.Task.Run(async () =>
            {
                string userGuid = null;
                try
                {
                    userGuid = await SettingProject.Service.AuthorizeWithPhone(
                        UserInformation.Phone.Remove(0, 3).Replace(" ", ""),
                        _password.Text);
                }
                catch (Exception)
                {
                    // The guid stays null, so the callback below only clears IsLoading.
                    SettingProject.CreateToast("Ошибка", "Не удалось войти", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Error);
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    {
                        // The guid is assigned even when null, so a failed attempt clears any
                        // earlier UserInformation.UserGuid.
                        UserInformation.UserGuid = userGuid;
                        if (!string.IsNullOrEmpty(UserInformation.UserGuid))
                        {
                            UserInformation.Sotial.UserTypeAuth = "Phone";
                            var user = new User
                            {
                                Guid = UserInformation.UserGuid,
                                Name = UserInformation.Name,
                                FamaliName = UserInformation.FamaliName,
                                Id = 0,
                                UserTypeAuth = UserInformation.Sotial.UserTypeAuth
                            };
                            App.UserRepository.SaveItem(user);

                            // GetFigures is called synchronously here on the main thread. A null
                            // result is treated as an empty collection in the loop below.
                            var collection = SettingProject.Service.GetFigures();

                            // Local figures are cleared before the server list is written, so the
                            // store holds only this account's figures without duplicates. A failed
                            // fetch (already reported through ErrorEvent) leaves it empty.
                            App.FigureRepository.ClearItems();

                            foreach (var item in (collection ?? new CollectionOfFigure()).CollectionFigure)
                            {
                                // The cast requires each item's ImageSource to be a
                                // UriImageSource; otherwise `as` yields null and reading Uri
                                // throws.
                                FigureBd fig = new FigureBd
                                {
                                    Id = 0,
                                    PhotoId = item.Id,
                                    ImageSource = (item.ImageSource as UriImageSource).Uri.ToString(),
                                    Mark = item.Mark
                                };
                                App.FigureRepository.SaveItem(fig);
                            }
                            // A newly registered user sees the welcome screen before home; the next
                            // page is opened before this one is closed.
                            ApplicationSetting.GoToPage(new BasePage(false) { BackgroundColor = MyColor.DarkGray, Content = CreatorElements.CreateScreenFirstEnter() });
                            ApplicationSetting.ClosePage(this);
                        }
                        this.IsLoading = false;
                    }
                });
            });
        }
    }
}
