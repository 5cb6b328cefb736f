namespace InventoryPlus.Library
{
    /// <summary>
    /// The save modes AccountInfoViewModel.Save takes: 1 adds, 2 updates, 3 deletes.
    /// </summary>
    public static class SaveMode
    {
        public const int Add = 1;
        public const int Update = 2;
        public const int Delete = 3;
    }
}
