// Stand-in for the host's plug-in API (the Resto.Front.Api namespaces): only the types and members
// that the plug-in uses. The host program itself is not rebuilt; FrontHost plays it in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Debug(string message);
        void Warn(string message);
        void Error(string message);
    }

    public interface IOperationService
    {
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);

        IDisposable RegisterExternalOperation(string serviceName, string operationName,
            Func<(byte[] data, string name, int moduleId, Guid terminalId), byte[]> operation);

        byte[] CallExternalOperation(int moduleId, string serviceName, string operationName, byte[] data, ITerminal terminal);

        HostTerminalSettings GetHostTerminalSettings();

        HostTerminalsGroup GetHostTerminalsGroup();

        IOrder GetOrderById(Guid orderId);

        void AddOrderExternalData(string key, ExternalDataItem value, IOrder order, ICredentials credentials);

        ICredentials GetDefaultCredentials();

        void AddNotificationMessage(string message, string source);

        void AddErrorMessage(string message, string source);
    }

    public interface INotificationService
    {
        IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged { get; }

        IObservable<(IOrder order, IReadOnlyCollection<IOrderRootItem> items, IReadOnlyCollection<IOrderCompoundItemComponent> components,
            IReadOnlyCollection<IOrderModifierItem> modifiers, IUser user, IViewManager viewManager)> BeforeAddOrderItems { get; }
    }

    public interface IPluginIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    /// <summary>
    /// The host's services for the loaded plug-in; the host installs them before it constructs the
    /// plug-in.
    /// </summary>
    public static class PluginContext
    {
        private static Action _shutdown;

        public static ILog Log { get; private set; }
        public static IOperationService Operations { get; private set; }
        public static INotificationService Notifications { get; private set; }
        public static IPluginIntegrationService Integration { get; private set; }

        /// <summary>Asks the host to unload the plug-in.</summary>
        public static void Shutdown() => _shutdown();

        internal static void Install(ILog log, IOperationService operations, INotificationService notifications,
            IPluginIntegrationService integration, Action shutdown)
        {
            Log = log;
            Operations = operations;
            Notifications = notifications;
            Integration = integration;
            _shutdown = shutdown;
        }
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>The order with this id, or null where the host has none.</summary>
        public static IOrder TryGetOrderById(this IOperationService operations, Guid orderId)
        {
            try
            {
                return operations.GetOrderById(orderId);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// Nothing in this stub reads the module id, whereas the real host checks the plug-in's licence
    /// for that module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class PluginSettingsException : Exception
    {
        public PluginSettingsException(string message) : base(message)
        {
        }
    }

    /// <summary>Thrown by a cheque task processor to refuse the cheque.</summary>
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.UI
{
    /// <summary>
    /// Only the error pop-up exists here; the real view manager also offers other dialogs.
    /// </summary>
    public interface IViewManager
    {
        void ShowErrorPopup(string message);
    }
}

namespace Resto.Front.Api.Devices
{
    /// <summary>Hooks that the host runs around the fiscal register's operations.</summary>
    public interface IChequeTaskProcessor
    {
        bool IsPrimary { get; }

        BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device,
            CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager);

        void AfterDoChequeAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device,
            IOperationService operationService, IViewManager viewManager);

        BeforeDoChequeActionResult BeforeDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask,
            ICashRegisterInfo device, IViewManager viewManager);

        void AfterDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, PostResult result,
            ICashRegisterInfo device, IOperationService operationService, IViewManager viewManager);

        void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);

        void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager);

        void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager);

        void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);

        void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession,
            IUser cashier, IViewManager viewManager);

        void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);

        void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);

        void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager);

        void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager);

        void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager);
    }
}
