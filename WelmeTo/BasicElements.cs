/*
 * Defines the app's reusable Xamarin.Forms controls: thin subclasses of XLabs and Forms views,
 * most of whose constructors preset colors from MyColor, alignment and borders, plus an image that
 * spins as a busy indicator and two slide-out menu panels. Subclasses such as EnterButton and
 * MenuButton inherit the press pulse that MainButton wires up in its constructor.
 * ScrollAnimatePannel opens a five-button navigation menu under a top action bar and pushes pages
 * through SettingProject.PMain.Navigation. BottomScrollAnimatePannel opens a two-button sharing
 * menu above a bottom bar and passes the choice to UserInformation.Sotial. Both panels keep the
 * menu inside a ScrollView whose content is twice the viewport height, show or hide it by changing
 * the scroll offset, and use a flag so only one toggle runs at a time.
 */
using System;
using Xamarin.Forms;
using XLabs;
using XLabs.Forms.Controls;
using WelmeTo.Main;
using WelmeTo.Pages.GeneralPages;
using WelmeTo.Pages;

namespace WelmeTo
{
    #region Local basic elements
    public class ProfileLabel : ExtendedLabel
    {
        public ProfileLabel()
        {
        }
    }

    public class ProfilePicker : Picker
    {
        public ProfilePicker() : base() { }
    }

    public class ProfileDatePicker : DatePicker
    {
        public ProfileDatePicker() : base() { }
    }

    public class ProfileEntry : MainEntry
    {
        public ProfileEntry() : base()
        {
            // StartAndExpand lets the entry take the spare width of its row while staying aligned
            // to the start edge.
            this.HorizontalOptions = LayoutOptions.StartAndExpand;
            this.HasBorder = false;
        }
    }
    #endregion

    #region Global basic elements
    public class LabelLogo : ExtendedLabel
    {
        public LabelLogo() : base() { }
    }

    public class LabelActionBarUp : ExtendedLabel
    {
        public LabelActionBarUp() : base()
        {
            this.XAlign = TextAlignment.Center;
            this.YAlign = TextAlignment.Center;
        }
    }

    public class LabelBetwenActionBarUp : ExtendedLabel
    {
        public LabelBetwenActionBarUp() : base()
        {
            this.FontAttributes = FontAttributes.Bold;
            this.XAlign = TextAlignment.Center;
            this.YAlign = TextAlignment.Center;
        }
    }

    public class MainLabel : ExtendedLabel
    {
        public MainLabel() : base()
        {
            this.BackgroundColor = MyColor.Transparent;
            this.TextColor = MyColor.Gray;
            this.XAlign = TextAlignment.Center;
        }
    }

    public class MainEntry : ExtendedEntry
    {
        public MainEntry() : base()
        {
            this.BackgroundColor = Xamarin.Forms.Color.Transparent;
            this.TextColor = MyColor.Black;
            this.PlaceholderTextColor = MyColor.Gray;
            this.HasBorder = false;
        }
    }

     public class MainButton : ExtendedButton
    {
        public MainButton()
            : base()
        {
            this.BorderRadius = 1;
            this.BorderWidth = 2;
            this.TextColor = MyColor.Black;
            this.BorderColor = MyColor.Yellow;

            // Subscribed in the constructor, so every MainButton and every subclass plays this
            // pulse. The async lambda returns at its first await, so other Clicked handlers, such
            // as the menu handlers below, are not held up by the 100 ms animation.
            this.Clicked += async (e,f) =>
                {
                    // Shrinks to 95% over 50 ms, then returns to full size over another 50 ms.
                    await this.ScaleTo(0.95, 50, Easing.CubicOut);
                    await this.ScaleTo(1, 50, Easing.CubicIn);
                };
        }
    }

    public class ImageCircle : Image
    {
        public ImageCircle()
            : base()
        {
        }
    }

    public class AdviceLabel : ExtendedLabel
    {
        public AdviceLabel()
            : base()
        {
            this.FontAttributes = FontAttributes.None;
            this.TextColor = MyColor.GrayToLabel;
        }
    }
    #endregion

    #region Enter page basic elements
    public class EnterLabel : MainLabel
    {
        public EnterLabel()
            : base()
        {
            // iOS keeps the font size inherited from the base label; every other platform gets 17.
            if(Device.OS != TargetPlatform.iOS)
                this.FontSize = 17;
        }
    }

