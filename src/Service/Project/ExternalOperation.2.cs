/*
 * Carries excise stamp data between terminals through the front API's external operations. The
 * Sender methods serialize order items to UTF-8 JSON and call a named operation on the group's
 * main terminal. The Listener methods decode such a payload and query or change the local
 * IStorage. Duplicate checks reply with a ResultTermina serialized as JSON, while save and delete
 * reply with a one-byte boolean. Sender failures are logged and turned into a negative result
 * rather than rethrown.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Model;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

#endregion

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
        /// Asks the main terminal whether any of the items' stamps is already recorded, using the
        /// same name for service and operation. The reply bytes are parsed as a ResultTermina. If
        /// the call or the parsing throws, or the reply deserializes to null, the method returns
        /// ResultTermina.Create(false, string.Empty).
        /// </summary>
        public ResultTermina HasAnotherTerminalExciseStampSender(IEnumerable<OrderItem> orderItems)
        {
            _log.StartMethod();
            ResultTermina resultTermina = null;
            var mainTerminal = _pluginContext.OperationService.GetHostTerminalsGroup().MainTerminal;
            // The payload is built before the try block, so an exception during serialization is
            // not caught by this method.
            var args = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(orderItems));
            try
            {
                var result = _pluginContext.OperationService.CallExternalOperation(GlobalConst.ModulId,
                    GlobalConst.ExternalOperationServiceNameHasAnotherTerminalExciseStamp,
                    GlobalConst.ExternalOperationNameHasAnotherTerminalExciseStamp, args, mainTerminal);

                resultTermina = JsonConvert.DeserializeObject<ResultTermina>(Encoding.UTF8.GetString(result, 0, result.Length));
            }
            catch (Exception ex)
            {
                _log.DebugWarn("There is no main terminal", mainTerminal);
                _log.DebugWarn("ex", ex);
            }
            
            _log.FinishMethod("resultTermina is ", resultTermina);
            return resultTermina ?? ResultTermina.Create(false, string.Empty);
        }
        
        /// <summary>
        /// Answers a duplicate check. It deserializes the items, asks storage for stamps recorded
        /// within the ByMonth window, and replies with that result and the storage message as a
        /// ResultTermina in UTF-8 JSON. A payload that deserializes to null yields Create(false,
        /// string.Empty).
        /// </summary>
        public byte[] HasAnotherTerminalExciseStampListener(
            (byte[] data, string busName, int messageType, Guid senderId) args)
        {
            _log.StartMethod();
            var hasAnotherTerminalExciseStamp = false;
            var orderItemsString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderItemsString == null)
            {
                return BitConverter.GetBytes(hasAnotherTerminalExciseStamp);
            }

            var orderItems = JsonConvert.DeserializeObject<IEnumerable<OrderItem>>(orderItemsString);
            if (orderItems == null)
            {
                return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ResultTermina.Create(false, string.Empty)));
            }

            hasAnotherTerminalExciseStamp = _storage.HasExciseStampByTime(orderItems, Enums.TypeByTime.ByMonth, out var message);

            _log.FinishMethod("hasAnotherTerminalExciseStamp is ", hasAnotherTerminalExciseStamp);
            return Encoding.UTF8.GetBytes(
                JsonConvert.SerializeObject(ResultTermina.Create(hasAnotherTerminalExciseStamp, message)));
        }

        /// <summary>
        /// Shared body of the save and delete senders; the operation name is passed as both the
        /// service name and the operation name. The reply is read with BitConverter.ToBoolean at
        /// index 0, so only its first byte decides the result. Any exception, such as an
        /// unreachable main terminal, leaves the result false.
        /// </summary>
        private bool ProcessSender(IEnumerable<OrderItem> orderItems, string externalOperationName)
        {
            _log.StartMethod();
            var dataIsSaving = false;
            var mainTerminal = _pluginContext.OperationService.GetHostTerminalsGroup().MainTerminal;
            var args = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(orderItems));

            try
            {
                dataIsSaving = BitConverter.ToBoolean(
                    _pluginContext.OperationService.CallExternalOperation(GlobalConst.ModulId,
                        externalOperationName,
                        externalOperationName, args, mainTerminal), 0);
            }
            catch (Exception ex)
            {
                _log.DebugWarn("There is no main terminal", mainTerminal);
                _log.DebugWarn("ex", ex);
            }

            _log.FinishMethod("dataIsSaving is ", dataIsSaving);
            return dataIsSaving;
        }

        /// <summary>
        /// Sends the items to be stored on the main terminal and returns ProcessSender's parsed
        /// reply, which is false on any failure.
        /// </summary>
        public bool SaveInMainTerminalDbSender(IEnumerable<OrderItem> orderItems)
        {
            return ProcessSender(orderItems, GlobalConst.ExternalOperationNameSaveInMainTerminalDb);
        }

        /// <summary>
        /// Works like the save sender but names the delete operation; ManagerTerminal calls it for
        /// refunds.
        /// </summary>
        public bool DeleteInMainTerminalDbSender(IEnumerable<OrderItem> orderItems)
        {
            return ProcessSender(orderItems, GlobalConst.ExternalOperationNameDeleteInMainTerminalDb);
        }

        /// <summary>
        /// Deletes each received item from local storage one at a time, then replies true; a
        /// payload that deserializes to null gets a false reply. An exception from Delete stops the
        /// loop, leaving the earlier items already removed.
        /// </summary>
        public byte[] DeleteInMainTerminalDbListener(
            (byte[] data, string busName, int messageType, Guid senderId) args)
        {
            _log.StartMethod();
            var dataIsSaving = false;
            var orderItemsString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderItemsString == null)
            {
                _log.DebugWarn("orderItemsString is null");
                return BitConverter.GetBytes(dataIsSaving);
            }

            var orderItems = JsonConvert.DeserializeObject<IEnumerable<OrderItem>>(orderItemsString);
            if (orderItems == null)
            {
                _log.DebugWarn("orderItems is null");
                return BitConverter.GetBytes(dataIsSaving);
            }

            foreach (var orderItem in orderItems)
            {
                _storage.Delete(orderItem);
            }

            _log.FinishMethod();
            return BitConverter.GetBytes(true);
        }

        /// <summary>
        /// Saves or updates each received item in local storage and replies true. It mirrors the
        /// delete listener, including the false reply when deserialization gives null.
        /// </summary>
        public byte[] SaveInMainTerminalDbListener((byte[] data, string busName, int messageType, Guid senderId) args)
        {
            _log.StartMethod();
            var dataIsSaving = false;

            var orderItemsString = Encoding.UTF8.GetString(args.data, 0, args.data.Length);
            if (orderItemsString == null)
            {
                _log.DebugWarn("orderItemsString is null");
                return BitConverter.GetBytes(dataIsSaving);
            }

            var orderItems = JsonConvert.DeserializeObject<IEnumerable<OrderItem>>(orderItemsString);
            if (orderItems == null)
            {
                _log.DebugWarn("orderItems is null");
                return BitConverter.GetBytes(dataIsSaving);
            }

            foreach (var orderItem in orderItems)
            {
                _storage.SaveOrUpdate(orderItem);
            }

            _log.FinishMethod();
            return BitConverter.GetBytes(true);
        }
    }
}
