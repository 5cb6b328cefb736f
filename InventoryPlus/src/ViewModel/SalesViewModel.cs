/*
 * Runs the sales and sales-return entry screen. It holds the bill header, delivery address, line
 * items and footer totals as bindable properties, recalculates line and bill amounts, applies
 * discount coupons, and turns a bill into one SQLite script on save. A new bill starts in onLoad.
 * LoadRefreshInfo and onLoadOthers then fill quick links, brokers, custom fields and customers on
 * background tasks. Picking a customer sets the price list and payment mode, and each line edit
 * runs CalculateItemAmount and then CalcualteTotalAmount. Save runs BuildSql in a transaction,
 * prints, and calls Refresh, while FindSale loads a stored bill and sets IsEdit so the same save
 * path deletes and rewrites it.
 */
using Business.Entities.Entities;
using C1.WPF.DataGrid;
using Common.Utilities;
using Dapper;
using DevExpress.XtraReports.UI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.Views;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Price_Informations = Business.Entities.Entities.Price_Informations;

namespace InventoryPlus.ViewModel
{
    public class SalesViewModel : ViewModelBase
    {
        #region 'DECLARATIONS'
        /// <summary>
        /// One logger for the whole class, named after the declaring type; most methods write a
        /// Debug entry when they start and when they finish.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// IsCustomerSelected reports true only while this flag is also true, so with it false the
        /// customer-dependent controls stay off whatever customer is chosen.
        /// </summary>
        public bool accessRightContributor = false;
        public bool accessRightAddNew = false;
        /// <summary>
        /// Filled in onLoad; RefreshSellingRate finds the VAT percentage here by the price row's
        /// tax id and uses 0 when no row matches.
        /// </summary>
        public List<Tax_Informations> TaxInformationsColl = new List<Tax_Informations>(); //Internal Collection
        private bool _IsEdit;
        private bool _IsCustomerSelected;
        /// <summary>
        /// The defaults row read by onLoad and ConvertSalesToSalesReturn to preview bill numbers
        /// and by BuildSql and PrintBill for account heads and print flags; the amount formatting
        /// reads Utility.Instance.DefaultSettings instead.
        /// </summary>
        private defaults _DefaultSettings;

        /// <summary>
        /// Holds a deep clone of the chosen customer, so address edits made on the bill leave the
        /// CustomerColl entry untouched; IsCustomerAddressChangedVerify compares the two to decide
        /// whether a Sales_address row is written.
        /// </summary>
        private Heads _SelectedCustomer = null;
        private List<Heads> _CustomerColl;

        private Sales_header _SelectedSales = null; 
        private Sales_address _SelectedSalesAddress = null; 
        /// <summary>
        /// The bill's line items; every total in the footer and every Sales_invoice row written by
        /// BuildSql comes from this collection.
        /// </summary>
        private ObservableCollection<Sales_Ledger> _SalesInvoice = null;

        //Quick Link
        private ObservableCollection<sales_quicklink> _salesQuicklink;

        //Footer
        private decimal _SubTotal = 0M, _Tax = 0M, _Discount = 0M;

        //Sales Type. S for Sales Bill stored in Sales_header type as S
        // C for Sales return Bill stored in Sales_header type as C
        private string _SalesType;

        //Sales Transation Description Visible
        private string _SalesTransactionDescription;

        //Set the default color for sales page, sales return will be different
        private string _BackgroundColour;

        //Type of payment transation, Cash, Credit or Benefit From Credit card or cheque
        private string _PaymentType;


        //Enable Cash amount entry box
        bool _EnableCashAmountTextbox;

        //Enable Credit card amount entery box or setting amounts will show cash amount box\
        bool _EnableCreditCardAmountTextbox;

        //Enable Cheque amount entry box or setting amounts will show cash amount box\
        bool _EnableChequeAmountTextbox;

        //Brokeer
        private List<Brokerage> _BrokerColl;
        /// <summary>
        /// Recomputed on every read of Brokerage_Label, so it never holds a value between reads.
        /// </summary>
        private string _Brokerage_Label = null; 

        //Delete Items
        private List<Sales_Ledger> _DeletedItemsInAmend = null; 

        //Price
        private List<Price_Informations> _PriceInformationsColl = null;
       
        //Offline (as of now used for VAT return) Custom field details
        public List<Custom_field_master> CustomfieldCustomerColl = new List<Custom_field_master>();
        public List<Custom_field_master> CustomfieldSalesHeaderColl = new List<Custom_field_master>();
        public List<Custom_field_master> CustomfieldSalesDetailsColl = new List<Custom_field_master>();

        #endregion

        #region "CTOR"
        
        #endregion

        #region 'PROPERTIES'
        /// <summary>
        /// Reset to 0 by Refresh and copied unchanged into every print row; no amount calculation
        /// in this class reads them.
        /// </summary>
        public decimal? Counter_cash_received { get; set; }
        public decimal? Counter_cash_returned { get; set; }
        /// <summary>
        /// True while a stored bill loaded by FindSale is open. It makes BuildSql delete and
        /// reinsert under the same bill number, stops CalcualteTotalAmount from filling card and
        /// cheque amounts, and stops SelectedCustomer from changing payment mode and brokerage.
        /// </summary>
        public bool IsEdit
        {
            get { return _IsEdit; }
            set
            {
                _IsEdit = value;
                RaisePropertyChanged("IsEdit");
            }
        }

        public bool IsCustomerSelected
        {
            // Combines the selection flag with accessRightContributor; both must be true.
            get { return ((_IsCustomerSelected) && (accessRightContributor==true)?true:false); }
            set
            {
                _IsCustomerSelected = value;
                RaisePropertyChanged("IsCustomerSelected");
            }
        }

        public defaults DefaultSettings
        {
            get { return _DefaultSettings; }
            set
            {
                _DefaultSettings = value;
                RaisePropertyChanged("DefaultSettings");
            }
        }

        /// <summary>
        /// Applies a customer to the bill. It copies the head id and price list into the header,
        /// reprices lines, loads the balance for non-cash customers, and on new bills chooses the
        /// payment mode. SelectedSalesHeader must already exist, so onLoad has to run before the
        /// first assignment.
        /// </summary>
        public Heads SelectedCustomer
        {
            get { return _SelectedCustomer; }
            set
            {                
                if (value != null)
                {                    
                    // The clone keeps later edits to name and address off the shared CustomerColl
                    // entry.
                    _SelectedCustomer = value.DeepClone();

                     
                    SelectedSalesHeader.Head_Id = value.Id;
                    // A customer with no price list falls back to list 1, which refreshPrice and
                    // RefreshSellingRate treat as the general list.
                    SelectedSalesHeader.price_Id = value.price_Id ?? 1; //1 is All

                    // Lines already on the bill are repriced with the new customer's price list
                    // before the balance is loaded.
                    if ((_SalesInvoice != null) && (_SalesInvoice.Count > 0))
                        refreshPrice();

                    //If Group is Customer get balance
                    if (value.Group_Id != Utility.Instance.CashAccount)
                    {
                        RaisePropertyChanged("SelectedCustomer");
                        IsCustomerSelected = true;
                        Task task = new Task(obj =>
                        {
                            var res = Helpers.GalneVexFunc.getLedgerBalance(value);
                            _SelectedCustomer.ob = res.balance;
                            _SelectedCustomer.obtype = res.type;
                            // On new bills the first broker tied to this customer or to any
                            // customer (Head_Id -1) is chosen. BrokerColl is sorted by name, so
                            // with brokers A (Head_Id -1) and B (Head_Id 7) a customer with id 7
                            // gets A.
                            if (!IsEdit && BrokerColl.Count(s => s.Head_Id == SelectedSalesHeader.Head_Id || s.Head_Id==-1) > 0)
                            {
                                SelectedSalesHeader.brokerage_Id = BrokerColl.Where(s => s.Head_Id == SelectedSalesHeader.Head_Id || s.Head_Id == -1).FirstOrDefault().Id;
                            }
                        }, "LoadBalance");
                        task.Start();
                    }
                    else
                    {
                        // Cash customers carry no balance and, on new bills, no broker.
                        _SelectedCustomer.ob = null;
                        _SelectedCustomer.obtype = "";
                        if (!IsEdit)
                            SelectedSalesHeader.brokerage_Id = null;
                        IsCustomerSelected = false;
                    }


                    //Set default payment type based on customer type when creating new sales
                    if (!IsEdit && value.Group_Id != Utility.Instance.CashAccount)
                    {
                        // SelectCreditTransactionAccount clears all three paid amounts, so the
                        // whole net amount is left outstanding.
                        SelectCreditTransactionAccount();
                    }
                    if (!IsEdit && value.Group_Id == Utility.Instance.CashAccount)
                    {
                        SelectCashAccount();
                    }

                }
                else
                {
                    // A null assignment stores an empty Heads rather than null, and the customer
                    // counts as not selected.
                    _SelectedCustomer = new Heads();
                    IsCustomerSelected = false;
                }
                RaisePropertyChanged("IsCustomerSelected");
                RaisePropertyChanged("SelectedCustomer");
            }
        }

        public List<Heads> CustomerColl
        {
            get { return _CustomerColl; }
            set { _CustomerColl = value; RaisePropertyChanged("CustomerColl"); }
        }

        /// <summary>
        /// A null assignment keeps the current header but still raises the change notification.
        /// </summary>
        public Sales_header SelectedSalesHeader
        {
            get { return _SelectedSales; }
            set
            {
                if (value != null)
                {
                    _SelectedSales = value;
                }

                RaisePropertyChanged("SelectedSalesHeader");

            }
        }

        /// <summary>
        /// Like SelectedSalesHeader, a null assignment keeps the current address and only raises
        /// the notification.
        /// </summary>
        public Sales_address SelectedSalesAddress
        {
            get { return _SelectedSalesAddress; }
            set
            {
                if (value != null)
                {
                    _SelectedSalesAddress = value;
                }

                RaisePropertyChanged("SelectedSalesAddress");
            }
        }

      

        public ObservableCollection<Sales_Ledger> SalesInvoice
        {
            get { return _SalesInvoice; }
            set
            {
                _SalesInvoice = value;
                RaisePropertyChanged("SalesInvoice");
            }
        }

        public ObservableCollection<sales_quicklink> SalesQuicklink
        {
            get { return _salesQuicklink; }
            set
            {
                _salesQuicklink = value;
                RaisePropertyChanged("SalesQuicklink");
            }
        }

        #region Footer - Amount
        /// <summary>
        /// Formats the header net amount with the configured number of decimals, e.g. with 2
        /// decimals and 1234.5 it shows the currency symbol followed by 1,234.50 (separators follow
        /// the current culture); with no header it shows the symbol followed by 0.
        /// </summary>
        public string NetAmountString
        {
            get
            {
                return (SelectedSalesHeader == null) ? Utility.Instance.CompanySettings.Currency_Symbol + " 0" : Utility.Instance.CompanySettings.Currency_Symbol +  " " + (SelectedSalesHeader.net_amount).GetValueOrDefault().ToString("n"+ Utility .Instance.DefaultSettings.netamontdecimalround);
            }
        }

        public string AltNetAmountString
        {
            get
            {
                return Utility.Instance.CompanySettings.AltCurrency_Symbol + " " + AltNetAmount.ToString("n");
            }
        }

        /// <summary>
        /// Converts the net amount with the alternate currency rate and rounds to the nearest 0.05.
        /// Example: net 100 at rate 3.7 gives 27.027, times 20 is 540.54, rounded to 541, divided
        /// by 20 is 27.05. Only positive results are rounded, and the result is 0 when the
        /// alternate currency is off or the net amount is 0.
        /// </summary>
        public decimal AltNetAmount
        {
            get
            {
                decimal amount = 0;

                if ((Utility.Instance.CompanySettings.EnableAltCurrency) && (SelectedSalesHeader != null) && (SelectedSalesHeader.net_amount.GetValueOrDefault()!=0) )
                {
                    if (SelectedSalesHeader != null)
                    {
                        // Dividing by the rate is done as multiplying by its reciprocal, so a rate
                        // of 4 turns a net of 100 into 25.
                        amount = (((SelectedSalesHeader.net_amount.GetValueOrDefault()) * (1M / (Utility.Instance.CompanySettings.AltCurrencyConvertionRate).GetValueOrDefault())));
                        if (amount > 0)
                            amount = (Math.Round(amount * 20) / 20);
                    }
                }
                return amount;
            }
        }
        /// <summary>
        /// These three footer strings do not use the net-amount decimal setting that
        /// NetAmountString applies.
        /// </summary>
        public string SubTotalString
        {
            get
            {
                return Utility.Instance.CompanySettings.Currency_Symbol + " " + _SubTotal.ToStringUSCulture();
            }
        }

