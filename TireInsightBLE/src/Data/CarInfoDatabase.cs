/*
 * Keeps vehicles as ListViewItem rows in one SQLite file. The constructor makes sure the table
 * exists before any other call. Each method then hands back the library's task without waiting on
 * it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using TireInsightBLE.Models;

namespace TireInsightBLE.Data
{
    /// <summary>
    /// The garage: one row per vehicle, keyed by the ID that the app gives it.
    /// </summary>
    public class CarInfoDatabase
    {
        private readonly SQLiteAsyncConnection database;

        public CarInfoDatabase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            // Wait() blocks until the table exists, so a read right after construction finds it;
            // an existing table keeps its rows.
            database.CreateTableAsync<ListViewItem>().Wait();
        }

        public Task<List<ListViewItem>> GetListViewItemAsync()
        {
            return database.Table<ListViewItem>().ToListAsync();
        }

        public Task<int> SaveListViewItemAsync(ListViewItem item, StoreMode mode)
        {
            // Insert with an ID that is already stored fails on the primary key; Update of an ID
            // that is not stored changes nothing and yields 0.
            return mode == StoreMode.Insert ? database.InsertAsync(item) : database.UpdateAsync(item);
        }

        public Task<int> DeleteListViewItemAsync(ListViewItem item)
        {
            return database.DeleteAsync(item);
        }
    }
}
