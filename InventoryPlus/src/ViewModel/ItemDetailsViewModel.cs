/*
 * Backs an item master screen: it holds the item being edited, its units of measure, one rate row
 * per price list and its stock rows, and writes them to a SQLite database through Dapper. onLoad
 * clears the cached price and tax lists, loads defaults and assigns a blank item to SelectedItem.
 * That setter builds default rate rows, reloads a stored item by Id and fetches its stock through
 * GetStockInfo. Save takes a mode number: 1 inserts, 2 updates and 3 deletes, each in one
 * transaction that deletes the child rows and, for 1 and 2, inserts them again. Items, ItemsGroups
 * and UnitType pass through to the shared Utility instance rather than keeping their own state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Business.Entities;
using Entities = Business.Entities.Entities;
using Dapper;
using Common.Utilities;
using GalaSoft.MvvmLight;
using InventoryPlus.Library;


namespace InventoryPlus.ViewModel
{

    public class ItemDetailsViewModel : ViewModelBase
    {
        #region Variable Declaration

        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cached price lists. Null means not loaded yet, and the PriceInformationsColl getter then
        /// reads them from the database.
        /// </summary>
        private List<Entities.Price_Informations> _priceInformationsColl;
        /// <summary>
        /// Cached tax rows, filled on demand like the price list cache; BulkImportItem reads them
        /// to map a VAT percentage to a tax id.
        /// </summary>
        private List<Entities.Tax_Informations> _taxInformationsColl;

        /// <summary>
        /// Backing field for SelectedItem. For an item with a positive Id, the setter points it at
        /// the object Utility.getItem returns, not at the object that was assigned.
        /// </summary>
        private Entities.Items _SelectedItem;
        /// <summary>
        /// Stock rows of type "O" for the selected item, shown for editing and written back by
        /// Save.
        /// </summary>
        private ObservableCollection<Entities.Purchase_invoice> _BatchWiseStock;
        private int _Errors;
        private bool _isDeleteBtnEnable;
        /// <summary>
        /// Heads rows offered as VAT ledgers. It is filled only in onLoad and only when the user
        /// holds one of the two master entry rights.
        /// </summary>
        private List<Entities.Heads> _VatLedgerColl;
        #endregion
        #region Specific Properties

        public List<Entities.Items> Items
        {
            // Passes through to Utility.Instance.ItemsColl. The setter also raises the notice so
            // this view model's bindings refresh.
            get { return Utility.Instance.ItemsColl; }
            set { Utility.Instance.ItemsColl = value; RaisePropertyChanged("Items"); }
        }


        public ObservableCollection<Entities.Item_groups> ItemsGroups
        {
            // Read-only pass-through with no change notice of its own, so onLoad raises
            // "ItemsGroups" itself.
            get { return Utility.Instance.ItemsGroups; }
        }

        public List<Entities.Unit_type> UnitType
        {
            get { return Utility.Instance.UnitType; }
            set { Utility.Instance.UnitType = value; RaisePropertyChanged("UnitType"); }
        }


        public List<Entities.Price_Informations> PriceInformationsColl
        {
            get
            {
                // Lazy load. onLoad sets the list to null so that the next read queries the table
                // again.
                if (_priceInformationsColl == null)
                {
                    // GetList with no arguments returns every row of the table mapped to
                    // Price_Informations.
                    _priceInformationsColl = DBHelper.Instance.DbConnection.GetList<Entities.Price_Informations>().ToList();
                }
                return _priceInformationsColl;
            }
            set { _priceInformationsColl = value; RaisePropertyChanged("PriceInformationsColl"); }
        }

        public List<Entities.Tax_Informations> TaxInformationsColl
        {
            get
            {
                if (_taxInformationsColl == null)
                {
                    // Loaded the same way as the price lists, and cleared again by each onLoad.
                    _taxInformationsColl = DBHelper.Instance.DbConnection.GetList<Entities.Tax_Informations>().ToList();
                }
                return _taxInformationsColl;
            }
            set { _taxInformationsColl = value; RaisePropertyChanged("TaxInformationsColl"); }
        }
        /// <summary>
        /// Plain auto-property with no change notice. The setter, AddUnitofmeasures and
        /// DeleteUnitofmeasures raise "Item_uomColl" themselves.
        /// </summary>
        public ObservableCollection<Entities.Item_uom> Item_uomColl { get; set; }

        public Entities.Items SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                _SelectedItem = value;
                // Both collections are replaced on every assignment, including null, so clearing
                // the selection also empties the unit and stock grids.
                Item_uomColl = new ObservableCollection<Entities.Item_uom>();
                BatchWiseStock = new ObservableCollection<Entities.Purchase_invoice>();


                // Gives the assigned object one rate row per price list, each with tax id 1 and
                // tax not inclusive. For a new item these are the rows Save will insert. Example:
                // three price lists give three rows, with price_Id set to each list's Id.
                if (SelectedItem != null)
                {
                    SelectedItem.item_rates = new List<Entities.Item_rates>();
                    foreach (var d in PriceInformationsColl)
                    {
                        SelectedItem.item_rates.Add(new Entities.Item_rates()
                            {
                                price_Id = d.Id,
                                tax_Id = 1,
                                is_tax_inclusive = false
                            });
                    }
                }

                if (value != null)
                {

                    // A positive Id means the item is already stored, so its full record is
                    // fetched and its own rates and units replace the defaults built above.
                    if (_SelectedItem.Id > 0)
                    {
                        _SelectedItem = Utility.Instance.getItem(_SelectedItem.Id);

                        if (_SelectedItem.item_uom != null)
                        {
                            // The unit grid is filled from the loaded item's item_uom. When that
                            // is null, the empty collection created above stays.
                            Item_uomColl = _SelectedItem.item_uom.ToObservableCollection<Entities.Item_uom>();
                        }


                        /*'''''''''''''''''''''' Price list''''' */
                        var notPresentItems = PriceInformationsColl.Select(s => s.Id).Except(SelectedItem.item_rates.Select(s => s.price_Id));

                        // Adds a default rate row for each price list the stored item has no rate
                        // for, so every price list shows a row. Example: price lists 1, 2 and 3
                        // with stored rates for 1 and 3 give notPresentItems = {2}, and one row
                        // with price_Id 2 is added.
                        foreach (var data in notPresentItems)
                        {
                            SelectedItem.item_rates.Add(new Entities.Item_rates()
                            {
                                price_Id = data,
                                tax_Id = 1,
                                is_tax_inclusive = false
                            });
                        }
                    }

                    // The delete button starts disabled and is enabled only for a stored item when
                    // the user has the MasterEntryContributor right. The stock rows are loaded
                    // before that check.
                    isDeleteBtnEnable = false;
                    if (_SelectedItem.Id > 0)
                    {

                        GetStockInfo(_SelectedItem);
                        if (!Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor))
                        {
                            isDeleteBtnEnable = false;
                        }
                        else
                            isDeleteBtnEnable = true;
                        RaisePropertyChanged("isDeleteBtnEnable");
                    }
                }
                // These notices are raised for every assignment, null included, so bound controls
                // always pick up the reset collections.
                RaisePropertyChanged("SelectedItem");
                RaisePropertyChanged("BatchWiseStock");
                RaisePropertyChanged("Item_ratesColl");
                RaisePropertyChanged("Item_uomColl");

            }
        }
        public ObservableCollection<Entities.Purchase_invoice> BatchWiseStock
        {
            get { return _BatchWiseStock; }
            set
            {
                _BatchWiseStock = value;
                RaisePropertyChanged("BatchWiseStock");
            }
        }

        public int Errors
        {
            get { return _Errors; }
            set { _Errors = value; RaisePropertyChanged("Errors"); }
        }


        public bool isDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set { _isDeleteBtnEnable = value; RaisePropertyChanged("isDeleteBtnEnable"); }
        }

        public List<Entities.Heads> VatLedgerColl
        {
            get { return _VatLedgerColl; }
            set { _VatLedgerColl = value; RaisePropertyChanged("VatLedgerColl"); }
        }
        #endregion
        #region Constructor

        public ItemDetailsViewModel()
        {
        }
        #endregion

        #region ABill Operations

        /// <summary>
        /// Resets the screen for a new entry. Clearing the two caches makes their getters reload,
        /// and LoadDefaults runs before UnitType is read, so the blank item takes the first unit
        /// type that call leaves in place.
        /// </summary>
        public void onLoad()
        {

            PriceInformationsColl = null;
            TaxInformationsColl = null;
            Utility.Instance.LoadDefaults();
            // Without either right, VatLedgerColl keeps whatever it held before, which is null on
            // the first load.
            if (Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryContributor) || Utility.Instance.GrantAccess(Utility.AccessRights.MasterEntryView))
            {
                // Reads the Heads rows whose group_id column equals 42.
                VatLedgerColl = DBHelper.Instance.DbConnection.GetList<Entities.Heads>(new { group_id = 42 }).ToList();
            }
            BatchWiseStock = new ObservableCollection<Entities.Purchase_invoice>();

            // Assigning through the property rather than the field runs the setter. Since Id is
            // not set here, only the default rate rows are built and no stock is queried.
            SelectedItem = new Entities.Items()
            {
                gpname = "Primary",
                group_Id = 1,
                unit = UnitType.FirstOrDefault().Id
            };

            RaisePropertyChanged("ItemsGroups");
            RaisePropertyChanged("Items");
            RaisePropertyChanged("SelectedItem");



        }


        #endregion

        public List<Entities.Custom_field_master> CustomfieldItemsColl;
        /// <summary>
        /// Fills CustomfieldItemsColl with Custom_field_master rows whose id is between 1 and 5 and
        /// whose label is not null or empty. ifnull turns a null label into an empty string so that
        /// the comparison drops it.
        /// </summary>
        public void LoadCustomField()
        {

            CustomfieldItemsColl = DBHelper.Instance.DbConnection.GetList<Entities.Custom_field_master>(" where id>=1 and id<=5 and ifnull(label,'')!='' ").ToList();
        }

        #region Common Methods
        /// <summary>
        /// The group test and the qty write use the _SelectedItem field, while the group lookup and
        /// the queries use the parameter; both callers pass the current selection. Nothing happens
        /// when the item has no positive group_Id or its group is not in ItemsGroups.
        /// </summary>
        public void GetStockInfo(Entities.Items SelectedItem)
        {
            if (_SelectedItem.group_Id.GetValueOrDefault(0) > 0)
            {
                var group = ItemsGroups.Where(s => s.Id == SelectedItem.group_Id).FirstOrDefault();
                if (group != null)
                {
                    // For stock type 2, each type "O" row of the item is loaded, and qty_old
                    // records the loaded quantity. An update through Save mode 2 compares against
                    // it to decide which rows grew.
                    if (group.stock_type == 2)
                    {
                        BatchWiseStock = new ObservableCollection<Entities.Purchase_invoice>(
                     DBHelper.Instance.DbConnection.GetList<Entities.Purchase_invoice>(new { Item_Id = SelectedItem.Id, type = "O" }).ToList());

                        BatchWiseStock.ForEach(s => s.qty_old = s.qty);
                    }
                    // For stock type 1, the item's qty becomes the total of its type "O" rows. The
                    // aggregate always returns one row, so index 0 exists, but SQL SUM over no
                    // rows yields NULL, so qty ends up null when nothing is stored.
                    if (group.stock_type == 1)
                    {
                        _SelectedItem.qty = DBHelper.Instance.DbConnection.Query<decimal?>("select sum(qty) from Purchase_invoice where Item_Id = @Item_Id and type=@type", new { Item_Id = SelectedItem.Id, type = "O" }).ToArray()[0];

                    }
                }

            }

        }


        /// <summary>
        /// Adds a 1:1 unit conversion row with the given unit as base. The alternate unit is the
        /// first other unit type, or the base itself when no other exists. Example: unit types 1, 2
        /// and 3 with id 2 give alt_Unit 1; with only unit 2 loaded, alt_Unit is 2.
        /// </summary>
        public void AddUnitofmeasures(long id)
        {
            Item_uomColl.Add(new Entities.Item_uom
            {
                base_Unit = id,
                Sign = "=",
                base_qty = 1,
                alt_qty = 1,
                alt_Unit = UnitType.Where(s => s.Id != id).Select(s => s.Id).DefaultIfEmpty(id).FirstOrDefault()
            });
            RaisePropertyChanged("Item_uomColl");

        }
        /// <summary>
        /// Removes the row only from the collection. The database changes when Save deletes and
        /// reinserts every unit row of the item.
        /// </summary>
        public void DeleteUnitofmeasures(Entities.Item_uom SelectedMeasures)
        {
            Item_uomColl.Remove(SelectedMeasures);
            RaisePropertyChanged("Item_uomColl");

        }

        /// <summary>
        /// Returns through out parameters the number of purchase rows with a type other than "O"
        /// and the number of sales rows. Both counts are keyed on SelectedItem.Id.
        /// </summary>
        public void IsItemExistInInvoice(long Id, out long purchase, out long sales)
        {
            var con = DBHelper.Instance.DbConnection;
            purchase = con.Query<long>("select count(*) from Purchase_invoice where Item_Id=@Item_Id and type!='O'", new { Item_Id = SelectedItem.Id }).ToArray()[0];
            sales = con.Query<long>("select count(*) from Sales_invoice where Item_Id=@Item_Id", new { Item_Id = SelectedItem.Id }).ToArray()[0];
        }
        #endregion

        /// <summary>
        /// Sets tax_Id on every rate row, for all price lists, of every item in the given group. It
        /// uses its own connection and transaction, and cached item objects in memory are not
        /// refreshed.
        /// </summary>
        public void UpdateTax(long selectedGroup, long vatLedger)
        {
            using (var _connection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                _connection.Open();
                using (var _transaction = _connection.BeginTransaction())
                {
                    try
                    {
                        _connection.Execute(" update Item_rates set  tax_Id=@tax_Id where item_Id in ( select id from items where group_Id= @group_Id )", new { tax_Id = vatLedger, group_Id = selectedGroup });
                        _transaction.Commit();

                    }
                    catch (Exception)
                    {
                        _transaction.Rollback();
                        // A bare throw rethrows after the rollback and keeps the original stack
                        // trace.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the discount amount and percentage together on every rate row of every item
        /// in the group, the same way UpdateTax does.
        /// </summary>
        public void UpdateDiscount(long selectedGroup, double discount_Per, double discount_Amt)
        {
            using (var _connection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                _connection.Open();
                using (var _transaction = _connection.BeginTransaction())
                {
                    try
                    {
                        _connection.Execute(" update Item_rates set discount_amt=@discount_amt, discount_per=@discount_per where item_Id in ( select id from items where group_Id= @group_Id )", new { discount_amt = discount_Amt, discount_per = discount_Per, group_Id = selectedGroup });
                        _transaction.Commit();
                    }
                    catch (Exception)
                    {
                        _transaction.Rollback();
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Mode 1 inserts the selected item, 2 updates it and 3 deletes it, and any other value
        /// does nothing. Each mode runs in its own transaction, so a failure leaves the database
        /// unchanged and the exception reaches the caller.
        /// </summary>
        public void Save(int saveType)
        {
            if (saveType == 1 && _SelectedItem != null)
            {
                using (var _connection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    _connection.Open();

                    using (var _transaction = _connection.BeginTransaction())
                    {
                        try
                        {
                            _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                            _SelectedItem.modifiedOn = DateTime.Now;
                            // Insert returns the new key, which is converted to long and stored on
                            // the item before the child rows that need it are written.
                            _SelectedItem.Id = Convert.ToInt64(_connection.Insert(_SelectedItem));

                            // Clears any unit and rate rows already keyed to this Id so that the
                            // rows below are the only ones for the item.
                            _connection.Execute("delete from Item_uom where Item_Id=@Item_Id", new
                            {
                                Item_Id = SelectedItem.Id
                            });
                            _connection.Execute("delete from Item_rates where Item_Id=@Item_Id", new
                            {
                                Item_Id = SelectedItem.Id
                            });



                            /*'''' Item Rates ''''''*/
                            if (SelectedItem.item_rates != null && SelectedItem.item_rates.Count > 0)
                            {
                                foreach (var rates in SelectedItem.item_rates)
                                {

                                    // Each rate row takes the new item Id before it is inserted.
                                    rates.item_Id = _SelectedItem.Id;
                                    _connection.Insert(rates);
                                }
                            }
                            /*'''' Item Rates ''''''*/

                            if (Item_uomColl.Count > 0)
                            {
                                foreach (var d in Item_uomColl)
                                {
                                    d.item_Id = _SelectedItem.Id;
                                    _connection.Insert(d);
                                }
                            }

                            // The item's group decides which stock rows are written. When no group
                            // matches, no stock rows are written at all.
                            var group = ItemsGroups.Where(s => s.Id == SelectedItem.group_Id.GetValueOrDefault(0)).FirstOrDefault();
                            if (group != null)
                            {
                                if (group.stock_type == 2)
                                {
                                    // Every edited stock row gets this item's Id and type "O", and
                                    // rows with no uom take the item's unit.
                                    BatchWiseStock.ToList().ForEach(s => { s.Item_Id = SelectedItem.Id; s.type = "O"; });

                                    BatchWiseStock.ToList().Where(s => s.uom.GetValueOrDefault(0) == 0).ForEach(s => s.uom = SelectedItem.unit);

                                    // Only rows with a positive qty and a non-empty batch number
                                    // are inserted; the others are silently dropped.
                                    foreach (var d in BatchWiseStock.Where(s => s.qty.HasValue && s.batch_no != null).Where(s => s.qty > 0 && s.batch_no.Length > 0))
                                        _connection.Insert(d);
                                }
                                // A positive item qty adds one more type "O" row, whatever the
                                // group's stock type. It uses the barcode as batch number, lc as
                                // both lc and rate, and the selling rate as mrp.
                                if (SelectedItem.qty.HasValue)
                                    if (SelectedItem.qty > 0)
                                    {
                                        _connection.Insert(new Entities.Purchase_invoice()
                                        {
                                            Item_Id = SelectedItem.Id,
                                            qty = SelectedItem.qty,
                                            type = "O",
                                            batch_no = SelectedItem.barcode,
                                            lc = SelectedItem.lc,
                                            rate = SelectedItem.lc,
                                            mrp = SelectedItem.selling_rate
                                        });
                                    }
                            }
                            _transaction.Commit();
                        }
                        catch (Exception)
                        {
                            _transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
            // Update mode. The item row is updated in place, and its unit, rate and type "O" stock
            // rows are deleted and written again from the view model's collections.
            if (saveType == 2 && _SelectedItem != null)
            {
                using (System.Data.IDbConnection _connection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    _connection.Open();

                    using (var _transaction = _connection.BeginTransaction())
                    {
                        try
                        {
                            _SelectedItem.modifiedBy = Utility.Instance.Identity.Id;
                            _SelectedItem.modifiedOn = DateTime.Now;
                            _connection.Update(_SelectedItem);

                            _connection.Execute("delete from Item_uom where Item_Id=@Item_Id", new
                            {
                                Item_Id = SelectedItem.Id
                            });
                            _connection.Execute("delete from Item_rates where Item_Id=@Item_Id", new
                            {
                                Item_Id = SelectedItem.Id
                            });



                            /*'''' Item Rates ''''''*/
                            if (SelectedItem.item_rates != null && SelectedItem.item_rates.Count > 0)
                            {
                                foreach (var rates in SelectedItem.item_rates)
                                {
                                    // Resetting Id makes each rate row go in as a new row after
                                    // the delete above instead of reusing its old key.
                                    rates.Id = 0;
                                    rates.item_Id = _SelectedItem.Id;
                                    _connection.Insert(rates);
                                }
                            }
                            /*'''' Item Rates ''''''*/

                            if (Item_uomColl.Count > 0)
                            {
                                foreach (var d in Item_uomColl)
                                {
                                    // Unit rows are reset the same way before they are reinserted.
                                    d.Id = 0;
                                    d.item_Id = _SelectedItem.Id;
                                    _connection.Insert(d);
                                }
                            }

                            var group = ItemsGroups.Where(s => s.Id == SelectedItem.group_Id.GetValueOrDefault(0)).FirstOrDefault();
                            if (group != null)
                            {
                                // All type "O" rows of the item are deleted first, so any stock
                                // row removed from BatchWiseStock disappears from the database.
                                _connection.Execute("delete from Purchase_invoice where Item_Id=@Item_Id and type='O'", new { Item_Id = SelectedItem.Id });
                                if (group.stock_type == 2)
                                {
                                    BatchWiseStock.ToList().ForEach(s =>
                                    {
                                        s.Item_Id = SelectedItem.Id;
                                        s.type = "O";
                                        // A null bill number is stored as an empty string, and any
                                        // other is upper-cased.
                                        s.bill_no = s.bill_no == null ? "" : s.bill_no.ToUpper();
                                    });

                                    BatchWiseStock.ToList().Where(s => s.uom.GetValueOrDefault(0) == 0).ForEach(s => s.uom = SelectedItem.unit);
                                    foreach (var d in BatchWiseStock.Where(s => s.qty.HasValue && s.batch_no != null).Where(s => s.qty > 0 && s.batch_no.Length > 0))
                                    {
                                        // A row whose qty rose above the loaded qty_old gets
                                        // nil_stock 0. Example: qty_old 5 and qty 8 set it to 0,
                                        // while 5 to 3 keeps the row's value. A missing qty_old
                                        // counts as 0, so newly added rows are reset too.
                                        if (d.qty > d.qty_old.GetValueOrDefault(0))
                                            d.nil_stock = 0;
                                        d.Id = 0;
                                        _connection.Insert(d);
                                    }
                                }
                                if (SelectedItem.qty.HasValue)
                                    if (SelectedItem.qty > 0)
                                    {
                                        _connection.Insert(new Entities.Purchase_invoice()
                                        {
                                            Item_Id = SelectedItem.Id,
                                            qty = SelectedItem.qty,
                                            type = "O",
                                            batch_no = SelectedItem.barcode,
                                            lc = SelectedItem.lc,
                                            rate = SelectedItem.lc,
                                            mrp = SelectedItem.selling_rate
                                        });
                                    }

                            }
                            _transaction.Commit();

                        }
                        catch (Exception)
                        {
                            _transaction.Rollback();
                            throw;
                        }
                    }
                }
                // Reloading the stock after the commit refreshes BatchWiseStock and qty_old, so a
                // second update compares against the quantities just saved.
                GetStockInfo(SelectedItem);
            }
            // Delete mode. It removes the unit, rate and type "O" stock rows, then the item
            // itself. Purchase rows of other types and sales rows are not touched here;
            // IsItemExistInInvoice can count them first.
            if (saveType == 3 && _SelectedItem != null)
            {
                using (var _connection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    _connection.Open();

                    using (var _transaction = _connection.BeginTransaction())
                    {
                        try
                        {
                            _connection.Execute("delete from Item_uom where Item_Id=@Item_Id", new
                            {
                                Item_Id = SelectedItem.Id
                            });
                            _connection.Execute("delete from Item_rates where Item_Id=@Item_Id", new
                            {
                                Item_Id = SelectedItem.Id
                            });

                            _connection.Execute("delete from Purchase_invoice where Item_Id=@Item_Id and type='O'", new
                          { Item_Id = SelectedItem.Id });

                            _connection.Delete(_SelectedItem);
                            _transaction.Commit();
                        }
                        catch (Exception)
                        {
                            _transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Imports all items in a single transaction, so one failing row rolls back the whole
        /// batch. Names are matched case-insensitively through ToUpper against the shared
        /// ItemsColl.
        /// </summary>
        public void BulkImportItem(List<Entities.Items> objItemsToImport)
        {
            using (System.Data.IDbConnection _connection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                _connection.Open();

                using (var _transaction = _connection.BeginTransaction())
                {
                    try
                    {
                        foreach (var itmImport in objItemsToImport)
                        {
                            itmImport.modifiedBy = Utility.Instance.Identity.Id;
                            itmImport.modifiedOn = DateTime.Now;
                            // A name already in ItemsColl updates that item and drops its type "O"
                            // rows. ItemsColl is not changed inside the loop, so two imported rows
                            // with the same new name are both inserted.
                            if (Utility.Instance.ItemsColl.Count(s => s.name.ToUpper() == itmImport.name.ToUpper()) > 0)
                            {
                                itmImport.Id = Utility.Instance.ItemsColl.Where(s => s.name.ToUpper() == itmImport.name.ToUpper()).FirstOrDefault().Id;
                                _connection.Update(itmImport);
                                _connection.Execute("delete from Purchase_invoice where Item_Id=@Item_Id and type='O'", new { Item_Id = itmImport.Id });
                            }
                            else
                            {
                                itmImport.Id = Convert.ToInt64(_connection.Insert(itmImport));
                            }
                            // A positive qty adds one type "O" stock row with no batch number,
                            // priced from lc and selling_rate.
                            if (itmImport.qty.GetValueOrDefault(0) > 0)
                            {
                                _connection.Insert(new Entities.Purchase_invoice()
                                {
                                    Item_Id = itmImport.Id,
                                    qty = itmImport.qty,
                                    type = "O",
                                    lc = itmImport.lc,
                                    rate = itmImport.lc,
                                    mrp = itmImport.selling_rate
                                });
                            }



                            // The tax id is that of the tax row whose percentage equals the item's
                            // vat, or 1 when none does. Example: vat 5 with a tax row Id 3 at 5
                            // gives 3; vat 7 with no match gives 1.
                            var tax_Id = TaxInformationsColl.Where(s => s.percentage == itmImport.vat).Select(s => s.Id).DefaultIfEmpty(1).FirstOrDefault();

                            // Only the rate row for price list 1 is replaced; rates for other
                            // price lists stay as stored.
                            _connection.Execute("delete from Item_rates where Item_Id=@Item_Id and price_Id=1", new { Item_Id = itmImport.Id });
                            _connection.Insert(new Entities.Item_rates
                            {
                                price_Id = 1,
                                item_Id = itmImport.Id,
                                rate = itmImport.import_rate,
                                discount_amt = itmImport.discount,
                                discount_per = itmImport.discount_per,
                                tax_Id = tax_Id,
                                is_tax_inclusive = true
                            });


                        }
                        _transaction.Commit();
                    }
                    catch (Exception)
                    {
                        _transaction.Rollback();
                        throw;
                    }
                }
            }
            // Runs only after a successful commit. It reloads the caches and defaults and resets
            // the screen to a blank item.
            onLoad();
        }
    }
}
