/*
 * A model for a special offer. The constructor sets the id, the title and an absolute image Uri
 * built by prefixing the relative path with SettingProject.ServerAddress. ProductId and Price are
 * plain properties left at 0 until assigned.
 */
namespace WelmeTo
{
    public class SpecialOffer
    {
        private int _offerId;
        private System.Uri _path;
        private string _title;
        /// <summary>
        /// new Uri throws UriFormatException when the combined text is not an absolute URI, so a
        /// bad path fails construction.
        /// </summary>
        public SpecialOffer(int id, string path, string title)
        {
            OfferId = id;
            // path is appended as it is, so it is expected without a leading slash.
            Path = new System.Uri(SettingProject.ServerAddress+path);
            Title = title;
        }
        public int ProductId { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// id выгодного предложения
        /// </summary>
        public int OfferId
        {
            get
            {
                return _offerId;
            }
            set
            {
                if (value != _offerId)
                {
                    _offerId = value;
                }
            }
        }

       
        /// <summary>
        /// Путь к фотографии
        /// </summary>
        public System.Uri Path
        {
            get
            {
                return _path;
            }
            set
            {
                // Uri equality is by value, so an equal address keeps the existing instance.
                if (value != _path)
                {
                    _path = value;
                }
            }
        }
        /// <summary>
        /// Заголовок выгодного предложения
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (value != _title)
                {
                    _title = value;
                }
            }
        }
    }
}
