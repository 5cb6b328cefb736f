/*
 * Drives the user administration screen. It lists users who are not deleted, each with their role
 * rows, along with a checklist of every access right and a list of cultures. The role checklist is
 * rebuilt from the enum and ticked from the selected user's stored roles whenever a stored user is
 * selected. Insert and update save the user row and its ticked roles in one transaction, and
 * delete sets a flag instead of removing the row. Unlike the brokerage screen, saving does not
 * reload, so callers refresh with onLoad.
 */
using GalaSoft.MvvmLight;
using InventoryPlus.Library;
using Business.Entities.Entities;
using System.Collections.Generic;
using Dapper;
using NLog;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography;
using System.Reflection;
using Common.Utilities;
namespace InventoryPlus.ViewModel
{
    public class UsersViewModel : ViewModelBase
    {
        static NLog.Logger _logger = NLog.LogManager
                     .GetCurrentClassLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #region Bindings

        /// <summary>
        /// Backing fields for the bound properties. LangColl maps a culture name to its display
        /// name.
        /// </summary>
        int _Errors;
        bool _isDeleteBtnEnable;
        List<Users> _UsersColl;
        Users _SelectedItem;
        List<UsersRole> _RoleColl;
        Dictionary<string, string> _LangColl;
        #endregion

        #region CONSTRUCTOR

