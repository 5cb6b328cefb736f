namespace InventoryPlus.DataSet
{
    /// <summary>
    /// The text of one barcode label.
    /// </summary>
    public class BarcodeSticker
    {
        public string BarcodeLabel { get; set; }
        public string company { get; set; }
        public string phone { get; set; }
        public string name { get; set; }
        public string rate { get; set; }
        public string barcode { get; set; }
    }
}
