/*
 * Runs Dapper queries built from SQLHelper format strings to look up a batch number's value and to
 * turn an item's batch rows into Sales_Ledger entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using Dapper;
using System.Data;

namespace InventoryPlus.Helpers
{
	public partial class GalneVexFunc
	{
		public static long? getItemByBatchNo(string batchNo)
		{
			// Single quotes are doubled before formatting, so AB'1 becomes the literal AB''1; only
			// the first row is kept, giving null when none match.
			var item = DBHelper.Instance.DbConnection.Query<long?>(String.Format(SQLHelper.SQL_GetBarcodeByBatchNo, batchNo == null ? null : batchNo.Replace("'", "''"))).FirstOrDefault();
			if (item != null)
			{
				return item;
			}
			return null;
		}
		public static List<DataSet.Sales_Ledger> getBatchInSalesInvoice(Business.Entities.Entities.Items selectedItem)
		{
			// When a row's rate is null, both rate and selling_rate fall back to the item's
			// selling_rate, and discount falls back to 0.
			var ledgers = DBHelper.Instance.DbConnection.Query(String.Format(SQLHelper.SQL_GetBatchInSalesInvoice, selectedItem.Id)).Select(s => new DataSet.Sales_Ledger()
		{
			Id = selectedItem.Id,
			item_name = selectedItem.name,
			min_qty = selectedItem.reorder_level,
			rack_no = selectedItem.rack_no,
			qty = Convert.ToDecimal(s.qty),
			rate = s.rate ?? selectedItem.selling_rate,
			selling_rate = s.rate ?? selectedItem.selling_rate,
			mrp = Convert.ToDecimal(s.mrp),
			discount = s.discount ?? 0,
			batch_no = s.batch_no,
			batch_dt = !(s.batch_dt == null) ? Convert.ToDateTime(s.batch_dt) : (DateTime?)null,
			uom = s.uom,
			purchase_uom = s.uom,
		}).ToList();
			return ledgers;
		}
	}
}
