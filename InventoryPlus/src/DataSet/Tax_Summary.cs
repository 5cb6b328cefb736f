namespace InventoryPlus.DataSet
{
    /// <summary>
    /// A line of the tax summary: assessable value and tax at one rate, or a total.
    /// </summary>
    public class Tax_Summary
    {
        public string Particulars { get; set; }
        public decimal AssessableValue { get; set; }
        public decimal Tax_Amount { get; set; }
        public bool bold { get; set; }
    }
}
