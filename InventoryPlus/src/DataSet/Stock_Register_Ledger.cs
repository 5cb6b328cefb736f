/*
 * Adds display-only data to a stock register row: item name, amount, barcode, stock quantity, unit
 * symbol, stock type and the item object. Each added property is marked Editable(false). Only
 * item_name, amount and barcode store their values through the inherited GetValue/SetValue pair.
 */
using System;
using Dapper;
using Business.Entities.Entities;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// Maps rows to the Stock_register table.
    /// </summary>
    [Table("Stock_register")]
    public class Stock_Register_Ledger : Stock_register
    {

        [Editable(false)]
        public string item_name
        {
            get { return GetValue(() => item_name); }
            set { SetValue(() => item_name, value); }
        }

        [Editable(false)]
        public decimal amount
        {
            get { return GetValue(() => amount); }
            set { SetValue(() => amount, value); }
        }
       
        /// <summary>
        /// Plain auto-property, so its value does not pass through the inherited store.
        /// </summary>
        [Editable(false)]
        public Nullable<decimal> stock_qty { get; set; }

       [Editable(false)]
        public bool IsNewEntry { get; set; }

        [Editable(false)]
        public string uom_symbol { get; set; }
        [Editable(false)]
        public int stock_type { get; set; }
        [Editable(false)]
        public string barcode
        {
            get { return GetValue(() => barcode); }
            set { SetValue(() => barcode, value); }
        }
        [Editable(false)]
        public Items item { get; set; }
    }
}
