/*
 * Manages the local FavoriteProduct table through one sqlite-net connection from the platform
 * ISqLite service. Favourites are looked up and removed by the server's product id, while GetItem,
 * DeleteItem and SaveItem work on the local key.
 */
using System.Linq;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;

namespace WelmeTo
{
    public class ProductRepository
    {
        private SQLiteConnection _database;
        public ProductRepository(string filename)
        {
            _database = DependencyService.Get<ISqLite>().GetConnection(filename);
            _database.CreateTable<FavoriteProduct>();
        }

        public int Count => _database.Table<FavoriteProduct>().Count();

        /// <summary>
        /// Searches by ServerId, not the local Id, so it answers whether that server product is
        /// already stored.
        /// </summary>
        public bool HaveThisIdInFavorite(int serverId)
        {
            return _database.Table<FavoriteProduct>().Any(t => t.ServerId == serverId);
        }

        public List<FavoriteProduct> GetItems()
        {
            return _database.Table<FavoriteProduct>().ToList();
        }

        public FavoriteProduct GetItem(int id)
        {
            return _database.Table<FavoriteProduct>().FirstOrDefault(t=>t.Id == id);
        }
        /// <summary>
        /// Removes only the first row with that ServerId; no match leaves the table unchanged.
        /// </summary>
        public void DeleteItemFromServerId(int serverId)
        {
            var result = _database.Table<FavoriteProduct>().FirstOrDefault(t => t.ServerId == serverId);
            if (result != null)
            {
                DeleteItem(result.Id);
            }
        }
        public int DeleteItem(int id)
        {
            return _database.Delete<FavoriteProduct>(id);
        }

        /// <summary>
        /// An Id of 0 inserts and lets sqlite-net assign the key; any other Id updates that row.
        /// </summary>
        public int SaveItem(FavoriteProduct item)
        {
            if (item.Id != 0)
            {
                _database.Update(item);
                return item.Id;
            }
            return  _database.Insert(item);
        }

    }
}
