/*
 * Declares receipt storage: save or update, delete, map an order to a past order id, and two
 * checks that return a bool and report what they found as text through an out parameter.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IStorage
    {
        void Delete(OrderReceipt orderReceipt);

        bool HasExciseStampByTime(IEnumerable<ReceiptItem> receiptItems, TypeByTime typeByTime, out string sameExciseStamps);

        bool HasExciseStampForDeleted(OrderReceipt orderReceipt, out string notFoundNames);

        void SaveOrUpdate(OrderReceipt orderReceipt);

        void MapPastOrderIdToCurrent(Guid orderId, Guid pastOrderId);
    }
}
