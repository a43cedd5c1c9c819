/*
 * Reads the number of days for excise stamp checks from the application's default settings on each
 * access.
 */
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Properties;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class SettingsService : ISettingsService
    {
        public int DaysForCheckingExciseStamps => Settings.Default.DaysForCheckingExciseStamps;
    }
}
