/*
 * Builds stock and invoice reports for an MvvmLight WPF view model and exposes them as bindable
 * lists that raise property-change notifications. Outside design mode, the constructor calls
 * LoadContent. LoadContent resets the stock report, starts a background load of traders and
 * customers, and reads four sets of custom-field labels. Report methods query the SQLite database
 * through the shared DBHelper connection or through GalneVexFunc helpers, then assign or mutate a
 * property so the view refreshes. IncludeDetailedStock, set before a stock method runs, decides
 * whether batch or summary detail rows are attached. The stock summary methods append to
 * StockSummaryColl rather than replacing it, so its rows build up across calls.
 */
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using CommonServiceLocator;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace InventoryPlus.ViewModel
{
    public class StockbookViewModel : GalaSoft.MvvmLight.ViewModelBase
    {

        #region NLog

        /// <summary>
        /// Logger named after this class, resolved from the declaring type of the current method.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Constructor

        public StockbookViewModel()
        {
            // Skipping LoadContent in the designer keeps the visual designer from opening database
            // connections or starting the background party load.
            if (!IsInDesignMode) { LoadContent(); }
        }

        #endregion Constructor

        #region Member Variable

        private List<Items_StockReports> _Items_StockReportsColl;
        private List<Heads> _CustomerColl;
        private List<Sales_Ledger> _InvoiceColl;
        private List<InvoiceSummaryReport> _InvoiceSummaryColl;
        private List<Sales_Ledger> _ExpiredItemColl;
        private List<Sales_Ledger> _StockSummaryColl;
        private long? _SelectedItemId;
        /// <summary>
        /// When true, GetAllItemsStock and GetItemWiseStock attach Item_Details to their stock
        /// rows.
        /// </summary>
        private bool _includeDetailedStock;

        /// <summary>
        /// Filled by loadCustomFields. Each list holds up to five labelled fields, with Id
        /// renumbered to the slot position 1 to 5.
        /// </summary>
        public List<Custom_field_master> CustomfieldPurchaseHeaderColl;
        public List<Custom_field_master> CustomfieldPurchaseDetailsColl;
        public List<Custom_field_master> CustomfieldSalesHeaderColl;
        public List<Custom_field_master> CustomfieldSalesDetailsColl;

        #endregion Member Variable

        #region Public Properties

        /// <summary>
        /// Only assigning a new list raises the notification. Adding rows to the existing list does
        /// not.
        /// </summary>
        public List<Items_StockReports> Items_StockReportsColl
        {
            get
            {
                return _Items_StockReportsColl;
            }

            set
            {
                _Items_StockReportsColl = value;
                RaisePropertyChanged("Items_StockReportsColl");
            }
        }

        /// <summary>
        /// Read-only view of the shared Utility.Instance item list, so it raises no notification of
        /// its own.
        /// </summary>
        public List<Items> ItemsColl
        {
            get
            {
                return Utility.Instance.ItemsColl;
            }
        }

        /// <summary>
        /// Comes straight from Utility.Instance, and as an ObservableCollection it reports its own
        /// additions and removals.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Item_groups> ItemGroupsColl
        {
            get
            {
                return Utility.Instance.ItemsGroups;
            }
        }

        /// <summary>
        /// Filled on a background task by LoadAllParty, so it may be empty or still loading right
        /// after construction.
        /// </summary>
        public List<Heads> CustomerColl
        {
            get
            {
                return _CustomerColl;
            }

            set
            {
                _CustomerColl = value;
                RaisePropertyChanged("CustomerColl");
            }
        }

        public List<Sales_Ledger> InvoiceColl
        {
            get
            {
                return _InvoiceColl;
            }

            set
            {
                _InvoiceColl = value;
                RaisePropertyChanged("InvoiceColl");
            }
        }

        public List<InvoiceSummaryReport> InvoiceSummaryColl
        {
            get
            {
                return _InvoiceSummaryColl;
            }

            set
            {
                _InvoiceSummaryColl = value;
                RaisePropertyChanged("InvoiceSummaryColl");
            }
        }

        public List<Sales_Ledger> ExpiredItemColl
        {
            get
            {
                return _ExpiredItemColl;
            }

            set
            {
                _ExpiredItemColl = value;
                RaisePropertyChanged("ExpiredItemColl");
            }
        }

        public List<Sales_Ledger> StockSummaryColl
        {
            get
            {
                return _StockSummaryColl;
            }

            set
            {
                _StockSummaryColl = value;
                RaisePropertyChanged("StockSummaryColl");
            }
        }

        public long? SelectedItemId
        {
            get
            {
                return _SelectedItemId;
            }

            set
            {
                _SelectedItemId = value;
                RaisePropertyChanged("SelectedItemId");
            }
        }

        public bool IncludeDetailedStock
        {
            get
            {
                return _includeDetailedStock;
            }

            set
            {
                _includeDetailedStock = value;
                RaisePropertyChanged("IncludeDetailedStock");
            }
        }

        #endregion Property

        #region Private Methods

        /// <summary>
        /// Resets the stock report first, then starts the asynchronous party load, then loads
        /// custom fields synchronously on the calling thread.
        /// </summary>
        public void LoadContent()
        {
            Items_StockReportsColl = new List<Items_StockReports>();
            LoadAllParty();
            loadCustomFields();
        }

        /// <summary>
        /// Starts the party load on a thread-pool task and returns at once. The string passed to
        /// the Task is only its state object, and the lambda does not read it.
        /// </summary>
        public void LoadAllParty()
        {
            Task LocalTask = new Task((obj) =>
            {
                // Assigning through the setter raises a notification while the list is still
                // empty. The filled list is announced again at the end of the task.
                CustomerColl = new List<Heads>();
                // One TradersViewModel is reused. TranderColl is read after each onLoad, so the
                // combined list has traders first and customers after them.
                TradersViewModel traders = new TradersViewModel();
                traders.UserType = Utility.UserTypes.Trader;
                traders.onLoad();
                CustomerColl.AddRange(traders.TranderColl);
                traders.UserType = Utility.UserTypes.Customer;
                traders.onLoad();
                CustomerColl.AddRange(traders.TranderColl);
                if (CustomerColl.Count > 0)
                {
                    CustomerColl.ForEach(s =>
                    {
                        // A name that is null, empty or only whitespace is replaced by the head
                        // value. For example, a name of "  " shows the head text instead.
                        s.name = (s.name == null || s.name.Trim().Length == 0) ? s.head : s.name;
                    });
                }
                // AddRange and the name fix change the list in place, which the setter cannot see,
                // so the change is raised explicitly.
                RaisePropertyChanged("CustomerColl");
            }, "LoadCustomerAsync");
            LocalTask.Start();
        }

        /// <summary>
        /// Each query reads a block of five custom-field ids whose label is not empty, with a null
        /// label counted as empty. Each loaded Id is then shifted so the block becomes slots 1 to
        /// 5.
        /// </summary>
        public void loadCustomFields()
        {
            //Load Sales header  Custom Field
            CustomfieldSalesHeaderColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=46 and id<=50 and ifnull(label,'')!='' ").ToList();
            CustomfieldSalesHeaderColl.ForEach(s =>
            {
                // Sales header ids 46 to 50 become 1 to 5. For example, id 48 becomes 48 - 45 = 3.
                s.Id = (s.Id - 45);
            });

            //Load Sales details Custom Field
            CustomfieldSalesDetailsColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=51 and id<=55 and ifnull(label,'')!='' ").ToList();
            CustomfieldSalesDetailsColl.ForEach(s =>
            {
                // Sales detail ids 51 to 55 map to 1 to 5.
                s.Id = (s.Id - 50);
            });

            //Load Purchase header  Custom Field
            CustomfieldPurchaseHeaderColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=11 and id<=15 and ifnull(label,'')!='' ").ToList();
            CustomfieldPurchaseHeaderColl.ForEach(s =>
            {
                // Purchase header ids 11 to 15 map to 1 to 5.
                s.Id = (s.Id - 10);
            });

            //Load Purchase details Custom Field
            CustomfieldPurchaseDetailsColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=16 and id<=20 and ifnull(label,'')!='' ").ToList();
            CustomfieldPurchaseDetailsColl.ForEach(s =>
            {
                // Purchase detail ids 16 to 20 map to 1 to 5.
                s.Id = (s.Id - 15);
            });
        }

        /// <summary>
        /// Returns a flat list of stock rows for every given item over one date range and does not
        /// set any property. A dedicated SQLite connection is opened once, shared by all items, and
        /// disposed after the loop.
        /// </summary>
        public List<Items_StockReports> GetAllItemsStock(IEnumerable<Items> ItemsColl, DateTime fromDate, DateTime toDate)
        {
            List<Items_StockReports> _lstStock = new List<Items_StockReports>();
            using (var con = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
            {
                foreach (var itm in ItemsColl)
                {
                    // One item can return several rows that differ by Uom, which the detail step
                    // below groups on.
                    List<Items_StockReports> itmStock = GalneVexFunc.getStockValueByItem(con, itm, fromDate, toDate);
                    if (IncludeDetailedStock)
                    {
                        // Finds the item's group, with a null group_Id treated as 0. A group
                        // stock_type of 2 selects batch details, and any other value selects a
                        // single summary row.
                        var grindType = InventoryPlus.Library.Utility.Instance.ItemsGroups.Where(s => s.Id == itm.group_Id.GetValueOrDefault()).FirstOrDefault().stock_type;
                        if (grindType == 2)
                        {
                            // Batch stock is read once for the item with no extra filter, then
                            // split by unit of measure.
                            List<Sales_Ledger> itmStkBatch = GalneVexFunc.getStockByBatch(itm, null, "", "", "");
                            // Produces each distinct Uom once, in first-seen order.
                            List<long> lstUOM = itmStock.GroupBy(s => s.Uom).Select(s => s.First()).Select(s => s.Uom).ToList();
                            foreach (long uom in lstUOM)
                            {
                                // Only the first stock row of each Uom receives that Uom's batch
                                // rows.
                                var stk = itmStock.Where(s => s.Uom == uom).FirstOrDefault();
                                stk.Item_Details = itmStkBatch.Where(s => s.uom == uom).ToList();
                            }
                        }
                        else
                        {
                            // Non-batch items get one summary row, built from the item record, on
                            // their first stock row.
                            Sales_Ledger si = getStockListFromItem(itm);
                            itmStock.FirstOrDefault().Item_Details = new List<Sales_Ledger>() { si };
                        }
                    }
                    _lstStock.AddRange(itmStock);
                    itmStock = null;
                }
            }
            return _lstStock;
        }

        /// <summary>
        /// Builds a day-by-day stock report for one item and assigns it to Items_StockReportsColl.
        /// Both dates are inclusive, so 1 to 3 of a month makes three queries, each with the same
        /// from and to day.
        /// </summary>
        public void GetItemWiseStock(Items Itm, DateTime fromDate, DateTime toDate)
        {
            UiServices.SetBusyState();
            List<Items_StockReports> itmStock_Raw = new List<Items_StockReports>();
            // If fromDate is later than toDate the loop never runs, and the fallback below
            // supplies the rows.
            for (DateTime date = fromDate; date.CompareTo(toDate) <= 0; date = date.AddDays(1))
            {
                List<Items_StockReports> itmStock = GalneVexFunc.getStockValueByItem(DBHelper.Instance.DbConnection, Itm, date, date);
                if (IncludeDetailedStock)
                {
                    var grindType = InventoryPlus.Library.Utility.Instance.ItemsGroups.Where(s => s.Id == Itm.group_Id.GetValueOrDefault()).FirstOrDefault().stock_type;
                    if (grindType == 2)
                    {
                        List<Sales_Ledger> itmStkBatch = GalneVexFunc.getStockByBatch(Itm, null, "", "", "");
                        List<long> lstUOM = itmStock.GroupBy(s => s.Uom).Select(s => s.First()).Select(s => s.Uom).ToList();
                        foreach (long uom in lstUOM)
                        {
                            var stk = itmStock.Where(s => s.Uom == uom).FirstOrDefault();
                            stk.Item_Details = itmStkBatch.Where(s => s.uom == uom).ToList();
                        }
                    }
                    else
                    {
                        Sales_Ledger si = getStockListFromItem(Itm);
                        itmStock.FirstOrDefault().Item_Details = new List<Sales_Ledger>() { si };

                    }
                }
                itmStock_Raw.AddRange(itmStock);
                itmStock = null;
            }

            //Remove where  only OB is there no closing
            itmStock_Raw.RemoveAll(s => s.qty_OB.Value == s.qty_CB.Value && s.qty_Purchase == 0 && s.qty_PurchaseReturn == 0 && s.qty_Sales == 0 && s.qty_SalesReturn == 0);
            // If no day had movement, one row for the whole range is shown instead. That row gets
            // no Item_Details, even when IncludeDetailedStock is set.
            if (itmStock_Raw.Count == 0)
            {
                List<Items_StockReports> itmStock = GalneVexFunc.getStockValueByItem(DBHelper.Instance.DbConnection, Itm, fromDate, toDate);
                itmStock_Raw.AddRange(itmStock);
                itmStock = null;
            }

            // A fresh list is assigned so that the setter raises the notification.
            Items_StockReportsColl = new List<Items_StockReports>(itmStock_Raw);
            itmStock_Raw = null;
        }

        /// <summary>
        /// Splits the financial year from Utility.Instance.FyearStart into monthly periods, or into
        /// quarters when MonthlyStock is false. Each period ends one day before the next begins:
        /// for example, a quarter starting on the 1st of April ends on the 30th of June.
        /// </summary>
        public void GetMonthlyStock(Items Itm, bool MonthlyStock)
        {
            UiServices.SetBusyState();
            int IntervalMonths = 1;
            if (!MonthlyStock)
            {
                IntervalMonths = 3;
            }
            Items_StockReportsColl = new List<Items_StockReports>();
            for (DateTime date = Utility.Instance.FyearStart; date.CompareTo(Utility.Instance.FyearEnd) <= 0; date = date.AddMonths(IntervalMonths))
            {
                List<Items_StockReports> itmStock = GalneVexFunc.getStockValueByItem(DBHelper.Instance.DbConnection, Itm, date, date.AddMonths(IntervalMonths).AddDays(-1));
                // These rows go into the list assigned above without a further notification.
                Items_StockReportsColl.AddRange(itmStock);
                itmStock = null;
            }
        }

        /// <summary>
        /// condition is a format string whose {0} receives a column prefix: "" for purchase queries
        /// and "si." for sales. For example, "{0}Item_Id=5" becomes "Item_Id=5" and "si.Item_Id=5".
        /// "All" combines purchases and sales, "P" or "R" reads purchases, "S" or "C" reads sales,
        /// and any other value leaves the list empty.
        /// </summary>
        public void GetAllInvoice(string condition, string ReportType)
        {
            InvoiceColl = new List<Sales_Ledger>();

            if (ReportType == "All")
            {
                // Purchase rows set bill_no to 0 and carry the bill number in inv_no. totalAmount
                // is rounded to the company's currency decimal places. This sales query selects no
                // fld1 to fld5 columns.
                InvoiceColl = DBHelper.Instance.DbConnection.Query<Sales_Ledger>("select Item_Id,0 as bill_no, bill_no as inv_no, Head_Id, bill_dt, batch_no, batch_dt,qty, qty_free, lc as landing_cost, mrp, rate, ROUND((qty*rate), " + Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + ") as totalAmount, type, (select name from Items where Id=pi.Item_Id limit 1) as item_name, uom, pi.fld1, pi.fld2, pi.fld3, pi.fld4, pi.fld5 from  Purchase_invoice pi where " + String.Format(condition, "")).ToList();
                // Sales totals subtract the discount first. For example, qty 3, rate 10 and
                // discount 1 give 3 × 9 = 27.
                var Sales = DBHelper.Instance.DbConnection.Query<Sales_Ledger>("select Item_Id, si.bill_no, si.bill_dt, batch_no, batch_dt,qty, qty_free, mrp, rate,discount, ROUND((qty*(rate-discount)), " + Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + ") as totalAmount, si.type, (select name from Items where Id=si.Item_Id limit 1) as item_name, si.uom from Sales_header sh inner join Sales_invoice si on  (sh.bill_no=si.bill_no and  sh.bill_dt=si.bill_dt)  where " + String.Format(condition, "si.")).ToList();
                if (Sales != null && Sales.Count > 0)
                {
                    InvoiceColl.AddRange(Sales);
                }
            }

            // P and R run the same query, so any filtering by type has to come from condition.
            if (ReportType == "P" || ReportType == "R")
            {
                InvoiceColl = DBHelper.Instance.DbConnection.Query<Sales_Ledger>("select 0 as bill_no, bill_no as inv_no, date(bill_dt) as bill_dt,Head_Id, batch_no, batch_dt,qty,qty_free, lc as landing_cost, mrp, rate, ROUND((qty*rate), " + Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + ") as totalAmount, type, (select name from Items where Id=pi.Item_Id limit 1) as item_name, uom, pi.fld1, pi.fld2, pi.fld3, pi.fld4, pi.fld5 from  Purchase_invoice pi where " + String.Format(condition, "")).ToList();
            }
            if (ReportType == "S" || ReportType == "C")
            {
                InvoiceColl = DBHelper.Instance.DbConnection.Query<Sales_Ledger>("select si.bill_no, si.bill_dt, batch_no, batch_dt,qty,qty_free, mrp, rate,discount, ROUND((qty*(rate-discount)), " + Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + ") as totalAmount, si.type, (select name from Items where Id=si.Item_Id limit 1) as item_name, si.uom, si.fld1, si.fld2, si.fld3, si.fld4, si.fld5 from Sales_invoice si inner join Sales_header sh on  (sh.bill_no=si.bill_no and  sh.bill_dt=si.bill_dt)  where " + String.Format(condition, "si.")).ToList();
            }

            // Replaces the one-letter type codes with localized labels: O opening balance, P
            // purchase, R purchase return, S sales, C sales return. Any code checks have to run
            // before this point.
            InvoiceColl.Where(s => s.type == "O").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.OB;
            });
            InvoiceColl.Where(s => s.type == "P").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Purchase;
            });
            InvoiceColl.Where(s => s.type == "R").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Purchase_Return;
            });
            InvoiceColl.Where(s => s.type == "S").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Sales;
                // Sales rows copy bill_no into inv_no so every row shows its number in the same
                // column.
                s.inv_no = s.bill_no.ToString();
            });
            InvoiceColl.Where(s => s.type == "C").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Sales_Return;
                s.inv_no = s.bill_no.ToString();
            });
            // Looks up the unit symbol for each row's uom, or uses an empty string when no unit
            // type matches.
            InvoiceColl.ForEach(s => s.purchase_uom_symbol = Utility.Instance.UnitType.Where(uid => uid.Id == s.uom).Select(uids => uids.symbol).DefaultIfEmpty("").First());
            // Raised again because the rows were changed after the setter ran.
            RaisePropertyChanged("InvoiceColl");
        }

        /// <summary>
        /// Header-level counterpart of GetAllInvoice, using the same ReportType values. The sales
        /// prefix here is "sh.". The left join to heads leaves name, phone and email null when no
        /// head matches.
        /// </summary>
        public void GetAllInvoiceSummary(string condition, string ReportType)
        {
            InvoiceSummaryColl = new List<InvoiceSummaryReport>();
            if (ReportType == "All")
            {
                InvoiceSummaryColl = DBHelper.Instance.DbConnection.Query<InvoiceSummaryReport>("select bill_no as inv_no, bill_dt, Head_Id, type, net_amount,  h.name as name, h.phone as phone, h.email as email, ph.fld1, ph.fld2, ph.fld3, ph.fld4, ph.fld5 from  Purchase_header ph  left join heads h on  ph.head_id=h.id  where " + String.Format(condition, "")).ToList();
                var Sales = DBHelper.Instance.DbConnection.Query<InvoiceSummaryReport>("select sh.bill_no, sh.bill_dt, Head_Id, sh.type, sh.net_amount, h.name as name, h.phone as phone, h.email as email, sh.fld1, sh.fld2, sh.fld3, sh.fld4, sh.fld5  from Sales_header sh left join heads h on  sh.head_id=h.id  where " + String.Format(condition, "sh.")).ToList();
                if (Sales != null && Sales.Count > 0)
                {
                    InvoiceSummaryColl.AddRange(Sales);
                }
            }

            if (ReportType == "P" || ReportType == "R")
            {
                InvoiceSummaryColl = DBHelper.Instance.DbConnection.Query<InvoiceSummaryReport>("select bill_no as inv_no, bill_dt, Head_Id, type, net_amount,  h.name as name, h.phone as phone, h.email as email, ph.fld1, ph.fld2, ph.fld3, ph.fld4, ph.fld5 from  Purchase_header ph  left join heads h on  ph.head_id=h.id  where " + String.Format(condition, "")).ToList();
            }
            if (ReportType == "S" || ReportType == "C")
            {
                InvoiceSummaryColl = DBHelper.Instance.DbConnection.Query<InvoiceSummaryReport>("select sh.bill_no, sh.bill_dt, Head_Id, sh.type, sh.net_amount, h.name as name, h.phone as phone, h.email as email, sh.fld1, sh.fld2, sh.fld3, sh.fld4, sh.fld5  from Sales_header sh left join heads h on  sh.head_id=h.id  where " + String.Format(condition, "sh.")).ToList();
            }

            // This runs while type still holds its raw codes, before the label mapping below. It
            // makes one Sales_address query per sales or sales-return bill, matched on bill
            // number, the date part of bill_dt, and type.
            foreach (var bl in InvoiceSummaryColl.Where(s => !string.IsNullOrWhiteSpace(s.type) && (s.type == "S" || s.type == "C")))
            {

                Sales_address  sa_code = DBHelper.Instance.DbConnection.GetList<Sales_address>("where bill_no = " + bl.bill_no + " and date(bill_dt) =date('" + bl.bill_dt.ConvertToDbStringDateOnly() + "') and  type = '" + bl.type + "'").ToList().FirstOrDefault() ;
                if (sa_code != null)
                {
                    // When a sales address exists, its name with a " - Cash" suffix, its phone and
                    // its email replace the values from the heads join.
                    bl.name = sa_code.Name + " - Cash";
                    bl.phone = sa_code.phone;
                    bl.email = sa_code.Email;
                }
            }
            InvoiceSummaryColl.Where(s => s.type == "O").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.OB;
            });
            InvoiceSummaryColl.Where(s => s.type == "P").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Purchase;
            });
            InvoiceSummaryColl.Where(s => s.type == "R").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Purchase_Return;
            });
            InvoiceSummaryColl.Where(s => s.type == "S").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Sales;
                s.inv_no = s.bill_no.ToString();
            });
            InvoiceSummaryColl.Where(s => s.type == "C").ToList().ForEach(s =>
            {
                s.type = LocalResources.LabelResources.Sales_Return;
                s.inv_no = s.bill_no.ToString();
            });
            // The list was assigned earlier and then mutated, so the notification is raised once
            // more at the end.
            RaisePropertyChanged("InvoiceSummaryColl");
        }

        /// <summary>
        /// Re-reads the item by Id from Utility.Instance and appends rows to StockSummaryColl. The
        /// batch-wise case leaves out batches flagged nil_stock, with a null flag counted as 0. The
        /// other case adds one summary row.
        /// </summary>
        public void GetStockSummaryReport(Items Itm, bool IsBatchwise)
        {
            if (IsBatchwise)
            {
                Itm = Utility.Instance.getItem(Itm.Id);
                StockSummaryColl.AddRange(GalneVexFunc.getStockByBatch(Itm, null, " and ifnull(nil_stock,0)=0 ","",""));
            }
            else
            {
                Itm = Utility.Instance.getItem(Itm.Id);
                // The mrp field is filled with the item's selling rate. A null unit matches no
                // unit type, which leaves the symbol empty.
                Sales_Ledger si = new Sales_Ledger()
                {
                    Id = Itm.Id,
                    item_name = Itm.name,
                    mrp = Itm.selling_rate,
                    qty = GalneVexFunc.getStockByQty(Itm),
                    min_qty = (decimal?)Itm.reorder_level,
                    selling_rate = Itm.selling_rate ?? 0,
                    rack_no = Itm.rack_no,
                    purchase_uom_symbol = Utility.Instance.UnitType.Where(s => s.Id == Itm.unit).Select(s => s.symbol).DefaultIfEmpty("").First()
                };
                StockSummaryColl.Add(si);
            }
        }

        /// <summary>
        /// Like GetStockSummaryReport, except that batch rows sharing the same item, purchase unit,
        /// selling rate and mrp are merged into one row with the summed quantity.
        /// </summary>
        public void GetStockSummaryAllReport(Items Itm, bool IsBatchwise)
        {
            if (IsBatchwise)
            {
                Itm = Utility.Instance.getItem(Itm.Id);
                var lstStockByBatch=GalneVexFunc.getStockByBatch(Itm, null, " and ifnull(nil_stock,0)=0 ", "","");
                // Distinct on the anonymous type compares all four fields by value. For example,
                // batches of qty 4 and 6 with equal unit, rate and mrp give one row of qty 10.
                foreach (var itmDetails in lstStockByBatch.Select(s=>new { s.Item_Id,s.purchase_uom,s.selling_rate,s.mrp}).Distinct())
                {
                    Sales_Ledger si = new Sales_Ledger();
                    // The row kept is the first matching batch object itself, so any batch number
                    // and dates on it belong to that first batch only.
                    si = lstStockByBatch.Where(s => s.Item_Id == itmDetails.Item_Id && s.purchase_uom == itmDetails.purchase_uom && s.selling_rate == itmDetails.selling_rate && s.mrp == itmDetails.mrp).FirstOrDefault();
                    si.qty = lstStockByBatch.Where(s => s.Item_Id == itmDetails.Item_Id && s.purchase_uom == itmDetails.purchase_uom && s.selling_rate == itmDetails.selling_rate && s.mrp == itmDetails.mrp).Sum(s=>s.qty);
                    StockSummaryColl.Add(si);
                }
                
            }
            else
            {
                Itm = Utility.Instance.getItem(Itm.Id);
                Sales_Ledger si = new Sales_Ledger()
                {
                    Id = Itm.Id,
                    item_name = Itm.name,
                    mrp = Itm.selling_rate,
                    qty = GalneVexFunc.getStockByQty(Itm),
                    min_qty = (decimal?)Itm.reorder_level,
                    selling_rate = Itm.selling_rate ?? 0,
                    rack_no = Itm.rack_no,
                    purchase_uom_symbol = Utility.Instance.UnitType.Where(s => s.Id == Itm.unit).Select(s => s.symbol).DefaultIfEmpty("").First()
                };
                StockSummaryColl.Add(si);
            }
        }

        /// <summary>
        /// Treats an item as batch-wise when the flag is set or when the item's own stock_type is
        /// 2.
        /// </summary>
        public void GetStockSummaryReportAllItems(List<Items> Itms, bool IsBatchwise)
        {
            foreach(var itm in Itms)
            {
                var linked = ItemsColl.Where(si => si.Id == itm.Id).FirstOrDefault().stock_type;
                GetStockSummaryAllReport(itm, IsBatchwise || itm.stock_type == 2);
            }
        }

        /// <summary>
        /// condition is appended as-is, with no prefix formatting, and rows are ordered by bill
        /// date. totalAmount is always rounded to 2 decimals here.
        /// </summary>
        public void GetExpiredItemStock(string condition)
        {
            ExpiredItemColl = new List<Sales_Ledger>();
            // The arguments after the SQL are Dapper's parameters, transaction, buffered (true),
            // timeout and command type.
            ExpiredItemColl = DBHelper.Instance.DbConnection.Query<Sales_Ledger>("select expire_dt,bill_no as purchase_no, date(bill_dt) as purchase_dt, batch_no, batch_dt, qty, mrp, rate, ROUND((qty*rate), 2) as totalAmount, type, item_id, uom as purchase_uom, (select symbol from Unit_type where Id=pi.uom limit 1) as purchase_uom_symbol, (select name from Items where Id=pi.Item_Id limit 1) as item_name from  Purchase_invoice pi where " + condition + " order by bill_dt", null, null, true, null, null).ToList();
            foreach (var itmId in ExpiredItemColl.Select(s => s.Item_Id).Distinct())
            {
                // Items missing from the cached Utility list are skipped, so their rows keep
                // stock_qty unset.
                var itm = InventoryPlus.Library.Utility.Instance.ItemsColl.Where(s => s.Id == itmId).FirstOrDefault();
                if (itm != null)
                {
                    var itmStkBatch = GalneVexFunc.getStockByBatch(itm, null, "", "", "");
                    foreach (Sales_Ledger itmStock in itmStkBatch)
                    {
                        // Matches current batch stock to an expired row by item, purchase unit,
                        // batch number and the date part of batch_dt. A null date counts as today
                        // on both sides, so two null batch dates match. Only the first matching
                        // row is updated.
                        var exp_stk = ExpiredItemColl.Where(s => s.Item_Id == itmStock.Id && s.purchase_uom == itmStock.purchase_uom && s.batch_no == itmStock.batch_no && s.batch_dt.GetValueOrDefault(DateTime.Now).Date == itmStock.batch_dt.GetValueOrDefault(DateTime.Now).Date).FirstOrDefault();
                        if (exp_stk != null)
                        {
                            exp_stk.stock_qty = itmStock.qty;
                        }
                    }
                }
            }
            RaisePropertyChanged("ExpiredItemColl");
        }
        /// <summary>
        /// Turns stock rows into opening-balance ("O") purchase invoice lines without saving them.
        /// Rows whose qty is not above zero are skipped. The rate comes from selling_rate, or 0
        /// when that is null.
        /// </summary>
        public List<Purchase_invoice> ConvertToInvoice(List<Sales_Ledger> lst)
        {
            List<Purchase_invoice> piColl = new List<Purchase_invoice>();
            foreach (Sales_Ledger si in lst)
            {
                if (si.qty > 0)
                {
                    Purchase_invoice piSave = new Purchase_invoice()
                    {
                        type = "O",
                        Item_Id = si.Id,
                        qty = si.qty,
                        mrp=si.mrp,
                        rate = si.selling_rate ?? 0,
                        expire_dt=si.expire_dt
                    };
                    // Batch fields are copied only when present, so the new line keeps its
                    // defaults otherwise.
                    if (si.batch_no != null)
                    {
                        piSave.batch_no = si.batch_no;
                    }
                    if (si.batch_dt != null)
                    {
                        piSave.batch_dt = si.batch_dt;
                    }
                    piColl.Add(piSave);
                }
            }
            return piColl;
        }
        /// <summary>
        /// Builds one summary stock row from the cached item record, with the current quantity from
        /// GalneVexFunc.getStockByQty. A null unit is looked up as unit 0.
        /// </summary>
        public Sales_Ledger getStockListFromItem(Items Itm)
        {
            Itm = Utility.Instance.getItem(Itm.Id);
            Sales_Ledger si = new Sales_Ledger()
            {
                Id = Itm.Id,
                item_name = Itm.name,
                mrp = Itm.selling_rate,
                qty = GalneVexFunc.getStockByQty(Itm),
                min_qty = (decimal?)Itm.reorder_level,
                selling_rate = Itm.selling_rate ?? 0,
                rack_no = Itm.rack_no,
                purchase_uom_symbol = Utility.Instance.UnitType.Where(s => s.Id == Itm.unit.GetValueOrDefault()).Select(s => s.symbol).DefaultIfEmpty("").First()
            };
            return si;
        }
        #endregion Private Methods


    }
}
