/*
 * Backs an item group editing screen. onLoadItemsGroups fills the stock type choices. When the
 * user has master entry contributor or view rights, it also reloads every group into the shared
 * Utility.Instance.ItemsGroups collection, along with the purchase and sales ledger heads, and
 * then starts a blank selection. SaveGroup inserts, updates or deletes the selected group, each on
 * its own connection and transaction, and reloads after insert and delete. The selection setter
 * and the access check on the delete flag decide which buttons the view enables.
 */
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using GalaSoft.MvvmLight;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using static InventoryPlus.Library.Utility;

namespace InventoryPlus.ViewModel
{
    public class ItemsGroupsViewModel : ViewModelBase
    {
        public ItemsGroupsViewModel()
        {
            if (this.IsInDesignMode)
            {

            }
        }
        #region Variable Declaration

        List<ChoiceList> _StockType;
        List<Heads> _PurchaseLedgerColl;
        List<Heads> _SalesLedgerColl;

        Item_groups _SelectedGroupItem;

        int _Errors;
        private bool _isDeleteBtnEnable;
        private bool _IsGroupEditEnable;
        #endregion

        #region Property

        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads the collection held by Utility.Instance rather than a field, so it changes only
        /// when onLoadItemsGroups replaces that collection; this is why the reload raises
        /// ItemsGroups by hand.
        /// </summary>
        public ObservableCollection<Item_groups> ItemsGroups
        {
            get { return Utility.Instance.ItemsGroups; }
        }

        public List<ChoiceList> StockType
        {
            get { return _StockType; }
            set
            {
                _StockType = value;
                RaisePropertyChanged("StockType");
            }
        }

        public List<Heads> PurchaseLedgerColl
        {
            get { return _PurchaseLedgerColl; }
            set
            {
                _PurchaseLedgerColl = value;
                RaisePropertyChanged("PurchaseLedgerColl");
            }
        }

        public List<Heads> SalesLedgerColl
        {
            get { return _SalesLedgerColl; }
            set
            {
                _SalesLedgerColl = value;
                RaisePropertyChanged("SalesLedgerColl");
            }
        }

        public Item_groups SelectedGroupItem
        {
            get
            {
                return _SelectedGroupItem;
            }
            set
            {
                // Edit is re-enabled on every assignment before the checks, so only a group with
                // Id 1 ends up locked. For example, Id 5 enables edit and delete, Id 1 enables
                // delete but disables edit, and Id 0 leaves the delete flag as it was.
                IsGroupEditEnable = true;
                // A null value is not stored, so the previous selection stays, but the three
                // notifications below still fire.
                if (value != null)
                {
                    _SelectedGroupItem = value;
                    if (_SelectedGroupItem.Id > 0)
                    {
                        IsDeleteBtnEnable = true;
                        if (_SelectedGroupItem.Id == 1)
                        {
                            IsGroupEditEnable = false;
                        }
                    }
                }
                RaisePropertyChanged("SelectedGroupItem");
                RaisePropertyChanged("IsGroupEditEnable");
                RaisePropertyChanged("IsDeleteBtnEnable");
            }
        }

        public string SelectedUnitType { get; set; }


        public int Errors
        {
            get
            {
                return _Errors;
            }
            set
            {
                _Errors = value;
                RaisePropertyChanged("Errors");
            }
        }
        public bool IsDeleteBtnEnable
        {
            get
            {
                return _isDeleteBtnEnable;
            }
            set
            {
                // Without contributor rights the flag is forced false whatever is assigned, so the
                // selection setter cannot enable delete for view-only users.
                if (!Utility.Instance.GrantAccess(AccessRights.MasterEntryContributor))
                    _isDeleteBtnEnable = false;
                else
                    _isDeleteBtnEnable = value;
                RaisePropertyChanged("IsDeleteBtnEnable");
            }
        }

        public bool IsGroupEditEnable
        {
            get { return _IsGroupEditEnable; }
            set
            {
                _IsGroupEditEnable = value;
                RaisePropertyChanged("IsGroupEditEnable");
            }
        }
        #endregion

