/*
 * A bottom bar with two modes chosen by NeedToDelete. In camera mode it is yellow, and a tap opens
 * TwoPhotoView through Main.ApplicationSetting.GoToPage. In delete mode it is red with a trash
 * icon and label, and a tap runs DeleteCommand. The constructor loads the XAML, subscribes the bar
 * to its own PropertyChanged and installs the camera tap. The handler then rebuilds
 * MainStackLayout's children and tap recognizer each time NeedToDelete changes value.
 */
using System.Windows.Input;
using WelmeTo.Pages;
using Xamarin.Forms;

namespace WelmeTo.DesignFiles
{
    public partial class BottomBar : StackLayout
    {
        /// <summary>
        /// Defaults to false, the camera mode; SetValue raises PropertyChanged only on a real
        /// change, so assigning false at start does not rebuild the bar.
        /// </summary>
        public static readonly BindableProperty NeedToDeleteProperty =
            BindableProperty.Create<BottomBar, bool>(p => p.NeedToDelete, false);

        /// <summary>
        /// Defaults to null; the delete tap then does nothing, because it calls the command through
        /// a null-conditional.
        /// </summary>
        public static readonly BindableProperty DeleteCommandProperty =
            BindableProperty.Create<BottomBar, ICommand>(p => p.DeleteCommand, null);

        public BottomBar()
        {
            // Must run first: it creates MainStackLayout from the XAML, which the lines below use.
            InitializeComponent();

            PropertyChanged += BottomBar_PropertyChanged;

            // Until NeedToDelete first changes, this tap is the only action and the layout shows
            // the camera image from the XAML.
            MainStackLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                //Если кнопка "удалить фигуру" не активна - делаем снимок
                Command = new Command(act =>
                {
                    Main.ApplicationSetting.GoToPage(new TwoPhotoView());
                })
            });
        }


        private void BottomBar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The string literal must match the property name; renaming NeedToDelete without
            // changing it stops every mode switch.
            if (e.PropertyName == "NeedToDelete")
            {
                if (NeedToDelete)
                {
                    BackgroundColor = Color.Red;
                    // Clearing first makes each switch replace the bar's content rather than
                    // append to it.
                    MainStackLayout.Children.Clear();
                    MainStackLayout.Children.Add(new Image
                    {
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = 40,
                        Source = "trash.png"
                    });

                    MainStackLayout.Children.Add(new Label
                    {
                        TextColor = Color.White,
                        Text = "Удалить выбранные",
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    });

                    // The old camera tap has to be removed, otherwise one tap would both delete
                    // and open the photo page.
                    MainStackLayout.GestureRecognizers.Clear();

                    MainStackLayout.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(act =>
                        {
                            DeleteCommand?.Execute(null);
                        })
                    });
                }
                else
                {
                    // Back to camera mode; unlike delete mode, the image fills the bar and no
                    // label is added.
                    BackgroundColor = MyColor.Yellow;
                    MainStackLayout.Children.Clear();
                    MainStackLayout.Children.Add(new Image
                    {
                        Aspect = Aspect.AspectFit,
                        HeightRequest = 40,
                        Source = "camera",
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    });

                    MainStackLayout.GestureRecognizers.Clear();

                    MainStackLayout.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(act =>
                        {
                            //Если кнопка "удалить фигуру" не активна - делаем снимок
                            Main.ApplicationSetting.GoToPage(new TwoPhotoView());
                        })
                    });
                }
            }
        }

        public bool NeedToDelete
        {
            get { return (bool) GetValue(NeedToDeleteProperty); }
            set { SetValue(NeedToDeleteProperty, value); }
        }

        public ICommand DeleteCommand
        {
            get { return (ICommand) GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
    }
}
