/*
 * Holds one line of a purchase, purchase return or opening stock. It records the item, bill, batch
 * and expiry, quantity and free quantity, rate, tax, unit and price fields, plus spare and audit
 * fields. Id maps to the rowid column, while amount, barcode and qty_old carry Editable(false), so
 * the Dapper CRUD helpers read them when a query returns them but leave them out of inserts and
 * updates.
 */
using System;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// One line of a purchase ('P'), purchase return ('R') or opening stock ('O').
    /// </summary>
    public class Purchase_invoice : PropertyChangedNotification
    {
        /// <summary>
        /// A plain auto-property: setting the key raises no PropertyChanged and is not kept in the
        /// base class's value store.
        /// </summary>
        [Column("rowid")]
        public long Id { get; set; }
        public long? Head_Id { get { return GetValue(() => Head_Id); } set { SetValue(() => Head_Id, value); } }
        public long Item_Id { get { return GetValue(() => Item_Id); } set { SetValue(() => Item_Id, value); } }
        public string bill_no { get { return GetValue(() => bill_no); } set { SetValue(() => bill_no, value); } }
        public DateTime? bill_dt { get { return GetValue(() => bill_dt); } set { SetValue(() => bill_dt, value); } }
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        public decimal? mrp { get { return GetValue(() => mrp); } set { SetValue(() => mrp, value); } }
        public decimal? lc { get { return GetValue(() => lc); } set { SetValue(() => lc, value); } }
        /// <summary>
        /// qty is a decimal but qty_free is a long, so free quantities are whole units while bought
        /// quantities may be fractional.
        /// </summary>
        public decimal? qty { get { return GetValue(() => qty); } set { SetValue(() => qty, value); } }
        public long? qty_free { get { return GetValue(() => qty_free); } set { SetValue(() => qty_free, value); } }
        public decimal? rate { get { return GetValue(() => rate); } set { SetValue(() => rate, value); } }
        public decimal? vat_per { get { return GetValue(() => vat_per); } set { SetValue(() => vat_per, value); } }
        public decimal? vat_amt { get { return GetValue(() => vat_amt); } set { SetValue(() => vat_amt, value); } }
        public string batch_no { get { return GetValue(() => batch_no); } set { SetValue(() => batch_no, value); } }
        public DateTime? batch_dt { get { return GetValue(() => batch_dt); } set { SetValue(() => batch_dt, value); } }
        public DateTime? expire_dt { get { return GetValue(() => expire_dt); } set { SetValue(() => expire_dt, value); } }
        public long? uom { get { return GetValue(() => uom); } set { SetValue(() => uom, value); } }
        /// <summary>
        /// nil_stock is an int?, not a bool, so callers compare it against numbers, and nothing
        /// here limits its values.
        /// </summary>
        public int? nil_stock { get { return GetValue(() => nil_stock); } set { SetValue(() => nil_stock, value); } }
        public string fld1 { get { return GetValue(() => fld1); } set { SetValue(() => fld1, value); } }
        public string fld2 { get { return GetValue(() => fld2); } set { SetValue(() => fld2, value); } }
        public string fld3 { get { return GetValue(() => fld3); } set { SetValue(() => fld3, value); } }
        public string fld4 { get { return GetValue(() => fld4); } set { SetValue(() => fld4, value); } }
        public string fld5 { get { return GetValue(() => fld5); } set { SetValue(() => fld5, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
        /// <summary>
        /// amount is not computed here from qty, rate or vat_amt; it reads whatever a query or
        /// caller put in it.
        /// </summary>
        [Editable(false)]
        public decimal? amount { get { return GetValue(() => amount); } set { SetValue(() => amount, value); } }
        [Editable(false)]
        public string barcode { get { return GetValue(() => barcode); } set { SetValue(() => barcode, value); } }
        /// <summary>
        /// qty_old is left out of writes, and nothing in this class sets it.
        /// </summary>
        [Editable(false)]
        public decimal? qty_old { get { return GetValue(() => qty_old); } set { SetValue(() => qty_old, value); } }
    }
}
