/*
 * Drives the brokerage maintenance screen. It lists brokerage records, the trader accounts they
 * can be linked to and the brokerage type choices, and it tracks which record is selected. onLoad
 * fills every bound list from the shared database connection, and the selected item decides
 * whether deleting is offered. SaveBroker writes the selected record through its own connection
 * and transaction, then calls onLoad again so the bound lists match the database.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using Common.Utilities;
using Business.Entities;
using Business.Entities.Entities;
using GalaSoft.MvvmLight;
using InventoryPlus.DataSet;
using Dapper;
using InventoryPlus.Library;

namespace InventoryPlus.ViewModel
{
    public class BrokerageViewModel : ViewModelBase
    {
        /// <summary>
        /// The logger is keyed to the declaring type, which is found by reflection on the static
        /// initializer.
        /// </summary>
        static NLog.Logger _logger = NLog.LogManager
                     .GetCurrentClassLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #region Bindings
        /// <summary>
        /// Backing fields for the bound properties; each property setter raises PropertyChanged
        /// under the property's own name.
        /// </summary>
        int _Errors;
        bool _isDeleteBtnEnable;
        List<Brokerage> _BrokerColl;
        List<Heads> _TranderColl;
        Brokerage _SelectedItem;
        List<ChoiceList> _BrokerageType;

        #endregion

        #region CONSTRUCTOR

        public BrokerageViewModel()
        {
            if (IsInDesignMode)
            {
                // Code runs in Blend --> create design time data.
            }
        }

        #endregion

        #region PUBLIC PROPERTIES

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

        public List<Brokerage> BrokerColl
        {
            get { return _BrokerColl; }
            set
            {
                _BrokerColl = value;
                RaisePropertyChanged("BrokerColl");
            }
        }

        public List<Heads> TranderColl
        {
            get { return _TranderColl; }
            set
            {
                _TranderColl = value;
                RaisePropertyChanged("TranderColl");
            }
        }

        /// <summary>
        /// A null value keeps the previous selection and the delete flag but still raises
        /// SelectedItem. A record with Id above zero is taken as already stored, so delete is
        /// enabled; Id 0 marks a new, unsaved record.
        /// </summary>
        public Brokerage SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                if (value != null)
                {
                    _SelectedItem = value;
                    if (_SelectedItem.Id > 0)
                    {
                        isDeleteBtnEnable = true;
                    }
                    else
                    {
                        isDeleteBtnEnable = false;
                    }

                    RaisePropertyChanged("isDeleteBtnEnable");
                }

                RaisePropertyChanged("SelectedItem");
            }
        }

        public List<ChoiceList> BrokerageType
        {
            get { return _BrokerageType; }
            set
            {
                _BrokerageType = value;
                RaisePropertyChanged("BrokerageType");
            }
        }

        #endregion

        #region PUBLIC FUNCTIONS

        public void onLoad()
        {
            //Load Broker list
            BrokerColl = (DBHelper.Instance.DbConnection.GetList<Brokerage>().OrderBy(s => s.name)).ToList();
            // Trader accounts are heads in any of three groups, trade debtor, sundry creditor or
            // sundry debtor, with the group ids supplied by Utility.
            TranderColl = DBHelper.Instance.DbConnection.GetList<Heads>("Where  Group_Id = @TradeDebtor" +
                " or Group_Id = @SundryCreditor" +
                " or Group_Id = @SundryDebtor",
                new
                {
                    TradeDebtor = Utility.Instance.TradeDebtor,
                    SundryCreditor = Utility.Instance.SundryCreditor,
                    SundryDebtor = Utility.Instance.SundryDebtor
                }).OrderBy(s => s.name).ToList();
            // Inserting into the list does not go through the setter, so TranderColl is raised
            // again by hand below. Index 0 is an empty head, which gives a blank choice.
            TranderColl.Insert(0, new Heads());
            // The "All" entry (Id -1) is offered only while no brokerage uses Head_Id -1. For
            // example, if one stored brokerage already has Head_Id -1, the list is just the blank
            // entry followed by the sorted traders.
            if ((BrokerColl.Count(s => s.Head_Id == -1)) == 0)
            {
                TranderColl.Insert(1, new Heads() { Id = -1, name = "All" });
            }

            RaisePropertyChanged("TranderColl");


            //Load Brokerage Types
            BrokerageType = Enum.GetValues(typeof(Utility.BrokerageType))
                        .Cast<Utility.BrokerageType>()
                        .Select(_BrokerageType => new ChoiceList()
                        {
                            Id = (int)_BrokerageType,
                            DisplayName = _BrokerageType.GetDescription()
                        }).ToList();

            RaisePropertyChanged("BrokerageType");

            // Nothing is selected right after a load, so delete starts disabled.
            isDeleteBtnEnable = false;
        }

        /// <summary>
        /// Counts the Sales_header rows whose Brokerage_Id equals Id. A COUNT query always returns
        /// exactly one row, so element 0 is the count, and a result of 0 means no invoice refers to
        /// this brokerage.
        /// </summary>
        public void IsTraderExistInInvoice(long Id, out long sales)
        {
            var conn = DBHelper.Instance.DbConnection;

            var _sales = conn.Query<long>("select count(*) from Sales_header where Brokerage_Id=@Brokerage_Id",
                new { Brokerage_Id = Id }).ToArray();

            sales = _sales[0];
        }

        /// <summary>
        /// saveType 1 inserts, 2 updates and 3 deletes the selected record; any other value writes
        /// nothing but still reloads. Each branch opens a fresh SQLite connection with its own
        /// transaction, and a failure rolls back and rethrows, so onLoad is skipped on error.
        /// </summary>
        public void SaveBroker(int saveType)
        {
            if (saveType == 1) //Save
            {
                if (_SelectedItem != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();

                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                                _SelectedItem.modifiedOn = DateTime.Now;

                                // Insert returns the new key, which is stored back into Id so the
                                // record in memory matches its saved row.
                                _SelectedItem.Id = Convert.ToInt64(conn.Insert(_SelectedItem));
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
            }
            else if (saveType == 2) //Update
            {
                if (_SelectedItem != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();

                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                                _SelectedItem.modifiedOn = DateTime.Now;

                                // Update stamps the current user and time first, as insert does,
                                // so both record who last changed the row.
                                conn.Update(_SelectedItem);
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
            }
            else if (saveType == 3) //Delete
            {
                if (_SelectedItem != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();

                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                // Delete does not stamp modifiedBy or modifiedOn, since the row is
                                // removed.
                                conn.Delete(_SelectedItem);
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
            }

            // Reloading replaces BrokerColl with new objects, so SelectedItem still points at the
            // old instance until the view picks again.
            onLoad();
        }
        #endregion
    }
}
