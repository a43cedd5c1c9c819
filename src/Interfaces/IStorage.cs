using System;
using System.Collections.Generic;
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IStorage
    {
        void Delete(OrderReceipt orderItem);

        bool HasExciseStampByTime(IEnumerable<ReceiptItem> receiptItems, TypeByTime typeByTime, out string namesSameExcisesStamp);

        bool HasExciseStampForDeleted(OrderReceipt orderItem, out string notFoundNames);

        void SaveOrUpdate(OrderReceipt orderItem);

        void MapPastOrderIdToCurrent(Guid orderId, Guid pastOrderId);
    }
}
