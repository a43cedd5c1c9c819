/*
 * Connects the plugin's handlers to the front-end API when the host starts this service and
 * disconnects them when it stops or is disposed. Subscribe registers a cheque task processor,
 * three named external operations and two notification handlers, pushing each returned handle onto
 * a stack. Unsubscribe pops and disposes those handles in reverse order. The culture handler
 * resets the culture of the current and future threads, and the order-items handler forwards its
 * arguments to the order check.
 */
using Microsoft.Extensions.Hosting;
using Resto.Front.Api.Devices;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Resto.Front.Api.ExciseStampControlPlugin.Subscriptions
{
    /// <summary>
    /// Плагиновые подписки
    /// </summary>
    internal sealed class Subscription : IHostedService, IAsyncDisposable
    {
        private readonly IPluginContextWrapper _pluginContext;
        private readonly IExternalOperation _externalOperation;
        private readonly IChequeTaskProcessor _chequeTaskProcessor;
        private readonly Stack<IDisposable> _subscriptions;
        private readonly IBeforeAddOrder _beforeAddOrder;
        public Subscription(IPluginContextWrapper pluginContextWrapper, IExternalOperation externalOperation, IBeforeAddOrder beforeAddOrder, IChequeTaskProcessor chequeTask)
        {
            _pluginContext = pluginContextWrapper;
            _externalOperation = externalOperation;
            _chequeTaskProcessor = chequeTask;
            _subscriptions = new Stack<IDisposable>();
            _beforeAddOrder = beforeAddOrder;
        }
        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Registration runs synchronously, so the returned task is already complete.
            Subscribe();
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // Stop and DisposeAsync share Unsubscribe. Because it empties the stack, a second call
            // finds nothing to dispose.
            Unsubscribe();
            return Task.CompletedTask;
        }
        public ValueTask DisposeAsync()
        {
            Unsubscribe();
            return new ValueTask();
        }

        private void Subscribe()
        {
            _subscriptions.Push(_pluginContext.OperationService.RegisterChequeTaskProcessor(_chequeTaskProcessor));
            // Each operation uses the same string for both of its name arguments and is served by
            // the matching listener of the external-operation handler.
            _subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation("HasAnotherTerminalExciseStamp", "HasAnotherTerminalExciseStamp", _externalOperation.HasAnotherTerminalExciseStampListener));
            _subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation("DeleteInMainTerminalDb", "DeleteInMainTerminalDb", _externalOperation.DeleteInMainTerminalDbListener));
            _subscriptions.Push(_pluginContext.OperationService.RegisterExternalOperation("SaveInMainTerminalDb", "SaveInMainTerminalDb", _externalOperation.SaveInMainTerminalDbListener));

            _subscriptions.Push(_pluginContext.NotificationService.CurrentCultureChanged.Subscribe(tup =>
            {
                var Cul = tup.Item1;
                var UiCul = tup.Item2;
                InitLocalization(Cul, UiCul);
            }));

            _subscriptions.Push(_pluginContext.NotificationService.BeforeAddOrderItems.Subscribe(tup =>
            {
                // The six tuple items are passed through unchanged and in order.
                _beforeAddOrder.AddOrderItem(tup.Item1, tup.Item2, tup.Item3, tup.Item4, tup.Item5, tup.Item6);
            }));
        }

        private void InitLocalization(CultureInfo culture = null, CultureInfo uiCulture = null)
        {
            // Host terminal settings are read only when both cultures are null. If only one is
            // null, that null is assigned as it is.
            if ((culture == null) && (uiCulture == null))
            {
                var hostTerminalSettings = _pluginContext.OperationService.GetHostTerminalSettings();
                culture = hostTerminalSettings.Culture;
                uiCulture = hostTerminalSettings.UICulture;
            }

            // The default properties apply to threads created later; the two assignments below
            // apply to the thread running the handler.
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        private void Unsubscribe()
        {
            while (_subscriptions.Count > 0)
            {
                _subscriptions.Pop()
                    .Dispose();
            }
        }
    }
}
