/*
 * Backs the product card page. InitilizeFunc takes a Product, pushes it and its image to the
 * bindings on the main thread, and brings the local favorites table in line with the product's
 * InFavorite flag. AddToFavoriteCommand then toggles the favorite both locally and on the server.
 * OpenCommand expands or collapses the three text sections, and BuyCommand opens the purchase
 * link.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using WelmeTo.Main;
using Xamarin.Forms;

namespace WelmeTo.ViewModels
{
    public class CardProductViewModel : BaseViewModel
    {
        #region fields

        private bool _isFavorite;
        private bool _openDescription;
        private bool _openCare;
        private bool _openComposition;
        private Product _product;
        private ImageSource _source;

        #endregion
        #region funcs
        /// <summary>
        /// Anything that is not a Product is ignored. The bindings update later on the main thread,
        /// but the table changes below run at once on the calling thread, so they may finish before
        /// the page shows the product.
        /// </summary>
        public override void InitilizeFunc(object obj = null)
        {
            var tempProd = obj as Product;
            if (tempProd != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                 {
                     Source = ImageSource.FromUri(tempProd.Path);
                     Product = tempProd;
                     IsFavorite = tempProd.InFavorite;
                 });

                // The product's InFavorite flag decides. False removes any local row for its
                // ServerId; true adds one only if none exists, so opening the card twice does not
                // duplicate it.
                if (tempProd.InFavorite == false)
                {
                    App.ProductRepository.DeleteItemFromServerId(tempProd.ServerId);
                }
                else
                {
                    if (!App.ProductRepository.HaveThisIdInFavorite(tempProd.ServerId))
                    {
                        App.ProductRepository.SaveItem(new FavoriteProduct() { Id = 0, ImageSourceUrl = tempProd.Path.AbsoluteUri, Price = tempProd.Price, Title = tempProd.Title, Description = tempProd.Description, ServerId = tempProd.ServerId });
                    }
                }
            }
        }
        #endregion
        #region properties

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                if (value != _isFavorite)
                {
                    _isFavorite = value;
                    OnPropertyChanged("IsFavorite");
                }
            }
        }

        public bool OpenDescription
        {
            get { return _openDescription; }
            set
            {
                if (value != _openDescription)
                {
                    _openDescription = value;
                    OnPropertyChanged("OpenDescription");
                }
            }
        }

        public bool OpenCare
        {
            get { return _openCare; }
            set
            {
                if (value != _openCare)
                {
                    _openCare = value;
                    OnPropertyChanged("OpenCare");
                }
            }
        }

        public bool OpenComposition
        {
            get { return _openComposition; }
            set
            {
                if (value != _openComposition)
                {
                    _openComposition = value;
                    OnPropertyChanged("OpenComposition");
                }
            }
        }

        public Product Product
        {
            get { return _product; }
            set
            {
                if (value != _product)
                {
                    _product = value;
                    OnPropertyChanged("Product");
                }
            }
        }

        public ImageSource Source
        {
            get { return _source; }
            set
            {
                if (value != _source)
                {
                    _source = value;
                    OnPropertyChanged("Source");
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each read of this property builds a new Command. The server call runs on the thread pool
        /// and is not awaited, so the local flag and table change at once and the server result is
        /// not checked here.
        /// </summary>
        public ICommand AddToFavoriteCommand => new Command((act =>
        {
            if (!IsFavorite)
            {
                IsFavorite = true;
                // IsFavorite being false is taken to mean no local row exists, so no duplicate
                // check precedes this Insert.
                App.ProductRepository.SaveItem(new FavoriteProduct() { Id = 0, ImageSourceUrl = Product.Path.AbsoluteUri, Price = Product.Price, Title = Product.Title, Description = Product.Description, ServerId = Product.ServerId });
                Task.Run(()=>SettingProject.Service.AddProductToFavorites(WelmeTo.Main.ApplicationSetting.User.Guid, Product.ServerId));
            }
            else
            {
                IsFavorite = false;
                App.ProductRepository.DeleteItemFromServerId(Product.ServerId);
                Task.Run(()=>SettingProject.Service.DeleteProductFromFavorites(WelmeTo.Main.ApplicationSetting.User.Guid, Product.ServerId));
            }
            // Product.InFavorite itself is not updated; only IsFavorite and the table change, and
            // this notification makes Product bindings re-read.
            OnPropertyChanged("Product");
        }));
        /// <summary>
        /// The parameter is a string: "0" toggles the description, "1" the composition and "2" the
        /// care text; any other value does nothing.
        /// </summary>
        public ICommand OpenCommand => new Command<string>((act =>
        {
            switch (act)
            {
                case "0": { OpenDescription = !OpenDescription; } break;
                case "1": { OpenComposition = !OpenComposition; } break;
                case "2": { OpenCare = !OpenCare; } break;

            }
        }));

        public ICommand BuyCommand => new Command(act =>
        {
            // A null BuyLink makes the tap do nothing.
            if (Product.BuyLink != null)
            {
                Device.OpenUri(Product.BuyLink);
            }
        });

        #endregion

       

    }
}
