/*
 * Four tests drive view models the way the screens do, then read the result back through a fresh
 * load or a sign-in, so each check sees what reached the company file. The base class
 * CompanyFileTest supplies the helpers. They also share state through the Utility.Instance
 * singleton: the signed-in identity, the financial-year start and the item collection.
 */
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
        public void ChangedPasswordIsTheOneThatSignsIn()
        {
            var vm = new UsersViewModel();
            // Loads the signed-in user's record and roles into the view model, which sets the
            // SelectedItem whose Id the password update uses.
            vm.GetCurrentLoggedInUser(Utility.Instance.Identity.Id);
            Assert.Contains(vm.RoleColl, r => r.IsSelected && r.Role == "Administrator");
            Assert.True(vm.UpdatePassword(vm.SelectedItem.Id, "2"));

            // The old password must now be refused, so a change that only added a password, or
            // left the old one working, fails here.
            Assert.Throws<UnauthorizedAccessException>(() => SignIn("admin", "1"));
            Assert.Equal("admin", SignIn("admin", "2").Username);
        }

        [Fact]
        public void FinancialYearTabMovesTheYearStart()
        {
            var vm = new SettingsViewModel();
            vm.LoadContent();
            // Moves the year start three months earlier than the starting value.
            vm.Company.Period = FinancialYearStart.AddMonths(-3);
            vm.SaveFinancialYear();

            // FyearStart is read only after the defaults are reloaded and the year is recomputed,
            // so a value held only in the view model would not pass.
            Utility.Instance.LoadDefaults();
            Utility.Instance.UpdateFinancialYear();
            Assert.Equal(FinancialYearStart.AddMonths(-3), Utility.Instance.FyearStart);
        }

        [Fact]
        public void ImportedLayoutIsSavedAsADraft()
        {
            var vm = new ReportConfigViewModel();
            var report = vm.ReportsInfo.First();
            // As ManageReports' Select does: the imported layout is saved as the draft.
            report.draft_file = new byte[] { 1, 2, 3 };
            report.is_draft = true;
            vm.SaveReport(report);

            // Reloads the list and looks the report up by Id, so the checks read the saved row and
            // not the object that was just edited.
            vm.onLoadReportInfo();
            report = vm.ReportsInfo.Single(r => r.Id == report.Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, report.draft_file);
            Assert.True(report.is_draft);
        }

        [Fact]
        public void ClosingStockBecomesTheNewYearsOpeningStock()
        {
            var item = AddItem("Salt", stock: 10);
            // The opening quantity of 7 asserted below is the starting 10 less the 3 sold here.
            AddSale(item.Id, 1, 3, 60);

            // As the financial-year wizard does for each item group.
            var stock = Inline(() => new StockbookViewModel { StockSummaryColl = new List<Sales_Ledger>() });
            // Only items in group 1 are summarised, which covers the item just added.
            stock.GetStockSummaryReportAllItems(Utility.Instance.ItemsColl.Where(s => s.group_Id == 1).ToList(), false);
            // Assert.Single requires the one summary row to become exactly one opening entry.
            var opening = Assert.Single(stock.ConvertToInvoice(stock.StockSummaryColl));

            Assert.Equal("O", opening.type);
            Assert.Equal(item.Id, opening.Item_Id);
            Assert.Equal(7, opening.qty);
        }
    }
}
