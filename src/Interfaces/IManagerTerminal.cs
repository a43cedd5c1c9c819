/*
 * Declares one operation on an OrderReceipt, selected by a TypeBefore value, with a view manager
 * and an isRefund flag that defaults to false.
 */
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    internal interface IManagerTerminal
    {
        void ProcessExciseStamp(OrderReceipt orderReceipt, TypeBefore typeBefore, IViewManager vm, bool isRefund = false);
    }
}
