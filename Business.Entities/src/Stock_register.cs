/*
 * Holds one stock movement line: item, reference number and date, a ledger type and movement type,
 * prices, counted and verified quantities, batch and expiry, unit, a nil-stock flag, spare texts
 * and free quantity. Id maps to the rowid column, and qty_old carries Editable(false), so the
 * Dapper CRUD helpers leave it out of inserts and updates.
 */
using System;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// One stock movement ('I' in, 'O' out) of a stock journal, verification or sale.
    /// </summary>
    public class Stock_register : PropertyChangedNotification
    {
        [Column("rowid")]
        public long Id { get; set; }
        public long Item_Id { get { return GetValue(() => Item_Id); } set { SetValue(() => Item_Id, value); } }
        /// <summary>
        /// ref_no is a non-nullable long and reads 0 until set.
        /// </summary>
        public long ref_no { get { return GetValue(() => ref_no); } set { SetValue(() => ref_no, value); } }
        public DateTime? ref_dt { get { return GetValue(() => ref_dt); } set { SetValue(() => ref_dt, value); } }
        public int? ledger_type { get { return GetValue(() => ledger_type); } set { SetValue(() => ledger_type, value); } }
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        public decimal? mrp { get { return GetValue(() => mrp); } set { SetValue(() => mrp, value); } }
        public decimal? lc { get { return GetValue(() => lc); } set { SetValue(() => lc, value); } }
        /// <summary>
        /// qty and qty_verified sit side by side, and nothing here derives either from the other or
        /// from qty_old.
        /// </summary>
        public decimal? qty { get { return GetValue(() => qty); } set { SetValue(() => qty, value); } }
        public decimal? qty_verified { get { return GetValue(() => qty_verified); } set { SetValue(() => qty_verified, value); } }
        public decimal? rate { get { return GetValue(() => rate); } set { SetValue(() => rate, value); } }
        public string batch_no { get { return GetValue(() => batch_no); } set { SetValue(() => batch_no, value); } }
        public DateTime? batch_dt { get { return GetValue(() => batch_dt); } set { SetValue(() => batch_dt, value); } }
        public DateTime? expire_dt { get { return GetValue(() => expire_dt); } set { SetValue(() => expire_dt, value); } }
        public long? uom { get { return GetValue(() => uom); } set { SetValue(() => uom, value); } }
        /// <summary>
        /// nil_stock is an int?, matching the purchase line, not a bool.
        /// </summary>
        public int? nil_stock { get { return GetValue(() => nil_stock); } set { SetValue(() => nil_stock, value); } }
        public string fld1 { get { return GetValue(() => fld1); } set { SetValue(() => fld1, value); } }
        public string fld2 { get { return GetValue(() => fld2); } set { SetValue(() => fld2, value); } }
        public string fld3 { get { return GetValue(() => fld3); } set { SetValue(() => fld3, value); } }
        public string fld4 { get { return GetValue(() => fld4); } set { SetValue(() => fld4, value); } }
        public string fld5 { get { return GetValue(() => fld5); } set { SetValue(() => fld5, value); } }
        /// <summary>
        /// qty_free is a decimal here, whereas the invoice classes hold it as a long, so copying it
        /// into them needs an explicit conversion that drops any fraction.
        /// </summary>
        public decimal? qty_free { get { return GetValue(() => qty_free); } set { SetValue(() => qty_free, value); } }
        [Editable(false)]
        public decimal? qty_old { get { return GetValue(() => qty_old); } set { SetValue(() => qty_old, value); } }
    }
}
