/*
 * Keeps order items with their excise stamps in a local SQL Server Compact file under the plugin's
 * data-storage directory. The constructor works out the folder and file path, builds the
 * connection string, and creates the database when the file is missing, so the file exists before
 * any call. Every public method then opens a new StorageDataContext on a new connection, does one
 * operation through it and disposes it at the end of the using block. No context or connection is
 * shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Resources;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Storages
{
    internal sealed class Storage : IStorage
    {
        /// <summary>
        /// The database file path is inserted at {0}; the lock timeout is in milliseconds, so
        /// 300000 is five minutes.
        /// </summary>
        private const string ConnectionStringFormat = "Persist Security Info = False; Data Source = {0}; File Mode = 'Read Write'; Max Database Size = 2048; SSCE:Default Lock Timeout=300000; Flush interval = 1";

        private readonly ILog _log;

        private string _connectionString;
        private static string DbName => "ExciseStampControlPluginPluginStorage";
        private const string DbExtension = ".sdf";
        /// <summary>
        /// Set once in the constructor from the host's data-storage directory; StorageFolderPath
        /// builds on it.
        /// </summary>
        readonly string RootFolderName;
        private string storageFolderPath;
        private readonly IPluginContextWrapper _pluginContextWrapper;
        private readonly ISettingsService _settingsService;
        private string DbFileName => DbName + DbExtension;
        private string DatabaseFileFullPath { get; set; }
        /// <summary>
        /// Name of the assembly containing this class, used as the subfolder so the database sits
        /// in its own folder under the root.
        /// </summary>
        private string SubFolderName => GetType().Assembly.GetName().Name;
        private string StorageFolderPath
        {
            get
            {
                // Computed on first read and cached. RootFolderName must already be set, and the
                // constructor assigns it before PrepareEnvironment reads this.
                if (string.IsNullOrEmpty(storageFolderPath))
                {
                    storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
                }

                return storageFolderPath;
            }
        }

        public Storage(IPluginContextWrapper pluginContextWrapper, ISettingsService settingsService)
        {
            RootFolderName = pluginContextWrapper.PluginIntegrationService.GetDataStorageDirectoryPath();
            _pluginContextWrapper = pluginContextWrapper;
            _settingsService = settingsService;
            _log = pluginContextWrapper.Log;
            // Runs last because it uses _log and the root folder assigned above. After it returns,
            // the database file exists, or an exception has left the constructor.
            PrepareEnvironment();
        }


        public void Save(OrderItem orderItem)
        {
            PluginLog.StartMethod(_log, "");

            using (var dataContext = GetDataContext())
            {
                dataContext.Save(orderItem);
                PluginLog.FinishMethod(_log, "");
            }
        }

        public void SaveOrUpdate(OrderItem orderItem)
        {
            PluginLog.StartMethod(_log, "");

            using (var dataContext = GetDataContext())
            {
                dataContext.SaveOrUpdate(orderItem);
                PluginLog.FinishMethod(_log, "");
            }
        }
        public void Delete(OrderItem orderItem)
        {
            PluginLog.StartMethod(_log, "");

            using (var dataContext = GetDataContext())
            {
                dataContext.Delete(orderItem);
                PluginLog.FinishMethod(_log, "");
            }
        }

        public OrderItem GetOrderItemById(Guid id)
        {
            using (var dataContext = GetDataContext())
            {
                return dataContext.GetOrderItemById(id);
            }
        }

        public IEnumerable<OrderItem> GetOrderItems()
        {
            using(var dataContext = GetDataContext())
            {
                // The context's ToArray runs the query before the using block disposes the
                // context, so callers get loaded objects.
                return dataContext.GetOrderItems();
            }
        }

        public IEnumerable<OrderItem> GetOrderItemsByTime(Enums.TypeByTime typeByTime)
        {
            PluginLog.StartMethod(_log, "");

            using (var dataContext = GetDataContext())
            {
                // The finish entry is written before the query runs, not after it.
                PluginLog.FinishMethod(_log, "");
                return dataContext.GetOrderItemsByTime(typeByTime);
            }
        }

        public bool HasExciseStampByTime(IEnumerable<OrderItem> orderItems, Enums.TypeByTime typeByTime)
        {
            using (var dataContext = GetDataContext())
            {
                return dataContext.HasExciseStampByTime(orderItems, typeByTime);
            }
        }

        public bool HasExciseStampByTime(IEnumerable<OrderItem> orderItems, Enums.TypeByTime typeByTime, out string namesSameExcisesStamp)
        {
            PluginLog.StartMethod(_log, "");

            // Stays empty unless a match is found, so a caller reading it after a false result
            // gets an empty string.
            namesSameExcisesStamp = string.Empty;

            using (var dataContext = GetDataContext())
            {
                // The result is a lazy sequence bound to this context, so it must be enumerated
                // here, inside the using block, before the context is disposed.
                var data = dataContext.GetTheSameOrderItemsByTime(orderItems, typeByTime);

                if (data == null)
                {
                    PluginLog.DebugWarn(_log, "(data is null");
                    return false;
                }

                // Each match adds "name stamp,", so two matches give, say, "Beer 111,Wine 222,"
                // with the trailing comma kept. Every entry contains at least the comma, so any
                // match makes the string non-empty and the method return true.
                if (data.Count() > 0)
                    namesSameExcisesStamp = string.Concat(data.Select(x => $"{x?.NameProduct + " " + x?.ExciseStamp},"));

                PluginLog.FinishMethod(_log, "");

                return !string.IsNullOrEmpty(namesSameExcisesStamp);
            }
        }

        /// <summary>
        ///     Получить контекст датабазы
        /// </summary>
        /// <returns></returns>
        private StorageDataContext GetDataContext()
        {
            // A fresh connection per context. The connection string is set in PrepareEnvironment,
            // so this must not run before it.
            return new StorageDataContext(_pluginContextWrapper,
                                          _settingsService,
                                          new SqlCeConnection(_connectionString));
        }

        private StorageDataContext GetDataContext(SqlCeConnection connection)
        {
            if (connection != null)
                return new StorageDataContext(_pluginContextWrapper, _settingsService, connection);

            // Reached only when the connection is null.
            throw new ArgumentNullException(Resource.ConnectionStringUnavailable);
        }

        /// <summary>
        ///     Рекриейт датабазы
        /// </summary>
        private void RecreateDatabaseAndTryRestoreDatabaseData()
        {
            _log.Info("Started restoring DB");

            using (var dataContext = GetDataContext(new SqlCeConnection(_connectionString)))
            {
                _log.Info("Creating clean DB");

                // Closes the connection before the database is deleted and created again.
                // CreateDatabase then builds the schema from the mapped OrderItem table.
                dataContext.Connection.Close();
                dataContext.DeleteDatabase();
                dataContext.CreateDatabase();
            }
        }

        private void CheckStorageFolder()
        {
            // CreateDirectory does nothing when the folder already exists, so both calls can run
            // on every start.
            Directory.CreateDirectory(RootFolderName);
            Directory.CreateDirectory(StorageFolderPath);

            // The database is created only when the file is absent; an existing file is used as it
            // is, whatever it contains.
            if (!File.Exists(DatabaseFileFullPath))
            {
                RecreateDatabaseAndTryRestoreDatabaseData();
            }
        }

        /// <summary>
        ///     Подготовить окружение
        /// </summary>
        private void PrepareEnvironment()
        {
            // Order matters here. The path must exist before the connection string is formatted
            // from it, and both must be set before CheckStorageFolder may create the database
            // through that string.
            DatabaseFileFullPath = Path.Combine(StorageFolderPath, DbFileName);
            _log.DebugInfo("Path to db: {0}", DatabaseFileFullPath);
            _connectionString = string.Format(ConnectionStringFormat, DatabaseFileFullPath);
            _log.DebugInfo("Connection string: {0}", _connectionString);
            
            _log.DebugInfo("Check and open db..");

            CheckStorageFolder();

            _log.DebugInfo("Db opened");
        }
    }
}
