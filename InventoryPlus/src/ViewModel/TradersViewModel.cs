/*
 * Backs a screen listing account heads for traders, customers or cash in hand. onLoad reads the
 * price information list and, depending on UserType, the matching heads sorted by name; for
 * traders and customers it also loads five custom field definitions renumbered to 1 to 5.
 * SaveTraders copies the name into the head field, then inserts, updates or deletes the selected
 * head in its own transaction. It stamps the current user and time on insert and update, and then
 * reloads. IsTraderExistInInvoice reports how many purchase, sales and cashbook rows use a head.
 */
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using GalaSoft.MvvmLight;
using InventoryPlus.Library;
using InventoryPlus.View;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using static InventoryPlus.Library.Utility;

namespace InventoryPlus.ViewModel
{
    public class TradersViewModel : ViewModelBase
    {
        public TradersViewModel()
        {
            if (this.IsInDesignMode)
            {

            }
        }

        #region Variable Declaration

        List<Business.Entities.Entities.Price_Informations> _PriceInformationsColl;
        int _Errors;
        private bool _isDeleteBtnEnable;
        private List<Heads> _TranderColl;
        Heads _SelectedItem;
        private List<Business.Entities.Entities.Custom_field_master> _customfieldmasterColl;

        #endregion

        #region Property

        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Must be set before onLoad, since it picks which account groups and custom fields are
        /// loaded.
        /// </summary>
        public UserTypes UserType
        {
            get;
            set;
        }

        public List<Business.Entities.Entities.Price_Informations> PriceInformationsColl
        {
            get { return _PriceInformationsColl; }
            set
            {
                _PriceInformationsColl = value;
                RaisePropertyChanged("PriceInformationsColl");
            }
        }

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

        public bool isDeleteBtnEnable
        {
            get
            {
                return _isDeleteBtnEnable;
            }
            set
            {
                _isDeleteBtnEnable = value;
                RaisePropertyChanged("isDeleteBtnEnable");
            }
        }

        public List<Heads> TranderColl
        {
            get
            {
                return _TranderColl;
            }
            set
            {
                _TranderColl = value;
                RaisePropertyChanged("TranderColl");
            }
        }

        public Heads SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            set
            {
                // A null value keeps the previous selection but still raises SelectedItem. A
                // positive Id enables delete and any other Id disables it; for example, Id 12
                // enables and Id 0 disables.
                if (value != null)
                {
                    _SelectedItem = value;
                    if (_SelectedItem.Id > 0)
                    {
                        isDeleteBtnEnable = true;
                    }
                    else { isDeleteBtnEnable = false; }
                    RaisePropertyChanged("isDeleteBtnEnable");
                }

                RaisePropertyChanged("SelectedItem");

            }
        }

        public List<Business.Entities.Entities.Custom_field_master> CustomfieldmasterColl
        {
            get { return _customfieldmasterColl; }
            set
            {
                _customfieldmasterColl = value;
                RaisePropertyChanged("CustomfieldmasterColl");
            }
        }

        #endregion

        #region Method

