/*
 * Holds one unit-of-measure level of an item as a pair of units and quantities. Its Id, name and
 * Sign carry Editable(false), which Dapper's CRUD helpers leave out of inserts and updates.
 */
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// One unit-of-measure level of an item: alt_qty of alt_Unit make base_qty of base_Unit.
    /// </summary>
    public class Item_uom : PropertyChangedNotification
    {
        [Editable(false)]
        public long Id { get; set; }
        public long item_Id { get { return GetValue(() => item_Id); } set { SetValue(() => item_Id, value); } }
        public long base_Unit { get { return GetValue(() => base_Unit); } set { SetValue(() => base_Unit, value); } }
        public long alt_Unit { get { return GetValue(() => alt_Unit); } set { SetValue(() => alt_Unit, value); } }
        /// <summary>
        /// base_qty and alt_qty are non-nullable and read 0 until set.
        /// </summary>
        public decimal base_qty { get { return GetValue(() => base_qty); } set { SetValue(() => base_qty, value); } }
        public decimal alt_qty { get { return GetValue(() => alt_qty); } set { SetValue(() => alt_qty, value); } }
        /// <summary>
        /// name and Sign are only filled when a query returns them, and otherwise read null.
        /// </summary>
        [Editable(false)]
        public string name { get { return GetValue(() => name); } set { SetValue(() => name, value); } }
        [Editable(false)]
        public string Sign { get { return GetValue(() => Sign); } set { SetValue(() => Sign, value); } }
    }
}
