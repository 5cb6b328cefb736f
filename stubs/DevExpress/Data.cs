// Plain stand-in for the DevExpress data library (not served by any package registry here),
// written for InventoryPlus from how its code uses it. It holds data and raises events; it
// draws nothing new.

namespace DevExpress.Data
{
    /// <summary>The aggregate a summary item computes.</summary>
    public enum SummaryItemType
    {
        Sum,
        Count
    }
}
