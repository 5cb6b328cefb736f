/*
 * Lists an item's stock, a ledger head's yearly totals and an item's per-batch stock by running
 * queries through Dapper on the shared DBHelper connection. Company settings, item groups and
 * units come from Library.Utility.Instance. The batch listing takes away quantities already
 * entered as new rows in the sales list being edited, so it shows only what is still free to sell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace InventoryPlus.Helpers
{
    public partial class GalneVexFunc
    {
        /// <summary>
        /// Stock of an item in all units and batches: opening and purchases, less purchase
        /// returns and sales, plus sales returns and stock journal entries.
        /// </summary>
        public static decimal getStockByQty(Business.Entities.Entities.Items selectedItem)
        {
            // A null scalar, such as when no rows match, becomes 0.
            return DBHelper.Instance.DbConnection.ExecuteScalar<decimal?>(string.Format(SQLHelper.SQL_Stock_by_QTY, selectedItem.Id)) ?? 0;
        }

        /// <summary>
        /// A head's totals and closing balance over the financial year.
        /// </summary>
        public static DataSet.General_Ledger getLedgerBalance(Business.Entities.Entities.Heads head)
        {
            var transactions = getLedgerTransactions(head, Library.Utility.Instance.FyearStart, Library.Utility.Instance.FyearEnd);
            // The closing balance and its CR/DR type come from the last transaction returned, not
            // from the summed totals.
            var last = transactions.LastOrDefault();
            // With no transactions this gives zero debit, credit and balance, with type "CR".
            return new DataSet.General_Ledger
            {
                Head_Id = head.Id,
                debit = transactions.Sum(s => s.debit),
                credit = transactions.Sum(s => s.credit),
                balance = last == null ? 0 : last.balance,
                type = last == null ? "CR" : last.type
            };
        }

        /// <summary>
        /// The where fragments and limit are placed into the query text as given, so callers must
        /// pass valid SQL or empty strings.
        /// </summary>
        public static List<DataSet.Sales_Ledger> getStockByBatch(Business.Entities.Entities.Items selectedItem, List<DataSet.Sales_Ledger> selectedSalesItems, string purchaseWhere, string salesWhere, string limit)
        {
            // The traced query has an empty expire-date column, unlike the query that is run
            // below.
            _logger.Trace(string.Format(SQLHelper.SQL_Stock_by_QTY_AllBatch, selectedItem.Id, "", purchaseWhere, salesWhere, limit));
            List<DataSet.Sales_Ledger> list = new List<DataSet.Sales_Ledger>();
            // Batches have a null expire date unless the item's group has show_expiredt set to
            // true.
            string showExpireDate = @"null as expire_dt ";
            var group = Library.Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItem.group_Id).FirstOrDefault();
            if (group != null)
            {
                if (group.show_expiredt == true)
                {
                    showExpireDate = string.Format(SQLHelper.SQL_ExpireDateIncludeInBatch, selectedItem.Id);
                }
            }
            // Each dynamic row is converted field by field, and null batch or expire dates stay
            // null.
            foreach (var batchItems in DBHelper.Instance.DbConnection.Query<dynamic>(string.Format(SQLHelper.SQL_Stock_by_QTY_AllBatch, selectedItem.Id, showExpireDate, purchaseWhere, salesWhere, limit)).Select(s => new DataSet.Items_BatchDetails
            {
                uom = Convert.ToInt64(s.uom),
                qty = Convert.ToDecimal(s.qty),
                purchase_qty = Convert.ToDecimal(s.purchase_qty),
                mrp = Convert.ToDecimal(s.mrp),
                rate = Convert.ToDecimal(s.rate),
                batch_no = s.batch_no,
                batch_dt = s.batch_dt == null ? (DateTime?)null : Convert.ToDateTime(s.batch_dt),
                expire_dt = s.expire_dt == null ? (DateTime?)null : Convert.ToDateTime(s.expire_dt)
            }).ToList())
            {
                DataSet.Sales_Ledger item = new DataSet.Sales_Ledger();
                var stockQty = batchItems.qty;
                var mrp = batchItems.mrp;

                // For a batch held in a unit other than the item's base unit, the price is the
                // selling rate divided by the unit factor, rounded to the currency's decimals. For
                // example, 120 / 12 gives 10.00 at two places.
                if (selectedItem.unit.GetValueOrDefault() != batchItems.uom.GetValueOrDefault())
                {//Convert mrp;
                    //1. Find UOM
                    var qtyValue = Library.Utility.Instance.getItemUOM(selectedItem, batchItems.uom ?? 0);
                    mrp = Math.Round(Convert.ToDecimal(selectedItem.selling_rate / qtyValue),
                        Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace);
                }
                if (selectedSalesItems != null)
                {
                    // Only new entries that match on item, batch number, batch date, mrp and unit
                    // count here. For example, a stock of 10 less 4 already entered leaves 6.
                    stockQty -= selectedSalesItems.Where(s => s.IsNewEntry && s.Item_Id == selectedItem.Id && s.batch_no == batchItems.batch_no && s.batch_dt == batchItems.batch_dt && s.mrp == batchItems.mrp && s.uom == batchItems.uom).Sum(s => s.qty);
                }
                // Batches with nothing left are left out of the result.
                if (stockQty != null && stockQty > 0)
                {
                    item.Id = selectedItem.Id;
                    item.item_name = selectedItem.name;
                    item.batch_no = batchItems.batch_no;
                    item.batch_dt = batchItems.batch_dt;
                    // mrp keeps the batch value, while selling_rate takes the converted price, or
                    // the item's rate when that price is null.
                    item.mrp = batchItems.mrp;
                    item.qty = stockQty.Value;
                    item.stock_qty = stockQty.Value;
                    item.min_qty = selectedItem.reorder_level == null ? (decimal?)null : selectedItem.reorder_level.GetValueOrDefault();
                    item.selling_rate = mrp == null ? selectedItem.selling_rate : mrp;
                    item.rack_no = selectedItem.rack_no ?? "";
                    item.expire_dt =  batchItems.expire_dt;
                    item.purchase_qty = batchItems.purchase_qty;
                    item.purchase_uom = batchItems.uom;
                    item.uom = batchItems.uom;
                    // Gives an empty symbol when the unit id is not found.
                    item.purchase_uom_symbol = Library.Utility.Instance.UnitType.Where(s => s.Id == batchItems.uom).Select(s => s.symbol).DefaultIfEmpty("").First();
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
