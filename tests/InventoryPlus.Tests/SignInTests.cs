using System;
using System.Threading;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using ModelBase.Bases;
using Xunit;

namespace InventoryPlus.Tests
{
    public class SignInTests : CompanyFileTest
    {
        [Fact]
        public void AdminSignsInAsAdministrator()
        {
            var identity = ((CustomPrincipal)Thread.CurrentPrincipal).Identity;

            Assert.True(identity.IsAuthenticated);
            Assert.Equal("admin", identity.Name);
            Assert.True(Thread.CurrentPrincipal.IsInRole(Utility.AccessRights.Administrator.ToString()));
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Assert.Throws<UnauthorizedAccessException>(() => new AuthenticationService().AuthenticateUser("admin", "2"));
        }

        [Fact]
        public void ViewerMayViewSalesButNotChangeThemNorSeeReports()
        {
            var conn = DBHelper.Instance.DbConnection;
            var viewer = new Users { Username = "clerk", Password = "x", LocalCulture = "en-US" };
            conn.Insert(viewer);
            conn.Insert(new UsersRole { UsersId = viewer.Id, Role = Utility.AccessRights.Viewer.ToString() });

            SignIn("clerk", "x");

            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.SalesView));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.ReportsView));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator));
        }

        [Fact]
        public void DeletedUserCannotSignIn()
        {
            var conn = DBHelper.Instance.DbConnection;
            conn.Insert(new Users { Username = "gone", Password = "x", LocalCulture = "en-US", IsDeleted = true });

            Assert.Throws<UnauthorizedAccessException>(() => SignIn("gone", "x"));
        }
    }
}
