/*
 * Holds one quick-link entry: an item, an image source text and a caption. It also has the item's
 * name, which carries Editable(false), so Dapper's CRUD helpers leave it out of writes.
 */
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// An item on the sales screen's quick-link bar.
    /// </summary>
    public class sales_quicklink : PropertyChangedNotification
    {
        public long Item_Id { get { return GetValue(() => Item_Id); } set { SetValue(() => Item_Id, value); } }
        public string src { get { return GetValue(() => src); } set { SetValue(() => src, value); } }
        public string text { get { return GetValue(() => text); } set { SetValue(() => text, value); } }
        [Editable(false)]
        public string Item_Name { get { return GetValue(() => Item_Name); } set { SetValue(() => Item_Name, value); } }
    }
}
