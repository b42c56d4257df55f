// Stand-in for SQL Server Compact 4.0: hands the work to SQLite (System.Data.SQLite.EF6).
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// EF6 provider services for the invariant name System.Data.SqlServerCe.4.0. Queries and
    /// updates go to the SQLite EF6 provider; this class adds what that provider lacks: database
    /// exists, create (with the script), delete, and EF's provider-factory look-ups.
    /// </summary>
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";

        public static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        private static readonly DbProviderServices SQLiteServices = (DbProviderServices)((IServiceProvider)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        private readonly FactoryResolver _factoryResolver = new FactoryResolver();
        private readonly InvariantName _invariantName = new InvariantName();
        private readonly SQLiteTableExistenceChecker _tableChecker = new SQLiteTableExistenceChecker();

        private SqlCeProviderServices()
        {
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            SqlCeProviderManifest manifest = providerManifest as SqlCeProviderManifest;
            return SQLiteServices.CreateCommandDefinition(manifest != null ? manifest.SQLite : providerManifest, commandTree);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // Gives SQLite's manifest token, unlike SQL CE's provider, which gives "4.0".
            return SQLiteServices.GetProviderManifestToken(connection);
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new SqlCeProviderManifest(SQLiteServices.GetProviderManifest(manifestToken));
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return File.Exists(GetFilePath(connection));
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            string path = GetFilePath(connection);
            // Pooled SQLite connections keep the file open, so pools are cleared before deleting.
            // Unlike SQL CE, which removes one .sdf file, this also removes SQLite's journal, WAL
            // and shared-memory side files.
            SQLiteConnection.ClearAllPools();
            foreach (string file in new[] { path, path + "-journal", path + "-wal", path + "-shm" })
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            string path = GetFilePath(connection);
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            string script = SqlCeDdlBuilder.CreateScript(storeItemCollection);
            // No engine call creates the file first, unlike SQL CE: opening a SQLite connection
            // creates a missing file, and the password is dropped, so the new file is not
            // encrypted.
            using (SQLiteConnection sqlite = new SQLiteConnection(SqlCeConnectionStringBuilder.ToSQLite(connection.ConnectionString)))
            {
                sqlite.Open();
                if (script.Length > 0)
                {
                    using (SQLiteCommand command = sqlite.CreateCommand())
                    {
                        command.CommandText = script;
                        if (commandTimeout.HasValue)
                        {
                            command.CommandTimeout = commandTimeout.Value;
                        }
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            return SqlCeDdlBuilder.CreateScript(storeItemCollection);
        }

        public override object GetService(Type type, object key)
        {
            if (type == typeof(IDbProviderFactoryResolver))
            {
                return _factoryResolver;
            }
            if (type == typeof(IProviderInvariantName) && key is SqlCeProviderFactory)
            {
                return _invariantName;
            }
            if (type == typeof(DbProviderFactory) && ProviderInvariantName.Equals(key))
            {
                return SqlCeProviderFactory.Instance;
            }
            if (type == typeof(TableExistenceChecker) && ProviderInvariantName.Equals(key))
            {
                return _tableChecker;
            }
            return base.GetService(type, key);
        }

        private static string GetFilePath(DbConnection connection)
        {
            return SqlCeConnectionStringBuilder.GetFilePath(connection.ConnectionString);
        }

        private sealed class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? SqlCeProviderFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }

        private sealed class InvariantName : IProviderInvariantName
        {
            public string Name
            {
                get { return ProviderInvariantName; }
            }
        }

        /// <summary>Tells EF whether the file holds any of the model's tables (SQL CE's own asks INFORMATION_SCHEMA).</summary>
        private sealed class SQLiteTableExistenceChecker : TableExistenceChecker
        {
            public override bool AnyModelTableExistsInDatabase(ObjectContext context, DbConnection connection, IEnumerable<EntitySet> modelTables, string edmMetadataContextTableName)
            {
                HashSet<string> names = new HashSet<string>(modelTables.Select(GetTableName), StringComparer.OrdinalIgnoreCase);
                bool wasClosed = connection.State == ConnectionState.Closed;
                if (wasClosed)
                {
                    connection.Open();
                }
                try
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (names.Contains(reader.GetString(0)))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
                finally
                {
                    if (wasClosed)
                    {
                        connection.Close();
                    }
                }
            }
        }
    }
}
