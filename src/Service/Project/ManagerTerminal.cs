/*
 * Decides whether a receipt's excise stamps may be used, then records or removes them. On the main
 * terminal it works on local storage; on any other terminal it sends requests through the external
 * operation sender. For a sale, a stamp already in use throws PaymentActionFailedException when
 * the call is for DoCheque and only shows an error popup otherwise; stamps are saved only for
 * DoCheque. For a refund, the stamps must be found first and are then deleted. The terminal role
 * is read from the host settings on every call.
 */
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Resources;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class ManagerTerminal : IManagerTerminal
    {
        private readonly IExternalOperation _externalOperation;
        private readonly IPluginContextWrapper _pluginContext;
        private readonly ILog _log;
        private readonly IStorage _storage;

        public ManagerTerminal(IPluginContextWrapper pluginContext, IStorage storage, IExternalOperation externalOperation)
        {
            _externalOperation = externalOperation;
            _pluginContext = pluginContext;
            _log = pluginContext.Log;
            _storage = storage;
        }

        /// <summary>
        /// Entry point for both the pre-cheque check and the printed-cheque record. A null receipt,
        /// or one without stamped items, is only logged, so the payment is not blocked.
        /// </summary>
        public void ProcessExciseStamp(OrderReceipt orderReceipt, TypeBefore typeBefore, IViewManager vm, bool isRefund = false)
        {
            if (orderReceipt == null || orderReceipt.Items.Count == 0)
            {
                _log.DebugWarn("orderReceipt is null or has no items");
                return;
            }

            if (IsMainTerminal())
                ProcessMainTerminal(orderReceipt, typeBefore, vm, isRefund);
            else
                ProcessNoMainTerminal(orderReceipt, typeBefore, vm, isRefund);

            _log.FinishMethod();
        }

        private void ProcessMainTerminal(OrderReceipt orderReceipt, TypeBefore typeBefore, IViewManager vm, bool isRefund)
        {
            _log.StartMethod();

            // A refund must match stored stamps before anything is deleted. A mismatch throws with
            // the storage message, so the refund cheque fails and Delete is never reached.
            if (isRefund)
            {
                if (!_storage.HasExciseStampForDeleted(orderReceipt, out string msgDeleted))
                {
                    _log.DebugError($"No such product was found in the database, please check the correctness of the specified excise stamp. {msgDeleted}");
                    throw new PaymentActionFailedException($"{Resource.ProductWasNotFoundInTheDatabase} {msgDeleted}");
                }

                _storage.Delete(orderReceipt);
                return;
            }
            else
            {
                // The duplicate search is limited by TypeByTime.ByMonth; a true result rejects the
                // whole receipt, not only the matching item.
                if (_storage.HasExciseStampByTime(orderReceipt.Items, TypeByTime.ByMonth, out string msgByTime))
                {
                    var msg = $"This stamp has already been scanned. {msgByTime}";

                    // For DoCheque the exception stops the cheque. For any other TypeBefore the
                    // cashier sees a popup and the method returns without saving.
                    switch (typeBefore)
                    {
                        case TypeBefore.DoCheque:
                            _log.DebugWarn(msg);
                            throw new PaymentActionFailedException($"{Resource.ProductCannotBeAdded} {msgByTime}");

                        default:
                            _log.DebugWarn(msg);
                            vm.ShowErrorPopup($"{Resource.ProductCannotBeAdded} {msgByTime}");
                            break;
                    }

                    return;
                }

                // Only the cheque stage saves, so the earlier checks can run any number of times
                // without recording a stamp.
                if (typeBefore == TypeBefore.DoCheque)
                {
                    //==SQL->Проверяем,если штрих-код не был добавлен,  то  ! Добавляем !
                    _storage.SaveOrUpdate(orderReceipt);
                }
            }

            _log.FinishMethod();
        }

        /// <summary>
        /// Обработка при условии что это не основной терминал
        /// </summary>
        /// <param name="orderReceipt"></param>
        /// <param name="typeBefore"></param>
        /// <param name="vm"></param>
        /// <param name="isRefund"></param>
        private void ProcessNoMainTerminal(OrderReceipt orderReceipt, TypeBefore typeBefore, IViewManager vm, bool isRefund)
        {
            _log.StartMethod();

            if (isRefund)
            {
                // Here the refund check returns a result whose IsError flag and Message take the
                // place of the out message. The delete request is sent only when IsError is false.
                var result = _externalOperation.HasExciseStampForDeletedSender(orderReceipt);
                if (result.IsError)
                    throw new PaymentActionFailedException($"{Resource.ProductCannotBeAdded} {result.Message}");

                _externalOperation.DeleteInMainTerminalDbSender(orderReceipt);

                _log.FinishMethod(nameof(isRefund));
                return;
            }
            else
            {
                // Follows the same rules as the main-terminal sale branch, but the duplicate check
                // is answered by the main terminal and is called without a TypeByTime window.
                var result = _externalOperation.HasAnotherTerminalExciseStampSender(orderReceipt.Items);
                if (result.IsError)
                {
                    _log.DebugWarn(result.Message);

                    switch (typeBefore)
                    {
                        case TypeBefore.DoCheque:
                            throw new PaymentActionFailedException($"{Resource.ProductCannotBeAdded}: {Resource.AnotherTerminalHasAlreadyUsed} : {result.Message}");

                        default:
                            vm.ShowErrorPopup($"{Resource.ProductCannotBeAdded}: {Resource.AnotherTerminalHasAlreadyUsed} : {result.Message}");
                            break;
                    }

                    return;
                }

                // As on the main terminal, the stamps are sent for saving only at the cheque
                // stage.
                if (typeBefore == TypeBefore.DoCheque)
                    _externalOperation.SaveInMainTerminalDbSender(orderReceipt);
            }

            _log.FinishMethod();
        }

        private bool IsMainTerminal()
        {
            return _pluginContext.OperationService.GetHostTerminalSettings().IsMainTerminal;
        }


    }
}
