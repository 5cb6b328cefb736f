using System;

namespace InventoryPlus.DataSet
{
    /// <summary>
    /// A company file in the recent list, saved in data\RecentCompannies.xml.
    /// </summary>
    public class RecentCompannies
    {
        public string CompanyName { get; set; }
        public string Path { get; set; }
        public string FinancialYear { get; set; }
        public bool IsDefaultCompany { get; set; }
        public DateTime LastAccessed { get; set; }
    }
}
