using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class ItemsGroupsViewModelTests : CompanyFileTest
    {
        private static ItemsGroupsViewModel SaveGroup(string name)
        {
            var vm = new ItemsGroupsViewModel();
            vm.onLoadItemsGroups();
            vm.SelectedGroupItem = new Item_groups { show_batchno = false, show_expiredt = false, purchase_Head_Id = 2, purchaseReturn_Head_Id = 2, sales_Head_Id = 3, SalesReturn_Head_Id = 3, stock_type = 0 };
            vm.SelectedGroupItem.group_name = name;
            vm.SelectedGroupItem.stock_type = 2;
            vm.SaveGroup(1);
            return vm;
        }

        [Fact]
        public void GroupIsSavedAndListed()
        {
            var vm = SaveGroup("Grocery");

            var group = Assert.Single(vm.ItemsGroups, s => s.group_name == "Grocery");
            Assert.Equal(2, group.stock_type);
            Assert.Equal(3, group.sales_Head_Id);
            Assert.Equal(0, vm.SelectedGroupItem.Id);
        }

        [Fact]
        public void GroupInUseIsReportedAndAFreeGroupIsDeleted()
        {
            var vm = SaveGroup("Grocery");
            var used = vm.ItemsGroups.Single(s => s.group_name == "Grocery");
            DBHelper.Instance.DbConnection.Insert(new Items { name = "Tea", group_Id = used.Id, unit = 1 });
            vm = SaveGroup("Spare");
            var free = vm.ItemsGroups.Single(s => s.group_name == "Spare");

            Assert.True(vm.GroupNameExistInItem(used.Id));
            Assert.False(vm.GroupNameExistInItem(free.Id));
            vm.SelectedGroupItem = free;
            vm.SaveGroup(3);
            Assert.DoesNotContain(vm.ItemsGroups, s => s.group_name == "Spare");
        }
    }
}