        /// <summary>
        /// Also raises NetAmountString and AltNetAmountString because CalcualteTotalAmount sets the
        /// header net amount in the same pass that sets SubTotal.
        /// </summary>
        public decimal SubTotal
        {
            get { return _SubTotal; }
            set
            {
                _SubTotal = value;
                RaisePropertyChanged("SubTotal");
                RaisePropertyChanged("SubTotalString");
                RaisePropertyChanged("NetAmountString");
                RaisePropertyChanged("AltNetAmountString");
            }
        }
        public string TaxString
        {
            get
            {
                return Utility.Instance.CompanySettings.Currency_Symbol + " " + _Tax.ToStringUSCulture();
            }
        }
        public decimal Tax
        {
            get { return _Tax; }
            set
            {
                _Tax = value;
                RaisePropertyChanged("Tax");
                RaisePropertyChanged("TaxString");
            }
        }

        public string DiscountString
        {
            get
            {
                return Utility.Instance.CompanySettings.Currency_Symbol + " " + _Discount.ToStringUSCulture();
            }
        }
        public decimal Discount
        {
            get { return _Discount; }
            set
            {
                _Discount = value;
                RaisePropertyChanged("Discount");
                RaisePropertyChanged("DiscountString");
            }
        }

        #endregion

        #region 'Sales Type'
        /// <summary>
        /// "S" marks a sales bill and "C" a return. Only an empty string is replaced by "S"; a null
        /// value is returned as it is.
        /// </summary>
        public string SalesType
        {
            get
            {
                if (_SalesType == string.Empty) // by default should be Sales
                    _SalesType = "S";
                return _SalesType;
            }
            set
            {
                // The colour and the description are computed from this value, so they are raised
                // along with it.
                _SalesType = value;
                RaisePropertyChanged("SalesType");
                RaisePropertyChanged("BackgroundColour");
                RaisePropertyChanged("SalesTransactionDescription");
            }
        }

        //S or Sales for sales bill or CR or Sales return for Credit note
        public string SalesTransactionDescription
        {
            get
            {
                // Reads the field directly; any value other than "S", null included, gives the
                // return label.
                if (_SalesType == "S")
                {
                    _SalesTransactionDescription = LocalResources.LabelResources.Sales_Transaction;
                }
                else
                {
                    _SalesTransactionDescription = LocalResources.LabelResources.Sales_Return_Transaction;
                }
                return _SalesTransactionDescription;
            }
        }

        //This is required as we are using Datatemplate selector based on Customer/Suppliers selection
        public string BackgroundColour
        {
            get
            {
                // The getter recomputes from SalesType on every read, so a value stored by the
                // setter is replaced on the next read; only "C" changes the colour.
                _BackgroundColour = "#00FFFFFF";    //white for Sales
                if (SalesType == "C")  //If Sales return change colour to Soft Red, Color.FromArgb(255, 255, 182, 193) is pinkish
                {
                    _BackgroundColour = "#FFFFB6C1";
                }

                return _BackgroundColour;
            }
            set
            {
                _BackgroundColour = value;
                RaisePropertyChanged("BackgroundColour");
            }
        }

        #endregion

        #region 'Payment Type'
        /// <summary>
        /// Holds one of four localized tooltip strings (cash, credit card, cheque, credit).
        /// CalcualteTotalAmount, ApplayCoupon and FindSale compare against those strings, so values
        /// should come from the Config methods.
        /// </summary>
        public string PaymentType
        {
            get { return _PaymentType; }
            set
            {
                _PaymentType = value;
                RaisePropertyChanged("PaymentType");
                RaisePropertyChanged("IsCustomerSelected"); //To refresh brokerege visibility.. Raising this to update Brokerege Control Visibility
            }
        }
        /// <summary>
        /// Only cash mode enables just the cash box; the credit card, cheque and credit modes
        /// enable all three amount boxes.
        /// </summary>
        public bool EnableCashAmountTextbox
        {
            get { return _EnableCashAmountTextbox; }
            set { _EnableCashAmountTextbox = value; RaisePropertyChanged("EnableCashAmountTextbox"); }
        }
        public bool EnableCreditCardAmountTextbox
        {
            get { return _EnableCreditCardAmountTextbox; }
            set { _EnableCreditCardAmountTextbox = value; RaisePropertyChanged("EnableCreditCardAmountTextbox"); }
        }
        public bool EnableChequeAmountTextbox
        {
            get { return _EnableChequeAmountTextbox; }
            set { _EnableChequeAmountTextbox = value; RaisePropertyChanged("EnableChequeAmountTextbox"); }
        }
        
        #endregion

        #region 'Brokerage'
        public List<Brokerage> BrokerColl
        {
            get { return _BrokerColl; }
            set { _BrokerColl = value; RaisePropertyChanged("BrokerColl"); }
        }
        /// <summary>
        /// Uses the label from the defaults settings and falls back to the localized broker caption
        /// when that is null or empty.
        /// </summary>
        public string Brokerage_Label
        {
            get
            {
                _Brokerage_Label = Utility.Instance.DefaultSettings.brokerage_label;
                if (string.IsNullOrEmpty(_Brokerage_Label))
                    _Brokerage_Label = LocalResources.ButtonResources.Brokerage_Brokers;
                return _Brokerage_Label;
            }
        }
        #endregion

         #region Delete Sales Invoice Items
        /// <summary>
        /// onLoad replaces this with an empty list for each new bill.
        /// </summary>
        public List<Sales_Ledger> DeletedItemsInAmend
        {
            get { return _DeletedItemsInAmend; }
            set { _DeletedItemsInAmend = value; RaisePropertyChanged("DeletedItemsInAmend"); }
        }
        #endregion

        #region Price
        public List<Price_Informations> PriceInformationsColl
        {
            get { return _PriceInformationsColl; }
            set { _PriceInformationsColl = value; RaisePropertyChanged("PriceInformationsColl"); }
        }
        #endregion

       
        #endregion

        #region 'METHODS'

        #region 'General'

        /// <summary>
        /// Resets the view model to a blank new bill: it loads price and tax tables, creates an
        /// empty header, address and line list, and previews the next bill number. A defaults row
        /// must exist because it is read without a null check.
        /// </summary>
        public void onLoad()
        {
            _logger.Debug(" Started");
            IsEdit = false;

            // Read from the database on every new bill so that price list or tax changes show
            // without restarting.
            PriceInformationsColl = DBHelper.Instance.DbConnection.GetList<Price_Informations>().ToList();
            TaxInformationsColl = DBHelper.Instance.DbConnection.GetList<Tax_Informations>().ToList();

            //Populate sales header
            SelectedSalesHeader = new Sales_header { bill_dt = Utility.Instance.LoginDate, bill_no = 0, type = SalesType, net_amount = 0M , cash_amt=0M};
            SelectedSalesAddress = new Sales_address();

            SalesInvoice = new ObservableCollection<Sales_Ledger>();
            SalesInvoice.Clear();

            DeletedItemsInAmend = new List<Sales_Ledger>();

            // CalculateItemAmount and getBillDetails look up item names and details in
            // Utility.Instance.ItemsColl, so it is loaded here if nothing has loaded it yet.
            if (Utility.Instance.ItemsColl == null)
                Utility.Instance.LoadDefaults();

            
            DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
            if (SalesType == "S")
            {
                // Only a preview: the stored counter plus one, e.g. a counter of 120 shows 121.
                // BuildSql raises the counter and takes the real number from it when the bill is
                // saved.
                SelectedSalesHeader.bill_no = DefaultSettings.salesbill_no + 1;
            }
            else
            {
                SelectedSalesHeader.bill_no = DefaultSettings.creditbill_no + 1;
            }                
                        
            RaisePropertyChanged("SelectedSalesHeader");
            RaisePropertyChanged("SelectedSalesAddress");
            RaisePropertyChanged("SalesInvoice");
            _logger.Debug("Completed");


        }
        /// <summary>
        /// Loads quick links, brokers and custom fields on one background task, in that order, and
        /// raises notifications from that task's thread.
        /// </summary>
        public void onLoadOthers()
        {
            Task task = new Task(obj =>
            {
                _logger.Debug(" Started loading quick link");
                SalesQuicklink = new ObservableCollection<sales_quicklink>();
                string quicklinkFolder = System.Windows.Forms.Application.StartupPath + @"\Images\QuickLinkImage\"; 

                var lst = Dapper.SqlMapper.Query<sales_quicklink>(DBHelper.Instance.DbConnection,
                     "select Item_Id, src, Name as Item_Name, text from Sales_QuickLink a inner join Items b on a.Item_Id==b.Id").ToList();

                // Stored image names are relative to the QuickLinkImage folder under the startup
                // path, e.g. tea.png becomes that folder plus tea.png.
                lst.Where(s=>s.src.Length>0).ForEach(s => s.src = (quicklinkFolder + s.src) );
                // Any link whose file does not exist, including one with an empty name that was
                // left unprefixed, is pointed at the built-in placeholder image resource.
                lst.Where(x => !File.Exists(x.src)).ForEach(s => s.src = (@"/InventoryPlus;component/Images/NoImageQuicklink.png") );

                SalesQuicklink = new ObservableCollection<sales_quicklink>(lst);

                RaisePropertyChanged("SalesQuicklink");

                // Brokers and custom fields are refreshed here so one call keeps all the lookup
                // lists current.
                RefreshBrokerage();
                LoadCustomField();
                _logger.Debug(" Completed");
            }, "LoadQuickLinkAsync");
            task.Start();           
        }

        /// <summary>
        /// Turns the bill on screen into a new, unsaved return. It sets the type to "C" and the
        /// date to the login date, clears note and coupon, and marks every line as a new "C" entry.
        /// Setting stock_qty to qty lets BuildSql compare the two later.
        /// </summary>
        public void ConvertSalesToSalesReturn()
        {
            SelectedSalesHeader.type = "C";
            SelectedSalesHeader.bill_dt = Utility.Instance.LoginDate;
            SelectedSalesHeader.note = "";
            SelectedSalesHeader.discount_coupon = "";
            SalesInvoice.ForEach(s => { s.type = "C"; s.IsNewEntry = true; s.bill_dt = Utility.Instance.LoginDate; s.stock_qty = s.qty; });
            
            DefaultSettings = DBHelper.Instance.DbConnection.GetList<defaults>().FirstOrDefault();
            // The bill number comes from SalesType, not from the header type set above, so
            // SalesType decides which counter is previewed.
            if (SalesType == "S")
            {
                SelectedSalesHeader.bill_no = DefaultSettings.salesbill_no + 1;
            }
            else
            {
                SelectedSalesHeader.bill_no = DefaultSettings.creditbill_no + 1;
            }

            // Clearing IsEdit makes BuildSql insert a new bill instead of rewriting the one it
            // came from.
            IsEdit = false;
        }

        
        
        #endregion

        /// <summary>
        /// Custom field labels live in fixed id bands of one table: 46 to 50 for the sales header,
        /// 31 to 35 for customers and 51 to 55 for sales lines. Only rows with a non-empty label
        /// load.
        /// </summary>
        public void LoadCustomField()
        {
            CustomfieldSalesHeaderColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=46 and id<=50 and ifnull(label,'')!='' ").ToList();
            // Renumbers each band to 1 to 5 so a field lines up with the fld1 to fld5 columns,
            // e.g. id 48 becomes 3 (fld3). The change is made on the loaded objects only.
            CustomfieldSalesHeaderColl.ForEach(s =>  s.Id = s.Id-45);

            CustomfieldCustomerColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=31 and id<=35 and ifnull(label,'')!='' ").ToList();
            CustomfieldCustomerColl.ForEach(s => s.Id = s.Id - 30);

            CustomfieldSalesDetailsColl = DBHelper.Instance.DbConnection.GetList<Custom_field_master>(" where id>=51 and id<=55 and ifnull(label,'')!='' ").ToList();
            CustomfieldSalesDetailsColl.ForEach(s => s.Id = s.Id - 50);

            
        }

        /// <summary>
        /// Sorting by name sets which broker SelectedCustomer picks when several match a customer.
        /// </summary>
        public void RefreshBrokerage()
        {
            BrokerColl = DBHelper.Instance.DbConnection.GetList<Brokerage>().OrderBy(s=>s.name).ToList();
            RaisePropertyChanged("BrokerColl");
        }

