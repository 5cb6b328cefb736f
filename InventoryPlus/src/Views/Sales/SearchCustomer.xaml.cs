/*
 * Lets the user browse a customer grid and pick one into the sales view model's SelectedCustomer,
 * showing the customer's photo. On load it refreshes view-model data, hooks Escape to close and
 * puts focus in the grid's search panel. A focused-row change or the row's select button sets
 * SelectedCustomer and calls setPhoto. Enter in the grid selects the first row when none is
 * selected.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Business.Entities;
using DevExpress.Xpf.Grid;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using Entities = Business.Entities.Entities;

namespace InventoryPlus.Views.Sales
{
	public partial class SearchCustomer : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		public SearchCustomer()
		{
			InitializeComponent();
			Loaded += SearchCustomer_Loaded;
		}

		public SalesViewModel Vm
		{
			get { return (SalesViewModel)DataContext; }
		}

		private void SearchCustomer_Loaded(object sender, RoutedEventArgs e)
		{
			Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
			KeyDown += SearchCustomer_KeyDown;
			Vm.LoadRefreshInfo(false, false);
			// If the search panel does not exist yet it is shown instead of focused.
			if (gv.SearchControl == null)
			{
				gv.ShowSearchPanel(true);
				return;
			}
			gv.SearchControl.Focus();
		}

		private void SearchCustomer_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}

		private void textbox_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void setPhoto()
		{
			imgCustomer.Visibility = Visibility.Collapsed;
			// Customers without a photo get a bundled placeholder image.
			if (Vm.SelectedCustomer == null || Vm.SelectedCustomer.photo == null)
			{
				imgCustomer.Source = new BitmapImage(new Uri("/InventoryPlus;component/Images/no_profile_image.png", UriKind.Relative));
				imgCustomer.Visibility = Visibility.Visible;
				return;
			}
			// The photo is a file name under Images\Customers beside the running assembly, for
			// example "c12.jpg" resolves to that folder plus "c12.jpg".
			string photoPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Images\\Customers\\") + Vm.SelectedCustomer.photo;
			imgCustomer.Source = new BitmapImage(new Uri(photoPath));
			imgCustomer.Visibility = Visibility.Visible;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Button button = sender as Button;
			if (button.CommandParameter.ToString() == "select")
			{
				// The row's Id is looked up in CustomerColl so SelectedCustomer is the view
				// model's own instance; if none matches, the photo is left as it was.
				long selectedId = ((Entities.Heads)((GridCellData)button.DataContext).RowData.Row).Id;
				UiServices.SetBusyState();
				Vm.SelectedCustomer = Vm.CustomerColl.Where(s => s.Id == selectedId).FirstOrDefault();
				if (Vm.SelectedCustomer != null)
				{
					setPhoto();
				}
			}
		}

		private void gv_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			if (e.NewRow != null)
			{
				// A focused row that is not a Heads gives null, and the photo is then not updated.
				Vm.SelectedCustomer = e.NewRow as Entities.Heads;
				if (Vm.SelectedCustomer != null)
				{
					setPhoto();
				}
			}
		}

		private void grdCustomer_FilterChanged(object sender, RoutedEventArgs e)
		{
			// After the filter changes, focus moves to the first row.
			gv.FocusedRowHandle = 0;
		}

		private void gv_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Enter with nothing selected selects row 0, then focus moves into the grid view.
				if (grdCustomer.SelectedItems.Count == 0)
				{
					grdCustomer.SelectItem(0);
				}
				grdCustomer.View.Focus();
			}
		}
	}
}
