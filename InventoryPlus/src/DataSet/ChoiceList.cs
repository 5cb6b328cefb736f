namespace InventoryPlus.DataSet
{
    /// <summary>
    /// One choice of a fixed list (an enum value or a report) shown in a combo box.
    /// </summary>
    public class ChoiceList
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
    }
}
