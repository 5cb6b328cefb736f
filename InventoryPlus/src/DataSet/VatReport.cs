/*
 * Holds one row of the tax report: a bill, its party and type, and the taxable amount, discount
 * and tax at one rate, so a bill taxed at several rates gives several rows. Properties go through
 * the base's GetValue and SetValue.
 */
using System;
using Business.Entities;
using Business.Entities.Entities;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// One bill's taxable amount and tax at one rate, for the tax report.
    /// </summary>
    public class VatReport : PropertyChangedNotification
    {
        /// <summary>
        /// bill_no is text here, unlike the long bill_no of the other report rows.
        /// </summary>
        public string bill_no { get { return GetValue(() => bill_no); } set { SetValue(() => bill_no, value); } }
        public DateTime bill_dt { get { return GetValue(() => bill_dt); } set { SetValue(() => bill_dt, value); } }
        public decimal? vat_per { get { return GetValue(() => vat_per); } set { SetValue(() => vat_per, value); } }
        public decimal? vat_amt { get { return GetValue(() => vat_amt); } set { SetValue(() => vat_amt, value); } }
        public decimal? amount { get { return GetValue(() => amount); } set { SetValue(() => amount, value); } }
        public decimal discount { get { return GetValue(() => discount); } set { SetValue(() => discount, value); } }
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        public string party { get { return GetValue(() => party); } set { SetValue(() => party, value); } }
    }
}
