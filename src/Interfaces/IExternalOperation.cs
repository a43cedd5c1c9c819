/*
 * Declares sender and listener members. Each sender takes receipt data and returns a ResultTermina
 * or a bool. Each listener takes a byte payload, an operation name, a module id and a terminal id,
 * and returns bytes.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api.ExciseStampControlPlugin.Model;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IExternalOperation
    {
        ResultTermina HasAnotherTerminalExciseStampSender(IEnumerable<ReceiptItem> receiptItems);

        ResultTermina HasExciseStampForDeletedSender(OrderReceipt orderReceipt);

        bool SaveInMainTerminalDbSender(OrderReceipt orderReceipt);

        bool MapPastOrderIdToCurrentMainTerminalDbSender(OrderReceipt orderReceipt);

        bool DeleteInMainTerminalDbSender(OrderReceipt orderReceipt);

        /// <summary>
        /// This parameter tuple and byte[] result match the delegate that
        /// IOperationService.RegisterExternalOperation accepts, so each listener can be registered
        /// as an external operation unchanged.
        /// </summary>
        byte[] HasAnotherTerminalExciseStampListener((byte[] data, string name, int moduleId, Guid terminalId) args);

        byte[] HasExciseStampForDeletedListener((byte[] data, string name, int moduleId, Guid terminalId) args);

        byte[] MapPastOrderIdToCurrentListener((byte[] data, string name, int moduleId, Guid terminalId) args);

        byte[] DeleteInMainTerminalDbListener((byte[] data, string name, int moduleId, Guid terminalId) args);

        byte[] SaveInMainTerminalDbListener((byte[] data, string name, int moduleId, Guid terminalId) args);
    }
}
