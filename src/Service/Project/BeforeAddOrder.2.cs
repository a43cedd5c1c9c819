/*
 * Handles the before-add-order-item hook. When items are being added to an order, it passes only
 * the added root items to the terminal manager for excise stamp checking, tagged as
 * TypeBefore.AddOrderItem. The components, modifiers, order and user it receives are not used.
 */
#region

using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.UI;

#endregion

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class BeforeAddOrder : IBeforeAddOrder
    {
        private readonly IManagerTerminal _managerTerminal;
        private readonly ILog _log;

        public BeforeAddOrder(IPluginContextWrapper pluginContext, IManagerTerminal managerTerminal)
        {
            _managerTerminal = managerTerminal;
            _log = pluginContext.Log;
        }

        public void AddOrderItem(IOrder order,
            IReadOnlyCollection<IOrderRootItem> addingItems,
            IReadOnlyCollection<IOrderCompoundItemComponent> addingComponents,
            IReadOnlyCollection<IOrderModifierItem> addingModifiers,
            IUser user,
            IViewManager vm)
        {
            _log.StartMethod();
            // Under AddOrderItem, a stamp that is already recorded makes ProcessExciseStamp throw,
            // and nothing here catches it, so the exception leaves this hook.
            _managerTerminal.ProcessExciseStamp(addingItems, TypeBefore.AddOrderItem, vm);
            _log.FinishMethod();
        }
    }
}
