/*
 * Drives the purchase view model against the test company file and checks the results. Each test
 * builds a bill through NewBill and AddLine, in the same order the screen uses, and saves it with
 * Save(1). It then reads stock, ledger rows or open bills back through GalneVexFunc or a direct
 * query. By the time NewBill returns, any bill already saved under that supplier and number is
 * loaded, which SavedBillLoadsBackAndSavingItAgainReplacesIt relies on. The cases cover a
 * purchase, a purchase return, reopening and resaving a bill, a supplier kept bill by bill, and
 * clashing batch numbers.
 */
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>The purchase screen's view model, driven as Purchase.xaml.cs drives it.</summary>
    public class PurchaseTests : CompanyFileTest
    {
        // Supplier, then bill number, then a line per item: what the screen's user does.
        private static PurchaseViewModel NewBill(Heads supplier, string billNo, string type = "P")
        {
            var vm = new PurchaseViewModel();
            // onLoad runs before any header field is written, the order the screen follows.
            vm.onLoad();
            vm.PurchaseType = type;
            vm.SelectedPurchaseHeader.Head_Id = supplier.Id;
            vm.SelectedPurchaseHeader.bill_no = billNo;
            // loadPurchase comes last, after type, supplier and bill number are all set.
            vm.loadPurchase();
            return vm;
        }

        private static Purchase_invoice AddLine(PurchaseViewModel vm, Items item, decimal qty, decimal rate, string batch = null)
        {
            // A blank line of the bill's type is appended and the last line is filled, so the
            // helper still works when the bill already has lines.
            vm.AddNewPurchaseInvoice(vm.PurchaseType);
            var line = vm.PurchaseInvoice.Last();
            line.Item_Id = item.Id;
            // qty, rate, mrp and batch are written after RefreshPurchaseInvoiceItem, so the values
            // saved are the test's own.
            vm.RefreshPurchaseInvoiceItem(item.Id, true);
            line.qty = qty;
            line.rate = rate;
            line.mrp = 20;
            line.batch_no = batch;
            return line;
        }

        [Fact]
        public void PurchaseRaisesStockAndCreditsTheSupplierWithWhatCashLeavesUnpaid()
        {
            var supplier = AddParty("Acme", supplier: true);
            var item = AddItem("Soap");
            var vm = NewBill(supplier, "INV-7");
            AddLine(vm, item, 10, 15, "B1");
            // The bill is 10 × 15 = 150, and 100 of it is paid in cash, leaving 50 owed.
            vm.SelectedPurchaseHeader.cash = 100;

            vm.Save(1);

            Assert.Equal(10, GalneVexFunc.getStockByQty(item));
            // The IP row carries the bill's full 150 as credit, not only the unpaid 50.
            var row = GalneVexFunc.getLedgerTransactions(supplier, Utility.Instance.FyearStart, Utility.Instance.LoginDate).First(s => s.vratype == "IP");
            Assert.Equal("INV-7", row.vrano);
            Assert.Equal(150, row.credit);
            var balance = GalneVexFunc.getLedgerBalance(supplier);
            Assert.Equal(50, balance.balance);
            Assert.Equal("CR", balance.type);
            // Save empties the line collection, ready for the next bill.
            Assert.Empty(vm.PurchaseInvoice);
        }

        [Fact]
        public void PurchaseReturnLowersStockAndDebitsTheSupplierLessTheCashRepaid()
        {
            var supplier = AddParty("Acme", supplier: true);
            var item = AddItem("Oil");
            var vm = NewBill(supplier, "1");
            AddLine(vm, item, 10, 15);
            vm.Save(1);

            // Stock is 10 after the first bill. The return is 4 × 15 = 60, of which 20 comes back
            // in cash.
            vm = NewBill(supplier, "R1", "R");
            AddLine(vm, item, 4, 15);
            vm.SelectedPurchaseHeader.cash = 20;
            vm.Save(1);

            Assert.Equal(6, GalneVexFunc.getStockByQty(item));
            var row = GalneVexFunc.getLedgerTransactions(supplier, Utility.Instance.FyearStart, Utility.Instance.LoginDate).First(s => s.vratype == "IR");
            Assert.Equal(60, row.debit);
            // The first bill credited 150 with no cash. The return nets 60 − 20 = 40, so 150 − 40
            // = 110 stays owed.
            Assert.Equal(110, GalneVexFunc.getLedgerBalance(supplier).balance);
        }

        [Fact]
        public void SavedBillLoadsBackAndSavingItAgainReplacesIt()
        {
            var supplier = AddParty("Acme", supplier: true);
            var item = AddItem("Rice");
            var vm = NewBill(supplier, "42");
            AddLine(vm, item, 5, 10);
            vm.SelectedPurchaseHeader.trader_bill_no = "T-9";
            vm.Save(1);

            // A new view model on the same supplier and bill number brings back the saved header,
            // net amount 5 × 10 = 50, and its one line.
            vm = NewBill(supplier, "42");

            Assert.Equal("T-9", vm.SelectedPurchaseHeader.trader_bill_no);
            Assert.Equal(50, vm.SelectedPurchaseHeader.net_amount);
            var line = Assert.Single(vm.PurchaseInvoice);
            Assert.Equal(5, line.qty);

            // Saving the edited bill replaces the stored one instead of adding to it: stock is 7,
            // not 12, and Purchase_header keeps one row.
            line.qty = 7;
            vm.Save(1);
            Assert.Equal(7, GalneVexFunc.getStockByQty(item));
            Assert.Equal(1, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select count(*) from Purchase_header"));
        }

        [Fact]
        public void UnpaidBillOfASupplierKeptByBillIsOpenForVouchers()
        {
            var supplier = AddParty("Acme", supplier: true, billwise: true);
            var item = AddItem("Salt");
            var vm = NewBill(supplier, "101");
            // The bill is 10 × 15.05 = 150.5, and 50 is paid in cash.
            AddLine(vm, item, 10, 15.05m);
            vm.SelectedPurchaseHeader.cash = 50;
            vm.Save(1);

            // The bill type list is passed already quoted. The open bill records the unpaid 150.5
            // − 50 = 100.5 as both amount and balance.
            var bill = Assert.Single(GalneVexFunc.getCustomerTranBalance(supplier, "'P'", ""));
            Assert.Equal(101, bill.bill_no);
            Assert.Equal(100.5m, bill.amount);
            Assert.Equal(100.5m, bill.balance);
        }

        [Fact]
        public void DuplicateBatchNumberIsFound()
        {
            var supplier = AddParty("Acme", supplier: true);
            var item = AddItem("Tea");
            var vm = NewBill(supplier, "1");
            AddLine(vm, item, 10, 15, "B1");
            vm.Save(1);

            vm = NewBill(supplier, "2");
            // Lower-case b1 still clashes with the saved B1, so the check ignores case.
            AddLine(vm, item, 1, 15, "b1");
            Assert.True(vm.ValidateBatchNumberExists());
            vm.PurchaseInvoice[0].batch_no = "B2";
            // B2 is neither saved nor on another line, so nothing clashes.
            Assert.False(vm.ValidateBatchNumberExists());

            // A second B2 line clashes with the first line of the same unsaved bill, so the lines
            // of the open bill are also checked against each other.
            AddLine(vm, item, 1, 15, "B2");
            Assert.True(vm.ValidateBatchNumberExists());
        }
    }
}
