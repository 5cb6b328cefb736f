using System.Linq;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class UnitViewModelTests : CompanyFileTest
    {
        [Fact]
        public void UnitIsSavedAndListedByName()
        {
            var vm = new UnitViewModel();
            vm.onLoadUnitType();
            vm.SelectedUnitItem = new Unit_type { decimal_part = 0, name = string.Empty, symbol = string.Empty };
            vm.SelectedUnitItem.name = "Kilogram";
            vm.SelectedUnitItem.symbol = "kg";
            vm.SelectedUnitItem.decimal_part = 3;
            vm.SaveUnit(1);

            Assert.Equal(new[] { "Kilogram", "Number" }, vm.UnitType.Select(s => s.name));
            Assert.Equal(3, vm.UnitType[0].decimal_part);
            Assert.Same(vm.UnitType, Utility.Instance.UnitType);
        }
    }
}
