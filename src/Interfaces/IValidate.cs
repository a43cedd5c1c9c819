/*
 * Declares a configuration check; a false result comes with a message in error.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IValidate
    {
        bool IsValidConfig(out string error);
    }
}
