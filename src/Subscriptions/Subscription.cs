/*
 * Connects the plugin's handlers to the front API. Start registers the cheque task processor, five
 * external operations and two notification subscriptions, and Stop or DisposeAsync releases them.
 * Each registration returns a disposable that is kept on a stack, so release runs in reverse order
 * of registration. The external operations route calls, named by GlobalConst constants, to the
 * matching IExternalOperation listeners. Culture notifications reset thread cultures, and each
 * BeforeAddOrderItems notification is forwarded to IBeforeAddOrder with its six values unpacked.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Subscriptions
{
    using Devices;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using Interfaces;
    using Service.Project;
    using UI;

    internal sealed class Subscription : IHostedService, IAsyncDisposable
    {
        private readonly IPluginContextWrapper _pluginContext;

        private readonly IExternalOperation _externalOperation;

        private readonly IChequeTaskProcessor _chequeTaskProcessor;

        /// <summary>
        /// Subscribe fills this and Unsubscribe empties it. Start does not check whether it already
        /// holds registrations.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions;

        private readonly IBeforeAddOrder _beforeAddOrder;

        public Subscription(IPluginContextWrapper pluginContextWrapper, IExternalOperation externalOperation, IBeforeAddOrder beforeAddOrder,
            IChequeTaskProcessor chequeTaskProcessor)
        {
            this._pluginContext = pluginContextWrapper;
            this._externalOperation = externalOperation;
            this._chequeTaskProcessor = chequeTaskProcessor;
            this._subscriptions = new Stack<IDisposable>();
            _beforeAddOrder = beforeAddOrder;
        }

        public void Start()
        {
            this.Subscribe();
        }

        public void Stop()
        {
            this.Unsubscribe();
        }

        public ValueTask DisposeAsync()
        {
            this.Unsubscribe();
            // Unsubscribe is synchronous, so an already completed default ValueTask is returned.
            return default;
        }

        private void Subscribe()
        {
            // The cheque task processor is registered first, so it is released last.
            this._subscriptions.Push(_pluginContext.OperationService.RegisterChequeTaskProcessor(_chequeTaskProcessor));
            this._subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation(GlobalConst.ExternalOperationServiceNameHasAnotherTerminalExciseStamp, GlobalConst.ExternalOperationServiceNameHasAnotherTerminalExciseStamp,
                 _externalOperation.HasAnotherTerminalExciseStampListener));
            this._subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation(GlobalConst.ExternalOperationNameDeleteInMainTerminalDb, GlobalConst.ExternalOperationNameDeleteInMainTerminalDb,
                _externalOperation.DeleteInMainTerminalDbListener));
            this._subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation(GlobalConst.ExternalOperationServiceNameSaveInMainTerminalDb, GlobalConst.ExternalOperationServiceNameSaveInMainTerminalDb,
              this._externalOperation.SaveInMainTerminalDbListener));
            this._subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation(GlobalConst.ExternalMapPastOrderIdToCurrentMainTerminalDb, GlobalConst.ExternalMapPastOrderIdToCurrentMainTerminalDb,
              this._externalOperation.MapPastOrderIdToCurrentListener));
            this._subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation(GlobalConst.ExternalOperationServiceNameHasExciseStampForDeleted, GlobalConst.ExternalOperationServiceNameHasExciseStampForDeleted,
              this._externalOperation.HasExciseStampForDeletedListener));

            // The notification carries a culture and a UI culture, which are passed on in that
            // order.
            _subscriptions.Push(_pluginContext.NotificationService.CurrentCultureChanged
                  .Subscribe(xc => this.InitLocalization(xc.Item1, xc.Item2)));

            this._subscriptions.Push(_pluginContext.NotificationService.BeforeAddOrderItems.Subscribe(
                x => this._beforeAddOrder.AddOrderItem(x.Item1, x.Item2, x.Item3, x.Item4, x.Item5, x.Item6)));
        }

        private void InitLocalization(CultureInfo? culture = null,
            CultureInfo? uiCulture = null)
        {
            // When both are null, the host terminal's settings supply the cultures instead.
            if (culture is null && uiCulture is null)
            {
                var hostSettings = this._pluginContext.OperationService.GetHostTerminalSettings();
                culture = hostSettings.Culture;
                uiCulture = hostSettings.UICulture;
                
            }

            // The default thread cultures apply only to threads created afterwards, so the current
            // thread, which already exists, is set separately.
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture!;
            Thread.CurrentThread.CurrentCulture = culture!;
        }

        private void Unsubscribe()
        {
            // Popping empties the stack, so a second Stop or DisposeAsync finds nothing to
            // release.
            while (this._subscriptions.Count > 0)
            {
                this._subscriptions.Pop().Dispose();
            }
        }
    }
}
