/*
 * Checks excise stamps on items before they are added to an order. AddOrderItem converts the
 * adding root items to receipt items through IManagerOrderItems and returns if there are none.
 * Otherwise it wraps them in an OrderReceipt for the order, time-stamped with the current time,
 * and ManagerTerminal processes that receipt as TypeBefore.AddOrderItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class BeforeAddOrder : IBeforeAddOrder
    {
        private readonly ILog _log;
        private readonly IManagerOrderItems _managerOrder;
        private readonly IManagerTerminal _managerTerminal;

        public BeforeAddOrder(IPluginContextWrapper pluginContext, IManagerTerminal managerTerminal, IManagerOrderItems managerOrder)
        {
            _managerOrder = managerOrder;
            _managerTerminal = managerTerminal;
            _log = pluginContext.Log;
        }

        public void AddOrderItem(IOrder order, IReadOnlyCollection<IOrderRootItem> addingItems, IReadOnlyCollection<IOrderCompoundItemComponent> addingComponents, IReadOnlyCollection<IOrderModifierItem> addingModifiers, IUser user, IViewManager vm)
        {
            _log.StartMethod();
            var receiptItems = _managerOrder.GetOrderItems(addingItems);
            // With no receipt items there is nothing to check, so it returns before building a
            // receipt or calling the terminal manager.
            if (!receiptItems.Any())
                return;
            // DateTime.Now gives local time, not UTC.
            var orderReceipt = OrderReceipt.Create(order.Id, DateTime.Now, receiptItems);
            _managerTerminal.ProcessExciseStamp(orderReceipt, TypeBefore.AddOrderItem, vm, false);
            _log.FinishMethod(); 
        }
    }
}
