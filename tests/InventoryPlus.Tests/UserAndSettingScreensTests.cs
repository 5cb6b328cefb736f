using System;
using System.Collections.Generic;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus.DataSet;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Xunit;

namespace InventoryPlus.Tests
{
    /// <summary>Users, password change, settings tabs, report layouts and the new financial year.</summary>
    public class UserAndSettingScreensTests : CompanyFileTest
    {
        [Fact]
        public void NewUserSignsInWithTheRoleTickedForHim()
        {
            var vm = new UsersViewModel();
            vm.onLoad();
            vm.SelectedItem = new Users { Username = "clerk", Password = "p", LocalCulture = "en-US" };
            vm.RoleColl.Single(r => r.Role == Utility.AccessRights.SalesContributor.ToString()).IsSelected = true;
            vm.SaveUser((int)Utility.StatusType.New);

            SignIn("clerk", "p");
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator));
        }

        [Fact]
        public void DeletedUserLeavesTheList()
        {
            var vm = new UsersViewModel();
            vm.onLoad();
            vm.SelectedItem = new Users { Username = "temp", Password = "p", LocalCulture = "en-US" };
            vm.SaveUser((int)Utility.StatusType.New);
            vm.onLoad();

            vm.SelectedItem = vm.UsersColl.Single(u => u.Username == "temp");
            vm.SaveUser((int)Utility.StatusType.delete);
            vm.onLoad();

            Assert.DoesNotContain(vm.UsersColl, u => u.Username == "temp");
        }

        [Fact]
        public void ChangedPasswordIsTheOneThatSignsIn()
        {
            var vm = new UsersViewModel();
            vm.GetCurrentLoggedInUser(Utility.Instance.Identity.Id);
            Assert.True(vm.UpdatePassword(vm.SelectedItem.Id, "2"));

            Assert.Throws<UnauthorizedAccessException>(() => SignIn("admin", "1"));
            Assert.Equal("admin", SignIn("admin", "2").Username);
        }

        [Fact]
        public void CompanyTabSavesAddressAndAlternateCurrency()
        {
            var vm = new SettingsViewModel();
            vm.LoadContent();
            vm.Company.address1 = "1 Main Road";
            vm.Company.AltCurrency_Formal_Name = "USD";
            vm.Company.AltCurrency_Symbol = "$";
            vm.SaveCompany();

            Utility.Instance.LoadDefaults();
            Assert.Equal("1 Main Road", Utility.Instance.CompanySettings.address1);
            Assert.Equal("$", Utility.Instance.CompanySettings.AltCurrency_Symbol);
        }

        [Fact]
        public void DefaultsTabSavesTheSwitchesTheMenusFollow()
        {
            var vm = new SettingsViewModel();
            vm.LoadContent();
            vm.Defaults.enable_stock_journal = true;
            vm.Defaults.brokerage_label = "Agent";
            vm.Defaults.brokerage_rate_type = (int)Utility.BrokerageType.amount;
            vm.SaveDefaults();

            Utility.Instance.LoadDefaults();
            Assert.True(Utility.Instance.DefaultSettings.enable_stock_journal);
            Assert.Equal("Agent", Utility.Instance.DefaultSettings.brokerage_label);
            Assert.Equal((int)Utility.BrokerageType.amount, Utility.Instance.DefaultSettings.brokerage_rate_type);
        }

        [Fact]
        public void BackupTabSavesFolderAndFrequency()
        {
            var vm = new SettingsViewModel();
            vm.LoadContent();
            vm.BackupDetails.backupdir = Folder;
            vm.BackupDetails.Frequency = 1;
            vm.SaveBackupDeatils();

            var saved = DBHelper.Instance.DbConnection.GetList<Backup_details>().Single();
            Assert.Equal(Folder, saved.backupdir);
            Assert.Equal(1, saved.Frequency);
        }

        [Fact]
        public void FinancialYearTabMovesTheYearStart()
        {
            var vm = new SettingsViewModel();
            vm.LoadContent();
            vm.Company.Period = FinancialYearStart.AddMonths(-3);
            vm.SaveFinancialYear();

            Utility.Instance.LoadDefaults();
            Utility.Instance.UpdateFinancialYear();
            Assert.Equal(FinancialYearStart.AddMonths(-3), Utility.Instance.FyearStart);
        }

        [Fact]
        public void ImportedLayoutStaysADraftUntilPublished()
        {
            var vm = new ReportConfigViewModel();
            var report = vm.ReportsInfo.First();
            report.draft_file = new byte[] { 1, 2, 3 };
            report.is_draft = true;
            vm.SaveReport(report);

            vm.onLoadReportInfo();
            report = vm.ReportsInfo.Single(r => r.Id == report.Id);
            Assert.Null(report.file);
            report.file = report.draft_file;
            report.is_draft = false;
            vm.SaveReport(report);

            vm.onLoadReportInfo();
            Assert.Equal(new byte[] { 1, 2, 3 }, vm.ReportsInfo.Single(r => r.Id == report.Id).file);
        }

        [Fact]
        public void ClosingStockBecomesTheNewYearsOpeningStock()
        {
            var conn = DBHelper.Instance.DbConnection;
            var item = new Items { name = "Salt", group_Id = 1, unit = 1 };
            conn.Insert(item);
            conn.Insert(new Purchase_invoice { Item_Id = item.Id, bill_no = "P1", bill_dt = DateTime.Today, type = "P", qty = 10, mrp = 20, rate = 15, lc = 15, uom = 1 });
            conn.Insert(new Sales_invoice { Item_Id = item.Id, bill_no = 1, bill_dt = DateTime.Today, type = "S", qty = 3, mrp = 20, rate = 20, discount = 0, uom = 1 });
            Utility.Instance.LoadDefaults();

            // As the financial-year wizard does for each item group.
            var stock = Inline(() => new StockbookViewModel { StockSummaryColl = new List<Sales_Ledger>() });
            stock.GetStockSummaryReportAllItems(Utility.Instance.ItemsColl.Where(s => s.group_Id == 1).ToList(), false);
            var opening = Assert.Single(stock.ConvertToInvoice(stock.StockSummaryColl));

            Assert.Equal("O", opening.type);
            Assert.Equal(item.Id, opening.Item_Id);
            Assert.Equal(7, opening.qty);
        }
    }
}
