/*
 * Migrations configuration for PluginDbContext; its empty body keeps every
 * DbMigrationsConfiguration default.
 */
using System.Data.Entity.Migrations;
using Resto.Front.Api.ExciseStampControlPlugin.Storages;

namespace Resto.Front.Api.ExciseStampControlPlugin.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<PluginDbContext>
    {
    }
}
