/*
 * Describes one stamped order item as a LINQ to SQL row in the OrderItem table, keyed by Id; it is
 * also the JSON shape sent between terminals. Because all setters except CreatedAt are private,
 * Json.NET builds instances through the protected constructor marked JsonConstructor, matching
 * parameter names to properties. CreateNew wraps that constructor for internal callers, and the
 * parameterless constructor leaves every value at its default.
 */
#region

using System;
using System.Data.Linq.Mapping;
using Newtonsoft.Json;

#endregion

namespace Resto.Front.Api.ExciseStampControlPlugin.Storages.Models
{
    [Table(Name = "OrderItem")]
    internal class OrderItem
    {
        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public Guid Id { get; private set; }

        [Column(Name = "ExciseStamp", DbType = "nvarchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string ExciseStamp { get; private set; }

        [Column(Name = "NameProduct", DbType = "nvarchar(100)", UpdateCheck = UpdateCheck.Never)]
        public string NameProduct { get; private set; }

        [Column(CanBeNull = false)]
        public DateTime CreatedAt { get; set; }

        [JsonConstructor]
        protected OrderItem(Guid id, string exciseStamp, string nameProduct, DateTime createdAt)
        {
            Id = id;
            ExciseStamp = exciseStamp;
            NameProduct = nameProduct;
            CreatedAt = createdAt;
        }

        public OrderItem()
        {
        }

        internal static OrderItem CreateNew(Guid id, string exciseStamp, string nameProduct, DateTime createdAt)
        {
            return new OrderItem(id, exciseStamp, nameProduct, createdAt);
        }
    }
}
