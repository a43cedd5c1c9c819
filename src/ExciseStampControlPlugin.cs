/*
 * Starts the plugin by building the dependency container, taking the required validator from it,
 * and refusing to run unless both the license check and the configuration check pass. Any failure
 * during start-up, including one from the container, shows an error notification, is logged and
 * shuts the plugin down instead of propagating. Everything that must be released later is pushed
 * onto a stack that Dispose drains.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin
{
    using System;
    using Interfaces;
    using Attributes;
    using Exceptions;
    using Microsoft.Extensions.DependencyInjection;
    using Resources;
    using Service.Project;
    using Service.Validation;
    using System.Collections.Generic;
    using Extensions;

    [PluginLicenseModuleId(21089501)]
    public class ExciseStampControlPlugin : IFrontPlugin
    {
        /// <summary>
        /// Dispose pops these, so the last one added is released first.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        private readonly IServiceProvider _serviceProvider;

        private readonly IValidate _validate;

        public ExciseStampControlPlugin()
        {
            PluginContext.Log.StartMethod("ExciseStampControlPlugin");
            try
            {
                DependencyInjection dependencyInjection = new DependencyInjection();
                // This is pushed before any check can throw, so Dispose still releases the
                // container when a later check fails and Shutdown is called.
                _subscriptions.Push(dependencyInjection);
                _serviceProvider = dependencyInjection.ServiceHost;
                _validate = _serviceProvider.GetRequiredService<IValidate>();
                if (!LicenseValid.IsLicenseValid())
                {
                    throw new PluginSettingsException(Resource.DeveloperLicenseIsNotSupported);
                }
                string error;
                if (!_validate.IsValidConfig(out error))
                {
                    // The validator's message is shown with a period appended.
                    throw new PluginSettingsException(error + ".");
                }

                PluginContext.Operations.AddNotificationMessage($"{Resource.PluginStartedSuccessfully} {nameof(ExciseStampControlPlugin)}",
                   nameof(ExciseStampControlPlugin));

                PluginContext.Log.DebugInfo("Plugin ExciseStampControlPlugin started successfully");
            }
            catch (Exception ex)
            {
                // The empty-string fallback keeps a null resource from reaching the notification
                // call.
                PluginContext.Operations.AddErrorMessage(Resource.PluginFailedToStart ?? "",
                    nameof(ExciseStampControlPlugin));
                PluginContext.Log.DebugError("Plugin not started", ex);
                PluginContext.Shutdown();
            }
        }

        public void Dispose()
        {
            while (_subscriptions.Count > 0)
            {
                _subscriptions.Pop().Dispose();
            }
        }
    }
}
