// Stand-in for SQL Server Compact 4.0's ADO.NET provider factory (Windows-only, not served): its
// connections are SQLite connections to the same file path.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        private SqlCeProviderFactory()
        {
        }

        public override DbConnection CreateConnection() => new SQLiteConnection();

        public override DbCommand CreateCommand() => new SQLiteCommand();

        public override DbParameter CreateParameter() => new SQLiteParameter();

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new SQLiteConnectionStringBuilder();
    }
}
