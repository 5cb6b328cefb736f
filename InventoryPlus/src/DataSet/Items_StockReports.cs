/*
 * Holds one line of the stock report for an item and its group in one unit (id, name and symbol)
 * over fromDate to toDate. The line holds the opening and closing figures and the in, out,
 * purchase, purchase return, sales and sales return movements. Each of these eight has a qty_
 * field and an amount_ field, all nullable. Item_Details carries the ledger rows behind the line.
 */
using System;
using System.Collections.Generic;
using Business.Entities;
using Business.Entities.Entities;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// Opening, movements and closing of one item in one unit over a period.
    /// </summary>
    public class Items_StockReports : PropertyChangedNotification
    {
        /// <summary>
        /// Id is a plain auto-property, unlike the rest, so setting it raises no change
        /// notification.
        /// </summary>
        public long Id { get; set; }
        public string Item { get { return GetValue(() => Item); } set { SetValue(() => Item, value); } }
        public string Group { get { return GetValue(() => Group); } set { SetValue(() => Group, value); } }
        /// <summary>
        /// An item stocked in two units gives two lines, each with its own Uom.
        /// </summary>
        public long Uom { get { return GetValue(() => Uom); } set { SetValue(() => Uom, value); } }
        public string Uom_Name { get { return GetValue(() => Uom_Name); } set { SetValue(() => Uom_Name, value); } }
        public string Uom_Symbol { get { return GetValue(() => Uom_Symbol); } set { SetValue(() => Uom_Symbol, value); } }
        public DateTime? fromDate { get { return GetValue(() => fromDate); } set { SetValue(() => fromDate, value); } }
        public DateTime? toDate { get { return GetValue(() => toDate); } set { SetValue(() => toDate, value); } }
        /// <summary>
        /// OB and CB are the opening and closing figures. Nothing in this class ties them to the
        /// movements, so whatever fills the line decides how they add up.
        /// </summary>
        public decimal? qty_OB { get { return GetValue(() => qty_OB); } set { SetValue(() => qty_OB, value); } }
        public decimal? qty_In { get { return GetValue(() => qty_In); } set { SetValue(() => qty_In, value); } }
        public decimal? qty_Out { get { return GetValue(() => qty_Out); } set { SetValue(() => qty_Out, value); } }
        public decimal? qty_Purchase { get { return GetValue(() => qty_Purchase); } set { SetValue(() => qty_Purchase, value); } }
        public decimal? qty_PurchaseReturn { get { return GetValue(() => qty_PurchaseReturn); } set { SetValue(() => qty_PurchaseReturn, value); } }
        public decimal? qty_Sales { get { return GetValue(() => qty_Sales); } set { SetValue(() => qty_Sales, value); } }
        public decimal? qty_SalesReturn { get { return GetValue(() => qty_SalesReturn); } set { SetValue(() => qty_SalesReturn, value); } }
        public decimal? qty_CB { get { return GetValue(() => qty_CB); } set { SetValue(() => qty_CB, value); } }
        /// <summary>
        /// The amount_ fields match the qty_ fields one for one and give the value of each
        /// quantity.
        /// </summary>
        public decimal? amount_OB { get { return GetValue(() => amount_OB); } set { SetValue(() => amount_OB, value); } }
        public decimal? amount_In { get { return GetValue(() => amount_In); } set { SetValue(() => amount_In, value); } }
        public decimal? amount_Out { get { return GetValue(() => amount_Out); } set { SetValue(() => amount_Out, value); } }
        public decimal? amount_Purchase { get { return GetValue(() => amount_Purchase); } set { SetValue(() => amount_Purchase, value); } }
        public decimal? amount_PurchaseReturn { get { return GetValue(() => amount_PurchaseReturn); } set { SetValue(() => amount_PurchaseReturn, value); } }
        public decimal? amount_Sales { get { return GetValue(() => amount_Sales); } set { SetValue(() => amount_Sales, value); } }
        public decimal? amount_SalesReturn { get { return GetValue(() => amount_SalesReturn); } set { SetValue(() => amount_SalesReturn, value); } }
        public decimal? amount_CB { get { return GetValue(() => amount_CB); } set { SetValue(() => amount_CB, value); } }
        /// <summary>
        /// Holds the item's Sales_Ledger rows, for a detail view under the summary line.
        /// </summary>
        public List<Sales_Ledger> Item_Details { get { return GetValue(() => Item_Details); } set { SetValue(() => Item_Details, value); } }
    }
}
