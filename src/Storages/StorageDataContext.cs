/*
 * LINQ to SQL context over the OrderItem table in the SQL Server Compact file. Reads and writes
 * mostly go through ExecuteDatabaseOperation, which logs a failure and throws a generic exception.
 * Queries by time narrow the table through SortBy, which keeps items created within the last day
 * or within a configured number of days. Each instance wraps the one connection Storage hands it.
 */
using Resto.Front.Api.ExciseStampControlPlugin.Enums;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlServerCe;
using System.Linq;
using Resto.Front.Api.ExciseStampControlPlugin.Interfaces;
using Resto.Front.Api.ExciseStampControlPlugin.Storages.Models;

namespace Resto.Front.Api.ExciseStampControlPlugin.Storages
{
    internal sealed class StorageDataContext : DataContext
    {
        private readonly ILog _log;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Day offset for ByDay: AddDays(-1) keeps items created in the last 24 hours.
        /// </summary>
        private const int Day = -1;
        public StorageDataContext(IPluginContextWrapper pluginContext, ISettingsService settingsService, SqlCeConnection fileOrServerOrConnection) : base(fileOrServerOrConnection)
        {
            _log = pluginContext.Log;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Calls GetTable on each read; every query and change below goes through it.
        /// </summary>
        private Table<OrderItem> TransactionEntities => GetTable<OrderItem>();

        public void Save(OrderItem orderItem)
        {
            ExecuteDatabaseOperation(() =>
            {
                TransactionEntities.InsertOnSubmit(orderItem);
                SubmitChanges();
            });
        }

        public void SaveOrUpdate(OrderItem orderItem)
        {
            // A copy of the incoming item is built from its id, stamp, product name and creation
            // time, and that copy is what gets inserted.
            var saveInDb = OrderItem.CreateNew(orderItem.Id, orderItem.ExciseStamp,orderItem.NameProduct,orderItem.CreatedAt);
            ExecuteDatabaseOperation(() =>
            {
                OrderItem checkInDb = GetOrderItemById(saveInDb.Id);

                // An item whose id is already stored is left unchanged, so SubmitChanges has
                // nothing to write for it.
                if (checkInDb == null)
                {
                    TransactionEntities.InsertOnSubmit(saveInDb);
                }
                SubmitChanges();

            });
        }
        public void Delete(OrderItem orderItem)
        {
            ExecuteDatabaseOperation(() =>
            {
                // The stored row is looked up by id so that the deleted entity belongs to this
                // context; an unknown id deletes nothing.
                OrderItem item = GetOrderItemById(orderItem.Id);
                if (item != null)
                    TransactionEntities.DeleteOnSubmit(item);
                SubmitChanges();

            });
        }

        public OrderItem GetOrderItemById(Guid orderId)
        {
            return ExecuteDatabaseOperation(() => TransactionEntities.FirstOrDefault(item => orderId == item.Id));
        }

        public IEnumerable<OrderItem> GetOrderItems()
        {
            return ExecuteDatabaseOperation(() => TransactionEntities.ToArray());
        }

        public IEnumerable<OrderItem> GetOrderItemsByTime(TypeByTime typeByTime) 
        {
            // ToArray runs the query here, inside the error handling, and returns loaded items.
            return ExecuteDatabaseOperation(() => TransactionEntities.Where(SortBy(typeByTime)).ToArray());
        }

        public IEnumerable<OrderItem> GetTheSameOrderItemsByTime(IEnumerable<OrderItem> orderItems, TypeByTime typeByTime)
        {
            // Starts empty, so with no input items the result is empty. Each input item appends
            // the time-filtered rows that have the same excise stamp.
            IEnumerable<OrderItem> data = new OrderItem[0];
            return ExecuteDatabaseOperation(() => {
                foreach (var item in orderItems)
                {
                    // Concat and Where only build the query. Nothing is read until the caller
                    // enumerates, which happens after ExecuteDatabaseOperation has returned,
                    // outside its error handling.
                    data = data.Concat(TransactionEntities.Where(SortBy(typeByTime)).Where(x=>x.ExciseStamp==item.ExciseStamp));
                }
                return data;
            });
        }

        public bool HasExciseStampByTime(IEnumerable<OrderItem> orderItems, TypeByTime typeByTime)
        {
            bool itemsEqual = false;
            foreach (var item in orderItems)
            {
                // Returns at the first input item whose stamp is already stored in the time
                // window; this method does not go through ExecuteDatabaseOperation.
                if (TransactionEntities.Where(SortBy(typeByTime)).Any(x => x.ExciseStamp == item.ExciseStamp))
                    return true;
            }
            return itemsEqual;
        }

        private System.Linq.Expressions.Expression<Func<OrderItem, bool>> SortBy(TypeByTime typeByTime)
        {
            System.Linq.Expressions.Expression<Func<OrderItem, bool>> action;

         
            switch (typeByTime)
            {
                // Any value not listed falls through to the ByDay case.
                default:
                case TypeByTime.ByDay:
                    action = x => x.CreatedAt >= DateTime.Now.AddDays(Day);
                    break;
                case TypeByTime.ByMonth:
                    // With DaysForCheckingExciseStamps at 30, the filter keeps items created at or
                    // after now minus 30 days, whatever the month length.
                    action = x => x.CreatedAt >= DateTime.Now.AddDays(-_settingsService.DaysForCheckingExciseStamps);
                    break;
            }

            return action;
        }

        private void ExecuteDatabaseOperation(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                _log.Error("Database operation failed.", e);
                // Only the log keeps the original exception; the thrown exception carries a fixed
                // message and no inner exception.
                throw new Exception("Database_operation_failed");
            }
        }

        private T ExecuteDatabaseOperation<T>(Func<T> func)
        {
            try
            {
                return func.Invoke();
            }
            catch (Exception e)
            {
                _log.Error("Database operation failed.", e);
                throw new Exception("Database_operation_failed");
            }
        }
    }
}
