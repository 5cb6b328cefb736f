/*
 * Tests the item details screen through ItemDetailsViewModel: saving and editing an item with two
 * price lists and a second unit, the rates of opening stock, batch-wise opening stock, and a bulk
 * import matched by name without regard to case. Each test calls onLoad for a blank SelectedItem,
 * sets its fields, calls Save with 1 for a new item or 2 for an update, then reads back through
 * the view model, Utility or the database. NewItem gives a blank item with a name and a first
 * rate.
 */
using System.Collections.Generic;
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
    public class ItemDetailsViewModelTests : CompanyFileTest
    {
        /// <summary>
        /// Relies on onLoad leaving a blank SelectedItem whose item_rates already holds a row, so
        /// index 0 can take the rate.
        /// </summary>
        private static ItemDetailsViewModel NewItem(string name, decimal rate)
        {
            var vm = new ItemDetailsViewModel();
            vm.onLoad();
            vm.SelectedItem.name = name;
            vm.SelectedItem.item_rates[0].rate = rate;
            return vm;
        }

        /// <summary>As the item details page calls it: New, Save, pick from the list, Save, and the check before Delete.</summary>
        [Fact]
        public void ItemWithTwoPriceListsAndASecondUnitIsSavedEditedAndNotDeletedOnceSold()
        {
            var conn = DBHelper.Instance.DbConnection;
            var wholesale = new Price_Informations { description = "Wholesale", currency = "INR" };
            conn.Insert(wholesale);
            var box = new Unit_type { name = "Box", symbol = "bx", decimal_part = 0 };
            conn.Insert(box);
            var vm = new ItemDetailsViewModel();
            vm.onLoad();
            // The page refuses to save while the item has an error: a blank item lacks its name.
            Assert.Equal(ErrorResources.RequiredField, vm.SelectedItem.Error);
            vm.SelectedItem.name = "Tea";
            Assert.Empty(vm.SelectedItem.Error);
            // Wholesale was inserted before onLoad, so the blank item already has a rate row for
            // it beside price list 1.
            vm.SelectedItem.item_rates.Single(r => r.price_Id == 1).rate = 50;
            vm.SelectedItem.item_rates.Single(r => r.price_Id == wholesale.Id).rate = 45;
            vm.SelectedItem.unit = 1;
            // This adds a row to Item_uomColl from the item's base unit; after saving it must read
            // back with Box as alt_Unit and alt_qty 12.
            vm.AddUnitofmeasures(vm.SelectedItem.unit.Value);
            vm.Item_uomColl[0].alt_qty = 12;
            vm.Save(1);
            // onLoad reloads Items so the saved item can be picked from the list as the page does.
            vm.onLoad();

            vm.SelectedItem = vm.Items.Single(s => s.name == "Tea");
            vm.SelectedItem.item_rates.Single(r => r.price_Id == wholesale.Id).rate = 44;
            vm.Save(2);
            vm.onLoad();

            var tea = vm.Items.Single(s => s.name == "Tea");
            var saved = Utility.Instance.getItem(tea.Id);
            // Ordered by price_Id: the retail rate 50 is kept and the wholesale rate changed from
            // 45 to 44, so the update replaced its rate rows rather than adding more.
            Assert.Equal(new decimal?[] { 50, 44 }, saved.item_rates.OrderBy(r => r.price_Id).Select(r => r.rate));
            var uom = Assert.Single(saved.item_uom);
            Assert.Equal(box.Id, uom.alt_Unit);
            Assert.Equal(12, uom.alt_qty);

            AddSale(tea.Id, 1, 1, 50);
            vm.SelectedItem = tea;
            // The delete button stays enabled after a sale; the refusal rests on
            // IsItemExistInInvoice, which must count this one sale.
            Assert.True(vm.isDeleteBtnEnable);
            vm.IsItemExistInInvoice(vm.SelectedItem.Id, out long purchase, out long sales);
            Assert.Equal(1, sales);
        }

        [Fact]
        public void OpeningStockOfAnUpdatedItemIsPricedAtItsSellingRate()
        {
            var vm = NewItem("Oil", 25);
            vm.Save(1);
            vm.SelectedItem = vm.Items.Single(s => s.name == "Oil");
            vm.SelectedItem.lc = 18;
            vm.SelectedItem.qty = 5;
            // An update with lc 18 and qty 5 must write one opening-stock row of type O, priced at
            // the selling rate 25 as mrp and the lc 18 as rate.
            vm.Save(2);

            var opening = Assert.Single(DBHelper.Instance.DbConnection.GetList<Purchase_invoice>(new { Item_Id = vm.SelectedItem.Id, type = "O" }));
            Assert.Equal(25, opening.mrp);
            Assert.Equal(18, opening.rate);
        }

        [Fact]
        public void BatchOpeningStockKeepsOnlyRowsWithBatchAndQuantity()
        {
            var group = new Item_groups { group_name = "Medicine", stock_type = 2 };
            DBHelper.Instance.DbConnection.Insert(group);
            var vm = NewItem("Syrup", 40);
            // The item is put in the new group whose stock_type is 2, so its opening stock is read
            // from BatchWiseStock.
            vm.SelectedItem.group_Id = group.Id;
            vm.BatchWiseStock.Add(new Purchase_invoice { batch_no = "B1", qty = 3, mrp = 40 });
            // Of the three rows, one has an empty batch_no and one has qty 0; only B1 may be
            // saved.
            vm.BatchWiseStock.Add(new Purchase_invoice { batch_no = "", qty = 2, mrp = 40 });
            vm.BatchWiseStock.Add(new Purchase_invoice { batch_no = "B3", qty = 0, mrp = 40 });
            vm.Save(1);

            vm.SelectedItem = vm.Items.Single(s => s.name == "Syrup");
            var batch = Assert.Single(vm.BatchWiseStock);
            Assert.Equal("B1", batch.batch_no);
            // Read back, the batch row has uom 1 and its saved quantity 3 in qty_old.
            Assert.Equal(1, batch.uom);
            Assert.Equal(3, batch.qty_old);
        }

        [Fact]
        public void ImportAgainUpdatesTheItemOfTheSameNameAndReplacesItsStockAndRate()
        {
            var tax = new Tax_Informations { description = "VAT 5", percentage = 5, tax_head_Id = 4 };
            DBHelper.Instance.DbConnection.Insert(tax);
            var vm = new ItemDetailsViewModel();
            vm.onLoad();

            vm.BulkImportItem(new List<Items> { Imported("Rice", 40, 10) });
            // RICE in capitals matches Rice, so one item remains with rate 42, and its stock is 6,
            // replaced rather than added to 10 for 16.
            vm.BulkImportItem(new List<Items> { Imported("RICE", 42, 6) });

            var rice = Assert.Single(vm.Items);
            var rate = Assert.Single(Utility.Instance.getItem(rice.Id).item_rates);
            Assert.Equal(42, rate.rate);
            // The tax row inserted with percentage 5 must be the one chosen for the imported vat
            // 5.
            Assert.Equal(tax.Id, rate.tax_Id);
            Assert.Equal(6, GalneVexFunc.getStockByQty(rice));
        }

        private static Items Imported(string name, decimal rate, decimal qty)
        {
            // Every imported item goes to group 1 (Primary) with unit 1 and lc 30; import_rate
            // becomes its rate and qty its stock.
            return new Items { name = name, gpname = "Primary", group_Id = 1, unit = 1, lc = 30, import_rate = rate, qty = qty, vat = 5 };
        }
    }
}
