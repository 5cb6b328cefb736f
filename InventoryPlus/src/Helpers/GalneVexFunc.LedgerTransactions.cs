/*
 * Builds the ledger rows for one account head between two dates and finishes them with a running
 * balance. When the start date is exactly the financial-year start, opening-balance rows and the
 * period's transactions come from one union query. Otherwise, everything before the start date is
 * first collapsed into a single opening-balance row, and the period's transactions follow it. For
 * groups listed in LedgerExtractonFromTransactions, rows from getSpecialLedgerExtract are merged
 * in and the list is re-sorted by date. All rows are then tagged with the head and a localized
 * transaction type before the balance is run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Business.Entities;
using Business.Entities.Entities;
using Common.Utilities;
using DevExpress.Xpf.NavBar;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.View;
using System.Windows.Controls;
using System.Windows;
using Dapper;
using Common;
using LocalResources;
using DevExpress.Xpf.Grid;
using System.Dynamic;
using System.Linq.Expressions;
using DevExpress.XtraPrinting;
using Entities = Business.Entities.Entities;
using DevExpress.Xpf.Printing;
using CommonServiceLocator;
using System.ComponentModel.Composition;
using DevExpress.XtraReports.UI;
using System.Windows.Threading;

namespace InventoryPlus.Helpers
{
    public partial class GalneVexFunc
    {
        public static List<General_Ledger> getLedgerTransactions(Heads head, DateTime fromDate, DateTime toDate)
        {
            StringBuilder queryBuilder = new StringBuilder();
            List<General_Ledger> transactionList = new List<General_Ledger>();



            // CompareTo is 0 only when both values are equal to the tick, so a start date with a
            // time part goes to the else branch even on the year's first day.
            if (fromDate.CompareTo(Utility.Instance.FyearStart) == 0)
            {
                queryBuilder.AppendLine(String.Format(SQLHelper.SQLTraderTransactionOB, head.Id));
                queryBuilder.AppendLine("   union all ");
                queryBuilder.AppendLine(String.Format(SQLHelper.SQLTraderTransaction, head.Id, fromDate.ConvertToDbStringDateOnly(), toDate.ConvertToDbStringDateOnly()));


                string query = String.Format(queryBuilder.ToString());

                // Rows are read as dynamic and converted field by field, so the column types the
                // queries return are coerced to the General_Ledger property types.
                transactionList = DBHelper.Instance.DbConnection.Query<dynamic>(queryBuilder.ToString()).Select(s => new General_Ledger()
                {
                    particular = s.particular,
                    credit = Convert.ToDecimal(s.credit),
                    debit = Convert.ToDecimal(s.debit),
                    date = Convert.ToDateTime(s.date),
                    Head_Id = Convert.ToInt64(s.Head_Id),
                    vrano = s.vrano,
                    vratype = s.vratype,
                })
                .ToList();

                // Group_Id is matched by its string form against the configured list.
                if (Utility.Instance.LedgerExtractonFromTransactions.Contains(head.Group_Id.ToString()))
                {
                    var specialTransaction = getSpecialLedgerExtract(head, fromDate, toDate);

                    if (specialTransaction != null && specialTransaction.Count > 0)
                    {
                        transactionList.AddRange(specialTransaction);
                    }

                    // Special rows are appended after the query rows, so sorting by date is what
                    // interleaves them.
                    transactionList = transactionList.OrderBy(s => s.date).ToList();
                }


                if (head != null)
                {
                    transactionList.ForEach(s =>
                    {
                        s.Head = head.name;
                        s.Group_Id = head.Group_Id;
                        s.credit = s.credit ?? 0;
                        s.debit = s.debit ?? 0;

                    });
                }



            }
            else
            {
                queryBuilder.AppendLine(" select sum(credit) as credit, sum(debit) as debit, 'OB' as particular from ( ");
                queryBuilder.AppendLine(String.Format(SQLHelper.SQLTraderTransactionOB, head.Id));
                queryBuilder.AppendLine("   union all ");
                // The prior-period range ends the day before fromDate, so no row is counted both
                // here and in the period query. For example, if fromDate is the tenth day of the
                // year, this range covers days one to nine.
                queryBuilder.AppendLine(String.Format(SQLHelper.SQLTraderTransaction, head.Id, Utility.Instance.FyearStart.ConvertToDbStringDateOnly(), fromDate.Date.AddDays(-1).ConvertToDbStringDateOnly()));

                queryBuilder.AppendLine("  ) ");

                string query = String.Format(queryBuilder.ToString());
                // The single aggregate row maps straight to General_Ledger by column name (credit,
                // debit, particular), and its date and head are set by hand below.
                General_Ledger transactionOB = DBHelper.Instance.DbConnection.Query<General_Ledger>(queryBuilder.ToString()).FirstOrDefault();

                // Dating the opening row at the period start keeps it inside the range and ahead
                // of later rows after sorting.
                transactionOB.date = fromDate.Date;
                transactionOB.Head_Id = head.Id;


                queryBuilder = new StringBuilder();
                queryBuilder.AppendLine(String.Format(SQLHelper.SQLTraderTransaction, head.Id, fromDate.ConvertToDbStringDateOnly(), toDate.ConvertToDbStringDateOnly()));

                var mainTransactionList = DBHelper.Instance.DbConnection.Query<dynamic>(queryBuilder.ToString()).Select(s => new General_Ledger()
                {
                    particular = s.particular,
                    credit = Convert.ToDecimal(s.credit),
                    debit = Convert.ToDecimal(s.debit),
                    date = Convert.ToDateTime(s.date),
                    Head_Id = s.Head_Id,
                    vrano = s.vrano,
                    vratype = s.vratype,
                })
                .ToList();

                transactionList.Add(transactionOB);

                if (mainTransactionList != null && mainTransactionList.Count > 0)
                {
                    transactionList.AddRange(mainTransactionList);
                }

                mainTransactionList = null;


                if (Utility.Instance.LedgerExtractonFromTransactions.Contains(head.Group_Id.ToString()))
                {
                    var specialTransaction = getSpecialLedgerExtract(head, fromDate, toDate);

                    if (specialTransaction != null && specialTransaction.Count > 0)
                    {
                        // A special row of type "OB" is folded into the opening row rather than
                        // listed separately, so only one opening balance remains.
                        General_Ledger obExtract = specialTransaction.Where(s => s.vratype == "OB").FirstOrDefault();

                        if (obExtract != null)
                        {
                            transactionList[0].credit += obExtract.credit;
                            transactionList[0].debit += obExtract.debit;
                            specialTransaction.Remove(obExtract);
                        }

                        transactionList.AddRange(specialTransaction);
                    }

                    specialTransaction = null;

                    // OrderBy is a stable sort, so the opening row, which is dated at the period
                    // start, stays ahead of other rows on that same date.
                    transactionList = transactionList.OrderBy(s => s.date).ToList();


                }

            }

            // This block runs for both branches and sets Head from head.head, replacing any value
            // set earlier.
            if (head != null)
            {
                transactionList.ForEach(s =>
                {
                    s.Head = head.head;
                    s.Group_Id = head.Group_Id;
                    // Null amounts become zero here, before the running balance is computed.
                    s.credit = s.credit ?? 0;
                    s.debit = s.debit ?? 0;

                });

                // Each voucher-type code maps to a localized label. Rows with any other code keep
                // whatever transactionType they already had.
                transactionList.Where(s => s.vratype == "IP").ForEach(s =>
                {
                    s.transactionType = LabelResources.Purchase;
                });

                transactionList.Where(s => s.vratype == "IR").ForEach(s =>
                {
                    s.transactionType = LabelResources.Purchase_Return;
                });

                transactionList.Where(s => s.vratype == "S").ForEach(s =>
                {
                    s.transactionType = LabelResources.Sales;
                });

                transactionList.Where(s => s.vratype == "C").ForEach(s =>
                {
                    s.transactionType = LabelResources.Sales_Return;
                });

                transactionList.Where(s => s.vratype == "P").ForEach(s =>
                {
                    s.transactionType = LabelResources.Payment;
                });

                transactionList.Where(s => s.vratype == "R").ForEach(s =>
                {
                    s.transactionType = LabelResources.Receipt;
                });

                transactionList.Where(s => s.vratype == "J").ForEach(s =>
                {
                    s.transactionType = LabelResources.Journal;
                });

                // This runs after the voucher-type mapping, so the opening row's label takes
                // priority, and its particular is replaced with the localized text.
                transactionList.Where(s => s.particular == "OB").ForEach(s =>
                {
                    s.transactionType = LabelResources.OB;
                    s.particular = LabelResources.Opening_Balance;
                });
            }

            // Heads in the cash-account group use a separate running-balance routine; all other
            // heads use GetRunningBalance.
            if (head.Group_Id == Utility.Instance.CashAccount)
            {
                transactionList = Utility.Instance.GetRunningBalanceCash(transactionList);
            }
            else
            {
                transactionList = Utility.Instance.GetRunningBalance(transactionList);
            }

            return transactionList;
        }
    }
}
