using System;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.ExciseStampControlPlugin.Service.ItemFactory;
using Resto.Front.Api.ExciseStampControlPlugin.Service.Project;
using Resto.Front.Api.Host;
using Xunit;

namespace Resto.Front.Api.ExciseStampControlPlugin.Tests
{
    public class ManagerOrderItemsTests : PluginHarness
    {
        [Fact]
        public void OnlyLiveProductItemsWithAMarkGiveReceiptItemsAndAnUnknownItemTypeIsRefused()
        {
            var manager = new ManagerOrderItems(new PluginContextWrapper());
            var items = new IOrderRootItem[]
            {
                new ProductItem("Vodka", "S1"), new ProductItem("Wine", "S2") { Deleted = true },
                new ProductItem("Juice", null), new CompoundItem(), new ServiceItem()
            };

            Assert.Equal(new[] { "Vodka:S1" }, manager.GetOrderItems(items).Select(x => $"{x.ProductName}:{x.Barcode}"));
            Assert.Throws<NotSupportedException>(() => manager.GetOrderItems(new IOrderRootItem[] { new UnknownItem() }));
        }

        private sealed class CompoundItem : IOrderCompoundItem
        {
            public bool Deleted => false;
        }

        private sealed class ServiceItem : IOrderServiceItem
        {
            public bool Deleted => false;
        }

        private sealed class UnknownItem : IOrderRootItem
        {
            public bool Deleted => false;
        }
    }
}
