/*
 * Item picker window that shows the cached items in a grid. When filtering leaves three or fewer
 * rows, it reveals a quantity column and fills in each shown item's stock on a background task. A
 * double-click or Enter on a selected row stores that row's Id in SelectedItem and closes the
 * window, so callers read SelectedItem after the window closes. If the window is closed without a
 * pick, SelectedItem keeps its previous value, which is 0 for a fresh window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Business.Entities.Entities;
using CommonServiceLocator;
using InventoryPlus.Helpers;
using InventoryPlus.Library;
using System.ServiceModel;
using InventoryPlus.ViewModel;
using System.Threading.Tasks;


namespace InventoryPlus.Views
{
    public partial class ItemsSearch : Window
    {
        public long SelectedItem { get; set; }

        public ItemsSearch()
        {
            InitializeComponent();
            this.Loaded+=new RoutedEventHandler(ItemsSearch_Loaded);
            this.KeyDown += new KeyEventHandler(ItemsSearch_KeyDown);
        }
        
        void ItemsSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Rebinds the grid to Utility.Instance.ItemsColl sorted by name.
        /// </summary>
        public void Refresh()
        {
            grdItems.ItemsSource = Utility.Instance.ItemsColl.OrderBy(s => s.name);
        }

        void ItemsSearch_Loaded(object sender, RoutedEventArgs e)
        {
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            if (gv.SearchControl == null)
            {
                gv.ShowSearchPanel(true);         
            }
            else
            {
                gv.SearchControl.Focus();
            }
            Utility.Instance.LoadItemPrice();
        }
        private void GrdItems_FilterChanged(object sender, RoutedEventArgs e)
        {

            try
            {
                // Stock is looked up only for small result sets. For example, a filter that leaves
                // 2 rows shows the qty column and computes stock for those 2 items; at 4 or more
                // rows the column is hidden.
                if (grdItems.VisibleRowCount <= 3)
                {
                    grdItems.Columns["qty"].Visible = true;

                    List<Items> objItems = new List<Items>();
                    for (int i = 0; i < grdItems.VisibleRowCount; i++)
                    {
                        var row = grdItems.GetRow(grdItems.GetRowHandleByVisibleIndex(i));
                        Items item = row as Items;
                        objItems.Add(item);
                    }

                    // The lookup is not awaited, so this handler returns before any qty is filled
                    // in.
                    Task.Factory.StartNew(() => loadStockInHand(objItems));

                }
                else
                {
                    grdItems.Columns["qty"].Visible = false;
                }
            }
            catch (Exception exp)
            {

            }

        }

        public void SelectandClose()
        {

            if (this.grdItems.SelectedItem != null)
            {
                this.SelectedItem = ((Items)this.grdItems.SelectedItem).Id;
                this.Close();
            }
        }

        void loadStockInHand(List<Items> objItems)
        {
            try
            {
                // Items are processed in parallel, and each one writes only its own qty.
                Parallel.ForEach(objItems, objItm =>
                {
                    // qty is reset first, so items whose group keeps no stock (stock type None, the
                    // service items) always show 0.
                    objItm.qty = 0;

                    // The item's group is found by group_Id, and a null group_Id is looked up as
                    // 0.
                    if (Utility.Instance.ItemsGroups.Where(s => s.Id == objItm.group_Id.GetValueOrDefault(0)).FirstOrDefault().stock_type != (int)Utility.StockType.None)
                    {
                        objItm.qty = GalneVexFunc.getStockByQty(objItm);
                    }
                });
                 
            }
            catch (Exception exp)
            {

            }
        }

        public void Dispose()
        {

        }


        private void grdItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.grdItems.SelectedItem != null)
            {

                SelectandClose();
            }
        }

        private void grdItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {

                if (this.grdItems.SelectedItems.Count > 0)
                {
                    // Marking the key handled keeps the grid from doing its own Enter handling
                    // after the pick.
                    e.Handled = true;

                    SelectandClose();
                }
                else
                {
                    // With nothing selected, Enter selects the first row and focuses the grid
                    // view, so a second Enter picks that row.
                    this.grdItems.SelectItem(0);
                    this.grdItems.View.Focus();
                }
            }

        }


    }
}
