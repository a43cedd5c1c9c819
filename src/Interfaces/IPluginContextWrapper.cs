/*
 * Groups the log and the three host services that PluginContext also exposes behind a single
 * interface.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IPluginContextWrapper
    {
        ILog Log { get; }
        IOperationService OperationService { get; }
        IPluginIntegrationService PluginIntegrationService { get; }
        INotificationService NotificationService { get; }
    }
}
