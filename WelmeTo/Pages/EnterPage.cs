/*
 * Builds the entry screen, with name and phone fields, a registration button and two social
 * sign-in tiles, laid out in a RelativeLayout chain where each element is placed from the one
 * above it. The phone field keeps a "+7 " prefix and inserts group spaces as digits are typed, and
 * the button is enabled only once the text reaches 16 characters. Registration runs the service
 * call on a worker thread, then returns to the main thread to open RegistrationPage. A social
 * login arrives through UserInformation.IsUserLoginChanged, whose handler gets a Guid, stores the
 * user and the figure list locally, and swaps this page for ClientView.
 */
using System;
using System.Threading.Tasks;
using WelmeTo.Main;
using WelmeTo.Pages.GeneralPages;
using Xamarin.Forms;

namespace WelmeTo.Pages
{
    public class EnterPage : BasePage
    {
        private readonly RelativeLayout _relative;

        private readonly EnterEntry _entryLogin;
        private readonly EnterEntry _entryPhone;
        private readonly EnterButton _enterButton;
        private readonly EnterLabel _enterWith;
        /// <summary>
        /// Laid out by constraints that read its Width, so its real size is only known after
        /// measuring, and Logo_SizeChanged re-runs the layout.
        /// </summary>
        private readonly StackLayout _logo;

        public EnterPage() : base(false)
        {
            _entryLogin = new EnterEntry { Placeholder = "Имя" };
            _entryPhone = new EnterEntry {Placeholder = "Номер телефона", Keyboard = Keyboard.Telephone, MaxLength = 16};

            _enterWith = new EnterLabel { Text = "Войти через", FontSize = 17};

            // Subscribed for the page's lifetime and removed only after a successful social login,
            // in that handler.
            UserInformation.IsUserLoginChanged += UserInformation_isUserLoginChanged;

            _relative = new RelativeLayout
            {
                BackgroundColor = MyColor.Transparent
            };

            _logo = CreatorElements.CreateMainLogo();

            _enterWith.SizeChanged += EnterWith_SizeChanged;

            // Centred horizontally from its own measured width and placed at one seventh of the
            // parent height, with a fixed 170 by 60 box.
            _relative.Children.Add(_logo,
                Constraint.RelativeToParent(parent => (parent.Width/2) - (_logo.Width/2)),
                Constraint.RelativeToParent(parent => (parent.Height/7)),
                Constraint.Constant(170),
                Constraint.Constant(60));

            _logo.SizeChanged += Logo_SizeChanged;

            // The loading indicator sits centred just below the logo. It follows the logo's final
            // position because it is constrained to that view.
            _relative.Children.Add(ActivityIndicator,
                Constraint.RelativeToView(_logo, (parent, v) =>
                v.X + (v.Width / 2) - (ActivityIndicator.Width/2)),
                Constraint.RelativeToView(_logo,
                    (parent, v) => v.Y + (v.Height)));

            _relative.Children.Add(_entryLogin,
                Constraint.RelativeToParent(parent => Design.DefPadding*3),
                Constraint.RelativeToParent(parent => (parent.Height)/3.4 + 0.5),
                Constraint.RelativeToParent(parent => parent.Width - Design.DefPadding*6));

            // Each 0.5-high gray strip under an entry takes that entry's X and width and sits 8
            // units above its bottom edge, so it reads as an underline.
            var lineLogin = new RelativeLayout
            {
                BackgroundColor = MyColor.Gray
            };

            _relative.Children.Add(lineLogin,
                Constraint.RelativeToView(_entryLogin, (parent, v) => v.X),
                Constraint.RelativeToView(_entryLogin, (parent, v) => v.Y + v.Height - 8),
                Constraint.RelativeToView(_entryLogin, (parent, v) => v.Width),
                Constraint.RelativeToView(_entryLogin, (parent, v) => 0.5));

            _entryPhone.TextChanged += EntryPhone_TextChanged;
            _entryPhone.Focused += EntryPhone_Focused;
            // One handler serves both events and tells them apart by FocusEventArgs.IsFocused.
            _entryPhone.Unfocused += EntryPhone_Focused;

            // Starts 27 below the login underline rather than the login entry, so the two fields
            // stay evenly spaced whatever the entry height is.
            _relative.Children.Add(_entryPhone,
                Constraint.RelativeToView(_entryLogin, (parent, v) => v.X),
                Constraint.RelativeToView(lineLogin, (parent, v) => v.Y + 27),
                Constraint.RelativeToView(_entryLogin, (parent, v) => v.Width));


            var linePhone = new RelativeLayout
            {
                BackgroundColor = MyColor.Gray
            };

            _relative.Children.Add(linePhone,
                Constraint.RelativeToView(_entryPhone, (parent, v) => v.X),
                Constraint.RelativeToView(_entryPhone, (parent, v) => v.Y + v.Height - 7),
                Constraint.RelativeToView(_entryPhone, (parent, v) => v.Width),
                Constraint.RelativeToView(_entryPhone, (parent, v) => 0.5));

            _enterButton = CreatorElements.CreateFillButton("Регистрация");
            _enterButton.Clicked += EnterButton_Clicked;

            // The button's top, left and width all come from the phone underline, and its height
            // is a constant 37.5.
            _relative.Children.Add(_enterButton,
                Constraint.RelativeToView(linePhone, (p, v) => v.X),
                Constraint.RelativeToView(linePhone, (p, v) => v.Y + 19),
                Constraint.RelativeToView(linePhone, (parent, v) => v.Width),
                Constraint.RelativeToParent(p => 37.5));

            // Width and height are null, so the label keeps its natural size. Its X uses its own
            // measured width, which is why EnterWith_SizeChanged forces a new layout.
            _relative.Children.Add(_enterWith,
                Constraint.RelativeToParent(
                    parent => parent.Width/2 - _enterWith.Width/2),
                Constraint.RelativeToView(
                    _enterButton, (p, v) => v.Y + v.Height + 40), null, null);

            var facebook = CreatorElements.CreateSotialButton(true);

            facebook.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(o => UserInformation.Sotial.Auth("Facebook"))
            });

