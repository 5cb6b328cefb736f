using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class AccountInfoViewModelTests : CompanyFileTest
    {
        [Fact]
        public void NewLedgerIsSavedWithItsName()
        {
            var vm = new AccountInfoViewModel();
            vm.SelectedItem = new Business.Entities.Entities.Heads { interstate_party = false, ob = 0, obtype = "CR", Group_Id = 1 };
            vm.SelectedItem.name = "Rent";
            vm.SelectedItem.Group_Id = 11;
            vm.Save(1);

            var ledger = Assert.Single(vm.LedgerColl, s => s.name == "Rent");
            Assert.Equal("Rent", ledger.head);
            Assert.Equal(11, ledger.Group_Id);
        }
    }
}
