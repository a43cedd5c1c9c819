using System;
using System.IO;
using System.Linq;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Host;

namespace Resto.Front.Api.ExciseStampControlPlugin.Tests
{
    /// <summary>
    /// The host stand-in with the plug-in loaded, as the host program joins them; each test gets
    /// its own and unloads it when done.
    /// </summary>
    public abstract class PluginHarness : IDisposable
    {
        // PluginDbContext keeps its folder for the process, so every test shares this one.
        private static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "excise-stamp-tests-" + Guid.NewGuid().ToString("N"));

        protected readonly StringWriter Output = new StringWriter();
        protected readonly FrontHost Host;

        protected PluginHarness()
        {
            Host = new FrontHost(DataFolder, Output);
            Host.Load(() => new ExciseStampControlPlugin());
        }

        protected static string Unique(string word) => word + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>The cashier adds one product item per stamp; returns what the host showed.</summary>
        protected string Add(Guid orderId, string product, params string[] stamps)
        {
            Output.GetStringBuilder().Clear();
            Host.AddOrderItems(Host.GetOrder(orderId, orderId.ToString()),
                stamps.Select(stamp => (IOrderRootItem)new ProductItem(product, stamp)).ToList());
            return Output.ToString();
        }

        protected void Sale(Guid orderId, params ChequeSale[] sales) => Print(orderId, null, sales);

        protected void Refund(Guid orderId, Guid pastOrderId, params ChequeSale[] sales) => Print(orderId, pastOrderId, sales);

        protected static ChequeSale Item(string product, params string[] stamps) => new ChequeSale
        {
            ProductId = Guid.NewGuid(),
            Name = product,
            UkraineChequeSaleData = new UkraineChequeSaleData { MarkingCodes = stamps.ToList() }
        };

        private void Print(Guid orderId, Guid? pastOrderId, ChequeSale[] sales)
        {
            Host.GetOrder(orderId, orderId.ToString());
            var chequeTask = new ChequeTask { OrderId = orderId, IsRefund = pastOrderId.HasValue, Sales = sales.ToList() };
            Host.PrintCheque(chequeTask, new CashRegisterChequeExtensions { PastOrderId = pastOrderId });
        }

        public void Dispose() => Host.Unload();
    }
}
