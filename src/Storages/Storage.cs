/*
 * Persists order receipts with their excise-stamp items and answers duplicate-stamp queries
 * against them. Each operation opens its own short-lived PluginDbContext, and all operations
 * serialize on one lock object, so only one database operation runs at a time per instance. Writes
 * go through ExecuteDatabaseOperation, which logs the real error and rethrows a generic exception.
 * The two checks take the lock directly and let their exceptions surface unchanged. Receipts are
 * looked up by OrderId or MappedOrderId, so a receipt remapped by MapPastOrderIdToCurrent is still
 * found under the new order id.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Storages
{
    using Extensions;
    using Interfaces;
    using Models;
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Collections.Generic;
    using Enums;


    internal sealed class Storage : IStorage
    {
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// The value is negative, so AddDays(Day) reaches back one day from now.
        /// </summary>
        private const int Day = -1;
        private readonly ILog _log;
        private readonly object _lock;

        public Storage(IPluginContextWrapper pluginContext, ISettingsService settingsService)
        {
            _settingsService = settingsService;
            _log = pluginContext.Log;
            _lock = new object();
        }

        public void Delete(OrderReceipt orderReceipt)
        {
            ExecuteDatabaseOperation(() =>
            {
                using (var db = new PluginDbContext())
                {
                    // Items are included so they can be filtered in memory below.
                    var existing = db.OrderReceipts
                        .Include(x => x.Items)
                        .FirstOrDefault(x => x.OrderId == orderReceipt.OrderId
                                             || x.MappedOrderId == orderReceipt.OrderId);

                    if (existing is null)
                        return;

                    // Items match on the ProductName and Barcode pair, and anonymous types compare
                    // by value. Two request items with the same pair collapse to one key, yet
                    // every stored item with that pair is removed.
                    var toRemove = orderReceipt.Items.Select(x => new { x.ProductName, x.Barcode })
                        .ToHashSet();

                    var entitiesToRemove = existing.Items
                        .Where(x => toRemove.Contains(new { x.ProductName, x.Barcode }))
                        .ToList();

                    // Nothing is saved when no stored item matches.
                    if (entitiesToRemove.Count == 0)
                        return;

                    db.ReceiptItems.RemoveRange(entitiesToRemove);

                    if (existing.Items.Count == 0)
                        db.OrderReceipts.Remove(existing);

                    db.SaveChanges();
                }
            });
        }

        public bool HasExciseStampByTime(
            IEnumerable<ReceiptItem> receiptItems, TypeByTime typeByTime, out string sameExciseStamps)
        {
            lock (_lock)
            {
                sameExciseStamps = string.Empty;
                // The window ends at the first item's CreatedAt, or at now when the list is empty.
                // It starts DaysForCheckingExciseStamps days back for ByMonth and one day back
                // otherwise. For example, with 30 days, a ByMonth check covers stored items from
                // now minus 30 days up to the first item's time.
                var periodTo = receiptItems.FirstOrDefault()?.CreatedAt ?? DateTime.Now;
                var periodFrom = typeByTime == TypeByTime.ByMonth
                    ? DateTime.Now.AddDays(-_settingsService.DaysForCheckingExciseStamps)
                    : DateTime.Now.AddDays(Day);

                // Items missing a name or barcode are ignored. If none remain, the check reports
                // no duplicates.
                var barcodes = receiptItems
                    .Where(x => !string.IsNullOrEmpty(x.ProductName) && !string.IsNullOrEmpty(x.Barcode))
                    .Select(x => x.Barcode).ToHashSet();

                if (barcodes.Count == 0)
                    return false;

                using var db = new PluginDbContext();
                var alreadyExisting = db.ReceiptItems.AsNoTracking()
                    .Where(x => x.CreatedAt >= periodFrom && x.CreatedAt < periodTo &&
                                barcodes.Contains(x.Barcode))
                    .Select(x => x.Barcode)
                    .Distinct()
                    .ToList()
                    .Where(barcodes.Contains)
                    .Distinct()
                    .ToList();

                // Each duplicate barcode is listed once, separated by commas.
                sameExciseStamps = string.Join(", ", alreadyExisting);
                return alreadyExisting.Count > 0;
            }
        }

        public bool HasExciseStampForDeleted(OrderReceipt orderReceipt, out string notFoundNames)
        {
            lock (_lock)
            {
                notFoundNames = string.Empty;

                // A saved receipt counts only if it was created between
                // DaysForCheckingExciseStamps days ago and this receipt's CreatedAt.
                var periodTo = orderReceipt.CreatedAt;
                var periodFrom = DateTime.Now.AddDays(-_settingsService.DaysForCheckingExciseStamps);

                var requestItems = orderReceipt.Items.Where(x => !string.IsNullOrEmpty(x.ProductName) && !string.IsNullOrEmpty(x.Barcode))
                   .ToList();

                if (requestItems.Count == 0)
                    return false;

                using var db = new PluginDbContext();

                var existing = db.OrderReceipts.AsNoTracking()
                    .Include(x => x.Items)
                    .FirstOrDefault(x => (x.OrderId == orderReceipt.OrderId || x.MappedOrderId == orderReceipt.OrderId)
                                        && x.CreatedAt >= periodFrom && x.CreatedAt < periodTo);
                if (existing == null)
                    return false;

                var savePairs = existing.Items.Select(x => new { x.ProductName, x.Barcode })
                    .ToHashSet();

                // The result is true only when every named, barcoded request item has the same
                // name and barcode pair on the saved receipt. Otherwise the missing product names,
                // each listed once, go to notFoundNames and the result is false. For example,
                // request items A and B against a saved receipt holding only A give false with B.
                var notFound = requestItems.Where(r => !savePairs.Contains(new { r.ProductName, r.Barcode }))
                    .Select(r => r.ProductName).Distinct().ToList();

                if (notFound.Count == 0)
                    return true;

                notFoundNames = string.Join(", ", notFound);
                return false;
            }
        }

        public void SaveOrUpdate(OrderReceipt orderReceipt)
        {
            ExecuteDatabaseOperation(() =>
            {
                using (var db = new PluginDbContext())
                {
                    // Add marks the receipt and its attached items as new, so SaveChanges inserts
                    // them.
                    db.OrderReceipts.Add(orderReceipt);

                    db.SaveChanges();
                }
            });
        }

        public void MapPastOrderIdToCurrent(Guid orderId, Guid pastOrderId)
        {
            ExecuteDatabaseOperation(() =>
            {
                _log.StartMethod("orderId is", orderId);
                using (var db = new PluginDbContext())
                {
                    // Only a receipt whose own OrderId equals pastOrderId is remapped. A receipt
                    // matched only through MappedOrderId is not.
                    var receipt = db.OrderReceipts.FirstOrDefault(x => x.OrderId == pastOrderId);

                    if (receipt is null)
                        return;

                    receipt.MapPastOrderIdToCurrent(orderId);
                    _log.DebugInfo("receipt", receipt);
                    db.SaveChanges();
                    _log.FinishMethod();
                }

            });
        }

        private void ExecuteDatabaseOperation(Action action)
        {
            try
            {
                lock (_lock)
                {
                    action();
                }
            }
            catch (Exception ex)
            {
                _log.DebugError("Database operation failed.", ex);
                // The original exception is only logged, and callers see a fixed message.
                throw new Exception("Database_operation_failed");
            }
        }

        private T ExecuteDatabaseOperation<T>(Func<T> func)
        {
            try
            {
                lock (_lock)
                {
                    return func();
                }
            }
            catch (Exception ex)
            {
                _log.DebugError("Database operation failed.", ex);
                throw new Exception("Database_operation_failed");
            }
        }
    }
}
