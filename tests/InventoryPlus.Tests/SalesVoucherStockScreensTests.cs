using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>What the sales, voucher and stock screens do through their view models.</summary>
    public class SalesVoucherStockScreensTests : CompanyFileTest
    {
        private static Heads AddParty(string name, long group, bool balanceByBill = false)
        {
            var party = new Heads { head = name, name = name, Group_Id = group, ob = 0, obtype = "DB", Balance_bybill = balanceByBill };
            DBHelper.Instance.DbConnection.Insert(party);
            return party;
        }

        [Fact]
        public void TransactionSearchByDateAndCustomerShowsNameAndNetAmount()
        {
            var ravi = AddParty("Ravi", Utility.Instance.TradeDebtor);
            var anu = AddParty("Anu", Utility.Instance.TradeDebtor);
            DBHelper.Instance.DbConnection.Insert(new Sales_header { bill_no = 1, bill_dt = DateTime.Today, Head_Id = ravi.Id, type = "S", net_amount = 250 });
            DBHelper.Instance.DbConnection.Insert(new Sales_header { bill_no = 2, bill_dt = DateTime.Today, Head_Id = anu.Id, type = "S", net_amount = 90 });
            var vm = Inline(() => new SalesViewModel { SalesType = "S", CustomerColl = new List<Heads> { ravi, anu } });

            // The filter SalesTransaction builds with By Date and By Customer checked.
            string today = DateTime.Today.ConvertToDbStringDateOnly();
            string filter = string.Format(" date(bill_dt)>=date('{0}') and date(bill_dt)<=date('{1}') ", today, today)
                + " and " + string.Format(" Head_Id={0} ", ravi.Id);

            var bill = Assert.Single(vm.SearchInvoice(filter, "50", false));
            Assert.Equal("Ravi", bill.Sales_Address.Name);
            Assert.Equal(250, bill.net_amount);
        }

        [Fact]
        public void SavedCountIsFoundByItsNumberAndOnlyBatchItemsShowBatchColumns()
        {
            var conn = DBHelper.Instance.DbConnection;
            var loose = new Item_groups { group_name = "Loose", under = 1, stock_type = 1 };
            var medicines = new Item_groups { group_name = "Medicines", under = 1, stock_type = 2 };
            conn.Insert(loose);
            conn.Insert(medicines);
            var sugar = new Items { name = "Sugar", group_Id = loose.Id, unit = 1 };
            var syrup = new Items { name = "Syrup", group_Id = medicines.Id, unit = 1 };
            conn.Insert(sugar);
            conn.Insert(syrup);
            Utility.Instance.LoadDefaults();

            var vm = new StockVerificationViewModel();
            vm.RefreshJournal();
            vm.StockLedger.Add(new Stock_Register_Ledger { Item_Id = sugar.Id, qty_verified = 4, stock_qty = 0, rate = 1, uom = 1, IsNewEntry = true });
            vm.StockLedger.Add(new Stock_Register_Ledger { Item_Id = syrup.Id, qty_verified = 2, stock_qty = 0, rate = 1, uom = 1, batch_no = "S1", IsNewEntry = true });
            vm.Save(1);

            // The number box writes the header's ref_no; leaving it looks the count up.
            vm.RefreshJournal();
            vm.SelectedStockheader.ref_no = 1;
            Assert.True(vm.FindJournal(1));
            Assert.Equal(2, vm.StockLedger.Count);

            // Sugar's group is group 2, yet only the syrup line is a batch line.
            Assert.Equal(2, sugar.group_Id);
            var batchLines = vm.StockLedger.Where(itm => Utility.Instance.ItemsColl.Where(s => s.Id == itm.Item_Id && s.stock_type == 2).Count() > 0);
            Assert.Equal(syrup.Id, Assert.Single(batchLines).Item_Id);
        }

        [Fact]
        public void SupplierPaymentListsPurchaseBillsAndReceiptListsReturns()
        {
            var supplier = AddParty("Acme", Utility.Instance.TradeCreditor, balanceByBill: true);
            // The bill-wise rows a purchase and a purchase return on credit leave.
            const string bill = "insert into Invoice_payment (party_id, amount, bill_no, bill_dt, bill_type) values (@party, @amount, @no, date('now'), @type)";
            DBHelper.Instance.DbConnection.Execute(bill, new { party = supplier.Id, amount = 500, no = 101, type = "P" });
            DBHelper.Instance.DbConnection.Execute(bill, new { party = supplier.Id, amount = 40, no = 7, type = "R" });
            const string open = " and ifnull(nil_balance,0)=0 ";

            // Voucher asks for 'P' when paying a creditor and 'R' when receiving from one.
            Assert.Equal(101, Assert.Single(GalneVexFunc.getCustomerTranBalance(supplier, "'P'", open)).bill_no);
            Assert.Equal(7, Assert.Single(GalneVexFunc.getCustomerTranBalance(supplier, "'R'", open)).bill_no);
        }
    }
}
