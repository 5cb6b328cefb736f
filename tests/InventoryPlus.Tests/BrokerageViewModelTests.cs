/*
 * Tests that a broker saved for all parties (Head_Id -1) is listed, and that the all-parties
 * choice is then no longer offered in the party list.
 */
using Business.Entities.Entities;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class BrokerageViewModelTests : CompanyFileTest
    {
        [Fact]
        public void BrokerForAllPartiesIsSavedAndAllIsNoLongerOffered()
        {
            var vm = new BrokerageViewModel();
            vm.onLoad();
            // Before any broker is saved, onLoad puts the all-parties entry with Id -1 in
            // TranderColl.
            Assert.Contains(vm.TranderColl, s => s.Id == -1);
            vm.SelectedItem = new Brokerage { Type_Id = 1 };
            vm.SelectedItem.name = "Kumar";
            vm.SelectedItem.Head_Id = -1;
            vm.SelectedItem.value = 2;

            vm.SaveBroker(1);

            var broker = Assert.Single(vm.BrokerColl);
            Assert.Equal("Kumar", broker.name);
            Assert.Equal(-1, broker.Head_Id);
            // With one broker covering all parties, -1 must drop out of TranderColl.
            Assert.DoesNotContain(vm.TranderColl, s => s.Id == -1);
        }
    }
}
