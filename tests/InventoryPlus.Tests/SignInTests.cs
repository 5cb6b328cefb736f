using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using Xunit;

namespace InventoryPlus.Tests
{
    public class SignInTests : CompanyFileTest
    {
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
    }
}
