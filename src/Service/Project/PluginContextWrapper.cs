/*
 * Exposes the static PluginContext's log, operations, integration and notification services
 * through virtual properties, so each read returns the current static value and a subclass can
 * override any of them.
 */
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class PluginContextWrapper : IPluginContextWrapper
    {
        public virtual ILog Log => PluginContext.Log;
        public virtual IOperationService OperationService => PluginContext.Operations;
        public virtual IPluginIntegrationService PluginIntegrationService => PluginContext.Integration;
        public virtual INotificationService NotificationService => PluginContext.Notifications;
    }
}
