/*
 * Builds the plugin's receipt items from two sources: order root items, and a cheque task's sales.
 * Each method creates one ReceiptItem per stamp and logs the list it built. The cheque-task
 * overload also wraps the items in an OrderReceipt under the cheque's order id, and
 * ExciseStampChequeTaskProcessor hands that receipt to the terminal manager.
 */
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ExciseStampControlPlugin.Extensions;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Resto.Front.Api.ExciseStampControlPlugin.Service.ItemFactory
{
    internal class ManagerOrderItems : IManagerOrderItems
    {
        private readonly ILog _log;

        public ManagerOrderItems(IPluginContextWrapper pluginContext)
        {
            _log = pluginContext.Log;
        }

        /// <summary>
        /// Deleted items are skipped. Compound and service items yield no receipt item, and a
        /// product item yields one only when it carries a commodity mark. Any other root item type
        /// throws NotSupportedException, which aborts the whole call.
        /// </summary>
        public ICollection<ReceiptItem> GetOrderItems(IEnumerable<IOrderRootItem> orderRoots)
        {
            _log.StartMethod();

            var receiptItems = new List<ReceiptItem>();

            foreach (var item in orderRoots.Where(item => !item.Deleted))
            {
                ReceiptItem ri;

                switch (item)
                {
                    case IOrderCompoundItem _:
                        ri = null;
                        break;

                    case IOrderServiceItem _:
                        ri = null;
                        break;

                    case IOrderProductItem productItem:
                        ri = OrderProductItem.FromOrderRootItem(productItem);
                        break;

                    default:
                        throw new NotSupportedException(item.GetType().Name + " not supported.");
                }

                if (ri != null)
                {
                    receiptItems.Add(ri);
                }
            }

            _log.FinishMethod("ReceiptItems is ", receiptItems);
            return receiptItems;
        }

        public OrderReceipt GetOrderItems(ChequeTask chequeTask)
        {
            _log.StartMethod();

            var receiptItems = new List<ReceiptItem>();

            // A sale with three marking codes gives three items that share its product id and
            // name. A null sale, or a sale whose codes are null or empty, gives none.
            foreach (var saleItem in chequeTask.Sales)
            {
                if (saleItem?.UkraineChequeSaleData?.MarkingCodes == null ||
                    !saleItem.UkraineChequeSaleData.MarkingCodes.Any())
                {
                    continue;
                }

                foreach (var code in saleItem.UkraineChequeSaleData.MarkingCodes)
                {
                    receiptItems.Add(ReceiptItem.Create(saleItem.ProductId, code, saleItem.Name, DateTime.Now));
                }
            }

            _log.FinishMethod("ReceiptItems is ", receiptItems);

            // The receipt takes its own DateTime.Now, so its time can differ slightly from the
            // times stamped on its items.
            return OrderReceipt.Create(chequeTask.OrderId, DateTime.Now, receiptItems);
        }
    }
}
