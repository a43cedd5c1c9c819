/*
 * Models a receipt of excise-stamped items for one order, used both as a storage entity and as the
 * JSON payload exchanged between terminals. Create copies the items into a new list and leaves
 * MappedOrderId null. MapPastOrderIdToCurrent later sets that field in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
namespace Resto.Front.Api.ExciseStampControlPlugin.Storages.Models
{
    internal class OrderReceipt
    {
        /// <summary>
        /// Newtonsoft builds receipts through this constructor; if items is null, the List
        /// constructor throws.
        /// </summary>
        [JsonConstructor]
        private OrderReceipt(Guid orderId, DateTime createdAt,
            ICollection<ReceiptItem> items) 
        {
            MappedOrderId = null;
            OrderId = orderId; 
            CreatedAt = createdAt;
            Items = new List<ReceiptItem>(items);
        }

        protected OrderReceipt()
        {
        }

        [Key]
        public int Id { get; set; }

        [JsonProperty("MappedOrderId")]
        public Guid? MappedOrderId { get; set; }

        [JsonProperty("OrderId")]
        public Guid OrderId { get; set; }

        [JsonProperty("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("Items")]
        public virtual List<ReceiptItem> Items { get; set; } = new List<ReceiptItem>();

        internal static OrderReceipt Create(Guid orderId, DateTime createdAt,
            ICollection<ReceiptItem> items)
        {
            return new OrderReceipt(orderId, createdAt, items);
        }

        /// <summary>
        /// Changes this receipt rather than a copy and returns it, so the call can be chained.
        /// </summary>
        internal OrderReceipt MapPastOrderIdToCurrent(Guid orderId)
        {
            MappedOrderId = orderId;
            return this;
        }
    }
}
