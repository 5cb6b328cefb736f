/*
 * Builds a per-unit stock statement for one item over a date range from a single SQLite query run
 * through Dapper. The query returns movement rows tagged "OB" for the part of the fiscal year
 * before the range and "CB" for the range itself. The rows are loaded into memory, grouped by unit
 * of measure, and each movement type is summed by quantity and by amount. The result is one report
 * record per unit, holding opening, movement and closing figures. Item groups, unit types and item
 * rates come from the shared Utility instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C1.WPF.DataGrid;
using InventoryPlus.Library;
using Business.Entities.Entities;
using Common.Utilities;
using System.Data.SQLite;
using Dapper;
using InventoryPlus.DataSet;
namespace InventoryPlus.Helpers
{
    public partial class GalneVexFunc
    {
        
        /// <summary>
        /// Returns one Items_StockReports per distinct unit found in the item's movements, or a
        /// single record for the item's base unit when there are none. Opening figures come from
        /// the "OB" rows, or from opening ("O") entries when the range starts on the fiscal year
        /// start. The movement columns and closing figures come from the "CB" rows.
        /// </summary>
        public static List< Items_StockReports> getStockValueByItem(SQLiteConnection cn,Items selectedItem, DateTime fromDate, DateTime toDate)
        {
            // May be null when the item's group_Id matches no cached group; the record's Group is
            // then null and its opening and closing quantities are forced to 0.
            var itmGrp = Utility.Instance.ItemsGroups.Where(s => s.Id == selectedItem.group_Id).FirstOrDefault();
           
            List<Items_StockReports> stockData = new List<Items_StockReports>();
            StringBuilder sb = new StringBuilder();

            #region SQL String
            // A range starting exactly on the fiscal year start has no earlier period, so one "CB"
            // query is enough. Otherwise a second query covers the fiscal year start through the
            // day before fromDate, tagged "OB".
            if (fromDate.CompareTo(Utility.Instance.FyearStart) == 0)
            {
                sb.AppendLine(string.Format(SQLHelper.SQL_Stock_by_QTY_Amount, selectedItem.Id, Extensions.ConvertToDbStringDateOnly(fromDate), Extensions.ConvertToDbStringDateOnly(toDate),"CB"));
            }
            else
            {
                sb.AppendLine(string.Format(SQLHelper.SQL_Stock_by_QTY_Amount, selectedItem.Id, Extensions.ConvertToDbStringDateOnly(Utility.Instance.FyearStart), Extensions.ConvertToDbStringDateOnly(fromDate.AddDays(-1)), "OB"));
                // Both result sets come back from one round trip; the rows are told apart only by
                // batch_no being "OB" or "CB".
                sb.AppendLine(" union all ");
                sb.AppendLine(string.Format(SQLHelper.SQL_Stock_by_QTY_Amount, selectedItem.Id, Extensions.ConvertToDbStringDateOnly(fromDate), Extensions.ConvertToDbStringDateOnly(toDate), "CB"));
            }
            #endregion

            string sSql = string.Format(sb.ToString());

            // The rate column is never multiplied by qty below; it is summed directly as the
            // amount for each movement.
            var fethedData = cn.Query(sb.ToString()).Select(s => new Items_BatchDetails()
            {
                qty = Convert.ToDecimal(s.qty),
                rate = Convert.ToDecimal(s.rate),
                type = s.type,
                batch_no = s.batch_no,
                uom = s.uom

            }).ToList();

            // Rows without a unit, or with unit 0, are counted in the item's own unit, so they
            // merge with rows already in that unit.
            fethedData.Where(s => s.uom.GetValueOrDefault(0) == 0)
                      .ForEach(s => s.uom = selectedItem.unit);


            // Distinct units in the order they first appear; each one produces exactly one record.
            var lstUOM = fethedData.GroupBy(s => s.uom).Select(s => s.First()).Select(s => s.uom).ToList();

            // With no rows at all, the base unit still yields a record, with all sums at zero.
            if (lstUOM.Count == 0) lstUOM.Insert(0, selectedItem.unit);

            foreach (var itmUom in lstUOM)
            {
                Items_StockReports record = new Items_StockReports();
                decimal? qty_OB = 0, amount_OB = 0;
                // Same test as the query branch, so the "OB" rows only exist in the else branch
                // below.
                if (fromDate.CompareTo(Utility.Instance.FyearStart) == 0)
                {
                    // At fiscal year start the opening quantity is only the opening-entry rows
                    // inside the range; these "O" rows are not counted again in the movements
                    // below.
                    qty_OB = fethedData.Where(s => s.type == "O" && s.batch_no == "CB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    amount_OB = fethedData.Where(s => s.type == "O" && s.batch_no == "CB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));
                }
                else
                {
                    // The chain below works out to O + P - R - S + IN - OUT + C over the "OB"
                    // rows; the variable names do not match the types they sum, so go by the type
                    // codes.
                    decimal? purchase_ob = fethedData.Where(s => s.type == "O" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    decimal? purchase_ret_ob = fethedData.Where(s => s.type == "P" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    decimal? purchase_net_ob = purchase_ob + purchase_ret_ob;

                    decimal? sales_ob = fethedData.Where(s => s.type == "R" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    decimal? sales_net_ob = purchase_net_ob - sales_ob;

                    decimal? sales_ret_ob = fethedData.Where(s => s.type == "S" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    decimal? sales_with_ret_ob = sales_net_ob - sales_ret_ob;

                    decimal? in_ob = fethedData.Where(s => s.type == "IN" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    decimal? stock_qty_ob = sales_with_ret_ob + in_ob;

                    decimal? out_ob = fethedData.Where(s => s.type == "OUT" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    decimal? previous_stock_qty_ob = stock_qty_ob - out_ob;

                    decimal? cons_ob = fethedData.Where(s => s.type == "C" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                    qty_OB = previous_stock_qty_ob + cons_ob;


                    // Opening amount uses the same signs as the opening quantity, applied to the
                    // summed rate column.
                    amount_OB = fethedData.Where(s => s.type == "O" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0))
                                           +
                                          fethedData.Where(s => s.type == "P" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0))
                                           -
                                          fethedData.Where(s => s.type == "R" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0))
                                          -
                                          fethedData.Where(s => s.type == "S" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0))
                                          +
                                          fethedData.Where(s => s.type == "IN" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0))
                                          -
                                          fethedData.Where(s => s.type == "OUT" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0))
                                          +
                                          fethedData.Where(s => s.type == "C" && s.batch_no == "OB" && s.uom == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));

                }

                // Range movements, each filtered to "CB" rows of this unit.
                decimal? qty_In = fethedData.Where(s => s.type == "IN" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                decimal? qty_Out = fethedData.Where(s => s.type == "OUT" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);

                decimal? qty_Purchase = fethedData.Where(s => s.type == "P" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                decimal? qty_Sales = fethedData.Where(s => s.type == "S" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                decimal? qty_PurchaseReturn = fethedData.Where(s => s.type == "R" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);
                decimal? qty_SalesReturn = fethedData.Where(s => s.type == "C" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.qty);


                // Worked example: OB 10, P 5, R 1, S 4, C 2, IN 3, OUT 1 gives 10 + 5 - 1 - 4 + 2
                // + 3 - 1 = 14.
                decimal? qty_CB = qty_OB + qty_Purchase - qty_PurchaseReturn - qty_Sales + qty_SalesReturn + qty_In - qty_Out;
               

                #region calculate record
            
                // Used only for the name and symbol lookups; a unit of 0 falls back to the item's
                // unit.
                long uomId = (itmUom.GetValueOrDefault(0) == 0) ? selectedItem.unit.GetValueOrDefault(0): itmUom.GetValueOrDefault(0);

                record.Id = selectedItem.Id;
                record.fromDate = fromDate;
                record.toDate = toDate;
                record.Item = selectedItem.name;
                record.Group = itmGrp != null ? itmGrp.group_name : null;
                record.Uom = record.Uom = itmUom.GetValueOrDefault(0);
                // Both lookups return an empty string when the unit id is not in the cached
                // UnitType list.
                record.Uom_Name = Utility.Instance.UnitType.Where(s => s.Id == uomId)
                                             .Select(s => s.name).DefaultIfEmpty("").First();
                record.Uom_Symbol = Utility.Instance.UnitType.Where(s => s.Id == uomId)
                                             .Select(s => s.symbol).DefaultIfEmpty("").First();

                // Quantities are kept only when the group is known and its stock_type is not 3;
                // the movement columns and amounts are filled either way.
                if (itmGrp != null && itmGrp.stock_type != 3)
                    record.qty_OB = qty_OB;
                else
                    record.qty_OB = 0;

                record.qty_Purchase = qty_Purchase;
                record.qty_PurchaseReturn = qty_PurchaseReturn;
                record.qty_Sales = qty_Sales;
                record.qty_SalesReturn = qty_SalesReturn;
                record.qty_In = qty_In;
                record.qty_Out = qty_Out;

                if (itmGrp != null && itmGrp.stock_type != 3)
                    record.qty_CB = qty_CB;
                else
                    record.qty_CB = 0;






                // Amounts for the range are the summed rate values of "CB" rows, grouped by type
                // the same way as the quantities.
                record.amount_Purchase = fethedData.Where(s => s.type == "P" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));
                record.amount_PurchaseReturn = fethedData.Where(s => s.type == "R" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));
                record.amount_Sales = fethedData.Where(s => s.type == "S" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));
                record.amount_SalesReturn = fethedData.Where(s => s.type == "C" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));
                record.amount_In = fethedData.Where(s => s.type == "IN" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));
                record.amount_Out = fethedData.Where(s => s.type == "OUT" && s.batch_no == "CB" && s.uom.GetValueOrDefault(0) == itmUom.GetValueOrDefault(0)).Sum(s => s.rate.GetValueOrDefault(0));

              

                // Not zeroed by the stock_type check, unlike qty_OB.
                record.amount_OB = amount_OB;

                // Closing value in the base unit is closing quantity times the item's lc field.
                if (itmUom.GetValueOrDefault(0) == selectedItem.unit.GetValueOrDefault(0)) 
                {
                    record.amount_CB = qty_CB * selectedItem.lc;
                }
                else
                {
                    // Reassigns the parameter, so later loop passes use the reloaded item for
                    // name, unit, lc and this comparison.
                    selectedItem = Utility.Instance.getItem(selectedItem.Id);
                    decimal? uomQty = Utility.Instance.getItemUOM(selectedItem, itmUom.GetValueOrDefault(0));
                    // Other units are valued at the first item rate divided by the value
                    // getItemUOM returns for the unit. For example, with rate 120, divisor 12 and
                    // qty_CB 14, the result is 14 × 10 = 140.
                    record.amount_CB = qty_CB * (selectedItem.item_rates[0].rate / uomQty);
                }


                stockData.Add(record);
                #endregion
            }

           sb = null;
           fethedData = null;
            // The list is never empty, because of the fallback unit inserted when no rows are
            // returned.
            return stockData;
        }

       
    }
}
