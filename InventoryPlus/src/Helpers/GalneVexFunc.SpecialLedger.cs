/*
 * Builds a ledger extract for one head between two dates from the SQLInvoiceSplTransaction query.
 * When fromDate is not the financial year start, it calls itself for the year start up to the day
 * before fromDate and folds those rows into one opening row placed ahead of the period rows. All
 * rows then have voucher types renamed and debit and credit sides rewritten by type and by whether
 * the head is in group 11.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using Business.Entities.Entities;
using InventoryPlus.DataSet;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using Common.Utilities;
using Dapper;

namespace InventoryPlus.Helpers
{
    public partial class GalneVexFunc
    {
        public static List<General_Ledger> getSpecialLedgerExtract(Heads head, DateTime fromDate, DateTime toDate)
        {
            StringBuilder sb = new StringBuilder();
            List<General_Ledger> ledger = new List<General_Ledger>();
            // The comparison is exact, so a fromDate carrying a time of day takes the
            // opening-balance branch.
            if (fromDate.CompareTo(Library.Utility.Instance.FyearStart) == 0)
            {

                sb.AppendLine(string.Format(SQLHelper.SQLInvoiceSplTransaction, head.Id, fromDate.ConvertToDbStringDateOnly(), toDate.ConvertToDbStringDateOnly()));
                // Each row's credit and debit go through Convert.ToDecimal and its date through
                // Convert.ToDateTime; the other fields are copied as returned.
                ledger = DBHelper.Instance.DbConnection.Query<dynamic>(sb.ToString()).Select<dynamic, General_Ledger>(s => new General_Ledger { credit = Convert.ToDecimal(s.credit), debit = Convert.ToDecimal(s.debit), date = Convert.ToDateTime(s.date), Head_Id = s.Head_Id, vrano = s.vrano, vratype = s.vratype }).ToList();
            }
            else
            {

                // Sums this extract's rows (their sides swapped as below) from year start to the
                // day before fromDate, e.g. fromDate 10th gives the range start to 9th.
                var obrows = getSpecialLedgerExtract(head, Library.Utility.Instance.FyearStart, fromDate.Date.AddDays(-1));
                // This row has no Head_Id, and its type OB keeps it out of the C and IR rules
                // below.
                var obled = new General_Ledger { credit = obrows.Sum(s => s.credit), debit = obrows.Sum(s => s.debit) };
                obled.date = fromDate.Date;
                obled.vratype = "OB";
                sb = new StringBuilder();
                sb.AppendLine(string.Format(SQLHelper.SQLInvoiceSplTransaction, head.Id, fromDate.ConvertToDbStringDateOnly(), toDate.ConvertToDbStringDateOnly()));
                var glist = DBHelper.Instance.DbConnection.Query<dynamic>(sb.ToString()).Select<dynamic, General_Ledger>(s => new General_Ledger { credit = Convert.ToDecimal(s.credit), debit = Convert.ToDecimal(s.debit), date = Convert.ToDateTime(s.date), Head_Id = s.Head_Id, vrano = s.vrano, vratype = s.vratype }).ToList();
                // The opening row is added first so it comes before the period rows.
                ledger.Add(obled);
                if (glist != null && glist.Count > 0)
                {
                    ledger.AddRange(glist);
                }
                glist = null;
            }
            // Renaming runs before the rules below, so former R rows are caught by the IR rule.
            ledger.Where(s => s.vratype == "P").ForEach(s => s.vratype = "IP");
            ledger.Where(s => s.vratype == "R").ForEach(s => s.vratype = "IR");
            List<long> expenseLedgers = DBHelper.Instance.DbConnection.GetList<Heads>(" where Group_Id=11", null, null, null).Select(s => s.Id).ToList();
            // balance serves as a temporary for the swap and is reset to zero, e.g. debit 0,
            // credit 50 becomes debit 50, credit 0.
            ledger.Where(s => s.vratype == "C"&&expenseLedgers.Any(nos=>nos==s.Head_Id)).ForEach(s => { s.balance = s.debit; s.debit = s.credit; s.credit = s.balance; s.balance = default(decimal); });
            // Any existing debit is overwritten, e.g. debit 20, credit 50 becomes debit 50, credit
            // 0.
            ledger.Where(s => s.vratype == "C"&&!expenseLedgers.Any(nos=>nos==s.Head_Id)).ForEach(s => { s.debit = s.credit; s.credit = default(decimal); });
            ledger.Where(s => s.vratype == "IR"&&!expenseLedgers.Any(nos=>nos==s.Head_Id)).ForEach(s => { s.credit = s.debit; s.debit = default(decimal); });
            // Rows with neither side above zero are dropped, including an opening row whose sums
            // are both zero.
            return ledger.Where(s => s.credit > 0 || s.debit > 0).ToList();
        }
    }
}
