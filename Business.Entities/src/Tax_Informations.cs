/*
 * Holds one tax rate: a description, a nullable percentage, the ledger head its amounts go to, and
 * who changed it last.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A tax rate and the ledger its amounts are posted to.
    /// </summary>
    public class Tax_Informations : PropertyChangedNotification
    {
        public long Id { get; set; }
        public string description { get { return GetValue(() => description); } set { SetValue(() => description, value); } }
        /// <summary>
        /// Reads null until set, which is not the same as a 0% rate.
        /// </summary>
        public decimal? percentage { get { return GetValue(() => percentage); } set { SetValue(() => percentage, value); } }
        public long? tax_head_Id { get { return GetValue(() => tax_head_Id); } set { SetValue(() => tax_head_Id, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
    }
}
