/*
 * Gives each test class built on it a new company database and a signed-in admin, set up in the
 * constructor and removed in Dispose. The constructor copies a template database into a new temp
 * folder and points the process-wide DBHelper singleton at it. It then writes the company details,
 * loads the financial year and defaults into Utility, and signs in. Because DBHelper and Utility
 * are shared by the whole process, the assembly attribute turns off parallel test runs, so tests
 * run one at a time against their own files. The static helpers insert items, purchases, sales and
 * parties straight through the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using ModelBase.Bases;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InventoryPlus.Tests
{
    /// <summary>
    /// Each test gets a company made as MainWindow.CreateCompany makes one, in a temp folder, and
    /// is signed in as admin the way LoginWindow signs in.
    /// </summary>
    public abstract class CompanyFileTest : IDisposable
    {
        protected readonly string Folder;
        protected readonly string CompanyPath;
        protected readonly DateTime FinancialYearStart;

        protected CompanyFileTest()
        {
            // The GUID in "N" format is 32 hex digits with no dashes, so every test instance gets
            // a folder of its own under one common parent.
            Folder = Path.Combine(Path.GetTempPath(), "InventoryPlusTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            CompanyPath = Path.Combine(Folder, "Test.ims");
            // The company starts as a copy of the template database shipped beside the test
            // assembly in its data folder. The new folder is empty, so File.Copy cannot find a
            // file already there.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "InventoryPlus.ini"), CompanyPath);
            // The financial year starts on April 1. A run in March takes April 1 of the previous
            // year, and a run in April or later takes April 1 of the current year.
            FinancialYearStart = new DateTime(DateTime.Now.Month >= 4 ? DateTime.Now.Year : DateTime.Now.Year - 1, 4, 1);

            // Closes any connection left from an earlier test before the path changes, so the
            // calls below use the new file.
            DBHelper.Instance.Close();
            DBHelper.Instance.SqliteDBPath = CompanyPath;
            // The version stored with the company is that of the assembly holding DBHelper.
            new MainViewModel().UpdateNewCompanyDetails("Test", FinancialYearStart, typeof(DBHelper).Assembly.GetName().Version.ToString());
            // Runs after the details are written, on the connection now pointed at this company,
            // so the shared Utility state is read from this file.
            Utility.Instance.UpdateFinancialYear();
            Utility.Instance.LoadDefaults();
            SignIn("admin", "1");
        }

        protected static Users SignIn(string userName, string password)
        {
            // A new principal is installed before authenticating; its identity is filled in below
            // from the user that signed in.
            Thread.CurrentPrincipal = new CustomPrincipal();
            var service = new AuthenticationService();
            service.ResetUsers();
            var user = service.AuthenticateUser(userName, password);
            ((CustomPrincipal)Thread.CurrentPrincipal).Identity = new CustomIdentity(user.Id, user.Username, user.Email, user.LocalCulture, DateTime.Now, user.Roles);
            return user;
        }

        /// <summary>An item of group 1 (or the one given), with a purchase of the stock given.</summary>
        protected static Items AddItem(string name, long groupId = 1, decimal stock = 0)
        {
            var item = new Items { name = name, group_Id = groupId, unit = 1, item_rates = new List<Item_rates>(), item_uom = new List<Item_uom>() };
            DBHelper.Instance.DbConnection.Insert(item);
            // Stock comes only from a type "P" purchase row, so a stock of zero or less adds no
            // row.
            if (stock > 0)
                AddPurchase(item.Id, "P", stock);
            // Setting the shared item list to null drops what Utility held, so a later read cannot
            // miss the new item.
            Utility.Instance.ItemsColl = null;
            return item;
        }

        protected static void AddPurchase(long itemId, string type, decimal qty, string batch = "B1", DateTime? expires = null, decimal vatPer = 0, decimal vatAmt = 0)
        {
            // Every purchase is bill P1 dated today, with MRP 20, rate and landed cost 15, and
            // unit 1; only the batch, expiry and tax vary.
            DBHelper.Instance.DbConnection.Insert(new Purchase_invoice { Item_Id = itemId, bill_no = "P1", bill_dt = DateTime.Today, type = type, qty = qty, mrp = 20, rate = 15, lc = 15, batch_no = batch, uom = 1, expire_dt = expires, vat_per = vatPer, vat_amt = vatAmt });
        }

        /// <summary>A one-line sale (or return, type "C") of batch B1 and its header.</summary>
        protected static void AddSale(long itemId, long billNo, decimal qty, decimal netAmount, string type = "S", long? broker = null, decimal? brokerage = null, long? user = null, decimal vatPer = 0, decimal vatAmt = 0)
        {
            var conn = DBHelper.Instance.DbConnection;
            conn.Insert(new Sales_header { bill_no = billNo, bill_dt = DateTime.Today, Head_Id = 1, type = type, net_amount = netAmount, brokerage_Id = broker, brokerage_amt = brokerage, createdBy = user });
            // The rate is netAmount / qty, so the line adds back up to the header, e.g. 2 units
            // for 40 give rate 20; a qty of 0 throws DivideByZeroException.
            conn.Insert(new Sales_invoice { Item_Id = itemId, bill_no = billNo, bill_dt = DateTime.Today, type = type, qty = qty, mrp = 20, rate = netAmount / qty, discount = 0, batch_no = "B1", uom = 1, vat_per = vatPer, vat_amt = vatAmt });
        }

        /// <summary>A customer, or a supplier, with no opening balance unless one is given.</summary>
        protected static Heads AddParty(string name, bool supplier = false, bool billwise = false, decimal ob = 0)
        {
            // Customers go under TradeDebtor with a debit opening type, and suppliers go under
            // TradeCreditor with a credit one.
            var party = new Heads { head = name, name = name, Group_Id = supplier ? Utility.Instance.TradeCreditor : Utility.Instance.TradeDebtor, ob = ob, obtype = supplier ? "CR" : "DB", Balance_bybill = billwise };
            DBHelper.Instance.DbConnection.Insert(party);
            return party;
        }

        /// <summary>
        /// Makes a view model whose loading starts on a task with that task run on the test's
        /// thread, so that it does not share the company connection with the test.
        /// </summary>
        protected static T Inline<T>(Func<T> create)
        {
            // Inside create, TaskScheduler.Current is this scheduler, so any Task the view model
            // starts is queued to it and run at once. The load is therefore finished before the
            // constructor returns, and Result never blocks.
            return Task.Factory.StartNew(create, CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Result;
        }

        private sealed class InlineScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) { TryExecuteTask(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
            /// <summary>
            /// Tasks are never held here, so no task is ever waiting to be listed.
            /// </summary>
            protected override IEnumerable<Task> GetScheduledTasks() { return Enumerable.Empty<Task>(); }
        }

        /// <summary>
        /// The connection is closed and the SQLite pools are cleared before the folder is deleted.
        /// A pooled handle still holding the company file open would make Directory.Delete fail.
        /// </summary>
        public void Dispose()
        {
            DBHelper.Instance.Close();
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}
