/*
 * Backs a report configuration screen. It loads every Reports_Info row through the shared DBHelper
 * connection, sorted by report type and then by name, and builds a list of report-type choices
 * from the ReportTypes enum. It also tracks the selected row and whether that row may be deleted.
 * Setting SelectedReportsInfo copies the row's name into SelectedReport and turns delete on or
 * off, but IsDeleteBtnEnable applies an access check on top of that. Writes go through
 * SaveReportInfo or SaveReport, each on its own SQLite connection inside a transaction;
 * SaveReportInfo then reloads the list, which resets the selection to a blank row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dapper;

// c1.wpf tools
using C1.WPF.DataGrid;
// Using for logging
using System.Reflection;
using NLog;

using GalaSoft.MvvmLight;
// Using Business Enityy
using Business.Entities.Entities;
using Business.Entities;
using System.Data.SQLite;
using InventoryPlus.DataSet;
using System.Windows;
using System.Data;
using InventoryPlus.Library;
using Common.Utilities;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Exposes the report list, the type choices and the current selection for binding, and raises
    /// PropertyChanged through the ViewModelBase helper.
    /// </summary>
    public class ReportConfigViewModel : ViewModelBase
    {
        private List<Reports_Info> _ReportsInfo;
        private Reports_Info _SelectedReportsInfo;
        private int _UnitErrors;
        private List<ChoiceList> _ReportTypes;
        /// <summary>
        /// Holds the delete flag only after the access check in IsDeleteBtnEnable, so it can be
        /// false even when true was assigned.
        /// </summary>
        private bool _isDeleteBtnEnable;
        #region Constructors

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportConfigViewModel"/> class.
        /// </summary>
        public ReportConfigViewModel()
        {
            // The designer also creates view models, so the load is skipped there and no database
            // query runs at design time.
            if (!IsInDesignMode)
            {
                onLoadReportInfo();
            }
        }
        #endregion

        #region Public Property

        /// <summary>
        /// Gets or sets the report information list.
        /// </summary>
        /// <value>
        /// The report information list.
        /// </value>
        public List<Business.Entities.Entities.Reports_Info> ReportsInfo
        {
            get { return _ReportsInfo; }
            set
            {
                _ReportsInfo = value;
                this.RaisePropertyChanged("ReportsInfo");
            }
        }
        /// <summary>
        /// Gets or sets the selected report information.
        /// </summary>
        /// <value>
        /// The selected report information.
        /// </value>
        public Reports_Info SelectedReportsInfo
        {
            get { return _SelectedReportsInfo; }
            set
            {
                // A null value leaves the previous selection and SelectedReport untouched, but
                // PropertyChanged is still raised below.
                if (value != null)
                {
                    _SelectedReportsInfo = value;
                    // The flag is cleared first so that a row without a name always ends up not
                    // deletable, and only a named row turns it back on.
                    IsDeleteBtnEnable = false;
                    // For example, a row named "Monthly" sets SelectedReport to "Monthly" and
                    // requests delete. A new Reports_Info with a null name sets SelectedReport to
                    // "" and leaves delete off.
                    if (_SelectedReportsInfo.name != null && _SelectedReportsInfo.name.Length > 0)
                    {
                        IsDeleteBtnEnable = true;
                        SelectedReport = _SelectedReportsInfo.name;
                        this.RaisePropertyChanged("IsDeleteBtnEnable");
                    }
                    else
                    {
                        SelectedReport = "";
                    }
                }
                this.RaisePropertyChanged("SelectedReportsInfo");
            }
        }
        /// <summary>
        /// Gets or sets the name of the selected report.
        /// </summary>
        /// <value>
        /// The name of the selected report.
        /// </value>
        public String SelectedReport { get; set; }
        /// <summary>
        /// Gets or sets the validation errors.
        /// </summary>
        /// <value>
        /// The validation errors.
        /// </value>
        public int UnitErrors
        {
            get { return _UnitErrors; }
            set
            {
                _UnitErrors = value;
                this.RaisePropertyChanged("UnitErrors");
            }
        }

        /// <summary>
        /// Report types binding data.
        /// </summary>
        public List<ChoiceList> ReportTypesColl
        {
            get { return _ReportTypes; }
            set
            {
                _ReportTypes = value;
                this.RaisePropertyChanged("ReportTypesColl");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is delete button enable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is delete button enable; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set
            {
                // Without MasterEntryContributor rights, every assignment stores false. For
                // example, assigning true for a user who may only view still yields false.
                if (!InventoryPlus.Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryContributor))
                {
                    _isDeleteBtnEnable = false;
                }
                else
                {
                    _isDeleteBtnEnable = value;
                }
                this.RaisePropertyChanged("IsDeleteBtnEnable");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// On loads the report information.
        /// </summary>
        public void onLoadReportInfo()
        {
            // GetList with no condition reads the whole table; the rows are grouped by report_type
            // and sorted by name within each group.
            ReportsInfo = DBHelper.Instance.DbConnection.GetList<Business.Entities.Entities.Reports_Info>()
                                                    .OrderBy(s => s.report_type)
                                                    .ThenBy(s => s.name)
                                                    .ToList();
            // Builds one ChoiceList per enum member: Id is the member's numeric value and
            // DisplayName comes from GetDescription.
            ReportTypesColl = Enum.GetValues(typeof(InventoryPlus.Library.Constants.ReportTypes))
                                        .Cast<InventoryPlus.Library.Constants.ReportTypes>()
                                        .Select(_reportType => new ChoiceList
                                        {
                                            Id = (int)_reportType,
                                            DisplayName = _reportType.GetDescription()
                                        }).ToList();
            this.RaisePropertyChanged("StockType");
            // A fresh Reports_Info has an empty name, so the setter blanks SelectedReport and
            // leaves the form ready for a new entry.
            SelectedReportsInfo = new Reports_Info();
            IsDeleteBtnEnable = false;
        }

        /// <summary>
        /// Gets the sales item.
        /// </summary>
        /// <returns></returns>
        public Sales_header getSalesItem()
        {
            // Takes the first row of an unfiltered read of the table, or null when the table has
            // no rows.
            return DBHelper.Instance.DbConnection.GetList<Sales_header>().FirstOrDefault();
        }

        /// <summary>
        /// Gets all customers.
        /// </summary>
        /// <returns></returns>
        public List<Business.Entities.Entities.Heads> getAllCustomers()
        {
            // Returns the Heads whose Group_Id equals any of four group ids held by Utility, bound
            // as named parameters and sorted by name.
            return DBHelper.Instance.DbConnection.GetList<Heads>("Where Group_Id = @TradeDebtor or Group_Id = @SundryCreditor or Group_Id = @SundryDebtor or Group_Id = @CashAccount",
                                                                 new
                                                                 {
                                                                     TradeDebtor = Utility.Instance.TradeDebtor,
                                                                     SundryCreditor = Utility.Instance.SundryCreditor,
                                                                     SundryDebtor = Utility.Instance.SundryDebtor,
                                                                     CashAccount = Utility.Instance.CashAccount
                                                                 }).OrderBy(s => s.name).ToList();
        }

        /// <summary>
        /// Saves the report.
        /// </summary>
        /// <param name="rpt">The report information.</param>
        public void SaveReport(Business.Entities.Entities.Reports_Info rpt)
        {
            // Opens a separate connection from the connection string instead of using the shared
            // DbConnection, so the transaction covers only this update.
            using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();
                // Unlike SaveReportInfo, this method does not reload afterwards, so ReportsInfo
                // keeps its old contents until onLoadReportInfo is called.
                using (var trans = conn.BeginTransaction())
                {
                    try
                    {
                        conn.Update(rpt);
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        // Rolls back the partial work, then rethrows the original exception to the
                        // caller with its stack intact.
                        trans.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the type of the report information.
        /// </summary>
        /// <param name="saveType">Type of the save.</param>
        public void SaveReportInfo(int saveType)
        {
            // saveType 1 inserts, 2 updates and 3 deletes the current selection. Any other value
            // writes nothing but still triggers the reload at the end. A null selection also skips
            // the write.
            if (saveType == 1)
            {
                if (_SelectedReportsInfo != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            try
                            {
                                // Inserts the object currently bound to the form, which
                                // onLoadReportInfo set to a fresh Reports_Info unless a row was
                                // selected since then.
                                conn.Insert(_SelectedReportsInfo);
                                trans.Commit();
                            }
                            catch (Exception)
                            {
                                trans.Rollback();
                                throw;
                            }
                        }
                    }
                }

            }
            if (saveType == 2)
            {
                if (_SelectedReportsInfo != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            try
                            {
                                // Update matches the stored row by the entity's key, so the
                                // selected row must have come from the loaded list.
                                conn.Update(_SelectedReportsInfo);
                                trans.Commit();
                            }
                            catch (Exception)
                            {
                                trans.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
            if (saveType == 3)
            {
                if (_SelectedReportsInfo != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            try
                            {
                                // Delete also matches by key; a blank selection that was never
                                // saved has no stored row to match.
                                conn.Delete(_SelectedReportsInfo);
                                trans.Commit();
                            }
                            catch (Exception)
                            {
                                trans.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
            // Runs after every saveType and replaces both lists and the selection. If a write
            // threw, the exception leaves the method before this line, so the screen keeps its
            // unsaved state.
            onLoadReportInfo();
        }
        #endregion
    }
}
