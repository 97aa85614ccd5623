/*
 * Hands out a SQLiteConnection from the sqlite-net library for data access.
 */
using SQLite;

namespace OnTheGo.Services
{
    public interface IDatabase
    {
        SQLiteConnection GetConnection();
    }
}
