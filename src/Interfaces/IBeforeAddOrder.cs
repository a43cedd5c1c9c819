/*
 * Declares a hook that takes an order, the root items, components and modifiers about to be added,
 * a user and a view manager. These are the same values that
 * INotificationService.BeforeAddOrderItems carries.
 */
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IBeforeAddOrder
    {
        void AddOrderItem(IOrder order, IReadOnlyCollection<IOrderRootItem> addingItems, IReadOnlyCollection<IOrderCompoundItemComponent> addingComponents,
            IReadOnlyCollection<IOrderModifierItem> addingModifiers, IUser user, IViewManager vm);
    }
}