        /// <summary>
        /// Refreshes the lookup lists and, if asked or if the customer list exists but is empty,
        /// reloads customers on a background task. A null CustomerColl does not trigger the reload
        /// unless refreshCustomers is true.
        /// </summary>
        public void LoadRefreshInfo(bool selectCashAccountAsDefault=true, bool refreshCustomers=false)
        {           

            onLoadOthers();
            if ((refreshCustomers == true) || ((CustomerColl != null) && (CustomerColl.Count == 0)))
            {
                Task task = new Task(obj =>
                {
                    _logger.Debug(" Started");
                    // Load all customers MASTER DATA
                    CustomerColl = new List<Heads>();
                    // Cash-in-hand heads are added first and customers after them, so index 0 is a
                    // cash head whenever one exists; the same TradersViewModel is reloaded with a
                    // different UserType for each group.
                    var traders = new TradersViewModel();
                    traders.UserType = Utility.UserTypes.Case_In_Hand;
                    traders.onLoad();
                    CustomerColl.AddRange(traders.TranderColl);

                    traders.UserType = Utility.UserTypes.Customer;
                    traders.onLoad();
                    CustomerColl.AddRange(traders.TranderColl);

                    if (selectCashAccountAsDefault)
                    {
                        if (CustomerColl.Count > 0)
                        {
                            // Customers with a blank name show their head value instead.
                            CustomerColl.ForEach(s => s.name = (s.name == null) || (s.name.Trim().Length == 0) ? s.head : s.name);
                            // Selecting the first entry and then cash mode gives a new bill the
                            // cash account by default.
                            SelectedCustomer = CustomerColl[0];
                            RaisePropertyChanged("SelectedCustomer");
                        }
                        SelectCashAccount();
                    }
                    _logger.Debug("Completed");
                }, "LoadCustomerAsync");
                task.Start();                

            }

            // Raised right away; it does not wait for the customer task started above.
            RaisePropertyChanged("CustomerColl");          
        }

        /// <summary>
        /// Switches to cash, clears the card and cheque amounts, and recalculates; in cash mode
        /// CalcualteTotalAmount sets the cash amount to the whole net amount.
        /// </summary>
        public void SelectCashAccount()
        {
            ConfigCashAccount(true);
            SelectedSalesHeader.creditcard_amt = 0;
            SelectedSalesHeader.cheque_amt = 0;
            CalcualteTotalAmount();
        }
        /// <summary>
        /// Sets cash mode and, when IsOverrideHeads is true and no customer has been assigned yet,
        /// picks one. The choice is the header's Head_Id if set, else the configured cash account
        /// head, else the first customer. A null assignment stores an empty Heads, so the pick only
        /// happens before the first assignment.
        /// </summary>
        public void ConfigCashAccount(bool IsOverrideHeads)
        {
            PaymentType = LocalResources.TooltipResources.Cash_Transaction;
            if ((IsOverrideHeads) && (SelectedCustomer == null))
            {
                if (!DefaultSettings.cashaccount_head.HasValue)
                {
                    // Needs at least one customer loaded, because index 0 is read without a check.
                    SelectedCustomer = CustomerColl[0];
                }
                else
                {
                    long CustID = DefaultSettings.cashaccount_head.GetValueOrDefault();

                    if (SelectedSalesHeader.Head_Id > 0)
                        CustID = SelectedSalesHeader.Head_Id;

                    // Assigning SelectedCustomer can call SelectCashAccount again through the
                    // setter; that inner call stops here because a customer is already set by
                    // then.
                    SelectedCustomer = CustomerColl.Where(s => s.Id == CustID).FirstOrDefault();
                }
            }
            EnableCashAmountTextbox = true;
            EnableChequeAmountTextbox = false;
            EnableCreditCardAmountTextbox = false;
        }
        /// <summary>
        /// Switches to card payment. A cash amount equal to the whole net amount is cleared first
        /// so the card takes the balance. Example: net 500 and cash 500 give cash 0 and card 500,
        /// while a cash entry of 200 leaves card 300 on a new bill.
        /// </summary>
        public void SelectCreditCardAccount()
        {            
            ConfigCreditCardAccount();                        
            if (SelectedSalesHeader.cash_amt == SelectedSalesHeader.net_amount)
            {
                SelectedSalesHeader.cash_amt = 0;
            }
            CalcualteTotalAmount();
        }
        public void ConfigCreditCardAccount()
        {
            PaymentType = LocalResources.TooltipResources.Credit_Card_Transaction;
            EnableCashAmountTextbox = true;
            EnableCreditCardAmountTextbox = true;
            EnableChequeAmountTextbox = true;
        }

        /// <summary>
        /// Switches to cheque and clears cash; CalcualteTotalAmount then puts the net amount into
        /// the cheque only on a new bill and only when the paid amounts add up to zero.
        /// </summary>
        public void SelectChequeAccount()
        {
            ConfigChequeAccount();
            SelectedSalesHeader.cash_amt = 0;
            CalcualteTotalAmount();
        }
        public void ConfigChequeAccount()
        {
            PaymentType = LocalResources.TooltipResources.Cheque_Transaction;
            EnableCashAmountTextbox = true;
            EnableCreditCardAmountTextbox = true;
            EnableChequeAmountTextbox = true;
        }
        
        /// <summary>
        /// Clears all three paid amounts, so on save a by-bill customer gets the full net amount
        /// recorded in Invoice_payment.
        /// </summary>
        public void SelectCreditTransactionAccount()
        {            
            ConfigCreditTransactionAccount();
            SelectedSalesHeader.cash_amt = 0;
            SelectedSalesHeader.creditcard_amt = 0;
            SelectedSalesHeader.cheque_amt = 0;
            CalcualteTotalAmount();
        }
        public void ConfigCreditTransactionAccount()
        {
            PaymentType = LocalResources.TooltipResources.Credit_Transaction;
            EnableCashAmountTextbox = true;
            EnableCreditCardAmountTextbox = true;
            EnableChequeAmountTextbox = true;
        }

        /// <summary>
        /// Checks a coupon code and, if it passes, writes a per-unit discount on the bill's lines.
        /// It returns true with an empty message and stores the code on the header. On any
        /// rejection it returns false with a localized message; a percentage rejection leaves lines
        /// untouched, but a fixed amount rejected for lacking a matching line does not.
        /// </summary>
        public bool ApplayCoupon(string coupon, out string message)
        {

            // Only one coupon per bill; ClearCoupon removes the stored code so another can be
            // applied.
            if ((SelectedSalesHeader.discount_coupon != null) && (SelectedSalesHeader.discount_coupon.Length > 0))
            {
                message = LocalResources.MessageResources.Coupon_already_applied;
                return false;
            }

            // Deleted and disabled coupons are left out, and a null flag counts as 0.
            var dc = DBHelper.Instance.DbConnection.GetList<Discount_Coupon>("where  ifnull(isDeleted,0) = 0 and  ifnull(disabled,0) = 0 and code=@code", new { code = coupon }).FirstOrDefault();

            if (dc == null)
            {
                message = LocalResources.MessageResources.Coupon_does_not_exists;
                return false;
            }

            // A coupon that is not yet valid or has expired gets the same not-found message as an
            // unknown code; only the date part is compared with today.
            if ((dc != null) && (dc.valid_from!= null) &&(dc.valid_from.HasValue) && (dc.valid_from.Value.Date.CompareTo(DateTime.Today.Date)> 0))
            {
                message = LocalResources.MessageResources.Coupon_does_not_exists;
                return false;
            }

            if ((dc != null) && (dc.valid_to != null) && (dc.valid_to.HasValue) && (dc.valid_to.Value.Date.CompareTo(DateTime.Today.Date) < 0))
            {
                message = LocalResources.MessageResources.Coupon_does_not_exists;
                return false;
            }

            //validate maximum limit of coupon claim count
            if ((dc.coupon_can_be_used != -1 ) && (dc.claim_Count >= dc.coupon_can_be_used))
            {
                message = LocalResources.MessageResources.Coupon_reached_maximum_claim_count + " " + dc.claim_Count.ToString();
                return false;
            }
            
            //validate maximum limit of coupon claim count by customer
            if ((PaymentType != LocalResources.TooltipResources.Cash_Transaction) && (dc.coupon_can_be_used_by_user != -1))
            {
                var userClaimed = DBHelper.Instance.DbConnection.RecordCount<Sales_header>("where discount_coupon=@coupon and Head_Id =" + SelectedCustomer.Id.ToString(), new { coupon });
                if ( userClaimed >= dc.coupon_can_be_used_by_user)
                {
                    message = string.Format(LocalResources.MessageResources.Coupon_reached_defined_user_maximum_claim_count_User_already_claimed_times, dc.claim_Count.ToString(), userClaimed.ToString()) ;
                    return false;
                }
            }

            // The coupon's discount is multiplied straight into the line total, so a 10 percent
            // coupon must hold 0.10.
            if (dc.discount_type==2) //in percentage calculate the amount of discount to give
            {              

                //Calculate the required discount rate
                decimal requiredDiscout = dc.discount;
                decimal maxdiscount = dc.upto_max_discount.GetValueOrDefault(0);
                // Types 1 and 2 apply to every line, and type 2 also needs SubTotal strictly above
                // on_amount. Types 3 and 4 limit the discount to a list of items, read as groups
                // for type 3.
                if ((dc.discount_type_on == 1) || (dc.discount_type_on == 2))
                {
                    if (dc.discount_type_on == 2)
                    {
                        if (this.SubTotal <= dc.on_amount.GetValueOrDefault(0))
                        {
                            message = LocalResources.MessageResources.Coupon_claimed_only_when_total_amount_more_then + " " + dc.on_amount.ToString();
                            return false;
                        }
                    }

                    bool isSuccss = false; decimal maxAmount = 0;
                    //Applay the discount on all the sales ledger item, but first check with total of discount amt is not more then allowed discount amount
                    foreach (var sv in _SalesInvoice.OrderByDescending(s => s.totalAmount).Where(s => s.discount.GetValueOrDefault(0) == 0))
                    {
                        decimal amtToApply = sv.totalAmount * requiredDiscout;
                        if (amtToApply > 0)
                        {
                            maxAmount += amtToApply;
                        }
                    }

                    // A coupon with no upto_max_discount has a cap of 0, so any positive
                    // percentage discount fails here and ends in the error message below.
                    if (maxAmount <= dc.upto_max_discount.GetValueOrDefault(0))
                    {
                        //Applay the discount on all the sales ledger item
                        foreach (var sv in _SalesInvoice.OrderByDescending(s => s.totalAmount).Where(s => s.discount.GetValueOrDefault(0) == 0))
                        {
                            decimal amtToApply = sv.totalAmount * requiredDiscout;
                            // Each line must also fit what is left of the cap. Example: total 200,
                            // qty 4 at 0.10 gives 20, stored as 5.00 per unit, which leaves 30 of
                            // a 50 cap.
                            if ((amtToApply > 0) && (amtToApply <= maxdiscount))
                            {
                                // Stored per unit and rounded to 2 places, so CalculateItemAmount
                                // multiplies it back by qty; 100 over qty 3 becomes 33.33 per
                                // unit, 99.99 for the line.
                                sv.discount = Math.Round(amtToApply / sv.qty, 2);
                                maxdiscount -= amtToApply;
                                CalculateItemAmount(sv);
                                isSuccss = true;
                            }
                        }

                       
                    }

                    if (!isSuccss)
                    {
                        message = string.Format(LocalResources.MessageResources.Coupon_Discount_amount_should_not_more_then_defined_amount, maxAmount, dc.upto_max_discount.GetValueOrDefault(0));
                        return false;
                    }
                }
                if ((dc.discount_type_on == 3) || (dc.discount_type_on == 4))
                {
                    // Reads the coupon's item list; without rows the coupon is refused with the
                    // item-not-found message.
                    var discItems = DBHelper.Instance.DbConnection.GetList<Discount_Items>("where  coupon_Id=" + dc.Id.ToString()).ToList();
                    if ((discItems != null) && (discItems.Count > 0))
                    {
                        var itmColl = discItems.Select(s => s.item_Id ).ToList();

                        if (dc.discount_type_on == 3)  //Group
                        {
                            // For type 3 the listed ids are group ids and are widened to every
                            // cached item in those groups.
                            itmColl = Utility.Instance.ItemsColl.Where(s => itmColl.Contains(s.group_Id.GetValueOrDefault(0))).Select(sl => sl.Id).ToList();
                        }

                        bool isSuccss = false; decimal maxAmount = 0;
                        //Applay the discount on all the sales ledger item, but first check with total of discount amt is not more then allowed discount amount
                        foreach (var sv in _SalesInvoice.OrderByDescending(x => x.totalAmount).Where(s => s.discount.GetValueOrDefault(0) == 0 && itmColl.Contains(s.Item_Id)))
                        {
                            decimal amtToApply = sv.totalAmount * requiredDiscout;
                            if (amtToApply > 0)
                            {
                                maxAmount += amtToApply;
                            }
                        }

                        if (maxAmount <= dc.upto_max_discount.GetValueOrDefault(0))
                        {
                            //Applay the discount on all the sales ledger item
                            foreach (var sv in _SalesInvoice.OrderByDescending(x => x.totalAmount).Where(s => s.discount.GetValueOrDefault(0) == 0 && itmColl.Contains(s.Item_Id)))
                            {
                                decimal amtToApply = sv.totalAmount * requiredDiscout;
                                if ((amtToApply > 0) && (amtToApply <= maxdiscount))
                                {
                                    sv.discount = Math.Round(amtToApply / sv.qty, 2);
                                    maxdiscount -= amtToApply;
                                    CalculateItemAmount(sv);
                                    isSuccss = true;
                                }
                            }
                        }
                    
                        if (!isSuccss)
                        {
                            // A positive potential discount that broke the cap reports both
                            // numbers; zero means no eligible line was found.
                            if (maxAmount > 0)
                                message = string.Format(LocalResources.MessageResources.Coupon_Discount_amount_should_not_more_then_defined_amount, maxAmount, dc.upto_max_discount.GetValueOrDefault(0));
                            else
                                message = LocalResources.MessageResources.Coupon_cannot_be_applied_on_selected_item;
                            return false;
                        }

                    }
                    else
                    {
                        message = LocalResources.MessageResources.Item_does_not_exists;
                        return false;
                    }
                }
            }
            else
            {
                // Fixed-amount coupon: the amount may not exceed SubTotal and is spread over lines
                // without a discount, largest first.
                decimal requiredDiscout = dc.discount;

                if (requiredDiscout > SubTotal)
                {
                    message = string.Format(LocalResources.MessageResources.Coupon_Discount_amount_should_not_more_then_total_amount, requiredDiscout, SubTotal);
                    return false;
                }

                if ((dc.discount_type_on == 1) || (dc.discount_type_on == 2))
                {
                    if (dc.discount_type_on == 2)
                    {
                        if (this.SubTotal <= dc.on_amount.GetValueOrDefault(0))
                        {
                            message = LocalResources.MessageResources.Coupon_claimed_only_when_total_amount_more_then + " " + dc.on_amount.ToString();
                            return false;
                        }
                    }

                    //Applay the discount on all the sales ledger item
                    foreach (var sv in _SalesInvoice.OrderByDescending(s => s.totalAmount).Where(s => s.discount.GetValueOrDefault(0) == 0))
                    {
                        if (requiredDiscout > 0)
                        {
                            // Each line takes the remainder, at most its own total, and the
                            // remainder drops by the whole line total. Example: a coupon of 150
                            // over lines of 100 and 80 gives 100 to the first, 50 to the second,
                            // and stops at -30.
                            if (requiredDiscout <= sv.totalAmount)
                            {
                                sv.discount = Math.Round(requiredDiscout / sv.qty, 2);
                                requiredDiscout = requiredDiscout - sv.totalAmount;
                            }
                            else
                            {
                                sv.discount = Math.Round(sv.totalAmount / sv.qty, 2);
                                requiredDiscout = requiredDiscout - sv.totalAmount;
                            }
                            CalculateItemAmount(sv);
                        }
                    }
                }
                // Same spreading, limited to the coupon's items or groups as in the percentage
                // branch.
                if ((dc.discount_type_on == 3) || (dc.discount_type_on == 4))
                {
                    var discItems = DBHelper.Instance.DbConnection.GetList<Discount_Items>("where  coupon_Id=" + dc.Id.ToString()).ToList();
                    if ((discItems != null) && (discItems.Count > 0))
                    {
                        var itmColl = discItems.Select(s => s.item_Id).ToList(); 

                        if (dc.discount_type_on == 3)  //Group
                        {
                            itmColl = Utility.Instance.ItemsColl.Where(s => itmColl.Contains(s.group_Id.GetValueOrDefault(0))).Select(sl => sl.Id).ToList(); 
                        }

                        bool isSuccss = false;
                        //Applay the discount on all the sales ledger item
                        foreach (var sv in _SalesInvoice.OrderByDescending(s => s.totalAmount).Where(s => s.discount.GetValueOrDefault(0) == 0 && itmColl.Contains(s.Item_Id)))
                        {
                            if (requiredDiscout > 0)
                            {
                                if (requiredDiscout <= sv.totalAmount)
                                {
                                    sv.discount = Math.Round(requiredDiscout / sv.qty, 2);
                                    requiredDiscout = requiredDiscout - sv.totalAmount;
                                }
                                else
                                {
                                    sv.discount = Math.Round(sv.totalAmount / sv.qty, 2);
                                    requiredDiscout = requiredDiscout - sv.totalAmount;
                                }
                                CalculateItemAmount(sv);
                                isSuccss = true;
                            }
                        }
                        // Reports the coupon as not applicable when no listed item had a line to
                        // take the discount.
                        if (!isSuccss)
                        {
                            message = LocalResources.MessageResources.Coupon_cannot_be_applied_on_selected_item;
                            return false;
                        }

                    }
                    else
                    {
                        message = LocalResources.MessageResources.Item_does_not_exists;
                        return false;
                    }
                }
            }

            // Totals are recomputed before the code is stored; BuildSql raises the coupon's claim
            // count only when a new sales bill is saved.
            CalcualteTotalAmount();
            SelectedSalesHeader.discount_coupon = coupon;
            message = "";
            return true;
        }

