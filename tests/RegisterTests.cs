using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.ExciseStampControlPlugin.Service.Project;
using Resto.Front.Api.ExciseStampControlPlugin.Storages;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using Xunit;

namespace Resto.Front.Api.ExciseStampControlPlugin.Tests
{
    [Trait("Category", "Register")]
    public class RegisterTests : PluginHarness
    {
        [Fact]
        public void AddShowsAPopupNamingAStampAlreadySoldAndAddsANewStampSilently()
        {
            var sold = Unique("S");
            Sale(Guid.NewGuid(), Item("Vodka", sold));

            Assert.Equal($"popup: The product cannot be added, this excise stamp has already been scanned {sold}",
                Add(Guid.NewGuid(), "Vodka", sold, Unique("S")).Trim());
            Assert.Equal("", Add(Guid.NewGuid(), "Vodka", Unique("S")));
        }

        [Fact]
        public void SaleRecordsTheStampsSetsTheCommodityCodesAndRefusesARepeat()
        {
            var order = Guid.NewGuid();
            var stamp = Unique("S");
            var vodka = Item("Vodka", stamp);
            vodka.CommodityCode = "C1";

            Sale(order, vodka, Item("Wine", Unique("S")), Item("Juice"));

            Assert.Equal("Vodka: C1", Host.GetOrder(order, "").ExternalData["AlcogolMark"]);
            var refused = Assert.Throws<PaymentActionFailedException>(() => Sale(Guid.NewGuid(), Item("Vodka", stamp)));
            Assert.Contains(stamp, refused.Message);
        }

        [Fact]
        public void ChequesWithoutStampsPrint()
        {
            Sale(Guid.NewGuid(), Item("Juice"));
            Refund(Guid.NewGuid(), Guid.NewGuid(), Item("Juice"));
        }

        [Fact]
        public void RefundDeletesTheRefundedStampsSoTheyCanBeSoldAgain()
        {
            var past = Guid.NewGuid();
            var stamp = Unique("S");
            Sale(past, Item("Vodka", stamp));

            Refund(Guid.NewGuid(), past, Item("Vodka", stamp));

            Sale(Guid.NewGuid(), Item("Vodka", stamp));
        }

        [Fact]
        public void RefundWithStampsMissingFromTheRegisterIsRefusedNamingTheirProducts()
        {
            var past = Guid.NewGuid();
            var stamp = Unique("S");
            Sale(past, Item("Vodka", stamp));

            var refused = Assert.Throws<PaymentActionFailedException>(() =>
                Refund(Guid.NewGuid(), past, Item("Vodka", stamp), Item("Wine", Unique("S"))));

            Assert.EndsWith(": Wine", refused.Message);
            Assert.Throws<PaymentActionFailedException>(() => Sale(Guid.NewGuid(), Item("Vodka", stamp)));
        }

        [Fact]
        public void AStampCountsOnlyWithinDaysForCheckingExciseStamps()
        {
            var storage = new Storage(new PluginContextWrapper(), new SettingsService());
            var old = Record(storage, DateTime.Now.AddDays(-31));
            var recent = Record(storage, DateTime.Now.AddDays(-29));

            Assert.Equal("", Add(Guid.NewGuid(), "Vodka", old));
            Assert.Contains(recent, Add(Guid.NewGuid(), "Vodka", recent));
        }

        [Fact]
        public void TheReceiptIsRemovedWithItsLastItem()
        {
            var past = Guid.NewGuid();
            string first = Unique("S"), second = Unique("S");
            Sale(past, Item("Vodka", first, second));

            Refund(Guid.NewGuid(), past, Item("Vodka", first));
            Assert.True(HasReceipt(past));
            Refund(Guid.NewGuid(), past, Item("Vodka", second));
            Assert.False(HasReceipt(past));
        }

        private static string Record(Storage storage, DateTime createdAt)
        {
            var stamp = Unique("S");
            storage.SaveOrUpdate(OrderReceipt.Create(Guid.NewGuid(), createdAt,
                new List<ReceiptItem> { ReceiptItem.Create(Guid.NewGuid(), stamp, "Vodka", createdAt) }));
            return stamp;
        }

        private static bool HasReceipt(Guid orderId)
        {
            using (var db = new PluginDbContext())
                return db.OrderReceipts.Any(x => x.OrderId == orderId);
        }
    }
}
