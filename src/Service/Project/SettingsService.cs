/*
 * Reads the day count for excise stamp checks from the application settings on each access.
 */
using Resto.Front.Api.ExciseStampControlPlugin.Properties;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class SettingsService : Interfaces.ISettingsService
    {
        public int DaysForCheckingExciseStamps => Settings.Default.DaysForCheckingExciseStamps;
    }
}
