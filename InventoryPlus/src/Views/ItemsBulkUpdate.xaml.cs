/*
 * Collects a group plus either a tax ledger or a discount, hands them to the view model's
 * UpdateTax or UpdateDiscount, and closes. The window takes the shared ItemDetailsViewModel from
 * the service locator as its DataContext. Both save buttons go through one handler, which reads
 * the button's CommandParameter to choose the tax path or the discount path. The discount amount
 * and discount percentage editors clear each other, so normally only one of them holds a value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using InventoryPlus.ViewModel;
using Business.Entities.Entities;
using CommonServiceLocator;

namespace InventoryPlus.Views
{
    /// <summary>
    /// Interaction logic for ItemsBulkUpdate.xaml
    /// </summary>
    public partial class ItemsBulkUpdate : Window
    {
        public ItemsBulkUpdate()
        {
            InitializeComponent();
            // Vm below just casts this DataContext back, so assigning any other object to
            // DataContext would make Vm throw.
            DataContext = ServiceLocator.Current.GetInstance<ItemDetailsViewModel>();
            this.Loaded += ItemsBulkUpdate_Loaded;
        }

        void ItemsBulkUpdate_Loaded(object sender, RoutedEventArgs e)
        {
            // No group is preselected, so Save does nothing until a group is chosen. The tax
            // defaults to the first entry.
            cmbSelectedGroup.SelectedIndex = -1;
            cmbSelectedTaxLedger.SelectedIndex = 0;
            // The discount amount label shows the currency symbol from the shared company
            // settings.
            lblDiscountAmt.Content = Library.Utility.Instance.CompanySettings.Currency_Symbol;
        }
        public ItemDetailsViewModel Vm
        {
            get
            {
                ItemDetailsViewModel vModel = (ItemDetailsViewModel)this.DataContext;
                return vModel;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Both save buttons route here, and the branch is chosen only by the text of
            // CommandParameter: SaveTax or SaveDiscount.
            if (btn.CommandParameter.ToString() == "SaveTax")
            {
                if (cmbSelectedGroup.SelectedIndex == -1)
                    return;
                else
                {
                    if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.No)
                        return;
                    else
                    {
                        // Unboxing needs the exact type, so the combo's SelectedValue must hold a
                        // boxed long; a boxed int would throw here.
                        long group = (long)cmbSelectedGroup.SelectedValue;
                        // The tax is not checked for a selection; if TaxInformationsColl is
                        // empty, SelectedValue is null and the unboxing fails.
                        long taxhead = (long)cmbSelectedTaxLedger.SelectedValue;

                        Vm.UpdateTax(group, taxhead);
                        MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
                        // After closing, the SaveDiscount test below is false for this button, so
                        // nothing more runs.
                        this.Close();
                    }

                }
            }
            if (btn.CommandParameter.ToString() == "SaveDiscount")
            {
                if (cmbSelectedDiscountGroup.SelectedIndex == -1)
                    return;
                else
                {
                    if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save, LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.No) == MessageBoxResult.No)
                        return;
                    else
                    {
                        long discGroup = (long)cmbSelectedDiscountGroup.SelectedValue;
                        double discPer = Convert.ToDouble(txtDiscountPer.EditValue);
                        double discAmt = Convert.ToDouble(txtDiscountAmt.EditValue);

                        Vm.UpdateDiscount(discGroup, discPer, discAmt);
                        MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
                        this.Close();
                    }

                }
            }
        }

        #region Button Events
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        /// <summary>
        /// Keeps amount and percentage exclusive. A positive amount zeroes the percentage, and a
        /// positive percentage zeroes the amount. Writing 0 raises this event again for the other
        /// editor, but 0 is not above 0, so the chain stops there.
        /// </summary>
        private void SpinEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if ((sender as DevExpress.Xpf.Editors.TextEdit).Tag.ToString() == "discount_amt")
            {
                // Convert.ToInt64 rounds to the nearest whole number. An entry of 0.4 becomes 0
                // and leaves the other editor alone, while 0.6 becomes 1 and clears it.
                if (Convert.ToInt64(e.NewValue) > 0)
                {
                    txtDiscountPer.Value = 0;
                }
            }
            if ((sender as DevExpress.Xpf.Editors.TextEdit).Tag.ToString() == "discount_percentage")
            {
                if (Convert.ToInt64(e.NewValue) > 0)
                {
                    txtDiscountAmt.Value = 0;
                }
            }
        }
    }
}
