using System;
using System.IO;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(WelmeTo.Droid.SqLite))]
namespace WelmeTo.Droid
{
    public class SqLite : ISqLite
    {
        /// <summary>
        /// The database file lies in the app's personal folder, so it survives a restart.
        /// </summary>
        public SQLiteConnection GetConnection(string filename)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
            return new SQLiteConnection(path);
        }
    }
}
