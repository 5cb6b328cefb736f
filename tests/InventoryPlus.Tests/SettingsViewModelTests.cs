/*
 * Checks SettingsViewModel. After LoadContent, edits to Company and Defaults are stored by
 * SaveCompany and SaveDefaults and read back as the single company and defaults rows. Three
 * currency decimal places turn Utility.Currency into the format N3, and a fresh company's tax
 * ledger list holds only VAT.
 */
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    public class SettingsViewModelTests : CompanyFileTest
    {
        [Fact]
        public void CompanyAndDefaultsAreSaved()
        {
            var vm = new SettingsViewModel();
            vm.LoadContent();
            vm.Company.mail_name = "Corner Shop";
            vm.Company.Currency_No_Of_DecimalPlace = 3;
            vm.SaveCompany();
            vm.Defaults.show_stock_warning = true;
            vm.SaveDefaults();

            var conn = DBHelper.Instance.DbConnection;
            Assert.Equal("Corner Shop", conn.GetList<company>().Single().mail_name);
            Assert.Equal("N3", Utility.Currency);
            Assert.True(conn.GetList<defaults>().Single().show_stock_warning);
        }

        [Fact]
        public void TaxLedgerListHoldsTheDutiesAndTaxesLedgers()
        {
            var vm = new SettingsViewModel();
            vm.LoadContent();

            Assert.Equal("VAT", Assert.Single(vm.VatLedgerColl).head);
        }
    }
}
