/*
 * Code-behind for a dialog that edits one sales line held in sv, using the SalesViewModel in Vm
 * for settings, custom-field definitions and price lists. When the window loads it reveals
 * optional rows and binds the price list combo to the line. After that, the unit and price-list
 * handlers rewrite the line's quantity limits, rate and discount. Both sv and Vm are read from
 * Loaded on, so callers must assign them before the window is shown. Escape closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using InventoryPlus.ViewModel;
using InventoryPlus.DataSet;
using Business.Entities.Entities;
using InventoryPlus.Library;
using Common.Utilities;
using DevExpress.Xpf.Editors;
using LocalResources;
using System.Windows.Controls.Primitives;

namespace InventoryPlus.Views.Sales
{
    public partial class SalesItem : Window
    {
        /// <summary>
        /// The sales line being edited; the handlers below write its discount, unit_qty,
        /// convertion_unit and mrp directly.
        /// </summary>
        public InventoryPlus.DataSet.Sales_Ledger sv;
        public List<Item_uom> uom;
        public SalesItem()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SalesItem_Loaded);
        }

        public SalesViewModel Vm { get; set; }

        void SalesItem_Loaded(object sender, RoutedEventArgs e)
        {
            this.KeyDown += new KeyEventHandler(SalesItem_KeyDown);
            // A row height of 30 reveals the profit margin row; otherwise it keeps the height set
            // in XAML.
            if (Vm.DefaultSettings.show_Item_profile_margin_in_Sales)
            {
                rowShowProfitMargin.Height = new GridLength(30);
            }
            AdditionalFieldsDisplay();

            // The combo binds against the current line, while its list of choices comes from the
            // view model.
            cmbPriceInformations.DataContext = sv;
            cmbPriceInformations.ItemsSource = Vm.PriceInformationsColl;
        }

        void SalesItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Shows a label and text box for each custom field whose Id is 1 to 5, with the label text
        /// taken from fld.label. Fields 1 and 2 share rowfld1, 3 and 4 share rowfld2, and 5 uses
        /// rowfld3, so a row opens when either of its fields exists. Ids outside 1 to 5 are
        /// ignored.
        /// </summary>
        private void AdditionalFieldsDisplay()
        {
            foreach (var fld in Vm.CustomfieldSalesDetailsColl)
            {
                if (fld.Id == 1)
                {
                    rowfld1.Height = new GridLength(30);
                    lblFld1.Content = fld.label;
                    lblFld1.Visibility = System.Windows.Visibility.Visible;
                    txtFld1.Visibility = System.Windows.Visibility.Visible;

                }
                if (fld.Id == 2)
                {
                    rowfld1.Height = new GridLength(30);
                    lblFld2.Content = fld.label;
                    lblFld2.Visibility = System.Windows.Visibility.Visible;
                    txtFld2.Visibility = System.Windows.Visibility.Visible;

                }
                if (fld.Id == 3)
                {
                    rowfld2.Height = new GridLength(30);
                    lblFld3.Content = fld.label;
                    lblFld3.Visibility = System.Windows.Visibility.Visible;
                    txtFld3.Visibility = System.Windows.Visibility.Visible;

                }
                if (fld.Id == 4)
                {
                    rowfld2.Height = new GridLength(30);
                    lblFld4.Content = fld.label;
                    lblFld4.Visibility = System.Windows.Visibility.Visible;
                    txtFld4.Visibility = System.Windows.Visibility.Visible;

                }
                if (fld.Id == 5)
                {
                    rowfld3.Height = new GridLength(30);
                    lblFld5.Content = fld.label;
                    lblFld5.Visibility = System.Windows.Visibility.Visible;
                    txtFld5.Visibility = System.Windows.Visibility.Visible;
                }


            }
        }

        private void cmbSellUnit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Changes raised before Loaded are ignored, so the initial binding of uom does
            // not reset the discount or the rate.
            if (this.IsLoaded == false) return;

            // With no unit chosen, or a line whose type is not "S", only the quantity cap changes,
            // and it is set to the stock on hand.
            if (cmbSellUnit.SelectedItem == null || sv.type != "S")
            {
                txtUnitSellQty.MaxValue = sv.stock_qty;
            }
            else
            {
                // Quantity and rate stay locked unless the check below finds that the chosen unit
                // differs from the line's saved unit.
                txtUnitSellQty.IsReadOnly = true;
                txtSellingRate.IsReadOnly = true;
                // The cap is the converted quantity when sv flags a unit update, else the plain
                // stock.
                if (sv.ISUOMUpdateRequired)
                {
                    txtUnitSellQty.MaxValue = sv.convertion_unit;
                }
                else
                {
                    txtUnitSellQty.MaxValue = sv.stock_qty;
                }

                txtUnitSellQty.Value = sv.qty;
                txtSellingRate.Value=sv.rate;
                txtStockInHand.Text = sv.stock_qty.GetValueOrDefault(0).ToString();
                var selectedUnit = (Item_uom)cmbSellUnit.SelectedItem;
                // Looks up the chosen unit in the item's own unit list; if the item has no such
                // unit, nothing further changes.
                Item_uom baseUOM = sv.item.item_uom.Where(s => s.alt_Unit == selectedUnit.alt_Unit).FirstOrDefault();               
                if (baseUOM != null)
                {
                    // EditValue holds the unit id (alt_Unit, per ValueMember) and is compared
                    // with sv.uom as text.
                    if (cmbSellUnit.EditValue.ToString() != sv.uom.GetValueOrDefault(0).ToString() && cmbSellUnit.IsEnabled)
                    {
                        // Switching units clears the discount and converts stock into the new
                        // unit. For stock 10 and alt_qty 12, convertion_unit becomes 120, which is
                        // also the new quantity cap.
                        sv.discount = 0M;
                        sv.unit_qty = baseUOM.alt_qty;
                        sv.convertion_unit = (sv.stock_qty * baseUOM.alt_qty);
                        txtUnitSellQty.MaxValue = (sv.convertion_unit);
                        txtUnitSellQty.IsReadOnly = false;
                        txtSellingRate.IsReadOnly = false;
                        // The new rate is selling_rate divided by Utility's factor for this item
                        // and unit, rounded to the company's currency decimals. A rate of 60 with
                        // a factor of 12 and 2 decimals gives 5.00.
                        sv.mrp = Math.Round(Convert.ToDecimal(sv.selling_rate / Utility.Instance.getItemUOM(sv.item, baseUOM.alt_Unit)), Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace);
                        txtSellingRate.Value = sv.mrp.GetValueOrDefault(0);
                        txtStockInHand.Text=sv.convertion_unit.GetValueOrDefault(0).ToString();
                    }
                }
            }

        }

        private void cmbPriceInformations_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Acts only on a real change between two non-null values, compared as text.
            if (e.OldValue == null || e.NewValue == null || e.OldValue.ToString() == e.NewValue.ToString()) return;
            // Existing lines keep their rate. For new lines the rate is refreshed first, then the
            // line amount, then the invoice totals, in that order.
            if (sv.IsNewEntry)
            {
                Vm.RefreshSellingRate(sv,sv.item);
                Vm.CalculateItemAmount(sv);
                Vm.CalcualteTotalAmount();
            }
          
        }
     
    }
}
