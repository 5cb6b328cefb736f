/*
 * Runs a wizard window in one of two modes, chosen by IsNewFinancialyear. In new-year mode the
 * user steps through three panels, and Finish copies the open SQLite database to a new file. On
 * that copy it turns ledger and bill balances into opening balances, converts the stock summary
 * into purchase invoices and clears the year's transactions, then registers the file with the main
 * window and shuts the application down. In update mode the user picks the previous year's file.
 * The wizard reads closing balances from that file, points the shared DBHelper back at the current
 * file and rewrites its opening balances there. StepCounter and the path held by the DBHelper
 * singleton are shared state, and the path must be switched, with the connection closed first,
 * before each read or write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Business.Entities.Entities;
using Common.Utilities;
using DevExpress.Xpf.Printing;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;
using System.Windows.Markup;
using Dapper;
using System.Data.SQLite;

namespace InventoryPlus.Views
{
    public partial class FinancialYearWizard
    {
        /// <summary>
        /// Chooses the mode and must be set before the window's Loaded event fires, since the
        /// Loaded handler and TogglePanel both branch on it.
        /// </summary>
        public bool IsNewFinancialyear;

        /// <summary>
        /// Current wizard panel, starting at 1. Back and Next change it by one, and TogglePanel
        /// shows the panel for its value; values 1 to 3 are used in new-year mode and 1 to 2 in
        /// update mode.
        /// </summary>
        public int StepCounter = 1;



        /// <summary>
        /// The mode-dependent setup is deferred to Loaded, so a caller can set IsNewFinancialyear
        /// after construction but before showing the window.
        /// </summary>
        public FinancialYearWizard()
        {
            InitializeComponent();
            Loaded += FinancialYearWizard_Loaded;
        }

        /// <summary>
        /// Shows the panel group for the chosen mode and fills its defaults.
        /// </summary>
        private void FinancialYearWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // A WPF element's Language defaults to en-US regardless of the thread culture, so this
            // makes dates and numbers in the bound controls follow the user's culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            if (IsNewFinancialyear)
            {
                grdNewFinancialYear.Visibility = Visibility.Visible;

                // The new year starts the day after the current year end and ends one year after
                // that end. For example, a year ending on the last day of March gives a new year
                // from the first of April to the same March day a year later.
                txtFyearFromDate.DateTime = Utility.Instance.FyearEnd.AddDays(1);
                txtFyearToDate.DateTime = Utility.Instance.FyearEnd.AddYears(1);

                // Drops dots, apostrophes and backslashes and turns spaces into underscores, so
                // that "A.B Traders" becomes "AB_Traders" for use in a file name.
                var cmpName = Utility.Instance.CompanySettings.name.Replace(".", "")
                                                                .Replace("'", "")
                                                                .Replace(" ", "_")
                                                                .Replace(@"\", "");

                // Suggests a file named "<company>_<fromYear>-<toYear>.ims" in the data folder
                // under the application directory; the user can edit it before Next.
                txtFileName.Text = AppDomain.CurrentDomain.BaseDirectory + @"data\" +
                                    cmpName + "_" + txtFyearFromDate.DateTime.Year + "-" + txtFyearToDate.DateTime.Year +
                                    ".ims";

            }
            else
            {
                grdUpdateFinancialYear.Visibility = Visibility.Visible;
                // In update mode Next stays off until OpenCompanyFile has picked a previous-year
                // file.
                btnNext.IsEnabled = false;
            }
        }

        /// <summary>
        /// Routes every wizard button through its CommandParameter string. Back, Next and Finish
        /// map to codes 1, 2 and 3 for the mode's handler, and each branch tests a different
        /// string, so one click matches at most one branch.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var itm = sender as Button;

            // Close does not return from this handler, but no later branch matches "Cancel", so
            // nothing else runs.
            if ((sender as Button).CommandParameter.ToString()== "Cancel")
            {
                Close();              
            }

            if (itm.CommandParameter.ToString()== "Back")
            {
                if (IsNewFinancialyear)
                {
                    NewFinancialyear(1);
                }
                else
                {
                    UpdateFinancialyear(1);
                }
            }

            if (itm.CommandParameter.ToString() == "Next")
            {
                if (IsNewFinancialyear)
                {
                    NewFinancialyear(2);
                }
                else
                {
                    UpdateFinancialyear(2);
                }
            }
            
            if (itm.CommandParameter.ToString()== "Finish")
            {
                if (IsNewFinancialyear)
                {
                    NewFinancialyear(3);
                }
                else
                {
                    UpdateFinancialyear(3);
                }
            }

            if (itm.CommandParameter.ToString()== "Browse")
            {
                OpenCompanyFile();
            }
        }

        private void OpenCompanyFile()
        {
            // Spaces become underscores as in the new-year name, so this default name matches a
            // file the wizard created.
            var cmpName = Utility.Instance.CompanySettings.name.Replace(".", "")
                                                            .Replace("'", "")
                                                            .Replace(" ", "_")
                                                            .Replace(@"\", "");

            // Defaults to the file for the year that ends at the current year end: with FyearEnd
            // in year Y, the name is "<company>_(Y-1)-Y.ims".
            var defaultfileName = cmpName + "_" + 
                    (Utility.Instance.FyearEnd.Year - 1) + "-" + 
                    Utility.Instance.FyearEnd.Year + ".ims";

            // A WinForms dialog is used here; its OK result is compared with the WinForms
            // DialogResult, not the WPF one.
            var opfDlg = new System.Windows.Forms.OpenFileDialog();

            opfDlg.FileName = defaultfileName;

            opfDlg.DefaultExt = ".ims";

            opfDlg.Filter = "InventoryPlus Files (*.ims)|*.ims|All Files (*.*)|*.*";

            opfDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + "data";


            // If the dialog is cancelled, the label and the Next button keep their earlier state.
            if (opfDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblSelectedCompanyFileName.Text = opfDlg.FileName;

                // Enabling Next is the only way past step 1 in update mode, because the Loaded
                // handler disabled it.
                btnNext.IsEnabled = true;

            }
        }

        /// <summary>
        /// Handles the new-year buttons: 1 steps back, 2 steps forward after validating step 2, and
        /// 3 runs the creation. The button states set in TogglePanel keep StepCounter between 1 and
        /// 3.
        /// </summary>
        private void NewFinancialyear(int btn)
        {  
            if (btn==1)
            {
                StepCounter--;
                TogglePanel();
            }

            if (btn==2)
            {
                // Leaving step 2 requires a non-empty file name for a file that does not exist
                // yet. On failure the message is shown and the counter stays put.
                if (StepCounter==2)
                {
                    if (txtFileName.Text.Trim().Length==0)
                    {
                        MessageBox.Show(MessageResources.Enter_Inventoryplus_file_name, MessageResources.Message,MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // This check matters because File.Copy in CreateNewFinancialYear, called
                    // without overwrite, throws if the target already exists.
                    if (File.Exists(txtFileName.Text))
                    {
                        MessageBox.Show(MessageResources.File_Exist, MessageResources.Message,MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }

                StepCounter++;
                TogglePanel();
            }

            if (btn==3)
            {
                CreateNewFinancialYear();
            }
        }

        /// <summary>
        /// Handles the update-mode buttons with the same codes, but without validation, because the
        /// file was already chosen and checked by the dialog before Next was enabled.
        /// </summary>
        private void UpdateFinancialyear(int btn)
        {
            if (btn == 1)
            {
                StepCounter--;
                TogglePanel();
            }

            if (btn == 2)
            {
                StepCounter++;
                TogglePanel();
            }

            if (btn == 3)
            {
                UpdateFinancialYear();
            }
        }

        /// <summary>
        /// Makes exactly one panel of the current mode visible and sets Back, Next and Finish to
        /// match. Back is off on the first step, Next is off on the last step and Finish is on only
        /// on the last step. A StepCounter outside the mode's range leaves the panels and buttons
        /// unchanged.
        /// </summary>
        private void TogglePanel()
        {
            if (IsNewFinancialyear) 
            {
                if (StepCounter==1)
                {
                    NewStep1.Visibility = Visibility.Visible;
                    NewStep2.Visibility = Visibility.Hidden;
                    NewStep3.Visibility = Visibility.Hidden;

                    btnNext.IsEnabled = true;
                    btnBack.IsEnabled = false;
                    btnFinish.IsEnabled = false;
                }
                if (StepCounter==2)
                {
                    NewStep1.Visibility = Visibility.Hidden;
                    NewStep2.Visibility = Visibility.Visible;
                    NewStep3.Visibility = Visibility.Hidden;

                    btnNext.IsEnabled = true;
                    btnBack.IsEnabled = true;
                    btnFinish.IsEnabled = false;
                }
                if (StepCounter==3)
                {
                    NewStep1.Visibility = Visibility.Hidden;
                    NewStep2.Visibility = Visibility.Hidden;
                    NewStep3.Visibility = Visibility.Visible;

                    btnNext.IsEnabled = false;
                    btnBack.IsEnabled = true;
                    btnFinish.IsEnabled = true;
                }
            }
            else
            {
                if (StepCounter==1)
                {
                    updStep1.Visibility = Visibility.Visible;
                    updStep2.Visibility = Visibility.Hidden;

                    btnNext.IsEnabled = true;
                    btnBack.IsEnabled = false;
                    btnFinish.IsEnabled = false;
                }
                if (StepCounter==2)
                {
                    updStep1.Visibility = Visibility.Hidden;
                    updStep2.Visibility = Visibility.Visible;

                    // Step 2 is the last update-mode step, so Next is disabled and Finish is
                    // enabled.
                    btnNext.IsEnabled = false;
                    btnBack.IsEnabled = true;
                    btnFinish.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Builds the new-year file. Everything after the path switch runs against the copy, so the
        /// current year's file keeps its transactions. Any exception is shown to the user and then
        /// rethrown.
        /// </summary>
        private void CreateNewFinancialYear()
        {

            // Answering No leaves the wizard on step 3 with nothing changed.
            if (MessageBox.Show(MessageResources.Do_you_want_to_create_new_financial_year,
                             MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            lblWaitNewFinancialyear.Visibility = Visibility.Visible;
            NewCompanyProgress(1);

            UiServices.SetBusyState();

            try
            {
                UiServices.SetCulture("en-GB");

                DBHelper.Instance.VACUUMdb();
                // The copy becomes the new year's database, and at this point it still holds every
                // transaction of the current year.
                File.Copy(DBHelper.Instance.SqliteDBPath, txtFileName.Text);

                // The owner must be a SettingsDlg; otherwise setDlg is null and the next line
                // throws into the catch below. The company is saved while DBHelper still points at
                // the current file.
                var setDlg = Owner as SettingsDlg;
                setDlg.Vm.Company.IsStartupCompany = false;
                setDlg.Vm.SaveCompany();

                // The connection is closed before the path changes, so every later DbConnection
                // opens the new file instead of the current one.
                DBHelper.Instance.Close();

                var query = DBHelper.Instance.SqliteDBPath;
                DBHelper.Instance.SqliteDBPath = txtFileName.Text;
                SQLiteConnection conn = DBHelper.Instance.DbConnection;

                SQLiteConnection conn2 = DBHelper.Instance.DbConnection;
                string whereCls = "where Group_Id not in (5,6,42) ";

                // Reads every head outside groups 5, 6 and 42 from the copy to compute its closing
                // balance.
                var var_mstHeadsColl = conn2.GetList<Heads>(whereCls).ToList();

                var obArr = new List<cashbook>();
                var taskindex = Math.Round(Convert.ToDouble(var_mstHeadsColl.Count() / 3000), 1);
                var progIndex = 0.0;

                foreach (var itm in var_mstHeadsColl)
                {
                    progIndex = progIndex + taskindex;
                    NewCompanyProgress(progIndex);
                    var rec = GalneVexFunc.getLedgerBalance(itm);

                    // Only heads with a positive balance are kept; rec.type presumably carries the
                    // debit or credit side that is written back below.
                    if (rec.balance > 0)
                    {
                        obArr.Add((cashbook)rec);
                    }
                 }

                NewCompanyProgress(30);
                // Sets every head's opening balance to 0 CR, including heads in the excluded
                // groups. The loop below then overwrites only the heads that had a positive
                // balance, so all other heads start the new year at zero.
                conn.Execute("update Heads set ob= " + 0 + ",obtype= " + "'CR'"); 

                if (obArr.Count > 0)
                {
                    taskindex = Math.Round(Convert.ToDouble(obArr.Count() / 1000), 1);
                    progIndex = 0.0;
                    // Each element is cast back to General_Ledger to reach Head_Id, balance and
                    // type.
                    foreach (General_Ledger itm in obArr)
                    {
                        progIndex = progIndex + taskindex;
                        NewCompanyProgress(progIndex);
                        conn.Execute("update Heads set ob= @ob,obtype= @obtype where Id=@id",
                                     new { ob = itm.balance, obtype = itm.type, id = itm.Head_Id });
                    }
                }

                NewCompanyProgress(40);
                var objStock = new StockbookViewModel();

                var _Sales_Ledger = new List<Sales_Ledger>();

                // Collects the stock summary one item group at a time. StockSummaryColl is reset
                // before each group so results do not pile up across groups. Items with no
                // group_Id are treated as group 0, and the second argument is true when the
                // group's stock_type is 2.
                foreach (var itmGrp in Utility.Instance.ItemsGroups)
                {
                    objStock.StockSummaryColl = new List<Sales_Ledger>();
                    objStock.GetStockSummaryReportAllItems(Utility.Instance.ItemsColl.Where(s => (s.group_Id ?? 0) == itmGrp.Id).ToList(),itmGrp.stock_type == 2);
                    _Sales_Ledger.AddRange(objStock.StockSummaryColl);
                }

                NewCompanyProgress(60);
                // The combined stock summary becomes purchase invoices, which are inserted after
                // the purchase tables are cleared, so the closing stock shows up as the new year's
                // opening purchases.
                var purInvNew = objStock.ConvertToInvoice(_Sales_Ledger);

                NewCompanyProgress(70);
                 conn2 = DBHelper.Instance.DbConnection;
                // Selects the trade and sundry debtor and creditor heads, whose group ids come
                // from Utility, to collect their outstanding bills.
                whereCls = "where Group_Id in (" + Utility.Instance.TradeDebtor + ", " + Utility.Instance.TradeCreditor + ", " +
                                                 Utility.Instance.SundryDebtor + ", " + Utility.Instance.SundryCreditor + ") ";

                var mstHeadsColl = conn2.GetList<Heads>(whereCls).ToList();

                var invCol = new List<Invoice_BillWise_payment>();

                foreach (var itm in mstHeadsColl)
                {
                    // Gathers the bills of each party head, passing the listed type codes and an
                    // extra filter clause as they stand.
                    var invCol1 = GalneVexFunc.getCustomerTranBalance(itm, @"'C','S'", " and ifnull(nil_balance,0)=0 ").ToList();
                    if (invCol1.Count>0)
                    {
                        invCol.AddRange(invCol1.ToList());
                    }
                }

                var conn1 = DBHelper.Instance.DbConnection;
                // All resets, deletions and opening inserts on the copy happen in one transaction,
                // committed only after the last bill row is written.
                using (var trans = conn1.BeginTransaction())
                {
                    // The new from-date becomes both the company's last entry date and its period.
                    conn1.Execute(@"update company set last_date_of_entry= date(@fromDate), period = date(@fromDate)",
                                  new { fromDate = txtFyearFromDate.DateTime.ConvertToDbStringDateOnly() });

                    // Restarts the voucher and bill counters, copies pandlamount into capitalob
                    // and copies stock_cb into stock_ob inside the same row.
                    conn1.Execute(@"update defaults set receiptno= 1,paymentno= 1,adjno= 1,salesbill_no=0,creditbill_no=0," +
                                                      "stockJournal_no=1,physicalStock_no=1,capitalob=pandlamount,stock_ob=stock_cb");
                    // Clears the year's cash book, purchase, sales, stock register and bill
                    // payment tables, leaving opening balances and opening documents as the
                    // starting point.
                    conn1.Execute("delete from cashbook");

                    conn1.Execute("delete from Purchase_header");
                    conn1.Execute("delete from Purchase_invoice");

                    conn1.Execute("delete from Sales_header");
                    conn1.Execute("delete from Sales_invoice");
                    conn1.Execute("delete from Sales_address");

                    conn1.Execute("delete from Stock_register_header");
                    conn1.Execute("delete from Stock_register");

                    conn1.Execute("delete from Invoice_payment");

                    // Delete all deleted discount items
                    conn1.Execute("delete from Discount_Items where coupon_Id in (select Id from Discount_Coupon where ifnull(isDeleted,0)=1)");
                    // Coupons go after their items, because the item delete above finds its rows
                    // through a subquery on coupons that are still flagged.
                    conn1.Execute("delete from Discount_Coupon where ifnull(isDeleted,0)=1");

                    NewCompanyProgress(75);
                    // Inserts the purchase invoices built from the stock summary into the now
                    // empty purchase tables.
                    foreach (var itm in purInvNew)
                    {
                        conn1.Insert(itm);
                    }
                    
                    foreach (var itm in invCol)
                    {
                        // Only bills with money still outstanding are carried into the new year.
                        if (itm.balance>0)
                        {
                            // Finds the bill's party head among the heads read for the bill query.
                            Heads hd = mstHeadsColl.Where(s => s.Id == itm.party_id).FirstOrDefault();
                            // The bill's credit period is stored as 0 when it equals the party's
                            // own positive credit period, and kept otherwise. For example, party
                            // 30 and bill 30 store 0, party 30 and bill 45 store 45, and party 0
                            // with no bill period stores 0.
                            int? cPeriod = 0;
                            if (hd.credit_period > 0)
                            {
                                if (hd.credit_period == itm.credit_period)
                                {
                                    cPeriod = 0;
                                }
                                else
                                {
                                    cPeriod = itm.credit_period ?? 0;
                                }
                            }
                            else
                            {
                                cPeriod = itm.credit_period ?? 0;
                            }

                            // First row: the bill's full original amount, tagged 'OB', with no
                            // voucher number or date.
                            conn1.Execute(@"insert into  Invoice_payment  (party_id, bill_no, bill_dt, bill_type, amount, interest_paid, credit_period,vra_type, modifiedBy) VALUES (" +
                                         "@party_id,@bill_no,date(@bill_dt),@bill_type,@amount,0,@credit_period,'OB',@modifiedBy)",
                                         new
                                         {
                                             party_id = itm.party_id,
                                             bill_no = itm.bill_no,
                                             bill_dt = itm.bill_dt.ConvertToDbStringDateOnly(),
                                             bill_type = itm.bill_type,
                                             amount = itm.amount,
                                             credit_period = cPeriod,
                                             modifiedBy = Utility.Instance.Identity.Id
                                         });

                            // A partly paid bill also gets a payment row for the paid part, dated
                            // on the bill date, so the two rows net to the balance. For example,
                            // amount 1000 and balance 400 give rows of 1000 and 600.
                            if ((itm.amount - itm.balance) > 0)
                            {
                                conn1.Execute(@"insert into  Invoice_payment  (party_id, bill_no, bill_dt, bill_type, amount, interest_paid, credit_period,vra_no, vra_date, vra_type, modifiedBy) VALUES (" +
                                            "@party_id,@bill_no,date(@bill_dt),@bill_type,@amount,0,@credit_period,'OB',date(@bill_dt),'OB',@modifiedBy)",
                                            new
                                            {
                                                party_id = itm.party_id,
                                                bill_no = itm.bill_no,
                                                bill_dt = itm.bill_dt.ConvertToDbStringDateOnly(),
                                                bill_type = itm.bill_type,
                                                amount = itm.amount - itm.balance,
                                                credit_period = cPeriod,
                                                modifiedBy = Utility.Instance.Identity.Id
                                            });

                            }
                        }
                    }
                    trans.Commit();
                }

                NewCompanyProgress(75);
                DBHelper.Instance.VACUUMdb();

                // Marks the company as the startup one in memory and adds the new file's path to
                // the main window. Owner.Owner must be the MainWindow.
                Utility.Instance.CompanySettings.IsStartupCompany = true;
                (Owner.Owner as MainWindow).Vm.AddCompany(DBHelper.Instance.SqliteDBPath);

                NewCompanyProgress(100);

                System.Windows.MessageBox.Show("New financial year successfully created" + Environment.NewLine + "Open Created file and login to new financial year", "Closing Application", 
                    System.Windows.MessageBoxButton.OK);

                // The application exits so the user opens the new file and logs in from scratch.
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                // Rethrowing after the message lets the caller still see the failure.
                System.Windows.MessageBox.Show(ex.Message, MessageResources.Warning, System.Windows.MessageBoxButton.OK);
                throw;
            }
        }

        /// <summary>
        /// Copies closing balances from the chosen previous-year file into the current file's
        /// opening balances and bill-wise opening entries. Reads and writes use the same DBHelper
        /// singleton, switching its path in between.
        /// </summary>
        private void UpdateFinancialYear()
        {
                // Answering No leaves the wizard on its last step with nothing changed.
                if (MessageBox.Show(MessageResources.Do_you_want_to_update_the_OB_with_previous_year_CB,
                            MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }

            // Holds the current file path so the connection can be pointed back at it after
            // the previous year has been read, or when reading it fails.
            var query = DBHelper.Instance.SqliteDBPath;
            try
            {
                UiServices.SetCulture("en-GB");
                lblWaitUpdatingFyear.Visibility = Visibility.Visible;
                UpdateCompanyProgress(0);

                // Closing first makes the next DbConnection open the selected file rather than the
                // current one.
                DBHelper.Instance.Close();

                DBHelper.Instance.SqliteDBPath = lblSelectedCompanyFileName.Text;
                SQLiteConnection conn = DBHelper.Instance.DbConnection;

                // The defaults and financial year are reloaded while the previous file is open,
                // before any of its data is read.
                Utility.Instance.LoadDefaults();
                Utility.Instance.UpdateFinancialYear();

                UpdateCompanyProgress(5.0);
                SQLiteConnection conn3 = DBHelper.Instance.DbConnection;
                var whereCls = "where Group_Id not in (5,6,42) ";

                // Reads heads outside groups 5, 6 and 42 and keeps the ones with a positive
                // closing balance, as the new-year path does.
                var var_mstHeadsColl = conn3.GetList<Heads>(whereCls).ToList();

                var obArr = new List<General_Ledger>();
                var taskIndex = Math.Round(Convert.ToDouble(var_mstHeadsColl.Count() / 5000), 1);
                var progIndex = 0.0;

                foreach (var itm in var_mstHeadsColl)
                {
                    progIndex = progIndex + taskIndex;
                    UpdateCompanyProgress(progIndex);
                    var rec = GalneVexFunc.getLedgerBalance(itm);

                    if (rec.balance > 0)
                    {
                        obArr.Add(rec);
                    }
                }

                UpdateCompanyProgress(50);
                // Collects the outstanding bills of the trade and sundry debtor and creditor heads
                // from the previous file, before switching away.
                var conn2 = DBHelper.Instance.DbConnection;
                whereCls = "where Group_Id in (" + Utility.Instance.TradeDebtor + ", " + Utility.Instance.TradeCreditor + ", " +
                                                 Utility.Instance.SundryDebtor + ", " + Utility.Instance.SundryCreditor + ") ";
                var mstHeadsColl = conn2.GetList<Heads>(whereCls).ToList();

                var invCol = new List<Invoice_BillWise_payment>();

                foreach (var itm in mstHeadsColl)
                {
                    var invCol1 = GalneVexFunc.getCustomerTranBalance(itm, @"'C','S'", " and ifnull(nil_balance,0)=0 ").ToList();
                    if (invCol1.Count > 0)
                    {
                        invCol.AddRange(invCol1.ToList());
                    }
                }

                // All reading is done, so the connection is closed and the current file is
                // reopened with its own defaults reloaded.
                DBHelper.Instance.Close();

                DBHelper.Instance.SqliteDBPath = query;
                Utility.Instance.LoadDefaults();
                Utility.Instance.UpdateFinancialYear();

                UpdateCompanyProgress(55);
                conn2 = null;
                conn2 = DBHelper.Instance.DbConnection;

                // Writes the collected balances into matching heads of the current file. There is
                // no prior reset, so a head missing from obArr keeps its current opening balance.
                if (obArr.Count > 0)
                {
                    taskIndex = Math.Round(Convert.ToDouble(obArr.Count()/4500), 1);
                    foreach (var itm in obArr)
                    {
                        // This loop sets the progress bar directly instead of going through
                        // UpdateCompanyProgress.
                        ProgressBarUpdate.Value = ProgressBarUpdate.Value + taskIndex;
                        conn2.Execute("update Heads set ob= @ob,obtype= @obtype where Id=@id",
                                      new { ob = itm.balance, obtype = itm.type, id = itm.Head_Id });
                    }
                }

                // Earlier opening-balance bill rows are removed so that running the update again
                // replaces them rather than doubling them.
                conn2.Execute("delete from Invoice_payment where vra_type='OB'");

                // Rebuilds the opening bill rows with the same credit-period rule and the same
                // one-or-two-row split as the new-year path. For example, a bill of 1000 with 400
                // outstanding gives a 1000 row and a 600 row.
                foreach (var itm in invCol)
                {
                    if (itm.balance > 0)
                    {
                        Heads hd = mstHeadsColl.Where(s => s.Id == itm.party_id).FirstOrDefault();
                        int? cPeriod = 0;
                        if (hd.credit_period > 0)
                        {
                            if (hd.credit_period == itm.credit_period)
                            {
                                cPeriod = 0;
                            }
                            else
                            {
                                cPeriod = itm.credit_period ?? 0;
                            }
                        }
                        else
                        {
                            cPeriod = itm.credit_period ?? 0;
                        }

                        conn2.Execute(@"insert into  Invoice_payment  (party_id, bill_no, bill_dt, bill_type, amount, interest_paid, credit_period,vra_type, modifiedBy) VALUES (" +
                                     "@party_id,@bill_no,date(@bill_dt),@bill_type,@amount,0,@credit_period,'OB',@modifiedBy)",
                                     new
                                     {
                                         party_id = itm.party_id,
                                         bill_no = itm.bill_no,
                                         bill_dt = itm.bill_dt.ConvertToDbStringDateOnly(),
                                         bill_type = itm.bill_type,
                                         amount = itm.amount,
                                         credit_period = cPeriod,
                                         modifiedBy = Utility.Instance.Identity.Id
                                     });

                        if ((itm.amount - itm.balance) > 0)
                        {
                            conn2.Execute(@"insert into  Invoice_payment  (party_id, bill_no, bill_dt, bill_type, amount, interest_paid, credit_period,vra_no, vra_date, vra_type, modifiedBy) VALUES (" +
                                        "@party_id,@bill_no,date(@bill_dt),@bill_type,@amount,0,@credit_period,'OB',date(@bill_dt),'OB',@modifiedBy)",
                                        new
                                        {
                                            party_id = itm.party_id,
                                            bill_no = itm.bill_no,
                                            bill_dt = itm.bill_dt.ConvertToDbStringDateOnly(),
                                            bill_type = itm.bill_type,
                                            amount = itm.amount - itm.balance,
                                            credit_period = cPeriod,
                                            modifiedBy = Utility.Instance.Identity.Id
                                        });

                        }
                    }
                }

                ProgressBarUpdate.Value = 100;

                System.Windows.MessageBox.Show("Financial year Opening Balance successfully Updated", "Message", System.Windows.MessageBoxButton.OK);
                // On success the wizard closes, while the application keeps running on the current
                // file.
                Close();
            }
            catch (Exception ex)
            {
                // If the failure happened while the previous file was open, the current file and
                // its defaults are restored before the error is shown and rethrown.
                if (DBHelper.Instance.SqliteDBPath != query)
                {
                    DBHelper.Instance.Close();
                    DBHelper.Instance.SqliteDBPath = query;
                    Utility.Instance.LoadDefaults();
                    Utility.Instance.UpdateFinancialYear();
                }
                System.Windows.MessageBox.Show(ex.Message, MessageResources.Warning, System.Windows.MessageBoxButton.OK);
                throw;
            }
        }

        /// <summary>
        /// Posts the value to the new-year progress bar's dispatcher with BeginInvoke, so the call
        /// returns without waiting for the bar to update.
        /// </summary>
        private void NewCompanyProgress(double i)
        {
            var delegateValue = new Action( () => SetProgressNewCompany(i));
            ProgressBarNew.Dispatcher.BeginInvoke(delegateValue);
        }

        /// <summary>
        /// Does the same as NewCompanyProgress for the update-mode progress bar.
        /// </summary>
        private void UpdateCompanyProgress(double i)
        {
            var delegateValue = new Action(() => SetProgressUpdateCompany(i));
            ProgressBarUpdate.Dispatcher.BeginInvoke(delegateValue);
        }

        /// <summary>
        /// Runs on the dispatcher thread as the queued action from NewCompanyProgress.
        /// </summary>
        private void SetProgressNewCompany(double i)
        {
            ProgressBarNew.Value = i;
        }

        /// <summary>
        /// Runs on the dispatcher thread as the queued action from UpdateCompanyProgress.
        /// </summary>
        private void SetProgressUpdateCompany(double i)
        {
            ProgressBarUpdate.Value = i;
        }


    }

    
}