        /// <summary>
        /// Sets every line's discount to 0, including discounts that came from price lists, then
        /// recalculates and clears the stored code.
        /// </summary>
        public void ClearCoupon()
        {
            foreach (var sv in _SalesInvoice)
            {
                sv.discount = 0;
                CalculateItemAmount(sv);
            }
            CalcualteTotalAmount();
            SelectedSalesHeader.discount_coupon = "";
        }

        /// <summary>
        /// Resets the screen to a blank bill after save or on request, then selects the first
        /// customer again. Any exception during that selection, such as a null CustomerColl, is
        /// ignored so the reset still finishes.
        /// </summary>
        public void Refresh()
        {
            _logger.Debug(" Started");
            Counter_cash_received = 0;
            Counter_cash_returned = 0;
            onLoad();
            try
            {
                if (CustomerColl.Count > 0)
                {
                    CustomerColl.ForEach(s => s.name = (s.name == null) || (s.name.Trim().Length == 0) ? s.head : s.name);
                    SelectedCustomer = CustomerColl[0];
                    RaisePropertyChanged("SelectedCustomer");
                }
            }
            catch { }
            // Runs after the customer is chosen so the payment mode that selection set is used for
            // the paid amounts.
            CalcualteTotalAmount();

            RaisePropertyChanged("BackgroundColour");
            RaisePropertyChanged("SalesTransactionDescription");
            RaisePropertyChanged("SelectedSalesHeader");
            RaisePropertyChanged("SelectedSalesAddress");
            RaisePropertyChanged("SalesInvoice");
            RaisePropertyChanged("SelectedCustomer");

            _logger.Debug("Completed");
        }

        public void RefreshSelectedCustomerEdit()
        {
            RaisePropertyChanged("SelectedCustomer");
        }

        public void RefreshSellingRate(Sales_Ledger sv, Items selectedItem)
        {
            long Price_Id = 1;
            if (sv.price_Id.GetValueOrDefault(1) != SelectedSalesHeader.price_Id.GetValueOrDefault(1))
            {
                Price_Id = sv.price_Id.GetValueOrDefault(1);
            }
            else if (SelectedSalesHeader.price_Id.GetValueOrDefault(1) != 1)
            {
                Price_Id = SelectedSalesHeader.price_Id.GetValueOrDefault(1);
            }

            // Utility.Instance.getItemRate picks the rate row for the chosen price list.
            var itmPrice = Utility.Instance.getItemRate(selectedItem, Price_Id);
            sv.rate = itmPrice.rate.GetValueOrDefault();
            sv.mrp = sv.rate;
            sv.vat_per = TaxInformationsColl.Where(s => s.Id == itmPrice.tax_Id).FirstOrDefault()?.percentage ?? 0;
            sv.tax_included = itmPrice.is_tax_inclusive;
            // A fixed discount amount wins over a percentage. The percentage is a fraction of the
            // rate, e.g. 0.1 on a rate of 50 gives 5 per unit. When both are zero the line keeps
            // whatever discount it already had.
            if (itmPrice.discount_amt.GetValueOrDefault(0) > 0)
            {
                sv.discount = itmPrice.discount_amt.GetValueOrDefault(0);
                sv.max_discount = itmPrice.max_discount_amt.GetValueOrDefault(0);
            }
            else if (itmPrice.discount_per.GetValueOrDefault(0) > 0)
            {
                sv.discount = sv.rate * itmPrice.discount_per.GetValueOrDefault(0);
                sv.max_discount = itmPrice.max_discount_amt.GetValueOrDefault(0);
            }
        }

        /// <summary>
        /// Reads one item with its rate and unit rows; when the item is not found it returns null
        /// and loads no child rows.
        /// </summary>
        public Items getItem(long Id)
        {
            _logger.Debug("Started");
            var itm = DBHelper.Instance.DbConnection.Get<Items>(Id);
            if (itm != null)
            {
                itm.item_rates = Dapper.SqlMapper.Query<Item_rates>(
                    DBHelper.Instance.DbConnection,
                    "select * from Item_rates where item_Id=" + Id.ToString()).ToList();

                itm.item_uom = Dapper.SqlMapper.Query<Item_uom>(
                    DBHelper.Instance.DbConnection,
                     "select * from Item_uom where item_Id=" + Id.ToString()).ToList();
            }
            _logger.Debug("Completed");
            return itm;
        }

        /// <summary>
        /// Reprices only lines that have their item loaded and are marked as new entries, giving
        /// each the header's price list, then recomputes the bill.
        /// </summary>
        public void refreshPrice()
        {
            foreach (var sv in SalesInvoice)
            {
                if ((sv.item != null) && (sv.IsNewEntry == true)) //If item is loaded, Edit with qty or edit with price.. this will refresh the price
                {
                    sv.price_Id = SelectedSalesHeader.price_Id;
                    RefreshSellingRate(sv, sv.item);                    
                    CalculateItemAmount(sv);
                }
            }
            
            CalcualteTotalAmount();
        }

        /// <summary>
        /// Computes one line: the discount is qty times the per-unit discount, capped by
        /// max_discount when that is positive. The total is rounded to the currency's decimals with
        /// midpoints away from zero, and VAT is a percentage of that total. Example: qty 3, rate
        /// 10, discount 1, cap 2 give total 28; at 5 percent VAT is 1.40.
        /// </summary>
        public void CalculateItemAmount(Sales_Ledger sv)
        {
            int algnDecimalPlace = 100;            
            _logger.Debug("Started");
            var totalDisc = (sv.qty * (sv.discount ?? 0));

            if ((sv.max_discount ?? 0) > 0)
            {
                if ((sv.max_discount ?? 0) < totalDisc)
                    totalDisc = sv.max_discount ?? 0;
            }

            sv.totalAmount = Math.Round( ((sv.qty * sv.rate ) - totalDisc),Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace, MidpointRounding.AwayFromZero);
            // VAT is worked out on the line total even for tax-inclusive lines;
            // CalcualteTotalAmount takes that part back out of the net amount.
            sv.vat_amt = ((sv.totalAmount * sv.vat_per) / algnDecimalPlace).GetValueOrDefault(0);

            sv.vat_amt = Math.Round(sv.vat_amt.GetValueOrDefault(0), Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace, MidpointRounding.AwayFromZero);


            if (String.IsNullOrWhiteSpace(sv.item_name))
            {
                // A line with a blank name takes the cached item name, or an empty string when the
                // item is not cached.
                sv.item_name = Utility.Instance.ItemsColl.Where(s => s.Id == sv.Item_Id).Select(s => s.name).DefaultIfEmpty("").First();
            }

            _logger.Debug("Completed");
        }

