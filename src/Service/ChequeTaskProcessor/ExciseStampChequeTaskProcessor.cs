/*
 * Hooks the excise-stamp checks into the cash register's cheque pipeline; only the two cheque
 * hooks do any work, while the session, pay-in, pay-out, report and correction hooks are empty or
 * return null. Before a refund cheque that names a past order, the refund order id is linked to
 * that past order id. On the main terminal this link is stored locally; on any other terminal it
 * is sent through the external operation sender. After a cheque prints, its marking codes become a
 * receipt that goes to the terminal manager, and then a text of sale names and commodity codes is
 * attached to the order as external data. A failure in either cheque hook is logged and rethrown
 * as a PaymentActionFailedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.ChequeTaskProcessor
{
    internal sealed class ExciseStampChequeTaskProcessor : IChequeTaskProcessor
    {
        /// <summary>
        /// Key under which SetExternalData stores the joined sale-code text on the order.
        /// </summary>
        private const string _alcoholMarkKey = "AlcogolMark";
        private readonly IManagerOrderItems _managerOrderItems;
        private readonly IExternalOperation _externalOperation;
        private readonly IPluginContextWrapper _pluginContext;
        private readonly IManagerTerminal _managerTerminal;
        private readonly ILog _log;
        private readonly IStorage _storage;

        public bool IsPrimary => false;

        /// <summary>
        /// Runs after the cheque prints, passing TypeBefore.DoCheque so that a stamp already in use
        /// throws instead of showing a popup. The external data is written only after the stamp
        /// processing succeeds, so a rejected stamp leaves the order without it.
        /// </summary>
        public void AfterDoChequeAction(
          ChequeTask chequeTask,
          PostResult result,
          ICashRegisterInfo device,
          IOperationService operationService,
          IViewManager viewManager)
        {
            try
            {
                var orderReceipt = _managerOrderItems.GetOrderItems(chequeTask);

                _managerTerminal.ProcessExciseStamp(orderReceipt, TypeBefore.DoCheque, viewManager, chequeTask.IsRefund);

                //==Получаем наш код и запихиваем данные в таблицу , которая отобразит на кассе
                SetExternalData(chequeTask, operationService);
                
            }
            catch (Exception ex)
            {
                _log.DebugError("AfterDoChequeAction", ex);
                // Only the message is carried into PaymentActionFailedException; the full
                // exception with its stack trace appears only in the debug log above.
                throw new PaymentActionFailedException(ex.Message);
            }
        }

        /// <summary>
        /// This hook and the others with empty bodies are required by IChequeTaskProcessor but take
        /// no action here.
        /// </summary>
        public void AfterDoFfd11CorrectionOnPaymentOrderAction(
          Ffd11CorrectionTask correctionTask,
          PostResult result,
          ICashRegisterInfo device,
          IOperationService operationService,
          IViewManager viewManager)
        {
        }

        public void AfterOpenSession(
          ICashRegisterInfo device,
          PostResult result,
          IViewManager viewManager)
        {
        }

        public void AfterPayIn(
          ICashRegisterInfo device,
          Decimal sum,
          PostResult result,
          IViewManager viewManager)
        {
        }

        public void AfterPayOut(
          ICashRegisterInfo device,
          Decimal sum,
          PostResult result,
          IViewManager viewManager)
        {
        }

        public void AfterXReport(
          ICashRegisterInfo device,
          PostResult result,
          IViewManager viewManager)
        {
        }

        public void AfterZReport(
          ICashRegisterInfo device,
          PostResult result,
          IUser authUser,
          IViewManager viewManager)
        {
        }

        /// <summary>
        /// Writes nothing when no sale has a commodity code or when the order id is not found.
        /// Errors are logged and rethrown unchanged, so AfterDoChequeAction can wrap them.
        /// </summary>
        private void SetExternalData(ChequeTask chequeTask, IOperationService operationService)
        {
            _log.StartMethod();

            try
            {
                //==Получаем  полные данные для таблицы внешних данных
                var codes = GetCodes(chequeTask);
                _log.DebugInfo("codes", codes);

                if (string.IsNullOrEmpty(codes))
                {
                    return;
                }

                var orderExternalData = new ExternalDataItem(codes, true);

                // The order is looked up through the plugin context's operation service, while the
                // write below uses the operationService passed into the hook, together with its
                // default credentials.
                var order = _pluginContext.OperationService.TryGetOrderById(chequeTask.OrderId);
                if (order == null)
                {
                    _log.DebugWarn($"Order {chequeTask.OrderId} not found");
                    return;
                }

                _log.DebugInfo("AddOrderExternalData(\"AlcogolMark\", alcogolMark)", orderExternalData);
                operationService.AddOrderExternalData(_alcoholMarkKey, orderExternalData, order, operationService.GetDefaultCredentials());
            }
            catch (Exception ex)
            {
                _log.DebugError("ex", ex);
                throw;
            }
            finally
            {
                _log.FinishMethod();
            }
        }

        /// <summary>
        /// Sales without a commodity code are skipped, and the rest become "Name: Code" pairs
        /// joined by a comma and a space. For example, sales Beer/ABC and Wine/XYZ plus one uncoded
        /// sale give "Beer: ABC, Wine: XYZ"; if no sale has a code, the result is an empty string.
        /// </summary>
        private string GetCodes(ChequeTask chequeTask)
        {
            return string.Join(", ", chequeTask.Sales.Where(s => !string.IsNullOrEmpty(s.CommodityCode))
                .Select(s => $"{s.Name}: {s.CommodityCode}"));
        }

        /// <summary>
        /// Acts only for refund cheques that carry a PastOrderId, and every path returns null, so
        /// the cheque itself is never changed here. The link between the refund order id and the
        /// past order id is written to storage or sent to the main terminal.
        /// </summary>
        public BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager)
        {
            _log.StartMethod();

            try
            {
                if (!chequeTask.IsRefund || !chequeExtensions.PastOrderId.HasValue)
                    return null;

                if (IsMainTerminal())
                    _storage.MapPastOrderIdToCurrent(chequeTask.OrderId, chequeExtensions.PastOrderId.Value);
                else
                {
                    // A non-main terminal sends a receipt for the refund order that has no items
                    // and carries only the past order id, addressed to the main terminal's
                    // database.
                    _externalOperation.MapPastOrderIdToCurrentMainTerminalDbSender(OrderReceipt
                        .Create(chequeTask.OrderId, DateTime.Now, new List<ReceiptItem>())
                        .MapPastOrderIdToCurrent(chequeExtensions.PastOrderId.Value));
                }
            }
            catch (Exception ex)
            {
                _log.DebugError("BeforeDoChequeActionResult", ex);
                throw new PaymentActionFailedException(ex.Message);
            }

            _log.FinishMethod();
            return null;
        }

        /// <summary>
        /// The host terminal settings are read on every call, so a change of terminal role takes
        /// effect on the next cheque.
        /// </summary>
        private bool IsMainTerminal()
        {
            return _pluginContext.OperationService.GetHostTerminalSettings().IsMainTerminal;
        }

        public BeforeDoChequeActionResult
            BeforeDoFfd11CorrectionOnPaymentOrderAction(
                Ffd11CorrectionTask correctionTask, ICashRegisterInfo device, IViewManager viewManager) => null;

        public void BeforeOpenSession(
          ICashRegisterInfo device,
          IUser authUser,
          IViewManager viewManager)
        {
        }

        public void BeforePayIn(
          ICashRegisterInfo device,
          Decimal sumToPayIn,
          bool isCloseSession,
          IUser cashier,
          IViewManager viewManager)
        {
        }

        public void BeforePayOut(
          ICashRegisterInfo device,
          Decimal availableSum,
          ref Decimal sumToPayOut,
          bool isCloseSession,
          IUser cashier,
          IViewManager viewManager)
        {
        }

        public void BeforeXReport(
          ICashRegisterInfo device,
          IUser authUser,
          IViewManager viewManager)
        {
        }

        public void BeforeZReport(
          ICashRegisterInfo device,
          Decimal cashRest,
          IUser authUser,
          IViewManager viewManager)
        {
        }
        /// <summary>
        /// The log is taken from the plugin context once, when the object is constructed.
        /// </summary>
        public ExciseStampChequeTaskProcessor(IPluginContextWrapper pluginContext, IManagerTerminal managerTerminal, IManagerOrderItems managerOrderItems,
            IStorage storage, IExternalOperation externalOperation)
        {
            _managerOrderItems = managerOrderItems;
            _externalOperation = externalOperation;
            _pluginContext = pluginContext;
            _managerTerminal = managerTerminal;
            _log = pluginContext.Log;
            _storage = storage;
        }
    }
}
