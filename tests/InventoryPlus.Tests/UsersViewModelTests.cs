using System;
using System.Linq;
using System.Threading;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using ModelBase.Bases;
using Xunit;

namespace InventoryPlus.Tests
{
    public class UsersViewModelTests : CompanyFileTest
    {
        private static UsersViewModel AddUser(string name, string password, Utility.AccessRights role)
        {
            var vm = new UsersViewModel();
            vm.onLoad();
            vm.SelectedItem = new Users { LocalCulture = "en-US", Password = "" };
            vm.SelectedItem.Username = name;
            vm.SelectedItem.Password = password;
            vm.RoleColl.Single(s => s.Role == role.ToString()).IsSelected = true;
            vm.SaveUser(1);
            return vm;
        }

        [Fact]
        public void UserIsAddedWithItsRoles()
        {
            AddUser("clerk", "pw", Utility.AccessRights.SalesContributor);

            SignIn("clerk", "pw");
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator));
        }

        [Fact]
        public void EditedUserHasOnlyItsNewRolesAndADeletedUserCannotSignIn()
        {
            var vm = AddUser("clerk", "pw", Utility.AccessRights.SalesContributor);
            vm.onLoad();
            vm.SelectedItem = vm.UsersColl.Single(s => s.Username == "clerk");
            Assert.True(vm.RoleColl.Single(s => s.Role == Utility.AccessRights.SalesContributor.ToString()).IsSelected);
            vm.RoleColl.ForEach(s => s.IsSelected = s.Role == Utility.AccessRights.ReportsView.ToString());
            vm.SaveUser(2);

            SignIn("clerk", "pw");
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.ReportsView));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor));

            vm.SaveUser(3);
            Assert.Throws<UnauthorizedAccessException>(() => SignIn("clerk", "pw"));
        }

        [Fact]
        public void ChangedPasswordSignsIn()
        {
            var vm = new UsersViewModel();
            vm.GetCurrentLoggedInUser(((CustomPrincipal)Thread.CurrentPrincipal).Identity.Id);
            Assert.Equal("1", vm.SelectedItem.Password);

            Assert.True(vm.UpdatePassword(vm.SelectedItem.Id, "secret"));
            new AuthenticationService().ResetUsers();

            Assert.Equal("admin", SignIn("admin", "secret").Username);
            Assert.Throws<UnauthorizedAccessException>(() => new AuthenticationService().AuthenticateUser("admin", "1"));
        }
    }
}
