using System;
using System.Linq;
using System.Collections.Generic;
using Dapper;
using System.Data.SQLite;
using System.Data;


// c1.wpf tools
using C1.WPF.DataGrid;
// Using for logging
using System.Reflection;
using NLog;
using GalaSoft.MvvmLight;
// Using Business Enityy
using Business.Entities.Entities;
using Business.Entities;


namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// View model for the measurement unit screen. It loads the units sorted by name and inserts,
    /// updates or deletes the selected unit.
    /// </summary>
    public class UnitViewModel : ViewModelBase
    {
        private List<Unit_type> _UnitType;

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitViewModel"/> class.
        /// </summary>
        public UnitViewModel()
        {
        }
        #region Public Property

        /// <summary>
        /// Gets or sets the type of the units.
        /// </summary>
        /// <value>
        /// The type of the units.
        /// </value>
        public List<Unit_type> UnitType
        {
            get { return _UnitType; }
            set
            {
                _UnitType = value;
                this.RaisePropertyChanged("UnitType");
            }
        }
        private Unit_type _SelectedUnitItem;
        /// <summary>
        /// Gets or sets the selected unit item.
        /// </summary>
        /// <value>
        /// The selected unit item.
        /// </value>
        public Unit_type SelectedUnitItem
        {
            get { return _SelectedUnitItem; }
            set
            {
                // A null selection is ignored, so the previous unit stays selected.
                if (value != null)
                {
                    _SelectedUnitItem = value;
                    // The flag is reset first so that a blank unit can never keep delete enabled
                    // from an earlier selection.
                    IsDeleteBtnEnable = false;
                    // Only a unit with a non-empty name can be deleted. The blank unit created by
                    // onLoadUnitType has an empty name.
                    if (_SelectedUnitItem.name != null && _SelectedUnitItem.name.Length > 0)
                    {
                        IsDeleteBtnEnable = true;
                        SelectedUnitType = _SelectedUnitItem.name;
                        this.RaisePropertyChanged("IsDeleteBtnEnable");
                    }
                    else
                    {
                        SelectedUnitType = "";
                    }
                }
                this.RaisePropertyChanged("SelectedUnitItem");
            }
        }
        /// <summary>
        /// Gets or sets the type of the selected unit.
        /// </summary>
        /// <value>
        /// The type of the selected unit.
        /// </value>
        public String SelectedUnitType { get; set; }
        private int _UnitErrors;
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

        private bool _isDeleteBtnEnable = false;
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
                // The requested value is overridden to false unless the user has contributor
                // rights.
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
        /// Get all lookup data, Unit data loading is done here.
        /// </summary>
        public void onLoadUnitType()
        {
            // Units are read only for users with contributor or view rights. For anyone else,
            // UnitType keeps its last value, which is null if it was never loaded.
            if (InventoryPlus.Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryContributor)
                || InventoryPlus.Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryView))
            {
                // The sorted list is stored in Utility's shared UnitType as well, and the screen
                // binds to that same list instance.
                Library.Utility.Instance.UnitType = DBHelper.Instance.DbConnection.GetList<Business.Entities.Entities.Unit_type>()
                                                                .OrderBy(s => s.name)
                                                                .ToList();
                UnitType = Library.Utility.Instance.UnitType;
            }

            // The selection is reset to a blank unit with decimal_part 0 and empty name and
            // symbol, so the editor fields start empty.
            SelectedUnitItem = new Unit_type() { decimal_part = 0, name = "", symbol = "" };

            IsDeleteBtnEnable = false;

        }

        /// <summary>
        /// Saves the unit.
        /// </summary>
        /// <param name="saveType">Type of the save.</param>
        public void SaveUnit(int saveType)
        {
            // The saveType values are 1 for insert, 2 for update and 3 for delete. Other values
            // only reload.
            if (saveType == 1)
            {
                if (_SelectedUnitItem != null)
                {
                    // A new connection is opened for each save. On failure the transaction is
                    // rolled back and the exception is rethrown.
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            try
                            {
                                conn.Insert(_SelectedUnitItem);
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
                if (_SelectedUnitItem != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            try
                            {
                                conn.Update(_SelectedUnitItem);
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
                if (_SelectedUnitItem != null)
                {
                    using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        using (var trans = conn.BeginTransaction())
                        {
                            try
                            {
                                conn.Delete(_SelectedUnitItem);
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
            // The reload resets the selection and disables delete. It is skipped if a save throws.
            onLoadUnitType();
        }
        #endregion
    }
}
