/*
 * One row per bill for the invoice summary report. It puts the party's name, phone and email
 * beside the bill's number, date and net amount.
 */
using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// One bill of the invoice summary report with its party.
    /// </summary>
    public class InvoiceSummaryReport
    {
        public string inv_no { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string fld1 { get; set; }
        public string fld2 { get; set; }
        public string fld3 { get; set; }
        public string fld4 { get; set; }
        public string fld5 { get; set; }
        public long bill_no { get; set; }
        public DateTime? bill_dt { get; set; }
        /// <summary>
        /// Head_Id and net_amount are nullable, so a row can carry no party id or no amount.
        /// </summary>
        public long? Head_Id { get; set; }
        public decimal? net_amount { get; set; }
    }
}
