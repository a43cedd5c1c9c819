/*
 * Exposes one read-only setting, a number of days as an integer.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface ISettingsService
    {
        int DaysForCheckingExciseStamps { get; }
    }
}
