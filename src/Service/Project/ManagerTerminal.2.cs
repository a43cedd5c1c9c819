/*
 * Decides how scanned excise stamps on order items are checked and recorded, depending on whether
 * this terminal is the main one in its group. Root items are first converted to OrderItem records.
 * The main terminal works directly on local storage, while other terminals send the same checks,
 * saves and deletes to the main terminal through IExternalOperation. A stamp found within the
 * ByMonth window blocks the item: during item addition by throwing PaymentActionFailedException,
 * otherwise by an error popup. New stamps are recorded only for AddOrderItem.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Model;
using Resto.Front.Api.ExciseStampControlPlugin.Resources;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using Resto.Front.Api.UI;
using Resource = Resto.Front.Api.ExciseStampControlPlugin.Resources.Resource;


#endregion

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class ManagerTerminal : IManagerTerminal
    {
        private readonly IExternalOperation _externalOperation;
        private readonly IPluginContextWrapper _pluginContext;
        private readonly IManagerOrderItems _managerOrder;
        private readonly ILog _log;
        private readonly IStorage _storage;

        public ManagerTerminal(IPluginContextWrapper pluginContext, IStorage storage,
            IManagerOrderItems managerOrder, IExternalOperation externalOperation)
        {
            _externalOperation = externalOperation;
            _pluginContext = pluginContext;
            _managerOrder = managerOrder;
            _log = pluginContext.Log;
            _storage = storage;
        }

        /// <summary>
        /// Entry point for both the add hook and refunds; isRefund defaults to false. It returns
        /// early, doing nothing, when GetOrderItems produces no records.
        /// </summary>
        public void ProcessExciseStamp(IReadOnlyCollection<IOrderRootItem> addingItems,
            TypeBefore typeBefore, IViewManager vm, bool isRefund = false)
        {
            _log.StartMethod();
            var orderItems = _managerOrder.GetOrderItems(addingItems);
            if (orderItems.Count() == 0)
            {
                _log.DebugWarn("orderItems is count 0");
                return;
            }

            if (IsMainTerminal())
            {
                ProcessMainTerminal(orderItems, typeBefore, vm, isRefund);
            }
            else
            {
                ProcessNoMainTerminal(orderItems, typeBefore, vm, isRefund);
            }

            _log.FinishMethod();
        }

        private void ProcessMainTerminal(IEnumerable<OrderItem> orderItems, TypeBefore typeBefore, IViewManager vm,
            bool isRefund)
        {
            _log.StartMethod();
            // Refunds delete each item's stored record and skip both the duplicate check and the
            // save.
            if (isRefund)
            {
                foreach (var orderItem in orderItems)
                {
                    _storage.Delete(orderItem);
                }

                return;
            }

            if (_storage.HasExciseStampByTime(orderItems, TypeByTime.ByMonth, out var message))
            {
                var hasExciseStampMessage = $"This stamp has already been scanned. {message}";
                if (typeBefore == TypeBefore.AddOrderItem)
                {
                    _log.DebugWarn(hasExciseStampMessage);
                    // Throwing here ends the method before the save loop, so no item in the batch
                    // is stored.
                    throw new Resto.Front.Api.Exceptions.PaymentActionFailedException(
                        Resource.ProductCannotBeAdded + " " + message, false);
                }

                _log.DebugWarn(hasExciseStampMessage);
                vm.ShowErrorPopup(Resource.ProductCannotBeAdded + " " + message);
                return;
            }

            // Saving runs only when the check found nothing for the batch; any other TypeBefore
            // value checks the items without recording them.
            if (typeBefore == TypeBefore.AddOrderItem)
            {
                foreach (var orderItem in orderItems)
                {
                    _storage.SaveOrUpdate(orderItem);
                }
            }

            _log.FinishMethod();
        }

        private void ProcessNoMainTerminal(IEnumerable<OrderItem> orderItems, TypeBefore typeBefore, IViewManager vm,
            bool isRefund)
        {
            _log.StartMethod();

            if (isRefund)
            {
                // The delete result is not checked, so a failed delete still lets the refund path
                // return normally.
                _externalOperation.DeleteInMainTerminalDbSender(orderItems);
                _log.FinishMethod("isRefund");
                return;
            }

            // The main terminal does the lookup. Because ExternalOperation catches failures of the
            // external call, an unreachable main terminal does not make this line throw.
            var resultTermina = _externalOperation.HasAnotherTerminalExciseStampSender(orderItems);
            // IsError decides whether the items are blocked, and the reply's Message is appended
            // to the text that is thrown or shown.
            if (resultTermina.IsError)
            {
                _log.DebugWarn(resultTermina.Message);
                if (typeBefore == TypeBefore.AddOrderItem)
                {
                    throw new Resto.Front.Api.Exceptions.PaymentActionFailedException(
                        Resource.ProductCannotBeAdded + ": " + Resource.AnotherTerminalHasAlreadyUsed + " : " +
                        resultTermina.Message, false);
                }

                vm.ShowErrorPopup(Resource.ProductCannotBeAdded + ": " + Resource.AnotherTerminalHasAlreadyUsed + " : " +
                                  resultTermina.Message);
                return;
            }

            if (typeBefore == TypeBefore.AddOrderItem)
            {
                // The save result is ignored.
                _externalOperation.SaveInMainTerminalDbSender(orderItems);
            }


            _log.FinishMethod();
        }

        /// <summary>
        /// Reads the host terminal settings on every call, so the main or non-main path is chosen
        /// fresh for each invocation.
        /// </summary>
        private bool IsMainTerminal()
        {
            return _pluginContext.OperationService.GetHostTerminalSettings().IsMainTerminal;
        }
    }
}
