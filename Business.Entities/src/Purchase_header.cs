/*
 * Holds the header of a purchase bill or return: supplier, dates and numbers, cash paid, amounts
 * added and taken off, the net total, five spare text fields and audit fields. It has no Id
 * property at all, so every column, bill_no included, goes through the base class's value store
 * and raises PropertyChanged when set.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// Header of a purchase bill ('P') or purchase return ('R'). A bill is known by its number,
    /// supplier (Head_Id) and type. The supplier's ledger reads net_amount and cash, the cash head
    /// reads cash (SQLHelper.SQLTraderTransaction, SQLInvoiceSplTransaction). The table has no key.
    /// </summary>
    public class Purchase_header : PropertyChangedNotification
    {
        /// <summary>
        /// bill_no is text here but a long on the sales classes, so purchase and sales numbers
        /// cannot be compared without converting.
        /// </summary>
        public string bill_no { get { return GetValue(() => bill_no); } set { SetValue(() => bill_no, value); } }
        public DateTime? bill_dt { get { return GetValue(() => bill_dt); } set { SetValue(() => bill_dt, value); } }
        public long? Head_Id { get { return GetValue(() => Head_Id); } set { SetValue(() => Head_Id, value); } }
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        public string trader_bill_no { get { return GetValue(() => trader_bill_no); } set { SetValue(() => trader_bill_no, value); } }
        public string Particulars { get { return GetValue(() => Particulars); } set { SetValue(() => Particulars, value); } }
        /// <summary>
        /// All amounts are nullable decimals and read null, not 0, until set, so sums over them
        /// need a null check or coalescing.
        /// </summary>
        public decimal? cash { get { return GetValue(() => cash); } set { SetValue(() => cash, value); } }
        public decimal? less_amt { get { return GetValue(() => less_amt); } set { SetValue(() => less_amt, value); } }
        public decimal? add_amt { get { return GetValue(() => add_amt); } set { SetValue(() => add_amt, value); } }
        public decimal? net_amount { get { return GetValue(() => net_amount); } set { SetValue(() => net_amount, value); } }
        /// <summary>
        /// fld1 to fld5 are spare text columns whose meaning this class does not define.
        /// </summary>
        public string fld1 { get { return GetValue(() => fld1); } set { SetValue(() => fld1, value); } }
        public string fld2 { get { return GetValue(() => fld2); } set { SetValue(() => fld2, value); } }
        public string fld3 { get { return GetValue(() => fld3); } set { SetValue(() => fld3, value); } }
        public string fld4 { get { return GetValue(() => fld4); } set { SetValue(() => fld4, value); } }
        public string fld5 { get { return GetValue(() => fld5); } set { SetValue(() => fld5, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
    }
}
