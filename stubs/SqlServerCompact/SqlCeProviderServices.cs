// Stand-in for SQL Server Compact 4.0's Entity Framework 6 provider services (Windows-only, not
// served): queries and updates are handed to SQLite through System.Data.SQLite.EF6, and the schema,
// which that provider does not create, is written here from the store model.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        private static readonly DbProviderServices SQLite =
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        private SqlCeProviderServices()
        {
            // SQLite connections built for netstandard name no provider factory of their own.
            AddDependencyResolver(new SingletonDependencyResolver<IDbProviderFactoryResolver>(new FactoryResolver()));
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
            => SQLite.CreateCommandDefinition(providerManifest, commandTree);

        /// <summary>
        /// Guids are stored as blobs, so the generated SQL must compare them as blobs too.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
            => SQLite.GetProviderManifestToken(connection) + ";BinaryGUID=True";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
            => SQLite.GetProviderManifest(manifestToken);

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var file = new FileInfo(new SQLiteConnectionStringBuilder(connection.ConnectionString).DataSource);
            return file.Exists && file.Length > 0;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            // No engine call creates a database file here; SQLite creates the file when the
            // connection opens, while SQL Server Compact's provider creates the .sdf through its
            // engine before it writes the schema.
            var wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed)
                connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = DbCreateDatabaseScript(null, storeItemCollection);
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                if (wasClosed)
                    connection.Close();
            }
        }

        /// <summary>
        /// One CREATE TABLE a entity set, with its key and the foreign keys of its associations.
        /// </summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            // The manifest token is ignored here, and the script is always SQLite DDL built from
            // the store model, where SQL Server Compact's provider writes its own DDL.
            var container = storeItemCollection.GetItems<EntityContainer>().Single();
            var associations = container.BaseEntitySets.OfType<AssociationSet>().ToList();
            var script = new List<string>();
            foreach (var set in container.BaseEntitySets.OfType<EntitySet>())
            {
                var keys = set.ElementType.KeyProperties;
                // A single store-generated key becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT
                // in this stub, where SQL Server Compact declares an IDENTITY column.
                var identity = keys.Count == 1 && keys[0].IsStoreGeneratedIdentity;
                var lines = set.ElementType.Properties.Select(p => identity && p == keys[0]
                    ? $"[{p.Name}] INTEGER PRIMARY KEY AUTOINCREMENT"
                    : $"[{p.Name}] {p.TypeName}{(p.Nullable ? "" : " NOT NULL")}").ToList();
                if (!identity)
                    lines.Add($"PRIMARY KEY ({string.Join(", ", keys.Select(k => $"[{k.Name}]"))})");
                foreach (var association in associations)
                {
                    var constraint = association.ElementType.Constraint;
                    if (association.AssociationSetEnds[constraint.ToRole.Name].EntitySet != set)
                        continue;
                    var principal = association.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                    lines.Add($"FOREIGN KEY ({string.Join(", ", constraint.ToProperties.Select(p => $"[{p.Name}]"))})" +
                              $" REFERENCES [{principal.Table}] ({string.Join(", ", constraint.FromProperties.Select(p => $"[{p.Name}]"))})" +
                              (constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : ""));
                }

                script.Add($"CREATE TABLE [{set.Table}] (\n    {string.Join(",\n    ", lines)}\n);");
            }

            return string.Join("\n", script);
        }

        private sealed class FactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
                => connection is SQLiteConnection ? SqlCeProviderFactory.Instance : DbProviderFactories.GetFactory(connection);
        }
    }
}