        public UsersViewModel()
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
        /// Roles are ticked and delete is enabled only for a stored user (Id above zero). Selecting
        /// a new user with Id 0 leaves RoleColl and the delete flag as they were, and a null value
        /// keeps the previous selection.
        /// </summary>
        public Users SelectedItem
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
                        SelectRole();
                        RaisePropertyChanged("isDeleteBtnEnable");
                        RaisePropertyChanged("RoleColl");
                    }
                }

                RaisePropertyChanged("SelectedItem");
            }
        }

        public List<UsersRole> RoleColl
        {
            get
            {
                return _RoleColl;
            }
            set
            {
                _RoleColl = value;
                RaisePropertyChanged("RoleColl");
            }
        }
        public Dictionary<string, string> LangColl
        {
            get { return _LangColl; }
            set
            {
                _LangColl = value;
                RaisePropertyChanged("LangColl");
            }
        }
        #endregion

        #region PUBLIC FUNCTIONS
        public void onLoad()
        {

            // Only an administrator gets any data. For other users the lists are left unchanged,
            // which means null on the first load.
            if (Utility.Instance.GrantAccess(Utility.AccessRights.Administrator))
            {
                // Lists users whose IsDeleted is false, so users removed by DeleteUser drop out
                // here. Each user then gets its own role query.
                UsersColl = new List<Users>(DBHelper.Instance.DbConnection.GetList<Users>(new { IsDeleted = false }).OrderBy(s => s.Username));

                foreach (var aUser in UsersColl)
                {
                    aUser.Roles = new List<UsersRole>(DBHelper.Instance.DbConnection.GetList<UsersRole>(new { UsersId = aUser.Id }));
                }
                isDeleteBtnEnable = false;

                LoadRoles();
                getAllCulture();
            }
        }

        private void getAllCulture()
        {
            // Keeps specific and installed Win32 cultures whose names contain a hyphen, each name
            // once. For example, "en-US" is kept and the neutral "en" is skipped. If any culture
            // throws, only that culture is skipped.
            LangColl = new Dictionary<string, string>();
            foreach (var ci in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures | System.Globalization.CultureTypes.InstalledWin32Cultures))
            {
                try
                {                    
                    if (!LangColl.ContainsKey(ci.Name) && ci.Name.Contains("-"))
	                {
		                LangColl.Add(ci.Name, ci.DisplayName);
	                }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Loads the user with this ID and that user's roles, then assigns the result through
        /// SelectedItem so the role checklist is ticked for it.
        /// </summary>
        public void GetCurrentLoggedInUser(long Id)
        {
            var conn = DBHelper.Instance.DbConnection;

            var user = conn.GetList<Users>(new { ID = Id }).FirstOrDefault();
            user.Roles = new List<UsersRole>(conn.GetList<UsersRole>(new { UsersId = Id }));
            SelectedItem = user;
        }

        private void LoadRoles()
        {
            // One UsersRole per Utility.AccessRights value, with Role set to the enum name and the
            // display text taken from GetDescription. These are new objects, so a user's ticks
            // from an earlier selection do not carry over.
            RoleColl = Enum.GetValues(typeof(Utility.AccessRights))
                        .Cast<Utility.AccessRights>()
                        .Select(role => new UsersRole()
                        {
                            Role = role.ToString(),
                            DisplayName = role.GetDescription()

                        }).ToList();

            RaisePropertyChanged("RoleColl");
        }

        private void SelectRole()
        {
            LoadRoles();
            RoleColl.Select(s => s.IsSelected = false);

            // A stored role counts only if its Role string equals an enum name; roles matching no
            // AccessRights value are ignored.
            if (_SelectedItem.Roles != null && _SelectedItem.Roles.Count > 0)
            {

                foreach (var itm in _SelectedItem.Roles)
                {
                    if (itm != null)
                    {
                        UsersRole selectedRole = RoleColl.Where(s => s.Role == itm.Role).FirstOrDefault();

                        if (selectedRole != null)
                        {
                            selectedRole.IsSelected = true;
                        }
                    }
                }
            }
            RaisePropertyChanged("RoleColl");
        }

        /// <summary>
        /// 1 inserts, 2 updates and 3 soft-deletes the selected user; other values and a null
        /// selection do nothing.
        /// </summary>
        public void SaveUser(int saveType)
        {
            if (saveType == 1) //Save
            {
                if (_SelectedItem != null)
                {
                    InsertUser();
                }
            }
            else if (saveType == 2) //Update
            {
                if (_SelectedItem != null)
                {
                    UpdateUser();
                }
            }
            else if (saveType == 3) //Delete
            {
                if (_SelectedItem != null)
                {
                    DeleteUser();
                }
            }
        }

        public void InsertUser()
        {
            using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // Only these fields are copied into a new Users object, so the selected
                        // item keeps its Id and gets no value from the insert.
                        Users _user = new Users()
                        {
                            Username = _SelectedItem.Username,
                            Password = _SelectedItem.Password,
                            Email = _SelectedItem.Email,
                            LocalCulture = _SelectedItem.LocalCulture,
                            modifiedBy = Utility.Instance.Identity.Id,
                            modifiedOn = DateTime.Now
                        };

                        // The key returned by Insert becomes UsersId on every ticked role, so the
                        // role rows point at the new user.
                        var ID = conn.Insert(_user);

                        // The ticked entries of RoleColl are changed and inserted themselves, not
                        // copies of them.
                        List<UsersRole> _role = new List<UsersRole>(RoleColl.Where(s => s.IsSelected == true));

                        _role.ForEach((UsersRole s) => s.UsersId = (long)ID);
                        foreach (var aRole in _role)
                        {
                            conn.Insert(aRole);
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

        public void UpdateUser()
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

                        // The user's role set is replaced: all stored UsersRole rows for this Id
                        // are deleted, then the roles ticked now are inserted. If nothing is
                        // ticked, the user ends with no roles.
                        conn.Update(_SelectedItem);

                        conn.Query("DELETE FROM [UsersRole] WHERE UsersId=@ID", new { ID = SelectedItem.Id });


                        List<UsersRole> _role = new List<UsersRole>(RoleColl.Where(s => s.IsSelected == true));

                        _role.ForEach((UsersRole s) => s.UsersId = SelectedItem.Id);
                        foreach (var aRole in _role)
                        {
                            conn.Insert(aRole);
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

        public void DeleteUser()
        {
            using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // A soft delete sets IsDeleted to 1 and leaves the row and its role rows
                        // in place.
                        conn.Query("UPDATE [Users] SET IsDeleted=1 WHERE ID=@ID", new { ID = SelectedItem.Id });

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

        /// <summary>
        /// Writes newPsw into Password exactly as given. modifiedOn is passed through
        /// ConvertToDbString and SQLite's datetime(), and modifiedBy is left unchanged. The method
        /// returns true only after a commit; a failure rolls back and rethrows rather than
        /// returning false.
        /// </summary>
        public bool UpdatePassword(long Id, string newPsw)
        {
            using (IDbConnection conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                conn.Open();

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        conn.Query("UPDATE [Users] SET Password = @newPsw,modifiedOn=datetime(@modifiedOn) WHERE ID=@ID", new { newPsw, modifiedOn = DateTime.Now.ConvertToDbString(), ID = Id });
                        tran.Commit();
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
