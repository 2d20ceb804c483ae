/*
 * Static factory methods that build fresh Xamarin.Forms view trees: the welcome screen, the logo,
 * filled and outlined buttons, social sign-in buttons, top action bars and several bottom action
 * bars. Most builders use a RelativeLayout whose constraint lambdas read a child's current Width
 * or Height, so they subscribe to SizeChanged and call ForceLayout to rerun the constraints once
 * that child has its measured size. No state is kept between calls: each call creates new views
 * and hands them to the caller. Only the start button on the welcome screen acts on shared state,
 * going through SettingProject's service and navigation.
 */
using System;
using WelmeTo.Pages;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace WelmeTo
{
    public static class CreatorElements
    {
        /// <summary>
        /// Builds the welcome screen: a title, three icon-and-text rows stacked under it, and a
        /// full-width start strip pinned to the bottom. Each row hangs off the row above it through
        /// RelativeToView, so moving or resizing the title shifts all three rows.
        /// </summary>
        public static RelativeLayout CreateScreenFirstEnter()
        {
            RelativeLayout relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent,
                Opacity = 1,
            };

            Label mainLabel = new ClientFirstLabel()
            {
                Text = "Приветствуем в \nприложении Look&Like!",
                VerticalOptions = LayoutOptions.FillAndExpand,
                Opacity = 1,
            };
            // The icons are placed from the title's Y and Height, so once the title has its real
            // height the layout must run again or the rows would overlap it.
            mainLabel.SizeChanged += (sender, e) => relative.ForceLayout();

            Image fotoImage = new Image
            {
                Source = "ye_ico_cam",
                Aspect = Aspect.AspectFit,
            };

            Label fotoLabel = new ClientLabelAbout
            {
                Text = "Делай 2 фотографии\nв различной одежде.",
                Opacity = 1,
            };

            Image qrImage = new Image
            {
                Source = "ye_ico_qr",
                Aspect = Aspect.AspectFit,
            };

            Label qrLabel = new ClientLabelAbout
            {
                Text = "Сканируй QR-код в\nпримерочной партнера.",
                TextColor = MyColor.White,
                Opacity = 1,
            };

            Image heartImage = new Image
            {
                Source = "ye_ico_heart",
                Aspect = Aspect.AspectFit,
            };

            Label heartLabel = new ClientLabelAbout
            {
                Text = "Узнай мнение пользователей,\nкакой образ подходит именно\nтебе.",
                TextColor = MyColor.White,
                Opacity = 1,
            };

            // The text labels are centred vertically with their own Height, which is only correct
            // after they are measured, so each size change lays the screen out again.
            heartLabel.SizeChanged += (sender, e) => relative.ForceLayout();
            qrLabel.SizeChanged += (sender, e) => relative.ForceLayout();
            fotoLabel.SizeChanged += (sender, e) => relative.ForceLayout();

            // The title starts two paddings in from the left and top. Its width leaves 4.5
            // paddings across, so the right margin is 2.5 paddings.
            relative.Children.Add(mainLabel,
                Constraint.RelativeToParent((parent) => Design.DefPadding * 2),
                Constraint.RelativeToParent((parent) => Design.DefPadding * 2),
                Constraint.RelativeToParent((parent) => parent.Width - Design.DefPadding * 4.5));

            // Square icon whose side is 16% of the parent width, for example 60 on a 375-wide
            // parent, placed two paddings below the title's bottom edge.
            relative.Children.Add(fotoImage,
                Constraint.RelativeToView(mainLabel, (parent, v) => v.X),
                Constraint.RelativeToView(mainLabel, (parent, v) => v.Y + v.Height + Design.DefPadding * 2),
                Constraint.RelativeToParent(parent => parent.Width * 0.16),
                Constraint.RelativeToParent(parent => parent.Width * 0.16));

            // One padding to the right of the icon, centred on it: the icon's middle is v.Y +
            // v.Height/2, minus half the label's height. No size is given, so the label keeps its
            // own measured size.
            relative.Children.Add(fotoLabel,
                Constraint.RelativeToView(fotoImage, (parent, v) => v.X + v.Width + Design.DefPadding),
                Constraint.RelativeToView(fotoImage, (parent, v) => v.Y + v.Height/2 - fotoLabel.Height/2));

            // Its X comes from mainLabel.X rather than from the view it is tied to, so every icon
            // stays left-aligned with the title. The fotoImage dependency supplies only the Y.
            relative.Children.Add(qrImage,
                Constraint.RelativeToView(fotoImage, (parent, v) => mainLabel.X),
                Constraint.RelativeToView(fotoImage, (parent, v) => v.Y + v.Height + Design.DefPadding * 2),
                Constraint.RelativeToParent(parent => parent.Width * 0.16),
                Constraint.RelativeToParent(parent => parent.Width * 0.16));

            relative.Children.Add(qrLabel,
                Constraint.RelativeToView(qrImage, (parent, v) => v.X + v.Width + Design.DefPadding),
                Constraint.RelativeToView(qrImage, (parent, v) => v.Y + v.Height/2 - qrLabel.Height/2));

            relative.Children.Add(heartImage,
                Constraint.RelativeToView(qrImage, (parent, v) => mainLabel.X),
                Constraint.RelativeToView(qrImage, (parent, v) => v.Y + v.Height + Design.DefPadding * 2),
                Constraint.RelativeToParent(parent => parent.Width * 0.16),
                Constraint.RelativeToParent(parent => parent.Width * 0.16));

            // This label alone gets an explicit size. Its width runs from its own left edge (icon
            // right plus one padding) to the parent's right edge, and its height is the icon
            // height plus 10, which leaves room for its three text lines.
            relative.Children.Add(heartLabel,
                Constraint.RelativeToView(heartImage, (parent, v) => v.X + v.Width + Design.DefPadding),
                Constraint.RelativeToView(heartImage, (parent, v) => v.Y + v.Height/2 - heartLabel.Height/2),
                Constraint.RelativeToView(heartImage, (parent, v) => parent.Width - (v.X + v.Width + Design.DefPadding)),
                Constraint.RelativeToView(heartImage, (parent,v) => v.Height + 10));

            StackLayout startButtonStackLayoutPadding = new StackLayout
            {
                BackgroundColor = MyColor.Yellow,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Tapping acts only when IsFollower() is false. In that case it pushes OptionPushPage
            // and then removes the first page in the stack. Because the push comes first, the new
            // page stays in the stack and becomes its root. When IsFollower() is true the tap does
            // nothing.
            startButtonStackLayoutPadding.GestureRecognizers.Add(
                new TapGestureRecognizer()
                {
                    Command = new Command(async o =>
                    {
                        if (!SettingProject.Service.IsFollower())
                        {
                            await SettingProject.PMain.Navigation.PushAsync(new WelmeTo.Pages.OptionPushPage());
                            SettingProject.PMain.Navigation.RemovePage(SettingProject.PMain.Navigation.NavigationStack[0]);
                        }
                    })
                });

            Label startLabel = new Label()
            {
                Text = "Начать",
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
                FontSize = 20,
                Opacity = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            startButtonStackLayoutPadding.Children.Add(startLabel);

            // Bottom strip one ninth of the parent height, spanning the full width. For a 900-high
            // parent it sits at Y 800 with height 100.
            relative.Children.Add(startButtonStackLayoutPadding,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Height - parent.Height / 9),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height / 9));

            return relative;
        } 

        /// <summary>
        /// Wraps the logo image in a transparent stack that fills the width. AspectFit keeps the
        /// logo's proportions within whatever height the stack gives it.
        /// </summary>
        public static StackLayout CreateMainLogo()
        {
            var logoLayout = new StackLayout()
            {
                BackgroundColor = MyColor.Transparent, 
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var logo = new Image
            {
                Source = "logo",
                Aspect = Aspect.AspectFit
            };

            logoLayout.Children.Add(logo);

            return logoLayout;
        }

        /// <summary>
        /// Yellow EnterButton carrying the caller's text.
        /// </summary>
        public static EnterButton CreateFillButton(string text)
        {
            return new EnterButton()
            {
                BackgroundColor = MyColor.Yellow,
                Text = text
            };
        }

        /// <summary>
        /// Builds an EnterButton with a transparent background and returns it typed as MainButton.
        /// This compiles only because EnterButton converts to MainButton, so callers see only
        /// MainButton's members.
        /// </summary>
        public static MainButton CreateStrokeButton(string text)
        {
            return new EnterButton()
            {
                BackgroundColor = MyColor.Transparent,
                Text = text
            };
        }

        /// <summary>
        /// Yellow bar with an icon and a caption, both as one group centred horizontally. The flag
        /// picks the caption, the image source and the icon size.
        /// </summary>
        public static RelativeLayout CreateSotialButton(bool facebook)
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow,
            };

            var label = new SotialLabelButton();
            label.SizeChanged += (sender, e) => relative.ForceLayout();

            var img = new Image
            {
                Aspect = Aspect.AspectFit,
            };
            // The icon's X uses both the icon's and the label's widths, so a size change on either
            // one must trigger a new layout.
            img.SizeChanged += (sender, e) => relative.ForceLayout();

            if (facebook)
            {
                label.Text = "Facebook";
                img.Source = "facebook";
            }
            else
            {
                label.Text = "Вконтакте";
                img.Source = "vk";
            }

            // Centres the icon-plus-5-gap-plus-label group. With a parent width of 300, icon 10
            // and label 70, the group is 85 wide, so the icon sits at 150 - 42.5 = 107.5 and the
            // label at 122.5. The icon is fixed at 10x18 when the flag is true and 22x14 when it
            // is false.
            relative.Children.Add(img,
                Constraint.RelativeToParent((parent) => parent.Width/2 - ((img.Width + 5 + label.Width)/2)),
                Constraint.RelativeToParent((parent) => (parent.Height/2) - img.Height/2),
                Constraint.RelativeToParent((parent) => (facebook) ? 10 : 22),
                Constraint.RelativeToParent((parent) => (facebook) ? 18 : 14));

            // The label follows the icon after the same 5-unit gap used in the centring sum, and
            // is centred vertically on it.
            relative.Children.Add(label,
                Constraint.RelativeToView(img, (parent, v) => v.X + v.Width + 5),
                Constraint.RelativeToView(img, (parent, v) => v.Y + v.Height/2 - label.Height/2));

            return relative;
        }

        /// <summary>
        /// Yellow top bar with the text logo centred and a menu icon area at the right edge that is
        /// vertically aligned with the logo's centre.
        /// </summary>
        public static RelativeLayout CreateUpActionBar()
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow,
            };

            var menuLayout = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var menu = new Image
            {
                Source = "menu",
                Aspect = Aspect.AspectFit
            };
            // The menu icon is centred with its own Width and Height, so its container must rerun
            // layout once it is measured.
            menu.SizeChanged += (sender, e) => menuLayout.ForceLayout();

            menuLayout.Children.Add(menu,
                Constraint.RelativeToParent(parent => parent.Width/2 - menu.Width/2),
                Constraint.RelativeToParent(parent => parent.Height/2 - menu.Height/2),
                Constraint.Constant(25),
                Constraint.Constant(20));

            var imageText = new Image
            {
                Source = "logo_text",
                Aspect = Aspect.AspectFit
            };

            // The logo's size moves the logo itself and also the menu container, whose Y comes
            // from the logo. Both layouts are refreshed.
            imageText.SizeChanged += (sender, e) =>
            {
                relative.ForceLayout();
                menuLayout.ForceLayout();
            };

            // The logo width scales with the display's horizontal DPI: Xdpi/600*235, so 300 dpi
            // gives 117.5. No height is set, so AspectFit derives it. On platforms other than iOS
            // the logo drops 7.5 below centre.
            relative.Children.Add(imageText,
                Constraint.RelativeToParent(parent => parent.Width/2 - imageText.Width/2),
                Constraint.RelativeToParent(parent => (Device.OS != TargetPlatform.iOS)
                    ? parent.Height/2 - imageText.Height/2 + 7.5
                    : parent.Height/2 - imageText.Height/2),
                Constraint.RelativeToParent(parent => SettingProject.Device.Display.Xdpi/600*235));

            // Menu touch area 56x40 flush with the right edge. Its top is the logo's vertical
            // centre minus half of 40, so both share a centre line.
            relative.Children.Add(menuLayout,
                Constraint.RelativeToParent(parent => parent.Width - 56),
                Constraint.RelativeToView(imageText, (parent, v) => v.Y + v.Height/2 - 40/2),
                Constraint.Constant(56), Constraint.Constant(40));

            return relative;
        }

        /// <summary>
        /// Same bar as CreateUpActionBar, plus a back icon on the left. The caller owns the Image
        /// and passes it in, so it keeps a reference, for example to attach its own tap handling.
        /// This method sets the image's source, aspect and layout handler.
        /// </summary>
        public static RelativeLayout CreateUpActionBarWithBackButton(Image back)
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow,
            };

            var menuLayout = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var menu = new Image
            {
                Source = "menu",
                Aspect = Aspect.AspectFit
            };
            menu.SizeChanged += (sender, e) => menuLayout.ForceLayout();

            menuLayout.Children.Add(menu,
                Constraint.RelativeToParent(parent => parent.Width/2 - menu.Width/2),
                Constraint.RelativeToParent(parent => parent.Height/2 - menu.Height/2),
                Constraint.Constant(25),
                Constraint.Constant(20));

            var imageText = new Image
            {
                Source = "logo_text",
                Aspect = Aspect.AspectFit
            };

            imageText.SizeChanged += (sender, e) =>
            {
                relative.ForceLayout();
                menuLayout.ForceLayout();
            };

            relative.Children.Add(imageText,
                Constraint.RelativeToParent(parent => parent.Width / 2 - imageText.Width / 2),
                Constraint.RelativeToParent(parent => (Device.OS != TargetPlatform.iOS)
                    ? parent.Height / 2 - imageText.Height / 2 + 7.5
                    : (parent.Height / 2 - imageText.Height / 2)),
                Constraint.RelativeToParent(parent => SettingProject.Device.Display.Xdpi / 600 * 235));

            var backLayout = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // These overwrite whatever Source and Aspect the caller set on the image.
            back.Source = "back";
            back.Aspect = Aspect.AspectFit;
            back.SizeChanged += (sender, e) =>
            {
                backLayout.ForceLayout();
                relative.ForceLayout();
            };

            // The back icon is fixed at 17x25 and centred inside its 60x50 container. The
            // container is larger than the icon, which gives a bigger touch area.
            backLayout.Children.Add(back,
                Constraint.RelativeToParent(parent => parent.Width/2 - back.Width/2),
                Constraint.RelativeToParent(parent => parent.Height/2 - back.Height/2),
                Constraint.Constant(17),
                Constraint.Constant(25));

            relative.Children.Add(menuLayout,
                Constraint.RelativeToParent(parent => parent.Width - 56),
                Constraint.RelativeToView(imageText, (parent, v) => v.Y + v.Height/2 - 40/2),
                Constraint.Constant(56), Constraint.Constant(40));

            // Back container 10 units from the left edge and centred on the logo's centre line,
            // the same way the menu area is (height 50, so half is 25).
            relative.Children.Add(backLayout,
                Constraint.RelativeToParent(parent => 10),
                Constraint.RelativeToView(imageText, (parent, v) => v.Y + v.Height/2 - 50/2),
                Constraint.Constant(60),
                Constraint.Constant(50));

            return relative;
        }

        /// <summary>
        /// Yellow bar with a camera image centred across one seventh of the width and spanning the
        /// full height. The image's X is W/2 - W/14. Every constraint reads only the parent, so no
        /// size-change handler is needed.
        /// </summary>
        public static RelativeLayout CreateBottomActionBarFoto()
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow
            };
            var image = new Image { Source = "camera" };


            relative.Children.Add(image,
                Constraint.RelativeToParent((parent) => parent.Width/2 - parent.Width/7/2),
                Constraint.RelativeToParent((parent) => 0),
                Constraint.RelativeToParent((parent) => parent.Width/7),
                Constraint.RelativeToParent((parent) => parent.Height));

            return relative;
        }

        /// <summary>
        /// Yellow bar with a two-line caption and an icon to its left, the pair placed roughly at
        /// the centre.
        /// </summary>
        public static RelativeLayout CreateBottomActionBarMap()
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow,
            };

            var label = new Label()
            {
                Text = "Проложить\nмаршрут",
                TextColor = MyColor.Black,
                FontSize = 18
            };
            label.SizeChanged += (sender, e) => relative.ForceLayout();

            // The label starts at W/2 - label.Width/3, a sixth of its width right of true centre,
            // which leaves room on the left for the icon. For W 360 and label width 90 the label
            // sits at 150.
            relative.Children.Add(label,
                Constraint.RelativeToParent((parent) => parent.Width / 2 - label.Width / 3),
                Constraint.RelativeToParent((parent) => (parent.Height / 2) - label.Height/2));

            var image = new Image { Aspect = Aspect.AspectFit, Source = "palcemark" };
            image.SizeChanged += (sender, e) => relative.ForceLayout();

            // The icon is 20 wide and 10 to the left of the label (120 in the example above). It
            // shares the label's top and height, so it grows with the caption's line count.
            relative.Children.Add(image,
                Constraint.RelativeToView(label, (parent, v) => v.X - image.Width - 10),
                Constraint.RelativeToView(label, (parent, v) => v.Y),
                Constraint.RelativeToView(label, (parent, v) => 20),
	            Constraint.RelativeToView(label, (parent, v) => v.Height));

            return relative;
        }

        /// <summary>
        /// Light bar that shows the given image source with the given text to its right, both
        /// centred vertically.
        /// </summary>
        public static RelativeLayout CreateBottomActionBarHomeStore(string sourceImage, string textLabel)
        {

            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.WhiteGray
            };

            var image = new Image
            {
                Source = sourceImage,
                Aspect = Aspect.AspectFit,
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            image.SizeChanged += (sender, e) => relative.ForceLayout();

            var label = new TwoFotoLabel()
            {
                Text = textLabel,
            };
            label.SizeChanged += (sender, e) => relative.ForceLayout();

            // The left margin equals the image's own current width. Y centres on the fixed
            // HeightRequest of 40, giving H/2 - 20. The width is 0.4 of the parent height, for
            // example 32 on an 80-high bar.
            relative.Children.Add(image,
                Constraint.RelativeToParent((parent) => image.Width),
                Constraint.RelativeToParent((parent) => (parent.Height / 2) - image.HeightRequest / 2),
                Constraint.RelativeToParent((parent) => parent.Height / 2 * 0.8));

            // The label follows the image after Design.DefPaddingForImage and is centred on the
            // image's laid-out height.
            relative.Children.Add(label,
                Constraint.RelativeToView(image, (parent, v) => v.X + v.Width + Design.DefPaddingForImage),
                Constraint.RelativeToView(image, (parent, v) => v.Y + v.Height / 2 - label.Height / 2));
            return relative;
        }

        /// <summary>
        /// Yellow bar split into two equal halves. Each half is its own RelativeLayout holding one
        /// centred label: an underlined ExtendedLabel on the left and a plain label on the right.
        /// Neither half has a gesture recogniser here, so any tap handling has to be added by the
        /// caller.
        /// </summary>
        public static RelativeLayout CreateBottomActionBarMark()
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow
            };


            var relativeComplain = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var complain = new ExtendedLabel()
            {
                Text = "Пожаловаться",
                IsUnderline = true,
                FontSize = 18,
                TextColor = MyColor.Black,
            };
            // Each label refreshes only its own half, because its centring reads its own size
            // within that half.
            complain.SizeChanged += (sender, e) => relativeComplain.ForceLayout();

            relativeComplain.Children.Add(complain,
                                Constraint.RelativeToParent((parent) => parent.Width / 2 - complain.Width / 2),
                                Constraint.RelativeToParent((parent) => parent.Height / 2 - complain.Height / 2));

            var relativeNext = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var next = new Label()
            {
                Text = "Следующий",
                FontSize = 18,
                TextColor = MyColor.Black
            };
            next.SizeChanged += (sender, e) => relativeNext.ForceLayout();

            relativeNext.Children.Add(next,
                                Constraint.RelativeToParent((parent) => parent.Width / 2 - next.Width / 2),
                                Constraint.RelativeToParent((parent) => parent.Height / 2 - next.Height / 2));

            relative.Children.Add(relativeComplain,
                                  Constraint.RelativeToParent((parent) => 0),
                                  Constraint.RelativeToParent((parent) => 0),
                                  Constraint.RelativeToParent((parent) => parent.Width / 2),
                                  Constraint.RelativeToParent((parent) => parent.Height));

            relative.Children.Add(relativeNext,
                                  Constraint.RelativeToParent((parent) => parent.Width / 2),
                                  Constraint.RelativeToParent((parent) => 0),
                                  Constraint.RelativeToParent((parent) => parent.Width / 2),
                                  Constraint.RelativeToParent((parent) => parent.Height));

            return relative;
        }

        /// <summary>
        /// Yellow bar whose single label covers the whole bar. The text is centred by XAlign/YAlign
        /// rather than by the label's position.
        /// </summary>
        public static RelativeLayout CreateBottomActionBarScane()
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow
            };

            var scan = new ExtendedLabel()
            {
                Text = "Сканировать",
                FontSize = 20,
                TextColor = MyColor.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                XAlign = TextAlignment.Center,
                YAlign = TextAlignment.Center,
            };

            scan.SizeChanged += (sender, e) => relative.ForceLayout();

            relative.Children.Add(scan,
                                Constraint.RelativeToParent((parent) => 0),
                                Constraint.RelativeToParent((parent) => 0),
                                Constraint.RelativeToParent((parent) => parent.Width),
                                Constraint.RelativeToParent((parent) => parent.Height));

            return relative;
        }

        /// <summary>
        /// When the flag is false the bar shows the save label centred in the left quarter, the
        /// share icon centred in the right half, and a 2-wide gray divider at the midpoint. When it
        /// is true the save label is hidden, the share area takes the full width and no divider is
        /// added.
        /// </summary>
        public static RelativeLayout CreateBottomActionBarSelected(bool isVatch)
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow,
            };

            var save = new BottomMenuLabel()
            {
                Text = "Сохранить",
                IsVisible = !isVatch
            };

            save.SizeChanged += (sender, e) => relative.ForceLayout();
            // The recogniser is added with no command or handler attached.
            save.GestureRecognizers.Add(new TapGestureRecognizer());

            var shareRelative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Transparent,
            };
            var share = new Image { Source = "share", Aspect = Aspect.AspectFit };
            share.SizeChanged += (sender, e) => shareRelative.ForceLayout();

            shareRelative.Children.Add(share,
                Constraint.RelativeToParent(parent => parent.Width / 2 - share.Width / 2),
                Constraint.RelativeToParent(parent =>
                {
                    share.HeightRequest = parent.Height / 3;
                    return parent.Height / 2 - share.HeightRequest * 3 / 4;
                }));


            // Centred on W/4 horizontally. Vertically it is raised by a quarter of its height (H/2
            // - 3/4 of its height), the same offset used for the share icon.
            relative.Children.Add(save,
                Constraint.RelativeToParent((parent) => parent.Width / 4 - save.Width / 2),
                Constraint.RelativeToParent((parent) => parent.Height / 2 - save.Height * 3 / 4));


            relative.Children.Add(shareRelative,
                Constraint.RelativeToParent(parent => (!isVatch) ? parent.Width / 2 : 0),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent((parent) => (!isVatch) ? parent.Width / 2 : parent.Width),
                Constraint.RelativeToParent((parent) => parent.Height));

            // Divider at W/2 - 1 with width 2, so it straddles the exact midpoint between the two
            // halves.
            if (!isVatch)
                relative.Children.Add(new RelativeLayout()
                { BackgroundColor = MyColor.Gray },
                    Constraint.RelativeToParent(parent => parent.Width / 2 - 1),
                    Constraint.RelativeToParent(parent => 0),
                    Constraint.RelativeToParent(parent => 2),
                    Constraint.RelativeToParent((parent) => parent.Height));

            return relative;
        }

        /// <summary>
        /// Yellow bar with one label centred horizontally and raised by a quarter of its height,
        /// using the same vertical rule as the save label.
        /// </summary>
        public static RelativeLayout CreateBottomActionBarGoNext()
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.Yellow,
            };

            var next = new BottomMenuLabel()
            {
                Text = "Далее"
            };

            next.SizeChanged += (sender, e) => relative.ForceLayout();

            relative.Children.Add(next,
                Constraint.RelativeToParent((parent) => parent.Width / 2 - next.Width / 2),
                Constraint.RelativeToParent((parent) => parent.Height / 2 - next.Height * 3 / 4));

            return relative;
        }

        /// <summary>
        /// Dark gray area that fills its parent, with a camera icon requested at 42x40 and centred
        /// by its measured size. SizeChanged reruns the layout once that size is known.
        /// </summary>
        public static RelativeLayout CreateDarkRelativeWithFoto()
        {
            var relative = new RelativeLayout()
            {
                BackgroundColor = MyColor.DarkGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var image = new Image { Source = "photo_c", Aspect = Aspect.AspectFit, WidthRequest = 42, HeightRequest = 40 };
            image.SizeChanged += (sender, e) => relative.ForceLayout();

            relative.Children.Add(image,
                Constraint.RelativeToParent((parent) => parent.Width / 2 - image.Width / 2),
                Constraint.RelativeToParent((parent) => parent.Height / 2 - image.Height / 2));

            return relative;
        }
    }
}
