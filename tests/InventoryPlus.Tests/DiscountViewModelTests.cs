/*
 * Tests a coupon on a single product (discount_type_on 4): it is saved with its item, reselecting
 * it restores that item in DiscountItemId, and once marked deleted and saved it leaves the coupon
 * list.
 */
using Business.Entities.Entities;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class DiscountViewModelTests : CompanyFileTest
    {
        [Fact]
        public void ProductCouponIsSavedWithItsItemAndHiddenOnceDeleted()
        {
            var tea = AddItem("Tea");
            var vm = new DiscountViewModel();
            vm.onLoad();
            vm.SelectedItem = new Discount_Coupon { coupon_can_be_used = -1, coupon_can_be_used_by_user = -1, claim_Count = 0 };
            vm.SelectedItem.name = "Tea off";
            vm.SelectedItem.code = "TEA10";
            vm.SelectedItem.discount_type = 1;
            vm.SelectedItem.discount = 10;
            vm.SelectedItem.discount_type_on = 4;
            vm.DiscountItemId = tea.Id;
            vm.Save(1);

            // Clearing DiscountItemId first proves the value checked below comes from selecting
            // the saved coupon, not from before.
            vm.DiscountItemId = null;
            vm.SelectedItem = Assert.Single(vm.DiscountCouponColl);
            Assert.Equal("TEA10", vm.SelectedItem.code);
            Assert.Equal(tea.Id, vm.DiscountItemId);

            vm.SelectedItem.isDeleted = true;
            // Save(2) updates; with isDeleted set, the coupon must no longer be listed in
            // DiscountCouponColl.
            vm.Save(2);
            Assert.Empty(vm.DiscountCouponColl);
        }
    }
}
