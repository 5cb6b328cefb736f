/*
 * Holds the name, address and contact details printed for one sales bill, identified by bill
 * number, date, ledger head and type. There is no Id, so every property, the key fields included,
 * notifies bindings when set.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// The name and address printed on a sales bill when it differs from the ledger's.
    /// </summary>
    public class Sales_address : PropertyChangedNotification
    {
        /// <summary>
        /// bill_no and Head_Id are non-nullable longs and read 0 until set, while bill_dt reads
        /// null.
        /// </summary>
        public long bill_no { get { return GetValue(() => bill_no); } set { SetValue(() => bill_no, value); } }
        public DateTime? bill_dt { get { return GetValue(() => bill_dt); } set { SetValue(() => bill_dt, value); } }
        public long Head_Id { get { return GetValue(() => Head_Id); } set { SetValue(() => Head_Id, value); } }
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        /// <summary>
        /// Name and Email are capitalised unlike the other columns, and Dapper matches column names
        /// to properties without regard to case.
        /// </summary>
        public string Name { get { return GetValue(() => Name); } set { SetValue(() => Name, value); } }
        public string Address1 { get { return GetValue(() => Address1); } set { SetValue(() => Address1, value); } }
        public string Address2 { get { return GetValue(() => Address2); } set { SetValue(() => Address2, value); } }
        public string city { get { return GetValue(() => city); } set { SetValue(() => city, value); } }
        public string state { get { return GetValue(() => state); } set { SetValue(() => state, value); } }
        public string country { get { return GetValue(() => country); } set { SetValue(() => country, value); } }
        public string zipcode { get { return GetValue(() => zipcode); } set { SetValue(() => zipcode, value); } }
        public string phone { get { return GetValue(() => phone); } set { SetValue(() => phone, value); } }
        public string Email { get { return GetValue(() => Email); } set { SetValue(() => Email, value); } }
    }
}
