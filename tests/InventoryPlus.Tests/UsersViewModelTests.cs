/*
 * Tests that editing a user's roles replaces them and that a removed user drops out of the list
 * and cannot sign in. Every step goes through UsersViewModel, and the effect is checked by signing
 * in or reloading.
 */
using System;
using System.Linq;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class UsersViewModelTests : CompanyFileTest
    {
        /// <summary>
        /// Creates a user with a single role the way the users screen does, and returns the view
        /// model for further edits.
        /// </summary>
        private static UsersViewModel AddUser(string name, string password, Utility.AccessRights role)
        {
            var vm = new UsersViewModel();
            vm.onLoad();
            vm.SelectedItem = new Users { LocalCulture = "en-US", Password = "" };
            vm.SelectedItem.Username = name;
            vm.SelectedItem.Password = password;
            // Single throws if the role name is missing from RoleColl or appears twice.
            vm.RoleColl.Single(s => s.Role == role.ToString()).IsSelected = true;
            vm.SaveUser(1);
            return vm;
        }

        [Fact]
        public void EditedUserHasOnlyItsNewRolesAndADeletedUserLeavesTheListAndCannotSignIn()
        {
            var vm = AddUser("clerk", "pw", Utility.AccessRights.SalesContributor);
            // Reloads so the user is picked from the saved list, and its roles come from storage.
            vm.onLoad();
            vm.SelectedItem = vm.UsersColl.Single(s => s.Username == "clerk");
            Assert.True(vm.RoleColl.Single(s => s.Role == Utility.AccessRights.SalesContributor.ToString()).IsSelected);
            // Clears every role except ReportsView, so the check after sign-in shows that old
            // roles are removed and not only new ones added.
            vm.RoleColl.ForEach(s => s.IsSelected = s.Role == Utility.AccessRights.ReportsView.ToString());
            vm.SaveUser(2);

            // After this sign-in, GrantAccess answers for the clerk's roles.
            SignIn("clerk", "pw");
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.ReportsView));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor));

            // The test calls SaveUser with 1 to create, 2 after editing roles and 3 here, after
            // which the clerk's sign-in is refused.
            vm.SaveUser(3);
            Assert.Throws<UnauthorizedAccessException>(() => SignIn("clerk", "pw"));
            // The list is reloaded under the admin identity, since the clerk can no longer sign
            // in.
            SignIn("admin", "1");
            vm.onLoad();
            Assert.DoesNotContain(vm.UsersColl, s => s.Username == "clerk");
        }
    }
}
