/*
 * Holds one line of a sales bill or return. It records the item and its name, the bill number,
 * date and type, price, quantity and free quantity, discount, tax, batch, expiry, unit and five
 * spare texts. It has no Id or audit fields, and every property notifies bindings through the base
 * class.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// One line of a sales bill or sales return.
    /// </summary>
    public class Sales_invoice : PropertyChangedNotification
    {
        public long Item_Id { get { return GetValue(() => Item_Id); } set { SetValue(() => Item_Id, value); } }
        public long bill_no { get { return GetValue(() => bill_no); } set { SetValue(() => bill_no, value); } }
        public DateTime? bill_dt { get { return GetValue(() => bill_dt); } set { SetValue(() => bill_dt, value); } }
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        public string item_name { get { return GetValue(() => item_name); } set { SetValue(() => item_name, value); } }
        public decimal? mrp { get { return GetValue(() => mrp); } set { SetValue(() => mrp, value); } }
        /// <summary>
        /// qty and rate are non-nullable and read 0 until set, unlike mrp, discount and the tax
        /// fields, which read null.
        /// </summary>
        public decimal qty { get { return GetValue(() => qty); } set { SetValue(() => qty, value); } }
        /// <summary>
        /// Free quantity is a whole-number long while qty is a decimal.
        /// </summary>
        public long? qty_free { get { return GetValue(() => qty_free); } set { SetValue(() => qty_free, value); } }
        public decimal rate { get { return GetValue(() => rate); } set { SetValue(() => rate, value); } }
        /// <summary>
        /// discount is a single nullable decimal with no type flag here, so this class does not say
        /// whether it is an amount or a percentage.
        /// </summary>
        public decimal? discount { get { return GetValue(() => discount); } set { SetValue(() => discount, value); } }
        public decimal? vat_per { get { return GetValue(() => vat_per); } set { SetValue(() => vat_per, value); } }
        /// <summary>
        /// Nothing here derives vat_amt from vat_per, rate or qty.
        /// </summary>
        public decimal? vat_amt { get { return GetValue(() => vat_amt); } set { SetValue(() => vat_amt, value); } }
        public string batch_no { get { return GetValue(() => batch_no); } set { SetValue(() => batch_no, value); } }
        public DateTime? batch_dt { get { return GetValue(() => batch_dt); } set { SetValue(() => batch_dt, value); } }
        public DateTime? expire_dt { get { return GetValue(() => expire_dt); } set { SetValue(() => expire_dt, value); } }
        public long? uom { get { return GetValue(() => uom); } set { SetValue(() => uom, value); } }
        public string fld1 { get { return GetValue(() => fld1); } set { SetValue(() => fld1, value); } }
        public string fld2 { get { return GetValue(() => fld2); } set { SetValue(() => fld2, value); } }
        public string fld3 { get { return GetValue(() => fld3); } set { SetValue(() => fld3, value); } }
        public string fld4 { get { return GetValue(() => fld4); } set { SetValue(() => fld4, value); } }
        public string fld5 { get { return GetValue(() => fld5); } set { SetValue(() => fld5, value); } }
    }
}
