using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using GalaSoft.MvvmLight;
using InventoryPlus.Library;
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
    /// The purchase screen: one purchase bill ('P') or purchase return ('R'), known by its number,
    /// supplier and type. Saving writes the Purchase_header row and its Purchase_invoice lines;
    /// the stock queries and the ledgers read those rows, so saving them is the posting (as for
    /// sales). A supplier that keeps its balance by bill also gets an Invoice_payment row for
    /// what the bill leaves unpaid, as SalesViewModel does for a customer.
    /// </summary>
    public class PurchaseViewModel : ViewModelBase
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private defaults _DefaultSettings;
        private List<Heads> _TraderColl = new List<Heads>();
        private Purchase_header _SelectedPurchaseHeader;
        private ObservableCollection<Purchase_invoice> _PurchaseInvoice;
        private string _PurchaseType = "P";
        private int _SelectedIndex = -1;
        private int _Errors;
        private bool _isSaveBtnEnable;
        private bool _isDeleteBtnEnable;

        // Key (bill_no, Head_Id, type) of the bill loadPurchase found, or null for a new bill.
        // Saving replaces that bill.
        private Purchase_header _loadedBill;

        public List<Custom_field_master> CustomfieldPurchaseHeaderColl = new List<Custom_field_master>();
        public List<Custom_field_master> CustomfieldPurchaseDetailsColl = new List<Custom_field_master>();

        #region Properties
        public defaults DefaultSettings
        {
            get { return _DefaultSettings; }
            set { _DefaultSettings = value; RaisePropertyChanged("DefaultSettings"); }
        }

        /// <summary>The suppliers, as the supplier screen lists them.</summary>
        public List<Heads> TraderColl
        {
            get { return _TraderColl; }
            set { _TraderColl = value; RaisePropertyChanged("TraderColl"); }
        }

        /// <summary>The items the line lookup offers (Utility's cache).</summary>
        public List<Items> ItemsColl
        {
            get { return Utility.Instance.ItemsColl; }
        }

        /// <summary>The units the line lookup offers.</summary>
        public List<Unit_type> UomColl
        {
            get { return Utility.Instance.UnitType; }
        }

        public Purchase_header SelectedPurchaseHeader
        {
            get { return _SelectedPurchaseHeader; }
            set { _SelectedPurchaseHeader = value; RaisePropertyChanged("SelectedPurchaseHeader"); }
        }

        public ObservableCollection<Purchase_invoice> PurchaseInvoice
        {
            get { return _PurchaseInvoice; }
            set
            {
                if (_PurchaseInvoice != null)
                    _PurchaseInvoice.CollectionChanged -= PurchaseInvoice_CollectionChanged;
                _PurchaseInvoice = value;
                if (_PurchaseInvoice != null)
                    _PurchaseInvoice.CollectionChanged += PurchaseInvoice_CollectionChanged;
                RaisePropertyChanged("PurchaseInvoice");
                RaisePropertyChanged("PurchaseCountString");
            }
        }

        /// <summary>
        /// "P" purchase or "R" purchase return: the type of the bill loaded or being entered.
        /// </summary>
        public string PurchaseType
        {
            get { return _PurchaseType; }
            set { _PurchaseType = value; RaisePropertyChanged("PurchaseType"); }
        }

        /// <summary>Index in PurchaseInvoice of the focused line, or -1.</summary>
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set { _SelectedIndex = value; RaisePropertyChanged("SelectedIndex"); }
        }

        /// <summary>Number of lines in the bill, for the screen's header.</summary>
        public string PurchaseCountString
        {
            get { return _PurchaseInvoice == null ? "0" : _PurchaseInvoice.Count.ToString(); }
        }

        /// <summary>Count of bound fields in error; the screen keeps it.</summary>
        public int Errors
        {
            get { return _Errors; }
            set { _Errors = value; RaisePropertyChanged("Errors"); }
        }

        public bool isSaveBtnEnable
        {
            get { return _isSaveBtnEnable; }
            set { _isSaveBtnEnable = value; RaisePropertyChanged("isSaveBtnEnable"); }
        }

        public bool isDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set { _isDeleteBtnEnable = value; RaisePropertyChanged("isDeleteBtnEnable"); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the settings and lists, and starts a new bill unless lines are being entered
        /// (the supplier screen calls this to refresh the supplier list).
        /// </summary>
        public void onLoad()
        {
            _logger.Debug("Started");
            Refresh();
            if (_PurchaseInvoice == null || _PurchaseInvoice.Count == 0 || _SelectedPurchaseHeader == null)
            {
                ClearScreen();
            }
            _logger.Debug("Completed");
        }

        /// <summary>Reloads the settings, suppliers, items and units.</summary>
        public void Refresh()
        {
            _logger.Debug("Started");
            if (Utility.Instance.DefaultSettings == null || Utility.Instance.UnitType == null)
                Utility.Instance.LoadDefaults();
            DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();

            var traders = new TradersViewModel { UserType = Utility.UserTypes.Trader };
            traders.onLoad();
            traders.TranderColl.ForEach(s => s.name = string.IsNullOrWhiteSpace(s.name) ? s.head : s.name);
            TraderColl = traders.TranderColl;

            Utility.Instance.ItemsColl = null;
            RaisePropertyChanged("ItemsColl");
            RaisePropertyChanged("UomColl");
            _logger.Debug("Completed");
        }

        /// <summary>Starts a new, empty bill of the current PurchaseType, dated the login date.</summary>
        public void ClearScreen()
        {
            _loadedBill = null;
            SelectedPurchaseHeader = new Purchase_header { Head_Id = 0, bill_dt = Utility.Instance.LoginDate, type = PurchaseType, cash = 0, less_amt = 0, add_amt = 0, net_amount = 0 };
            PurchaseInvoice = new ObservableCollection<Purchase_invoice>();
            SelectedIndex = -1;
            Errors = 0;
            isSaveBtnEnable = false;
            isDeleteBtnEnable = false;
        }

        /// <summary>Purchase header custom fields are ids 11-15, line fields 16-20, shown as 1-5.</summary>
        public void LoadPurchaseCustomFields()
        {
            CustomfieldPurchaseHeaderColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=11 and id<=15 and ifnull(label,'')!='' ").ToList();
            CustomfieldPurchaseHeaderColl.ForEach(s => s.Id = s.Id - 10);

            CustomfieldPurchaseDetailsColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=16 and id<=20 and ifnull(label,'')!='' ").ToList();
            CustomfieldPurchaseDetailsColl.ForEach(s => s.Id = s.Id - 15);
        }

        /// <summary>Adds an empty line of the given type ("P" or "R") and focuses it.</summary>
        public void AddNewPurchaseInvoice(string type)
        {
            PurchaseType = type;
            PurchaseInvoice.Add(new Purchase_invoice { type = type, qty = 0, rate = 0, mrp = 0, lc = 0, vat_per = 0, vat_amt = 0, amount = 0 });
            SelectedIndex = PurchaseInvoice.Count - 1;
            isDeleteBtnEnable = true;
        }

        /// <summary>
        /// Fills the focused line (or else the last line of that item) from the item: unit, tax
        /// rate, the item's purchase unit as qty, and prices from its last purchase or opening
        /// stock, else from the item. overwritePrices false keeps prices already on the line.
        /// </summary>
        public void RefreshPurchaseInvoiceItem(long itemId, bool overwritePrices)
        {
            Purchase_invoice line = null;
            if (SelectedIndex >= 0 && SelectedIndex < PurchaseInvoice.Count && PurchaseInvoice[SelectedIndex].Item_Id == itemId)
                line = PurchaseInvoice[SelectedIndex];
            else
                line = PurchaseInvoice.LastOrDefault(s => s.Item_Id == itemId);
            var item = Utility.Instance.getItem(itemId);
            if (line == null || item == null)
                return;

            var last = DBHelper.Instance.DbConnection.Query<Purchase_invoice>(
                "select mrp, lc, rate, uom from Purchase_invoice where Item_Id=@itemId and type in ('P','O') order by date(bill_dt) desc, rowid desc limit 1",
                new { itemId }).FirstOrDefault();
            decimal? mrp = last != null ? last.mrp : item.selling_rate;
            decimal? lc = last != null ? last.lc : item.lc;
            decimal? rate = last != null ? last.rate : item.lc;

            line.uom = item.unit;
            var itmRate = Utility.Instance.getItemRate(item, 1);
            var tax = itmRate == null ? null : DBHelper.Instance.DbConnection.GetList<Tax_Informations>(new { Id = itmRate.tax_Id.GetValueOrDefault(0) }).FirstOrDefault();
            line.vat_per = tax == null ? 0 : tax.percentage.GetValueOrDefault(0);
            if (item.purchase_unit.GetValueOrDefault(0) > 0)
                line.qty = item.purchase_unit;
            if (overwritePrices || line.mrp.GetValueOrDefault(0) == 0)
                line.mrp = mrp;
            if (overwritePrices || line.lc.GetValueOrDefault(0) == 0)
                line.lc = lc;
            if (overwritePrices || line.rate.GetValueOrDefault(0) == 0)
                line.rate = rate;
            CalculateLine(line);
        }

        /// <summary>
        /// Purchase return: true when the focused line's batch was bought (purchase or opening
        /// stock) for its item, or the line has no batch.
        /// </summary>
        public bool ValidateBatchNumberItem()
        {
            var line = FocusedLine();
            if (line == null || string.IsNullOrWhiteSpace(line.batch_no))
                return true;
            return DBHelper.Instance.DbConnection.ExecuteScalar<long>(
                "select count(*) from Purchase_invoice where Item_Id=@Item_Id and type in ('P','O') and batch_no=@batch_no",
                new { line.Item_Id, batch_no = line.batch_no.Trim() }) > 0;
        }

        /// <summary>
        /// Purchase: true when the focused line's batch number is already used for its item, on
        /// another line of this bill or in the stock (purchase or opening stock of other bills).
        /// </summary>
        public bool ValidateBatchNumberExists()
        {
            var line = FocusedLine();
            if (line == null || string.IsNullOrWhiteSpace(line.batch_no))
                return false;
            string batch = line.batch_no.Trim();
            if (PurchaseInvoice.Any(s => s != line && s.Item_Id == line.Item_Id && string.Equals((s.batch_no ?? "").Trim(), batch, StringComparison.OrdinalIgnoreCase)))
                return true;

            string notThisBill = "";
            if (_loadedBill != null)
                notThisBill = " and not (bill_no=@bill_no and ifnull(Head_Id,0)=@Head_Id and type=@type)";
            return DBHelper.Instance.DbConnection.ExecuteScalar<long>(
                "select count(*) from Purchase_invoice where Item_Id=@Item_Id and type in ('P','O') and batch_no=@batch" + notThisBill,
                new { line.Item_Id, batch, bill_no = _loadedBill?.bill_no, Head_Id = _loadedBill?.Head_Id.GetValueOrDefault(0), type = _loadedBill?.type }) > 0;
        }

        /// <summary>
        /// Loads the bill with the header's number and supplier, of type PurchaseType. When there
        /// is none, a bill loaded before is dropped and lines being entered are kept.
        /// </summary>
        public void loadPurchase()
        {
            _logger.Debug("Started");
            var key = new { bill_no = (SelectedPurchaseHeader.bill_no ?? "").Trim(), Head_Id = SelectedPurchaseHeader.Head_Id.GetValueOrDefault(0), type = PurchaseType };
            var header = DBHelper.Instance.DbConnection.GetList<Purchase_header>("where bill_no=@bill_no and Head_Id=@Head_Id and type=@type", key).FirstOrDefault();
            if (header == null)
            {
                if (_loadedBill != null)
                {
                    _loadedBill = null;
                    PurchaseInvoice = new ObservableCollection<Purchase_invoice>();
                    SelectedIndex = -1;
                }
                isDeleteBtnEnable = PurchaseInvoice.Count > 0;
                _logger.Debug("Completed, no bill");
                return;
            }

            var lines = DBHelper.Instance.DbConnection.GetList<Purchase_invoice>("where bill_no=@bill_no and Head_Id=@Head_Id and type=@type order by rowid", key).ToList();
            lines.ForEach(s => { s.qty_old = s.qty; CalculateLine(s); });

            _loadedBill = new Purchase_header { bill_no = header.bill_no, Head_Id = header.Head_Id, type = header.type };
            SelectedPurchaseHeader = header;
            PurchaseInvoice = new ObservableCollection<Purchase_invoice>(lines);
            SelectedIndex = lines.Count > 0 ? 0 : -1;
            isSaveBtnEnable = true;
            isDeleteBtnEnable = lines.Count > 0;
            _logger.Debug("Completed");
        }

        /// <summary>
        /// saveType 1 saves the bill (replacing the loaded one), 2 deletes the loaded bill; the
        /// screen checks the bill first. After a save or delete the screen starts a new bill.
        /// </summary>
        public void Save(int saveType)
        {
            _logger.Debug("Started");
            if (saveType == 2)
            {
                if (_loadedBill != null)
                    RunInTransaction((conn, tran) => DeleteBill(conn, tran, _loadedBill));
                ClearScreen();
                return;
            }

            var header = SelectedPurchaseHeader;
            header.bill_no = header.bill_no.Trim();
            header.bill_dt = header.bill_dt.Value.Date;
            header.type = PurchaseType;
            header.modifiedBy = Utility.Instance.Identity.Id;
            header.modifiedOn = DateTime.Now;
            int decimals = Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace;
            foreach (var line in PurchaseInvoice)
            {
                CalculateLine(line);
            }
            // As the purchase head's ledger adds it up: each line's qty x rate rounded, plus tax.
            header.net_amount = PurchaseInvoice.Sum(s => Math.Round(s.qty.GetValueOrDefault(0) * s.rate.GetValueOrDefault(0), decimals, MidpointRounding.AwayFromZero) + s.vat_amt.GetValueOrDefault(0))
                + header.add_amt.GetValueOrDefault(0) - header.less_amt.GetValueOrDefault(0);

            RunInTransaction((conn, tran) =>
            {
                if (_loadedBill != null)
                    DeleteBill(conn, tran, _loadedBill);

                conn.Insert(header, tran);
                foreach (var line in PurchaseInvoice)
                {
                    line.Head_Id = header.Head_Id;
                    line.bill_no = header.bill_no;
                    line.bill_dt = header.bill_dt;
                    line.type = header.type;
                    line.nil_stock = null;
                    line.batch_no = string.IsNullOrWhiteSpace(line.batch_no) ? null : line.batch_no.Trim();
                    line.modifiedBy = header.modifiedBy;
                    line.modifiedOn = header.modifiedOn;
                    conn.Insert(line, tran);
                }

                // Bill-wise rows: Invoice_payment.bill_no is a number (vouchers read it as one),
                // so a bill numbered otherwise gets none.
                var supplier = conn.Get<Heads>(header.Head_Id.Value, tran);
                long billNo;
                decimal unpaid = header.net_amount.GetValueOrDefault(0) - header.cash.GetValueOrDefault(0);
                if (supplier != null && supplier.Balance_bybill.GetValueOrDefault(false) && unpaid > 0 && long.TryParse(header.bill_no, out billNo))
                {
                    conn.Execute("insert into Invoice_payment (party_id, amount, bill_no, bill_dt, bill_type, modifiedBy) values (@party_id, @amount, @bill_no, date(@bill_dt), @bill_type, @modifiedBy)",
                        new { party_id = header.Head_Id, amount = unpaid, bill_no = billNo, bill_dt = header.bill_dt.ConvertToDbStringDateOnly(), bill_type = header.type, header.modifiedBy }, tran);
                }
            });

            ClearScreen();
            _logger.Debug("Completed");
        }

        private static void DeleteBill(IDbConnection conn, IDbTransaction tran, Purchase_header bill)
        {
            var key = new { bill.bill_no, Head_Id = bill.Head_Id.GetValueOrDefault(0), bill.type };
            conn.Execute("delete from Purchase_invoice where bill_no=@bill_no and Head_Id=@Head_Id and type=@type", key, tran);
            conn.Execute("delete from Purchase_header where bill_no=@bill_no and Head_Id=@Head_Id and type=@type", key, tran);
            // Only the bill's own row (Save writes one for a numeric bill number): voucher
            // payments against the bill (vra_no set) stay.
            long billNo;
            if (long.TryParse(bill.bill_no, out billNo))
                conn.Execute("delete from Invoice_payment where party_id=@Head_Id and bill_no=@billNo and bill_type=@type and ifnull(vra_no,'')=''", new { key.Head_Id, billNo, key.type }, tran);
        }

        private static void RunInTransaction(Action<IDbConnection, IDbTransaction> work)
        {
            using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        work(conn, tran);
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

        private static void CalculateLine(Purchase_invoice line)
        {
            line.amount = line.qty * line.rate;
            line.vat_amt = line.amount * line.vat_per / 100;
        }

        private Purchase_invoice FocusedLine()
        {
            if (PurchaseInvoice == null || SelectedIndex < 0 || SelectedIndex >= PurchaseInvoice.Count)
                return null;
            return PurchaseInvoice[SelectedIndex];
        }

        private void PurchaseInvoice_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("PurchaseCountString");
        }
        #endregion
    }
}
