/*
 * Models items for image lists that bind to the view. ImageClass carries one image with its
 * metadata and a selection flag, and TwoImageClass pairs two images for one row. In TwoImageClass,
 * the constructor wires four commands that forward taps and long taps on either image to
 * PressEventChanged or LongPressEventChanged. Only the selection flags raise PropertyChanged, so
 * other properties should be set before the object is bound.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WelmeTo.Annotations;
using Xamarin.Forms;
namespace WelmeTo.ViewModels
{
    

    public class ImageClass : INotifyPropertyChanged
    {
        /// <summary>
        /// These auto-properties raise no PropertyChanged, so changing them after binding leaves
        /// the view showing the old value.
        /// </summary>
        public bool ThisIsFigure { get; set; }
        public ImageSource Source { get; set; }
        public string ImageUri { get; set; }
        public int ServerId { get; set; }
        public int Mark { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigning the current value again returns without notifying, so bindings get an
                // event only on a real change, for example false to true.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Reading the delegate into a local first means a subscriber that detaches between the
            // null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
    public class TwoImageClass : INotifyPropertyChanged
    {
        public TwoImageClass()
        {
            // The sender passed is the image id, boxed as an int, not this object, and listeners
            // tell the image and gesture apart by the property-name string. FirstId is read when
            // the command runs, so an id set after construction is the one sent.
            LongPressToFirstImageCommand = new Command(act => LongPressEventChanged?.Invoke(FirstId, new PropertyChangedEventArgs("FirsLongTap")));// command to FirstImageLongPress
            LongPressToSecondImageCommand = new Command(act => LongPressEventChanged?.Invoke(SeconId, new PropertyChangedEventArgs("SecondLongTap"))); // command to SecondImageLongPress

            PressToFirstImageCommand = new Command(act => PressEventChanged?.Invoke(FirstId, new PropertyChangedEventArgs("FirsTap")));// command to FirstImagePress
            PressToSecondImageCommand = new Command(act => PressEventChanged?.Invoke(SeconId, new PropertyChangedEventArgs("SecondTap"))); // command to SecondImagePress
        }
        public ImageSource FirstImage { get; set; }
        public int FirstId { get; set; }

        bool _firstIsSelected;
        public bool FirstIsSelected
        {   
            get { return _firstIsSelected; }
            set
            {
                if (value != _firstIsSelected)
                {
                    _firstIsSelected = value;
                    OnPropertyChanged();
                }
            }
        }
        public ImageSource SecondImage { get; set; }
        public int SeconId { get; set; }

        bool _secondIsSelected;
        public bool SecondIsSelected
        {
            get { return _secondIsSelected; }
            set
            {
                if (value != _secondIsSelected)
                {
                    _secondIsSelected = value;
                    OnPropertyChanged();
                }
            }
        }
         public double RowHeight { get; set; }
        public double RowWidht { get; set; }

        public event PropertyChangedEventHandler LongPressEventChanged;
        public event PropertyChangedEventHandler PressEventChanged;

        public Command PressToFirstImageCommand { get; private set; }
        public Command LongPressToFirstImageCommand { get; private set; }
        public Command PressToSecondImageCommand { get; private set; }
        public Command LongPressToSecondImageCommand { get; private set; }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

     }
}
