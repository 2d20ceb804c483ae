/*
 * Builds the two-column catalog. InitilizeFunc takes a cell width, fetches the current user's
 * catalog from the service, groups the items into arrays of two, and publishes the result to
 * DataCollection on the main thread. Each ForListCatalogData cell carries its image, price and
 * title, plus a TapCommand that loads the full product card and navigates to it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelmeTo.Main;
using Xamarin.Forms;
namespace WelmeTo.ViewModels
{
    public class CatalogViewModel : BaseViewModel
    {
        #region fields
        private int _widht;
        private List<DeserializeCatalogData> _catalog;
        private ObservableCollection<ForListCatalogData[]> _dataCollection; 
        #endregion
        #region funcs
        public override void InitilizeFunc(object obj = null)
        {
            if (obj != null)
            {
                // Convert.ToInt32 accepts a boxed number or a numeric string. A double rounds to
                // the nearest even value, so 187.5 becomes 188, and non-numeric text throws
                // FormatException.
                _widht = System.Convert.ToInt32(obj);
                var catalog = SettingProject.Service.GetProductsCatalog(WelmeTo.Main.ApplicationSetting.User.Guid);
                // A null catalog leaves DataCollection as it was; an empty one replaces it with an
                // empty collection.
                if (catalog != null)
                {
                    var tempCollection = new ObservableCollection<ForListCatalogData[]>();

                    // Rows of 2; with an odd count the last product gets a row of its own, e.g. 7
                    // products give 3 rows of 2 and one of 1.
                    var i = catalog.Count % 2 > 0 ? 1 : 0;
                    for (int j = 0; j < catalog.Count - i; j = j + 2)
                    {
                        tempCollection.Add(new[]
                       {
                            new ForListCatalogData(catalog[j].path, (int) catalog[j].price, catalog[j].productId,
                                catalog[j].inFavorites,catalog[j].title,_widht) ,
                            new ForListCatalogData(catalog[j + 1].path, (int) catalog[j + 1].price,catalog[j + 1].productId,
                                catalog[j + 1].inFavorites, catalog[j + 1].title,_widht)
                       }
                        );
                    }
                    if (i > 0)
                    {
                        var last = catalog[catalog.Count - 1];
                        // This one-element array means the view must handle rows of length 1 as
                        // well as 2.
                        tempCollection.Add(new[]
                        {
                            new ForListCatalogData(last.path, (int) last.price, last.productId,
                                last.inFavorites, last.title, _widht)
                        });
                    }

                    // The collection is built off the UI thread and swapped in whole, so the list
                    // sees a single change.
                    Device.BeginInvokeOnMainThread(() =>
                       {
                           DataCollection = tempCollection;
                       });
                }
            }
        }
        #endregion
        #region properties
        public List<DeserializeCatalogData> Catalog
        {
            get { return _catalog; }
            set
            {
                    if (value != _catalog)
                    {
                        _catalog = value;
                        OnPropertyChanged("Catalog");
                    }
            }
        }
        public ObservableCollection<ForListCatalogData[]> DataCollection
        {
            get { return _dataCollection; }
            set
            {
                    if (value != _dataCollection)
                    {
                        _dataCollection = value;
                        OnPropertyChanged("DataCollection");
                    }
            }
        }
        #endregion
    }

    public struct ForListCatalogData
    {
        public ForListCatalogData(string path, int price, decimal serverId, bool inFavorite, string title, int widthRequest)
        {
            // The relative path is prefixed with SettingProject.ServerAddress, and new Uri throws
            // if the result is not an absolute URI.
            Image = ImageSource.FromUri(new System.Uri(SettingProject.ServerAddress + path));
            Price = price;
            ServerId = serverId;
            InFavorite = inFavorite;
            Title = title;
            WidthRequest = widthRequest;
            // The lambda captures the serverId parameter, so changing ServerId later does not
            // change which product a tap opens. The decimal-to-int cast truncates and throws
            // OverflowException outside the int range.
            TapCommand= new Command(act =>
               {
                   var tempProduct = SettingProject.Service.GetProductCartByProductId(WelmeTo.Main.ApplicationSetting.User.Guid, (int) serverId);
                   // A null result from the service means no navigation happens.
                   if (tempProduct != null)
                   {
                       WelmeTo.Main.ApplicationSetting.GoToPage(new Pages.CardProductView(tempProduct));
                    }
               });
        }

        public string Title { get; set; }

        public int WidthRequest { get; set; }
        public ImageSource Image { get; set; }

        public int Price { get; set; }

        public decimal ServerId { get; set; }
        public bool InFavorite { get; set; }
        public ICommand TapCommand { get; set; }
    }
}