    public class EnterEntry : MainEntry
    {
        public EnterEntry() : base()
        {
            this.HorizontalOptions = LayoutOptions.StartAndExpand;
            this.HasBorder = false;
        }
    }

    public class EnterButton : MainButton
    {
        public EnterButton() : base() { }
    }


    public class SotialLabelButton : ExtendedLabel
    {
        public SotialLabelButton()
            : base()
        {
            this.TextColor = MyColor.Black;
            this.HorizontalOptions = LayoutOptions.StartAndExpand;
        }
    }
    #endregion

    #region Registration basic elemnts
    public class RegistrationLabel : MainLabel
    {
        public RegistrationLabel()
            : base()
        {
            this.TextColor = MyColor.Gray;
            this.XAlign = TextAlignment.Center;
        }
    }
    #endregion

    #region ClientView basic elements
    public class ClientLabel : ExtendedLabel
    {
        public ClientLabel()
        {
            this.LineBreakMode = LineBreakMode.WordWrap;
            this.TextColor = MyColor.Gray;
        }
    }

    public class ClientScrollView : ScrollView
    {
        public ClientScrollView() { }
    }

    public class ClientFirstLabel : ExtendedLabel
    {
        public ClientFirstLabel()
        {
            this.TextColor = MyColor.White;
        }
    }

    public class ClientLabelAbout : ExtendedLabel
    {
        public ClientLabelAbout()
        {
            this.TextColor = MyColor.White;
        }
    }

    public class LabelForPushOption : ExtendedLabel
    {

        public LabelForPushOption()
        {
            this.TextColor = MyColor.White;
            this.XAlign = TextAlignment.Start;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.FontAttributes = FontAttributes.Bold;
            this.Opacity = 1;
        }
    }
    #endregion

    #region Upload foto basic elements
    /// <summary>
    /// Keeps MainButton's black text, yellow border and press pulse, and adds a yellow fill and a
    /// fixed height of 45, the unit that the two menu panels' heights are built around.
    /// </summary>
    public class MenuButton : MainButton
    {
        public MenuButton()
        {
            this.BackgroundColor = MyColor.Yellow;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.HorizontalContentAlignment = TextAlignment.Center;
            this.HeightRequest = 45;
        }
    }

    public class BottomMenuLabel : ExtendedLabel
    {
        public BottomMenuLabel()
        {
            this.TextColor = MyColor.Black;
        }
    }

    public class TwoFotoLabel : ExtendedLabel
    {
        public TwoFotoLabel()
        {
            this.TextColor = MyColor.Black;
            this.YAlign = TextAlignment.Center;
            this.XAlign = TextAlignment.Center;
        }
    }

    public class TwoFotoPageWaitLabel : ExtendedLabel
    {
        public TwoFotoPageWaitLabel()
        {
            this.TextColor = MyColor.Yellow;
            this.XAlign = TextAlignment.Center;
        }
    }

    public class TwoFotoScanLabel : ExtendedLabel
    {
        public TwoFotoScanLabel()
        {
            this.TextColor = MyColor.White;
            this.YAlign = TextAlignment.Center;
            this.XAlign = TextAlignment.Center;
        }
    }
    #endregion
   
    #region WayToStore basic elements
    public class WayToStoreMainLabel : ExtendedLabel
    {
        public WayToStoreMainLabel()
        {
            this.TextColor = MyColor.White;
            this.XAlign = TextAlignment.Start;
        }
    }

    public class WayToStoreWorkTimeLabel : ExtendedLabel
    {
        public WayToStoreWorkTimeLabel()
        {
            this.TextColor = MyColor.White;
            this.XAlign = TextAlignment.Center;
        }
    }

    public class WayToStoreLabel : ExtendedLabel
    {
        public WayToStoreLabel()
        {
            this.TextColor = MyColor.White;
        }
    }
    #endregion

    #region Product card basic elements
    public class NameCardProductLabel : ExtendedLabel
    {
        public NameCardProductLabel()
            : base()
        {
            this.XAlign = TextAlignment.Start;
        }
    }

    public class PriceCardProductLabel : ExtendedLabel
    {
        public PriceCardProductLabel()
            : base()
        {
            this.XAlign = TextAlignment.Start;
            this.FontAttributes = FontAttributes.Bold;
        }
    }

