/*
 * Extends a sales invoice line with stock, pricing, unit-of-measure and account-head fields for
 * sales entry screens. Some properties store their values through the inherited GetValue/SetValue
 * pair, while others are plain auto-properties that bypass it. selling_rate keeps no value of its
 * own and reads and writes the inherited rate.
 */
using System;
using System.Collections.Generic;
using Business.Entities.Entities;

namespace InventoryPlus.DataSet
{
    public class Sales_Ledger : Sales_invoice
    {
        /// <summary>
        /// Plain auto-property, so its value lives only in this object and never passes through
        /// GetValue/SetValue.
        /// </summary>
        public long Id { get; set; }
        public decimal totalAmount
        {
            get { return GetValue(() => totalAmount); }
            set { SetValue(() => totalAmount, value); }
        }
        /// <summary>
        /// Plain flag, kept apart from the GetValue/SetValue store like the other auto-properties.
        /// </summary>
        public bool IsNewEntry { get; set; }
        public Nullable<decimal> stock_qty
        {
            get { return GetValue(() => stock_qty); }
            set { SetValue(() => stock_qty, value); }
        }
        public string rack_no
        {
            get { return GetValue(() => rack_no); }
            set { SetValue(() => rack_no, value); }
        }
        public Nullable<decimal> purchase_qty
        {
            get { return GetValue(() => purchase_qty); }
            set { SetValue(() => purchase_qty, value); }
        }
        public Nullable<decimal> convertion_unit
        {
            get { return GetValue(() => convertion_unit); }
            set { SetValue(() => convertion_unit, value); }
        }
        public Nullable<decimal> unit_qty
        {
            get { return GetValue(() => unit_qty); }
            set { SetValue(() => unit_qty, value); }
        }
        /// <summary>
        /// Plain flag, stored outside the GetValue/SetValue pair.
        /// </summary>
        public bool ISUOMUpdateRequired { get; set; }

        public Nullable<decimal> min_qty { get; set; }
        public Nullable<decimal> landing_cost { get; set; }
        /// <summary>
        /// Reads and writes the inherited rate, so both names always show the same value.
        /// </summary>
        public Nullable<decimal> selling_rate
        {
            get { return rate; }
            // A null assignment is stored as 0, so setting null and then reading back gives 0, not
            // null.
            set { rate = value.GetValueOrDefault(0m); }
        }
        public Nullable<decimal> decimal_places
        {
            get;
            set;
        }
        public Nullable<long> purchase_uom { get; set; }
        public string purchase_uom_symbol { get; set; }
        public string uom_symbol { get; set; }
        public int stock_type { get; set; }
        /// <summary>
        /// Full item object carried alongside the line, held as a plain reference outside the
        /// GetValue/SetValue store.
        /// </summary>
        public Items item { get; set; }
        public long Head_Id
        {
            get { return GetValue(() => Head_Id); }
            set { SetValue(() => Head_Id, value); }
        }
        public Nullable<decimal> purchase_mrp { get; set; }
        public Nullable<decimal> purchase_rate { get; set; }
        public Nullable<decimal> max_discount { get; set; }
        public bool tax_included { get; set; }
        public bool nil_batch_item { get; set; }
        public string inv_no { get; set; }
        /// <summary>
        /// Stored through GetValue/SetValue, unlike the other pricing fields next to it.
        /// </summary>
        public Nullable<long> price_Id { get { return GetValue(() => price_Id); } set { SetValue(() => price_Id, value); } }
    }
}
