/*
 * Exchanges excise-stamp data between terminals through the front API's external operations, with
 * the main terminal of the host group acting as the holder of shared storage. Each sender
 * serializes its argument to UTF-8 JSON and calls a named operation on that main terminal. The
 * matching listener, running where the operation is handled, decodes the bytes, queries or changes
 * IStorage and replies with bytes. The check operations reply with a serialized ResultTermina,
 * while save, delete and mapping reply with a single BitConverter boolean, so the sender and
 * listener for one name must agree on that format.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Model;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class ExternalOperation : IExternalOperation
    {
        private readonly IPluginContextWrapper _pluginContext;
        private readonly ILog _log;
        private readonly IStorage _storage;

        public ExternalOperation(IPluginContextWrapper pluginContext, IStorage storage)
        {
            _pluginContext = pluginContext;
            _log = pluginContext.Log;
            _storage = storage;
        }

        /// <summary>
        /// Asks the main terminal whether any of these items' stamps are already stored;
        /// HasAnotherTerminalExciseStampListener answers there. A failed call or unreadable reply
        /// yields ResultTermina with false and an empty string, never null.
        /// </summary>
        public ResultTermina HasAnotherTerminalExciseStampSender(IEnumerable<ReceiptItem> receiptItems)
        {
            _log.StartMethod();
            ResultTermina resultTermina = null;
            // The terminal is looked up before the try block, so an exception from
            // GetHostTerminalsGroup itself is not caught here.
            ITerminal terminal = _pluginContext.OperationService.GetHostTerminalsGroup().MainTerminal;
            byte[] data = Encoding.UTF8.GetBytes(
                JsonConvert.SerializeObject(receiptItems)
            );
            try
            {
                // The operation name fills both name arguments of CallExternalOperation, and the
                // call is addressed with GlobalConst.ModulId.
                byte[] result = _pluginContext.OperationService.CallExternalOperation(
                    GlobalConst.ModulId,
                    GlobalConst.ExternalOperationServiceNameHasAnotherTerminalExciseStamp,
                    GlobalConst.ExternalOperationServiceNameHasAnotherTerminalExciseStamp,
                    data,
                    terminal
                );
                resultTermina = JsonConvert.DeserializeObject<ResultTermina>(Encoding.UTF8.GetString(result, 0, result.Length));
            }
            catch (Exception e)
            {
                // Any exception from the call or from JSON parsing is logged and leaves
                // resultTermina null, which the return turns into a negative result.
                _log.DebugWarn("There is no main terminal", terminal);
                _log.DebugWarn("ex", e);
            }

            _log.FinishMethod("resultTermina is ", resultTermina);
            return resultTermina ?? ResultTermina.Create(false, string.Empty);
        }

        /// <summary>
        /// Makes the same round trip as above but sends the whole OrderReceipt;
        /// HasExciseStampForDeletedListener answers it.
        /// </summary>
        public ResultTermina HasExciseStampForDeletedSender(OrderReceipt orderReceipt)
        {
            _log.StartMethod();
            ResultTermina resultTermina = null;
            ITerminal terminal = _pluginContext.OperationService.GetHostTerminalsGroup().MainTerminal;
            byte[] data = Encoding.UTF8.GetBytes(
                JsonConvert.SerializeObject(orderReceipt)
            );
            try
            {
                byte[] result = _pluginContext.OperationService.CallExternalOperation(
                    GlobalConst.ModulId,
                    GlobalConst.ExternalOperationServiceNameHasExciseStampForDeleted,
                    GlobalConst.ExternalOperationServiceNameHasExciseStampForDeleted,
                    data,
                    terminal
                );

                resultTermina = JsonConvert.DeserializeObject<ResultTermina>(Encoding.UTF8.GetString(result, 0, result.Length));
            }
            catch (Exception e)
            {
                _log.DebugWarn("There is no main terminal", terminal);
                _log.DebugWarn("ex", e);
            }

            _log.FinishMethod("resultTermina is ", resultTermina);
            return resultTermina ?? ResultTermina.Create(false, string.Empty);
        }

        /// <summary>
        /// Runs on the terminal that receives HasAnotherTerminalExciseStamp, where the payload is a
        /// JSON array of ReceiptItem.
        /// </summary>
        public byte[] HasAnotherTerminalExciseStampListener(
            (byte[] data, string name, int moduleId, Guid terminalId) args)
        {
            _log.StartMethod();
            var hasAnotherTerminalExciseStamp = false;

            var orderItemsString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderItemsString == null)
                return BitConverter.GetBytes(hasAnotherTerminalExciseStamp);
            var orderItems =
                JsonConvert.DeserializeObject<IEnumerable<ReceiptItem>>(orderItemsString);
            if (orderItems == null)
                return Encoding.UTF8.GetBytes(
                    JsonConvert.SerializeObject(ResultTermina.Create(false, string.Empty))
                );
            // Storage is searched with TypeByTime.ByMonth, and the sameExciseStamps string it
            // returns goes back as the ResultTermina text.
            hasAnotherTerminalExciseStamp = _storage.HasExciseStampByTime(
                orderItems,
                TypeByTime.ByMonth,
               out var sameExciseStamps);
            _log.FinishMethod("hasAnotherTerminalExciseStamp is ", hasAnotherTerminalExciseStamp);
            return Encoding.UTF8.GetBytes(
                JsonConvert.SerializeObject(ResultTermina.Create(hasAnotherTerminalExciseStamp, sameExciseStamps))
            );
        }

        /// <summary>
        /// Handles HasExciseStampForDeleted on the receiving terminal, where the payload is one
        /// JSON OrderReceipt.
        /// </summary>
        public byte[] HasExciseStampForDeletedListener(
            (byte[] data, string name, int moduleId, Guid terminalId) args)
        {
            _log.StartMethod();
            var hasExciseStampForDeleted = false;

            var orderReceiptString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderReceiptString == null)
                return BitConverter.GetBytes(hasExciseStampForDeleted);
            var orderReceipt =
                JsonConvert.DeserializeObject<OrderReceipt>(orderReceiptString);
            if (orderReceipt == null)
                return Encoding.UTF8.GetBytes(
                    JsonConvert.SerializeObject(ResultTermina.Create(false, string.Empty))
                );
            hasExciseStampForDeleted = _storage.HasExciseStampForDeleted(
                orderReceipt,
                out var notFoundNames);
            _log.FinishMethod("hasExciseStampForDeleted is ", hasExciseStampForDeleted);
            // The storage flag is inverted before sending. If HasExciseStampForDeleted returns
            // true, the sender gets false; if it returns false, the sender gets true together with
            // notFoundNames.
            return Encoding.UTF8.GetBytes(
                JsonConvert.SerializeObject(ResultTermina.Create(!hasExciseStampForDeleted, notFoundNames))
            );
        }

        /// <summary>
        /// Maps a receipt's OrderId to its MappedOrderId in local storage. It replies true only
        /// when the payload decodes and MappedOrderId has a value.
        /// </summary>
        public byte[] MapPastOrderIdToCurrentListener(
            (byte[] data, string name, int moduleId, Guid terminalId) args)
        {
            _log.StartMethod();
            var orderReceiptString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderReceiptString == null)
                return BitConverter.GetBytes(false);
            var orderReceipt =
                JsonConvert.DeserializeObject<OrderReceipt>(orderReceiptString);
            if (orderReceipt == null)
                return BitConverter.GetBytes(false);
            // A receipt without a mapped id leaves storage unchanged and gets the reply false.
            if (orderReceipt.MappedOrderId == null) 
                return BitConverter.GetBytes(false);
            _storage.MapPastOrderIdToCurrent(orderReceipt.OrderId,orderReceipt.MappedOrderId.Value);
            _log.FinishMethod();
            return BitConverter.GetBytes(true);
        }

        /// <summary>
        /// Shared by the three boolean senders: it serializes the receipt, calls the named
        /// operation on the main terminal and reads the first reply byte as the answer.
        /// </summary>
        private bool ProcessSender(OrderReceipt orderReceipt, string externalOperationName)
        {
            _log.StartMethod();
            var dataIsSaved = false;
            var terminal = _pluginContext.OperationService.GetHostTerminalsGroup().MainTerminal;
            var data = Encoding.UTF8.GetBytes(
                JsonConvert.SerializeObject(orderReceipt)
            );
            try
            {
                var result = _pluginContext.OperationService.CallExternalOperation(
                    GlobalConst.ModulId,
                    externalOperationName,
                    externalOperationName,
                    data,
                    terminal);
                // Any nonzero first byte reads as true. An empty reply throws and, like any other
                // failure, leaves dataIsSaved false.
                dataIsSaved = BitConverter.ToBoolean(result, 0);
            }
            catch (Exception e)
            {
                _log.DebugWarn("There is no main terminal", terminal);
                _log.DebugWarn("ex", e);
            }

            _log.FinishMethod("dataIsSaved is ", dataIsSaved);
            return dataIsSaved;
        }

        /// <summary>
        /// Stores the receipt on the main terminal through SaveInMainTerminalDbListener; returns
        /// false if the call fails.
        /// </summary>
        public bool SaveInMainTerminalDbSender(OrderReceipt orderReceipt)
        {
            return ProcessSender(orderReceipt,
                GlobalConst.ExternalOperationServiceNameSaveInMainTerminalDb);
        }

        /// <summary>
        /// Sends the receipt so that the main terminal's MapPastOrderIdToCurrentListener passes its
        /// OrderId and MappedOrderId to storage.
        /// </summary>
        public bool MapPastOrderIdToCurrentMainTerminalDbSender(OrderReceipt orderReceipt)
        {
            return ProcessSender(orderReceipt,
                GlobalConst.ExternalMapPastOrderIdToCurrentMainTerminalDb);
        }

        /// <summary>
        /// Removes the receipt from the main terminal's storage through
        /// DeleteInMainTerminalDbListener.
        /// </summary>
        public bool DeleteInMainTerminalDbSender(OrderReceipt orderReceipt)
        {
            return ProcessSender(orderReceipt,
                GlobalConst.ExternalOperationNameDeleteInMainTerminalDb);
        }

        /// <summary>
        /// Decodes an OrderReceipt and deletes it from local storage. It replies true after Delete
        /// returns and false when the payload does not decode.
        /// </summary>
        public byte[] DeleteInMainTerminalDbListener(
            (byte[] data, string name, int moduleId, Guid terminalId) args)
        {
            _log.StartMethod();
            var orderReceiptString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderReceiptString == null)
            {
                _log.DebugWarn("orderReceiptString is null");
                return BitConverter.GetBytes(false);
            }

            var orderReceipt =
                JsonConvert.DeserializeObject<OrderReceipt>(orderReceiptString);
            if (orderReceipt == null)
            {
                _log.DebugWarn("orderReceipt is null");
                return BitConverter.GetBytes(false);
            }

            _storage.Delete(orderReceipt);
            _log.FinishMethod();
            return BitConverter.GetBytes(true);
        }

        public byte[] SaveInMainTerminalDbListener(
            (byte[] data, string name, int moduleId, Guid terminalId) args)
        {
            _log.StartMethod();
            var orderReceiptString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderReceiptString == null)
            {
                _log.DebugWarn("orderReceiptString is null");
                return BitConverter.GetBytes(false);
            }

            var orderReceipt =
                JsonConvert.DeserializeObject<OrderReceipt>(orderReceiptString);
            if (orderReceipt == null)
            {
                _log.DebugWarn("orderReceipt is null");
                return BitConverter.GetBytes(false);
            }

            // Sending the same receipt again goes to SaveOrUpdate rather than being rejected here.
            _storage.SaveOrUpdate(orderReceipt);

            _log.FinishMethod();
            return BitConverter.GetBytes(true);
        }
    }
}
