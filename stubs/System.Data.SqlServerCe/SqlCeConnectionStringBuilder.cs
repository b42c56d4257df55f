// Stand-in for SQL Server Compact 4.0: hands the work to SQLite (System.Data.SQLite).
using System.Data.Common;
using System.IO;
using System.Text;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A SQL Server Compact connection string. The data source keeps forward slashes only, and
    /// foreign keys are turned on, because SQL CE enforces them and SQLite does so only when asked.
    /// ToString puts the data source last, so a caller can append "\file.sdf" to it.
    /// </summary>
    public class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        private const string DataSourceKey = "Data Source";
        private const string ForeignKeysKey = "Foreign Keys";

        public SqlCeConnectionStringBuilder()
        {
            this[ForeignKeysKey] = "True";
        }

        public SqlCeConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
            if (!ContainsKey(ForeignKeysKey))
            {
                this[ForeignKeysKey] = "True";
            }
            // The base class may fill the keys without going through the indexer.
            if (ContainsKey(DataSourceKey))
            {
                DataSource = DataSource;
            }
        }

        public string DataSource
        {
            get
            {
                object value;
                return TryGetValue(DataSourceKey, out value) ? Convert.ToString(value) : "";
            }
            set { this[DataSourceKey] = value; }
        }

        public override object this[string keyword]
        {
            get { return base[keyword]; }
            set
            {
                if (value is string && string.Equals(keyword, DataSourceKey, StringComparison.OrdinalIgnoreCase))
                {
                    value = ((string)value).Replace('\\', '/');
                }
                base[keyword] = value;
            }
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (string key in Keys)
            {
                if (!string.Equals(key, DataSourceKey, StringComparison.OrdinalIgnoreCase))
                {
                    AppendKeyValuePair(text, key, Convert.ToString(this[key]));
                }
            }
            if (!ContainsKey(DataSourceKey))
            {
                return text.ToString();
            }
            string dataSource = DataSource;
            if (text.Length > 0)
            {
                text.Append(';');
            }
            // Unquoted when possible, so that text appended after it stays part of the value.
            if (dataSource.IndexOfAny(new[] { ';', '"', '\'' }) < 0 && dataSource.Trim() == dataSource)
            {
                text.Append(DataSourceKey).Append('=').Append(dataSource);
            }
            else
            {
                AppendKeyValuePair(text, DataSourceKey, dataSource);
            }
            return text.ToString();
        }

        /// <summary>
        /// Turns a SQL CE connection string into a SQLite one: slashes in the data source,
        /// |DataDirectory| expanded, foreign keys on, the password dropped (this SQLite build has
        /// no encryption).
        /// </summary>
        internal static string ToSQLite(string connectionString)
        {
            SqlCeConnectionStringBuilder builder = new SqlCeConnectionStringBuilder(connectionString);
            builder.DataSource = ExpandDataDirectory(builder.DataSource);
            builder.Remove("Password");
            builder.Remove("Pwd");
            builder.Remove("SSCE:Database Password");
            return builder.ToString();
        }

        /// <summary>The database file a SQLite connection string names, |DataDirectory| expanded.</summary>
        internal static string GetFilePath(string connectionString)
        {
            return ExpandDataDirectory(new SqlCeConnectionStringBuilder(connectionString).DataSource);
        }

        internal static string ExpandDataDirectory(string path)
        {
            const string Macro = "|DataDirectory|";
            path = (path ?? "").Replace('\\', '/');
            if (!path.StartsWith(Macro, StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            string directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            if (string.IsNullOrEmpty(directory))
            {
                directory = AppDomain.CurrentDomain.BaseDirectory;
            }
            string rest = path.Substring(Macro.Length).TrimStart('/');
            return Path.Combine(directory.Replace('\\', '/'), rest);
        }
    }
}
