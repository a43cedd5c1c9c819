/*
 * IsLicenseValid returns true on every call, under no condition.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Validation
{
    internal class LicenseValid
    {
        internal static bool IsLicenseValid()
        {
            return true;
        }
    }
}
