/*
 * Drives a stock journal, made of one header plus two sets of ledger lines: source lines stored
 * with type "O" and target lines with type "I". All of them are keyed by `ref_no` and
 * `ledger_type`, which is always `JournalType` 1 for headers created here. `RefreshJournal` starts
 * a blank journal numbered from the shared defaults counter. `FindJournal` loads a stored journal
 * by the current header's `ref_no`. `Save` inserts, rewrites or deletes header and lines in one
 * transaction, advancing the counter on insert. Afterwards `onLoad` reloads the shared defaults so
 * the next blank journal sees the new counter value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Data;
using InventoryPlus.DataSet;
using Business.Entities.Entities;
using Common.Utilities;
using System.Data.SQLite;
using Dapper;
using NLog;
using System.Reflection;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Holds the journal being edited; most lookups and defaults come from the shared `Utility`
    /// instance.
    /// </summary>
    public class StockJournalViewModel: ViewModelBase
    {
          private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

          private Stock_register_header _selectedStockheader;
          /// <summary>
          /// Source lines, saved with type "O".
          /// </summary>
          private ObservableCollection<Stock_Register_Ledger> _StockLedgerSource;
          /// <summary>
          /// Target lines, saved with type "I". On load their `qty_old` holds the stored quantity.
          /// </summary>
          private ObservableCollection<Stock_Register_Ledger> _StockLedgerTarget;
          /// <summary>
          /// Custom field definitions filled by `LoadCustomFields`, with ids shifted in memory.
          /// </summary>
          public List<Custom_field_master> CustomfieldHeaderColl;
          public List<Custom_field_master> CustomfieldDetailsColl;

          public StockJournalViewModel() 
         {
           if (IsInDesignMode==false)
           {
               onLoad();
           }
         }

        /// <summary>
        /// True after `onLoad`, `RefreshJournal` or a failed lookup; false once `FindJournal` loads
        /// a stored journal.
        /// </summary>
        public bool IsNew { get; set; }

        public defaults DefaultSettings
        {
            get { return InventoryPlus.Library.Utility.Instance.DefaultSettings; }
        }

        /// <summary>
        /// Used as the `ledger_type` filter in every query and assigned to new headers.
        /// </summary>
        public int JournalType
        {
            get { return 1; }
        }
        

        public List<Items> ItemsColl
        {
            get { return InventoryPlus.Library.Utility.Instance.ItemsColl;}
        }

        public List<Unit_type> UnitType
        {
            get { return InventoryPlus.Library.Utility.Instance.UnitType; }
        }
         

        /// <summary>
        /// Assigning null is ignored, but the change notification is still raised.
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
       
         public ObservableCollection<Stock_Register_Ledger> StockLedgerSource
          {
              get { return _StockLedgerSource; }
              set
              {
                  _StockLedgerSource = value;
                  RaisePropertyChanged("StockLedgerSource");
              }
          }

          public ObservableCollection<Stock_Register_Ledger> StockLedgerTarget
          {
              get { return _StockLedgerTarget; }
              set
              {
                  _StockLedgerTarget = value;
                  RaisePropertyChanged("StockLedgerTarget");
              }
          }

          /// <summary>
          /// Reloads the first defaults row into the shared settings. `RefreshJournal` reads its
          /// counter, so that row must exist before a blank journal is made.
          /// </summary>
          public void onLoad()
          {
              InventoryPlus.Library.Utility.Instance.DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
              IsNew = true;
          }

          /// <summary>
          /// The proposed number is the counter, or 1 when the counter is 0; a counter of 7
          /// proposes 7. Both line collections start empty.
          /// </summary>
          public void RefreshJournal()
          {

              SelectedStockheader = new Stock_register_header()
              {
                   ref_no = DefaultSettings.stockJournal_no == 0 ? 1 : DefaultSettings.stockJournal_no,
                   ref_dt = DateTime.Now,
                   ledger_type=JournalType
              };

             
              StockLedgerSource = new ObservableCollection<Stock_Register_Ledger>();
              StockLedgerTarget = new ObservableCollection<Stock_Register_Ledger>();
              IsNew = true;

          }

          /// <summary>
          /// Keeps only fields with a non-empty label. Ids are shifted in memory only: header ids
          /// 56–60 become 6–10 and detail ids 61–65 become 1–5.
          /// </summary>
          public void LoadCustomFields()
          {
              CustomfieldHeaderColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=56 and id<=60 and ifnull(label,'')!='' ").ToList();
              CustomfieldDetailsColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=61 and id<=65 and ifnull(label,'')!='' ").ToList();

              CustomfieldHeaderColl.ForEach(s=>s.Id=s.Id-50);
              CustomfieldDetailsColl.ForEach(s => s.Id = s.Id - 60);
          }

          /// <summary>
          /// The lookup uses `SelectedStockheader.ref_no` and `JournalType`, so a header carrying
          /// the wanted number must be set first.
          /// </summary>
          public bool FindJournal(long Id)
          {
              if (DBHelper.Instance.DbConnection.RecordCount<Stock_register_header>(" where ref_no=" + SelectedStockheader.ref_no +" and ledger_type="+ JournalType) > 0)
              {
                  SelectedStockheader = DBHelper.Instance.DbConnection.GetList<Stock_register_header>(" where ref_no=" + SelectedStockheader.ref_no + " and ledger_type=" + JournalType).FirstOrDefault();
                  
                  StockLedgerSource = DBHelper.Instance.DbConnection.GetList<Stock_Register_Ledger>(" where ref_no=" + SelectedStockheader.ref_no + " and ledger_type=" + JournalType +" and type='O'").ToObservableCollection();
                  StockLedgerTarget = DBHelper.Instance.DbConnection.GetList<Stock_Register_Ledger>(" where ref_no=" + SelectedStockheader.ref_no + " and ledger_type=" + JournalType + " and type='I'").ToObservableCollection();

                  // Snapshots each stored target quantity, which the update save compares against
                  // when setting `nil_stock`.
                  StockLedgerTarget.ForEach(s =>  s.qty_old = s.qty);
                  

                  foreach (Stock_Register_Ledger itm in StockLedgerSource)
                  {
                      // An item missing from the shared item list gets an empty name. Amount is
                      // rate × qty with nulls treated as 0, so rate 12.5 and qty 4 give 50.
                      itm.item_name = (from s in InventoryPlus.Library.Utility.Instance.ItemsColl where s.Id == itm.Item_Id select s.name).DefaultIfEmpty("").First();
                      itm.amount = (itm.rate.GetValueOrDefault() * itm.qty.GetValueOrDefault());
                  }

                  foreach (Stock_Register_Ledger itm in StockLedgerTarget)
                  {
                      itm.item_name = (from s in InventoryPlus.Library.Utility.Instance.ItemsColl where s.Id == itm.Item_Id select s.name).DefaultIfEmpty("").First();
                      itm.amount = (itm.rate.GetValueOrDefault() * itm.qty.GetValueOrDefault());
                  }


                  IsNew= false;
                  return true;


              }
              else
              {
                  // When no journal matches, a blank journal replaces the header, so the typed
                  // number becomes the counter's value.
                  RefreshJournal();
                  return false;
              }

             
          }
          
        
        /// <summary>
        /// saveType 1 inserts, 2 rewrites and 3 deletes. An exception rolls back and rethrows
        /// before `onLoad`; any other call reaches `onLoad`, even an unknown type.
        /// </summary>
        public void Save(int saveType)
        {
           if (saveType==1 && SelectedStockheader!=null)
            {
                using ( IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                   conn.Open();
                   using ( IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            // The number is re-read from the defaults table at save time, so it
                            // can differ from the one shown; a null counter counts as 1 and a
                            // result of 0 becomes 1.
                            SelectedStockheader.ref_no = conn.Query<long>("select max(ifnull(stockJournal_no,1)) from defaults").ToArray()[0];
                            if (SelectedStockheader.ref_no == 0)
                            { SelectedStockheader.ref_no = 1;}


                            SelectedStockheader.createdBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                            SelectedStockheader.createdOn = System.DateTime.Now;
                            SelectedStockheader.modifiedBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                            SelectedStockheader.modifiedOn = System.DateTime.Now;
                            conn.Insert(SelectedStockheader);
                            
                            // Each line is stamped with the header's number, date, ledger type and
                            // its "O"/"I" flag so that `FindJournal`'s filters find it again.
                            foreach (Stock_register itm in StockLedgerSource)
                            {

                                itm.ref_no = SelectedStockheader.ref_no;
                                itm.ref_dt = SelectedStockheader.ref_dt;
                                itm.ledger_type = SelectedStockheader.ledger_type;
                                itm.type = "O";

                                conn.Insert(itm);
                            }

                            foreach (Stock_register itm in StockLedgerTarget)
                            {

                                itm.ref_no = SelectedStockheader.ref_no;
                                itm.ref_dt = SelectedStockheader.ref_dt;
                                itm.ledger_type = SelectedStockheader.ledger_type;
                                itm.type = "I";

                                conn.Insert(itm);
                            }
                            
                            // Advances the counter past the number used, so `ref_no` 7 sets it to
                            // 8. This runs inside the same transaction as the inserts.
                            conn.Execute("update defaults set stockJournal_no= @ref_no ", new { ref_no = Convert.ToInt32(SelectedStockheader.ref_no) + 1 });
                                

                            tran.Commit();
                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            throw;
                        }

                    }


                }

            }

            // Rewrites the journal: deletes all its lines, updates the header, then reinserts
            // every line.
            if (saveType == 2 && SelectedStockheader != null)
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Execute("delete from  Stock_register where ref_no=@ref_no and ledger_type=@ledger_type", new { ref_no = SelectedStockheader.ref_no ,ledger_type=SelectedStockheader.ledger_type});

                            SelectedStockheader.modifiedBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                            SelectedStockheader.modifiedOn = System.DateTime.Now;
                            conn.Update(SelectedStockheader);

                            foreach (Stock_register itm in StockLedgerSource)
                            {
                                // Resetting Id to 0 makes each reinserted line a new row, since
                                // its old row was just deleted.
                                itm.Id = 0L ;
                                itm.ref_no = SelectedStockheader.ref_no;
                                itm.ref_dt = SelectedStockheader.ref_dt;
                                itm.ledger_type = SelectedStockheader.ledger_type;
                                itm.type = "O";

                                conn.Insert(itm);
                            }

                            foreach (Stock_register itm in StockLedgerTarget)
                            {

                                  
                                // Clears `nil_stock` only when a target quantity grew since
                                // loading: `qty_old` 5 and `qty` 8 clear it, while `qty` 3 leaves
                                // it unchanged.
                                if (itm.qty.GetValueOrDefault() > itm.qty_old.GetValueOrDefault()) 
                                {
                                    itm.nil_stock = 0;
                                }

                                itm.Id = 0L ;
                                itm.ref_no = SelectedStockheader.ref_no;
                                itm.ref_dt = SelectedStockheader.ref_dt;
                                itm.ledger_type = SelectedStockheader.ledger_type;
                                itm.type = "I";

                                conn.Insert(itm);
                            }



                            tran.Commit();
                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            throw;
                        }

                    }


                }

            }

            // Deletes the header and all its lines. The counter is not changed.
            if (saveType == 3 && SelectedStockheader != null)
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                              conn.Execute("delete from  Stock_register_header where ref_no=@ref_no and ledger_type=@ledger_type", new { ref_no = SelectedStockheader.ref_no, ledger_type = SelectedStockheader.ledger_type });
                              conn.Execute("delete from  Stock_register where ref_no=@ref_no and ledger_type=@ledger_type", new { ref_no = SelectedStockheader.ref_no, ledger_type = SelectedStockheader.ledger_type });

                            tran.Commit();
                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            throw;
                        }

                    }


                }

            }

           // Refreshes the shared defaults so the next `RefreshJournal` uses the advanced counter;
           // it also sets `IsNew` back to true.
           onLoad();

        }
       

    }

   
}
