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
        private static Items AddItem(string name)
        {
            var item = new Items { name = name, group_Id = 1, unit = 1, item_rates = new System.Collections.Generic.List<Item_rates>(), item_uom = new System.Collections.Generic.List<Item_uom>() };
            DBHelper.Instance.DbConnection.Insert(item);
            return item;
        }

        private static void AddPurchase(long itemId, string type, decimal qty, decimal vatPer = 0)
        {
            DBHelper.Instance.DbConnection.Insert(new Purchase_invoice { Item_Id = itemId, bill_no = "P1", bill_dt = DateTime.Today, type = type, qty = qty, mrp = 20, rate = 15, lc = 15, batch_no = "B1", uom = 1, vat_per = vatPer });
        }

        private static void AddSale(long itemId, long billNo, string type, decimal qty, decimal vatPer = 0, decimal vatAmt = 0)
        {
            DBHelper.Instance.DbConnection.Insert(new Sales_invoice { Item_Id = itemId, bill_no = billNo, bill_dt = DateTime.Today, type = type, qty = qty, mrp = 20, rate = 20, discount = 0, batch_no = "B1", uom = 1, vat_per = vatPer, vat_amt = vatAmt });
        }

        [Fact]
        public void StockOfABatchFollowsPurchaseReturnSaleAndSalesReturn()
        {
            var item = AddItem("Soap");
            AddPurchase(item.Id, "P", 10);
            AddPurchase(item.Id, "R", 2);
            AddSale(item.Id, 1, "S", 3);

            var batch = Assert.Single(GalneVexFunc.getStockByBatch(item, null, "", "", ""));
            Assert.Equal("B1", batch.batch_no);
            Assert.Equal(5, batch.stock_qty);

            AddSale(item.Id, 2, "C", 1);
            Assert.Equal(6, DBHelper.Instance.DbConnection.ExecuteScalar<decimal>(string.Format(SQLHelper.SQL_Stock_by_QTY, item.Id)));
        }

        [Fact]
        public void BatchSoldInTheCurrentBillIsLeftOut()
        {
            var item = AddItem("Oil");
            AddPurchase(item.Id, "P", 2);
            var line = new DataSet.Sales_Ledger { IsNewEntry = true, Item_Id = item.Id, batch_no = "B1", mrp = 20, uom = 1, qty = 2 };

            Assert.Empty(GalneVexFunc.getStockByBatch(item, new System.Collections.Generic.List<DataSet.Sales_Ledger> { line }, "", "", ""));
        }

        [Fact]
        public void PartyLedgerShowsSaleAndReturnWithRunningBalance()
        {
            var conn = DBHelper.Instance.DbConnection;
            var customer = new Heads { head = "Ravi", name = "Ravi", Group_Id = Utility.Instance.TradeDebtor, ob = 0, obtype = "DB" };
            conn.Insert(customer);
            conn.Insert(new Sales_header { bill_no = 1, bill_dt = DateTime.Today, Head_Id = customer.Id, type = "S", net_amount = 100, cash_amt = 0, cheque_amt = 0, creditcard_amt = 0 });
            conn.Insert(new Sales_header { bill_no = 2, bill_dt = DateTime.Today, Head_Id = customer.Id, type = "C", net_amount = 30, cash_amt = 0, cheque_amt = 0, creditcard_amt = 0 });

            var ledger = GalneVexFunc.getLedgerTransactions(customer, Utility.Instance.FyearStart, DateTime.Today);

            var sale = ledger.Single(s => s.vrano == "1");
            var saleReturn = ledger.Single(s => s.vrano == "2");
            Assert.Equal(LabelResources.Sales, sale.transactionType);
            Assert.Equal(100, sale.debit);
            Assert.Equal(LabelResources.Sales_Return, saleReturn.transactionType);
            Assert.Equal(30, saleReturn.credit);
            Assert.Equal(70, ledger.Last().balance);
            Assert.Equal("DB", ledger.Last().type);
        }

        [Fact]
        public void RunningBalanceTurnsFromCreditToDebit()
        {
            var rows = new System.Collections.Generic.List<DataSet.General_Ledger>
            {
                new DataSet.General_Ledger { credit = 100, debit = 0 },
                new DataSet.General_Ledger { credit = 0, debit = 150 },
            };

            rows = Utility.Instance.GetRunningBalance(rows);

            Assert.Equal(new[] { "CR", "DB" }, rows.Select(s => s.type));
            Assert.Equal(new decimal?[] { 100, 50 }, rows.Select(s => s.balance));
        }

        [Fact]
        public void TaxReportAddsTheTaxOfEveryLineOfABill()
        {
            var item = AddItem("Rice");
            var conn = DBHelper.Instance.DbConnection;
            conn.Insert(new Sales_header { bill_no = 1, bill_dt = DateTime.Today, Head_Id = 1, type = "S", net_amount = 42 });
            AddSale(item.Id, 1, "S", 1, 5, 1);
            AddSale(item.Id, 1, "S", 1, 5, 1);

            var row = Assert.Single(GalneVexFunc.getVatReports(Utility.Instance.FyearStart, DateTime.Today));

            Assert.Equal(40, row.amount);
            Assert.Equal(2, row.vat_amt);
        }
    }
}
