/*
 * Models one product line of a receipt, holding product id, barcode, name and time, plus the key
 * columns that link it to its OrderReceipt.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Resto.Front.Api.ExciseStampControlPlugin.Storages.Models
{
    internal class ReceiptItem
    {
        protected ReceiptItem()
        {
        }

        /// <summary>
        /// Newtonsoft builds items through this constructor. Id and OrderReceiptId are not
        /// parameters, so they are filled afterwards from matching JSON properties when present.
        /// </summary>
        [JsonConstructor]
        protected ReceiptItem(Guid productId, string barcode,
            string productName, DateTime createdAt)
        {
            ProductName = productName;
            CreatedAt = createdAt;
            ProductId = productId;
            Barcode = barcode;
        }

        [Key]
        public int Id { get; set; }

        [JsonProperty("ProductId")]
        public Guid ProductId { get; set; }

        [JsonProperty("Barcode")]
        public string Barcode { get; set; }

        [JsonProperty("ProductName")]
        public string ProductName { get; set; }

        [JsonProperty("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        public int OrderReceiptId { get; set; }

        /// <summary>
        /// Names OrderReceiptId as the key column of this link. JsonIgnore keeps the back-reference
        /// out of JSON, so serializing a receipt does not loop from item to receipt and back to
        /// item.
        /// </summary>
        [ForeignKey("OrderReceiptId")]
        [JsonIgnore]
        public virtual OrderReceipt Receipt { get; set; }

        internal static ReceiptItem Create(Guid productId, string barcode,
            string productName, DateTime createdAt)
        {
            return new ReceiptItem(productId, barcode, productName, createdAt);
        }
    }
}
