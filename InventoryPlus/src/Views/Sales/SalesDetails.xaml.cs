/*
 * Drives the header window for a sale or sale return, whose DataContext is a SalesViewModel. On
 * load it limits the bill date to the financial year and selects the radio button that matches the
 * sale type. It also shows the brokerage, coupon and custom-field rows that settings or
 * configuration turn on, and copies matching customer custom-field values into blank header
 * fields. Event handlers then pass user actions to the view model: changing the sale type, working
 * out the payment type and totals, applying or clearing a coupon, editing the note, and refreshing
 * prices or brokerage. Because Vm is read from DataContext on every access, DataContext must be
 * set before Loaded fires.
 */
using DevExpress.Xpf.Editors;
using InventoryPlus.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace InventoryPlus.Views.Sales
{
    /// <summary>
    /// Interaction logic for SalesDetails.xaml
    /// </summary>
    public partial class SalesDetails : Window
    {
        public SalesDetails()
        {
            InitializeComponent();
            // All setup that reads Vm runs in Loaded, so the constructor itself never touches
            // DataContext.
            this.Loaded += SalesDetails_Loaded;
        }


        private void SalesDetails_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF bindings format with en-US unless Language is set, so this makes dates and
            // numbers follow the current culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // The bill date cannot be picked outside the financial-year range held by
            // Utility.Instance.
            txtBillDate.MinValue = Utility.Instance.FyearStart;
            txtBillDate.MaxValue = Utility.Instance.FyearEnd;
            this.KeyDown += SalesDetails_KeyDown;

            // "S" checks the sale button and "C" the return button; any other value leaves both
            // buttons as the XAML sets them.
            if (Vm.SalesType == "S")
            {
                rbtnSales.IsChecked = true;
            }
            if (Vm.SalesType == "C")
            {
                rbtnSalesReturn.IsChecked = true;
            }

            // The price-list combo is locked only for the add-new-without-contributor combination;
            // any other combination keeps its XAML state.
            if (Vm.accessRightAddNew && !Vm.accessRightContributor)
            {
                cmbPriceInformations.IsEnabled = false;  //only authorised can change price list
            }
           
            // A row height of 30 gives the brokerage row space, and the brokerage choices are
            // loaded before it appears.
            if (Utility.Instance.DefaultSettings.enable_brokerage)
            {
                Vm.RefreshBrokerage();
                this.rowBrokerage.Height = new GridLength(30);
            }
            if (Utility.Instance.DefaultSettings.enable_coupon)
            {
                this.rowCoupon.Height = new GridLength(30);
                // For any payment type other than cash, the coupon box starts with the selected
                // customer's coupon code.
                if (Vm.PaymentType != LocalResources.TooltipResources.Cash_Transaction)
                {
                    this.txctCouponCode.Text = Vm.SelectedCustomer.discount_coupon;
                }
               
            }
            // While an existing bill is being edited, the coupon can be neither typed nor applied.
            if (Vm.IsEdit)
            {
                txctCouponCode.IsEnabled = false;
                BtnApplayCoupon.IsEnabled = false;
            }
            AdditionalFieldsDisplay();
        }

        void SalesDetails_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
        /// <summary>
        /// Casts DataContext on each call: a null DataContext yields null, and any other type
        /// throws InvalidCastException.
        /// </summary>
        public ViewModel.SalesViewModel Vm
        {
            get { return (ViewModel.SalesViewModel)this.DataContext; }
        }

        /// <summary>
        /// Each configured header custom field with Id 1 to 5 gets its label and text box shown,
        /// and its grid row is given height 30. Fields 1 and 2 share rowfld1, 3 and 4 share
        /// rowfld2, and 5 uses rowfld3. Any other Id shows nothing.
        /// </summary>
        void AdditionalFieldsDisplay()
        {
            foreach (var itm in Vm.CustomfieldSalesHeaderColl)
            {
                if (itm.Id == 1)
                {
                    this.rowfld1.Height = new GridLength(30);
                    lblFld1.Content = itm.label;
                    lblFld1.Visibility = Visibility.Visible;
                    txtFld1.Visibility = Visibility.Visible;
                }
                if (itm.Id == 2)
                {
                    this.rowfld1.Height = new GridLength(30);
                    lblFld2.Content = itm.label;
                    lblFld2.Visibility = Visibility.Visible;
                    txtFld2.Visibility = Visibility.Visible;
                }
                if (itm.Id == 3)
                {
                    this.rowfld2.Height = new GridLength(30);
                    lblFld3.Content = itm.label;
                    lblFld3.Visibility = Visibility.Visible;
                    txtFld3.Visibility = Visibility.Visible;
                }
                if (itm.Id == 4)
                {
                    this.rowfld2.Height = new GridLength(30);
                    lblFld4.Content = itm.label;
                    lblFld4.Visibility = Visibility.Visible;
                    txtFld4.Visibility = Visibility.Visible;
                }
                if (itm.Id == 5)
                {
                    this.rowfld3.Height = new GridLength(30);
                    lblFld5.Content = itm.label;
                    lblFld5.Visibility = Visibility.Visible;
                    txtFld5.Visibility = Visibility.Visible;
                }

                // For a new bill with a non-cash customer, a header field is filled from the
                // customer field that has the same label. Example: header field Id 3 and customer
                // field Id 1, both labelled the same, lead to setSalesHeaderFromCustomer(1, 3),
                // which copies the customer's fld1 into the header's fld3.
                if (Vm.IsEdit == false && Vm.SelectedCustomer != null && Vm.SelectedCustomer.Group_Id != Utility.Instance.CashAccount)
                {
                    // When several customer fields share the label, the Id of the first match is
                    // used.
                    if (Vm.CustomfieldCustomerColl.Where(s => s.label == itm.label).Count() > 0)
                    {
                        setSalesHeaderFromCustomer(Vm.CustomfieldCustomerColl.Where(s => s.label == itm.label).FirstOrDefault().Id, itm.Id);
                    }
                }

            }
        }

        /// <summary>
        /// set the sales header from customer value only if Customfield label is same in customer and sales header
        /// </summary>
        /// <param name="custField"></param>
        /// <param name="headerField"></param>

        void setSalesHeaderFromCustomer(long custField, long headerField)
        {
            // A value is copied only into a header field that is still blank, so a value the user
            // already typed is kept. The matched customer field's value goes into the header field
            // that has the same label.
            string value = new[] { Vm.SelectedCustomer.fld1, Vm.SelectedCustomer.fld2, Vm.SelectedCustomer.fld3, Vm.SelectedCustomer.fld4, Vm.SelectedCustomer.fld5 }[custField - 1];
            // custField indexes fld1..fld5 at custField - 1, so any value outside 1 to 5 throws
            // IndexOutOfRangeException. A headerField outside 1 to 5 matches no branch and changes
            // nothing.
            if (headerField == 1 && string.IsNullOrWhiteSpace(Vm.SelectedSalesHeader.fld1))
            {
                Vm.SelectedSalesHeader.fld1 = value;
            }
            if (headerField == 2 && string.IsNullOrWhiteSpace(Vm.SelectedSalesHeader.fld2))
            {
                Vm.SelectedSalesHeader.fld2 = value;
            }
            if (headerField == 3 && string.IsNullOrWhiteSpace(Vm.SelectedSalesHeader.fld3))
            {
                Vm.SelectedSalesHeader.fld3 = value;
            }

            if (headerField == 4 && string.IsNullOrWhiteSpace(Vm.SelectedSalesHeader.fld4))
            {
                Vm.SelectedSalesHeader.fld4 = value;
            }

            if (headerField == 5 && string.IsNullOrWhiteSpace(Vm.SelectedSalesHeader.fld5))
            {
                Vm.SelectedSalesHeader.fld5 = value;
            }
        }
        /// <summary>
        /// Switching between sale and return with lines already entered asks for confirmation.
        /// Answering No leaves the type unchanged, checks its radio button again and skips Refresh.
        /// </summary>
        private void rbtn_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            // Clicking the type that is already selected skips every prompt, sets the same type
            // again and still calls Refresh.
            if (rbtn.CommandParameter.ToString() == "Sales")
            {
                if (Vm.SalesType == "C")
                {
                    if (Vm.SalesInvoice.Count > 0)
                    {
                        if (MessageBox.Show(LocalResources.MessageResources.Refresh_Screen, LocalResources.MessageResources.Message,
                                 MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            rbtnSalesReturn.IsChecked = true;
                            return;
                        }
                    }
                }
                Vm.SalesType = "S";
            }
            if (rbtn.CommandParameter.ToString() == "Sales_Return")
            {
                if (Vm.SalesType == "S")
                {
                    if (Vm.SalesInvoice.Count > 0)
                    {
                        // When an existing sale with lines is being edited, the user is first
                        // offered conversion, with No as the default. Yes sets type "C", converts
                        // the lines and returns before Refresh. No falls through to the usual
                        // refresh prompt.
                        if (Vm.IsEdit == true)
                        {
                            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_convert_sales_bill_to_sales_return,
                                                LocalResources.MessageResources.Message,
                                                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                            {
                                Vm.SalesType = "C";
                                Vm.ConvertSalesToSalesReturn();
                                return;
                            }
                        }
                        if (MessageBox.Show(LocalResources.MessageResources.Refresh_Screen, LocalResources.MessageResources.Message,
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            rbtnSales.IsChecked = true;
                            return;
                        }

                    }
                }
                Vm.SalesType = "C";
            }


            // Runs after every accepted click, even when the type did not change.
            Vm.Refresh();

        }

        /// <summary>
        /// After an amount loses focus, the payment type is worked out again. With no customer, or
        /// a cash-group customer, it is Cash. Otherwise it starts as Credit, and cheque_amt &gt; 0
        /// makes it Cheque, which wins over a card amount. Failing that, creditcard_amt &gt; 0
        /// makes it Credit Card, and failing that, a cash_amt equal to net_amount makes it Cash.
        /// Null amounts count as 0. Example: net 500 with cash 200 stays Credit, while cash 500
        /// gives Cash.
        /// </summary>
        private void C1NumericBox_LostFocus(object sender, RoutedEventArgs e)
        {
            Vm.PaymentType = LocalResources.TooltipResources.Cash_Transaction;

            if (Vm.SelectedCustomer != null && Vm.SelectedCustomer.Group_Id != Utility.Instance.CashAccount)
            {
                Vm.PaymentType = LocalResources.TooltipResources.Credit_Transaction;
                if (Vm.SelectedSalesHeader.cheque_amt.GetValueOrDefault() > 0)
                {
                    Vm.PaymentType = LocalResources.TooltipResources.Cheque_Transaction;
                }
                else if (Vm.SelectedSalesHeader.creditcard_amt.GetValueOrDefault() > 0)
                {
                    Vm.PaymentType = LocalResources.TooltipResources.Credit_Card_Transaction;
                }
                else if (Vm.SelectedSalesHeader.cash_amt.GetValueOrDefault() > 0)
                {
                    if (Vm.SelectedSalesHeader.cash_amt.GetValueOrDefault() == Vm.SelectedSalesHeader.net_amount.GetValueOrDefault())
                    {
                        Vm.PaymentType = LocalResources.TooltipResources.Cash_Transaction;
                    }
                 }
            }
          // Totals are worked out again on every path, after the payment type has been set.
          Vm.CalcualteTotalAmount();
        }

        private void btnExpand_Click(object sender, RoutedEventArgs e)
        {
            // The note editor opens modally with the current note. Only non-blank text is written
            // back, so clearing the text in the dialog keeps the old note.
            var tbTextBox = new EditNoteDlg();
            tbTextBox.tbBindingSource.Text = Vm.SelectedSalesHeader.note;
            tbTextBox.ShowDialog();
            if (string.IsNullOrWhiteSpace(tbTextBox.tbBindingSource.Text) == false)
                Vm.SelectedSalesHeader.note = tbTextBox.tbBindingSource.Text;
        }

        private void BtnApplayCoupon_Click(object sender, RoutedEventArgs e)
        {
            // Any text in the box is trimmed and applied, and a failure shows the reason that
            // ApplayCoupon returns. An empty box clears any coupon already applied.
            if (txctCouponCode.Text != null && txctCouponCode.Text.Length > 0)
            {
                string strMessage = "";
                if (Vm.ApplayCoupon(txctCouponCode.Text.Trim(), out strMessage) == false)
                {
                    MessageBox.Show(LocalResources.MessageResources.Discount_Coupon_ApplyFailed + Environment.NewLine + "Reason : " + strMessage, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
                MessageBox.Show(LocalResources.MessageResources.Discount_Coupon_Applied, LocalResources.MessageResources.Message, MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            Vm.ClearCoupon();
        }

        private void txtBillDate_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // The picked bill date, with the time removed, is stored as the shared LoginDate on
            // Utility.Instance.
            Utility.Instance.LoginDate = txtBillDate.DateTime.Date;
        }

        private void cmbPriceInformations_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Prices are refreshed only when one non-null value changes to another, compared as
            // strings. The first selection, where the old value is null, and clearing the combo
            // are both ignored.
            if (e.OldValue == null || e.NewValue == null)
            { return; }
            if (e.OldValue.ToString() == e.NewValue.ToString())
            { return; }

            Vm.refreshPrice();
        }
        private void cmbBrokerage_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // The amount box is enabled only when a brokerage is selected and brokerage_Id (null
            // read as 0) is not negative. Otherwise brokerage_amt is set to null and the box stays
            // disabled.
            txtBrokerage_Amt.IsEnabled = false;
            if (cmbBrokerage.SelectedItem != null)
            {
                if (Vm.SelectedSalesHeader.brokerage_Id.GetValueOrDefault() >= 0)
                {
                    txtBrokerage_Amt.IsEnabled = true;
                }
                else
                    Vm.SelectedSalesHeader.brokerage_amt = null;
            }
            else
                Vm.SelectedSalesHeader.brokerage_amt = null;
        }
    }
}
