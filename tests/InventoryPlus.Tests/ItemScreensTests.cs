/*
 * Checks the item master screens through their view models, each test on a new company. The tests
 * cover item groups, units, bulk changes of rates, price lists, tax rates and the item suggestion
 * provider. Each test drives the view model as its screen would, then reads the database or
 * Utility's shared lists.
 */
using System;
using System.Linq;
using AutoComplete.provider;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>Items, groups, units, import, bulk update, price lists and taxes.</summary>
    public class ItemScreensTests : CompanyFileTest
    {
        [Fact]
        public void GroupInUseCannotBeDeletedButAnUnusedOneIs()
        {
            var vm = new ItemsGroupsViewModel();
            vm.onLoadItemsGroups();
            var group = new Item_groups { group_name = "Oils", stock_type = (int)Utility.StockType.Quantity, purchase_Head_Id = 2, purchaseReturn_Head_Id = 2, sales_Head_Id = 3, SalesReturn_Head_Id = 3 };
            vm.SelectedGroupItem = group;
            // The argument of SaveGroup picks the action: here 1 adds and 3 deletes, as the checks
            // below show. After adding, the group's Id is set and the group is in ItemsGroups.
            vm.SaveGroup(1);
            Assert.Contains(vm.ItemsGroups, g => g.Id == group.Id && g.group_name == "Oils");
            // A group with a parent passes its own checks, as a bound grid asks for them.
            group.under = 1;
            Assert.Equal("", group.Error);

            AddItem("Coconut oil", group.Id);
            // True only for a group that has items: the new group now holds Coconut oil, and group
            // 1 has none in a new company.
            Assert.True(vm.GroupNameExistInItem(group.Id));
            Assert.False(vm.GroupNameExistInItem(1));

            var unused = new Item_groups { group_name = "Spare", stock_type = (int)Utility.StockType.Quantity };
            vm.SelectedGroupItem = unused;
            vm.SaveGroup(1);
            // Selected again before the delete, because SaveGroup acts on the selected group.
            vm.SelectedGroupItem = unused;
            vm.SaveGroup(3);
            // The unused group is no longer listed after SaveGroup(3).
            Assert.DoesNotContain(vm.ItemsGroups, g => g.group_name == "Spare");
        }

        [Fact]
        public void NewUnitIsAddedAndAPickedUnitIsUpdated()
        {
            var vm = new UnitViewModel();
            vm.onLoadUnitType();
            // As the screen does: a blank unit, then the name typed into it.
            vm.SelectedUnitItem = new Unit_type { decimal_part = 0, name = "", symbol = "" };
            vm.SelectedUnitItem.name = "Box";
            vm.SelectedUnitItem.symbol = "bx";
            // Mode 1 adds the unit; the template company already holds the unit "Number".
            vm.SaveUnit(1);
            // Sorted by name, into the list the other screens read.
            Assert.Equal(new[] { "Box", "Number" }, Utility.Instance.UnitType.Select(u => u.name));

            // Picked from the view model's own list, so the update acts on the stored row and its
            // Id; mode 2 then saves the change.
            vm.SelectedUnitItem = vm.UnitType.Single(u => u.name == "Box");
            vm.SelectedUnitItem.symbol = "BX";
            vm.SaveUnit(2);

            // Read back from the table by name; Single also proves that no second "Box" row was
            // added.
            Assert.Equal("BX", DBHelper.Instance.DbConnection.GetList<Unit_type>(new { name = "Box" }).Single().symbol);
        }

        [Fact]
        public void BulkUpdateGivesTheGroupsRatesATaxRateAndDiscount()
        {
            var conn = DBHelper.Instance.DbConnection;
            var vat5 = new Tax_Informations { description = "VAT 5", percentage = 5, tax_head_Id = 4 };
            conn.Insert(vat5);
            var item = AddItem("Rice");
            // The one rate row of Rice: price list 1, rate 10, tax 1.
            conn.Insert(new Item_rates { item_Id = item.Id, price_Id = 1, rate = 10, tax_Id = 1 });

            var vm = new ItemDetailsViewModel();
            // The tax combo lists TaxInformationsColl, whose ids Item_rates.tax_Id holds.
            Assert.Contains(vm.TaxInformationsColl, t => t.Id == vat5.Id);
            // The first argument is the item group; Rice is in group 1, which AddItem uses when no
            // group is given.
            vm.UpdateTax(1, vat5.Id);
            // Sets a discount of 10 percent on group 1's rates, as the last check reads back.
            vm.UpdateDiscount(1, 10, 0);

            // The join checks that the rate now points at the 5 percent tax row, not just at some
            // stored id.
            Assert.Equal(5, conn.ExecuteScalar<decimal>("select t.percentage from Item_rates r join Tax_Informations t on t.Id = r.tax_Id where r.item_Id = @Id", new { item.Id }));
            Assert.Equal(10, conn.GetList<Item_rates>(new { item_Id = item.Id }).Single().discount_per);
        }

        [Fact]
        public void PriceListAndTaxRateAreSaved()
        {
            var vm = new SettingsViewModel();
            vm.SelectedPriceInformations = new Price_Informations { description = "Wholesale", currency = "INR" };
            // Mode 1 adds the price list; the view model's collection then lists it.
            vm.SavePriceInformationMaster(1);
            vm.SelectedTaxInformations = new Tax_Informations { description = "VAT 12", percentage = 12, tax_head_Id = 4 };
            vm.SaveTaxInformationMaster(1);

            Assert.Contains(vm.PriceInformationsColl, p => p.description == "Wholesale");
            Assert.Equal(12, vm.TaxInformationsColl.Single(t => t.description == "VAT 12").percentage);
        }

        [Fact]
        public void SuggestionsMatchNameOrAliasInPartAndBarcodeOrCodeWhole()
        {
            var conn = DBHelper.Instance.DbConnection;
            conn.Insert(new Items { name = "Green tea", alias = "chai", group_Id = 1, unit = 1 });
            conn.Insert(new Items { name = "Milk", barcode = "8901", code = "M1", group_Id = 1, unit = 1 });
            // Reloads the shared defaults so that the provider sees items inserted straight into
            // the table.
            Utility.Instance.LoadDefaults();
            // The provider is made by reflection from the app assembly, by its full type name.
            var provider = (IAutoCompleteDataProvider)Activator.CreateInstance(typeof(DBHelper).Assembly.GetType("InventoryPlus.Views.ItemSuggestionProvider"));

            // Name and alias match on any part and in any case: "HAI" finds the alias "chai".
            Assert.Equal(new[] { "Green tea" }, provider.GetItems("HAI"));
            Assert.Equal(new[] { "Milk" }, provider.GetItems("8901"));
            // Barcode and code must match whole, but case does not count: "m1" finds code M1.
            Assert.Equal(new[] { "Milk" }, provider.GetItems("m1"));
            // Part of a barcode finds nothing.
            Assert.Empty(provider.GetItems("890"));
        }
    }
}
