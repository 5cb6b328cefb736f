/*
 * Holds one row pairing coupon_Id with item_Id. Each property reads and writes through the base
 * class's GetValue and SetValue, keyed by a lambda that names the property.
 */
using LocalResources;
using System.ComponentModel.DataAnnotations;
using Dapper;


namespace Business.Entities.Entities
{
    public class Discount_Items : PropertyChangedNotification
    {
        /// <summary>
        /// Id is marked as the Dapper key and is mapped to the rowid column rather than to a column
        /// named Id.
        /// </summary>
        [Dapper.Key]
        [Dapper.Column("rowid")]
        public int Id
        {
            get => GetValue(() => Id);
            set => SetValue(() => Id, value);
        }
        public long coupon_Id
        {
            get => GetValue(() => coupon_Id);
            set => SetValue(() => coupon_Id, value);
        }
        /// <summary>
        /// item_Id is a non-nullable long, so Required never sees null and a value of 0 passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceType = typeof(ErrorResources), ErrorMessageResourceName = "RequiredField")]
        public long item_Id
        {
            get => GetValue(() => item_Id);
            set => SetValue(() => item_Id, value);
        }
    
    }
}
