/*
 * Pairs an image source with an integer mark, both fixed at construction while Id stays settable;
 * CollectionOfFigure only wraps a ready-made, initially empty list of them.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelmeTo
{
    /// <summary>
    /// Сохранённый образ с его оценкой
    /// </summary>
    public class Figure
    {
        public Figure(ImageSource imageSource, int mark)
        {
            ImageSource = imageSource;
            Mark = mark;
        }

        public int Id { get; set; }
        public ImageSource ImageSource { get; }
        public int Mark { get; }
    }

    public class CollectionOfFigure
    {
        public List<Figure> CollectionFigure { get; } = new List<Figure>();
    }
}
