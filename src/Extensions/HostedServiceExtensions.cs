using System;
using Microsoft.Extensions.DependencyInjection;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;

namespace Resto.Front.Api.ExciseStampControlPlugin.Extensions
{
    internal static class HostedServiceExtensions
    {
        /// <summary>
        /// Registers a singleton that StartHost starts.
        /// </summary>
        public static IServiceCollection AddHostedService<T>(this IServiceCollection collection)
            where T : class, IHostedService
        {
            return collection.AddSingleton<IHostedService, T>();
        }

        /// <summary>
        /// Starts every registered hosted service, in the order of registration.
        /// </summary>
        public static void StartHost(this IServiceProvider serviceProvider)
        {
            foreach (var hostedService in serviceProvider.GetServices<IHostedService>())
            {
                hostedService.Start();
            }
        }
    }
}
