/*
 * Keeps the sales quick-link list for editing. Quick-link rows joined to their item names are read
 * into an observable collection, and one selected entry is edited, then replaced or removed. The
 * selection setter turns a stored image file name into a path the view can display. Save reduces
 * that path back to a bare file name before writing, so the table holds only names. Each Save ends
 * with LoadContent, which rebuilds the list from the database and replaces the collection.
 */
using Business.Entities.Entities;
using Dapper;
using GalaSoft.MvvmLight;
using static InventoryPlus.Library.Utility;
using LocalResources;
using ModelBase;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;

namespace InventoryPlus.ViewModel
{
    public class SalesQuickLinkModel : ViewModelBase
    {
        #region Private Variable
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        ObservableCollection<sales_quicklink> _salesQuicklink;
        sales_quicklink _SelectedSalesQuicklink;
        List<Items> _ItemsColl;
        /// <summary>
        /// Pack URI of the placeholder image. It is shown for entries that have no image, and Save
        /// blanks it before writing, so it never reaches the table.
        /// </summary>
        String defaultImage = "/InventoryPlus;component/Images/NoImageQuicklink.png";
        #endregion

        #region Constructor

        public SalesQuickLinkModel()
        {
            // Skips database access when a designer creates the view model.
            if (!IsInDesignMode)
            {
                LoadContent();
            }
        }
        #endregion

        #region Property Service

        public ObservableCollection<sales_quicklink> SalesQuicklink
        {
            get
            {
                return _salesQuicklink;
            }

            set
            {
                _salesQuicklink = value;
                RaisePropertyChanged("SalesQuicklink");
            }
        }

        public sales_quicklink SelectedSalesQuicklink
        {
            get
            {
                return _SelectedSalesQuicklink;
            }

            set
            {
                // use the default image when no source is set
                if ((value != null && value.src == null) || (value != null && value.src == ""))
                {
                    value.src = defaultImage;
                }

                // A bare name that is not itself an existing file is resolved under the
                // Images\QuickLinkImage folder next to the executable. For example, "tea.png"
                // becomes StartupPath + "\Images\QuickLinkImage\tea.png". A full path to a file
                // that exists is kept as it is. The change is made on the passed object itself, so
                // the list entry's src is rewritten too.
                if (value != null && value.src.Length > 0 && value.src != defaultImage && !File.Exists(value.src))
                {
                    value.src = System.Windows.Forms.Application.StartupPath + "\\Images\\QuickLinkImage\\" + value.src;
                }
                _SelectedSalesQuicklink = value;
                RaisePropertyChanged("SelectedSalesQuicklink");
            }
        }

        public List<Items> ItemsColl
        {
            get
            {
                return _ItemsColl;
            }

            set
            {
                _ItemsColl = value;
                RaisePropertyChanged("ItemsColl");
            }
        }
        #endregion

        #region Public Function
        public void LoadContent()
        {
            // The inner join keeps only quick links whose Item_Id matches an existing item. Name
            // is aliased to Item_Name so Dapper fills that property.
            SalesQuicklink = new ObservableCollection<sales_quicklink>(DBHelper.Instance.DbConnection.Query<sales_quicklink>("select Item_Id, src, Name as Item_Name, text from Sales_QuickLink a inner join Items b on a.Item_Id==b.Id").ToList());
            // This assigns the backing field, so no ItemsColl change notification is raised here.
            _ItemsColl = Library.Utility.Instance.ItemsColl;
        }

        /// <summary>
        /// SaveType 1 replaces the selected entry's row and 2 deletes it; any other value only
        /// reloads. Both branches read SelectedSalesQuicklink, so a selection has to exist first.
        /// </summary>
        public void Save(int SaveType)
        {
            if (SaveType == 1)
            {
                using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            // Deleting first, inside the same transaction, turns the insert into a
                            // replace, so an item keeps a single quick-link row; a failure rolls
                            // back both steps.
                            conn.Execute("delete from  sales_quicklink where Item_Id=@Item_Id", new { SelectedSalesQuicklink.Item_Id });
                            if (SelectedSalesQuicklink.src != null && SelectedSalesQuicklink.src == defaultImage)
                            {
                                SelectedSalesQuicklink.src = "";
                            }
                            // Only the file name is stored, so "C:\pics\tea.png" is saved as
                            // "tea.png". The setter rebuilds the folder path the next time the
                            // entry is selected.
                            if (SelectedSalesQuicklink.src.Length > 0)
                            {
                                System.IO.FileInfo fileInfo = new FileInfo(@SelectedSalesQuicklink.src);
                                SelectedSalesQuicklink.src = fileInfo.Name;
                            }

                            conn.Insert(SelectedSalesQuicklink);
                            transaction.Commit();
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }

            if (SaveType == 2)
            {
                try
                {
                    using (IDbConnection conn = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        conn.Open();
                        conn.Execute("delete from  sales_quicklink where Item_Id=@Item_Id", new { SelectedSalesQuicklink.Item_Id });
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // Rebuilds the list from the table so it shows what was actually written.
            LoadContent();
        }
        #endregion
    }
}