        /// <summary>
        /// Adds up the footer from the lines, derives the rounded net amount and the rounding
        /// difference, then fills the paid amounts for the current payment mode. It ends by raising
        /// notifications for the header and footer.
        /// </summary>
        public void CalcualteTotalAmount()
        {
            _logger.Debug(" Started");

            SubTotal = SalesInvoice.Sum(s => s.totalAmount);
            Tax = SalesInvoice.Sum(s => (decimal?)s.vat_amt).GetValueOrDefault(0);
            // Tax on tax-inclusive lines is already inside their totals, so it is subtracted from
            // the tax added to the net amount.
            var taxIncludedInvoice = SalesInvoice.Where(s => s.tax_included).Sum(s => (decimal?)s.vat_amt).GetValueOrDefault(0);
            Discount = SalesInvoice.Sum(s => (s.discount.GetValueOrDefault(0) * s.qty));
            // Example: SubTotal 100 with 5 of inclusive tax and 3 of other charges gives 100 + (5
            // - 5) + 3 = 103, rounded to the configured decimals.
            SelectedSalesHeader.net_amount = Math.Round((SubTotal + (Tax - taxIncludedInvoice) + SelectedSalesHeader.bank_other_amt.GetValueOrDefault(0)),Utility.Instance.DefaultSettings.netamontdecimalround, MidpointRounding.AwayFromZero);

            if ((Utility.Instance.DefaultSettings.roundDecimaltoNearValue == true) && (Utility.Instance.DefaultSettings.netamontdecimalround > 0))
            {
                // Optional second rounding to steps of 1/(decimals × 10); with 2 decimals a net of
                // 123.46 becomes 2469.2 ÷ 20, rounded to 2469 ÷ 20 = 123.45 (midpoints go to
                // even).
                SelectedSalesHeader.net_amount = (Math.Round(SelectedSalesHeader.net_amount.GetValueOrDefault(0) * (Utility.Instance.DefaultSettings.netamontdecimalround * 10))) / (Utility.Instance.DefaultSettings.netamontdecimalround * (decimal)10) ;
            }

            // Example: a net of 123.45 against an exact sum of 123.456 stores -0.006.
            SelectedSalesHeader.rounded_amt = SelectedSalesHeader.net_amount - (SubTotal + (Tax - taxIncludedInvoice) + SelectedSalesHeader.bank_other_amt.GetValueOrDefault(0));

            // Cash mode always puts the whole net amount in cash, also on stored bills.
            if (PaymentType == LocalResources.TooltipResources.Cash_Transaction)
            {
                SelectedSalesHeader.cash_amt = SelectedSalesHeader.net_amount;
                SelectedSalesHeader.creditcard_amt = 0;
                SelectedSalesHeader.cheque_amt = 0;
            }
            if ((PaymentType == LocalResources.TooltipResources.Credit_Card_Transaction) && (IsEdit == false))
            {
                if (SelectedSalesHeader.creditcard_amt.GetValueOrDefault() == 0)
                {
                    // Nullable arithmetic: a null cash amount makes the card amount null too.
                    SelectedSalesHeader.creditcard_amt = SelectedSalesHeader.net_amount - SelectedSalesHeader.cash_amt;
                    SelectedSalesHeader.cheque_amt = 0;
                }
            }
            if ((PaymentType == LocalResources.TooltipResources.Cheque_Transaction) && (IsEdit == false))
            {
                // If any of the three amounts is null the sum is null, the comparison with 0 is
                // false, and the cheque amount stays as it is.
                if (((SelectedSalesHeader.cheque_amt + SelectedSalesHeader.creditcard_amt) + SelectedSalesHeader.cash_amt) == 0)
                {
                    SelectedSalesHeader.cheque_amt = SelectedSalesHeader.net_amount;
                }
            }

            RaisePropertyChanged("SelectedSalesHeader");
            RaisePropertyChanged("SalesInvoice");
            RaisePropertyChanged("SubTotal");
            RaisePropertyChanged("SubTotalString");
            RaisePropertyChanged("NetAmountString");
            RaisePropertyChanged("AltNetAmountString");

            _logger.Debug("Completed");

        }

