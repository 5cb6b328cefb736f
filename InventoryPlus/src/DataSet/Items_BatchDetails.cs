/*
 * Holds one batch of an item as a stock query returns it: its batch number and dates, MRP and
 * rate, the quantity in stock, the quantity bought and the unit. Each property goes through the
 * base's GetValue and SetValue, with a lambda naming the property.
 */
using System;
using Business.Entities;
using Business.Entities.Entities;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// Stock of one batch of an item, as the stock queries return it.
    /// </summary>
    public class Items_BatchDetails : PropertyChangedNotification
    {
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        public string batch_no { get { return GetValue(() => batch_no); } set { SetValue(() => batch_no, value); } }
        public DateTime? batch_dt { get { return GetValue(() => batch_dt); } set { SetValue(() => batch_dt, value); } }
        public DateTime? expire_dt { get { return GetValue(() => expire_dt); } set { SetValue(() => expire_dt, value); } }
        public decimal? mrp { get { return GetValue(() => mrp); } set { SetValue(() => mrp, value); } }
        public decimal? rate { get { return GetValue(() => rate); } set { SetValue(() => rate, value); } }
        /// <summary>
        /// Both quantities are nullable, so code that sums or compares them has to treat null as
        /// zero.
        /// </summary>
        public decimal? qty { get { return GetValue(() => qty); } set { SetValue(() => qty, value); } }
        public decimal? purchase_qty { get { return GetValue(() => purchase_qty); } set { SetValue(() => purchase_qty, value); } }
        public long? uom { get { return GetValue(() => uom); } set { SetValue(() => uom, value); } }
    }
}