    public class DescriptionCardProductLabel : ExtendedLabel
    {
        public DescriptionCardProductLabel()
            : base()
        {

            this.XAlign = TextAlignment.Start;
        }
    }
    #endregion

    #region Other
    public class VoitingResultLabel : ExtendedLabel
    { 
        public VoitingResultLabel()
        {
            this.TextColor = MyColor.Yellow;
        }
    }

    public class SelectedFotoLabel : ExtendedLabel
    {
        public SelectedFotoLabel()
        {
            this.XAlign = TextAlignment.Center;
            this.YAlign = TextAlignment.Center;
        }
    }

    /// <summary>
    /// Image that shows the "time" resource and spins while IsRunning is true. Start and stop it
    /// through IsRunning rather than StartAnimation, because only the setter records the state and
    /// resets the rotation.
    /// </summary>
    public class ActivityIndicatorYellow : Image
    {
        public ActivityIndicatorYellow()
        {
            this.Source = "time";
        }

        private bool _isRunning;
        public void StartAnimation()
        {
            // A single long rotation of 10000 degrees over 100000 ms, about 36 degrees a second.
            // Setting IsRunning to false stops it and turns the image back to 0.
            this.RotateTo(10000.0, 100000, null);
        }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                // Only a real change does anything, so setting true twice does not start a second
                // rotation and setting false twice does not reset twice.
                if (value != _isRunning)
                {
                    _isRunning = value;
                    if (value)
                        StartAnimation();
                    else
                    {
                        // Stops the rotation in progress and snaps the image upright, so the next
                        // start rotates again from 0 toward 10000.
                        this.CancelAnimations();
                        Rotation = 0;
                    }
                }
            }
        }
    }
    #endregion

    #region ScrollAnimatePannel

    public class ScrollViewPannel : ExtendedScrollView
    {
        public ScrollViewPannel()
        {
        }
    }

    public class ScrollAnimatePannel : RelativeLayout
    {
        /// <summary>
        /// Created once by InitializeButtons through CreatePanel and stacked in _menuPanel in this
        /// order, top to bottom.
        /// </summary>
        private MenuButton _goHome;
        private MenuButton _sendToVoting;
        private MenuButton _estimate;
        private MenuButton _partners;
        private MenuButton _about;

        /// <summary>
        /// The action bar built by CreatorElements; its second child is the tap target that toggles
        /// the panel.
        /// </summary>
        private RelativeLayout _menuBtn;
        private StackLayout _menuPanel;
        public ScrollViewPannel Scroll;
        /// <summary>
        /// Back is assigned only when the constructor gets withBack true; otherwise it stays null.
        /// </summary>
        public Image Back;

        /// <summary>
        /// Each Clicked handler calls AnimatePanelShowClose before navigating. If a toggle is
        /// already running, that call returns at once but the navigation still happens.
        /// </summary>
        private void InitializeButtons()
        {
            _goHome = new MenuButton() { Text = "На главную страницу"};
            _goHome.Clicked += GoHome_Clicked;
            _sendToVoting = new MenuButton() { Text = "Отправить на голосование" };
            _sendToVoting.Clicked += SendToVoting_Clicked;
            _estimate = new MenuButton() { Text = " Оценить"};
            _estimate.Clicked += Estimate_Clicked;
            _partners = new MenuButton() { Text = " Партнеры" };
            _partners.Clicked += Partners_Clicked;
            _about = new MenuButton() { Text = " О приложении" };
            _about.Clicked += About_Clicked;
        }

        private void GoHome_Clicked(object sender, EventArgs e)
        {
            this.AnimatePanelShowClose();
            // Bypasses GoToThisPage's check on the current page type and hands a new ClientView to
            // ApplicationSetting.GoToPage.
            ApplicationSetting.GoToPage(new ClientView());
        }

        private void SendToVoting_Clicked(object sender, EventArgs e)
        {
            this.AnimatePanelShowClose();
            GoToThisPage(typeof(TwoFotoPage));
        }

        private void Estimate_Clicked(object sender, EventArgs e)
        {
            this.AnimatePanelShowClose();
             GoToThisPage(typeof(MarkPage));
        }

        private void Partners_Clicked(object sender, EventArgs e)
        {
            this.AnimatePanelShowClose();
            GoToThisPage(typeof(PartnerPage));
        }

        private void About_Clicked(object sender, EventArgs e)
        {
            this.AnimatePanelShowClose();
            GoToThisPage(typeof(AboutApplicationPage));
        }

        private void GoToThisPage(Type type)
        {
            // Compares only the top of the navigation stack. When the visible page already has
            // exactly this type, nothing is pushed, so tapping Partners on the partner page does
            // nothing. A page of the same type deeper in the stack does not block a new push.
            if (SettingProject.PMain.Navigation.NavigationStack[SettingProject.PMain.Navigation.NavigationStack.Count - 1].GetType() != type)
            {
                // Activator.CreateInstance needs a public parameterless constructor on the type,
                // and the result is cast to BasePage. The push is started without being awaited.
                BasePage newPage = (BasePage)Activator.CreateInstance(type);
                SettingProject.PMain.Navigation.PushAsync(newPage);
            }
        }

        public event EventHandler ShowChanged;
        /// <summary>
        /// Raises ShowChanged with null as the EventArgs, so handlers must not read e. The local
        /// copy means a handler removed between the check and the call still leaves a non-null
        /// delegate to invoke.
        /// </summary>
        protected virtual void OnShowChanged()
        {
            EventHandler handler = ShowChanged;
            if (handler != null)
                handler(this, null);
        }

        /// <summary>
        /// withBack picks the action bar with a back image whose tap pops one page; otherwise the
        /// plain bar is used.
        /// </summary>
        public ScrollAnimatePannel(bool withBack)
        {
            CreatePanel();

            // The scroll content is 460 tall, with an empty transparent half from 0 to 230 and the
            // menu from 230 to 460. In the 230-tall viewport, offset 230 shows the menu and offset
            // 0 shows only empty space.
            var layoutFather = new RelativeLayout
            {
                BackgroundColor = MyColor.Transparent,
                HeightRequest = 460
            };

            layoutFather.Children.Add(_menuPanel,
            Constraint.Constant(0),
            Constraint.RelativeToParent(parent =>
            {
                return 230;
            }),
            Constraint.RelativeToParent(parent =>
            {
                return parent.Width;
            }),

            Constraint.Constant(230));

            Scroll = new ScrollViewPannel()
            {
                BackgroundColor = MyColor.Transparent,
                Orientation = ScrollOrientation.Vertical,
                Content = layoutFather
            };

            if (withBack)
            {
                Back = new Image();
                Back.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async (o) => {
                        SettingProject.PMain.Navigation.PopAsync();
                    })
                });

                _menuBtn = CreatorElements.CreateUpActionBarWithBackButton(Back);
            }
            else
                _menuBtn = CreatorElements.CreateUpActionBar();

            // The bar's second child becomes the menu toggle. This needs CreatorElements to build
            // at least two children, and EnabledDisabledButtonMenu hides or shows this same child.
            _menuBtn.Children[1].GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((o) => {
                    AnimatePanelShowClose();
                })
            });

            // The bar sits at the top, full width and 80 tall. The scroll is then placed directly
            // under it by reading the bar's Y and Height.
            this.Children.Add(_menuBtn,
                 Constraint.Constant(0),
                 Constraint.Constant(0),
                 Constraint.RelativeToParent(parent =>
                 {
                     return parent.Width;
                 }),
                 Constraint.RelativeToParent(parent =>
                 {
                     return 80;
                 }));

            // Rotating the scroll 180 degrees flips what it shows, and rotating the panel another
            // 180 degrees makes 360 in total. As a result the menu appears upright with _goHome at
            // the top.
            Scroll.Rotation = 180;
            _menuPanel.Rotation = 180;

            this.Children.Add(Scroll,
            Constraint.Constant(0),
            Constraint.RelativeToView(_menuBtn, (parent, v) =>
            {
                return v.Y + v.Height;
            }),
            Constraint.RelativeToParent(parent =>
            {
                return parent.Width;
            }),
            Constraint.RelativeToView(_menuBtn, (parent, v) =>
            {
                // The height is fixed at 230 even though the constraint names _menuBtn; only the Y
                // constraint actually depends on the bar.
                return 230;
            }));

            // Moves the bar to the top of the z-order, above the scroll that was added after it.
            this.RaiseChild(_menuBtn);
        }

        /// <summary>
        /// The null check builds the buttons and panel only once. The constructor calls this first
        /// because its layout code reads _menuPanel.
        /// </summary>
        private void CreatePanel()
        {
            if (_menuPanel == null)
            {
                InitializeButtons();

                // The black background shows through the 1.5 spacing and top padding, drawing thin
                // dark lines between the yellow buttons.
                _menuPanel = new StackLayout
                {
                    HeightRequest = 230,
                    Children =
                    {
                        _goHome,
                        _sendToVoting,
                        _estimate,
                        _partners,
                        _about
                    },
                    Padding = new Thickness(0,1.5,0,0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 1.5,
                    BackgroundColor = MyColor.Black
                };
            }
        }

        private void EnabledDisabledButtonMenu(bool enabled)
        {
            // When false, this removes the bar's only tap path for opening or closing the menu.
            _menuBtn.Children[1].IsVisible = enabled;
        }

        private bool _panelShowing;
        private bool _isAnimating;
        /// <summary>
        /// async void, so callers cannot await it. ShowChanged fires before opening and after
        /// closing, so listeners see the change while the panel is hidden. PanelShowing flips only
        /// after the scroll completes; a tap while the scroll runs is ignored.
        /// </summary>
        public async void AnimatePanelShowClose()
        {
            if (_isAnimating)
                return;
            _isAnimating = true;
            if (!PanelShowing)
            {
                OnShowChanged();
                await Scroll.ScrollToAsync(0, 230, false);
            }
            else
            {
                await Scroll.ScrollToAsync(0, 0, false);
                OnShowChanged();
            }
            PanelShowing = !PanelShowing;
            _isAnimating = false;
        }

        /// <summary>
        /// A write only stores the flag: it does not scroll or raise ShowChanged. Setting it from
        /// outside therefore makes the next AnimatePanelShowClose take the other branch while the
        /// scroll stays where it is.
        /// </summary>
        public bool PanelShowing
        {
            get
            {
                return _panelShowing;
            }
            set
            {
                if (value != _panelShowing)
                {
                    _panelShowing = value;
                }
            }
        }
    }

    public class BottomScrollAnimatePannel : RelativeLayout
    {
        /// <summary>
        /// The only two entries in the sharing menu; both publish through PublishOnWall with a
        /// different network key.
        /// </summary>
        private MenuButton _facebook;
        private MenuButton _vk;

        private RelativeLayout _menuBtn;
        private StackLayout _menuPanel;
        public ScrollViewPannel Scroll;
        public Image Back;
        private RelativeLayout _blackLine;

        private void InitializeButtons()
        {
            _facebook = new MenuButton() { Text = "FACEBOOK" };
            _facebook.Clicked += Facebook_Clicked;
            _vk = new MenuButton() { Text = "ВКОНТАКТЕ" };
            _vk.Clicked += VK_Clicked;
        }

        private void Facebook_Clicked(object sender, EventArgs e)
        {
            this.AnimatePanelShowClose();
            // AnimatePanelShowClose returns at its first await, so publishing starts right away
            // without waiting for the panel to close.
            this.PublishOnWall("Facebook");
        }

        private void VK_Clicked(object sender, EventArgs e)
        {
            this.AnimatePanelShowClose();
            this.PublishOnWall("VK");
        }

        private void PublishOnWall(string socialType) 
        {
            // Sends the key, "Facebook" or "VK", together with whatever shop and photo ids
            // ForPublishSotial holds at tap time.
            UserInformation.Sotial.PublishNewNoteOnWall(socialType, ForPublishSotial.ShopId, ForPublishSotial.PhotoId);
        }

        public event EventHandler ShowChanged;
        protected virtual void OnShowChanged()
        {
            // Unlike the top panel, listeners here get EventArgs.Empty, and the delegate is read
            // twice without a local copy.
            if (ShowChanged != null)
                ShowChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// isVatch is passed straight to CreatorElements.CreateBottomActionBarSelected and is not
        /// otherwise used here.
        /// </summary>
        public BottomScrollAnimatePannel(bool isVatch)
        {
            CreatePanel();

            // The content is 276 tall, with the panel slot from 138 to 276 and nothing above it.
            // The 138-tall viewport at offset 0 shows only empty space. At offset 92 it shows
            // content 92 to 230, where the two buttons (45 + 1.5 + 45 = 91.5) sit at the bottom of
            // the viewport, resting on the bar.
            RelativeLayout layoutFather = new RelativeLayout
            {
                BackgroundColor = MyColor.Transparent,
                HeightRequest = 276
            };

            layoutFather.Children.Add(_menuPanel,
            Constraint.Constant(0),
            Constraint.RelativeToParent(parent =>
            {
                return 138;
            }),
            Constraint.RelativeToParent(parent =>
            {
                return  parent.Width;
            }),

            Constraint.Constant(138));

            Scroll = new ScrollViewPannel()
            {
                BackgroundColor = MyColor.Transparent,
                Orientation = ScrollOrientation.Vertical,
                Content = layoutFather
            };
            
            _menuBtn = CreatorElements.CreateBottomActionBarSelected(isVatch);


            _menuBtn.Children[1].GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((o) =>
                {
                    AnimatePanelShowClose();
                    
                })
            });

            // The bar is pinned to the parent's bottom 80 units. With a parent 600 tall it spans
            // 520 to 600, and the scroll starts at 520 - 138 = 382, just above it.
            this.Children.Add(_menuBtn,
                 Constraint.RelativeToParent(parent =>
                 {
                     return 0;
                 }),
                 Constraint.RelativeToParent(parent =>
                 {
                     return parent.Height - 80;
                 }),
                 Constraint.RelativeToParent(parent =>
                 {
                     return parent.Width;
                 }),
                 Constraint.RelativeToParent(parent =>
                 {
                     return 80;
                 }));

            this.Children.Add(Scroll,
            Constraint.Constant(0),
            Constraint.RelativeToView(_menuBtn, (parent, v) =>
            {
                return v.Y - 138;
            }),
            Constraint.RelativeToParent(parent =>
            {
                return parent.Width;
            }),
            Constraint.RelativeToView(_menuBtn, (parent, v) =>
            {
                return 138;
            }));

            // A 1-unit strip ending at the bar's top edge, shown only while the menu is open.
            _blackLine = new RelativeLayout()
            {
                BackgroundColor = MyColor.Black,
                IsVisible = false
            };

            this.Children.Add(_blackLine,
            Constraint.Constant(0),
            Constraint.RelativeToView(_menuBtn, (parent, v) =>
            {
                return v.Y - 1;
            }),
            Constraint.RelativeToParent(parent =>
            {
                return parent.Width;
            }),
            Constraint.Constant(1));

            // Puts the bar last in the z-order, above both the scroll and the line.
            this.RaiseChild(_menuBtn);
        }

        private void CreatePanel()
        {
            if (_menuPanel == null)
            {
                InitializeButtons();
                
                // Bottom padding of 1.5 and spacing of 1.5 over the black background leave dark
                // strips between and under the two yellow buttons.
                _menuPanel = new StackLayout
                {
                    HeightRequest = 92,
                    Children =
                    {
                        _facebook,
                        _vk
                    },
                    Spacing = 1.5,
                    Padding = new Thickness(0,0,0,1.5),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = MyColor.Black
                };
            }
        }

        private bool _panelShowing;
        private bool _isAnimating;
        /// <summary>
        /// Same ordering as the top panel: the line and event come before opening, and after the
        /// scroll when closing. The state flips only once the scroll has finished; a tap while the
        /// scroll runs is ignored.
        /// </summary>
        public async void AnimatePanelShowClose()
        {
            if (_isAnimating)
                return;
            _isAnimating = true;
            if (!PanelShowing)
            {
                OnShowChanged();
                _blackLine.IsVisible = true;
                await Scroll.ScrollToAsync(0, 92, false);
            }
            else
            {
                await Scroll.ScrollToAsync(0, 0, false);
                _blackLine.IsVisible = false;
                OnShowChanged();
            }
            PanelShowing = !PanelShowing;
            _isAnimating = false;
        }

        /// <summary>
        /// As in the top panel, a write only stores the flag: it does not move the scroll, touch
        /// _blackLine or raise ShowChanged.
        /// </summary>
        public bool PanelShowing
        {
            get
            {
                return _panelShowing;
            }
            set
            {
                if (value != _panelShowing)
                {
                    _panelShowing = value;
                }
            }
        }
    }
    #endregion

    #region CustomWebView
    public class CustomWebView : WebView
    { 
        public CustomWebView() : base() {}
    }
    #endregion

}