        public void onLoad()
        {
            PriceInformationsColl = DBHelper.Instance.DbConnection.GetList<Price_Informations>().ToList();

            // Starts empty, so a UserType other than the three handled below leaves an empty list
            // rather than the previous one.
            TranderColl = new List<Heads>();
            SQLiteConnection db = DBHelper.Instance.DbConnection;
            if (UserType == UserTypes.Trader)
            {
                // Traders are heads in the trade creditor, sundry creditor or sundry debtor groups
                // configured on Utility.Instance.
                TranderColl = db.GetList<Heads>("Where Group_Id = @TradeCreditor or Group_Id = @SundryCreditor or Group_Id = @SundryDebtor", new { TradeCreditor = Utility.Instance.TradeCreditor, SundryCreditor = Utility.Instance.SundryCreditor, SundryDebtor = Utility.Instance.SundryDebtor }).OrderBy(s => s.name).ToList();

                // Only rows 36 to 40 with a non-blank label are taken.
                CustomfieldmasterColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=36 and id<=40 and ifnull(label,'')!='' ").ToList();

                // Ids are shifted down by 35 so they run from 1 to 5 (36 becomes 1, 40 becomes 5).
                // This changes the loaded objects after the setter has already raised its change
                // notification.
                CustomfieldmasterColl.ForEach(s => s.Id = s.Id - 35);



            }
            else if (UserType == UserTypes.Customer)
            {
                // Customers swap the trade creditor group for trade debtor and use custom field
                // rows 31 to 35, shifted by 30 to the same 1 to 5 range.
                TranderColl = db.GetList<Heads>("Where  Group_Id = @TradeDebtor or Group_Id = @SundryCreditor or Group_Id = @SundryDebtor", new { TradeDebtor = Utility.Instance.TradeDebtor, SundryCreditor = Utility.Instance.SundryCreditor, SundryDebtor = Utility.Instance.SundryDebtor }).OrderBy(s => s.name).ToList();

                CustomfieldmasterColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=31 and id<=35 and ifnull(label,'')!='' ").ToList();

                CustomfieldmasterColl.ForEach(s => s.Id = s.Id - 30);


            }
            else if (UserType == UserTypes.Case_In_Hand)
            {
                // Cash in hand lists only heads in the cash account group and does not touch
                // CustomfieldmasterColl, which keeps whatever an earlier load put there.
                TranderColl = db.GetList<Heads>(new { Group_Id = Utility.Instance.CashAccount }).OrderBy(s => s.name).ToList();
            }

            isDeleteBtnEnable = false;
        }
        /// <summary>
        /// Each query returns a single count row, read with ToArray()[0]. Purchase headers of type
        /// 'O' are left out of the purchase count, while sales and cashbook rows are counted
        /// whatever their type.
        /// </summary>
        public void IsTraderExistInInvoice(long Id, out long purchase, out long sales, out long Ledger)
        {
            SQLiteConnection db = DBHelper.Instance.DbConnection;
            purchase = db.Query<long>("select count(*) from Purchase_header where Head_Id=@Head_Id and type!='O'", new { Head_Id = Id }).ToArray()[0];
            sales = db.Query<long>("select count(*) from Sales_header where Head_Id=@Head_Id", new { Head_Id = Id }).ToArray()[0];
            Ledger = db.Query<long>("select count(*) from cashbook where Head_Id=@Head_Id", new { Head_Id = Id }).ToArray()[0];
        }
        public void SaveTraders(Int32 saveType)
        {
            // The head field is overwritten from name before every save type, including delete,
            // whenever both the selection and its name are set.
            if (_SelectedItem != null && _SelectedItem.name != null)
            {
                _SelectedItem.head = _SelectedItem.name;
            }

            if (saveType == 1 && _SelectedItem != null)
            {
                // Insert, update and delete each open a fresh connection and transaction. A
                // failure rolls back and rethrows, which skips the reload at the end.
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            // Insert and update record the current user's id and the local time as
                            // the modifier before writing; delete does not.
                            _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                            _SelectedItem.modifiedOn = DateTime.Now;
                            // The key returned by Insert is converted to long and written back, so
                            // the selection now carries its database Id.
                            _SelectedItem.Id = Convert.ToInt64(conn.Insert(_SelectedItem));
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

            if (saveType == 2 && _SelectedItem != null)
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                            _SelectedItem.modifiedOn = DateTime.Now;
                            conn.Update(_SelectedItem);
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

            if (saveType == 3 && _SelectedItem != null)
            {
                using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            conn.Delete(_SelectedItem);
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
            // The reload runs for every saveType, even values other than 1 to 3, and disables
            // delete. SelectedItem is not reassigned, though, and still refers to the object just
            // saved.
            onLoad();
        }
        #endregion
    }
}
