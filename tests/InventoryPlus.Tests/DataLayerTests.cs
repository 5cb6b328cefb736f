/*
 * Tests on the company database file: migrating a new company needs no step and leaves its
 * recorded application version equal to the assembly version, and the file cannot be queried
 * without its password.
 */
using System.Data.SQLite;
using Dapper;
using InventoryPlus.Library;
using Xunit;

namespace InventoryPlus.Tests
{
    public class DataLayerTests : CompanyFileTest
    {
        [Fact]
        public void NewCompanyNeedsNoMigrationStep()
        {
            MigrateDB.Instance.MigrateDb();
            // company.application_vershion must match the version of the assembly that holds
            // DBHelper.
            Assert.Equal(typeof(DBHelper).Assembly.GetName().Version.ToString(),
                DBHelper.Instance.DbConnection.ExecuteScalar<string>("select application_vershion from company"));
        }

        [Fact]
        public void CompanyFileOpensOnlyWithThePassword()
        {
            // The shared connection is closed first, so the plain connection below opens the file
            // on its own.
            DBHelper.Instance.Close();
            using (var conn = new SQLiteConnection("Data Source=" + CompanyPath + ";"))
            {
                conn.Open();
                // Opening without a password succeeds; the first query is what throws.
                Assert.ThrowsAny<SQLiteException>(() => conn.ExecuteScalar<long>("select count(*) from company"));
            }
            // After Close, DbConnection must again give a working connection that sees the one
            // company row.
            Assert.Equal(1, DBHelper.Instance.DbConnection.ExecuteScalar<long>("select count(*) from company"));
        }
    }
}
