/*
 * Builds and starts a generic host whose container holds the plugin's services, all registered as
 * singletons, plus the Subscription hosted service. The constructor does the whole setup in order:
 * it registers services, builds the host, then starts it, which also starts the hosted service.
 * Dispose tears the host down.
 */
#region

using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Service.ChequeTaskProcessor;
using Resto.Front.Api.ExciseStampControlPlugin.Service.ItemFactory;
using Resto.Front.Api.ExciseStampControlPlugin.Storages;
using Resto.Front.Api.ExciseStampControlPlugin.Subscriptions;

#endregion

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class DependencyInjection : IDisposable
    {
        internal IHost ServiceHost { get; private set; }

        internal DependencyInjection()
        {
            var builder = Host.CreateDefaultBuilder();
            builder.ConfigureServices(RegisterServices);
            ServiceHost = builder.Build();
            // Start blocks until startup finishes, so the hosted service has started before the
            // constructor returns.
            ServiceHost.Start();
        }

        /// <summary>
        /// Each interface resolves to one shared instance for the host's lifetime, so
        /// ManagerTerminal, ExternalOperation and the listeners all work against the same Storage.
        /// </summary>
        private void RegisterServices(HostBuilderContext context, IServiceCollection collection)
        {
            collection.AddSingleton<IChequeTaskProcessor, ExciseStampChequeTaskProcessor>();
            collection.AddSingleton<IPluginContextWrapper, PluginContextWrapper>();
            collection.AddSingleton<IManagerOrderItems, ManagerOrderItems>();
            collection.AddSingleton<IExternalOperation, ExternalOperation>();
            collection.AddSingleton<ISettingsService, SettingsService>();
            collection.AddSingleton<IManagerTerminal, ManagerTerminal>();
            collection.AddSingleton<IBeforeAddOrder, BeforeAddOrder>();
            collection.AddSingleton<IValidate, Validate>();
            collection.AddSingleton<IStorage, Storage>();
            collection.AddHostedService<Subscription>();
        }

        public void Dispose()
        {
            // Exceptions from disposing the host are swallowed so Dispose itself never throws;
            // ServiceHost is not cleared afterward.
            try
            {
                ServiceHost?.Dispose();
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
