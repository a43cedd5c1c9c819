// Stand-in for the host's plug-in API data types (the Resto.Front.Api.Data namespaces): only the
// types and members that the plug-in uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using Resto.Front.Api.Data.Organization;

namespace Resto.Front.Api.Data.Common
{
    public sealed class ExternalDataItem
    {
        public ExternalDataItem(string value, bool isPublic)
        {
            Value = value;
            IsPublic = isPublic;
        }

        public string Value { get; }

        public bool IsPublic { get; }
    }
}

namespace Resto.Front.Api.Data.Device
{
    public interface ICashRegisterInfo
    {
    }

    public sealed class CashRegisterChequeExtensions
    {
        /// <summary>The order that a refund cheque refunds, if any.</summary>
        public Guid? PastOrderId { get; set; }
    }
}

namespace Resto.Front.Api.Data.Device.Results
{
    public sealed class PostResult
    {
    }

    public sealed class BeforeDoChequeActionResult
    {
    }
}

namespace Resto.Front.Api.Data.Device.Tasks
{
    public sealed class ChequeTask
    {
        public Guid OrderId { get; set; }

        public bool IsRefund { get; set; }

        public List<ChequeSale> Sales { get; set; } = new List<ChequeSale>();
    }

    public sealed class ChequeSale
    {
        public Guid ProductId { get; set; }

        public string Name { get; set; }

        public string CommodityCode { get; set; }

        public UkraineChequeSaleData UkraineChequeSaleData { get; set; }
    }

    public sealed class UkraineChequeSaleData
    {
        /// <summary>The excise stamps of the sold goods.</summary>
        public List<string> MarkingCodes { get; set; } = new List<string>();
    }

    public sealed class Ffd11CorrectionTask
    {
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }

    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// IOrder here has only Id, while the host API's order also carries its number and its items,
    /// among other members.
    /// </summary>
    public interface IOrder
    {
        Guid Id { get; }
    }

    public interface IOrderRootItem
    {
        bool Deleted { get; }
    }

    public interface IOrderProductItem : IOrderRootItem
    {
        Guid Id { get; }

        string CommodityMark { get; }

        IProduct Product { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
    }

    public interface IOrderServiceItem : IOrderRootItem
    {
    }

    public interface IOrderCompoundItemComponent
    {
    }

    public interface IOrderModifierItem
    {
    }

    public interface IProduct
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminal
    {
        Guid Id { get; }
    }

    public sealed class HostTerminalSettings
    {
        public bool IsMainTerminal { get; set; }

        public CultureInfo Culture { get; set; }

        public CultureInfo UICulture { get; set; }
    }

    public sealed class HostTerminalsGroup
    {
        public ITerminal MainTerminal { get; set; }
    }
}
