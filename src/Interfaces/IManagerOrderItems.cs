/*
 * Declares two conversions: order root items into a collection of ReceiptItem, and a ChequeTask
 * into an OrderReceipt.
 */
using System.Collections.Generic;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IManagerOrderItems
    {
        ICollection<ReceiptItem> GetOrderItems(IEnumerable<IOrderRootItem> orderRoots);

        OrderReceipt GetOrderItems(ChequeTask chequeTask);
    }
}
