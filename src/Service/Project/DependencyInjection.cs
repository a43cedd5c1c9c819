/*
 * Builds the plugin's service container. The constructor registers the services, builds a
 * ServiceProvider and starts it through StartHost; Dispose releases it. Each interface here is a
 * singleton and resolves to one shared instance per provider, so every service that takes IStorage
 * gets the same Storage object.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Service.ChequeTaskProcessor;
using Resto.Front.Api.ExciseStampControlPlugin.Service.ItemFactory;
using Resto.Front.Api.ExciseStampControlPlugin.Storages;
using Resto.Front.Api.ExciseStampControlPlugin.Subscriptions;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class DependencyInjection : IDisposable
    {
        /// <summary>
        /// The rest of the plugin resolves services through this provider; the setter is private,
        /// and only the constructor assigns it.
        /// </summary>
        internal ServiceProvider ServiceHost { get; private set; }

        internal DependencyInjection()
        {
            var serviceCollection = new ServiceCollection();
            // Registration has to come before BuildServiceProvider, because a built provider does
            // not see services added to the collection afterwards.
            RegisterServices(serviceCollection);
            ServiceHost = serviceCollection.BuildServiceProvider();
            ServiceHost.StartHost();
        }

        private void RegisterServices(IServiceCollection collection)
        {
            // AddHostedService registers Subscription as an IHostedService, so it is found by
            // enumerating hosted services rather than under its own interface.
            collection
                .AddSingleton<IChequeTaskProcessor, ExciseStampChequeTaskProcessor>()
                .AddSingleton<IPluginContextWrapper, PluginContextWrapper>()
                .AddSingleton<IManagerOrderItems, ManagerOrderItems>()
                .AddSingleton<IExternalOperation, ExternalOperation>()
                .AddSingleton<ISettingsService, SettingsService>()
                .AddSingleton<IManagerTerminal, ManagerTerminal>()
                .AddSingleton<IBeforeAddOrder, BeforeAddOrder>()
                .AddSingleton<IValidate, Validate>()
                .AddSingleton<IStorage, Storage>()
                .AddHostedService<Subscription>();
        }

        /// <summary>
        /// Disposing the provider disposes the singletons it created, asynchronously so that
        /// Subscription, an IAsyncDisposable, is released too; any exception is swallowed, so
        /// Dispose never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ServiceHost?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
            catch (Exception)
            {
            }
        }
    }
}
