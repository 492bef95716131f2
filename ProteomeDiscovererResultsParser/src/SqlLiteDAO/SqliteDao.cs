using System.Data;
using System.Data.SQLite;

namespace ProteomeDiscovererResultsParser.SqlLiteDAO
{
    /// <summary>
    /// Read-only access to a result file that is an SQLite database (.msf, .pdResult).
    /// </summary>
    public class SqliteDao
    {
        private readonly string connectionString;

        public SqliteDao(string path)
        {
            connectionString = new SQLiteConnectionStringBuilder { DataSource = path, ReadOnly = true, FailIfMissing = true }.ToString();
        }

        /// <summary>
        /// Runs the query on a connection of its own, which closing the reader closes.
        /// </summary>
        public SQLiteDataReader getReader(string sql)
        {
            SQLiteConnection connection = new SQLiteConnection(connectionString);
            connection.Open();
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
}
