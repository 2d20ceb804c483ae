/*
 * A plain partner model with an id, a name and a logo path; setting Path also builds a URI
 * ImageSource from it.
 */
using Xamarin.Forms;

namespace WelmeTo
{
    public class Partner
    {
        private int _id;
        private string _name;
        private string _path;
        private ImageSource _imageSource;

        public int Id
        {
            get { return _id; }
            set {
                if (value != _id)
                {_id = value;} }
        }

        public string Name
        {
            get { return _name; }
            set {
                if (value != _name)
                {_name = value;} }
        }

        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                if (value != _path)
                {
                    _path = value;
                    // Path must be an absolute URI string, or new Uri throws. The ImageSource is
                    // rebuilt only when Path changes, and a later direct ImageSource assignment
                    // replaces it.
                    _imageSource = ImageSource.FromUri(new System.Uri(_path));
                }
            }
        }

        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                if (value != _imageSource)
                {
                    _imageSource = value;
                }
            }
        }
    }
}
