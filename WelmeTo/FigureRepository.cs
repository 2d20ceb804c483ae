/*
 * Wraps one sqlite-net connection to the FigureBD table. The constructor opens it through the
 * platform ISqLite service and creates the table if it is absent. Every member then queries or
 * changes that table directly.
 */
using System.Linq;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;

namespace WelmeTo
{
    public class FigureRepository
    {
        readonly SQLiteConnection _database;
        public FigureRepository(string filename)
        {
            _database = DependencyService.Get<ISqLite>().GetConnection( filename);
            _database.CreateTable<FigureBd>();
        }

        public int Count => _database.Table<FigureBd>().Count();

        /// <summary>
        /// Highest PhotoId first; for example, rows with PhotoId 2, 7 and 5 come back as 7, 5, 2.
        /// </summary>
        public FigureBd[] Figures => _database.Table<FigureBd>().OrderByDescending(t => t.PhotoId).ToArray();

        public IEnumerable<FigureBd> GetItems()
        {
            return _database.Table<FigureBd>().Select(i => i).ToList();
        }

        public FigureBd GetItem(int id)
        {
            return _database.Table<FigureBd>().FirstOrDefault(t => t.Id == id);
        }

        public void ClearItems()
        {
            _database.DeleteAll<FigureBd>();
        }

        /// <summary>
        /// Only the first row with that PhotoId is removed; nothing happens when none matches.
        /// </summary>
        public void DeleteItemForServerId(int serverId)
        {
            var result = _database.Table<FigureBd>().FirstOrDefault(t => t.PhotoId == serverId);

            if(result != null)
                DeleteItem(result.Id);
        }

        public int DeleteItem(int id)
        {
            return _database.Delete<FigureBd>(id);
        }

        /// <summary>
        /// An Id of 0 means a new row, which Insert adds and keys. A non-zero Id updates that row
        /// and is returned as is.
        /// </summary>
        public int SaveItem(FigureBd item)
        {
            if (item.Id != 0)
            {
                _database.Update(item);
                return item.Id;
            }
            return _database.Insert(item);
        }

    }
}
