using Business.Entities.Entities;
using Dapper;
using System.Threading;
using InventoryPlus.Library;
using ModelBase.Bases;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>
    /// Checks Utility.Instance.GrantAccess against whatever principal sits on
    /// Thread.CurrentPrincipal. With an empty CustomPrincipal every listed right is refused. The
    /// same holds once a signed-in admin's identity is swapped for an AnonymousIdentity. A user
    /// holding only the Viewer role may view sales but may not change them, see reports or
    /// administer.
    /// </summary>
    public class SignInTests : CompanyFileTest
    {
        [Fact]
        public void NobodySignedInGetsNoMenu()
        {
            var rights = new[] { Utility.AccessRights.VoucherView, Utility.AccessRights.PurchaseView, Utility.AccessRights.SalesView, Utility.AccessRights.MasterEntryView, Utility.AccessRights.SupplierContributor, Utility.AccessRights.CustomerContributor, Utility.AccessRights.Viewer, Utility.AccessRights.ReportsView, Utility.AccessRights.Administrator };
            Thread.CurrentPrincipal = new CustomPrincipal();
            Assert.All(rights, r => Assert.False(Utility.Instance.GrantAccess(r)));

            SignIn("admin", "1");
            ((CustomPrincipal)Thread.CurrentPrincipal).Identity = new AnonymousIdentity();
            Assert.All(rights, r => Assert.False(Utility.Instance.GrantAccess(r)));
        }

        [Fact]
        public void ViewerMayViewSalesButNotChangeThemNorSeeReports()
        {
            var conn = DBHelper.Instance.DbConnection;
            var viewer = new Users { Username = "clerk", Password = "x", LocalCulture = "en-US" };
            conn.Insert(viewer);
            // The role is stored as the enum member's name.
            conn.Insert(new UsersRole { UsersId = viewer.Id, Role = Utility.AccessRights.Viewer.ToString() });

            // Signs in with the plain password the user row was inserted with.
            SignIn("clerk", "x");

            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.SalesView));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.ReportsView));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator));
        }
    }
}
