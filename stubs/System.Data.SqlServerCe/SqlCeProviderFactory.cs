// Stand-in for SQL Server Compact 4.0: hands the work to SQLite (System.Data.SQLite).
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.SqlServerCompact;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The ADO.NET factory for the invariant name System.Data.SqlServerCe.4.0: it makes SQLite
    /// objects. EF finds it through SqlCeProviderServices, as the netstandard SQLiteConnection
    /// does not name its own factory.
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbCommand CreateCommand()
        {
            return new SQLiteCommand();
        }

        public override DbConnection CreateConnection()
        {
            return new SQLiteConnection();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new SqlCeConnectionStringBuilder();
        }

        public override DbParameter CreateParameter()
        {
            return new SQLiteParameter();
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(DbProviderServices) ? SqlCeProviderServices.Instance : null;
        }
    }
}