        #region Method

        public void onLoadItemsGroups()
        {
            // Each StockType enum member becomes a choice whose Id is its integer value and whose
            // DisplayName comes from Extensions.GetDescription.
            StockType = Enum.GetValues(typeof(StockType))
                 .Cast<StockType>()
                 .Select(_stockType => new ChoiceList()
                 {
                     Id = (int)_stockType,
                     DisplayName = Extensions.GetDescription(_stockType)
                 })
                 .ToList();
            RaisePropertyChanged("StockType");
            // Users with neither right skip the reload, so the groups collection and both ledger
            // lists keep whatever they held before.
            if (Utility.Instance.GrantAccess(AccessRights.MasterEntryContributor)
                || Utility.Instance.GrantAccess(AccessRights.MasterEntryView))
            {
                SQLiteConnection db = DBHelper.Instance.DbConnection;
                Utility.Instance.ItemsGroups = new ObservableCollection<Item_groups>(DBHelper.Instance.DbConnection.GetList<Item_groups>());
                RaisePropertyChanged("ItemsGroups");
                // Ledger heads are filtered by the group ids configured on Utility.Instance, one
                // list for purchase accounts and one for sales accounts.
                PurchaseLedgerColl = db.GetList<Heads>(new { Group_Id = Utility.Instance.AccountPurchase }).ToList();
                SalesLedgerColl = db.GetList<Heads>(new { Group_Id = Utility.Instance.AccountSales }).ToList();

            }
            // Resetting to a fresh group with both flags false goes through the selection setter,
            // which enables editing. Delete is then turned off explicitly, because the setter only
            // changes it for a positive Id.
            SelectedGroupItem = new Item_groups { show_expiredt = false, show_batchno = false };
            IsDeleteBtnEnable = false;
            IsGroupEditEnable = true;
        }
        /// <summary>
        /// Counts Items rows whose group_Id equals GpId and returns true for any nonzero count. For
        /// example, 3 linked items give true and none gives false, so a caller can tell whether the
        /// group is still in use.
        /// </summary>
        public Boolean GroupNameExistInItem(long GpId)
        {
           
                System.Data.SQLite.SQLiteConnection db = DBHelper.Instance.DbConnection;
                return db.Query<long>("select count(*) from Items where group_Id=@gpNm", new {gpNm=GpId }).ToArray()[0] == 0 ? false : true;

        }
        /// <summary>
        /// saveType 1 inserts, 2 updates and 3 deletes the selected group; any other value, or a
        /// null selection, does nothing.
        /// </summary>
        public void SaveGroup(Int32 saveType)
        {
            if (saveType == 1 && _SelectedGroupItem != null)
            {
                // Each branch opens its own connection from the connection string instead of the
                // shared DbConnection. On any exception it rolls back and rethrows, which also
                // skips the reload that follows.
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            // The key returned by Insert is written back into the selection,
                            // though the reload just after replaces the selection with a blank
                            // group.
                            _SelectedGroupItem.Id = Convert.ToInt64(conn.Insert(_SelectedGroupItem));
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            tran.Rollback();
                            throw;
                        }
                    }
                }
                onLoadItemsGroups();
            }
            // Unlike insert and delete, an update does not call onLoadItemsGroups, so the current
            // selection stays in place.
            if (saveType == 2 && _SelectedGroupItem != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            var _item_groups = DBHelper.Instance.DbConnection.GetList<Item_groups>("where Id=@Id", new { Id = _SelectedGroupItem.Id }).FirstOrDefault();
                            conn.Update(_SelectedGroupItem);
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            tran.Rollback();
                            throw;
                        }
                    }
                }
            }

            if (saveType == 3 && _SelectedGroupItem != null)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Delete<Business.Entities.Entities.Item_groups>(_SelectedGroupItem.Id);
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            tran.Rollback();
                            throw;
                        }
                    }
                }
                onLoadItemsGroups();
            }
        }
        #endregion
    }
}
