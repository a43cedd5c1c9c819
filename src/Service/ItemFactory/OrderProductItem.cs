/*
 * Adapts an order product item into a ReceiptItem that keeps the item's id, commodity mark,
 * product name ("Default" when the product is null) and the current time. FromOrderRootItem
 * returns null for an item without a commodity mark.
 */
using System;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.ItemFactory
{
    internal class OrderProductItem : ReceiptItem
    {
        protected OrderProductItem()
        {
        }

        private OrderProductItem(IOrderProductItem item)
            : base(item.Id, item.CommodityMark, item.Product?.Name ?? "Default", DateTime.Now)
        {
        }

        internal static ReceiptItem FromOrderRootItem(IOrderProductItem productItem)
        {
            return productItem.CommodityMark != null ? new OrderProductItem(productItem) : null;
        }
    }
}