            // The two tiles split the button width. Each is half minus 3, and vk starts 3 right of
            // facebook, so together they are 3 narrower than the button.
            _relative.Children.Add(facebook,
                Constraint.RelativeToView(_enterButton, (p, v) => v.X),
                Constraint.RelativeToView(_enterWith, (p, v) => v.Y + v.Height + 15),
                Constraint.RelativeToView(_enterButton, (p, v) => v.Width/2 - 3),
                Constraint.RelativeToParent(p => 38));


            var vk = CreatorElements.CreateSotialButton(false);

            vk.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(o => UserInformation.Sotial.Auth("VK"))
            });

            _relative.Children.Add(vk,
                Constraint.RelativeToView(facebook, (p, v) => v.X + v.Width + 3),
                Constraint.RelativeToView(_enterWith, (p, v) => v.Y + v.Height + 15),
                Constraint.RelativeToView(_enterButton, (p, v) => v.Width/2 - 3),
                Constraint.RelativeToParent(p => 38));

            // The scroll view is inset 5 on every side of Rl, so the form can scroll when the
            // keyboard or a short screen leaves too little height.
            Rl.Children.Add(new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = _relative
            }, Constraint.Constant(5), Constraint.Constant(5),
                Constraint.RelativeToParent(p => p.Width - 10),
                Constraint.RelativeToParent(p => p.Height - 10));

            Content = Rl;
        }

        public async void UserInformation_isUserLoginChanged(object sender, EventArgs e)
        {
            // The event's sender is treated as the boxed login flag, so true means a social login
            // has completed.
            if ((bool) sender)
            {
                // Exchanges the social name, id and auth type for a user Guid. An empty or null
                // Guid is handled as a failed login.
                UserInformation.UserGuid = await SettingProject.Service.SotialAuthorization(UserInformation.Name,
                    UserInformation.Sotial.SotialId, UserInformation.Sotial.UserTypeAuth);

                if (!string.IsNullOrEmpty(UserInformation.UserGuid))
                {
                    var user = new User
                    {
                        Guid = UserInformation.UserGuid,
                        Name = UserInformation.Name,
                        FamaliName = UserInformation.FamaliName,
                        Id = 0,
                        UserTypeAuth = UserInformation.Sotial.UserTypeAuth,
                        AvatarImageSource = UserInformation.AvatarImage.ToString(),
                        Token = UserInformation.Sotial.Token
                    };

                    App.UserRepository.SaveItem(user);

                    var collection = SettingProject.Service.GetFigures();

                    // The local figure table is emptied before refilling, so it mirrors the server
                    // list rather than accumulating duplicates. A failed fetch (already reported
                    // through ErrorEvent) leaves it empty.
                    App.FigureRepository.ClearItems();

                    // A null result from GetFigures is replaced by a new CollectionOfFigure, so
                    // the loop does not dereference null.
                    foreach (var figure in (collection ?? new CollectionOfFigure()).CollectionFigure)
                    {
                        // Only figures whose image is a UriImageSource are stored, as the URI
                        // string. Figures with other image sources are skipped.
                        var imageSource = figure.ImageSource as UriImageSource;

                        if (imageSource != null)
                        {
                            var figureBd = new FigureBd
                            {
                                Id = 0,
                                PhotoId = figure.Id,
                                ImageSource = imageSource.Uri.ToString(),
                                Mark = figure.Mark
                            };

                            App.FigureRepository.SaveItem(figureBd);
                        }
                    }

                    // Started without awaiting, so device registration neither delays nor blocks
                    // the move to ClientView.
                    Task.Run(() => { SettingProject.Service.AddNewDevice(ApplicationSetting.User.Guid); });

                    // The main screen is opened before this page is closed, so there is always a
                    // page on the stack. The closed page stops listening to later login changes.
                    UserInformation.IsUserLoginChanged -= UserInformation_isUserLoginChanged;
                    ApplicationSetting.GoToPage(new ClientView());
                    ApplicationSetting.ClosePage(this);

                    IsLoading = false;
                }
                else
                {
                    // On a failed exchange the social state is reset to a fresh SotialWork and the
                    // login flag is cleared, so the user can try again.
                    UserInformation.Sotial = new SotialWork();
                    UserInformation.IsUserLogin = false;
                }
            }
            else
            {
                IsLoading = false;
            }
        }

        private void EntryPhone_Focused(object sender, FocusEventArgs e)
        {
            if (e.IsFocused)
            {
                // On focus an empty field is seeded with "+7 ", the fixed prefix that
                // EntryPhone_TextChanged and EnterButton_Clicked expect.
                if (string.IsNullOrEmpty(_entryPhone.Text))
                    _entryPhone.Text = "+7 ";
            }
            else
            {
                // On leaving, a field that holds only the prefix is emptied again, so the
                // placeholder shows and the button stays disabled.
                if (_entryPhone.Text == "+7 ")
                    _entryPhone.Text = null;
            }
        }

        private void EntryPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both values must be non-null. When the focus handler sets Text to null, only the
            // enable check below runs.
            if (e.NewTextValue != null && e.OldTextValue != null)
            {
                if (e.NewTextValue.Length < e.OldTextValue.Length)
                {
                    // Deleting into the prefix, for example "+7 " to "+7", restores the old value,
                    // so the prefix cannot be erased.
                    if (_entryPhone.Text.Length == 2) 
                        _entryPhone.Text = e.OldTextValue;
                } 
                else if (e.NewTextValue.Length == 6)
                {
                    // Typing to length 6, "+7 912", appends a space and gives 7. The re-raised
                    // event sees 7, so no second space is added.
                    _entryPhone.Text += " ";
                }
                else if (e.NewTextValue.Length == 10)
                {
                    // Length 10, "+7 912 345", gets its space here. A backspace that shrinks to 6,
                    // 10 or 13 goes to the shrink branch, so no space is re-added.
                    _entryPhone.Text += " ";
                }
                else if (e.NewTextValue.Length == 13)
                {
                    // Length 13, "+7 912 345 67", gets the last space. Two more digits give 16,
                    // which is the entry's MaxLength.
                    _entryPhone.Text += " ";
                }
            }

            // Only a full 16-character number such as "+7 912 345 67 89" enables registration.
            // Anything shorter, or null, disables it.
            if (string.IsNullOrEmpty(_entryPhone.Text) || _entryPhone.Text.Length < 16)
            {
                _enterButton.IsEnabled = false;
            }
            else
            {
                _enterButton.IsEnabled = true;
            }
        }

        private string ControlPhoneEntryText(string entryText)
        {
            var text = entryText;

            if (entryText[0] != '+' && entryText[0] != '8')
            {
                return "";
            }

            if (entryText[0] == '+' && entryText[1] != '7')
            {
                text = "+";
            }
            else if (entryText[0] == '8')
            {
                if (entryText.Length == 1)
                {
                    text = "8 (";
                }
                if (entryText.Length > 3 && entryText.Length < 6)
                {
                    text = entryText;
                }
                if (entryText.Length == 6)
                {
                    text = entryText + ") ";
                }
                if (entryText.Length > 6)
                {
                    if (entryText.Length == 9)
                    {
                        text = entryText + "-";
                    }
                    else if (entryText.Length == 12)
                    {
                        text = entryText + "-";
                    }
                }
            }
            return text;
        }

        private void EnterWith_SizeChanged(object sender, EventArgs e)
        {
            // Forces a new layout, because the label's centring constraint uses a width that is
            // unknown until measuring.
            _relative.ForceLayout();
        }

        private void Logo_SizeChanged(object sender, EventArgs e)
        {
            _relative.ForceLayout();
        }

        private void EnterButton_Clicked(object sender, EventArgs e)
        {
            // Both fields are only checked for being non-empty here. The button itself is enabled
            // only by a full-length phone number.
            if (!string.IsNullOrEmpty(_entryLogin.Text) && !string.IsNullOrEmpty(_entryPhone.Text))
            {
                UserInformation.Name = _entryLogin.Text;
                UserInformation.Phone = _entryPhone.Text;

                IsLoading = true;

                // The registration call runs off the UI thread, and the page stays in its loading
                // state until the result is handled.
                Task.Run(() =>
                {
                    // Remove(0, 3) drops the "+7 " prefix and Replace removes the group spaces, so
                    // "+7 912 345 67 89" is sent as "9123456789".
                    var password = SettingProject.Service.Registration(
                        _entryPhone.Text.Remove(0, 3).Replace(" ", ""),
                        _entryLogin.Text);

                    // The reply is handled on the main thread because it changes the page and the
                    // loading state. An empty password only ends loading.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!string.IsNullOrEmpty(password))
                        {
                            UserInformation.Password = password;
                            ApplicationSetting.GoToPage(new RegistrationPage());
                            IsLoading = false;
                        }
                        else
                        {
                            IsLoading = false;
                        }
                    });
                });
            }
            else
            {
                SettingProject.CreateToast("Ошибка", "Заполните поля!", Toasts.Forms.Plugin.Abstractions.ToastNotificationType.Info);
            }
        }

        protected override void OnAppearing()
        {
            // Relays out on each appearance, so constraints that depend on measured sizes are
            // recomputed.
            _relative.ForceLayout();
        }
    }
}
