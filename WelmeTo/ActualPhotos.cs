/*
 * A plain photo model holding an id, description and image path; assigning Path also builds a
 * URI-based ImageSource, which stays until Path changes or ImageSource is set directly.
 */
using Xamarin.Forms;

namespace WelmeTo
{
    public class ActualPhotos
    {
        private int _id;
        private string _description;
        private string _path;
        private ImageSource _imageSource;

        public int Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    _id = value;
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value != _description)
                {
                    _description = value;
                }
            }
        }

        public string Path
        {
            get { return _path; }
            set
            {
                if (value != _path)
                {
                    _path = value;
                    // The path must be a full absolute URI, because new Uri throws on relative or
                    // malformed text. Setting ImageSource afterwards overrides this image, and
                    // setting Path again replaces it.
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
