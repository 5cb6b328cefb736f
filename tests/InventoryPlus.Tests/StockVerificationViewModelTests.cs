using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>
    /// Checks StockVerificationViewModel, which compares counted quantities with stock and posts
    /// only the differences. Tea, counted at 13 against 10, posts an inward row of 3 at its selling
    /// rate, 40. Salt, counted at 7, posts an outward row of 3 at rate 0, since it has no selling
    /// rate. Rice matches its stock and posts nothing, and each stock then equals its count.
    /// Counted builds the lines.
    /// </summary>
    public class StockVerificationViewModelTests : CompanyFileTest
    {
        [Fact]
        public void CountAboveOrBelowTheStockPostsTheDifferenceAndIsFoundByItsNumber()
        {
            var tea = AddItem("Tea", stock: 10);
            var salt = AddItem("Salt", stock: 10);
            var rice = AddItem("Rice", stock: 10);
            DBHelper.Instance.DbConnection.Insert(new Item_rates { item_Id = tea.Id, price_Id = 1, rate = 40 });
            var vm = new StockVerificationViewModel();
            vm.RefreshJournal();
            vm.StockLedger.Add(Counted(vm, tea, 13));
            vm.StockLedger.Add(Counted(vm, salt, 7));
            vm.StockLedger.Add(Counted(vm, rice, 10));
            vm.Save(1);

            var rows = DBHelper.Instance.DbConnection.GetList<Stock_Register_Ledger>(new { ledger_type = vm.JournalType }).ToList();
            Assert.Equal(new[] { "I 3 40", "O 3 0" }, rows.OrderBy(s => s.type).Select(s => s.type + " " + s.qty.Value.ToString("0") + " " + s.rate.Value.ToString("0")));
            Assert.Equal(13, GalneVexFunc.getStockByQty(tea));
            Assert.Equal(7, GalneVexFunc.getStockByQty(salt));
            Assert.Equal(10, GalneVexFunc.getStockByQty(rice));
            // The count took number 1, so the next number offered is 2.
            Assert.Equal(2, Utility.Instance.DefaultSettings.physicalStock_no);

            // The number box writes the header's ref_no; leaving it looks the count up.
            vm.RefreshJournal();
            vm.SelectedStockheader.ref_no = 1;
            Assert.True(vm.FindJournal(1));
            // Looked up again by number, the count lists only Salt and Tea, the items that had a
            // difference.
            Assert.Equal(new[] { "Salt", "Tea" }, vm.StockLedger.Select(s => s.item_name).OrderBy(s => s));
        }

        /// <summary>A line as PhysicalStock.addItem makes it: rate and mrp are the item's selling rate.</summary>
        private static Stock_Register_Ledger Counted(StockVerificationViewModel vm, Items item, decimal qty)
        {
            // The journal test's line supplies the item and its current stock; the count goes in
            // qty_verified.
            var line = StockJournalViewModelTests.Line(item, 1);
            line.rate = line.mrp = vm.getItem(item.Id).selling_rate;
            line.qty_verified = qty;
            return line;
        }
    }
}