        /// <summary>
        /// Loads a stored bill by number, calendar day and type into the screen. It restores the
        /// customer, payment mode and lines, recalculates, and leaves IsEdit true so a save
        /// rewrites that bill.
        /// </summary>
        public void FindSale(long BillNo, DateTime BillDt, string Type)
        {
            _logger.Debug("Started");
            IsEdit = false;
            SelectedSalesHeader = DBHelper.Instance.DbConnection.GetList<Sales_header>("where bill_no=" + BillNo.ToString() + " and date(bill_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(BillDt)+ "') and type=@Type", new { Type }).FirstOrDefault();

            if (SelectedSalesHeader != null)
            {
                // Set before the customer is assigned so the SelectedCustomer setter does not
                // reset payment mode or broker.
                IsEdit = true;
                var address = DBHelper.Instance.DbConnection.GetList<Sales_address>("where bill_no=" + BillNo.ToString() + " and date(bill_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(BillDt) + "') and type=@Type", new { Type }).ToList().FirstOrDefault(); 
                         
                // A saved address row overrides the customer's stored name and address on the
                // bill's clone.
                if (address != null)
                {
                    SelectedCustomer = CustomerColl.Where(s => s.Id == address.Head_Id).FirstOrDefault();
                    SelectedCustomer.name = address.Name;
                    SelectedCustomer.address1 = address.Address1;
                    SelectedCustomer.address2 = address.Address2;
                    SelectedCustomer.city = address.city;
                    SelectedCustomer.state = address.state;
                    SelectedCustomer.country = address.country;
                    SelectedCustomer.zipcode = address.zipcode;
                    SelectedCustomer.phone = address.phone;
                    SelectedCustomer.Email = address.Email;
                }
                else
                {

                    SelectedCustomer = CustomerColl.Where(s => s.Id == SelectedSalesHeader.Head_Id).FirstOrDefault();
                }


                // Account customers start as credit; a card amount makes it card and a cheque
                // amount then overrides, e.g. card 100 with cheque 50 gives cheque. Cash account
                // customers are always cash.
                PaymentType = LocalResources.TooltipResources.Credit_Transaction;
                if (SelectedCustomer.Group_Id != Utility.Instance.CashAccount)
                {
                    if (SelectedSalesHeader.creditcard_amt.GetValueOrDefault(0) > 0)
                    {
                        PaymentType = LocalResources.TooltipResources.Credit_Card_Transaction;
                    }
                    if ( SelectedSalesHeader.cheque_amt.GetValueOrDefault(0) > 0)
                    {
                        PaymentType = LocalResources.TooltipResources.Cheque_Transaction;
                    }                    
                }
                else
                {
                    PaymentType = LocalResources.TooltipResources.Cash_Transaction;
                }
                
                

                var sales = Dapper.SqlMapper.Query<Sales_Ledger>(
                                        DBHelper.Instance.DbConnection,
                                        "select * from Sales_invoice where bill_no=" + BillNo.ToString() + " and date(bill_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(BillDt) + "') and type=@Type", new { Type }).ToList();

                // When the bill has no lines, SalesInvoice keeps what it held before.
                if (sales.Count > 0)
                {
                    SalesInvoice = new ObservableCollection<Sales_Ledger>(sales);
                }

                if (PaymentType == LocalResources.TooltipResources.Cheque_Transaction)
                {
                    ConfigChequeAccount();
                }else
                if (PaymentType == LocalResources.TooltipResources.Credit_Card_Transaction)
                {
                    ConfigCreditCardAccount();
                }
                else if (PaymentType == LocalResources.TooltipResources.Cash_Transaction)
                {                    
                    ConfigCashAccount(false);
                }
                else
                {
                    ConfigCreditTransactionAccount();
                }
                foreach (var sv in SalesInvoice)
                {
                    // Stored lines go back to price list 1 and take the item from the cache.
                    sv.price_Id = 1;
                    sv.item = Utility.Instance.getItem(sv.Item_Id);
                    if (sv.item != null)
                    {
                        sv.stock_type = sv.item.stock_type;
                    }
                    // Records the loaded qty so BuildSql can tell whether a batch line still sells
                    // the whole stock.
                    sv.stock_qty = sv.qty;
                    if ((sv.item != null) && (sv.item.item_rates != null))
                    {
                        // The inclusive-tax flag comes from the item's first rate row, not from
                        // the stored line.
                        sv.tax_included = sv.item.item_rates[0].is_tax_inclusive;
                    }
                    CalculateItemAmount(sv);
                }

                CalcualteTotalAmount();

                //Populate all the raise change, as Value retreived from history were not false by this time, as it will loaded later based on Customer type.
                //so to refresh those in UI, which has its dependent Converter.

                RaisePropertyChanged("SelectedSalesHeader");
                RaisePropertyChanged("SelectedSalesAddress");
                RaisePropertyChanged("SalesInvoice");

                if (!string.IsNullOrWhiteSpace(SelectedSalesHeader.note))
                {
                    // Doubled single quotes stored in the note become single ones for display;
                    // BuildSql passes the note through ToSqlString again on save.
                    SelectedSalesHeader.note = SelectedSalesHeader.note.Replace("''", "'");
                }

                IsEdit = true; //By settign this flag True, the TextChanged event on ledger column's event are executed, when binding was done very first time
            }
            _logger.Debug("Completed");
        }
        public List<Sales_header> SearchInvoice(string condition, string displayTotalTransactions, bool loadChild)
        {
            _logger.Debug("Started");
            var lstUser = DBHelper.Instance.DbConnection.GetList<Users>();
            var sales = new List<Sales_header>();

            sales = DBHelper.Instance.DbConnection.GetList<Sales_header>("where " + condition + " and type=@SalesType   order by bill_no desc limit @displayTotalTransactions ", new { SalesType, displayTotalTransactions }).ToList();

            foreach (Sales_header itm in sales)
            {
                 
                // One address query per header, and one more for lines when loadChild is set.
                var addr = DBHelper.Instance.DbConnection.GetList<Sales_address>("where bill_no = " + itm.bill_no + " and date(bill_dt) =date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(itm.bill_dt) + "') and  type = '" + itm.type + "'").ToList().FirstOrDefault();
                if (addr != null)
                {
                     itm.Sales_Address = addr;
                }
                else
                {
                    // Bills with no address row get one carrying only the customer name from
                    // CustomerColl, or an empty name.
                    itm.Sales_Address  = new Sales_address { Name = CustomerColl.Where((s) => s.Id == itm.Head_Id).Select(s => s.name).DefaultIfEmpty("").First() };
                }
                if (loadChild)
                {
                    var sv = DBHelper.Instance.DbConnection.GetList<Sales_invoice>(new { bill_no = itm.bill_no, bill_dt = itm.bill_dt, type = itm.type }).ToList();
                    if (sv.Count > 0)
                        itm.Sales_invoice = sv;
                }

                // The creating user is looked up only when the bill also has a modifying user.
                if (itm.modifiedBy != null)
                {
                    if (itm.createdBy != null)
                        itm.CreatedUser = lstUser.Where(s => s.Id == (itm.createdBy.Value)).FirstOrDefault();

                    if (itm.modifiedBy != null)
                        itm.ModifiedUser = lstUser.Where(s => s.Id == (itm.modifiedBy.Value)).FirstOrDefault();
                }
            }

            _logger.Debug("Completed");
            return (sales);
        }

        /// <summary>
        /// Returns up to 50 most recent sales-bill lines of one item for one customer; an open
        /// stored bill is left out so its own lines do not show as history.
        /// </summary>
        public List <Sales_invoice> SearchItemsInSales(string item_Id, string head_Id)
        {
            _logger.Debug("Started");
            var edit = this.IsEdit ? " and sv.bill_no not in (" + this.SelectedSalesHeader.bill_no.ToString() + ")" : "";

            var salesHistory = Dapper.SqlMapper.Query<Sales_invoice>(
                                        DBHelper.Instance.DbConnection,
                                        @" select sv.* from Sales_invoice sv inner join Sales_header sh on sv.bill_no=sh.bill_no and sv.bill_dt=sh.bill_dt and sv.type=sh.type where sv.Item_Id = @item_Id and sh.Head_Id = @head_Id and sh.type = 'S' " + edit + @" order by sv.bill_no desc limit 50", new { item_Id, head_Id }).ToList();

            _logger.Debug("Completed");
            return salesHistory;
        }
        /// <summary>
        /// saveType 1 writes the bill; saveType 2 deletes it; any other value does nothing and
        /// returns null. Both open their own SQLite connection and transaction, log and roll back
        /// on error, and rethrow.
        /// </summary>
        public long? Save(int saveType)
        {
            _logger.Debug("Started");
            var billno = SelectedSalesHeader.bill_no;
            bool shouldPrintBill = false;


            if (saveType == 1)  //Save and New
            {
                StringBuilder sql = new StringBuilder();
                sql = BuildSql(sql);
                using (System.Data.IDbConnection DbConnection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    DbConnection.Open();
                    using (var transaction = DbConnection.BeginTransaction())
                    {

                        try
                        {
                            // The script from BuildSql runs as one command; its last statement
                            // selects the bill counter, which becomes the return value.
                            billno = DbConnection.ExecuteScalar<long>(sql.ToString());
                            transaction.Commit();
                            shouldPrintBill = true;
                        }
                        catch (Exception Ex)
                        {
                            _logger.Error(Ex.Message);
                            transaction.Rollback();
                            throw;
                        }

                    }
                }
                // Printing runs after the commit and before Refresh, because PrintBill reads the
                // bill still on screen.
                if (shouldPrintBill)
                {
                    PrintBill();
                }

                // After a save the screen always goes back to a new sales bill.
                SalesType = "S";
                Refresh();
                return billno;
            }

            // Removes the open bill and its dependent rows without inserting anything, then resets
            // to a new sales bill and returns null.
            if (saveType == 2)  //AMEND
            {
                using (System.Data.IDbConnection DbConnection = new System.Data.SQLite.SQLiteConnection(DBHelper.Instance.ConnectionString))
                {
                    DbConnection.Open();
                    using (var transaction = DbConnection.BeginTransaction())
                    {

                        try
                        {
                            var sql = new StringBuilder();
                            foreach (var sv in SalesInvoice)
                            {
                                // Batch sales lines first have nil_stock cleared on their purchase
                                // and stock-in rows so that stock counts as available again.
                                if (sv.stock_type == (int)Utility.StockType.Batch && sv.type == "S")
                                {
                                    sql.AppendLine("update Purchase_invoice set nil_stock=0 where Item_Id=" + sv.Item_Id + " and batch_no='" + (sv.batch_no ?? "").ToSqlString() + "' and (date(batch_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "')  or batch_dt is null) and ifnull(uom,0) = " + sv.uom.GetValueOrDefault(0).ToString() + "  and ifnull(nil_stock,0)=1;");
                                    sql.AppendLine("update Stock_register set nil_stock=0 where Item_Id=" + sv.Item_Id + " and batch_no='" + (sv.batch_no ?? "").ToSqlString() + "' and (date(batch_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "')  or batch_dt is null) and ifnull(uom,0) = " + sv.uom.GetValueOrDefault(0).ToString() + "  and ifnull(nil_stock,0)=1 and type='I';");
                                                      
                                }
                            }

                            // Address, line and header rows match on number and type only, while
                            // payments and cashbook rows also match the bill date.
                            sql.AppendLine("delete from Sales_address where bill_no= " + SelectedSalesHeader.bill_no.ToString() + " and type='" + SelectedSalesHeader.type + "';");
                            sql.AppendLine("delete from Sales_invoice where bill_no= " + SelectedSalesHeader.bill_no.ToString() + " and type='" + SelectedSalesHeader.type + "';");
                            sql.AppendLine("delete from Sales_header where bill_no= " + SelectedSalesHeader.bill_no.ToString() + " and type='" + SelectedSalesHeader.type + "';");
                            sql.AppendLine("delete from Invoice_payment where bill_no= " + SelectedSalesHeader.bill_no.ToString() + " and date(bill_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(SelectedSalesHeader.bill_dt) + "')  and bill_type='" + SelectedSalesHeader.type + "';");
                            sql.AppendLine("delete from Stock_register where ref_no= " + SelectedSalesHeader.bill_no.ToString() + " and type='I' and ledger_type=" + (int)Utility.StockRegisterType.Sales + " ;");
                            sql.AppendLine("delete from Stock_register where ref_no= " + SelectedSalesHeader.bill_no.ToString() + " and type='O' and ledger_type=" + (int)Utility.StockRegisterType.Sales + " ;");
                            sql.AppendLine("delete from cashbook where vrano= '" + SelectedSalesHeader.bill_no.ToString() + "' and date(date)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(SelectedSalesHeader.bill_dt) + "') and vratype='" + SelectedSalesHeader.type + "';");
                            DbConnection.Execute(sql.ToString());

                            transaction.Commit();
                        }
                        catch (Exception Ex)
                        {
                            _logger.Error(Ex.Message);
                            transaction.Rollback();
                            throw;
                        }
                    }
                }

               
                SalesType = "S";
                Refresh();

            }
            _logger.Debug("Completed");
            return null;
        }

        /// <summary>
        /// Writes the save script into build. An edit first deletes the old rows; a new bill raises
        /// its counter first so the inserts can take the number from it. The script ends with a
        /// select of the counter for Save.
        /// </summary>
        private StringBuilder BuildSql(StringBuilder build)
        {
            if (this.IsEdit)
            {
                build.AppendLine("delete from Sales_address where bill_no= " + this.SelectedSalesHeader.bill_no+ "  and type='" + this.SelectedSalesHeader.type + "';");
                build.AppendLine("delete from Sales_invoice where bill_no= " + this.SelectedSalesHeader.bill_no + "  and type='" + this.SelectedSalesHeader.type + "';");
                build.AppendLine("delete from Sales_header where bill_no= " + this.SelectedSalesHeader.bill_no + "  and type='" + this.SelectedSalesHeader.type + "';");
                // Payment rows tied to a receipt (a non-empty vra_no) are kept when an edited bill
                // is rewritten.
                build.AppendLine("delete from Invoice_payment where bill_no= " + this.SelectedSalesHeader.bill_no + " and date(bill_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(this.SelectedSalesHeader.bill_dt) + "')  and bill_type='" + this.SelectedSalesHeader.type + "' and ifnull(vra_no,'')='';");
                build.AppendLine("delete from cashbook where vrano= '" + this.SelectedSalesHeader.bill_no+ "'  and vratype='" + this.SelectedSalesHeader.type + "';");                
            }

            
            if (this.IsEdit == false)
            {
                if (SalesType == "S")
                {
                    build.AppendLine("update defaults set salesbill_no = salesbill_no+1;");
                }
                else {
                    build.AppendLine("update defaults set creditbill_no = creditbill_no+1;");
                }                    
                
            }
            var billdate = Common.Utilities.Extensions.ConvertToDbString(this.SelectedSalesHeader.bill_dt);

            if (this.IsEdit == false)
            {
                // New bills keep the chosen date but take the current time of day; edited bills
                // keep their stored timestamp.
                billdate =    Common.Utilities.Extensions.ConvertToDbString(this.SelectedSalesHeader.bill_dt.Date.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute).AddSeconds(DateTime.Now.Second));            
            }            

            var ID = "";
            if (this.IsEdit == false)
            {
                if (SalesType == "S")
                {
                    // For new bills the number is a subquery on the counter raised earlier in the
                    // same script, so every insert below gets the new number.
                    ID = " (select max(salesbill_no) from defaults) ";
                }
                else
                {
                    ID = " (select max(creditbill_no) from defaults) ";
                }
            }
            else
            {
                ID = this.SelectedSalesHeader.bill_no.ToString();
            }                                              

            var note = "";
            if (!string.IsNullOrWhiteSpace(this.SelectedSalesHeader.note))
            {
                note = this.SelectedSalesHeader.note.ToSqlString();
            }

            //Offline (as of now used for VAT return) Custom field details

            var fields = " ";
            var fieldsValue = " ";

            // Only non-blank custom values are added, as extra ", fldN" columns after
            // modifiedCount with matching values.
            if (CustomfieldSalesHeaderColl.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(SelectedSalesHeader.fld1))
                {
                    fields += ", fld1"; fieldsValue += ", '" + SelectedSalesHeader.fld1.ToSqlString() + "'";
                }

                if (!string.IsNullOrWhiteSpace(SelectedSalesHeader.fld2))
                {
                    fields += ", fld2"; fieldsValue += ", '" + SelectedSalesHeader.fld2.ToSqlString() + "'";
                }

                if (!string.IsNullOrWhiteSpace(SelectedSalesHeader.fld3))
                {
                    fields += ", fld3"; fieldsValue += ", '" + SelectedSalesHeader.fld3.ToSqlString() + "'";
                }

                if (!string.IsNullOrWhiteSpace(SelectedSalesHeader.fld4))
                {
                    fields += ", fld4"; fieldsValue += ", '" + SelectedSalesHeader.fld4.ToSqlString() + "'";
                }

                if (!string.IsNullOrWhiteSpace(SelectedSalesHeader.fld5))
                {
                    fields += ", fld5"; fieldsValue += ", '" + SelectedSalesHeader.fld5.ToSqlString() + "'";
                }
            }

            // The alternate-currency amount is written only when positive; otherwise the column is
            // left out.
            if (SelectedSalesHeader.alt_net_amount.GetValueOrDefault() > 0)
            {
                fields += ", alt_net_amount"; fieldsValue +=  ", " + SelectedSalesHeader.alt_net_amount.GetValueOrDefault(0)+ " ";
            }

            // Broker id and amount are written as null when not positive, and creator and creation
            // time are kept from a loaded bill. modifiedCount starts at 0 for a new bill and goes
            // up by one on each rewrite, e.g. 2 becomes 3.
            build.AppendLine("insert into Sales_header (bill_no, bill_dt, ref_no, Head_Id,brokerage_Id,brokerage_amt, cheque_amt, cash_amt, bank_other_amt, creditcard_amt, rounded_amt, net_amount, type, createdBy, createdOn, modifiedBy,modifiedOn, note, discount_coupon,modifiedCount " + fields+ ") values (" + ID + " ,datetime('" + billdate + "'), '" + this.SelectedSalesHeader.ref_no.ToSqlString() + "', " + this.SelectedSalesHeader.Head_Id + ", " + (this.SelectedSalesHeader.brokerage_Id.GetValueOrDefault(0) > 0 ? this.SelectedSalesHeader.brokerage_Id.ToString() : "null") + ", " + (this.SelectedSalesHeader.brokerage_amt.GetValueOrDefault(0) > 0 ? this.SelectedSalesHeader.brokerage_amt.ToStringUSCulture() : "null") + ", " + (this.SelectedSalesHeader.cheque_amt.HasValue ? this.SelectedSalesHeader.cheque_amt.ToStringUSCulture() : "0") + ", " + (this.SelectedSalesHeader.cash_amt.HasValue ? this.SelectedSalesHeader.cash_amt.ToStringUSCulture() : "0") + ", " + (this.SelectedSalesHeader.bank_other_amt.HasValue ? this.SelectedSalesHeader.bank_other_amt.ToStringUSCulture() : "0") + ", " + (this.SelectedSalesHeader.creditcard_amt.HasValue ? this.SelectedSalesHeader.creditcard_amt.ToStringUSCulture() : "0") + ", " + (this.SelectedSalesHeader.rounded_amt.HasValue ? this.SelectedSalesHeader.rounded_amt.ToStringUSCulture() : "0") + ", " + this.SelectedSalesHeader.net_amount.ToStringUSCulture() + ", '" + this.SelectedSalesHeader.type + "', " + (this.SelectedSalesHeader.createdBy == null ? Utility.Instance.Identity.Id.ToString() : this.SelectedSalesHeader.createdBy.ToString()) + ", datetime('" + (this.SelectedSalesHeader.createdOn == null ? DateTime.Now.ConvertToDbString() : this.SelectedSalesHeader.createdOn.Value.ConvertToDbString()) + "'), " + Utility.Instance.Identity.Id.ToString() + ", datetime('" + DateTime.Now.ConvertToDbString() + "'), '" + note + "', '" + this.SelectedSalesHeader.discount_coupon.ToSqlString() + "', " + ((this.SelectedSalesHeader.modifiedCount == null ? -1 : (int)this.SelectedSalesHeader.modifiedCount) + 1).ToString()  + " "+ fieldsValue + " );");

            // An address row is written only when the bill's customer details differ from the
            // saved customer record.
            if (IsCustomerAddressChangedVerify(SelectedCustomer))
            {
                build.AppendLine("insert into Sales_address ( bill_no, bill_dt, Head_Id, type, Name, Address1, Address2, city, state, country, phone, Email, zipcode) values ( " + ID + ",datetime('" + billdate + "')," + this.SelectedCustomer.Id + ", '" + this.SelectedSalesHeader.type + "', '" + this.SelectedCustomer.name.ToSqlString() + "', '" + this.SelectedCustomer.address1.ToSqlString() + "', '" + this.SelectedCustomer.address2.ToSqlString() + "','" + this.SelectedCustomer.city.ToSqlString()+ "','" + this.SelectedCustomer.state.ToSqlString() + "','" + this.SelectedCustomer.country.ToSqlString() + "', '" + this.SelectedCustomer.phone.ToSqlString() + "', '" + this.SelectedCustomer.Email.ToSqlString() + "', '" + this.SelectedCustomer.zipcode.ToSqlString() + "');");
            }            

                        

            foreach (var sv in this.SalesInvoice)
            {
                // Batch sales lines sold in another unit are rounded up to whole purchase units.
                // Example: qty 10 with unit_qty 4 gives 3 units and a stock-in of 12, while qty 8
                // gives 2 units and 8.
                if ((sv.ISUOMUpdateRequired) && (sv.type == "S") && (sv.stock_type == (int)Utility.StockType.Batch))
                {
                    decimal convertedQty = 0, balUOM = 0;

                    if (((sv.qty / (sv.unit_qty ?? 0)) >= 0))
                    {
                        if ((sv.qty % (sv.unit_qty ?? 0)) == 0)
                        {
                            balUOM = Math.Round((sv.qty / (sv.unit_qty ?? 0)), 0);
                            convertedQty = sv.qty;
                        }
                        else
                        {
                            balUOM = Math.Truncate((sv.qty / (sv.unit_qty ?? 0)) + 1);
                            convertedQty = ((sv.unit_qty ?? 0) * balUOM);
                        }
                    }

                    if (convertedQty > 0)
                    {
                        // The 'I' row records the converted qty in the sale unit at sale prices;
                        // the 'O' row records the whole purchase units at purchase prices.
                        build.AppendLine("insert into Stock_register ( Item_Id, ref_no, ref_dt,mrp,lc,rate,qty,batch_no,batch_dt,expire_dt,uom,ledger_type,type) values ( " + sv.Item_Id + "," + ID + ",date('" + billdate + "'), " + sv.mrp.ToStringUSCulture() + ", " + sv.landing_cost.ToStringUSCulture() + ", " + sv.selling_rate.ToStringUSCulture() + ", " + convertedQty + ",'" + (sv.batch_no ?? "").ToSqlString() + "', date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "'), date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.expire_dt) + "')," + sv.uom + ", " + (int)Utility.StockRegisterType.Sales + ",'I' );");
                    }
                    if ((balUOM > 0) && (convertedQty > 0))
                    {
                        build.AppendLine("insert into Stock_register ( Item_Id, ref_no, ref_dt,mrp,lc,rate,qty,batch_no,batch_dt,expire_dt,uom,ledger_type,type) values ( " + sv.Item_Id + "," + ID + ",date('" + billdate + "'), " + sv.purchase_mrp.ToStringUSCulture() + ", " + sv.purchase_mrp.ToStringUSCulture() + ", " + sv.purchase_rate.ToStringUSCulture() + ", " + balUOM + ",'" + (sv.batch_no ?? "").ToSqlString() + "', date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "'), date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.expire_dt) + "')," + (sv.purchase_uom.GetValueOrDefault(0)) + ", " + (int)Utility.StockRegisterType.Sales + ",'O' );");
                    }
                }

                else if (IsEdit == false)
                {
                    // On a new bill, a batch line whose qty equals stock_qty marks that batch as
                    // out of stock in both purchase and stock register rows.
                    if ((sv.stock_type == (int)Utility.StockType.Batch) && (sv.qty == sv.stock_qty) && (sv.ISUOMUpdateRequired == false) && (sv.type == "S"))
                    {
                        build.AppendLine("update Purchase_invoice set nil_stock=1 where Item_Id=" + sv.Item_Id + " and batch_no='" + (sv.batch_no ?? "").ToSqlString() + "' and (date(batch_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "')  or batch_dt is null) and ifnull(uom,0) = " + sv.uom.GetValueOrDefault(0).ToString() + "  and ifnull(nil_stock,0)=0;");
                        build.AppendLine("update Stock_register set nil_stock=1 where Item_Id=" + sv.Item_Id + " and batch_no='" + (sv.batch_no ?? "").ToSqlString() + "' and (date(batch_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "')  or batch_dt is null) and ifnull(uom,0) = " + sv.uom.GetValueOrDefault(0).ToString() + "  and ifnull(nil_stock,0)=0 and type='I';");
                    }
                }

                //Offline (as of now used for VAT return) Custom field details
                var fieldDet = " ";
                var fieldDetValue = " ";

                if (CustomfieldSalesDetailsColl.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(sv.fld1))
                    {
                        fieldDet += ", fld1"; fieldDetValue += ", '" + sv.fld1.ToSqlString() + "'";
                    }

                    if (!string.IsNullOrWhiteSpace(sv.fld2))
                    {
                        fieldDet += ", fld2"; fieldDetValue += ", '" + sv.fld2.ToSqlString() + "'";
                    }

                    if (!string.IsNullOrWhiteSpace(sv.fld3))
                    {
                        fieldDet += ", fld3"; fieldDetValue += ", '" + sv.fld3.ToSqlString() + "'";
                    }

                    if (!string.IsNullOrWhiteSpace(sv.fld4))
                    {
                        fieldDet += ", fld4"; fieldDetValue += ", '" + sv.fld4.ToSqlString() + "'";
                    }

                    if (!string.IsNullOrWhiteSpace(sv.fld5))
                    {
                        fieldDet += ", fld5"; fieldDetValue += ", '" + sv.fld5.ToSqlString() + "'";
                    }
                }

                //Update Item Name if edited
                if ((DefaultSettings.enable_item_name_edit_in_sales == true) &&
                    (!string.IsNullOrWhiteSpace(sv.item_name)) &&
                    (!sv.item_name.Trim().Equals(sv.item.name.Trim(), StringComparison.CurrentCultureIgnoreCase)))
                {
                    fieldDet += ", item_name"; fieldDetValue += ", '" + sv.item_name.ToSqlString() + "'";
                }

                if (sv.expire_dt.HasValue)
                {
                    fieldDet += ", expire_dt"; fieldDetValue += ", datetime('"+ Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.expire_dt) +"') ";
                }

                // Free qty and unit are written as null when not positive.
                build.AppendLine("insert into Sales_invoice (Item_Id, bill_no, bill_dt, mrp, qty, rate, type, batch_no, batch_dt, vat_per, vat_amt, discount, qty_free, uom "+ fieldDet+") values (" + sv.Item_Id + ", " + ID + ", datetime('" + billdate + "'), " + sv.mrp.ToStringUSCulture() + ", " + sv.qty + ", " + sv.rate.ToStringUSCulture() + ",'" + this.SelectedSalesHeader.type + "', '" + (sv.batch_no == null ? "" : sv.batch_no.ToSqlString()) + "', date('" + (!sv.batch_dt.HasValue ? "" : sv.batch_dt.Value.ConvertToDbString()) + "'), " + (sv.vat_per.HasValue ? sv.vat_per.ToString() : "0") + "," + (sv.vat_amt.HasValue ? sv.vat_amt.ToStringUSCulture() : "0") + ", " + (sv.discount.HasValue ? sv.discount.ToStringUSCulture() : "0") + ", " + ((sv.qty_free.GetValueOrDefault(0)>0) ? sv.qty_free.ToString() : "null") + ", " + (sv.uom.GetValueOrDefault(0) > 0? sv.uom.ToString() : "null") + fieldDetValue + " );");
            }

            // Only new sales bills count as a coupon claim; edits and returns leave claim_Count
            // alone.
            if ( (IsEdit == false) && (this.SalesType == "S") && (SelectedSalesHeader.discount_coupon != null) && (SelectedSalesHeader.discount_coupon.Length > 0))
            {
                build.AppendLine(" update Discount_Coupon set claim_Count = ifnull(claim_Count,0)+1  where code='" + SelectedSalesHeader.discount_coupon.ToSqlString() + "'; ");
            }

            if ((IsEdit) && (DeletedItemsInAmend.Count > 0))
            {
                foreach (var sv in this.DeletedItemsInAmend)
                {
                    // Stock-in rows are matched with the line's unit and stock-out rows with the
                    // item's base unit; rows already marked nil_stock are not deleted.
                    build.AppendLine("delete from Stock_register where ref_no=" + sv.bill_no+ " and date(ref_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.bill_dt) + "') and Item_Id=" + sv.Item_Id + " and batch_no='" + (sv.batch_no ?? "").ToSqlString() + "' and date(batch_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "')  and ifnull(uom,0) = " + sv.uom.GetValueOrDefault(0).ToString() + " and type='I' and ledger_type= " + (int)Utility.StockRegisterType.Sales + "  and ifnull(nil_stock,0)=0 ;");
                    build.AppendLine("delete from Stock_register where ref_no=" + sv.bill_no + " and date(ref_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.bill_dt) + "') and Item_Id=" + sv.Item_Id + " and batch_no='" + (sv.batch_no ?? "").ToSqlString() + "' and date(batch_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "')  and ifnull(uom,0) = " + sv.item.unit.GetValueOrDefault(0).ToString() + " and type='O' and ledger_type= " + (int)Utility.StockRegisterType.Sales + "  and ifnull(nil_stock,0)=0  ;");
                    if ((sv.stock_type == (int)Utility.StockType.Batch) && (sv.type=="S"))
                    {
                        build.AppendLine("update Purchase_invoice set nil_stock=0 where Item_Id=" + sv.Item_Id + " and batch_no='" + (sv.batch_no ?? "").ToSqlString() + "' and (date(batch_dt)=date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(sv.batch_dt) + "')  or batch_dt is null) and ifnull(uom,0) = " + sv.uom.GetValueOrDefault(0).ToString() + "  and ifnull(nil_stock,0)=1;");
                    }
                }
            }

            // For a selected by-bill customer, any unpaid part goes to Invoice_payment. Example:
            // net 1000 with cash 300 and card 200 records 500.
            if (IsCustomerSelected)
            {
                if (SelectedCustomer.Balance_bybill.GetValueOrDefault(false) )
                {
                    if ((SelectedSalesHeader.cash_amt.GetValueOrDefault(0) + SelectedSalesHeader.creditcard_amt.GetValueOrDefault(0) + SelectedSalesHeader.cheque_amt.GetValueOrDefault(0)) < SelectedSalesHeader.net_amount.GetValueOrDefault(0))
                    {
                        decimal balAmountToPay = SelectedSalesHeader.net_amount.GetValueOrDefault(0) - SelectedSalesHeader.cash_amt.GetValueOrDefault(0) - SelectedSalesHeader.creditcard_amt.GetValueOrDefault(0) - SelectedSalesHeader.cheque_amt.GetValueOrDefault(0);

                        build.AppendLine("insert into Invoice_payment (party_id, amount, bill_no, bill_dt, bill_type, modifiedBy ) values ( " + SelectedSalesHeader.Head_Id + ", " + balAmountToPay.ToStringUSCulture() + ", " + ID + ", date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(SelectedSalesHeader.bill_dt) + "'), '" + SelectedSalesHeader.type + "'," + Utility.Instance.Identity.Id + " );");

                    }
                }
            }

            if (((SelectedSalesHeader.cheque_amt.GetValueOrDefault() > 0) || (SelectedSalesHeader.creditcard_amt.GetValueOrDefault() > 0)) )
            {
                if ((SelectedSalesHeader.cheque_amt.GetValueOrDefault() > 0) && (SelectedSalesHeader.type == "S"))
                {
                    // Cheque and card amounts post to their configured heads, as debit for sales
                    // and credit for returns. The bill number is cast to text because ID may be a
                    // subquery.
                    build.AppendLine("insert into cashbook (date,Head_Id, debit, vrano, vratype, particular ) values (date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(SelectedSalesHeader.bill_dt) + "'), " + (this.DefaultSettings.bank_chrg_head).ToString() + "," + SelectedSalesHeader.cheque_amt.ToStringUSCulture() + ", cast( cast(" + ID + " as integer) as text), 'S' ,'S. Bill No ' || cast( cast(" + ID + " as integer) as text) || ', Party: " + SelectedCustomer.name.ToSqlString() + "');");
                }
                if ((SelectedSalesHeader.cheque_amt.GetValueOrDefault() > 0) && (SelectedSalesHeader.type == "C"))
                {
                    build.AppendLine("insert into cashbook (date,Head_Id, credit, vrano, vratype, particular ) values (date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(SelectedSalesHeader.bill_dt) + "'), " + (this.DefaultSettings.bank_chrg_head).ToString() + "," + SelectedSalesHeader.cheque_amt.ToStringUSCulture() + ", cast( cast(" + ID + " as integer) as text), 'C' ,'SR. Bill No ' || cast( cast(" + ID + " as integer) as text) || ', Party: " + SelectedCustomer.name.ToSqlString() + "');");
                }
                if ((SelectedSalesHeader.creditcard_amt.GetValueOrDefault() > 0) && (SelectedSalesHeader.type == "S"))
                {
                    var creditcardPaymentRemarks = "";
                    // The party name is left off card remarks when the customer is named CASH, in
                    // any case and ignoring outer spaces.
                    if ((this.SelectedCustomer.name != null) && (this.SelectedCustomer.name.ToUpper().Trim() != "CASH"))
                    {
                        creditcardPaymentRemarks = ",Party: " + SelectedCustomer.name.ToSqlString();
                    }

                    build.AppendLine("insert into cashbook (date,Head_Id, debit, vrano, vratype, particular ) values (date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(SelectedSalesHeader.bill_dt) + "'), " + (this.DefaultSettings.creditcard_head).ToString() + "," + SelectedSalesHeader.creditcard_amt.ToStringUSCulture() + ",  cast( cast(" + ID + " as integer) as text), 'S' ,'S. Bill No ' || cast( cast(" + ID + " as integer) as text) || ', CC Pay" + creditcardPaymentRemarks + "');");
                }
                if ((SelectedSalesHeader.creditcard_amt.GetValueOrDefault() > 0) && (SelectedSalesHeader.type == "C"))
                {
                    var creditcardPaymentRemarks = "";
                    if ((this.SelectedCustomer.name != null) && (this.SelectedCustomer.name.ToUpper().Trim() != "CASH"))
                    {
                        creditcardPaymentRemarks = ",Party: " + SelectedCustomer.name.ToSqlString();
                    }

                    build.AppendLine("insert into cashbook (date,Head_Id, credit, vrano, vratype, particular ) values (date('" + Common.Utilities.Extensions.ConvertToDbStringDateOnly(SelectedSalesHeader.bill_dt) + "'), " + (this.DefaultSettings.creditcard_head).ToString() + "," + SelectedSalesHeader.creditcard_amt.ToStringUSCulture() + ",  cast( cast(" + ID + " as integer) as text), 'C' ,'SR. Bill No ' || cast( cast(" + ID + " as integer) as text) || ', CC Pay" + creditcardPaymentRemarks + "');");
                }
            }

            if (SalesType == "S")
            {
                // Save reads this as the command result.
                build.AppendLine(" select max(salesbill_no) as id from defaults;");
            }
            else
            {
                build.AppendLine(" select max(creditbill_no) as id from defaults;");
            }
            // The full script is logged at trace level before it runs.
            _logger.Trace(build.ToString());

            return build;
        }

        /// <summary>
        /// Returns true when the bill's customer details differ from the matching CustomerColl
        /// entry. Strings are compared exactly, so null and empty count as different, and zipcode
        /// is not compared. It returns false when there is no customer, no list, or no entry with
        /// that id.
        /// </summary>
        private bool IsCustomerAddressChangedVerify(Heads NewData)
        {
            if ((NewData == null) || (CustomerColl == null))
                return false;

            var data = CustomerColl.Where(s => s.Id == NewData.Id).FirstOrDefault();
            if (data == null)
                return false;

            if ((NewData.name != null) && (NewData.name != data.name))
                return true;

            if (NewData.name != data.name)
                return true;

            if (NewData.address1 != data.address1)
                return true;

            if (NewData.address2 != data.address2)
                return true;

            if (NewData.city != data.city)
                return true;

            if (NewData.state != data.state)
                return true;

            if (NewData.country != data.country)
                return true;

            if (NewData.phone != data.phone)
                return true;

            if (NewData.Email != data.Email)
                return true;

            return false;
        }


        #region 'Print Bill'
        /// <summary>
        /// Must be filled by BuildReportLayout before PrintBill, which loads the report layout from
        /// it.
        /// </summary>
        Stream reportStream = null;
        public void BuildReportLayout()
        {
            reportStream = Utility.Instance.GetReportFile(Utility.Instance.DefaultSettings.salesBill_Format);
        }

        /// <summary>
        /// Prints only when salesbillprint is true: with a preview dialog when billprintpreview is
        /// true, otherwise straight to the configured printer, which is also what happens when the
        /// preview setting is null. Errors are logged and not rethrown, so a print failure never
        /// undoes a committed save.
        /// </summary>
        private void PrintBill()
        {
            _logger.Debug("Started");
            try
            {
                if (DefaultSettings.salesbillprint.HasValue)
                {
                    if ((DefaultSettings.salesbillprint.Value) )
                    {
                        var dataSource = getBillDetails();
                        XtraReport billReport = new XtraReport();
                        billReport.LoadLayout(reportStream);
                        billReport.DataSource = dataSource;
                        billReport.ShowPrintMarginsWarning = false;
                        billReport.DefaultPrinterSettingsUsing.UseMargins = false;
                        billReport.DefaultPrinterSettingsUsing.UseLandscape = false;
                        billReport.DefaultPrinterSettingsUsing.UsePaperKind = false;

                        if (DefaultSettings.billprintpreview.HasValue)
                        {
                            if (DefaultSettings.billprintpreview.Value)
                            {
                                DxPreview pv = new DxPreview();
                                billReport.CreateDocument();
                                pv.PreviewControl.DocumentSource = billReport;
                                pv.ShowDialog();
                                
                            }
                            else
                            {
                                billReport.CreateDocument(); 
                                billReport.Print(Utility.Instance.DefaultSettings.bill_printer_name);
                            }
                        }
                        else
                        {
                            billReport.CreateDocument();
                            billReport.Print(Utility.Instance.DefaultSettings.bill_printer_name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
            _logger.Debug("Completed");
        }

        /// <summary>
        /// Builds one report row per bill line and repeats the bill, customer and company values on
        /// every row for the report layout.
        /// </summary>
        public List<PrintSales_Bill> getBillDetails()
        {
            var curr = Utility.Instance.CompanySettings.Currency_Formal_Name;
            var amtWords = curr + " " + Number2WordUtility.AmountToWords((decimal)this.SelectedSalesHeader.net_amount);
            // Nullable sums skip lines whose discount or VAT is null.
            decimal? totDiscount = SalesInvoice.Sum(s => s.discount * s.qty);
            decimal? taxIncludedAmount = SalesInvoice.Where(s => s.tax_included).Sum(s => s.vat_amt);

            var result = new List<PrintSales_Bill>();
            foreach (var itm in this.SalesInvoice)
            {
                var selectedItem = Utility.Instance.ItemsColl.Where(s => s.Id == itm.Item_Id).FirstOrDefault();
                     
                string billRefNo = "";

                if (SalesType == "S")
                {
                    billRefNo = LocalResources.LabelResources.Sales + " " + LocalResources.LabelResources.Bill_no;
                }
                else
                {
                    billRefNo = LocalResources.LabelResources.Sales_Return + " " + LocalResources.LabelResources.Bill_no;
                }

                // Unit symbol and decimal places come from the item's unit type; without one the
                // symbol is empty and 2 decimal places are used. The item must be in ItemsColl
                // because its fields are read without a null check.
                System.Nullable<float> unit_decimalpart = 2;
                string unit_type = "";
                var colled = Utility.Instance.UnitType.Where(s => s.Id == selectedItem.unit).FirstOrDefault();
                if (colled != null)
                {
                    unit_type = colled.symbol;
                    unit_decimalpart = colled.decimal_part;
                }

               
                var brokerage = BrokerColl.Where(s => s.Id == SelectedSalesHeader.brokerage_Id.GetValueOrDefault(0)).Select(s => s.name).DefaultIfEmpty("").First();

                string outcash;

                // Later checks override earlier ones: card beats cheque, cheque beats cash, and no
                // paid amount means "Credit". Example: cash 100 with card 50 gives "Credit Card".
                outcash = "Credit";

                if (SelectedSalesHeader.cash_amt.GetValueOrDefault(0) > 0)
                {
                    outcash = "Cash";
                }
                if (SelectedSalesHeader.cheque_amt.GetValueOrDefault(0) > 0)
                {
                    outcash = "Cheque";
                }
                if (SelectedSalesHeader.creditcard_amt.GetValueOrDefault(0) > 0)
                {
                    outcash = "Credit Card";
                }

                // Example: net 1000 paid as cash 300 and cheque 200 leaves 500 due.
                var balanceAmount = SelectedSalesHeader.net_amount.GetValueOrDefault(0) - (SelectedSalesHeader.cash_amt.GetValueOrDefault(0) + SelectedSalesHeader.cheque_amt.GetValueOrDefault(0) + SelectedSalesHeader.creditcard_amt.GetValueOrDefault(0));                
                
                result.Add(new PrintSales_Bill
                {                    
                    billno = SelectedSalesHeader.bill_no,
                    billdt = SelectedSalesHeader.bill_dt,
                    ref_no = SelectedSalesHeader.ref_no,
                    item_name = itm.item_name,
                    unit_type = unit_type,
                    unit_decimalpart = unit_decimalpart,
                    batch_no = itm.batch_no,
                    batch_date = itm.batch_dt,
                    expire_date = itm.expire_dt,
                    discount = itm.discount,
                    qty = itm.qty,
                    qty_free = itm.qty_free,
                    rate = itm.rate,
                    amount = itm.totalAmount,
                    tax_amt = itm.vat_amt,
                    tax_per = itm.vat_per,
                    mrp = itm.mrp,
                    item_code = selectedItem.code,
                    alias = selectedItem.alias,
                    packing = selectedItem.packing,
                    net_amount = SelectedSalesHeader.net_amount,
                    total_discount = totDiscount,
                    cash_amt = SelectedSalesHeader.cash_amt,
                    cheque_amt = SelectedSalesHeader.cheque_amt,
                    creditcard_amt = SelectedSalesHeader.creditcard_amt,
                    round_amt = SelectedSalesHeader.rounded_amt,
                    other_charge = SelectedSalesHeader.bank_other_amt,
                    inwords = amtWords,
                    cust_code = SelectedCustomer.cust_code,
                    cust_name = SelectedCustomer.name,
                    cust_add1 = SelectedCustomer.address1,
                    cust_add2 = SelectedCustomer.address2,
                    cust_city = SelectedCustomer.city,
                    cust_state = SelectedCustomer.state,
                    cust_country = SelectedCustomer.country,
                    cust_Phone = SelectedCustomer.phone,
                    cust_Email = SelectedCustomer.Email,
                    balance = SelectedCustomer.ob,
                    balance_Type = SelectedCustomer.obtype,
                    enable_dueDate = SelectedCustomer.Balance_bybill.GetValueOrDefault(false),
                    due_Date = SelectedSalesHeader.bill_dt.AddDays(SelectedCustomer.credit_period.GetValueOrDefault(0)),
                    counter_cash_received = this.Counter_cash_received,
                    counter_cash_returned = this.Counter_cash_returned,
                    tax_included = itm.tax_included,
                    tax_included_amt = taxIncludedAmount,
                    bill_type = billRefNo,
                    type = SelectedSalesHeader.type,
                    brokerge_name = brokerage,
                    

                    //Below fields are helpful for future interactive report design, which will enable editing the template, so these fields will be helpful to pick as per Using => condition Property of Label control
                    fld1 = itm.fld1,
                    fld2 = itm.fld2,
                    fld3 = itm.fld3,
                    fld4 = itm.fld4,
                    fld5 = itm.fld5,

                    header_fld1 = SelectedSalesHeader.fld1,
                    header_fld2 = SelectedSalesHeader.fld2,
                    header_fld3 = SelectedSalesHeader.fld3,
                    header_fld4 = SelectedSalesHeader.fld4,
                    header_fld5 = SelectedSalesHeader.fld5,

                    item_fld1 = selectedItem.fld1,
                    item_fld2 = selectedItem.fld2,
                    item_fld3 = selectedItem.fld3,
                    item_fld4 = selectedItem.fld4,
                    item_fld5 = selectedItem.fld5,

                    company_fld1 = Utility.Instance.CompanySettings.fld1,
                    company_fld2 = Utility.Instance.CompanySettings.fld2,
                    company_fld3 = Utility.Instance.CompanySettings.fld3,
                    company_fld4 = Utility.Instance.CompanySettings.fld4,
                    company_fld5 = Utility.Instance.CompanySettings.fld5,

                    company_name = Utility.Instance.CompanySettings.name,
                    company_add1 = Utility.Instance.CompanySettings.address1,
                    company_add2 = Utility.Instance.CompanySettings.address2,
                    company_add3 = Utility.Instance.CompanySettings.address3,
                    company_Phone = Utility.Instance.CompanySettings.phone,
                    company_Email = Utility.Instance.CompanySettings.email,

                    company_logo = Utility.Instance.CompanySettings.company_logo,
                    company_pano = Utility.Instance.CompanySettings.pano,
                    company_it_no = Utility.Instance.CompanySettings.it_no,
                    company_tin_no = Utility.Instance.CompanySettings.tin_no,

                    Properator = Utility.Instance.CompanySettings.Properator,
                    Payment_Type = outcash,
                    Amount_Paid = SelectedSalesHeader.cash_amt.GetValueOrDefault(0) + SelectedSalesHeader.cheque_amt.GetValueOrDefault(0) + SelectedSalesHeader.creditcard_amt.GetValueOrDefault(0),
                    Due_amount = balanceAmount,
                    Summary_note = Utility.Instance.CompanySettings.Sales_bill_Summary_Info                   
                });
            }
            return (result);
        }
        #endregion

        #endregion
    }
}
