using System;
using System.Text;
using Newtonsoft.Json;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.ExciseStampControlPlugin.Model;
using Resto.Front.Api.ExciseStampControlPlugin.Service.Project;
using Resto.Front.Api.ExciseStampControlPlugin.Storages;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;
using Xunit;

namespace Resto.Front.Api.ExciseStampControlPlugin.Tests
{
    /// <summary>
    /// This terminal is not the main one: every check and change goes through the external
    /// operations to the main terminal, which this process plays.
    /// </summary>
    public class OtherTerminalTests : PluginHarness
    {
        public OtherTerminalTests()
        {
            Host.Settings.IsMainTerminal = false;
        }

        [Fact]
        [Trait("Category", "Register")]
        public void AddShowsAPopupThatAnotherTerminalUsedTheStamp()
        {
            var sold = Unique("S");
            Sale(Guid.NewGuid(), Item("Vodka", sold));

            Assert.Equal("popup: The product cannot be added, this excise stamp has already been scanned: " +
                         $"another terminal has already used this excise stamp : {sold}", Add(Guid.NewGuid(), "Vodka", sold).Trim());
        }

        [Fact]
        [Trait("Category", "Register")]
        public void SaleRecordsTheStampsInTheMainRegisterAndRefusesARepeat()
        {
            var stamp = Unique("S");
            Sale(Guid.NewGuid(), Item("Vodka", stamp));

            Host.Settings.IsMainTerminal = true;
            var refused = Assert.Throws<PaymentActionFailedException>(() => Sale(Guid.NewGuid(), Item("Vodka", stamp)));
            Assert.Contains(stamp, refused.Message);
            Host.Settings.IsMainTerminal = false;
            Assert.Throws<PaymentActionFailedException>(() => Sale(Guid.NewGuid(), Item("Vodka", stamp)));
        }

        [Fact]
        [Trait("Category", "Register")]
        public void RefundLinksChecksAndDeletesTheStampsInTheMainRegister()
        {
            var past = Guid.NewGuid();
            var stamp = Unique("S");
            Sale(past, Item("Vodka", stamp));

            Assert.Throws<PaymentActionFailedException>(() => Refund(Guid.NewGuid(), past, Item("Vodka", Unique("S"))));
            Refund(Guid.NewGuid(), past, Item("Vodka", stamp));

            Sale(Guid.NewGuid(), Item("Vodka", stamp));
        }

        [Fact]
        [Trait("Category", "Register")]
        public void SaveAndDeleteSendersReportTheMainTerminalsDoneWork()
        {
            var operation = Senders();
            var receipt = Receipt(Unique("S"));

            Assert.True(operation.SaveInMainTerminalDbSender(receipt));
            Assert.True(operation.DeleteInMainTerminalDbSender(receipt));
        }

        [Fact]
        public void ListenersAnswerAJsonNullPayloadNegatively()
        {
            Assert.False(Call<ResultTermina>("HasAnotherTerminalExciseStamp").IsError);
            Assert.False(Call<ResultTermina>("HasExciseStampForDeleted").IsError);
            Assert.False(Call<bool>("MapPastOrderIdToCurrentMain"));
            Assert.False(Call<bool>("SaveInMainTerminalDb"));
            Assert.False(Call<bool>("DeleteInMainTerminalDb"));
        }

        [Fact]
        public void SendersWhoseCallFailsReturnTheNegativeResult()
        {
            Host.Unload();
            var operation = Senders();
            var receipt = Receipt("S1");

            Assert.False(operation.HasAnotherTerminalExciseStampSender(receipt.Items).IsError);
            Assert.False(operation.HasExciseStampForDeletedSender(receipt).IsError);
            Assert.False(operation.SaveInMainTerminalDbSender(receipt));
        }

        private static ExternalOperation Senders() =>
            new ExternalOperation(new PluginContextWrapper(), new Storage(new PluginContextWrapper(), new SettingsService()));

        private static OrderReceipt Receipt(string stamp) =>
            OrderReceipt.Create(Guid.NewGuid(), DateTime.Now, new[] { ReceiptItem.Create(Guid.NewGuid(), stamp, "Vodka", DateTime.Now) });

        private T Call<T>(string operation)
        {
            var answer = Host.CallExternalOperation(GlobalConst.ModulId, operation, operation, Encoding.UTF8.GetBytes("null"), Host.Terminal);
            return typeof(T) == typeof(bool)
                ? (T)(object)BitConverter.ToBoolean(answer, 0)
                : JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(answer));
        }
    }
}
