/*
 * Drives the sales view model as the SalesEntry screen would, on a new company per test. The tests
 * cover cash sales, returns paid back by card, coupons, brokers, editing a bill, searching bills
 * and batch stock. OnScreen runs each test body as a task on a queued scheduler. The background
 * loads the screen starts are held in its queue and run on the test thread. OpenSales opens the
 * screen, NewItem and AddLine build items and bill lines, and SaveBill commits the bill through
 * the view model's private BuildSql script. The checks then read stock, bill headers, cash book
 * rows and payment rows from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class SalesViewModelTests : CompanyFileTest
    {
        /// <summary>
        /// The sales screen loads its customers in background tasks (new Task(...).Start(), which
        /// takes TaskScheduler.Current). A test body run through OnScreen queues them and runs
        /// them on the test thread once the screen's own calls are done, so no two threads share
        /// the company connection.
        /// </summary>
        private sealed class QueuedTasks : TaskScheduler
        {
            /// <summary>
            /// Tasks are run in the order they were started.
            /// </summary>
            private readonly Queue<Task> queue = new Queue<Task>();
            protected override void QueueTask(Task task) => queue.Enqueue(task);
            /// <summary>
            /// Never runs a task inline, so each task waits in the queue until RunAll.
            /// </summary>
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;
            protected override IEnumerable<Task> GetScheduledTasks() => queue;
            /// <summary>
            /// Count is checked on each turn, so tasks started by a task being run are also drained
            /// before RunAll returns.
            /// </summary>
            public void RunAll() { while (queue.Count > 0) TryExecuteTask(queue.Dequeue()); }
        }

        private readonly QueuedTasks tasks = new QueuedTasks();

        private void OnScreen(Action body)
        {
            // The body is only queued here; RunAll runs it, then runs any tasks it started after
            // it returns.
            var test = Task.Factory.StartNew(body, CancellationToken.None, TaskCreationOptions.None, tasks);
            tasks.RunAll();
            // GetResult rethrows the body's own exception, not an AggregateException, so a failed
            // assertion is reported as itself.
            test.GetAwaiter().GetResult();
        }

        /// <summary>
        /// SalesEntry's Loaded handler, then the access rights it reads. Of its background loads
        /// the customers run; the quick-link bar's names System.Windows.Forms and stops here, so
        /// BrokerColl stays unset.
        /// </summary>
        private SalesViewModel OpenSales()
        {
            var vm = new SalesViewModel();
            vm.SalesType = "S";
            vm.LoadRefreshInfo(true, true);
            vm.onLoad();
            vm.BuildReportLayout();
            // Runs the customer loads that onLoad queued, so CustomerColl is filled before a test
            // picks a customer.
            tasks.RunAll();
            // The rights are read for the admin signed in by the base class.
            vm.accessRightContributor = Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor);
            vm.accessRightAddNew = Utility.Instance.GrantAccess(Utility.AccessRights.SalesAddNewUser);
            return vm;
        }

        private static Items NewItem(string name, decimal rate, decimal stock)
        {
            var vm = new ItemDetailsViewModel();
            vm.onLoad();
            vm.SelectedItem.name = name;
            // The first rate row prepared by onLoad holds the selling rate.
            vm.SelectedItem.item_rates[0].rate = rate;
            // Opening stock: NewItem("Soap", 20, 5) gives 5 units, which a sale of 2 lowers to 3.
            vm.SelectedItem.qty = stock;
            vm.Save(1);
            // The item is read back through Utility, so its Id and rate rows are the stored ones.
            return Utility.Instance.getItem(vm.SelectedItem.Id);
        }

        /// <summary>
        /// A line as SalesEntry.addItem makes it (a quantity item, or the batch picked in
        /// ItemStockValidate), then the qty typed.
        /// </summary>
        private static Sales_Ledger AddLine(SalesViewModel vm, Items item, decimal qty, Sales_Ledger batch = null)
        {
            // A sale limits the line to the item's current stock, and a return ("C") has no limit.
            // The price list is the header's, or 1 if the header has none.
            var line = new Sales_Ledger { Item_Id = item.Id, item_name = item.name, qty = qty, IsNewEntry = true, type = vm.SalesType, uom = item.unit, stock_type = 1, item = item,
                stock_qty = vm.SalesType == "S" ? GalneVexFunc.getStockByQty(item) : int.MaxValue, price_Id = vm.SelectedSalesHeader.price_Id.GetValueOrDefault(1) };
            // Fills the rate and tax from the item's rate row for the line's price list; a batch
            // picked below then replaces the rate.
            vm.RefreshSellingRate(line, item);
            if (batch != null)
            {
                line.stock_qty = batch.stock_qty; line.batch_no = batch.batch_no; line.batch_dt = batch.batch_dt; line.uom = batch.uom;
                // The rate is the batch's selling rate, or 0 if it has none.
                line.mrp = batch.mrp; line.rate = batch.selling_rate.GetValueOrDefault(0); line.stock_type = 2;
            }
            vm.SalesInvoice.Add(line);
            // The line amount is worked out before the bill totals, which are built from the
            // lines.
            vm.CalculateItemAmount(line);
            vm.CalcualteTotalAmount();
            return line;
        }

        /// <summary>
        /// SaveSalesTransaction: recalculate, then what Save(1) commits: the script BuildSql makes.
        /// Save then prints the bill (PrintBill names WPF types, so a test cannot call Save).
        /// </summary>
        private static Sales_header SaveBill(SalesViewModel vm)
        {
            foreach (var line in vm.SalesInvoice)
                vm.CalculateItemAmount(line);
            vm.CalcualteTotalAmount();
            // BuildSql is private, so it is reached by reflection. It is handed a new
            // StringBuilder, and the ToString of its result is the SQL script.
            var buildSql = typeof(SalesViewModel).GetMethod("BuildSql", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Runs the whole script in one call; its scalar result is not used.
            DBHelper.Instance.DbConnection.ExecuteScalar<long>(buildSql.Invoke(vm, new object[] { new System.Text.StringBuilder() }).ToString());
            // Single fails unless the script wrote exactly one header with this bill number and
            // type.
            return DBHelper.Instance.DbConnection.GetList<Sales_header>(new { bill_no = vm.SelectedSalesHeader.bill_no, type = vm.SelectedSalesHeader.type }).Single();
        }

        [Fact]
        public void CashSaleLowersTheStockAndIsSavedAsTheNextBill() => OnScreen(() =>
        {
            var soap = NewItem("Soap", 20, 5);
            var vm = OpenSales();
            AddLine(vm, soap, 2);

            var bill = SaveBill(vm);

            // 5 in stock less 2 sold leaves 3.
            Assert.Equal(3, GalneVexFunc.getStockByQty(soap));
            Assert.Equal(1, bill.bill_no);
            // Head_Id 1 is the customer a new bill starts on, as no customer was chosen.
            Assert.Equal(1, bill.Head_Id);
            // 2 units at 20 are paid as 40 cash.
            Assert.Equal(40, bill.cash_amt);
            // The sales bill counter in defaults has moved on to 1.
            Assert.Equal(1, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select salesbill_no from defaults"));
        });

        [Fact]
        public void RateWithNoTaxChosenIsPricedWithoutTax() => OnScreen(() =>
        {
            var soap = NewItem("Soap", 20, 5);
            // Clears the tax on the item in memory before the line is built from it.
            soap.item_rates[0].tax_Id = null;
            var vm = OpenSales();

            var line = AddLine(vm, soap, 1);

            Assert.Equal(20, line.rate);
            // With no tax, the rate stays 20 and the tax percent is 0.
            Assert.Equal(0, line.vat_per);
        });

        [Fact]
        public void SwitchingTheBillTypeStartsTheNewBillOnTheFirstCustomer() => OnScreen(() =>
        {
            var ravi = AddParty("Ravi");
            var vm = OpenSales();
            vm.SelectedCustomer = vm.CustomerColl.Single(s => s.Id == ravi.Id);

            vm.SalesType = "C";
            // Refresh starts a new bill of the new type. The check below shows that the customer
            // resets to Id 1 even though Ravi was picked.
            vm.Refresh();

            Assert.Equal(1, vm.SelectedCustomer.Id);
            Assert.Equal(1, vm.SelectedSalesHeader.Head_Id);
            Assert.Equal("C", vm.SelectedSalesHeader.type);
        });

        [Fact]
        public void BrokerTiedToTheCustomerIsPickedOnHisBill() => OnScreen(() =>
        {
            var ravi = AddParty("Ravi");
            var anu = AddParty("Anu");
            var brokers = new BrokerageViewModel();
            brokers.onLoad();
            brokers.SelectedItem = new Brokerage { Type_Id = 1, name = "Amar", Head_Id = anu.Id, value = 2 };
            brokers.SaveBroker(1);
            brokers.SelectedItem = new Brokerage { Type_Id = 1, name = "Kumar", Head_Id = ravi.Id, value = 2 };
            brokers.SaveBroker(1);
            var vm = OpenSales();
            // OpenSales leaves BrokerColl unset, so it is loaded here.
            vm.RefreshBrokerage(); // as SalesDetails does with brokerage enabled

            vm.SelectedCustomer = vm.CustomerColl.Single(s => s.Id == ravi.Id);
            // Runs the tasks that changing the customer queued, before the broker is checked.
            tasks.RunAll();

            // brokers.SelectedItem is Kumar, the last broker saved, who is tied to Ravi, not Amar,
            // who is tied to Anu.
            Assert.Equal(brokers.SelectedItem.Id, vm.SelectedSalesHeader.brokerage_Id);
        });

        [Fact]
        public void ReturnPaidBackByCardRaisesTheStockAndCreditsTheCardHead() => OnScreen(() =>
        {
            var soap = NewItem("Soap", 20, 5);
            var ravi = AddParty("Ravi");
            var vm = OpenSales();
            vm.SalesType = "C";
            vm.Refresh();
            vm.SelectedCustomer = vm.CustomerColl.Single(s => s.Id == ravi.Id);
            AddLine(vm, soap, 1);
            vm.SelectCreditCardAccount();

            var bill = SaveBill(vm);

            // The return of 1 unit raises the stock from 5 to 6.
            Assert.Equal(6, GalneVexFunc.getStockByQty(soap));
            Assert.Equal(20, bill.creditcard_amt);
            // The card refund is the only cash book row of type "C".
            var card = Assert.Single(DBHelper.Instance.DbConnection.GetList<cashbook>(new { vratype = "C" }));
            Assert.Equal(8, card.Head_Id);
            Assert.Equal(20, card.credit);
            Assert.Equal("SR. Bill No 1, CC Pay,Party: Ravi", card.particular);
            // Returns are numbered by their own counter, which has moved on to 1.
            Assert.Equal(1, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select creditbill_no from defaults"));
        });

        [Fact]
        public void PercentCouponOnTwoUnitsIsStoredAsADiscountPerUnit() => OnScreen(() =>
        {
            var coupons = new DiscountViewModel();
            coupons.onLoad();
            // From the checks below: two units at 50 make 100, and ten percent of that is 10,
            // under the cap of 50. The net is 90, and the discount is stored on the one line as 5
            // per unit.
            coupons.SelectedItem = new Discount_Coupon { name = "Ten", code = "TEN", discount_type = 2, discount = 0.10m, discount_type_on = 1, upto_max_discount = 50, coupon_can_be_used = -1, coupon_can_be_used_by_user = -1, claim_Count = 0 };
            coupons.Save(1);
            var tea = NewItem("Tea", 50, 5);
            var vm = OpenSales();
            AddLine(vm, tea, 2);

            Assert.True(vm.ApplayCoupon("TEN", out _));
            var bill = SaveBill(vm);

            Assert.Equal(90, bill.net_amount);
            Assert.Equal(5, DBHelper.Instance.DbConnection.GetList<Sales_invoice>(new { bill_no = 1 }).Single().discount);
            // Saving the bill raises the coupon's claim count from 0 to 1.
            Assert.Equal(1, DBHelper.Instance.DbConnection.Get<Discount_Coupon>(coupons.SelectedItem.Id).claim_Count);
        });

        [Fact]
        public void FlatCouponOnANewLineTakesItsAmountOff() => OnScreen(() =>
        {
            var coupons = new DiscountViewModel();
            coupons.onLoad();
            // Discount type 1 takes a fixed 10 off.
            coupons.SelectedItem = new Discount_Coupon { name = "Ten off", code = "TENOFF", discount_type = 1, discount = 10, discount_type_on = 1, coupon_can_be_used = -1, coupon_can_be_used_by_user = -1, claim_Count = 0 };
            coupons.Save(1);
            var tea = NewItem("Tea", 50, 5);
            var vm = OpenSales();
            var line = AddLine(vm, tea, 2);

            Assert.True(vm.ApplayCoupon("TENOFF", out _));

            // The 10 off two units is 5 per unit on the line; the net, 100 less 10, is 90 even
            // before saving.
            Assert.Equal(5, line.discount);
            Assert.Equal(90, vm.SelectedSalesHeader.net_amount);
        });

        [Fact]
        public void EditingACreditSaleKeepsTheReceiptAgainstIt() => OnScreen(() =>
        {
            var tea = NewItem("Tea", 50, 5);
            var ravi = AddParty("Ravi", billwise: true);
            var vm = OpenSales();
            vm.SelectedCustomer = vm.CustomerColl.Single(s => s.Id == ravi.Id);
            AddLine(vm, tea, 2);
            var bill = SaveBill(vm);
            // A receipt of 30 against sale bill 1 for Ravi is inserted straight into the table;
            // the bill itself is 2 × 50 = 100.
            DBHelper.Instance.DbConnection.Execute("insert into Invoice_payment (party_id, bill_no, bill_dt, bill_type, vra_no, vra_date, vra_type, amount) values (@party, 1, date(@dt), 'S', '1', date(@dt), 'R', 30)", new { party = ravi.Id, dt = bill.bill_dt.ConvertToDbStringDateOnly() });

            vm = OpenSales();
            // Loads bill 1 into a freshly opened screen, then saves it again unchanged.
            vm.FindSale(bill.bill_no, bill.bill_dt, "S");
            SaveBill(vm);

            // A null vra_no reads as '', so the bill's own row sorts before receipt "1".
            var rows = DBHelper.Instance.DbConnection.Query<(string vra_no, decimal amount)>("select ifnull(vra_no,''), amount from Invoice_payment order by vra_no").ToList();
            // After the edit, the bill's row of 100 is there and the receipt of 30 is kept beside
            // it.
            Assert.Equal(new[] { ("", 100m), ("1", 30m) }, rows);
        });

        [Fact]
        public void TransactionSearchByDateAndCustomerShowsNameAndNetAmount()
        {
            var ravi = AddParty("Ravi");
            var anu = AddParty("Anu");
            DBHelper.Instance.DbConnection.Insert(new Sales_header { bill_no = 1, bill_dt = DateTime.Today, Head_Id = ravi.Id, type = "S", net_amount = 250 });
            DBHelper.Instance.DbConnection.Insert(new Sales_header { bill_no = 2, bill_dt = DateTime.Today, Head_Id = anu.Id, type = "S", net_amount = 90 });
            // Inline runs the loads the constructor starts on the test thread; the customers are
            // given directly, as onLoad is not called.
            var vm = Inline(() => new SalesViewModel { SalesType = "S", CustomerColl = new List<Heads> { ravi, anu } });

            // The filter SalesTransaction builds with By Date and By Customer checked.
            string today = DateTime.Today.ConvertToDbStringDateOnly();
            string filter = string.Format(" date(bill_dt)>=date('{0}') and date(bill_dt)<=date('{1}') ", today, today)
                + " and " + string.Format(" Head_Id={0} ", ravi.Id);

            // The customer condition leaves out Anu's bill of 90, even though it has the same
            // date.
            var bill = Assert.Single(vm.SearchInvoice(filter, "50", false));
            Assert.Equal("Ravi", bill.Sales_Address.Name);
            Assert.Equal(250, bill.net_amount);
        }

        [Fact]
        public void BatchSoldOutIsClosedAndBatchOversoldStaysOpenBelowZero() => OnScreen(() =>
        {
            // Items of a group with stock_type 2 are stocked by batch.
            var group = new Item_groups { group_name = "Medicine", stock_type = 2 };
            DBHelper.Instance.DbConnection.Insert(group);
            var items = new ItemDetailsViewModel();
            items.onLoad();
            items.SelectedItem.name = "Syrup";
            items.SelectedItem.group_Id = group.Id;
            items.BatchWiseStock.Add(new Purchase_invoice { batch_no = "B1", qty = 3, mrp = 40 });
            items.BatchWiseStock.Add(new Purchase_invoice { batch_no = "B2", qty = 2, mrp = 40 });
            items.Save(1);
            var syrup = Utility.Instance.getItem(items.SelectedItem.Id);
            var vm = OpenSales();
            // Lists the open batches (nil_stock 0) and takes the lines already on the bill into
            // account.
            var batches = GalneVexFunc.getStockByBatch(syrup, vm.SalesInvoice.ToList(), " and ifnull(nil_stock,0)=0 ", "", "");
            AddLine(vm, syrup, 3, batches.Single(s => s.batch_no == "B1"));
            // B1 has 3 units and is sold out by the first line; B2 has only 2, so selling 3
            // oversells it by 1.
            AddLine(vm, syrup, 3, batches.Single(s => s.batch_no == "B2"));

            SaveBill(vm);

            // B1, sold out, is closed (nil_stock 1), and B2, now below zero, stays open.
            Assert.Equal(new long[] { 1, 0 }, DBHelper.Instance.DbConnection.Query<long>("select ifnull(nil_stock,0) from Purchase_invoice order by batch_no"));
            // 5 units bought less 6 sold leaves -1.
            Assert.Equal(-1, GalneVexFunc.getStockByQty(syrup));
        });
    }
}
