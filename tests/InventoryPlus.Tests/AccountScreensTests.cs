/*
 * Tests that the in-use checks for a party and a broker count the bills that point at them, that a
 * ledger saved with a debit opening balance reads back as debit, and that a coupon past its
 * valid_to date is refused at the sale. Each test writes its rows straight into the company
 * database through Dapper, calls the view model, and asserts on the counts, balance or message it
 * returns.
 */
using System;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using LocalResources;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>Suppliers and customers, ledgers, brokers, discount coupons and support registration.</summary>
    public class AccountScreensTests : CompanyFileTest
    {
        [Fact]
        public void PartyWithABillIsReportedAsInUse()
        {
            var supplier = AddParty("Acme", supplier: true);
            // The bill is inserted with plain SQL, so only its Head_Id ties it to the supplier.
            DBHelper.Instance.DbConnection.Execute("insert into Purchase_header (bill_no, bill_dt, Head_Id, type) values ('P1', date('now'), @Id, 'P')", new { supplier.Id });

            // The three out values split the party's use into purchases, sales and ledger; one
            // purchase bill must give purchases 1 and sales plus ledger 0.
            new TradersViewModel().IsTraderExistInInvoice(supplier.Id, out long purchases, out long sales, out long ledger);

            Assert.Equal(1, purchases);
            Assert.Equal(0, sales + ledger);
        }

        [Fact]
        public void LedgerWithADebitOpeningCarriesItAsDebit()
        {
            var vm = new AccountInfoViewModel();
            // "DB" is the debit choice of the ledger screen; the ledger query knows only DB and CR.
            vm.SelectedItem = new Heads { name = "Rent", Group_Id = 11, ob = 500, obtype = "DB", interstate_party = false };
            // Save takes the status as an int cast from Utility.StatusType.New.
            vm.Save((int)Utility.StatusType.New);

            // Single fails if the save wrote no ledger row named Rent or more than one.
            var rent = DBHelper.Instance.DbConnection.GetList<Heads>(new { head = "Rent" }).Single();
            // An opening of 500 with obtype DB must come back as debit 500 with type DB.
            var balance = GalneVexFunc.getLedgerBalance(rent);
            Assert.Equal(500, balance.debit);
            Assert.Equal("DB", balance.type);
            // The new ledger must also appear in the screen's LedgerColl after Save.
            Assert.Contains(vm.LedgerColl, h => h.Id == rent.Id);
        }

        [Fact]
        public void BrokerOnABillIsReportedAsInUse()
        {
            var broker = new Brokerage { name = "Agent" };
            DBHelper.Instance.DbConnection.Insert(broker);
            // Head_Id 1 is a fixed party id; only brokerage_Id links this sale bill to the broker.
            DBHelper.Instance.DbConnection.Execute("insert into Sales_header (bill_no, bill_dt, Head_Id, type, brokerage_Id) values (1, date('now'), 1, 'S', @Id)", new { broker.Id });

            new BrokerageViewModel().IsTraderExistInInvoice(broker.Id, out long sales);
            Assert.Equal(1, sales);
        }

        [Fact]
        public void ExpiredCouponIsRefusedAtTheSale()
        {
            // valid_from / valid_to are the columns the coupon screen's dates write.
            DBHelper.Instance.DbConnection.Insert(new Discount_Coupon { code = "OLD1", name = "Old", discount_type = 1, discount = 5, discount_type_on = 1, coupon_can_be_used = -1, coupon_can_be_used_by_user = -1, claim_Count = 0, valid_from = DateTime.Today.AddDays(-10), valid_to = DateTime.Today.AddDays(-1) });

            var sale = Inline(() => new SalesViewModel { SelectedSalesHeader = new Sales_header() });
            // valid_to was yesterday, so the coupon is refused with the same message as an unknown
            // code.
            Assert.False(sale.ApplayCoupon("OLD1", out string message));
            Assert.Equal(MessageResources.Coupon_does_not_exists, message);
        }
    }
}
