/*
 * Checks that MainViewModel's recent company list is written, read back by a fresh instance, and
 * cleared. Also checks that Utility.Instance.SalesCountForTrialPeriod counts every sales bill,
 * whatever its type.
 */
using System;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class StartTests : CompanyFileTest
    {
        [Fact]
        public void RecentCompanyIsSavedReadBackAndDeleted()
        {
            Assert.True(new MainViewModel().AddCompany(CompanyPath));

            var reopened = new MainViewModel();
            // A new instance is used, so the entry must come from storage, not memory.
            var recent = reopened.RecentCompanniesColl.Single(s => s.Path == CompanyPath);
            Assert.Equal("Test", recent.CompanyName);
            // Shown as the start year, a hyphen, then the following year.
            Assert.Equal(FinancialYearStart.Year + "-" + (FinancialYearStart.Year + 1), recent.FinancialYear);
            Assert.True(recent.IsDefaultCompany);

            reopened.DeleteCompanyFromRecentList(CompanyPath);
            Assert.DoesNotContain(new MainViewModel().RecentCompanniesColl, s => s.Path == CompanyPath);
        }

        [Fact]
        public void TrialCountsEverySalesBillAndReturn()
        {
            var conn = DBHelper.Instance.DbConnection;
            for (int i = 1; i <= 501; i++)
                conn.Insert(new Sales_header { bill_no = i, bill_dt = DateTime.Today, Head_Id = 1, type = i % 2 == 0 ? "C" : "S" });

            // LoginWindow.TrialRun ends the program once this passes 500.
            Assert.Equal(501, Utility.Instance.SalesCountForTrialPeriod());
        }
    }
}
