namespace InventoryPlus.Classes.Constants
{
    /// <summary>
    /// The save types the stock journal's Save takes: 1 inserts, 2 updates and 3 deletes.
    /// </summary>
    public enum EnumDbOperation
    {
        INSERT = 1,
        UPDATE = 2,
        DELETE = 3
    }
}
