using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;
using static InventoryPlus.Library.Utility;

namespace InventoryPlus.Tests
{
    /// <summary>
    /// Checks TradersViewModel saving a supplier and a customer. Save sets the user type before
    /// onLoad, fills a new head under the given group and calls SaveTraders(1). After the supplier
    /// view model reloads, each head appears only in the TranderColl of its own type: Acme under
    /// traders and Ravi under customers.
    /// </summary>
    public class TradersViewModelTests : CompanyFileTest
    {
        private static TradersViewModel Save(UserTypes type, long groupId, string name)
        {
            // UserType is set before onLoad runs.
            var vm = new TradersViewModel { UserType = type };
            vm.onLoad();
            vm.SelectedItem = new Heads { Group_Id = groupId, interstate_party = false, ob = 0, obtype = "CR", cust_code = "1", Balance_bybill = false };
            vm.SelectedItem.name = name;
            vm.SaveTraders(1);
            return vm;
        }

        [Fact]
        public void SupplierAndCustomerAreSavedIntoTheirOwnLists()
        {
            var suppliers = Save(UserTypes.Trader, Utility.Instance.TradeCreditor, "Acme");
            var customers = Save(UserTypes.Customer, Utility.Instance.TradeDebtor, "Ravi");
            // Reloaded after both saves, so the customer saved later must not appear among the
            // suppliers.
            suppliers.onLoad();

            var supplier = Assert.Single(suppliers.TranderColl);
            Assert.Equal("Acme", supplier.head);
            Assert.Equal("Ravi", Assert.Single(customers.TranderColl).head);
        }
    }
}
