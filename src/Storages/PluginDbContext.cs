/*
 * An Entity Framework context for the plugin's local SQL Server Compact database, which holds
 * order receipts and their items. The database file sits in a folder named after the assembly,
 * under the host's data storage directory. Each new context migrates the schema to the latest
 * version before use. DBContextConfig, attached through the attribute, registers the SQL Server
 * Compact 4.0 provider in code.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Storages
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity;
    using System.IO;
    using System.Reflection;
    using Migrations;
    using Models;

    [DbConfigurationType(typeof(DBContextConfig))]
    internal class PluginDbContext : DbContext
    {
        /// <summary>
        /// This caps the database size at 2048, waits up to 300000 ms for a lock, and sets the
        /// flush interval to 1.
        /// </summary>
        private const string ConnectionStringFormat = "Persist Security Info = False;" +
                                                      " Data Source = {0};" +
                                                      " File Mode = 'Read Write';" +
                                                      " Max Database Size = 2048;" +
                                                      " SSCE:Default Lock Timeout=300000;" +
                                                      " Flush interval = 1";

        private static string _storageFolderPath;

        public DbSet<OrderReceipt> OrderReceipts { get; set; }
        public DbSet<ReceiptItem> ReceiptItems { get; set; }

        public PluginDbContext() : base(ConnectionString)
        {
            // This runs for every new context. The initializer applies pending migrations from
            // Configuration on first use, and CreateIfNotExists builds the file on first run.
            Database.SetInitializer(
                new MigrateDatabaseToLatestVersion<PluginDbContext, Configuration>());
            Database.CreateIfNotExists();
        }

        private static string ConnectionString => string.Format(
            ConnectionStringFormat, DatabaseFileFullPath);

        private static string DatabaseFileFullPath => Path.Combine(StorageFolderPath, DbFileName);

        private static string StorageFolderPath
        {
            get
            {
                // The path is computed once and cached in a static field that all contexts share.
                if (string.IsNullOrEmpty(_storageFolderPath))
                {
                    _storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
                }
                // This runs on every access, so a folder removed while running is recreated. It
                // does nothing when the folder already exists.
                Directory.CreateDirectory(_storageFolderPath);
                return _storageFolderPath;
            }
        }

        private static string SubFolderName => typeof(PluginDbContext).Assembly.GetName().Name;

        private static string DbFileName => Assembly
            .GetExecutingAssembly().GetName().Name + ".sdf";

        private static string RootFolderName => PluginContext
            .Integration.GetDataStorageDirectoryPath();
    }

    internal class DBContextConfig : DbConfiguration
    {
        public DBContextConfig()
        {
            SetProviderServices("System.Data.SqlServerCe.4.0",
                System.Data.Entity.SqlServerCompact.SqlCeProviderServices.Instance);
            SetProviderFactory("System.Data.SqlServerCe.4.0", System.Data.SqlServerCe.SqlCeProviderFactory.Instance);
            // New connections default to the same SQL Server Compact 4.0 invariant name that is
            // registered above.
            SetDefaultConnectionFactory(new System.Data.Entity.Infrastructure.SqlCeConnectionFactory("System.Data.SqlServerCe.4.0"));
        }
    }
}
