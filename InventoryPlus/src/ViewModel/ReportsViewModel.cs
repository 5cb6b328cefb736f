/*
 * Two view models read and write a SQLite database through the shared `DBHelper` connection and
 * Dapper-style helpers such as `GetList`, `Insert`, `Update` and `Delete`. `ReportsViewModel`
 * loads the user list and searches sales headers with a caller-built filter, attaching creator and
 * modifier user objects to each result. `AccountInfoViewModel` lists ledger heads and groups,
 * leaving out the trade creditor and trade debtor groups. It keeps a deep-cloned copy of the
 * selected head and saves it according to a numeric save type, each save running in its own
 * transaction. After a successful save it reloads both lists.
 */
using System;
using System.Data;
using GalaSoft.MvvmLight;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using NLog;
using System.Data.SQLite;
using System.Collections;
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;


namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Exposes the user list for binding and builds sales-header search results for reports.
    /// </summary>
    public class ReportsViewModel : ViewModelBase
    {
         private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
         private List<Users> _UsersColl;
       
         /// <summary>
         /// Skips the database load at design time, so the designer never opens a connection.
         /// </summary>
         public ReportsViewModel() 
         {
           if (IsInDesignMode==false)
           {
               LoadContent();
           }
         }

         public List<Users> UsersColl
         {
             get { return _UsersColl; }
             set
             {
                 _UsersColl = value;
                 RaisePropertyChanged("UsersColl");
             }
         }

        /// <summary>
        /// Replaces `UsersColl` through its setter, so bound views receive the change notification.
        /// </summary>
        public void LoadContent()
         {
             UsersColl = DBHelper.Instance.DbConnection.GetList<Users>().ToList();
         }

         /// <summary>
         /// `condition` is pasted as raw SQL after "where", so it must be a non-empty SQLite
         /// predicate over sales-header columns; results come back sorted by `bill_no`.
         /// </summary>
         public List<Sales_header> SearchInvoiceByCashiers(string condition)
         {
             _logger.Debug("Started");
                     
             // Users are read fresh on every call instead of reusing `UsersColl`, so the lookups
             // see the current table.
             IEnumerable<Users> UserColl = DBHelper.Instance.DbConnection.GetList<Users>();

             
             var query1 = new List<Sales_header>();
             query1 = DBHelper.Instance.DbConnection.GetList<Sales_header>("where " + condition + "   order by bill_no").ToList();

             foreach (Sales_header itm in query1)
             {

                 // A null `createdBy` leaves `CreatedUser` unset, and an Id with no matching user
                 // gives null; each lookup is a linear scan of the user list.
                 if (itm.createdBy.HasValue)
                     itm.CreatedUser = UserColl.Where(s => s.Id == itm.createdBy.Value).FirstOrDefault();

                 if (itm.modifiedBy.HasValue)
                     itm.ModifiedUser = UserColl.Where(s => s.Id == itm.modifiedBy.Value).FirstOrDefault();


             }

               _logger.Debug("Completed");

             return query1;

         }
         

    }

    /// <summary>
    /// Edits ledger heads: it lists heads and groups and saves the selected head as an insert,
    /// update or delete.
    /// </summary>
    public class AccountInfoViewModel:ViewModelBase
       {
           private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
           private int _Errors;
           private bool _isDeleteBtnEnable;
           /// <summary>
           /// Groups available for selection, sorted by name, with the trade creditor and trade
           /// debtor groups excluded.
           /// </summary>
           private List<Heads_groups> _GroupColl;
           private List<Heads> _LedgerColl;
           private Heads _SelectedItem;

         public AccountInfoViewModel() 
         {
           if (IsInDesignMode==false)
           {
               LoadContent();
           }
         }

        public int Errors
        {
            get { return _Errors; }
            set
            {
                _Errors = value;

                RaisePropertyChanged("Errors");
            }
        }

        public bool isDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set
            {
                _isDeleteBtnEnable = value;

                RaisePropertyChanged("isDeleteBtnEnable");
            }
        }

        public List<Heads_groups> GroupColl
        {
            get { return _GroupColl; }
            set
            {
                _GroupColl = value;
                RaisePropertyChanged("GroupColl");
            }
        }

        public List<Heads> LedgerColl
        {
            get { return _LedgerColl; }
            set
            {
                _LedgerColl = value;
                RaisePropertyChanged("LedgerColl");
            }
        }

        /// <summary>
        /// Stores a deep clone, so edits stay off the list item until `Save` and `LoadContent` run.
        /// An Id above 0 marks a stored head and enables delete; Id 0 marks a new head. A null
        /// value keeps the previous selection but still raises the change.
        /// </summary>
        public Heads SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                if (value != null)
                {
                    _SelectedItem=value.DeepClone();

                    if (_SelectedItem.Id > 0)
                        isDeleteBtnEnable = true;
                    else
                        isDeleteBtnEnable = false;

                    RaisePropertyChanged("isDeleteBtnEnable");
                    
                }
          
                 RaisePropertyChanged("SelectedItem");

            }
        }

        /// <summary>
        /// Both queries leave out the `TradeCreditor` and `TradeDebtor` ids: heads are filtered by
        /// `Group_Id`, groups by their own `Id`. Groups are sorted by name in memory.
        /// </summary>
        public void LoadContent ()
        {
            LedgerColl = DBHelper.Instance.DbConnection.GetList<Heads>(" where Group_Id !=" + InventoryPlus.Library.Utility.Instance.TradeCreditor + " and  Group_Id !=" + InventoryPlus.Library.Utility.Instance.TradeDebtor).ToList();
            GroupColl = DBHelper.Instance.DbConnection.GetList<Heads_groups>(" where Id !=" + InventoryPlus.Library.Utility.Instance.TradeCreditor + " and  Id !=" + InventoryPlus.Library.Utility.Instance.TradeDebtor).OrderBy(s => s.Group_Name).ToList();
        }

        /// <summary>
        /// Returns three reference counts for head `Id`, and a nonzero count means the head is in
        /// use. `purchase` counts item groups naming it as purchase or purchase-return head,
        /// `sales` does the same for sales heads, and `Ledger` counts cashbook rows. Each count
        /// query returns one row.
        /// </summary>
        public void IsLedgerExistInTransaction(long Id, out long purchase, out long sales, out long Ledger)
        {

            SQLiteConnection conn = DBHelper.Instance.DbConnection;
            purchase = conn.Query<long>("select count(*) from Item_groups where purchase_Head_Id=@Head_Id or purchaseReturn_Head_Id=@Head_Id ", new {Head_Id= Id }).ToArray()[0];
            sales = conn.Query<long>("select count(*)  from Item_groups where sales_Head_Id=@Head_Id or SalesReturn_Head_Id=@Head_Id ",new { Head_Id = Id }).ToArray()[0];
            Ledger = conn.Query<long>("select count(*) from cashbook where Head_Id=@Head_Id", new { Head_Id = Id }).ToArray()[0];



        }
        
        
        /// <summary>
        /// Save if selected Item is not null otherwise dont Save 
        /// </summary>
        /// <param name="saveType">1=new, 2=update, 3=delete</param>
        public void Save(int saveType )
        {
            // Set only after a commit, so the lists are reloaded only when a save succeeded.
            bool IsModified = false;


              // Copies `name` into `head` before any branch, so when `name` is set the two match
              // for every save type.
              if (_SelectedItem != null)
              {
                  if (_SelectedItem.name != null)
                      _SelectedItem.head = _SelectedItem.name;
             }

           if (saveType==1 && _SelectedItem !=null)
            {
                // Each branch opens its own connection and transaction. On an exception the
                // transaction is rolled back and the exception rethrown, which also skips the
                // reload.
                using ( IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                   conn.Open();
                   using ( IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        { 
                            // For sundry creditor or debtor groups `name` is reset from `head`. If
                            // `name` was null and `head` is "X", `name` becomes "X".
                            if (InventoryPlus.Library.Utility.Instance.SundryCreditor== _SelectedItem.Group_Id || 
                                InventoryPlus.Library.Utility.Instance.SundryDebtor == _SelectedItem.Group_Id)
                            {
                                _SelectedItem.name = _SelectedItem.head;
                            }
                             _SelectedItem.modifiedBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                             _SelectedItem.modifiedOn = System.DateTime.Now;
                             // Writes the new key back, so the selection now has Id > 0 and
                             // behaves as a stored head.
                             _SelectedItem.Id=Convert.ToInt64(conn.Insert(_SelectedItem));
                            tran.Commit();
                            IsModified = true;
                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            throw;
                        }

                    }
                   

                }

            }

            // Update branch: stamps the modifier and time, then writes the whole head.
            if (saveType == 2 && _SelectedItem != null)
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            _SelectedItem.modifiedBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                            _SelectedItem.modifiedOn = System.DateTime.Now;
                            conn.Update(_SelectedItem);

                            tran.Commit();
                            IsModified = true;
                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            throw;
                        }


                    }
                   

                }

            }

            // Delete branch: removes the head row by key without checking the reference counts.
            if (saveType == 3 && _SelectedItem != null)
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Delete<Heads>( _SelectedItem);
                            tran.Commit();
                            IsModified = true;
                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            throw;
                        }

                    }


                }

            }

            // A `saveType` outside 1–3 changes nothing. The reload replaces the lists but leaves
            // `SelectedItem` as it was.
            if (IsModified == true)
            {
                LoadContent();
            }
        }

       }
    
}
