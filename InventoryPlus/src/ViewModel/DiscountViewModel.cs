/*
 * Backs a discount coupon screen. onLoad builds the choice lists for discount type, target and
 * valid times, and reads every coupon not marked deleted from the shared SQLite connection.
 * Choosing a saved coupon loads its item links and enables delete. Save inserts or updates the
 * selected coupon and its single item link inside one transaction on a new connection, then calls
 * onLoad again so the lists and the delete flag are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Data;
using Common.Utilities;
using System.ComponentModel;
using System.ServiceModel;
using LocalResources;
using NLog;
using System.Reflection;
using System.Data.SQLite;
using Dapper;
using InventoryPlus.DataSet;
using Business.Entities.Entities;
using System.Data.SqlClient;
using System.Windows;

namespace InventoryPlus.ViewModel
{
    public class DiscountViewModel : ViewModelBase
    {
        static NLog.Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private int _Errors;
        public int Errors
        {
            get { return _Errors; }
            set
            {
                _Errors = value;
                RaisePropertyChanged("Errors");
            }
        }
        private bool _isDeleteBtnEnable;
        /// <summary>
        /// True only after a coupon with a positive Id has been selected; onLoad and selecting an
        /// unsaved coupon set it to false.
        /// </summary>
        public bool isDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set { _isDeleteBtnEnable = value; RaisePropertyChanged("isDeleteBtnEnable"); }
        }

        private List<Discount_Coupon> _DiscountCouponColl;
        public List<Discount_Coupon> DiscountCouponColl
        {
            get { return _DiscountCouponColl; }
            set
            {
                _DiscountCouponColl = value;
                RaisePropertyChanged("DiscountCouponColl");
            }
        }

        /// <summary>
        /// Item id linked to the selected coupon; Save writes it into Discount_Items.item_Id, with
        /// null stored as 0.
        /// </summary>
        private long? _DiscountItemId;
        public long? DiscountItemId
        {
            get { return _DiscountItemId; }
            set
            {
                _DiscountItemId = value;
                RaisePropertyChanged("DiscountItemId");
            }
        }

        private List<Discount_Items> _DiscountItemsColl;
        public List<Discount_Items> DiscountItemsColl
        {
            get { return _DiscountItemsColl; }
            set
            {
                _DiscountItemsColl = value;
                RaisePropertyChanged("DiscountItemsColl");
            }
        }

        private Discount_Coupon _SelectedItem;
        /// <summary>
        /// A null value leaves the stored coupon unchanged but still raises change notifications.
        /// For a coupon with Id 0 or less, DiscountItemsColl and DiscountItemId keep their earlier
        /// values.
        /// </summary>
        public Discount_Coupon SelectedItem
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
                        // Reads every Discount_Items row whose coupon_Id equals the selected
                        // coupon's Id.
                        DiscountItemsColl = DBHelper.Instance.DbConnection
                            .GetList<Discount_Items>(" where coupon_Id = " + _SelectedItem.Id)
                            .ToList<Discount_Items>();
                        // Only the first link is kept: links with item_Id 7 and 9 give
                        // DiscountItemId 7, and no links give 0.
                        if (DiscountItemsColl.Count > 0)
                        {
                            DiscountItemId = DiscountItemsColl?.FirstOrDefault()?.item_Id;
                        }
                        else
                        {
                            DiscountItemId = 0;
                        }
                    }
                    else
                    {
                        isDeleteBtnEnable = false;
                    }
                    RaisePropertyChanged("isDeleteBtnEnable");
                }
                RaisePropertyChanged("SelectedItem");
                RaisePropertyChanged("DiscountItemsColl");
            }
        }


        private List<ChoiceList> _DiscountType;
        public List<ChoiceList> DiscountType
        {
            get { return _DiscountType; }
            set
            {
                _DiscountType = value;
                RaisePropertyChanged("DiscountType");
            }
        }

        private List<ChoiceList> _DiscountOn;
        public List<ChoiceList> DiscountOn
        {
            get { return _DiscountOn; }
            set
            {
                _DiscountOn = value;
                RaisePropertyChanged("DiscountOn");
            }
        }
        private List<ChoiceList> _ValidTimes;
        public List<ChoiceList> ValidTimes
        {
            get { return _ValidTimes; }
            set
            {
                _ValidTimes = value;
                RaisePropertyChanged("ValidTimes");
            }
        }

        /// Initializes a new instance of the DiscountViewModel class.
        public DiscountViewModel()
        {
            if (IsInDesignMode)
            { }
        }

        /// <summary>
        /// The numeric values are the codes stored in discount_type_on; Save treats 3 and 4 as
        /// targets that need an item link.
        /// </summary>
        public enum Discount_On
        {
            [LocalizedDescriptionAttribute("Discount_on_Entire_Order", typeof(LabelResources))]
            Discount_on_Entire_Order = 1,
            [LocalizedDescriptionAttribute("Discount_on_Order_Over", typeof(LabelResources))]
            Discount_on_Order_Over = 2,
            [LocalizedDescriptionAttribute("Discount_on_Specific_Group", typeof(LabelResources))]
            Discount_on_Specific_Group = 3,
            [LocalizedDescriptionAttribute("Discount_on_Specific_Product", typeof(LabelResources))]
            Discount_on_Specific_Product = 4,
        }

        /// <summary>
        /// Values 1 and 2 become the ChoiceList Ids shown for the discount type.
        /// </summary>
        public enum Discount_Type
        {
            [LocalizedDescriptionAttribute("Discount_Flat", typeof(LabelResources))]
            Discount_Flat = 1,
            [LocalizedDescriptionAttribute("Discount_Percentage", typeof(LabelResources))]
            Discount_Percentage = 2,
        }


        public void onLoad()
        {
            ValidTimes = new List<ChoiceList>();
            // Id -1 is the unlimited entry. The loop runs only for i = 1, so the list ends as [-1
            // "Infinity", 1 "1"].
            ValidTimes.Add(new ChoiceList { Id = -1, DisplayName = "Infinity" });
            for (int i = 1; i < 2; i++)
            {
                ValidTimes.Add(new ChoiceList { Id = i, DisplayName = i.ToString() });
            }

            // ifnull counts a null isDeleted as 0, so rows that were never flagged are included.
            DiscountCouponColl = DBHelper.Instance.DbConnection
                .GetList<Discount_Coupon>(" where ifnull(isDeleted,0) = 0")
                .ToList<Discount_Coupon>();

            // Each enum member becomes a ChoiceList with its numeric value and localized
            // description; for example, Discount_Percentage gives Id 2.
            DiscountType = Enum.GetValues(typeof(Discount_Type)).Cast<Discount_Type>().
            Select(_Discount_Type => new ChoiceList
            {
                Id = (int)_Discount_Type,
                DisplayName = (_Discount_Type).GetDescription()
            }).ToList();

            DiscountOn = Enum.GetValues(typeof(Discount_On)).Cast<Discount_On>().
            Select(_Discount_One => new ChoiceList
            {
                Id = (int)_Discount_One,
                DisplayName = (_Discount_One).GetDescription()
            }).ToList();
            RaisePropertyChanged("DiscountType");
            RaisePropertyChanged("DiscountOn");
            RaisePropertyChanged("ValidTimes");
            // Delete is reset to disabled on every load, including the one after Save, although
            // _SelectedItem keeps its value.
            isDeleteBtnEnable = false;
        }

        /// <summary>
        /// Counts Sales_header rows whose Brokerage_Id equals Id and returns the count through
        /// sales. count(*) always yields one row, so index 0 exists; a result of 0 means no sale
        /// refers to Id.
        /// </summary>
        public void IsTraderExistInInvoice(long Id, out long sales)
        {
            SQLiteConnection connection = DBHelper.Instance.DbConnection;
            sales = connection.Query<long>("select count(*) from Sales_header where Brokerage_Id=@Brokerage_Id",
                new { Brokerage_Id = Id }).ToArray<long>()[0];
        }

        /// <summary>
        /// saveType 1 inserts the selected coupon and 2 updates it. Any other value, or a null
        /// selection, writes nothing but still reloads. Each branch opens its own connection from
        /// ConnectionString, so its transaction covers only the statements in that branch.
        /// </summary>
        public void Save(int saveType)
        {
            if (saveType == 1)
            {
                //Save Coupon
                if (_SelectedItem != null)
                {
                    using (IDbConnection _conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        _conn.Open();
                        using (IDbTransaction _Transaction = _conn.BeginTransaction())
                        {
                            try
                            {

                                // A new coupon gets the current user and local time as both
                                // creator and modifier.
                                _SelectedItem.createdBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                                _SelectedItem.createdOn = DateTime.Now;
                                _SelectedItem.modifiedBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                                _SelectedItem.modifiedOn = DateTime.Now;
                                // The key returned by Insert is stored back into Id so the item
                                // link below can reference the new coupon.
                                _SelectedItem.Id = Convert.ToInt64(_conn.Insert(_SelectedItem));
                                // Targets 3 (specific group) and 4 (specific product) get exactly
                                // one link row holding DiscountItemId.
                                if((SelectedItem.discount_type_on == 3)||(SelectedItem.discount_type_on == 4))
                                {
                                    Discount_Items _Discount_Items = new Discount_Items();
                                    _Discount_Items.coupon_Id = _SelectedItem.Id;
                                    _Discount_Items.item_Id = (DiscountItemId ?? 0);
                                    _conn.Insert(_Discount_Items);
                                }
                                _Transaction.Commit();
                            }
                            catch (Exception)
                            {
                                // Rolls back the coupon insert when the link insert fails, then
                                // rethrows, so onLoad is not reached.
                                _Transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
            if (saveType == 2)
            {
                if (_SelectedItem != null)
                {
                    using (IDbConnection _conn = new SQLiteConnection(DBHelper.Instance.ConnectionString))
                    {
                        _conn.Open();
                        using (IDbTransaction _Transaction = _conn.BeginTransaction())
                        {
                            try
                            {
                                // Removes all existing links first, so at most one link remains
                                // afterward. A coupon moved to target 1 or 2 ends with no links.
                                _conn.Execute("delete from Discount_Items where coupon_Id=" + SelectedItem.Id);
                                _SelectedItem.modifiedBy = InventoryPlus.Library.Utility.Instance.Identity.Id;
                                _SelectedItem.modifiedOn = DateTime.Now;
                                // createdBy and createdOn keep whatever values the loaded coupon
                                // already holds.
                                _conn.Update(_SelectedItem);

                                if ((SelectedItem.discount_type_on == 3) || (SelectedItem.discount_type_on == 4))
                                {
                                    Discount_Items _Discount_Items = new Discount_Items();
                                    _Discount_Items.coupon_Id = _SelectedItem.Id;
                                    _Discount_Items.item_Id = (DiscountItemId ?? 0);
                                    _conn.Insert(_Discount_Items);
                                }
                                _Transaction.Commit();
                            }
                            catch (Exception)
                            {
                                _Transaction.Rollback();
                                throw;
                            }
                        }
                    }
                }
            }
            // Runs after either branch and replaces DiscountCouponColl with newly read objects.
            onLoad();
        }


    }
}
