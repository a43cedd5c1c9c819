/*
 * Starts the plugin. It builds a dependency-injection host, resolves the validator from it, checks
 * the license and then the configuration, and reports success or failure to the front-end
 * operator. Disposables are collected on a stack and released in reverse order when the plugin is
 * disposed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Resources;
using Resto.Front.Api.ExciseStampControlPlugin.Service.Project;
using Resto.Front.Api.ExciseStampControlPlugin.Service.Validation;

namespace Resto.Front.Api.ExciseStampControlPlugin
{
    [PluginLicenseModuleId(21089501)]
    public class ExciseStampControlPlugin : IFrontPlugin
    {
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Holds everything the plugin must release; Dispose pops it last-in, first-out.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();
        private readonly IValidate _validate;

        public ExciseStampControlPlugin()
        {
            PluginLog.StartMethod(
                         PluginContext.Log,
                         "ExciseStampControlPlugin", null
                     );

            try
            {
                var dependencyInjection = new DependencyInjection();
                // Pushed before any check runs, so Dispose still releases the host when a later
                // step throws and the plugin shuts down.
                _subscriptions.Push(dependencyInjection);

                _serviceProvider = dependencyInjection.ServiceHost.Services;
                _validate = _serviceProvider.GetRequiredService<IValidate>();

                // The license check runs before the configuration check. Either failure throws
                // into the catch below instead of returning.
                if (!LicenseValid.IsLicenseValid())
                {
                    throw new PluginSettingsException(Resource.DeveloperLicenseIsNotSupported);

                }

                if (!_validate.IsValidConfig(out string message))
                {
                    // The validator's message gets a trailing period before it is wrapped.
                    throw new PluginSettingsException($"{message}.");
                }

                PluginContext.Operations.AddNotificationMessage(
                    Resource.PluginStartedSuccessfully+" ExciseStampControlPlugin",
                    "ExciseStampControlPlugin",
                    null
                );

                PluginLog.DebugInfo(
                                PluginContext.Log,
                                "Plugin ExciseStampControlPlugin started successfully", null
                            );
            }
            catch (Exception e)
            {

                // Any exception from the steps above ends here. The operator sees an error, the
                // exception goes to the log, and the plugin asks the host to shut it down; the
                // constructor itself does not rethrow.
                PluginContext.Operations.AddErrorMessage(
                    Resource.PluginFailedToStart ?? "",
                     "ExciseStampControlPlugin",
                     null
                );

                PluginLog.DebugError(
                                PluginContext.Log,
                                "Plugin not started", e
                            );

                PluginContext.Shutdown();
            }
        }

        public void Dispose()
        {
            // Pops until the stack is empty, so a second Dispose call finds nothing left to
            // release.
            while (_subscriptions.Count > 0)
            {
                _subscriptions.Pop()
                              .Dispose();
            }
        }
    }
}
