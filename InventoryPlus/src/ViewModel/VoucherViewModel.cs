/*
 * Loads, edits, saves, deletes and prints cash and bank receipt ("R"), payment ("P") and journal
 * ("J") vouchers stored as cashbook ledger rows. For parties kept bill by bill, it also stores
 * bill-wise settlement rows. onLoad prepares an empty header and the next number from the defaults
 * table. loadVoucher fills Voucher or Adjustment from stored rows and, for R and P, lifts the cash
 * or bank balancing line into Header. Save rebuilds that balancing line and rewrites every row in
 * one transaction. All methods share Header, Voucher, Adjustment and the two head lists, so onLoad
 * (or at least loadAccounts) must run before loadVoucher, Save or Print look heads up.
 */
using Business.Entities;
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using GalaSoft.MvvmLight;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.Views;
using InventoryPlus.Views.Reports;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Holds one voucher at a time and works on Voucher for types R and P or on Adjustment for type
    /// J. For any other type letter, AddNewVourcher and Save do nothing.
    /// </summary>
    public class VoucherViewModel : ViewModelBase
    {
        /// <summary>
        /// Every public method logs Debug at start and end. Save also logs the exception message
        /// before rolling back and rethrowing.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Initializes a new instance of the VoucherViewModel class.
        /// </summary>
        public VoucherViewModel()
        {
            if (IsInDesignMode)
            {
            }
        }

        #region Properties
        /// <summary>
        /// The first row of the defaults table, set by onLoad. It supplies the number shown for a
        /// new voucher and the vraprintpreview switch that Print reads, so Print depends on onLoad
        /// having run.
        /// </summary>
        public defaults DefaultSettings { get; set; }

        private Heads _SelectedCustomer;
        /// <summary>
        /// Set by getCustomer while loadVoucher walks the bill-wise party lines, so it ends up
        /// holding the last such party read.
        /// </summary>
        public Heads SelectedCustomer
        {
            get { return _SelectedCustomer; }
            set
            {
                _SelectedCustomer = value;
                RaisePropertyChanged("SelectedCustomer");
            }
        }

        private ObservableCollection<Heads> _HeadsColl;
        /// <summary>
        /// All heads sorted by name. Head names for narrations and printing, and the Balance_bybill
        /// flag, are looked up here by Id.
        /// </summary>
        public ObservableCollection<Heads> HeadsColl
        {
            get { return _HeadsColl; }
            set
            {
                _HeadsColl = value;
                RaisePropertyChanged("HeadsColl");
            }
        }
        
        private ObservableCollection<Heads> _HeadsBy;
        /// <summary>
        /// The heads whose group is the bank or the cash group. Only these can be the balancing
        /// side of a receipt or payment.
        /// </summary>
        public ObservableCollection<Heads> HeadsBy
        {
            get { return _HeadsBy; }
            set
            {
                _HeadsBy = value;
                RaisePropertyChanged("HeadsBy");
            }
        }

        private ObservableCollection<General_Ledger> _Vourcher;
        /// <summary>
        /// The party lines of a receipt or payment. While on screen the amount lives in balance;
        /// Save moves it into credit for R or debit for P.
        /// </summary>
        public ObservableCollection<General_Ledger> Voucher
        {
            get { return _Vourcher; }
            set
            {
                _Vourcher = value;
                RaisePropertyChanged("Voucher");
            }
        }

        private ObservableCollection<General_Ledger> _Adjustment;
        /// <summary>
        /// Journal lines, which keep their own debit and credit exactly as entered; no balancing
        /// line is derived for them.
        /// </summary>
        public ObservableCollection<General_Ledger> Adjustment
        {
            get { return _Adjustment; }
            set
            {
                _Adjustment = value;
                RaisePropertyChanged("Adjustment");
            }
        }

        private cashbook _Header;
        /// <summary>
        /// Not saved as a row of its own. Save copies its number, date and narration onto each
        /// line, and its Head_Id becomes the head of the balancing line.
        /// </summary>
        public cashbook Header
        {
            get { return _Header; }
            set
            {
                _Header = value;
                RaisePropertyChanged("Header");
            }
        }

        private int _Errors;
        public int Errors
        {
            get { return _Errors; }
            set
            {
                _Errors = value;
                RaisePropertyChanged("Errors");
            }
        }

        private bool _isDeleteBtnEnable;
        /// <summary>
        /// onLoad clears this and the other three button flags, and only a loadVoucher call that
        /// finds stored rows sets them, so delete and print are offered only for a voucher already
        /// in the database.
        /// </summary>
        public bool isDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set
            {
                _isDeleteBtnEnable = value;
                RaisePropertyChanged("isDeleteBtnEnable");
            }
        }

        private bool _isSaveBtnEnable;
        public bool isSaveBtnEnable
        {
            get { return _isSaveBtnEnable; }
            set
            {
                _isSaveBtnEnable = value;
                RaisePropertyChanged("isSaveBtnEnable");
            }
        }

        private bool _isPrintBtnEnable;
        public bool isPrintBtnEnable
        {
            get { return _isPrintBtnEnable; }
            set
            {
                _isPrintBtnEnable = value;
                RaisePropertyChanged("isPrintBtnEnable");
            }
        }

        private bool _isDeleteVoucherBtnVisible;
        public bool isDeleteVoucherBtnVisible
        {
            get { return _isDeleteVoucherBtnVisible; }
            set
            {
                _isDeleteVoucherBtnVisible = value;
                RaisePropertyChanged("isDeleteVoucherBtnVisible");
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Re-reads all heads from the database on each call. HeadsBy is filtered from the freshly
        /// built HeadsColl, so the two assignments must stay in this order.
        /// </summary>
        public void loadAccounts()
        {
            _logger.Debug("Started");
            HeadsColl = new ObservableCollection<Heads>(DBHelper.Instance.DbConnection.GetList<Heads>().OrderBy(s => s.head).ToList());
            // Group ids come from Utility.Instance; a head in any other group is left out of
            // HeadsBy.
            HeadsBy = new ObservableCollection<Heads>(HeadsColl.Where(s => s.Group_Id == Utility.Instance.BankAccount || s.Group_Id == Utility.Instance.CashAccount));
            RaisePropertyChanged("HeadsColl");
            RaisePropertyChanged("HeadsBy");
            
            _logger.Debug("Completed");
        }

        /// <summary>
        /// Resets the screen to a blank voucher of the given type. The number shown is the counter
        /// as it stands now, e.g. receiptno 42 shows "42". Save reads the counter again for a new
        /// voucher, so the number shown here is only a preview. The three type checks are
        /// independent, and any other letter leaves vrano unset.
        /// </summary>
        public void onLoad(string type)
        {
            _logger.Debug("Started");
            loadAccounts();
            DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
            // Head_Id 0 stands for no cash or bank head chosen yet.
            Header = new cashbook { date = Utility.Instance.LoginDate, Head_Id = 0 };
            Voucher = new ObservableCollection<General_Ledger>();
            Adjustment = new ObservableCollection<General_Ledger>();
            if (type == "R")
            {
                Header.vrano = DefaultSettings.receiptno.ToString();
            }
            if (type == "P")
            {
                Header.vrano = DefaultSettings.paymentno.ToString();
            }
            if (type == "J")
            {
                Header.vrano = DefaultSettings.adjno.ToString();
            }
            
            RaisePropertyChanged("Voucher");
            RaisePropertyChanged("Adjustment");
            RaisePropertyChanged("Header");
            isDeleteVoucherBtnVisible = false;
            isSaveBtnEnable = false;
            isPrintBtnEnable = false;
            isDeleteBtnEnable = false;
            _logger.Debug("Completed");
        }

        /// <summary>
        /// Reads the defaults row afresh on each call and does not update DefaultSettings.
        /// </summary>
        public defaults getDefault()
        {
            return DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
        }

        public void getCustomer(long Id)
        {
            SelectedCustomer = DBHelper.Instance.DbConnection.Get<Heads>(Id);
        }

        /// <summary>
        /// Returns true when at least one cashbook row exists with this number and type, and only
        /// then enables the four buttons. On false, nothing on screen is changed.
        /// </summary>
        public bool loadVoucher(long Number, string type)
        {
            _logger.Debug("Stated");
            var conn = DBHelper.Instance.DbConnection;
            string sql = "select count(*) from cashbook where vrano=@vrano and vratype=@vratype";
            // count(*) always yields one row, so element 0 is the count.
            long count = conn.Query<long>(sql, new { vrano = Number, vratype = type.Trim() }).ToArray()[0];
            if (count > 0)
            {
                if (type == "R" || type == "P")
                {
                    Voucher = new ObservableCollection<General_Ledger>(conn.GetList<General_Ledger>(new { vrano = Number, vratype = type.Trim() }));
                    if (Voucher.Count > 0)
                    {
                        Header.vrano = Number.ToString();
                        Header.date = Voucher[0].date;
                        if (type == "R")
                        {
                            // In a receipt the cash or bank side is the debit line. A debit line
                            // whose head is in the cash group is taken first, else one in the bank
                            // group. A head missing from HeadsBy maps to group 0 through
                            // DefaultIfEmpty instead of throwing. Example: Cash debit 350, Party A
                            // credit 100, Party B credit 250 gives Header.Head_Id = Cash, and the
                            // two party lines remain.
                            if (Voucher.Where(s => s.debit > 0 && HeadsBy.Where(h => h.Id == Convert.ToInt64(s.Head_Id)).Select(sh => sh.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.CashAccount).Count() > 0)
                            {
                                Header.Head_Id = Voucher.Where(s => s.debit > 0 && HeadsBy.Where(h => h.Id == Convert.ToInt64(s.Head_Id)).Select(sh => sh.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.CashAccount).Select(s => s.Head_Id).DefaultIfEmpty(0).First();
                            }
                            else
                            {
                                Header.Head_Id = Voucher.Where(s => s.debit > 0 && HeadsBy.Where(h => h.Id == Convert.ToInt64(s.Head_Id)).Select(sh => sh.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.BankAccount).Select(s => s.Head_Id).DefaultIfEmpty(0).First();
                            }
                            // Copies each stored credit into balance, the field the screen edits.
                            // This mirrors Save, which turns balance back into credit.
                            Voucher.ToList().ForEach(s => s.balance = s.credit);
                            // Walks a copy of the list so that removing the balancing line from
                            // Voucher does not break the enumeration.
                            foreach (var x in Voucher.ToList())
                            {
                                if (Header.Head_Id == x.Head_Id)
                                {
                                    Voucher.Remove(x);
                                }
                                // For a head kept bill by bill, its settlement rows are read by
                                // voucher number, date, type and party, and marked as fully paid
                                // edits. Example: a stored amount of 200 gives balance 200 and
                                // paid 200, so a later Save writes it back with nil_balance 1.
                                if (x.Head_Id != null && HeadsColl.Where(s => s.Id == x.Head_Id).FirstOrDefault().Balance_bybill.GetValueOrDefault(false))
                                {
                                    getCustomer(x.Head_Id.GetValueOrDefault(0));
                                    // Both sides pass through SQLite date(), so only the calendar
                                    // day of the header date is matched; the time of day plays no
                                    // part.
                                    x.Customer_Transaction = new ObservableCollection<Invoice_BillWise_payment>(conn.GetList<Invoice_BillWise_payment>(" where vra_no=@vrano and date(vra_date)=date(@vradt) and vra_type=@vratype and party_id=@party_id", new { vrano = Number, vradt = Header.date.GetValueOrDefault(DateTime.Now).ConvertToDbStringDateOnly(), vratype = type.Trim(), party_id = x.Head_Id }).ToList());
                                    if (x.Customer_Transaction != null && x.Customer_Transaction.Count > 0)
                                    {
                                        x.Customer_Transaction.ForEach(s =>
                                        {
                                            s.balance = s.amount;
                                            s.paid = s.amount;
                                            s.is_edit = true;
                                        });
                                    }
                                }
                            }
                        }
                        // Mirror of the receipt case: a payment's cash or bank side is the credit
                        // line, and the party amounts come back from debit.
                        if (type == "P")
                        {
                            if (Voucher.Where(s => s.credit > 0 && HeadsBy.Where(h => h.Id == Convert.ToInt64(s.Head_Id)).Select(sh => sh.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.CashAccount).Count() > 0)
                            {
                                Header.Head_Id = Voucher.Where(s => s.credit > 0 && HeadsBy.Where(h => h.Id == Convert.ToInt64(s.Head_Id)).Select(sh => sh.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.CashAccount).Select(s => s.Head_Id).DefaultIfEmpty(0).First();
                            }
                            else
                            {
                                Header.Head_Id = Voucher.Where(s => s.credit > 0 && HeadsBy.Where(h => h.Id == Convert.ToInt64(s.Head_Id)).Select(sh => sh.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.BankAccount).Select(s => s.Head_Id).DefaultIfEmpty(0).First();
                            }
                            // Copies each stored debit into balance, the field Save turns back
                            // into debit for a payment.
                            Voucher.ToList().ForEach(s => s.balance = s.debit);
                            foreach (var x in Voucher.ToList())
                            {
                                if (Header.Head_Id == x.Head_Id)
                                {
                                    Voucher.Remove(x);
                                }
                                if (x.Head_Id != null && HeadsColl.Where(s => s.Id == x.Head_Id).FirstOrDefault().Balance_bybill.GetValueOrDefault(false))
                                {
                                    getCustomer(x.Head_Id.GetValueOrDefault(0));
                                    x.Customer_Transaction = new ObservableCollection<Invoice_BillWise_payment>(conn.GetList<Invoice_BillWise_payment>(" where vra_no=@vrano and date(vra_date)=date(@vradt) and vra_type=@vratype and party_id=@party_id", new { vrano = Number, vradt = Header.date.GetValueOrDefault(DateTime.Now).ConvertToDbStringDateOnly(), vratype = type.Trim(), party_id = x.Head_Id }).ToList());
                                    if (x.Customer_Transaction != null && x.Customer_Transaction.Count > 0)
                                    {
                                        x.Customer_Transaction.ForEach(s =>
                                        {
                                            s.balance = s.amount;
                                            s.paid = s.amount;
                                            s.is_edit = true;
                                        });
                                    }
                                }
                            }
                        }
                        // Taken from a party line: the balancing line carries the party's name.
                        Header.particular = Voucher[0].particular;
                    }
                    // Raised again because the lines and Header's fields were changed in place
                    // after the setters ran.
                    RaisePropertyChanged("Voucher");
                    RaisePropertyChanged("Header");
                }

                if (type == "J")
                {
                    // Journal lines are loaded as stored. No balancing line is taken out, and
                    // Header.Head_Id is left as it was.
                    Adjustment = new ObservableCollection<General_Ledger>(conn.GetList<General_Ledger>(new { vrano = Number, vratype = type.Trim() }));
                     RaisePropertyChanged("Adjustment");
                     if (Adjustment.Count > 0)
                     {
                         Header.vrano = Number.ToString();
                         Header.date = Adjustment[0].date;
                         RaisePropertyChanged("Header");
                     }
                }
                isDeleteBtnEnable = true;
                isSaveBtnEnable = true;
                isDeleteVoucherBtnVisible = true;
                isPrintBtnEnable = true;
                return true;
            }
            _logger.Debug("Completed");
            return false;
        }

        /// <summary>
        /// Appends a blank line dated with the login date and with head 0. R and P lines start with
        /// balance 0; J lines start with zero debit and credit.
        /// </summary>
        public void AddNewVourcher(string type)
        {
            if (type == "R" || type == "P")
            {
                Voucher.Add(new General_Ledger { date = Utility.Instance.LoginDate, vratype = type, balance = 0, Head_Id = 0 });
                RaisePropertyChanged("Voucher");
            }
            if (type == "J")
            {
                Adjustment.Add(new General_Ledger { date = Utility.Instance.LoginDate, vratype = type, credit = 0, debit = 0, Head_Id = 0 });
                RaisePropertyChanged("Adjustment");
            }
        }

        /// <summary>
        /// Opens its own SQLite connection from the connection string and writes inside one
        /// transaction. Any exception rolls the transaction back and is rethrown to the caller, so
        /// the counter and the stored rows stay as they were.
        /// </summary>
        public void Save(string type)
        {
            _logger.Debug("Started");
            if (type == "R" || type == "P")
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {

                            // If rows already exist under Header.vrano, the save is an edit: old
                            // rows are deleted and all lines rewritten under the same number, and
                            // the counter is not advanced.
                            long count = conn.Query<long>("select count(*) from cashbook where vrano=@vrano and vratype=@vratype", new { vrano = Header.vrano, vratype = type.Trim() }).ToArray()[0];
                            if (count > 0)
                            {
                                conn.Execute("delete from  cashbook where vrano=@vrano and vratype=@vratype", new { vrano = Header.vrano, vratype = type });
                                // The bill-wise rows have no link to the ledger rows, so they are
                                // found by voucher number and type, as the ledger rows are; the
                                // date on screen may have been changed since they were saved.
                                conn.Execute("delete from  Invoice_payment where vra_no=@vrano and vra_type=@vratype", new { vrano = Header.vrano, vratype = type });
                            }
                            if (type == "R")
                            {
                                if (count == 0)
                                {
                                    // For a new receipt the number is read again inside the
                                    // transaction. Example: receiptno 42 gives vrano "42", and the
                                    // counter is later set to 43.
                                    Header.vrano = conn.Query<long?>("select max(receiptno) from defaults").ToArray()[0].ToString();
                                }
                                string particular = "";

                                // With exactly one party line, the balancing line's narration
                                // becomes "narration - party head", or just the party head when
                                // the narration is blank. With several lines it stays empty.
                                if (Voucher.Count == 1)
                                {

                                    if (!string.IsNullOrWhiteSpace(Header.particular))
                                    {
                                        particular = Header.particular + " - " + HeadsColl.Where(s => s.Id == Voucher.FirstOrDefault().Head_Id).FirstOrDefault().head;
                                    }
                                    else
                                    {
                                        particular = HeadsColl.Where(s => s.Id == Voucher.FirstOrDefault().Head_Id).FirstOrDefault().head;
                                    }
                                }
                                // Each party line takes the header's number, date and narration,
                                // and its on-screen balance becomes the credit. Id is reset to 0
                                // so Insert writes a new row in place of the deleted one.
                                Voucher.ToList().ForEach(s =>
                                {
                                    s.vrano = Header.vrano;
                                    s.vratype = type;
                                    s.credit = s.balance;
                                    s.debit = 0;
                                    s.date = Header.date;
                                    s.particular = Header.particular;
                                    s.modifiedBy = Utility.Instance.Identity.Id;
                                    s.modifiedOn = DateTime.Now;
                                    s.Id = 0;
                                });

                                if (HeadsBy.Where(s => s.Id == Header.Head_Id).Select(s => s.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.CashAccount)
                                {
                                    // The balancing debit is the sum of the party credits, so the
                                    // voucher balances. Example: 100 + 250 gives a debit of 350 on
                                    // the cash or bank head.
                                    Voucher.Add(new General_Ledger { Head_Id = Header.Head_Id, vrano = Header.vrano, vratype = type, debit = Voucher.Sum(s => s.credit), credit = 0, date = Header.date, particular = particular });
                                }
                                else
                                {
                                    Voucher.Add(new General_Ledger { Head_Id = Header.Head_Id, vrano = Header.vrano, vratype = type, debit = Voucher.Sum(s => s.credit), credit = 0, date = Header.date, particular = particular });

                                }
                                if (count == 0)
                                {
                                    // The counter is advanced only for a new voucher. The number
                                    // is parsed back from the string in Header.vrano.
                                    conn.Query<long>("UPDATE [defaults] SET receiptno = @newVrano ", new { newVrano = Convert.ToInt32(Header.vrano) + 1 });
                                }
                            }
                            // Payments mirror receipts: party lines are debited from balance, and
                            // the cash or bank head is credited with their sum.
                            if (type == "P")
                            {
                                if (count == 0)
                                {
                                    // For a new payment the number is read from paymentno; it is
                                    // advanced by one below.
                                    Header.vrano = conn.Query<long?>("select max(paymentno) from defaults").ToArray()[0].ToString();
                                }
                                string particular = "";
                                if (Voucher.Count == 1)
                                {

                                    if (!string.IsNullOrWhiteSpace(Header.particular))
                                    {
                                        particular = Header.particular + " - " + HeadsColl.Where(s => s.Id == Voucher.FirstOrDefault().Head_Id).FirstOrDefault().head;
                                    }
                                    else
                                    {
                                        particular = HeadsColl.Where(s => s.Id == Voucher.FirstOrDefault().Head_Id).FirstOrDefault().head;
                                    }
                                }
                                Voucher.ToList().ForEach(s =>
                                {
                                    s.vrano = Header.vrano;
                                    s.vratype = type;
                                    s.debit = s.balance;
                                    s.credit = 0;
                                    s.date = Header.date;
                                    s.particular = Header.particular;
                                    s.modifiedBy = Utility.Instance.Identity.Id;
                                    s.modifiedOn = DateTime.Now;
                                    s.Id = 0;
                                });

                                if (HeadsBy.Where(s => s.Id == Header.Head_Id).Select(s => s.Group_Id).DefaultIfEmpty(0).First() == Utility.Instance.CashAccount)
                                {
                                    Voucher.Add(new General_Ledger { Head_Id = Header.Head_Id, vrano = Header.vrano, vratype = type, credit = Voucher.Sum(s => s.debit), debit = 0, date = Header.date, particular = particular });
                                }
                                else
                                {
                                    Voucher.Add(new General_Ledger { Head_Id = Header.Head_Id, vrano = Header.vrano, vratype = type, debit = 0, credit = Voucher.Sum(s => s.debit), date = Header.date, particular = particular });

                                }
                                if (count == 0)
                                {
                                    conn.Query<long>("UPDATE [defaults] SET paymentno = @newVrano ", new { newVrano = Convert.ToInt32(Header.vrano) + 1 });
                                }
                            }
                            // Inserts every line, the balancing line included, then the bill-wise
                            // rows attached to any line.
                            foreach (var x in Voucher)
                            {
                                conn.Insert(x);
                                if (x.Customer_Transaction != null && x.Customer_Transaction.Count > 0)
                                {
                                    foreach (var s in x.Customer_Transaction)
                                    {
                                        // Only bills with a positive paid amount are stored.
                                        // nil_balance is 1 when the payment clears the bill:
                                        // balance 500 and paid 500 give 1, while paid 200 gives 0.
                                        if (s.paid > 0)
                                        {
                                            long nilbalance = 0;
                                            if (s.paid == s.balance)
                                            {
                                                nilbalance = 1;
                                            }
                                            // Dates are stored through date(), keeping only the
                                            // day, which matches the date() comparison loadVoucher
                                            // uses to find these rows.
                                            conn.Execute("insert into  Invoice_payment  (party_id, bill_no, bill_dt, bill_type, vra_no, vra_date, vra_type, amount, interest_paid, credit_period, modifiedBy, nil_balance) VALUES (@party_id,@bill_no,date(@bill_dt),@bill_type,@vra_no,date(@vra_date),@vra_type,@amount,0,null,@modifiedBy,@nil_balance  ) ", new { party_id = x.Head_Id, bill_no = s.bill_no, bill_dt = s.bill_dt.ConvertToDbStringDateOnly(), bill_type = s.bill_type, vra_no = x.vrano, vra_date = x.date.Value.ConvertToDbStringDateOnly(), vra_type = x.vratype, amount = s.paid, modifiedBy = Utility.Instance.Identity.Id, nil_balance = nilbalance });
                                        }
                                    }
                                }
                            }
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex.Message);
                            tran.Rollback();
                            throw;
                        }
                    }
                }
            }
            // Journals follow the same transaction pattern but write no bill-wise rows, and their
            // debits and credits are stored as entered.
            if (type == "J")
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try {
                            long count = conn.Query<long>("select count(*) from cashbook where vrano=@vrano and vratype=@vratype", new { vrano = Header.vrano, vratype = type.Trim() }).ToArray()[0];
                            if (count > 0)
                            {
                                conn.Execute("delete from  cashbook where vrano=@vrano and vratype=@vratype", new { vrano = Header.vrano, vratype = type });
                            }
                            else
                            {
                                // For a new journal the number is read from adjno; it is advanced
                                // by one after the inserts.
                                Header.vrano = conn.Query<long?>("select max(adjno) from defaults").ToArray()[0].ToString();
                            }
                            
                            // Id is reset to 0 so each line is inserted as a new row after any old
                            // rows have been deleted.
                            Adjustment.ToList().ForEach(s =>
                            {
                                s.vrano = Header.vrano;
                                s.vratype = type;
                                s.date = Header.date;
                                s.vratype = "J";
                                s.modifiedBy = Utility.Instance.Identity.Id;
                                s.modifiedOn = DateTime.Now;
                                s.Id = 0;
                            });
                            foreach (var itm in Adjustment)
                            {
                                conn.Insert(itm);
                            }
                            if (count == 0)
                            {
                                conn.Query<long>("UPDATE [defaults] SET adjno = @newVrano ", new { newVrano = Convert.ToInt32(Header.vrano) + 1 });
                            }
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex.Message);
                            tran.Rollback();
                            throw;
                        }
                    }
                }
            }
            _logger.Debug("Completed");
        }

        /// <summary>
        /// After the deletes, onLoad resets the screen to a blank voucher of the same type and
        /// reloads the heads and defaults. An exception from the deletes propagates before onLoad
        /// runs.
        /// </summary>
        public void Delete(long Number, string type)
        {
            _logger.Debug("Started");
            try
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    // These deletes use the header's number, not the Number argument, and they run
                    // without a transaction.
                    conn.Execute("delete from  cashbook where vrano=@vrano and vratype=@vratype", new { vrano = Header.vrano, vratype = type });
                    conn.Execute("delete from  Invoice_payment where vra_no=@vrano and vra_type=@vratype", new { vrano = Header.vrano, vratype = type });
                }
                onLoad(type);
            }
            catch (Exception)
            {
                throw;
            }
            _logger.Debug("Completed");
        }

        /// <summary>
        /// Builds and shows an RDLC report of the voucher now on screen: rptJournal for J,
        /// rptVoucher otherwise.
        /// </summary>
        public void Print(string type)
        {
            _logger.Debug("Started");
            string rdlcReportName = "rptVoucher.rdlc";
            string Party = "";
            if (type == "J")
            {
                rdlcReportName = "rptJournal.rdlc";
                foreach (var itm in Adjustment)
                {
                    // Each line's narration is rewritten in place as "head - narration", or just
                    // the head name when the narration is empty.
                    string particular = HeadsColl.Where(s => s.Id == itm.Head_Id).FirstOrDefault().head;
                    itm.particular = particular + ((itm.particular != null && itm.particular.Length > 0) ? " - " + itm.particular : "");
                }
            }
            else
            {
                // The Party parameter is the name of the header's cash or bank head.
                Party = HeadsColl.Where(s => s.Id == Header.Head_Id).FirstOrDefault().head;
                foreach (var itm in Voucher)
                {
                    string particular = HeadsColl.Where(s => s.Id == itm.Head_Id).FirstOrDefault().head;
                    itm.particular = particular + ((itm.particular != null && itm.particular.Length > 0) ? " - " + itm.particular : "");
                    if (type == "R")
                    {
                        // The row type label is taken from the localized label resources.
                        itm.type = LocalResources.LabelResources.Receipt;
                    }
                    else
                    {
                        itm.type = LocalResources.LabelResources.Payment;
                    }
                }
            }
            PrintPreview printPreview = new PrintPreview();
            System.IO.Stream Reportstream;
            // A report file in the Reports folder beside the executable takes precedence over the
            // embedded resource of the same name.
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\Reports\\" + rdlcReportName))
            {
                Reportstream = System.IO.File.OpenRead(System.Windows.Forms.Application.StartupPath + "\\Reports\\" + rdlcReportName);
            }
            else
            {
                Reportstream = Assembly.GetExecutingAssembly().GetManifestResourceStream("InventoryPlus.Reports." + rdlcReportName);
            }
            // The stream returned by TranslateReport, not the one opened above, is the one loaded
            // as the report definition.
            Reportstream = RdlcReportHelper.TranslateReport(Reportstream);
            printPreview.reportViewer.LocalReport.LoadReportDefinition(Reportstream);

            Microsoft.Reporting.WinForms.ReportParameter pCulture = new Microsoft.Reporting.WinForms.ReportParameter(
                    "pReportCulture",
                    System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            // The company settings are passed as a one-row list under the dsCompany data set.
            printPreview.reportViewer.LocalReport.DataSources.Add((new Microsoft.Reporting.WinForms.ReportDataSource("dsCompany", new List<company> { Utility.Instance.CompanySettings })));

            if (type == "J")
            {
               
                // For a journal, the amount in words is the sum of the credits.
                printPreview.reportViewer.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] 
                { pCulture, 
                    new Microsoft.Reporting.WinForms.ReportParameter("pinwords", Number2WordUtility.AmountToWords(Adjustment.Sum(s=>s.credit).Value)) });

                printPreview.reportViewer.LocalReport.DataSources.Add((new Microsoft.Reporting.WinForms.ReportDataSource("dsVoucher", Adjustment)));
            }
            else
            {
                Microsoft.Reporting.WinForms.ReportParameter pBankName = new Microsoft.Reporting.WinForms.ReportParameter("Party",Party);

                printPreview.reportViewer.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] 
                    { pCulture, pBankName, 
                        new Microsoft.Reporting.WinForms.ReportParameter("pinwords", Number2WordUtility.AmountToWords(Voucher.Sum(s=>s.balance).Value)) });
                // Only lines with a positive balance are printed. A line whose balance is zero or
                // null is left out of the data set.
                printPreview.reportViewer.LocalReport.DataSources.Add((new Microsoft.Reporting.WinForms.ReportDataSource("dsVoucher", Voucher.Where(s => s.balance > 0))));
            }

            // A true setting opens the preview window. False or no value sends the report straight
            // to the print dialog.
            if (DefaultSettings.vraprintpreview.HasValue)
            {
                if ((bool)DefaultSettings.vraprintpreview.Value)
                {
                    printPreview.reportViewer.RefreshReport();
                    printPreview.ShowDialog();
                }
                else
                {
                    printPreview.reportViewer.RefreshReport();
                    printPreview.reportViewer.PrintDialog();
                }
            }
            else
            {
                printPreview.reportViewer.RefreshReport();
                printPreview.reportViewer.PrintDialog();
            }
            _logger.Debug("Completed");
        }
        #endregion
    }
}
