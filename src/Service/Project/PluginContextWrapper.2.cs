/*
 * Exposes the static PluginContext services as virtual instance properties so consumers can
 * receive them by injection. Each getter reads PluginContext on every access rather than caching
 * the value.
 */
#region

using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;

#endregion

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
