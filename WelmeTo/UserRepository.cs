/*
 * Stores the app user in the local User table through a platform-supplied sqlite-net connection,
 * with the first row serving as the current user.
 */
using SQLite;
using Xamarin.Forms;

namespace WelmeTo
{
    public class UserRepository
    {
        private readonly SQLiteConnection _database;
        public UserRepository(string filename)
        {
            _database = DependencyService.Get<ISqLite>().GetConnection(filename);
            _database.CreateTable<User>();
        }

        /// <summary>
        /// Runs a fresh query on each read and returns null when the table is empty.
        /// </summary>
        public User User { get { return _database.Table<User>().FirstOrDefault();} }

        public User GetItem(int id)
        {
            return _database.Table<User>().FirstOrDefault();
        }

        public int DeleteItem(int id)
        {
            return _database.Delete<User>(id);
        }

        public int SaveItem(User item)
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
