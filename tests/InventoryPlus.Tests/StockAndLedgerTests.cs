/*
 * Checks batch stock and party ledger figures that GalneVexFunc works out from bills the tests
 * insert. Batch B1 follows 10 bought, 2 returned, 3 sold and 1 returned by the customer at another
 * rate, giving 10 − 2 − 3 + 1 = 6. A batch fully taken by a new line of the bill being made is not
 * offered. The party ledger shows a sale of 100 as debit and a return of 30 as credit, ending at
 * 100 − 30 = 70 DB.
 */
using System;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using LocalResources;
using Xunit;

namespace InventoryPlus.Tests
{
    public class StockAndLedgerTests : CompanyFileTest
    {
        [Fact]
        public void StockOfABatchFollowsPurchasePurchaseReturnSaleAndSalesReturnAtAnotherRate()
        {
            var item = AddItem("Soap");
            AddPurchase(item.Id, "P", 10);
            AddPurchase(item.Id, "R", 2);
            AddSale(item.Id, 1, 3, 60);
            AddSale(item.Id, 2, 1, 25, "C");

            var batch = Assert.Single(GalneVexFunc.getStockByBatch(item, null, "", "", ""));
            Assert.Equal("B1", batch.batch_no);
            Assert.Equal(6, batch.stock_qty);
        }

        [Fact]
        public void BatchSoldInTheCurrentBillIsLeftOut()
        {
            var item = AddItem("Oil");
            AddPurchase(item.Id, "P", 2);
            // A new line of the current bill takes both units bought, so B1 has none left to
            // offer.
            var line = new DataSet.Sales_Ledger { IsNewEntry = true, Item_Id = item.Id, batch_no = "B1", mrp = 20, uom = 1, qty = 2 };

            Assert.Empty(GalneVexFunc.getStockByBatch(item, new System.Collections.Generic.List<DataSet.Sales_Ledger> { line }, "", "", ""));
        }

        [Fact]
        public void PartyLedgerShowsSaleAndReturnWithRunningBalance()
        {
            var conn = DBHelper.Instance.DbConnection;
            var customer = AddParty("Ravi");
            conn.Insert(new Sales_header { bill_no = 1, bill_dt = DateTime.Today, Head_Id = customer.Id, type = "S", net_amount = 100, cash_amt = 0, cheque_amt = 0, creditcard_amt = 0 });
            conn.Insert(new Sales_header { bill_no = 2, bill_dt = DateTime.Today, Head_Id = customer.Id, type = "C", net_amount = 30, cash_amt = 0, cheque_amt = 0, creditcard_amt = 0 });

            var ledger = GalneVexFunc.getLedgerTransactions(customer, Utility.Instance.FyearStart, DateTime.Today);

            var sale = ledger.Single(s => s.vrano == "1");
            var saleReturn = ledger.Single(s => s.vrano == "2");
            Assert.Equal(LabelResources.Sales, sale.transactionType);
            Assert.Equal(100, sale.debit);
            Assert.Equal(LabelResources.Sales_Return, saleReturn.transactionType);
            Assert.Equal(30, saleReturn.credit);
            // The last row carries the running balance after both bills.
            Assert.Equal(70, ledger.Last().balance);
            Assert.Equal("DB", ledger.Last().type);
        }
    }
}
