/*
 * Loads account heads, head groups and brokers from the database once, then builds report
 * collections on request: ledger transactions or balances per head, VAT rows, brokerage totals or
 * per-bill brokerage, and bill-wise balances. Each report method resets its collection and fills
 * it from GalneVexFunc calls or Dapper queries over the shared DBHelper connection, then replaces
 * single-letter type codes with localized labels. The ledger and bill-wise methods look heads and
 * groups up in the lists LoadContent fills, and the brokerage report walks BrokerColl, so
 * LoadContent must have run first. The constructor does this outside design mode.
 * IncludeAllZeroLedger and ShowOnlyBalance are read when the ledger method runs, so set them
 * before calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Business.Entities.Entities;
using Common;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using System.Data;
using Common.Utilities;
using System.Data.SQLite;
using Dapper;
using GalaSoft.MvvmLight;
using NLog;
using System.Reflection;
using LocalResources;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Every collection property raises PropertyChanged only when a new list is assigned, so a
    /// method that changes items after assigning must raise the notification itself.
    /// </summary>
    public class GeneralLedgerViewModel : ViewModelBase
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public GeneralLedgerViewModel()
        {
            // In the designer no database load happens, so every collection stays null there.
            if (IsInDesignMode) return;

            LoadContent();
        }

        List<Heads> _HeadsCollColl;
        /// <summary>
        /// Every head id passed to the ledger method, and every party id returned for bill-wise
        /// balances, is expected to be in this list, because those lookups use the first match
        /// directly.
        /// </summary>
        public List<Heads> HeadsColl
        {
            get { return _HeadsCollColl; }
            set
            {
                _HeadsCollColl = value;
                RaisePropertyChanged("HeadsColl");
            }
        }

        List<Heads_groups> _GroupColl;
        /// <summary>
        /// Only the balance-only ledger path reads this list, to fill the group name by Group_Id.
        /// </summary>
        public List<Heads_groups> GroupColl
        {
            get { return _GroupColl; }
            set
            {
                _GroupColl = value;
                RaisePropertyChanged("GroupColl");
            }
        }

        List<General_Ledger> _TransactionsColl;
        public List<General_Ledger> TransactionsColl
        {
            get { return _TransactionsColl; }
            set
            {
                _TransactionsColl = value;
                RaisePropertyChanged("TransactionsColl");
            }
        }


        private bool _IncludeAllZeroLedger;
        /// <summary>
        /// When false, rows with nothing in them are dropped: in transaction mode only a list of at
        /// most one row is filtered, and in balance mode a head is skipped unless credit plus debit
        /// plus balance is above zero.
        /// </summary>
        public bool IncludeAllZeroLedger
        {
            get { return _IncludeAllZeroLedger; }
            set
            {
                _IncludeAllZeroLedger = value;
                RaisePropertyChanged("IncludeAllZeroLedger");
            }
        }

        private bool _ShowOnlyBalance;
        /// <summary>
        /// Chooses between one balance row per head (true) and the full transaction list per head
        /// (false).
        /// </summary>
        public bool ShowOnlyBalance
        {
            get { return _ShowOnlyBalance; }
            set
            {
                _ShowOnlyBalance = value;
                RaisePropertyChanged("ShowOnlyBalance");
            }
        }


        List<VatReport> _VarReportColl;
        /// <summary>
        /// The rows' type codes are overwritten in place with display labels after loading.
        /// </summary>
        public List<VatReport> VarReportColl
        {
            get { return _VarReportColl; }
            set
            {
                _VarReportColl = value;
                RaisePropertyChanged("VarReportColl");
            }
        }

        List<VatReport> _VarReportBindingColl;
        public List<VatReport> VarReportBindingColl
        {
            get { return _VarReportBindingColl; }
            set
            {
                _VarReportBindingColl = value;
                RaisePropertyChanged("VarReportBindingColl");
            }
        }

        List<Brokerage> _BrokerColl;
        public List<Brokerage> BrokerColl
        {
            get { return _BrokerColl; }
            set
            {
                _BrokerColl = value;
                RaisePropertyChanged("BrokerColl");
            }
        }

        private Brokerage _SelectedBrokerage;
        /// <summary>
        /// Assigning null is ignored and the previous broker is kept, so the single-broker detailed
        /// report still has a broker to use.
        /// </summary>
        public Brokerage SelectedBrokerage
        {
            get
            {
                return _SelectedBrokerage;
            }
            set
            {
                if (value != null)
                {
                    _SelectedBrokerage = value;
                    RaisePropertyChanged("SelectedBrokerage");
                }
            }
        }

        List<BrokerageReport> _BrokerageRepoColl;
        /// <summary>
        /// Holds one total row per broker in summary mode, or one row per bill in detailed mode.
        /// </summary>
        public List<BrokerageReport> BrokerageRepoColl
        {
            get { return _BrokerageRepoColl; }
            set
            {
                _BrokerageRepoColl = value;
                RaisePropertyChanged("BrokerageRepoColl");
            }
        }

        List<Invoice_BillWise_payment> _BillWise_PaymentColl;
        public List<Invoice_BillWise_payment> BillWise_PaymentColl
        {
            get { return _BillWise_PaymentColl; }
            set
            {
                _BillWise_PaymentColl = value;
                RaisePropertyChanged("BillWise_PaymentColl");
            }
        }

        /// <summary>
        /// Heads and groups load in database order, while brokers are sorted by name, so brokerage
        /// summary rows come out in name order.
        /// </summary>
        public void LoadContent()
        {
            HeadsColl = DBHelper.Instance.DbConnection.GetList<Heads>().ToList();

            GroupColl = DBHelper.Instance.DbConnection.GetList<Heads_groups>().ToList();

            BrokerColl = Dapper.SimpleCRUD
                            .GetList<Brokerage>(DBHelper.Instance.DbConnection)
                            .OrderBy(s => s.name).ToList();
        }

        #region General Ledger
        /// <summary>
        /// Clears TransactionsColl, then appends each head's rows in the order the ids are
        /// enumerated; the two ShowOnlyBalance branches exclude each other, so each head adds
        /// either its transactions or one balance row.
        /// </summary>
        public void GetAllLedgersDetails(IEnumerable<long> heads, DateTime fromDate, DateTime toDate)
        {
            TransactionsColl = new List<General_Ledger>();

            foreach (var head in heads)
            {
                if (!ShowOnlyBalance)
                {
                    // The head object is found by id; the date range is passed through to the
                    // transaction query.
                    var lstTransactions = GalneVexFunc.getLedgerTransactions(HeadsColl.Where(s => s.Id == head).FirstOrDefault(), fromDate, toDate);

                    if (lstTransactions != null && lstTransactions.Count > 0)
                    {
                        // Purchase (IP) and purchase-return (IR) rows get a generated particular
                        // only when the group id is one of the configured values. The
                        // party name falls back to an empty string when the head id is not in
                        // HeadsColl.
                        lstTransactions.Where(s => s.vratype == "IP" && Library.Utility.Instance.LedgerExtractonFromTransactions.Any(val => s.Group_Id.Value.ToString() == val)).ForEach(s =>
                        {
                            s.particular = "P. Inv No. " + s.vrano + ", Party: " + HeadsColl.Where(hds => hds.Id == s.Head_Id).Select(sl => sl.head).DefaultIfEmpty("").First();
                        });

                        lstTransactions.Where(s => s.vratype == "IR" && Library.Utility.Instance.LedgerExtractonFromTransactions.Any(val => s.Group_Id.Value.ToString() == val)).ForEach(s =>
                        {
                            s.particular = "P. R. Inv No. " + s.vrano + ", Party: " + HeadsColl.Where(hds => hds.Id == s.Head_Id).Select(sl => sl.head).DefaultIfEmpty("").First();
                        });

                        // Unlike the purchase rows above, which are always overwritten, sales rows
                        // keep any particular they already have; an empty one becomes the label
                        // plus the voucher number, for example label followed by " 42" for vrano
                        // 42.
                        lstTransactions.Where(s => s.vratype == "S" && (s.particular == null || s.particular.Length == 0)).ForEach(s =>
                        {
                            s.particular = LabelResources.Sales_Bill_No + " " + s.vrano;
                        });

                        lstTransactions.Where(s => s.vratype == "C" && (s.particular == null || s.particular.Length == 0)).ForEach(s =>
                        {
                            s.particular = LabelResources.Sales_Return + " " + s.vrano;
                        });

                        if (!IncludeAllZeroLedger)
                        {
                            // A lone row whose debit, credit and balance are all zero is removed;
                            // lists of two or more rows are kept whole even if some rows are zero.
                            if (lstTransactions.Count <= 1)
                            {
                                lstTransactions = lstTransactions.Where(s => s.debit != 0 || s.credit != 0 || s.balance != 0).ToList();
                            }
                        }

                        TransactionsColl.AddRange(lstTransactions);
                    }
                }

                if (ShowOnlyBalance)
                {
                    var objHead = HeadsColl.Where(s => s.Id == head).FirstOrDefault();

                    // A single summary row comes back for the head with no date range, and the
                    // head and group details are copied onto it below.
                    var lstTransactions = GalneVexFunc.getLedgerBalance(objHead);

                    lstTransactions.Head = objHead.head;
                    lstTransactions.Head_Id = objHead.Id;
                    lstTransactions.Group_Id = objHead.Group_Id;
                    lstTransactions.Group_Name = GroupColl.Where(s => s.Id == objHead.Group_Id).FirstOrDefault().Group_Name;

                    if (!IncludeAllZeroLedger)
                    {
                        // The sum is checked, not each field: credit 100, debit 0, balance -100
                        // add up to 0, so that head is skipped.
                        if (!((lstTransactions.credit + lstTransactions.debit + lstTransactions.balance) > 0))
                        {
                            continue;
                        }
                    }

                    TransactionsColl.Add(lstTransactions);
                }
            }
        }
        #endregion


        #region Value Added Tax
        /// <summary>
        /// Fetches the rows for the range and maps codes O, P, R, S and C to their labels; a code
        /// outside these stays as it is.
        /// </summary>
        public void GetAllVatDetails(DateTime fromDate, DateTime toDate)
        {
            VarReportColl = GalneVexFunc.getVatReports(fromDate, toDate);

            VarReportColl.Where(s => s.type == "O").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.OB;
            });

            VarReportColl.Where(s => s.type == "P").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Purchase;
            });

            VarReportColl.Where(s => s.type == "R").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Purchase_Return;
            });

            VarReportColl.Where(s => s.type == "S").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Sales;
            });

            VarReportColl.Where(s => s.type == "C").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Sales_Return;
            });

            // The list was assigned before its items were relabelled, so this second notification
            // makes bindings show the labels.
            RaisePropertyChanged("VarReportColl");
        }
        #endregion

        #region Brokerage Report
        /// <summary>
        /// type is placed as a condition inside parentheses in each query's WHERE clause through
        /// string.Format, so it must be a valid SQL condition; the other values are bound as
        /// parameters. isDetailed chooses per-bill rows over per-broker totals, and All chooses
        /// every broker over SelectedBrokerage alone.
        /// </summary>
        public void GetAllBrokerageReports(DateTime fromDate, DateTime toDate, string type, bool isDetailed, bool All)
        {
            BrokerageRepoColl = new List<BrokerageReport>();

            if (!isDetailed)
            {
                foreach (Brokerage objBrokerage in BrokerColl)
                {
                    BrokerageReport objBrokerageRepo = new BrokerageReport();

                    // The default setting's rate and type apply to every broker; only when that
                    // rate is missing or not positive does each broker's own value and Type_Id
                    // take over, with null read as 0.
                    decimal rate = Library.Utility.Instance.DefaultSettings.brokerage_rate ?? 0;
                    int rateType = Library.Utility.Instance.DefaultSettings.brokerage_rate_type;

                    if (rate <= 0)
                    {
                        rate = objBrokerage.value ?? 0;

                        rateType = objBrokerage.Type_Id ?? 0;
                    }

                    objBrokerageRepo.TotalAmount = 0;
                    objBrokerageRepo.name = objBrokerage.name;
                    objBrokerageRepo.phone = objBrokerage.phone;
                    objBrokerageRepo.email = objBrokerage.email;

                    // Counts and totals only bills without a recorded brokerage amount; the inner
                    // query groups by type and bill number, so each bill's net amount is counted
                    // once however many invoice lines it has, while its line quantities are
                    // summed.
                    var objRecord = DBHelper.Instance.DbConnection.Query(string.Format(@" select count(*) as total_sales, ifnull(sum(net_amount),0) as totalAmount, ifnull(sum(qty),0) as qty from (select sh.net_amount, sum(si.qty) as qty from Sales_header sh inner join sales_Invoice si on sh.bill_no=si.bill_no and sh.bill_dt=si.bill_dt and sh.type=si.type where brokerage_Id=@brokerageId and date(sh.bill_dt)>=date(@fromDate) and date(sh.bill_dt)<=date(@toDate) and ({0}) and ifnull(brokerage_amt,0)=0 group by sh.type, sh.bill_no) ", type), new { brokerageId = objBrokerage.Id, fromDate = fromDate.Date.ConvertToDbStringDateOnly(), toDate = toDate.Date.ConvertToDbStringDateOnly() }).FirstOrDefault();

                    // Sums the recorded brokerage of the remaining bills, those with an amount
                    // above zero, so the two queries split the bills between them.
                    var objRecordBasedOnRecordBrokerage = DBHelper.Instance.DbConnection.Query(string.Format(@" select ifnull(sum(brokerage_amt),0) as brokerageTotalAmount from Sales_header sh where brokerage_Id=@brokerageId and date(sh.bill_dt)>=date(@fromDate) and date(sh.bill_dt)<=date(@toDate) and ({0}) and ifnull(brokerage_amt,0)>0 ", type), new { brokerageId = objBrokerage.Id, fromDate = fromDate.Date.ConvertToDbStringDateOnly(), toDate = toDate.Date.ConvertToDbStringDateOnly() }).FirstOrDefault();

                    // A fixed amount per bill: rate 5 across 12 bills gives 60.
                    if (rateType == (int)Utility.BrokerageType.amount)
                    {
                        objBrokerageRepo.TotalAmount = objRecord.total_sales == null ? (rate * 0) : (rate * objRecord.total_sales);


                        objBrokerageRepo.brokerage_amt = rate;
                        objBrokerageRepo.TypeDetails = LabelResources.Count;
                    }

                    if (rateType == (int)Utility.BrokerageType.percentage)
                    {
                        // A percentage of net sales rounded to the company's currency decimals:
                        // 2500 at rate 2 gives 50.
                        objBrokerageRepo.TotalAmount = objRecord.totalAmount == null ? 0 : Math.Round((Convert.ToDecimal(objRecord.totalAmount) / 100) * rate, Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace);


                        objBrokerageRepo.brokerage_amt = rate;
                        objBrokerageRepo.TypeDetails = LabelResources.Percentage;
                    }

                    if (rateType == (int)Utility.BrokerageType.qty)
                    {
                        // A rate per unit sold: rate 0.5 on 40 units gives 20.
                        objBrokerageRepo.TotalAmount = objRecord.qty == null ? 0 : (rate * Convert.ToDecimal(objRecord.qty));


                        objBrokerageRepo.brokerage_amt = rate;
                        objBrokerageRepo.TypeDetails = LabelResources.Qty;
                    }

                    // Recorded brokerage is added unchanged on top of the rate-based figure, and a
                    // rate type matching none of the three cases leaves only this amount in the
                    // total.
                    if (objRecordBasedOnRecordBrokerage.brokerageTotalAmount != null && objRecordBasedOnRecordBrokerage.brokerageTotalAmount > 0)
                    {
                        objBrokerageRepo.TotalAmount += Convert.ToDecimal(objRecordBasedOnRecordBrokerage.brokerageTotalAmount);
                    }

                    BrokerageRepoColl.Add(objBrokerageRepo);
                }
            }
            else
            {
                if (All)
                {
                    foreach (Brokerage cn in BrokerColl)
                    {
                        getBrokerDetailedReport(cn, fromDate, toDate, type);
                    }
                }
                else
                {
                    // Only the selected broker is reported here, so SelectedBrokerage must be set
                    // before a detailed single-broker call.
                    getBrokerDetailedReport(SelectedBrokerage, fromDate, toDate, type);
                }
            }
        }

        /// <summary>
        /// Appends this broker's per-bill rows to BrokerageRepoColl without clearing it, so the
        /// caller resets the list first; the rate and type are chosen as in the summary path.
        /// </summary>
        private void getBrokerDetailedReport(Brokerage objBrokerage, DateTime fromDate, DateTime toDate, string type)
        {
            decimal rate = Library.Utility.Instance.DefaultSettings.brokerage_rate ?? 0;
            int rateType = Library.Utility.Instance.DefaultSettings.brokerage_rate_type;

            if (rate <= 0)
            {
                rate = objBrokerage.value ?? 0;

                rateType = objBrokerage.Type_Id ?? 0;
            }

            // Rows are grouped per type, broker and bill number, and ordered that way. Each result
            // row is therefore one bill: its net amount and brokerage from the header, its line
            // quantities summed, all as reals so that whole and fractional bills map alike.
            List<BrokerageReport> lst = DBHelper.Instance.DbConnection.Query<BrokerageReport>(string.Format(@" select sh.bill_no, date(sh.bill_dt) as bill_dt, sh.type, cast(ifnull(sh.net_amount,0) as real) as net_amount, cast(ifnull(sum(si.qty),0) as real) as qty , cast(ifnull(sh.brokerage_amt,0) as real) as brokerage_amt from Sales_header sh inner join sales_Invoice si on sh.bill_no=si.bill_no and sh.bill_dt=si.bill_dt and sh.type=si.type where brokerage_Id=@brokerageId and date(sh.bill_dt)>=date(@fromDate) and date(sh.bill_dt)<=date(@toDate) and ({0}) group by sh.type, sh.brokerage_Id, sh.bill_no order by sh.type, sh.brokerage_Id, sh.bill_no ", type), new { brokerageId = objBrokerage.Id, fromDate = fromDate.Date.ConvertToDbStringDateOnly(), toDate = toDate.Date.ConvertToDbStringDateOnly() }).ToList();

            foreach (var o in lst)
            {
                o.name = objBrokerage.name;
                o.phone = objBrokerage.phone;
                o.email = objBrokerage.email;

                // The total starts as the bill's recorded brokerage; only a bill with no recorded
                // amount gets a total worked out from the rate.
                o.TotalAmount = o.brokerage_amt;

                if ((o.brokerage_amt ?? 0) == 0)
                {
                    if (rateType == (int)Utility.BrokerageType.amount)
                    {
                        o.TotalAmount = rate;
                        o.brokerage_amt = rate;
                        o.TypeDetails = LabelResources.Count;
                    }

                    if (rateType == (int)Utility.BrokerageType.percentage)
                    {
                        // For example, a net amount of 1200 at rate 1.5 gives 18, rounded to the
                        // currency decimals.
                        o.TotalAmount = Math.Round(((o.net_amount ?? 0) / 100) * rate, Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace);
                        o.brokerage_amt = rate;
                        o.TypeDetails = LabelResources.Percentage;
                    }

                    if (rateType == (int)Utility.BrokerageType.qty)
                    {
                        // The bill's summed line quantity times the rate, without rounding.
                        o.TotalAmount = rate * o.qty;
                        o.brokerage_amt = rate;
                        o.TypeDetails = LabelResources.Qty;
                    }
                }
                else
                {
                    // A bill with a recorded amount keeps it as TotalAmount, while brokerage_amt
                    // is overwritten with the configured rate and the type label is set, so that
                    // column shows the rate rather than what was recorded.
                    if (rateType == (int)Utility.BrokerageType.amount)
                    {
                        o.brokerage_amt = rate;
                        o.TypeDetails = LabelResources.Count;
                    }

                    if (rateType == (int)Utility.BrokerageType.percentage)
                    {
                        o.brokerage_amt = rate;
                        o.TypeDetails = LabelResources.Percentage;
                    }

                    if (rateType == (int)Utility.BrokerageType.qty)
                    {
                        o.brokerage_amt = rate;
                        o.TypeDetails = LabelResources.Qty;
                    }
                }
            }

            if (lst != null && lst.Count > 0)
            {
                // Type codes S and C become labels; other codes are left unchanged.
                lst.Where(s => s.type == "S").ToList().ForEach(s =>
                {
                    s.type = LabelResources.Sales;
                });

                lst.Where(s => s.type == "C").ToList().ForEach(s =>
                {
                    s.type = LabelResources.Sales_Return;
                });

                BrokerageRepoColl.AddRange(lst);
            }
        }
        #endregion



        #region Bill-Wise Balance For Sales/Purchase/Sales-Return/Purchase-Return
        /// <summary>
        /// Clears BillWise_PaymentColl, then for each head fetches its bills for TranType, with
        /// additionalWhareClause passed through, and keeps bills dated from fromDate to toDate
        /// inclusive, comparing dates only, so the time of day is ignored.
        /// </summary>
        public void GetAllBillBalance(DateTime fromDate, DateTime toDate, List<Heads> objHeads, string TranType, string additionalWhareClause)
        {
            BillWise_PaymentColl = new List<Invoice_BillWise_payment>();

            foreach (Heads objHead in objHeads)
            {
                List<Invoice_BillWise_payment> lst = GalneVexFunc.getCustomerTranBalance(objHead, TranType, additionalWhareClause).ToList();

                if (lst.Count > 0)
                {
                    if (lst.Where(s => s.bill_dt.Date.CompareTo(fromDate.Date) >= 0 && s.bill_dt.Date.CompareTo(toDate.Date) <= 0).Count() > 0)
                    {
                        BillWise_PaymentColl.AddRange(lst.Where(s => s.bill_dt.Date.CompareTo(fromDate.Date) >= 0 && s.bill_dt.Date.CompareTo(toDate.Date) <= 0).ToList());
                    }
                }
            }

            BillWise_PaymentColl.Where(s => s.bill_type == "S").ToList().ForEach(s =>
            {
                s.bill_type = LocalResources.LabelResources.Sales;
            });

            BillWise_PaymentColl.Where(s => s.bill_type == "C").ToList().ForEach(s =>
            {
                s.bill_type = LocalResources.LabelResources.Sales_Return;
            });

            BillWise_PaymentColl.ForEach(s =>
            {
                // The party name comes from the head's name field, not its head field used by the
                // ledger, and paid is amount minus balance with null read as 0: amount 1000 and
                // balance 250 give 750.
                s.party_name = HeadsColl.Where(fnd => fnd.Id == s.party_id).FirstOrDefault().name;
                s.paid = (s.amount ?? 0) - (s.balance ?? 0);
            });

            // The collection was assigned while still empty and filled afterwards, so bindings are
            // notified again here.
            RaisePropertyChanged("BillWise_PaymentColl");
        }
        #endregion
    }



}
