/*
 * Exercises the voucher screen's view model against a company database: tests create parties and
 * open sales bills, build vouchers the way the screen does, save them and then read the stored
 * rows. They check ledger balances, cashbook rows, the next receipt number and the bill
 * settlements in Invoice_payment, including reloading, redating and deleting a receipt.
 */
using System.Linq;
using Business.Entities.Entities;
using Common.Utilities;
using Dapper;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class VoucherViewModelTests : CompanyFileTest
    {
        /// <summary>A sales bill of the customer, as SalesViewModel leaves it in Invoice_payment.</summary>
        private static void AddBill(Heads customer, long billNo, decimal amount)
        {
            // The bill is type 'S' with nil_balance left unset, so the bill lookup in Receipt,
            // which filters on 'S' and ifnull(nil_balance,0)=0, treats it as open.
            DBHelper.Instance.DbConnection.Execute("insert into Invoice_payment (party_id, amount, bill_no, bill_dt, bill_type) values (@Id, @amount, @billNo, date(@dt), 'S')", new { customer.Id, amount, billNo, dt = Utility.Instance.LoginDate.ConvertToDbStringDateOnly() });
        }

        /// <summary>
        /// The Voucher screen: receipt mode, the cash head, one line per party; a bill-wise party's
        /// line gets its open bills (grdVoucher_CurrentItemChanged) and pays each in full.
        /// </summary>
        private static VoucherViewModel Receipt(params (Heads party, decimal amount)[] lines)
        {
            var vm = new VoucherViewModel();
            // onLoad has to run before the header and lines are filled in.
            vm.onLoad("R");
            // Head 1 is the cash head, so the tests later look for the cashbook row under Head_Id
            // 1.
            vm.Header.Head_Id = 1;
            foreach (var (party, amount) in lines)
            {
                vm.AddNewVourcher("R");
                // AddNewVourcher appends a blank line, so Last() is the line just added.
                var line = vm.Voucher.Last();
                line.Head_Id = party.Id;
                line.balance = amount;
                if (party.Balance_bybill == true)
                {
                    // getCustomer sets SelectedCustomer, which the next line reads, so this call
                    // must come first.
                    vm.getCustomer(party.Id);
                    line.Customer_Transaction = GalneVexFunc.getCustomerTranBalance(vm.SelectedCustomer, "'S'", " and ifnull(nil_balance,0)=0 ").ToObservableCollection();
                    // Paying each open bill its full balance is what should make the save mark
                    // every bill nil balance.
                    line.Customer_Transaction.ForEach(s => s.paid = s.balance);
                }
            }
            return vm;
        }

        [Fact]
        public void ReceiptFromACustomerLowersHisBalanceAndTakesTheNextNumber()
        {
            var ravi = AddParty("Ravi", ob: 100);

            Receipt((ravi, 60)).Save("R");

            var balance = GalneVexFunc.getLedgerBalance(ravi);
            // An opening debit of 100 less a receipt of 60 leaves 40, still on the debit side.
            Assert.Equal(40, balance.balance);
            Assert.Equal("DB", balance.type);
            var cash = Assert.Single(DBHelper.Instance.DbConnection.GetList<cashbook>(new { Head_Id = 1L }));
            Assert.Equal(60, cash.debit);
            // The first receipt takes number "1", and the receipt counter in defaults moves on to
            // 2.
            Assert.Equal("1", cash.vrano);
            Assert.Equal(2, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select receiptno from defaults"));
        }

        [Fact]
        public void ReloadedReceiptGivesEachPartyOnlyItsOwnBills()
        {
            var ravi = AddParty("Ravi", billwise: true);
            var mala = AddParty("Mala", billwise: true);
            AddBill(ravi, 1, 100);
            AddBill(mala, 2, 50);
            var receipt = Receipt((ravi, 100), (mala, 50));
            receipt.Header.particular = "cheque 4411";
            receipt.Save("R");
            // Each bill is paid in full, so each is marked nil balance.
            Assert.Equal(2, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select sum(nil_balance) from Invoice_payment where vra_no = '1'"));

            var vm = new VoucherViewModel();
            vm.onLoad("R");
            Assert.True(vm.loadVoucher(1, "R"));

            Assert.Equal("cheque 4411", vm.Header.particular);
            Assert.Equal(2, vm.Voucher.Count);
            // Each party has exactly one bill, so every reloaded line must carry a single bill
            // whose party matches that line's head.
            Assert.All(vm.Voucher, line => Assert.Equal(line.Head_Id, Assert.Single(line.Customer_Transaction).party_id));
        }

        [Fact]
        public void ReceiptMovedToAnotherDateKeepsOneSettlementAndIsDeletedWhole()
        {
            var ravi = AddParty("Ravi", billwise: true);
            AddBill(ravi, 1, 100);
            Receipt((ravi, 100)).Save("R");
            var vm = new VoucherViewModel();
            vm.onLoad("R");
            Assert.True(vm.loadVoucher(1, "R"));

            // Moving the date back a day and saving again must replace the settlement, not add a
            // second row for the same voucher.
            vm.Header.date = vm.Header.date.Value.AddDays(-1);
            vm.Save("R");
            Assert.Equal(1, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select count(*) from Invoice_payment where vra_no = '1'"));

            Assert.True(vm.loadVoucher(1, "R"));
            // Shifting the date forward again makes the header differ from the stored date, and
            // the check after Delete confirms that every settlement row of voucher 1 is still
            // removed.
            vm.Header.date = vm.Header.date.Value.AddDays(1);
            vm.Delete(1, "R");
            Assert.Equal(0, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select count(*) from Invoice_payment where vra_no = '1'"));
        }

        [Fact]
        public void JournalWithACashLineIsStoredAsEntered()
        {
            var ravi = AddParty("Ravi");
            var vm = new VoucherViewModel();
            vm.onLoad("J");
            vm.AddNewVourcher("J");
            // This is a balanced journal: cash is debited 500 and the party credited 500.
            vm.Adjustment[0].Head_Id = 1;
            vm.Adjustment[0].debit = 500;
            vm.AddNewVourcher("J");
            vm.Adjustment[1].Head_Id = ravi.Id;
            vm.Adjustment[1].credit = 500;

            vm.Save("J");

            var cash = Assert.Single(DBHelper.Instance.DbConnection.GetList<cashbook>(new { Head_Id = 1L }));
            // Formatting both amounts into one string checks in a single assert that the cash
            // debit stayed 500 and its credit stayed 0.
            Assert.Equal("500 0", $"{cash.debit:0} {cash.credit:0}");
        }
    }
}
