/*
 * Holds the rate of one item in one price list, with a tax-inclusive flag, a tax reference and
 * discount limits. Every column but Id notifies bindings through the base class.
 */
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// The rate of one item in one price list, with its tax and discount terms.
    /// </summary>
    public class Item_rates : PropertyChangedNotification
    {
        /// <summary>
        /// Maps Id to the table's rowid column, so the row's key is SQLite's implicit rowid.
        /// </summary>
        [Column("rowid")]
        public long Id { get; set; }
        /// <summary>
        /// item_Id, price_Id and is_tax_inclusive are non-nullable, so an unset row reads 0 and
        /// false rather than null.
        /// </summary>
        public long item_Id { get { return GetValue(() => item_Id); } set { SetValue(() => item_Id, value); } }
        public long price_Id { get { return GetValue(() => price_Id); } set { SetValue(() => price_Id, value); } }
        public decimal? rate { get { return GetValue(() => rate); } set { SetValue(() => rate, value); } }
        public bool is_tax_inclusive { get { return GetValue(() => is_tax_inclusive); } set { SetValue(() => is_tax_inclusive, value); } }
        public long? tax_Id { get { return GetValue(() => tax_Id); } set { SetValue(() => tax_Id, value); } }
        public decimal? max_discount_amt { get { return GetValue(() => max_discount_amt); } set { SetValue(() => max_discount_amt, value); } }
        public decimal? discount_amt { get { return GetValue(() => discount_amt); } set { SetValue(() => discount_amt, value); } }
        public decimal? discount_per { get { return GetValue(() => discount_per); } set { SetValue(() => discount_per, value); } }
    }
}
