/*
 * Supplies an sqlite-net SQLiteConnection for the given database file name.
 */
using SQLite;

namespace WelmeTo
{
    public interface ISqLite
    {
        SQLiteConnection GetConnection(string filename);
    }
}
