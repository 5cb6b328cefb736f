/*
 * Holds one price list: its description, currency code and symbol, and who changed it last. Id is
 * a plain auto-property without change notification.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A price list (selling rate, wholesale ...) and its currency.
    /// </summary>
    public class Price_Informations : PropertyChangedNotification
    {
        public long Id { get; set; }
        public string description { get { return GetValue(() => description); } set { SetValue(() => description, value); } }
        /// <summary>
        /// currency and Currency_Symbol are stored separately, so changing one leaves the other as
        /// it was.
        /// </summary>
        public string currency { get { return GetValue(() => currency); } set { SetValue(() => currency, value); } }
        public string Currency_Symbol { get { return GetValue(() => Currency_Symbol); } set { SetValue(() => Currency_Symbol, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
    }
}
