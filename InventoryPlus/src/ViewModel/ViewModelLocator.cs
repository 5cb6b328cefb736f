/*
  In App.xaml:
  <Application.Resources>
      <vm:ViewModelLocator xmlns:vm="clr-namespace:InventoryPlus"
                           x:Key="Locator" />
  </Application.Resources>
  
  In the View:
  DataContext="{Binding Source={StaticResource Locator}, Path=ViewModelName}"

  You can also use Blend to do all this with the tool's support.
  See http://www.galasoft.ch/mvvm
*/

using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
         public ViewModelLocator()
         {

             // Each new locator points the common service locator at the SimpleIoc default
             // container, so every property below resolves from that one shared container.
             ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator(SimpleIoc.Default));

            // Registers the view model types right after the provider is set, so the properties
            // can resolve them as soon as a binding asks.
            RegisterVM();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                // Resolves through the container, so the first read builds MainViewModel, which
                // runs LoadContent outside design mode. Later reads return that same cached
                // instance until Cleanup runs.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public PurchaseViewModel Purchase
        {
            get { return ServiceLocator.Current.GetInstance<PurchaseViewModel>(); }
        }

        public SalesViewModel Sales
        {
            get { return ServiceLocator.Current.GetInstance<SalesViewModel>(); }
        }

        public VoucherViewModel Voucher
        {
            get { return ServiceLocator.Current.GetInstance<VoucherViewModel>(); }
        }

        /// <summary>
        /// The property name is what views bind to, and it differs from the type name. Renaming it
        /// breaks any binding that uses the old name.
        /// </summary>
        public ItemDetailsViewModel ItemsDetails
        {
            get { return ServiceLocator.Current.GetInstance<ItemDetailsViewModel>(); }
        }

        /// <summary>
        /// The bound name ItemsGroupsUnits resolves ItemsGroupsViewModel. Keep it in step with view
        /// bindings rather than with the type name.
        /// </summary>
        public ItemsGroupsViewModel ItemsGroupsUnits
        {
            get { return ServiceLocator.Current.GetInstance<ItemsGroupsViewModel>(); }
        }

        public TradersViewModel Traders
        {
            get { return ServiceLocator.Current.GetInstance<TradersViewModel>(); }
        }

        public UsersViewModel Users
        {
            get { return ServiceLocator.Current.GetInstance<UsersViewModel>(); }
        }

        /// <summary>
        /// Resolves SalesQuickLinkModel, which is registered like the other view models even though
        /// its name ends in Model.
        /// </summary>
        public SalesQuickLinkModel SalesQuickLink
        {
            get { return ServiceLocator.Current.GetInstance<SalesQuickLinkModel>(); }
        }

        public SettingsViewModel Settings
        {
            get { return ServiceLocator.Current.GetInstance<SettingsViewModel>(); }
        }


        public StockbookViewModel Stockbook
        {
            get { return ServiceLocator.Current.GetInstance<StockbookViewModel>(); }
        }

        public GeneralLedgerViewModel GeneralLedger
        {
            get { return ServiceLocator.Current.GetInstance<GeneralLedgerViewModel>(); }
        }

        public AccountInfoViewModel AccountInfo
        {
            get { return ServiceLocator.Current.GetInstance<AccountInfoViewModel>(); }
        }

        public BrokerageViewModel Brokerage
        {
            get { return ServiceLocator.Current.GetInstance<BrokerageViewModel>(); }
        }

        public UnitViewModel UnitOfMeasures
        {
            get { return ServiceLocator.Current.GetInstance<UnitViewModel>(); }
        }

        public DiscountViewModel DiscountVm
        {
            get { return ServiceLocator.Current.GetInstance<DiscountViewModel>(); }
        }

        public ReportsViewModel ReportsVm
        {
            get { return ServiceLocator.Current.GetInstance<ReportsViewModel>(); }
        }

        public StockJournalViewModel StockJournalVm
        {
            get { return ServiceLocator.Current.GetInstance<StockJournalViewModel>(); }
        }

        public StockVerificationViewModel StockVerificationVm
        {
            get { return ServiceLocator.Current.GetInstance<StockVerificationViewModel>(); }
        }

        public ReportConfigViewModel ReportConfigVm
        {
            get { return ServiceLocator.Current.GetInstance<ReportConfigViewModel>(); }
        }


        /// <summary>
        /// The Cleanup method.
        /// </summary>
        public static void Cleanup()
        {
            // Unregistering drops the cached view models. Registering again makes the next
            // property read build fresh instances, so state held by the old ones is not carried
            // over.
            UnRegisterVM();
            RegisterVM();
        }

        /// <summary>
        /// Lists the same twenty types, in the same order, as UnRegisterVM and the properties
        /// above. A new view model needs an entry here, in UnRegisterVM and as a property, or
        /// Cleanup will not reset it.
        /// </summary>
        public static void RegisterVM()
        {
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<PurchaseViewModel>();
            SimpleIoc.Default.Register<SalesViewModel>();
            SimpleIoc.Default.Register<VoucherViewModel>();
            SimpleIoc.Default.Register<ItemDetailsViewModel>();
            SimpleIoc.Default.Register<ItemsGroupsViewModel>();
            SimpleIoc.Default.Register<TradersViewModel>();
            SimpleIoc.Default.Register<UsersViewModel>();
            SimpleIoc.Default.Register<SalesQuickLinkModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            SimpleIoc.Default.Register<StockbookViewModel>();
            SimpleIoc.Default.Register<GeneralLedgerViewModel>();
            SimpleIoc.Default.Register<AccountInfoViewModel>();
            SimpleIoc.Default.Register<BrokerageViewModel>();
            SimpleIoc.Default.Register<UnitViewModel>();
            SimpleIoc.Default.Register<DiscountViewModel>();
            SimpleIoc.Default.Register<ReportsViewModel>();
            SimpleIoc.Default.Register<StockJournalViewModel>();
            SimpleIoc.Default.Register<StockVerificationViewModel>();
            SimpleIoc.Default.Register<ReportConfigViewModel>();
        }
        /// <summary>
        /// Must name every type RegisterVM registers. Any type left out keeps its cached instance
        /// through Cleanup.
        /// </summary>
        public static void UnRegisterVM()
        {
            SimpleIoc.Default.Unregister<MainViewModel>();
            SimpleIoc.Default.Unregister<PurchaseViewModel>();
            SimpleIoc.Default.Unregister<SalesViewModel>();
            SimpleIoc.Default.Unregister<VoucherViewModel>();
            SimpleIoc.Default.Unregister<ItemDetailsViewModel>();
            SimpleIoc.Default.Unregister<ItemsGroupsViewModel>();
            SimpleIoc.Default.Unregister<TradersViewModel>();
            SimpleIoc.Default.Unregister<UsersViewModel>();
            SimpleIoc.Default.Unregister<SalesQuickLinkModel>();
            SimpleIoc.Default.Unregister<SettingsViewModel>();
            SimpleIoc.Default.Unregister<StockbookViewModel>();
            SimpleIoc.Default.Unregister<GeneralLedgerViewModel>();
            SimpleIoc.Default.Unregister<AccountInfoViewModel>();
            SimpleIoc.Default.Unregister<BrokerageViewModel>();
            SimpleIoc.Default.Unregister<UnitViewModel>();
            SimpleIoc.Default.Unregister<DiscountViewModel>();
            SimpleIoc.Default.Unregister<ReportsViewModel>();
            SimpleIoc.Default.Unregister<StockJournalViewModel>();
            SimpleIoc.Default.Unregister<StockVerificationViewModel>();
            SimpleIoc.Default.Unregister<ReportConfigViewModel>();
        }
    }
}
