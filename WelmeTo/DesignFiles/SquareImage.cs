/*
 * An Image that forwards presses and long presses to commands on its TwoImageClass binding
 * context. It picks the first or second image's command from its own X position. The constructor
 * connects its two events to private handlers, and OnPressEventChanged and OnLongPressEventChanged
 * raise those events. When the binding context changes, the pair's FirstId and SeconId are copied
 * into _tempFirstId and _tempSecondId.
 */
using System;
using WelmeTo.ViewModels;
using Xamarin.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WelmeTo.Annotations;

namespace WelmeTo.DesignFiles
{
    public class SquareImage:Image
    {
        public SquareImage ()
    	{
            this.LongPressEventChanged += SquareImage_LongPressEventChanged;
            this.PressEventChanged += SquareImage_PressEventChanged;
        }

        public static readonly BindableProperty CfIdProperty =
            BindableProperty.Create<SquareImage, int>(p => p.CfId, 0);


        public int _tempFirstId { get; set; }
        public int _tempSecondId { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            TwoImageClass item = this.BindingContext as TwoImageClass;

            // A context of any other type leaves the stored ids at their previous values.
            if (item != null)
            {
                _tempFirstId = item.FirstId;
                _tempSecondId = item.SeconId;
            }
        }
        private void SquareImage_PressEventChanged(object sender, PropertyChangedEventArgs e)
        {
            var context = BindingContext as TwoImageClass;
            if (context != null)
            {
                // Only an X strictly between 9 and 11 counts as the first image. For example, X =
                // 10.4 runs the first command and X = 170 runs the second, so the first image has
                // to be laid out at 10.
                if (Math.Abs(this.X - 10) < 1)
                {
                    context.PressToFirstImageCommand.Execute(null);
                }
                else
                {
                    context.PressToSecondImageCommand.Execute(null);
                }
            }
        }

      

        public int CfId
        {
            get { return (int)GetValue(CfIdProperty); }
            set { SetValue(CfIdProperty, value); }
        }
        private void SquareImage_LongPressEventChanged(object sender, PropertyChangedEventArgs e)
        {
            TwoImageClass photo = this.BindingContext as TwoImageClass;
            if (photo != null)
            {
                if (Math.Abs(this.X - 10) < 1)
                {
                    photo.LongPressToFirstImageCommand.Execute(null);
                }
                else
                {
                    photo.LongPressToSecondImageCommand.Execute(null);
                }
            }
        }

        public event PropertyChangedEventHandler LongPressEventChanged;

        /// <summary>
        /// The args name defaults to the caller's member name; the handlers in this class ignore
        /// the args.
        /// </summary>
        public void OnLongPressEventChanged([CallerMemberName] string propertyName = null)
        {
            LongPressEventChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PressEventChanged;

        public void OnPressEventChanged([CallerMemberName] string propertyName = null)
        {
            PressEventChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
