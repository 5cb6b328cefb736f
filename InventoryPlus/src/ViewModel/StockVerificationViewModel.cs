/*
 * Runs the stock verification journal, a header with counted item lines, against a SQLite
 * database. onLoad caches the defaults row, whose physicalStock_no is the next journal number, and
 * RefreshJournal uses it to start a blank journal. FindJournal loads a saved journal by the
 * header's current ref_no. Save inserts, rewrites or deletes the journal in one transaction,
 * chosen by saveType. It then calls onLoad, so the next new journal sees the advanced counter.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Data;
using Business.Entities.Entities;
using Dapper;
using System.Linq;
using Common.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using InventoryPlus.DataSet;
using NLog;

namespace InventoryPlus.ViewModel
{
    public class StockVerificationViewModel : ViewModelBase
    {
        /// <summary>
        /// Static per-class logger; here only getItem writes to it.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsNew { get; set; }
        /// <summary>
        /// Reads the shared settings object that onLoad replaces, so its values can change after
        /// each save.
        /// </summary>
        public defaults DefaultSettings { get { return Library.Utility.Instance.DefaultSettings; } }
        /// <summary>
        /// Every header and ledger query below filters ledger_type by this value, which keeps
        /// verification journals apart from other stock register types.
        /// </summary>
        public int JournalType { get { return (int)Library.Utility.StockRegisterType.StockVerification; } }

        public List<Items> ItemsColl { get { return Library.Utility.Instance.ItemsColl; } }
        private Stock_register_header _selectedStockheader;

        /// <summary>
        /// A null assignment keeps the previous header but still raises PropertyChanged, so bound
        /// views refresh without losing the current journal.
        /// </summary>
        public Stock_register_header SelectedStockheader
        {
            get { return _selectedStockheader; }
            set
            {
                if (value != null)
                {
                    _selectedStockheader = value;
                }
                RaisePropertyChanged("SelectedStockheader");
            }
        }

        private ObservableCollection<Stock_Register_Ledger> _StockLedger;
        public ObservableCollection<Stock_Register_Ledger> StockLedger
        {
            get { return _StockLedger; }
            set { _StockLedger = value; RaisePropertyChanged("StockLedger"); }
        }

        /// <summary>
        /// In the designer the database load is skipped, so no connection is opened at design time.
        /// </summary>
        public StockVerificationViewModel()
        {
            if (IsInDesignMode)
            {
                return;
            }

            onLoad();

        }

        public void onLoad()
        {
            
            // FirstOrDefault yields null when the defaults table has no row. RefreshJournal reads
            // physicalStock_no from this object, so a row is expected to exist.
            Library.Utility.Instance.DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
            IsNew = true;
        }

        public void RefreshJournal()
        {

            // A stored counter of 0 becomes journal 1, and 7 stays 7. This number is only shown to
            // the user; Save reads the counter again when it inserts the header.
            SelectedStockheader = new Stock_register_header() { ref_no = (DefaultSettings.physicalStock_no == 0 ? 1 :DefaultSettings.physicalStock_no), ref_dt = DateTime.Now, ledger_type = JournalType };
            StockLedger = new ObservableCollection<Stock_Register_Ledger>();
            IsNew = true;
        }

        public Items getItem(long Id)
        {
            _logger.Debug("Started");
            var list = Library.Utility.Instance.getItem(Id);
            _logger.Debug("Completed");
            return list;
        }

        public bool FindJournal(long Id)
        {

            // The lookup key is the ref_no already on SelectedStockheader, so the caller sets that
            // value before calling. A match loads the header and then its lines by the loaded
            // header's ref_no.
            if (DBHelper.Instance.DbConnection.RecordCount<Stock_register_header>(" where ref_no=" + SelectedStockheader.ref_no + " and ledger_type=" + JournalType) > 0)
            {
                SelectedStockheader = DBHelper.Instance.DbConnection.GetList<Stock_register_header>(" where ref_no=" + SelectedStockheader.ref_no + " and ledger_type=" + JournalType).FirstOrDefault();
                StockLedger = DBHelper.Instance.DbConnection.GetList<Stock_Register_Ledger>(" where ref_no=" + SelectedStockheader.ref_no + " and ledger_type=" + JournalType).ToObservableCollection();

                foreach (var itm in StockLedger)
                {
                    // Item names come from the in-memory item cache. A line whose Item_Id is not
                    // in the cache gets an empty name.
                    itm.item_name = (from s in Library.Utility.Instance.ItemsColl
                                     where s.Id == itm.Item_Id
                                     select s.name).DefaultIfEmpty("").First();
                    // Nulls count as zero, so rate 2.5 with 4 verified gives 10, and a missing
                    // rate gives 0.
                    itm.amount = itm.rate.GetValueOrDefault() * itm.qty_verified.GetValueOrDefault();
                }

                IsNew = false;
                return true;
            }
            // With no match, the view is reset to a blank new journal with the next number. That
            // replaces whatever ref_no the user had typed.
            RefreshJournal();
            return false;

        }

        /// <summary>
        /// saveType 1 inserts a new journal, 2 rewrites an existing one and 3 deletes it. Any other
        /// value, or a null header, writes nothing, but onLoad still runs.
        /// </summary>
        public void Save(int saveType)
        {

                if (saveType == 1 && SelectedStockheader!=null)
                {
                    // A dedicated connection and transaction make the header, its lines and the
                    // counter bump commit or roll back together.
                    using (IDbConnection cn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        cn.Open();

                        using (IDbTransaction tr = cn.BeginTransaction())
                        {
                            try
                            {
                                // The number is taken from defaults inside the transaction, not
                                // from the displayed header. ifnull maps a null counter to 1, and
                                // the check below lifts a stored 0 to 1.
                                SelectedStockheader.ref_no = cn.Query<long>("select max(ifnull(physicalStock_no,1)) from defaults").ToArray()[0];
                                if (SelectedStockheader.ref_no == 0)
                                {
                                    SelectedStockheader.ref_no = 1;
                                }

                                SelectedStockheader.createdBy = Library.Utility.Instance.Identity.Id;
                                SelectedStockheader.createdOn = DateTime.Now;
                                SelectedStockheader.modifiedBy = Library.Utility.Instance.Identity.Id;
                                SelectedStockheader.modifiedOn = DateTime.Now;

                                cn.Insert(SelectedStockheader);

                                // Only lines whose counted quantity differs from stock are stored,
                                // with qty as the absolute difference. For example, stock 10 and
                                // verified 13 gives qty 3, type I; verified 8 gives qty 2, type O.
                                // An equal count, or a null in either quantity (lifted comparisons
                                // are false), stores nothing.
                                foreach (var itm in StockLedger)
                                {
                                    itm.ref_no = SelectedStockheader.ref_no;
                                    itm.ref_dt = SelectedStockheader.ref_dt;
                                    itm.ledger_type = SelectedStockheader.ledger_type;
                                    itm.qty = 0;
                                    if (itm.qty_verified > itm.stock_qty)
                                    {

                                        itm.qty = itm.qty_verified - itm.stock_qty;
                                        itm.type = "I";
                                        cn.Insert(itm);
                                    }
                                    else if (itm.qty_verified < itm.stock_qty)
                                    {
                                        itm.qty = itm.stock_qty - itm.qty_verified;
                                        itm.type = "O";
                                        cn.Insert(itm);
                                    }
                                }
                                // The counter is advanced past the number just used, so ref_no 7
                                // leaves 8 for the next journal.
                                cn.Execute("update defaults set physicalStock_no= @ref_no ", new { ref_no = Convert.ToInt32(SelectedStockheader.ref_no) + 1 });
                                tr.Commit();
                            }
                            catch (Exception)
                            {

                                // The error is rethrown after rollback, so the caller sees it and
                                // the onLoad at the end is not reached.
                                tr.Rollback();
                                throw;
                            }
                        }
                    }
                }

                if (saveType == 2 && SelectedStockheader!=null)
                {
                    using (IDbConnection cn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        cn.Open();
                        using (IDbTransaction tr = cn.BeginTransaction())
                        {
                            try
                            {
                                // Every stored line of this journal is removed first. The loop
                                // below then writes the full current set back, so lines dropped
                                // from the grid disappear.
                                cn.Execute("delete from  Stock_register where ref_no=@ref_no and ledger_type=@ledger_type", new { ref_no = SelectedStockheader.ref_no, ledger_type = SelectedStockheader.ledger_type });

                                SelectedStockheader.modifiedBy =  Library.Utility.Instance.Identity.Id;
                                SelectedStockheader.modifiedOn = DateTime.Now;
                                cn.Update(SelectedStockheader);
                                foreach (var itm in StockLedger)
                                {
                                    // Lines added during this edit get their quantity and
                                    // direction computed from verified against stock. Lines loaded
                                    // from the database are written back with the qty and type
                                    // they already had.
                                    if(itm.IsNewEntry)
                                    {
                                itm.ref_no = SelectedStockheader.ref_no;
                                itm.ref_dt = SelectedStockheader.ref_dt;
                                itm.ledger_type = SelectedStockheader.ledger_type;
                                if (itm.qty_verified > itm.stock_qty)
                                {
                                    itm.nil_stock = 0;
                                    itm.qty = itm.qty_verified - itm.stock_qty;
                                    itm.type = "I";
                                    cn.Insert(itm);
                                }
                                else if (itm.qty_verified < itm.stock_qty)
                                {
                                    itm.qty = itm.stock_qty - itm.qty_verified;
                                    itm.type = "O";
                                    cn.Insert(itm);
                                }
                                    }
                                    else
                                    {
                                        
                                        //delete then resave
                                        itm.Id = 0;
                                        cn.Insert(itm);
                                    }
                                }
                               
                                tr.Commit();
                            }
                            catch (Exception)
                            {

                                tr.Rollback();
                                throw;
                            }
                        }
                    }
                }

                if (saveType == 3 && SelectedStockheader!=null)
                {
                    using (IDbConnection cn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        cn.Open();
                        using (IDbTransaction tr = cn.BeginTransaction())
                        {
                            try
                            {
                                // Deletes the header and all its lines together. The defaults
                                // counter is not moved back, so the deleted number is not reused.
                                cn.Execute("delete from  Stock_register_header where ref_no=@ref_no and ledger_type=@ledger_type", new { ref_no = SelectedStockheader.ref_no, ledger_type = SelectedStockheader.ledger_type });
                                cn.Execute("delete from  Stock_register where ref_no=@ref_no and ledger_type=@ledger_type", new { ref_no = SelectedStockheader.ref_no, ledger_type = SelectedStockheader.ledger_type });
                                tr.Commit();
                            }
                            catch (Exception)
                            {
                                tr.Rollback();
                                throw;
                            }
                        }
                    }
                }
             // Reloads defaults and sets IsNew back to true after every save path.
             onLoad();
        }
    }
}
