/*
 * Builds a VAT report for a date range by loading every VAT rate, putting them into the report SQL
 * template with the two dates, and mapping each returned row into a VatReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InventoryPlus.DataSet;
using Common.Utilities;
using Dapper;
using Business.Entities;
using System.Data;

namespace InventoryPlus.Helpers
{
    public partial class GalneVexFunc
    {
        /// <summary>
        /// Only the date part of fromDate and toDate reaches the query; any time of day is dropped.
        /// </summary>
        public static List<VatReport> getVatReports(DateTime fromDate,DateTime toDate)
        {
            // Every rate from SQLVatPer is joined in the US culture into one comma-separated
            // string, e.g. 5 and 12.5 give "5,12.5" in any language; null rates join as null.
            var vat_cat = string.Join(",", DBHelper.Instance.DbConnection.Query<Nullable<decimal>>(SQLHelper.SQLVatPer).Select(s => s.ToStringUSCulture()).ToList());
            // The rate list fills placeholder {0}, fromDate fills {1} and toDate fills {2}.
            var q = string.Format(SQLHelper.SQLVatReport, vat_cat,fromDate.ConvertToDbStringDateOnly(),toDate.ConvertToDbStringDateOnly());
            var dt = DBHelper.Instance.DbConnection.Query(q).
            Select(s => new VatReport()
            {
                bill_no=s.bill_no,
                bill_dt = Convert.ToDateTime(s.bill_dt),
                vat_per = Convert.ToDecimal(s.vat_per),
                vat_amt = Convert.ToDecimal(s.vat_amt),
                amount = Convert.ToDecimal(s.amount),
                discount= Convert.ToDecimal(s.discount),
                type =s.type,
                party =s.party
            }).ToList();
            // The list is empty when the query returns no rows.
            return dt;
        }
    }
}
