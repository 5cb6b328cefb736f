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
        private static ItemDetailsViewModel NewItem(string name, decimal rate)
        {
            var vm = new ItemDetailsViewModel();
            vm.onLoad();
            vm.SelectedItem.name = name;
            vm.SelectedItem.item_rates[0].rate = rate;
            return vm;
        }

        [Fact]
        public void ItemIsSavedWithItsRateAndUnit()
        {
            var vm = NewItem("Soap", 25);
            vm.AddUnitofmeasures(1);
            vm.Save(1);

            var saved = Utility.Instance.getItem(vm.SelectedItem.Id);
            Assert.Equal("Soap", saved.name);
            Assert.Equal(25, Assert.Single(saved.item_rates).rate);
            Assert.Equal(1, Assert.Single(saved.item_uom).base_Unit);
        }

        [Fact]
        public void NewItemFailsValidationOnlyForItsBlankName()
        {
            var vm = new ItemDetailsViewModel();
            vm.onLoad();

            Assert.Equal(ErrorResources.RequiredField, vm.SelectedItem["name"]);
            Assert.Equal(ErrorResources.RequiredField, vm.SelectedItem.Error);
        }

        [Fact]
        public void OpeningStockOfAnUpdatedItemIsPricedAtItsSellingRate()
        {
            var vm = NewItem("Oil", 25);
            vm.Save(1);
            vm.SelectedItem = vm.Items.Single(s => s.name == "Oil");
            vm.SelectedItem.lc = 18;
            vm.SelectedItem.qty = 5;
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
            vm.SelectedItem.group_Id = group.Id;
            vm.BatchWiseStock.Add(new Purchase_invoice { batch_no = "B1", qty = 3, mrp = 40 });
            vm.BatchWiseStock.Add(new Purchase_invoice { batch_no = "", qty = 2, mrp = 40 });
            vm.BatchWiseStock.Add(new Purchase_invoice { batch_no = "B3", qty = 0, mrp = 40 });
            vm.Save(1);

            vm.SelectedItem = vm.Items.Single(s => s.name == "Syrup");
            var batch = Assert.Single(vm.BatchWiseStock);
            Assert.Equal("B1", batch.batch_no);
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
            vm.BulkImportItem(new List<Items> { Imported("RICE", 42, 6) });

            var rice = Assert.Single(vm.Items);
            var rate = Assert.Single(Utility.Instance.getItem(rice.Id).item_rates);
            Assert.Equal(42, rate.rate);
            Assert.Equal(tax.Id, rate.tax_Id);
            Assert.Equal(6, GalneVexFunc.getStockByQty(rice));
        }

        private static Items Imported(string name, decimal rate, decimal qty)
        {
            return new Items { name = name, gpname = "Primary", group_Id = 1, unit = 1, lc = 30, import_rate = rate, qty = qty, vat = 5 };
        }
    }
}
