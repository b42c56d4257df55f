// Stand-in for SQL Server Compact 4.0: hands the work to SQLite (System.Data.SQLite).
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using System.IO;

namespace System.Data.Entity.Infrastructure
{
    /// <summary>
    /// EF's default connection factory for SQL CE, named in the entityFramework config section.
    /// A string with '=' is a connection string; anything else is a database name or the path of
    /// an .sdf file, relative to |DataDirectory|.
    /// </summary>
    public sealed class SqlCeConnectionFactory : IDbConnectionFactory
    {
        public SqlCeConnectionFactory(string providerInvariantName)
        {
        }

        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            if (string.IsNullOrEmpty(nameOrConnectionString))
            {
                throw new ArgumentException("A database name or connection string is needed.", "nameOrConnectionString");
            }
            string connectionString = nameOrConnectionString;
            if (nameOrConnectionString.IndexOf('=') < 0)
            {
                string name = nameOrConnectionString.Replace('\\', '/');
                if (!name.EndsWith(".sdf", StringComparison.OrdinalIgnoreCase))
                {
                    name += ".sdf";
                }
                string path = Path.IsPathRooted(name) ? name : "|DataDirectory|/" + name;
                SqlCeConnectionStringBuilder builder = new SqlCeConnectionStringBuilder();
                builder.DataSource = path;
                connectionString = builder.ToString();
            }
            return new SQLiteConnection(SqlCeConnectionStringBuilder.ToSQLite(connectionString));
        }
    }
}
