using Business.Entities.Entities;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>
    /// Checks StockJournalViewModel, which moves stock out of source items and into target items.
    /// Save(1) posts a journal, Save(2) replaces it after an edit, and Save(3) removes it.
    /// FindJournal looks a journal up by the header's ref_no. The constructor gives each test flour
    /// with 10 in stock and bread with none. Line builds a new line at rate 15 that carries the
    /// item's stock at the time it is built.
    /// </summary>
    public class StockJournalViewModelTests : CompanyFileTest
    {
        private readonly Items flour, bread;

        public StockJournalViewModelTests()
        {
            flour = AddItem("Flour", stock: 10);
            bread = AddItem("Bread");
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
        public void SavedJournalIsFoundEditedAndDeleted()
        {
            var vm = Post();
            // The source goes out, the target comes in, and the next journal takes the next number.
            Assert.Equal(6, GalneVexFunc.getStockByQty(flour));
            Assert.Equal(2, GalneVexFunc.getStockByQty(bread));
            // The first journal took number 1, so the defaults now offer 2.
            Assert.Equal(2, Utility.Instance.DefaultSettings.stockJournal_no);
            vm.RefreshJournal();
            vm.SelectedStockheader.ref_no = 1;

            Assert.True(vm.FindJournal(0));
            Assert.Equal(4, Assert.Single(vm.StockLedgerSource).qty);
            Assert.Equal("Bread", Assert.Single(vm.StockLedgerTarget).item_name);
            vm.StockLedgerSource[0].qty = 3;
            vm.Save(2);
            // The source is now 3, so flour stands at 10 − 3 = 7.
            Assert.Equal(7, GalneVexFunc.getStockByQty(flour));

            vm.Save(3);
            Assert.Equal(10, GalneVexFunc.getStockByQty(flour));
            Assert.Equal(0, GalneVexFunc.getStockByQty(bread));
            // Once removed, the journal can no longer be found, and both items are back where they
            // started.
            Assert.False(vm.FindJournal(0));
        }
    }
}
