using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// A broker's brokerage over a period, or one bill of it in the detailed report.
    /// </summary>
    public class BrokerageReport
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string type { get; set; }
        public string TypeDetails { get; set; }
        public long bill_no { get; set; }
        public DateTime? bill_dt { get; set; }
        public decimal? net_amount { get; set; }
        public decimal? qty { get; set; }
        public decimal? brokerage_amt { get; set; }
        public decimal? TotalAmount { get; set; }
    }
}
