// Stands in for SQL Server and its client (System.Data.SqlClient), handing the work on to SQLite.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SqlConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public void Open() => Inner.Open();

        public void Dispose() => Inner.Dispose();
    }

    public class SqlParameterCollection
    {
        private readonly SqliteParameterCollection inner;

        internal SqlParameterCollection(SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        // A uniqueidentifier is kept in its text form, as SQL Server reads it back.
        public void AddWithValue(string parameterName, object value) =>
            inner.AddWithValue(parameterName, value is Guid guid ? guid.ToString() : value);
    }

    public class SqlCommand : IDisposable
    {
        private readonly SqliteCommand inner = new SqliteCommand();

        public SqlCommand()
        {
            Parameters = new SqlParameterCollection(inner.Parameters);
        }

        public SqlConnection Connection { get; set; }
        public string CommandText { get; set; }
        public SqlParameterCollection Parameters { get; }

        // A broken UNIQUE or PRIMARY KEY constraint is SQL Server's error 2627.
        public int ExecuteNonQuery()
        {
            try
            {
                return Prepare().ExecuteNonQuery();
            }
            catch (SqliteException e) when (e.SqliteExtendedErrorCode == 2067 || e.SqliteExtendedErrorCode == 1555)
            {
                throw new SqlException(2627, e);
            }
        }

        public SqlDataReader ExecuteReader() => new SqlDataReader(Prepare().ExecuteReader());

        public void Dispose() => inner.Dispose();

        // SQLite has no SELECT TOP n: the same query ends in LIMIT n.
        private SqliteCommand Prepare()
        {
            inner.Connection = Connection.Inner;
            inner.CommandText = Regex.Replace(CommandText, @"^\s*SELECT\s+TOP\s+(\d+)\s+(.*)$", "SELECT $2 LIMIT $1",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return inner;
        }
    }

    public class SqlException : Exception
    {
        internal SqlException(int number, Exception inner) : base(inner.Message, inner)
        {
            Number = number;
        }

        public int Number { get; }
    }

    public class SqlDataReader
    {
        private readonly SqliteDataReader inner;

        internal SqlDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public object this[string name] => inner[name];

        public bool Read() => inner.Read();
    }
}
