/*
 * A plain product model. Each setter stores a value only when it differs, and none raises a change
 * notification, so views show the values present when they bind.
 */
namespace WelmeTo
{
    public class Product
    {
        private string _title;
        private string _description;
        private decimal _price;
        private System.Uri _path;

        public int BdId { get; set; }
        /// <summary>
        /// ServerId is the server's product id; CardProductViewModel matches it against
        /// FavoriteProduct.ServerId.
        /// </summary>
        public int ServerId { get; set; }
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

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value != _description)
                {
                    _description = value;
                }
            }
        }

        public decimal Price
        {
            get
            {
                return _price;
            }
            set
            {
                if (value != _price)
                {
                    _price = value;
                }
            }
        }

        /// <summary>
        /// Uri compares by value, so assigning an equal Uri keeps the existing instance.
        /// CardProductViewModel reads AbsoluteUri from it, so it must be set before a product is
        /// shown there.
        /// </summary>
        public System.Uri Path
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
                }
            }
        }
        public string Article { get; set; }
       public System.Uri BuyLink { get; set; }
        public string Composition { get; set; }
        public string Care { get; set; }
        public string Series { get; set; }
        public string Weight { get; set; }
        public bool InFavorite { get; set; }
    }
}
