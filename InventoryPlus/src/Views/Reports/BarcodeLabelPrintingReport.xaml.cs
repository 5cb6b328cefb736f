/*
 * Builds barcode sticker labels and shows them in a report preview. On load the window fills the
 * item list and the page-size layouts and keeps Print disabled. Print is enabled when, in material
 * mode, an item with a barcode is picked, or, in barcode mode, the barcode box loses focus. Print
 * loads the layout for the chosen page size, binds it to the stickers from getSticker, which
 * repeats one sticker as many times as the count box says, and opens a modal preview.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Business.Entities;
using Entities = Business.Entities.Entities;
using System.Collections.Generic;
using System.Collections;
using InventoryPlus.DataSet;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;
using InventoryPlus.Library;

namespace InventoryPlus.Views.Reports
{
	public partial class BarcodeLabelPrintingReport : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		public BarcodeLabelPrintingReport()
		{
			InitializeComponent();
			Loaded += BarcodeLabelPrintingReport_Loaded;
		}

		private void BarcodeLabelPrintingReport_Loaded(object sender, RoutedEventArgs e)
		{
			// Print stays off until cmbItems_SelectedIndexChanged or TextBox_LostFocus finds a
			// usable source.
			btnPrint.IsEnabled = false;
			cmbItems.ItemsSource = Utility.Instance.ItemsColl;
			cmbItems.Focus();
			cmbPageSize.ItemsSource = (IEnumerable)Utility.Instance.GetReportCollection(2);
			// Selecting index 0 ensures btnPrint_Click has a SelectedValue to turn into a layout
			// id.
			cmbPageSize.SelectedIndex = 0;
		}

		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			// Printing is skipped without an item in material mode or without label text in
			// barcode mode.
			if (rbtnMaterial.IsChecked.Value && cmbItems.SelectedIndex == -1)
			{
				return;
			}
			if (rbtnBarcode.IsChecked.Value && txtLabel.Text.Length == 0)
			{
				return;
			}
			UiServices.SetBusyState();
			// The selected page-size value, converted to a long, picks which layout stream to
			// load.
			Stream layout = Utility.Instance.GetReportFile(Convert.ToInt64(cmbPageSize.SelectedValue));
			XtraReport report = new XtraReport();
			report.LoadLayout(layout);
			report.DataSource = getSticker();
			DxPreview preview = new DxPreview();
			preview.PreviewControl.DocumentSource = report;
			// Pages are built before the modal preview opens; the true argument asks DevExpress to
			// build them in the background.
			report.CreateDocument(true);
			preview.ShowDialog();
		}

		private List<BarcodeSticker> getSticker()
		{
			List<BarcodeSticker> stickers = new List<BarcodeSticker>();
			// One sticker is added per count, so a count of 3 yields three identical stickers.
			for (int i = 1; i <= Convert.ToInt16(txtCount.Text); i++)
			{
				BarcodeSticker sticker = new BarcodeSticker();
				// The label is prefix, label and suffix joined, for example "A" + "Pen" + "-1"
				// gives "APen-1".
				sticker.BarcodeLabel = txtPrefix.Text + txtLabel.Text + txtSufix.Text;
				sticker.company = Utility.Instance.CompanySettings.name;
				sticker.phone = Utility.Instance.CompanySettings.phone;
				// The selected item is used only in material mode; in barcode mode item is null
				// and the else branch runs.
				Entities.Items item = rbtnMaterial.IsChecked.Value ? cmbItems.SelectedItem as Entities.Items : null;
				if (item != null && item.barcode != null && item.barcode.Length > 0)
				{
					// A typed rate overrides the item's selling rate; either way the currency name
					// and a space come first, and a null selling rate prints as 0 in "N" format.
					if (txtRate.Text.Length > 0)
					{
						sticker.rate = Utility.Instance.CompanySettings.Currency_Formal_Name + " " + txtRate.Text.Trim();
					}
					else
					{
						sticker.rate = Utility.Instance.CompanySettings.Currency_Formal_Name + " " + item.selling_rate.GetValueOrDefault(decimal.Zero).ToString("N");
					}
					sticker.name = item.name;
					sticker.barcode = item.barcode;
				}
				else
				{
					// Without an item barcode, the typed barcode and rate are used as they are,
					// with no currency prefix and no name.
					sticker.barcode = txtBarcode.Text;
					sticker.rate = txtRate.Text;
				}
				stickers.Add(sticker);
			}
			return stickers;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// In barcode mode the typed barcode becomes the label, which satisfies the check in
			// btnPrint_Click.
			if (rbtnBarcode.IsChecked.Value)
			{
				txtLabel.Text = txtBarcode.Text;
				btnPrint.IsEnabled = true;
			}
		}

		private void cmbBarcodeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void cmbPageSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void cmbItems_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			// In material mode, the label and Print are reset first so a new item without a
			// barcode leaves printing disabled.
			if (rbtnMaterial.IsChecked.Value)
			{
				txtLabel.Text = "";
				btnPrint.IsEnabled = false;
				Entities.Items item = cmbItems.SelectedItem as Entities.Items;
				// The item is fetched again by Id to read its barcode and selling rate.
				item = item == null ? null : Utility.Instance.getItem(item.Id);
				if (item != null && item.barcode != null && item.barcode.Length > 0)
				{
					txtBarcode.Text = "";
					txtLabel.Text = item.name;
					btnPrint.IsEnabled = true;
					txtRate.Text = item.selling_rate.GetValueOrDefault(decimal.Zero).ToString("N");
				}
			}
		}
	}
}
