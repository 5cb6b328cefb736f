using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using ModelBase.Bases;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InventoryPlus.Tests
{
    /// <summary>
    /// Each test gets a company made as MainWindow.CreateCompany makes one, in a temp folder, and
    /// is signed in as admin the way LoginWindow signs in.
    /// </summary>
    public abstract class CompanyFileTest : IDisposable
    {
        protected readonly string Folder;
        protected readonly string CompanyPath;
        protected readonly DateTime FinancialYearStart;

        protected CompanyFileTest()
        {
            Folder = Path.Combine(Path.GetTempPath(), "InventoryPlusTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            CompanyPath = Path.Combine(Folder, "Test.ims");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "InventoryPlus.ini"), CompanyPath);
            FinancialYearStart = new DateTime(DateTime.Now.Month >= 4 ? DateTime.Now.Year : DateTime.Now.Year - 1, 4, 1);

            DBHelper.Instance.Close();
            DBHelper.Instance.SqliteDBPath = CompanyPath;
            new MainViewModel().UpdateNewCompanyDetails("Test", FinancialYearStart, typeof(DBHelper).Assembly.GetName().Version.ToString());
            Utility.Instance.UpdateFinancialYear();
            Utility.Instance.LoadDefaults();
            SignIn("admin", "1");
        }

        protected static Users SignIn(string userName, string password)
        {
            Thread.CurrentPrincipal = new CustomPrincipal();
            var service = new AuthenticationService();
            service.ResetUsers();
            var user = service.AuthenticateUser(userName, password);
            ((CustomPrincipal)Thread.CurrentPrincipal).Identity = new CustomIdentity(user.Id, user.Username, user.Email, user.LocalCulture, DateTime.Now, user.Roles);
            return user;
        }

        /// <summary>
        /// Makes a view model whose loading starts on a task with that task run on the test's
        /// thread, so that it does not share the company connection with the test.
        /// </summary>
        protected static T Inline<T>(Func<T> create)
        {
            return Task.Factory.StartNew(create, CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Result;
        }

        private sealed class InlineScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) { TryExecuteTask(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { return Enumerable.Empty<Task>(); }
        }

        public void Dispose()
        {
            DBHelper.Instance.Close();
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}
