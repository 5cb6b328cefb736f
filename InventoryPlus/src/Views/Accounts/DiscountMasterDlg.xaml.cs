/*
 * Code-behind for a dialog that creates, edits and deletes discount coupons through a
 * DiscountViewModel reached via DataContext, sharing state through Vm.SelectedItem and
 * Vm.DiscountItemId. Loading sets the currency label, calls onLoad and then resets the form to a
 * blank coupon with a freshly generated code. Save runs a chain of field checks, then updates an
 * existing coupon with Save(2) or inserts a new one with Save(1) after a case-insensitive name
 * check. Delete flags the coupon and also saves with mode 2. Selection handlers show, hide and
 * repurpose input rows according to the discount type and what it applies to.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;

namespace InventoryPlus.Views.Accounts
{
    /// <summary>
    /// Interaction logic for DiscountMasterDlg.xaml
    /// </summary>
    public partial class DiscountMasterDlg
    {
        public DiscountMasterDlg()
        {
            InitializeComponent();
            // Loaded, not the constructor, runs onLoad and the first form reset, so both happen
            // once the window is shown.
            Loaded += DiscountMasterDlg_Loaded;
            KeyDown += DiscountMasterDlg_KeyDown;
        }

        void DiscountMasterDlg_KeyDown(object sender, KeyEventArgs e)
        {
            // The bitwise test only requires Control to be among the held modifiers, so
            // Ctrl+Shift+F also matches.
            if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                // The first press only opens the grid's search panel; later presses move focus
                // into the search box that already exists.
                if (grdCoupon.View.SearchControl == null)
                {
                    grdCoupon.View.ShowSearchPanel(true);
                    return;
                }
                grdCoupon.View.SearchControl.Focus();
            }
        }

        void DiscountMasterDlg_Loaded(object sender, RoutedEventArgs e)
        {
            lblCurrency.Content = Library.Utility.Instance.CompanySettings.Currency_Formal_Name;
            // onLoad runs before RefreshScreen because RefreshScreen replaces Vm.SelectedItem with
            // a new coupon.
            Vm.onLoad();
            RefreshScreen();
            cmbSelectItems.ItemsSource = Library.Utility.Instance.ItemsColl;
        }

        /// <summary>
        /// A DataContext that is not a DiscountViewModel throws InvalidCastException here; a null
        /// DataContext returns null, and the member access that follows then fails.
        /// </summary>
        public ViewModel.DiscountViewModel Vm
        {
            get { return (ViewModel.DiscountViewModel)DataContext; }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            RefreshScreen();
        }

        /// <summary>
        /// Called on load, by New, and after every delete or save, so the form always returns to a
        /// new, unsaved coupon.
        /// </summary>
        private void RefreshScreen()
        {
            cmbSelectItems.Visibility = System.Windows.Visibility.Hidden;
            // Both usage limits start at -1, not 0, so a new coupon passes the two zero checks in
            // btnSave_Click unless the user enters 0.
            Vm.SelectedItem = new Business.Entities.Entities.Discount_Coupon { coupon_can_be_used = -1, coupon_can_be_used_by_user = -1, claim_Count = 0 };
            Vm.DiscountItemId = null;
            txtName.Focus();
            GenerateCode();
            cmbCoupon_can_be_used.SelectedIndex = 0;
            cmbCoupon_can_be_used_by_user.SelectedIndex = 0;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Unlike save, the null check here comes before the access check.
            if (Vm.SelectedItem == null) return;
            if (!Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied,
                   MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Delete + " " + Vm.SelectedItem.name,
                     LocalResources.MessageResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Hand,
                     MessageBoxResult.No) == MessageBoxResult.No)
                return;
            // The coupon is only flagged, then saved with mode 2, the same mode an update uses.
            Vm.SelectedItem.isDeleted = true;
            Vm.Save(2);
            MessageBox.Show(LocalResources.MessageResources.Deleted_Sucessfully, LocalResources.MessageResources.Saved);
            RefreshScreen();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!Library.Utility.Instance.GrantAccess(Library.Utility.AccessRights.MasterEntryContributor))
            {
                MessageBox.Show(LocalResources.MessageResources.User_access_Denied, LocalResources.MessageResources.Access_denied,
                   MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (Vm.SelectedItem == null) return;
            if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(LocalResources.MessageResources.Name_Cannot_Be_Blank, LocalResources.MessageResources.Message,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Each check from here on stops the save silently, without a message, and reports only
            // the first failure, by moving focus to the offending control.
            if (cmbDiscountType.SelectedIndex <= -1) return;
            if (Vm.SelectedItem.coupon_can_be_used == 0)
            {
                cmbCoupon_can_be_used.Focus();
                return;
            }
            if (Vm.SelectedItem.coupon_can_be_used_by_user == 0)
            {
                cmbCoupon_can_be_used_by_user.Focus();
                return;
            }

            // Type 2 is the mode cmbDiscountType_SelectionChanged gives a percent mask capped at
            // 100; it also needs a nonzero maximum discount.
            if (Vm.SelectedItem.discount_type == 2 && Vm.SelectedItem.upto_max_discount == 0)
            {
                txtMaxPercentDiscount.Focus();
                return;
            }
            // A null on_amount is not equal to 0 under lifted comparison, so it passes this check;
            // the check at 136 then treats it as 0.
            if (Vm.SelectedItem.discount_type_on == 2 && Vm.SelectedItem.on_amount == 0)
            {
                txtOverAmt.Focus();
                return;
            }
            // For types 3 and 4, a null DiscountItemId counts as 0, so a group or item must be
            // picked.
            if (Vm.SelectedItem.discount_type_on == 3 && (Vm.DiscountItemId ?? 0) == 0)
            {
                cmbSelectItems.Focus();
                return;
            }
            if (Vm.SelectedItem.discount_type_on == 4 && (Vm.DiscountItemId ?? 0) == 0)
            {
                cmbSelectItems.Focus();
                return;
            }
            // For type 1 on an amount threshold, the discount may not exceed that amount: 150 on
            // an on_amount of 100 refocuses txtDiscount, while 100 on 100 passes.
            if (Vm.SelectedItem.discount_type == 1 && Vm.SelectedItem.discount_type_on == 2)
            {
                if (Vm.SelectedItem.discount > (Vm.SelectedItem.on_amount ?? 0))
                {
                    txtDiscount.Focus();
                    return;
                }
            }

            // A positive Id marks a stored coupon; only new coupons go through the name-uniqueness
            // check below.
            if (Vm.SelectedItem != null && Vm.SelectedItem.Id > 0)
            {
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Update + " - " + Vm.SelectedItem.name,
                   LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question)
                    == MessageBoxResult.No)
                    return;
                Vm.Save(2);
                MessageBox.Show(LocalResources.MessageResources.Updated_Sucessfully, LocalResources.MessageResources.Saved);
            }
            else
            {
                // Names are compared trimmed and upper-cased, so " summer " collides with an
                // existing "SUMMER".
                if (Vm.SelectedItem != null && !string.IsNullOrWhiteSpace(Vm.SelectedItem.name) &&
                    Vm.DiscountCouponColl.Where(s => s.name.Trim().ToUpper() == Vm.SelectedItem.name.Trim().ToUpper()).Count() > 0)
                {
                    MessageBox.Show(LocalResources.MessageResources.Name_Already_Exists, LocalResources.MessageResources.NotSaved);
                    return;
                }
                if (MessageBox.Show(LocalResources.MessageResources.Do_you_want_to_Save + " " + Vm.SelectedItem.name,
                       LocalResources.MessageResources.Message, MessageBoxButton.YesNo, MessageBoxImage.Question)
                        == MessageBoxResult.No)
                    return;
                Vm.Save(1);
                MessageBox.Show(LocalResources.MessageResources.Added_Sucessfully, LocalResources.MessageResources.Saved);
            }
            RefreshScreen();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The IsLoaded guard ignores selection events raised while the XAML is still initializing.
        /// The handler first hides every optional control and collapses the item row, then shows
        /// only what the current discount_type_on needs.
        /// </summary>
        private void cmbDiscount_type_on_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!IsLoaded) return;
            lblItem.Visibility = System.Windows.Visibility.Hidden;
            cmbSelectItems.Visibility = System.Windows.Visibility.Hidden;
            lblCurrency.Visibility = System.Windows.Visibility.Hidden;
            txtOverAmt.Visibility = System.Windows.Visibility.Hidden;
            rowSelectItem.Height = new GridLength(0);
            // Value 3 fills the shared combo with item groups shown by group_name, and value 4
            // fills it with items shown by name. Both use Id as the value and preselect
            // Vm.DiscountItemId.
            if (Vm.SelectedItem.discount_type_on == 3)
            {
                rowSelectItem.Height = new GridLength(30);
                lblItem.Visibility = System.Windows.Visibility.Visible;
                cmbSelectItems.Visibility = System.Windows.Visibility.Visible;
                lblItem.Content = LocalResources.LabelResources.Groups;
                cmbSelectItems.ItemsSource = Library.Utility.Instance.ItemsGroups;
                cmbSelectItems.DisplayMember = "group_name";
                cmbSelectItems.ValueMember = "Id";
                cmbSelectItems.EditValue = Vm.DiscountItemId;
                cmbSelectItems.UpdateLayout();
            }
            if (Vm.SelectedItem.discount_type_on == 4)
            {
                rowSelectItem.Height = new GridLength(30);
                lblItem.Visibility = System.Windows.Visibility.Visible;
                cmbSelectItems.Visibility = System.Windows.Visibility.Visible;
                lblItem.Content = LocalResources.LabelResources.Material;
                cmbSelectItems.ItemsSource = Library.Utility.Instance.ItemsColl;
                cmbSelectItems.DisplayMember = "name";
                cmbSelectItems.ValueMember = "Id";
                cmbSelectItems.EditValue = Vm.DiscountItemId;
                cmbSelectItems.UpdateLayout();
            }
            if (Vm.SelectedItem.discount_type_on == 2)
            {
                lblCurrency.Visibility = System.Windows.Visibility.Visible;
                txtOverAmt.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            GenerateCode();
        }

        /// <summary>
        /// GetRandomFileName gives a random name in 8.3 form. With the dot removed and the text
        /// upper-cased, its first four characters join eight digits into a 12-character code, for
        /// example "ab3x9k2q.w1z" becomes "AB3X" + "00001234".
        /// </summary>
        public void GenerateCode()
        {
            string random = System.IO.Path.GetRandomFileName();
            random = random.Replace(".", "").ToUpper();
            txtCode.Text = random.Substring(0, 4) + Get8Digits();
        }

        public string Get8Digits()
        {
            // Four bytes from the cryptographic generator read as a UInt32 range from 0 to
            // 4,294,967,295 before the remainder below trims them.
            var bytes = new byte[4];
            var rng = RandomNumberGenerator.Create();
            uint random;
            rng.GetBytes(bytes);
            // The remainder is below 100,000,000, and D8 pads it with zeros to eight digits, so
            // 1234 becomes "00001234".
            random = BitConverter.ToUInt32(bytes, 0) % 100000000; // 100,000,000
            return String.Format("{0:D8}", random);
        }

        private void cmbDiscountType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!IsLoaded) return;
            // Defaults are restored first (two-decimal mask, no practical maximum, percent row
            // collapsed), so switching away from type 2 undoes its settings.
            rowMaxPercentDiscount.Height = new GridLength(0);
            txtDiscount.Mask = "N2";
            txtDiscount.DisplayFormatString = "N2";
            txtDiscount.MaxValue = Int32.MaxValue;
            if (Vm.SelectedItem.discount_type == 2)
            {
                rowMaxPercentDiscount.Height = new GridLength(30);
                txtDiscount.Mask = "p";
                txtDiscount.DisplayFormatString = "p";
                txtDiscount.MaxValue = 100;
            }
        }

        /// <summary>
        /// Both combo texts are parsed on every call. Text that is not a whole number leaves the
        /// coupon's earlier value in place.
        /// </summary>
        private void cmbCoupon_can_be_used_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            int n;
            if (cmbCoupon_can_be_used.Text != null && int.TryParse(cmbCoupon_can_be_used.Text, out n))
            {
                Vm.SelectedItem.coupon_can_be_used = n;
            }
            if (cmbCoupon_can_be_used_by_user.Text != null && int.TryParse(cmbCoupon_can_be_used_by_user.Text, out n))
            {
                Vm.SelectedItem.coupon_can_be_used_by_user = n;
            }
        }

        private void grdCoupon_SelectionChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            // Both combos go back to their first entry, then take the stored counts as text, so a
            // stored -1 leaves the first entry showing.
            cmbCoupon_can_be_used.SelectedIndex = 0;
            cmbCoupon_can_be_used_by_user.SelectedIndex = 0;
            if (Vm.SelectedItem.coupon_can_be_used != -1)
                cmbCoupon_can_be_used.Text = Vm.SelectedItem.coupon_can_be_used.ToString();
            if (Vm.SelectedItem.coupon_can_be_used_by_user != -1)
                cmbCoupon_can_be_used_by_user.Text = Vm.SelectedItem.coupon_can_be_used_by_user.ToString();
        }
    }
}
