/*
 * Maps a row of the Invoice_payment table: party, bill number, date and type, amount and credit
 * period. It adds what a bill-wise view shows for that row: the paid amount, the balance and its
 * type, the due date and the party's name. Each property reads and writes through the base's
 * GetValue and SetValue, passing a lambda that names the property.
 */
using System;
using Dapper;
using Business.Entities;
using Business.Entities.Entities;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// A bill of a party with what is paid against it and what is due.
    /// </summary>
    [Table("Invoice_payment")]
    public class Invoice_BillWise_payment : PropertyChangedNotification
    {
        /// <summary>
        /// bill_no is a long, and PurchaseViewModel writes a row here only when the bill's number
        /// parses as one.
        /// </summary>
        public long party_id { get { return GetValue(() => party_id); } set { SetValue(() => party_id, value); } }
        public long bill_no { get { return GetValue(() => bill_no); } set { SetValue(() => bill_no, value); } }
        public DateTime bill_dt { get { return GetValue(() => bill_dt); } set { SetValue(() => bill_dt, value); } }
        public string bill_type { get { return GetValue(() => bill_type); } set { SetValue(() => bill_type, value); } }
        public decimal? amount { get { return GetValue(() => amount); } set { SetValue(() => amount, value); } }
        public int? credit_period { get { return GetValue(() => credit_period); } set { SetValue(() => credit_period, value); } }
        /// <summary>
        /// Editable(false) tells the Dapper CRUD helpers to leave this property, and each one below
        /// marked the same way, out of inserts and updates.
        /// </summary>
        [Editable(false)]
        public decimal? balance { get { return GetValue(() => balance); } set { SetValue(() => balance, value); } }
        [Editable(false)]
        public string balance_type { get { return GetValue(() => balance_type); } set { SetValue(() => balance_type, value); } }
        [Editable(false)]
        public decimal? paid { get { return GetValue(() => paid); } set { SetValue(() => paid, value); } }
        [Editable(false)]
        public bool is_edit { get { return GetValue(() => is_edit); } set { SetValue(() => is_edit, value); } }
        [Editable(false)]
        public DateTime? due_date { get { return GetValue(() => due_date); } set { SetValue(() => due_date, value); } }
        [Editable(false)]
        public string party_name { get { return GetValue(() => party_name); } set { SetValue(() => party_name, value); } }
    }
}
