/*
 * Checks the row collections that report screens bind to, filled by GeneralLedgerViewModel,
 * ReportsViewModel and StockbookViewModel. Each test inserts just enough rows through the
 * CompanyFileTest helpers or raw SQL. It then calls the report method with the arguments a screen
 * would pass, often literal SQL fragments or strings with {0} marks that the method fills in. The
 * asserted totals are traced by hand from the inserted amounts. Periods mostly run from
 * Utility.Instance.FyearStart to today, so rows dated today fall inside them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>
    /// The rows each report screen shows, computed by the view model methods the screens call.
    /// </summary>
    public class ReportTests : CompanyFileTest
    {
        [Fact]
        public void BrokerageSummaryChargesItsRateOnBillsWithoutStoredBrokerage()
        {
            var item = AddItem("Rice");
            // A broker charging a percentage, 2.
            var broker = new Brokerage { name = "Anil", Type_Id = (int)Utility.BrokerageType.percentage, value = 2 };
            DBHelper.Instance.DbConnection.Insert(broker);
            AddSale(item.Id, 1, 1, 405, broker: broker.Id);
            // Bill 1 has no stored brokerage, so 2% of 405 = 8.1 is charged. Bill 2 keeps its
            // stored 15.5. One summary row then totals 8.1 + 15.5 = 23.6.
            AddSale(item.Id, 2, 1, 500, broker: broker.Id, brokerage: 15.5m);
            var vm = new GeneralLedgerViewModel();

            // The two flags ask for the summary; the detailed test passes them the other way
            // round.
            vm.GetAllBrokerageReports(Utility.Instance.FyearStart, DateTime.Today, " sh.type = 'S'", false, true);

            var row = Assert.Single(vm.BrokerageRepoColl);
            Assert.Equal("Anil", row.name);
            Assert.Equal(23.6m, row.TotalAmount);
        }

        [Fact]
        public void DetailedPartyWiseBrokerageListsOnlyTheChosenBrokersBills()
        {
            var item = AddItem("Rice");
            var anil = new Brokerage { name = "Anil", Type_Id = (int)Utility.BrokerageType.amount, value = 10 };
            var bina = new Brokerage { name = "Bina", Type_Id = (int)Utility.BrokerageType.amount, value = 10 };
            DBHelper.Instance.DbConnection.Insert(anil);
            DBHelper.Instance.DbConnection.Insert(bina);
            AddSale(item.Id, 1, 1, 100, broker: anil.Id);
            AddSale(item.Id, 2, 1, 100, broker: bina.Id);
            AddSale(item.Id, 3, 1, 100.5m, broker: bina.Id);
            var vm = new GeneralLedgerViewModel();
            // Choosing Bina limits the rows to her bills, 2 and 3, and leaves Anil's bill 1 out.
            vm.SelectedBrokerage = vm.BrokerColl.Single(s => s.name == "Bina");

            vm.GetAllBrokerageReports(Utility.Instance.FyearStart, DateTime.Today, " sh.type = 'S'", true, false);

            Assert.Equal(new long[] { 2, 3 }, vm.BrokerageRepoColl.Select(s => s.bill_no));
            Assert.Equal(new decimal?[] { 100, 100.5m }, vm.BrokerageRepoColl.Select(s => s.net_amount));
            Assert.Equal(10, vm.BrokerageRepoColl[0].TotalAmount);
            // The type column shows the localized Sales label, not the stored code S.
            Assert.Equal(LabelResources.Sales, vm.BrokerageRepoColl[0].type);
        }

        [Fact]
        public void DueBillsShowWhatIsLeftAfterAReceipt()
        {
            var customer = AddParty("Ravi");
            // Bill 1 has two payment rows: one with an empty vra_no for 100, and one under vra_no
            // 4 for 30. The bill therefore shows paid 30 and balance 70.
            DBHelper.Instance.DbConnection.Execute("insert into Invoice_payment (party_id, bill_no, bill_dt, bill_type, vra_no, amount) values (@party, 1, @day, 'S', '', 100), (@party, 1, @day, 'S', '4', 30)",
                new { party = customer.Id, day = DateTime.Today.ToString("yyyy-MM-dd") });
            var vm = new GeneralLedgerViewModel();

            // The bill types come as a quoted SQL list, and the last argument is a SQL fragment
            // passed as the screen passes it.
            vm.GetAllBillBalance(Utility.Instance.FyearStart, DateTime.Today, new List<Heads> { customer }, "'S','C'", " and ifnull(nil_balance,0)=0 ");

            var bill = Assert.Single(vm.BillWise_PaymentColl);
            Assert.Equal(LabelResources.Sales, bill.bill_type);
            Assert.Equal("Ravi", bill.party_name);
            Assert.Equal(70, bill.balance);
            Assert.Equal(30, bill.paid);
        }

        [Fact]
        public void TaxReportAddsTheLinesOfABillUnderItsBillType()
        {
            var item = AddItem("Rice");
            // The header's net_amount is 157.5, yet the Purchase row asserted below shows 150.
            DBHelper.Instance.DbConnection.Execute("insert into Purchase_header (bill_no, bill_dt, Head_Id, type, net_amount) values ('P1', @day, 1, 'P', 157.5)", new { day = DateTime.Today });
            AddPurchase(item.Id, "P", 10, vatPer: 12.5m, vatAmt: 7.5m);
            AddSale(item.Id, 1, 2, 40, vatPer: 5, vatAmt: 2);
            // A second line on the sale: the report adds the lines of a bill.
            DBHelper.Instance.DbConnection.Execute("insert into Sales_invoice (Item_Id, bill_no, bill_dt, type, qty, rate, vat_per, vat_amt) select Item_Id, bill_no, bill_dt, type, qty, rate, vat_per, vat_amt from Sales_invoice");
            var vm = new GeneralLedgerViewModel();
            // A language with a decimal comma: the rates still read as 5 and 12.5.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                vm.GetAllVatDetails(Utility.Instance.FyearStart, DateTime.Today);
            }
            finally
            {
                // The old culture is restored in finally, so a failing report cannot leave de-DE
                // in place for later tests.
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Equal(150, vm.VarReportColl.Single(s => s.type == LabelResources.Purchase).amount);
            // The sale's two identical lines carry 2 VAT each and add up to 4 under Sales.
            Assert.Equal(4, vm.VarReportColl.Single(s => s.type == LabelResources.Sales).vat_amt);
        }

        [Fact]
        public void SalesByCashierFindsTheBillsOfOneUser()
        {
            var item = AddItem("Rice");
            var admin = Utility.Instance.Identity.Id;
            AddSale(item.Id, 1, 1, 100, user: admin);
            AddSale(item.Id, 2, 1, 100, user: admin + 1);
            var vm = new ReportsViewModel();

            // The filter is a raw SQL fragment on createdBy, so bill 2, made by admin + 1, is left
            // out.
            var bills = vm.SearchInvoiceByCashiers(" createdBy=" + admin + " ");

            var bill = Assert.Single(bills);
            Assert.Equal(1, bill.bill_no);
            // The bill comes back with its creator filled in, and UsersColl lists that user.
            Assert.Equal("admin", bill.CreatedUser.Username);
            Assert.Contains(vm.UsersColl, s => s.Id == admin);
        }

        [Fact]
        public void BatchWiseStockSummaryAddsTheBatchesOfOnePrice()
        {
            // Milk sits in a group with stock_type 2, while Rice uses the default group.
            var group = new Item_groups { group_name = "Dairy", under = 1, stock_type = 2 };
            DBHelper.Instance.DbConnection.Insert(group);
            var item = AddItem("Milk", group.Id);
            AddPurchase(item.Id, "P", 10, "M1");
            AddPurchase(item.Id, "P", 5, "M2");
            AddPurchase(item.Id, "P", 3, "M3");
            var rice = AddItem("Rice", stock: 10);
            AddPurchase(rice.Id, "P", 20, "R2");
            // M3 and R2 get mrp 25. Milk's M1 and M2 then share a price and add to 10 + 5 = 15,
            // and M3 stands alone at 3. Rice's opening 10 and its 20 still form one row of 30.
            DBHelper.Instance.DbConnection.Execute("update Purchase_invoice set mrp = 25 where batch_no in ('M3', 'R2')");
            var vm = Inline(() => new StockbookViewModel());
            vm.StockSummaryColl = new List<DataSet.Sales_Ledger>();

            vm.GetStockSummaryReportAllItems(vm.ItemsColl.ToList(), false);

            Assert.Equal(new decimal[] { 15, 3 }, vm.StockSummaryColl.Where(s => s.item_name == "Milk").OrderBy(s => s.mrp).Select(s => s.qty));
            Assert.Equal(30, vm.StockSummaryColl.Single(s => s.item_name == "Rice").qty);
        }

        [Fact]
        public void StockSummaryShowsTheItemsSellingRate()
        {
            var item = AddItem("Rice", stock: 10);
            DBHelper.Instance.DbConnection.Insert(new Item_rates { item_Id = item.Id, price_Id = 1, rate = 50 });
            var vm = Inline(() => new StockbookViewModel());
            vm.StockSummaryColl = new List<DataSet.Sales_Ledger>();

            vm.GetStockSummaryReport(vm.ItemsColl.Single(), false);
            vm.GetStockSummaryReportAllItems(vm.ItemsColl.ToList(), false);

            // The single-item and all-items methods each add a row to the same collection, both
            // with selling rate 50 from price 1.
            Assert.Equal(new decimal?[] { 50, 50 }, vm.StockSummaryColl.Select(s => s.selling_rate));
        }

        [Fact]
        public void ExpiredItemsShowTheStockLeftInTheExpiringBatch()
        {
            var item = AddItem("Milk");
            AddPurchase(item.Id, "P", 10, "M1", DateTime.Today.AddDays(10));
            AddPurchase(item.Id, "P", 5, "M2", DateTime.Today.AddDays(90));
            AddSale(item.Id, 1, 4, 80);
            // The sale is pinned to batch M1, so its 4 come off that batch.
            DBHelper.Instance.DbConnection.Execute("update Sales_invoice set batch_no='M1'");
            var vm = Inline(() => new StockbookViewModel());

            // Only M1 expires within 30 days. It shows 10 − 4 = 6 left, while M2, at 90 days,
            // falls outside the filter.
            vm.GetExpiredItemStock("  (type ='P' or type ='O' )  and date(expire_dt) <= date('" + DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + "') ");

            var row = Assert.Single(vm.ExpiredItemColl);
            Assert.Equal("M1", row.batch_no);
            Assert.Equal(6, row.stock_qty);
        }

        [Fact]
        public void StockBookCountsPurchasesAndSalesOfThePeriod()
        {
            var item = AddItem("Rice");
            AddPurchase(item.Id, "P", 10);
            AddSale(item.Id, 1, 3, 60);
            DBHelper.Instance.DbConnection.Insert(new Item_rates { item_Id = item.Id, price_Id = 1, rate = 50 });
            var vm = Inline(() => new StockbookViewModel());
            // Set so that the row carries Item_Details, where the selling rate is read.
            vm.IncludeDetailedStock = true;

            var row = Assert.Single(vm.GetAllItemsStock(vm.ItemsColl, Utility.Instance.FyearStart, DateTime.Today));

            Assert.Equal(10, row.qty_Purchase);
            Assert.Equal(3, row.qty_Sales);
            // Closing stock is 10 − 3 = 7.
            Assert.Equal(7, row.qty_CB);
            Assert.Equal(50, row.Item_Details.Single().selling_rate);
        }

        [Fact]
        public void InvoiceDetailsListTheLinesAndTheBillsOfASale()
        {
            var item = AddItem("Rice");
            AddSale(item.Id, 7, 2, 40);
            var vm = Inline(() => new StockbookViewModel());
            // The {0} marks are left for the method to fill. The filter keeps this item's sales
            // within the year.
            string condition = " {0}type != 'O' and date({0}bill_dt)>=date('" + Utility.Instance.FyearStart.ToString("yyyy-MM-dd") + "') and date({0}bill_dt)<=date('" + DateTime.Today.ToString("yyyy-MM-dd") + "')  and  Item_Id=" + item.Id + "  and {0}type='S'";

            vm.GetAllInvoice(condition, "S");
            vm.GetAllInvoiceSummary(" {0}type != 'O' and {0}type='S'", "S");

            var line = Assert.Single(vm.InvoiceColl);
            Assert.Equal("Rice", line.item_name);
            Assert.Equal(40, line.totalAmount);
            var bill = Assert.Single(vm.InvoiceSummaryColl);
            // The summary gives the bill number as the string 7.
            Assert.Equal("7", bill.inv_no);
        }

        [Fact]
        public void LedgerBalancesKeepOnlyHeadsWithMovement()
        {
            var ravi = AddParty("Ravi");
            var idle = AddParty("Idle");
            DBHelper.Instance.DbConnection.Insert(new Sales_header { bill_no = 1, bill_dt = DateTime.Today, Head_Id = ravi.Id, type = "S", net_amount = 100, cash_amt = 0, cheque_amt = 0, creditcard_amt = 0 });
            // Only heads with movement should come back, so Idle, with no bills, gives no row.
            var vm = new GeneralLedgerViewModel { ShowOnlyBalance = true };

            vm.GetAllLedgersDetails(new[] { ravi.Id, idle.Id }, Utility.Instance.FyearStart, DateTime.Today);

            var row = Assert.Single(vm.TransactionsColl);
            Assert.Equal("Ravi", row.Head);
            Assert.Equal(vm.GroupColl.Single(s => s.Id == Utility.Instance.TradeDebtor).Group_Name, row.Group_Name);
            // Ravi's unpaid sale of 100 shows as the balance, under the trade debtor group.
            Assert.Equal(100, row.balance);
        }

        [Fact]
        public void SalesAndPurchaseLedgersOpenWithTheirReturnsOnTheOtherSide()
        {
            var item = AddItem("Rice");
            AddSale(item.Id, 1, 1, 100);
            AddSale(item.Id, 2, 1, 30, type: "C");
            AddPurchase(item.Id, "P", 10);
            AddPurchase(item.Id, "R", 2);
            var vm = new GeneralLedgerViewModel();

            // Heads 2 and 3 are asked for over tomorrow alone, so today's bills count only as what
            // the ledgers open with.
            vm.GetAllLedgersDetails(new long[] { 2, 3 }, DateTime.Today.AddDays(1), DateTime.Today.AddDays(1));

            var purchase = vm.TransactionsColl.Single(s => s.Head_Id == 2);
            var sales = vm.TransactionsColl.Single(s => s.Head_Id == 3);
            Assert.Equal(new decimal?[] { 150, 30 }, new[] { purchase.debit, purchase.credit });
            // The purchase of 150 opens as a debit and its return of 30 as a credit. For sales it
            // is the reverse: the sale of 100 is a credit and the return of 30 a debit.
            Assert.Equal(new decimal?[] { 30, 100 }, new[] { sales.debit, sales.credit });
        }
    }
}
