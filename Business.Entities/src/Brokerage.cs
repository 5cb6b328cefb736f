/*
 * Holds one broker record (contact details, a ledger head, a type and a value), each kept in the
 * base class's value store so bound views hear every change. Id alone is a plain auto-property, so
 * setting it raises no PropertyChanged.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A broker and how the brokerage on a bill is worked out.
    /// </summary>
    public class Brokerage : PropertyChangedNotification
    {
        public long Id { get; set; }
        public string name { get { return GetValue(() => name); } set { SetValue(() => name, value); } }
        public string phone { get { return GetValue(() => phone); } set { SetValue(() => phone, value); } }
        public string email { get { return GetValue(() => email); } set { SetValue(() => email, value); } }
        public long? Head_Id { get { return GetValue(() => Head_Id); } set { SetValue(() => Head_Id, value); } }
        public int? Type_Id { get { return GetValue(() => Type_Id); } set { SetValue(() => Type_Id, value); } }
        /// <summary>
        /// The property is named value, the same word as a setter's implicit parameter, so inside
        /// this setter value means the incoming value.
        /// </summary>
        public decimal? value { get { return GetValue(() => value); } set { SetValue(() => value, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
    }
}
