using System;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class StockJournalViewModelTests : CompanyFileTest
    {
        private readonly Items flour, bread;

        public StockJournalViewModelTests()
        {
            flour = AddItem("Flour", 10);
            bread = AddItem("Bread", 0);
        }

        internal static Items AddItem(string name, decimal stock)
        {
            var item = new Items { name = name, group_Id = 1, unit = 1 };
            DBHelper.Instance.DbConnection.Insert(item);
            if (stock > 0)
                DBHelper.Instance.DbConnection.Insert(new Purchase_invoice { Item_Id = item.Id, bill_no = "P1", bill_dt = DateTime.Today, type = "P", qty = stock, mrp = 20, rate = 15, lc = 15, uom = 1 });
            return item;
        }

        internal static Stock_Register_Ledger Line(Items item, decimal qty)
        {
            return new Stock_Register_Ledger { Item_Id = item.Id, item_name = item.name, qty = qty, rate = 15, mrp = 20, uom = 1, IsNewEntry = true, stock_qty = GalneVexFunc.getStockByQty(item) };
        }

        private StockJournalViewModel Post()
        {
            var vm = new StockJournalViewModel();
            vm.RefreshJournal();
            vm.StockLedgerSource.Add(Line(flour, 4));
            vm.StockLedgerTarget.Add(Line(bread, 2));
            vm.Save(1);
            return vm;
        }

        [Fact]
        public void JournalTakesTheSourceOutAndPutsTheTargetIn()
        {
            Post();

            Assert.Equal(6, GalneVexFunc.getStockByQty(flour));
            Assert.Equal(2, GalneVexFunc.getStockByQty(bread));
            Assert.Equal(2, Utility.Instance.DefaultSettings.stockJournal_no);
        }

        [Fact]
        public void SavedJournalIsFoundEditedAndDeleted()
        {
            var vm = Post();
            vm.RefreshJournal();
            vm.SelectedStockheader.ref_no = 1;

            Assert.True(vm.FindJournal(0));
            Assert.True(vm.SelectedStockheader.Id > 0);
            Assert.Equal(4, Assert.Single(vm.StockLedgerSource).qty);
            Assert.Equal("Bread", Assert.Single(vm.StockLedgerTarget).item_name);
            vm.StockLedgerSource[0].qty = 3;
            vm.Save(2);
            Assert.Equal(7, GalneVexFunc.getStockByQty(flour));

            vm.Save(3);
            Assert.Equal(10, GalneVexFunc.getStockByQty(flour));
            Assert.Equal(0, GalneVexFunc.getStockByQty(bread));
            Assert.False(vm.FindJournal(0));
        }
    }
}
