/*
 * One flat row per line of a sales bill, as the bill layout reads it. The item's fields sit beside
 * the bill header, the customer and the company, so every row of one bill repeats the same header,
 * customer and company values. These are plain auto-properties that raise no change notification.
 */
using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// One line of a sales bill with its header, customer and company, as the bill layout reads it.
    /// </summary>
    public class PrintSales_Bill
    {
        /// <summary>
        /// billno is a long and billdt a non-nullable DateTime, unlike the nullable batch and
        /// expiry dates.
        /// </summary>
        public long billno { get; set; }
        public DateTime billdt { get; set; }
        public string ref_no { get; set; }
        public string type { get; set; }
        public string bill_type { get; set; }
        public string item_name { get; set; }
        public string item_code { get; set; }
        public string alias { get; set; }
        public string packing { get; set; }
        public string unit_type { get; set; }
        public string batch_no { get; set; }
        public string brokerge_name { get; set; }
        /// <summary>
        /// inwords is text that is set before printing; this class does not build it.
        /// </summary>
        public string inwords { get; set; }
        public float? unit_decimalpart { get; set; }
        public DateTime? batch_date { get; set; }
        public DateTime? expire_date { get; set; }
        /// <summary>
        /// qty, rate and amount are non-nullable decimals, while qty_free is a nullable long, so a
        /// free quantity holds only whole numbers.
        /// </summary>
        public decimal qty { get; set; }
        public decimal rate { get; set; }
        public decimal amount { get; set; }
        public long? qty_free { get; set; }
        public decimal? discount { get; set; }
        public decimal? tax_amt { get; set; }
        public decimal? tax_per { get; set; }
        public decimal? mrp { get; set; }
        public decimal? total_discount { get; set; }
        public decimal? tax_included_amt { get; set; }
        public bool tax_included { get; set; }
        /// <summary>
        /// due_Date is a non-nullable DateTime, so it always holds some date; enable_dueDate says
        /// whether it applies.
        /// </summary>
        public bool enable_dueDate { get; set; }
        public DateTime due_Date { get; set; }
        /// <summary>
        /// Net amount, the payment split (cash, cheque, card), rounding, other charges and counter
        /// cash are all nullable, so any sum over them has to treat null as zero.
        /// </summary>
        public decimal? net_amount { get; set; }
        public decimal? cash_amt { get; set; }
        public decimal? cheque_amt { get; set; }
        public decimal? creditcard_amt { get; set; }
        public decimal? round_amt { get; set; }
        public decimal? other_charge { get; set; }
        public decimal? counter_cash_received { get; set; }
        public decimal? counter_cash_returned { get; set; }
        public decimal? balance { get; set; }
        public string cust_code { get; set; }
        public string cust_name { get; set; }
        public string cust_add1 { get; set; }
        public string cust_add2 { get; set; }
        public string cust_city { get; set; }
        public string cust_state { get; set; }
        public string cust_country { get; set; }
        public string cust_Phone { get; set; }
        public string cust_Email { get; set; }
        public string balance_Type { get; set; }
        /// <summary>
        /// These are four groups of five extra text fields: fld, header_fld, item_fld and
        /// company_fld. This class gives them no labels.
        /// </summary>
        public string fld1 { get; set; }
        public string fld2 { get; set; }
        public string fld3 { get; set; }
        public string fld4 { get; set; }
        public string fld5 { get; set; }
        public string header_fld1 { get; set; }
        public string header_fld2 { get; set; }
        public string header_fld3 { get; set; }
        public string header_fld4 { get; set; }
        public string header_fld5 { get; set; }
        public string item_fld1 { get; set; }
        public string item_fld2 { get; set; }
        public string item_fld3 { get; set; }
        public string item_fld4 { get; set; }
        public string item_fld5 { get; set; }
        public string company_fld1 { get; set; }
        public string company_fld2 { get; set; }
        public string company_fld3 { get; set; }
        public string company_fld4 { get; set; }
        public string company_fld5 { get; set; }
        public string company_name { get; set; }
        public string company_add1 { get; set; }
        public string company_add2 { get; set; }
        public string company_add3 { get; set; }
        public string company_Phone { get; set; }
        public string company_Email { get; set; }
        /// <summary>
        /// company_logo holds the logo's raw bytes for the layout to draw.
        /// </summary>
        public byte[] company_logo { get; set; }
        public string company_pano { get; set; }
        public string company_it_no { get; set; }
        public string company_tin_no { get; set; }
        public string Properator { get; set; }
        public string Payment_Type { get; set; }
        public string Summary_note { get; set; }
        /// <summary>
        /// Amount_Paid and Due_amount are non-nullable, unlike balance and net_amount above.
        /// </summary>
        public decimal Amount_Paid { get; set; }
        public decimal Due_amount { get; set; }
    }
}
