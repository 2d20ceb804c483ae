/*
 * Shows the outcome of a vote between two photos. The constructor asks the service for the result
 * of the given photo IDs. It then builds the whole screen on the base page's relative layout: a
 * top action bar, the two photos side by side, a translucent dark layer over them, a heart on each
 * photo sized by its percentage with the percentage text below, and a bottom bar. Tapping the
 * bottom bar records the winning photo, opens its page and closes this one. Size-change handlers
 * force new layout passes so that positions depending on measured sizes are recomputed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using WelmeTo.DesignFiles;

namespace WelmeTo.Pages
{
    /// <summary>
    /// Класс страницы с результатом голосования
    /// </summary>
    public class VoitingResultPage : GeneralPages.BasePage
    {
        /// <summary>
        /// Основной RelativeLayout для первого фото
        /// </summary>
        private RelativeLayout _relativeFoto1;

        /// <summary>
        /// Основной RelativeLayout для второго фото
        /// </summary>
        private RelativeLayout _relativeFoto2;

        /// <summary>
        /// Нижняя панель навигации
        /// </summary>
        private RelativeLayout _bottomActionBar;

        /// <summary>
        /// Полученный результат после обработки
        /// </summary>
        private readonly VotingResult _votingResult;

        /// <summary>
        /// Изображение для первого фото
        /// </summary>
        private Image _img1;

        /// <summary>
        /// Изображение для второго фото
        /// </summary>
        private Image _img2;

        /// <summary>
        /// Элемент сердца для первого фото
        /// </summary>
        private Image _heartImageOne;

        /// <summary>
        /// Элемент сердца для второго фото
        /// </summary>
        private Image _heartImageTwo;

        /// <summary>
        /// Элемент Label для первого фото
        /// </summary>
        private VoitingResultLabel _label1;

        /// <summary>
        /// Элемент Label для второго фото
        /// </summary>
        private VoitingResultLabel _label2;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="fotoIds">Полученые Ids фотографий</param>
        /// <param name="pathF">Путь первого фото</param>
        /// <param name="pathS">Путь второго фото</param>
        /// <param name="qr">Путь изображения QR</param>
        public VoitingResultPage(FotoIds fotoIds, string pathF, string pathS, string qr) : base(false)
        {
            // The result is fetched synchronously in the constructor, before any element is built.
            // The heart tiers, the labels and the tap handler all read from it.
            _votingResult = SettingProject.Service.GetVotingResult(fotoIds);

            _bottomActionBar = CreatorElements.CreateBottomActionBarGoNext();

            _bottomActionBar.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(o =>
                {
                    // Only the winning photo is carried forward. Its URI becomes the best photo,
                    // its ID is set for publishing, and its source, path and percentage go to the
                    // next page.
                    if (_votingResult.IsFirstImageVin)
                    {
                        UserInformation.BestPhoto = fotoIds.FirstPhotoUri;
                        ForPublishSotial.PhotoId = fotoIds.FirstPhotoId;
                        Main.ApplicationSetting.GoToPage(
                            new SelectedFotoPage(fotoIds.ImageSourceFirst,
                                fotoIds.FirstPhotoUri.ToString(), pathF,
                                fotoIds.FirstPhotoId,
                                _votingResult.VotingFirstFoto, false));
                    }
                    else
                    {
                        UserInformation.BestPhoto = fotoIds.SecondPhotoUri;
                        ForPublishSotial.PhotoId = fotoIds.SecondPhotoId;
                        Main.ApplicationSetting.GoToPage(
                            new SelectedFotoPage(fotoIds.ImageSourceSecond,
                                fotoIds.SecondPhotoUri.ToString(), pathS,
                                 fotoIds.SecondPhotoId,
                                _votingResult.VotingSecondFoto, false));
                    }
                    // Stored photo information is cleared, and this page closed, only after
                    // GoToPage for the chosen photo has returned.
                    SettingProject.RemovePhotoInformation();
                    Main.ApplicationSetting.ClosePage(this);
                })
            });

            // The bottom bar is a fixed 80 high and pinned to the bottom edge. The photo heights
            // below are derived from its measured height.
            Rl.Children.Add(_bottomActionBar,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Height - 80),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => 80));

            _relativeFoto1 = new RelativeLayout();

            _img1 = new Image {Source = ImageSource.FromFile(pathF), Aspect = Aspect.AspectFit};
            // Each time the first image is resized, its inner layout is forced again. The second
            // image has no such handler.
            _img1.SizeChanged += img1_SizeChanged;

            _relativeFoto1.Children.Add(_img1,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 0),

                Constraint.RelativeToParent(
                    parent => parent.Width),

                Constraint.RelativeToParent(
                    parent => parent.Height));

            _relativeFoto1.ForceLayout();

            // The photos start below the 60-high top bar, and each takes half the width minus 1.5,
            // leaving a 3-unit gap. On a 400-wide page, each photo is 198.5 wide and the second
            // begins at 201.5. Their height is whatever remains between the top bar and the bottom
            // bar.
            Rl.Children.Add(_relativeFoto1,
               Constraint.Constant(0),
               Constraint.RelativeToParent(parent => 60),
               Constraint.RelativeToParent(parent => (parent.Width / 2) - 1.5),
               Constraint.RelativeToView(_bottomActionBar,
                   (parent, v) => (parent.Height - (v.Height) - 60)));

            _relativeFoto2 = new RelativeLayout();

            _img2 = new Image { Aspect = Aspect.AspectFit, Source = ImageSource.FromFile(pathS) };
            _relativeFoto2.Children.Add(_img2,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            Rl.Children.Add(_relativeFoto2,
               Constraint.RelativeToParent(parent => (parent.Width / 2) + 1.5),
               Constraint.RelativeToParent(parent => 60),
               Constraint.RelativeToParent(parent => (parent.Width / 2) - 1.5),
               Constraint.RelativeToView(_bottomActionBar,
                   (parent, v) => (parent.Height - (v.Height) - 60)));

            // This translucent dark layer starts at y 60 with a height of the parent height minus
            // 140. That is the band between the 60-high top bar and the 80-high bottom bar, and it
            // is drawn above both photos.
            var relativeFotoMin = new RelativeLayout
            {
                BackgroundColor = MyColor.DarkGray,
                Opacity = 0.75
            };

            Rl.Children.Add(relativeFotoMin,
               Constraint.RelativeToParent(parent => 0),
               Constraint.RelativeToParent(parent => 60),
               Constraint.RelativeToParent(parent => parent.Width),
               Constraint.RelativeToParent(parent => (parent.Height) - 140)
               );

            // The top bar is added after the photos and the dark layer, so it is drawn above them.
            Rl.Children.Add(new ActionBar {IsBackCommand = true},
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.Constant(60));

            _heartImageOne = new Image { Aspect = Aspect.Fill };
            _heartImageOne.SizeChanged += heartImage_SizeChanged;

            _label1 = new VoitingResultLabel
            {
                Text = _votingResult.VotingFirstFoto + " %"
            };

            // The percentage picks one of four heart images and sizes: below 41 gives 20, 41 to
            // below 61 gives 35, 61 to below 81 gives 50, and 81 and up gives 65. For 55, the
            // heart is heart_40_yellow at 35×35. A negative value matches no branch, leaving the
            // heart with no source and no requested size.
            if ((_votingResult.VotingFirstFoto >= 0) &&
                (_votingResult.VotingFirstFoto < 41))
            {
                _heartImageOne.Source = "heart_20_yellow";
                _heartImageOne.HeightRequest = 20;
                _heartImageOne.WidthRequest = 20;
            }
            else if ((_votingResult.VotingFirstFoto >= 41) &&
                     (_votingResult.VotingFirstFoto < 61))
            {
                _heartImageOne.Source = "heart_40_yellow";
                _heartImageOne.HeightRequest = 35;
                _heartImageOne.WidthRequest = 35;
            }
            else if ((_votingResult.VotingFirstFoto >= 61) &&
                     (_votingResult.VotingFirstFoto < 81))
            {
                _heartImageOne.Source = "heart_60_yellow";
                _heartImageOne.HeightRequest = 50;
                _heartImageOne.WidthRequest = 50;
            }
            else if (_votingResult.VotingFirstFoto >= 81)
            {
                _heartImageOne.Source = "heart_80_yellow";
                _heartImageOne.HeightRequest = 65;
                _heartImageOne.WidthRequest = 65;
            }

            // The heart is centred on the first photo. Its own Width and Height are -1 until it is
            // measured, and its SizeChanged handler forces a relayout so the position is
            // recomputed with the real size.
            Rl.Children.Add(_heartImageOne,
                Constraint.RelativeToView(_relativeFoto1,
                    (parent, v) =>
                        ((v.Width / 2)) - (_heartImageOne.Width / 2)),
                Constraint.RelativeToView(_relativeFoto1,
                    (parent, v) =>
                        ((v.Y + v.Height / 2)) - (_heartImageOne.Height / 2)));

            _heartImageTwo = new Image { Aspect = Aspect.Fill };
            _heartImageTwo.SizeChanged += heartImage_SizeChanged;

            _label2 = new VoitingResultLabel
            {
                Text = _votingResult.VotingSecondFoto + " %"
            };

            // Same tiers as the first photo. For 70, the second heart is heart_60_yellow at 50×50.
            if (_votingResult.VotingSecondFoto >= 0 &&
                (_votingResult.VotingSecondFoto < 41))
            {
                _heartImageTwo.Source = "heart_20_yellow";
                _heartImageTwo.HeightRequest = 20;
                _heartImageTwo.WidthRequest = 20;
            }
            else if ((_votingResult.VotingSecondFoto >= 41) &&
                    (_votingResult.VotingSecondFoto < 61))
            {
                _heartImageTwo.Source = "heart_40_yellow";
                _heartImageTwo.HeightRequest = 35;
                _heartImageTwo.WidthRequest = 35;
            }
            else if ((_votingResult.VotingSecondFoto >= 61) &&
                     (_votingResult.VotingSecondFoto < 81))
            {
                _heartImageTwo.Source = "heart_60_yellow";
                _heartImageTwo.HeightRequest = 50;
                _heartImageTwo.WidthRequest = 50;
            }
            else if (_votingResult.VotingSecondFoto >= 81)
            {
                _heartImageTwo.Source = "heart_80_yellow";
                _heartImageTwo.HeightRequest = 65;
                _heartImageTwo.WidthRequest = 65;
            }

            // The second photo begins at the middle of the page, so its X is added to centre the
            // heart; the first photo starts at 0 and needs no X offset. Both start below the top
            // bar, so their Y is added.
            Rl.Children.Add(_heartImageTwo,
                Constraint.RelativeToView(_relativeFoto2,
                    (parent, v) =>
                        ((v.X + v.Width / 2)) - (_heartImageTwo.Width / 2)),
                Constraint.RelativeToView(_relativeFoto2,
                    (parent, v) =>
                        ((v.Y + v.Height / 2)) - (_heartImageTwo.Height / 2)));

            // The first label goes 5 below the winner's heart: below the first heart when the
            // first photo won, otherwise below the second. The constraint reads _heartImageTwo
            // while naming only _heartImageOne as its view, so changes to the second heart reach
            // it through the full relayout in heartImage_SizeChanged.
            Rl.Children.Add(_label1,
                Constraint.RelativeToView(_relativeFoto1,
                    (parent, v) => ((v.Width / 2) - _label1.Width / 2)),
                Constraint.RelativeToView(_heartImageOne,
                    (parent, v) =>
                        _votingResult.IsFirstImageVin
                            ? (v.Y + v.Height + 5)
                            : (_heartImageTwo.Y + _heartImageTwo.Height + 5)));

            // The second label copies the first label's Y, so both percentages share one row. It
            // is centred horizontally on the second photo.
            Rl.Children.Add(_label2,
                Constraint.RelativeToView(_relativeFoto2,
                    (parent, v) => (v.X + v.Width / 2 - _label2.Width / 2)),
                Constraint.RelativeToView(_label1,
                    (parent, v) => (v.Y)));

            // The activity indicator comes from the base page and is centred. Because it is added
            // last, it is drawn above everything else.
            Rl.Children.Add(ActivityIndicator,
                Constraint.RelativeToParent(parent => parent.Width/2 - ActivityIndicator.Width/2),
                Constraint.RelativeToParent(parent => parent.Height/2 - ActivityIndicator.Height/2));

            // The relative layout becomes the page content only after every child and constraint
            // is in place.
            Content = Rl;
        }

        /// <summary>
        /// Событие при изменении размера первого фото
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void img1_SizeChanged(object sender,EventArgs e)
        {
            // Re-runs the constraints of the first photo's layout once the image has its new size.
            _relativeFoto1.ForceLayout();
        }

        /// <summary>
        /// Событие при изменении размера изображения сердца
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void heartImage_SizeChanged(object sender,EventArgs e)
        {
            // Re-runs every constraint on the page layout. This gives the current values to the
            // hearts and labels whose positions use a heart's measured size, including the first
            // label, which reads the second heart.
            Rl.ForceLayout();
        }
    }
}
