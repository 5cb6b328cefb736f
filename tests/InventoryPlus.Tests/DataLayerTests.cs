using System;
using System.Data.SQLite;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using Xunit;

namespace InventoryPlus.Tests
{
    public class DataLayerTests : CompanyFileTest
    {
        [Fact]
        public void NewCompanyOpensWithItsYearSettingsGroupsAndUnits()
        {
            Assert.Equal("Test", Utility.Instance.CompanySettings.name);
            Assert.Equal(FinancialYearStart, Utility.Instance.FyearStart);
            Assert.Equal(FinancialYearStart.AddYears(1).AddDays(-1), Utility.Instance.FyearEnd);
            Assert.NotNull(Utility.Instance.DefaultSettings);
            Assert.Contains(Utility.Instance.ItemsGroups, s => s.Id == 1 && s.group_name == "Primary");
            Assert.NotEmpty(Utility.Instance.UnitType);
            Assert.False(Utility.Instance.SupportRegistered);

            MigrateDB.Instance.MigrateDb();
            Assert.Equal(typeof(DBHelper).Assembly.GetName().Version.ToString(),
                DBHelper.Instance.DbConnection.ExecuteScalar<string>("select application_vershion from company"));
        }

        [Fact]
        public void CompanyFileOpensOnlyWithThePassword()
        {
            DBHelper.Instance.Close();
            using (var conn = new SQLiteConnection("Data Source=" + CompanyPath + ";"))
            {
                conn.Open();
                Assert.ThrowsAny<SQLiteException>(() => conn.ExecuteScalar<long>("select count(*) from company"));
            }
            Assert.Equal(1, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select count(*) from company"));
        }
    }
}
