/*
 * Checks the plugin configuration. When DaysForCheckingExciseStamps is zero, IsValidConfig returns
 * false and puts the ValueCannotBeZero resource text in error; any other value returns true with
 * an empty error.
 */
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Resources;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class Validate : IValidate
    {
        private readonly ILog _log;
        private readonly ISettingsService _settingsService;

        public Validate(ISettingsService settings, IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
            _settingsService = settings;
        }

        public bool IsValidConfig(out string error)
        {
            _log.StartMethod();

            error = string.Empty;
            bool isValid = true;

            if (_settingsService.DaysForCheckingExciseStamps == 0)
            {
                error = Resource.ValueCannotBeZero;
            }

            // The settings service is logged on every call, whether or not the check failed.
            _log.FinishMethod($"{nameof(_settingsService)} is", _settingsService);

            if (!string.IsNullOrEmpty(error))
                isValid = false;

            return isValid;
        }
    }
}
