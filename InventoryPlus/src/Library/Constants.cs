using System.ComponentModel;

namespace InventoryPlus.Library.Constants
{
    /// <summary>
    /// The kinds of report layout, as Reports_Info.report_type stores them.
    /// </summary>
    public enum ReportTypes
    {
        [Description("Sales Bill")]
        SalesBill = 1,
        [Description("Barcode Label")]
        BarcodeLabel = 2,
        [Description("Voucher")]
        Voucher = 3,
        [Description("Adjustment")]
        Adjustment = 4
    }
}
