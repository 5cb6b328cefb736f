/*
 * Holds the header of one sales bill or return: number, date and reference, customer head and
 * type, and the amounts paid by cheque, cash, bank and card. It also keeps the rounding and net
 * totals, a broker and brokerage amount, a note and coupon code, audit fields and five spare
 * texts. The Editable(false) properties at the end hang related data on the header (price list,
 * creating and modifying users, printed address and invoice lines), which the Dapper CRUD helpers
 * leave out of inserts and updates.
 */
using System;
using Dapper;
using System.Collections.Generic;

namespace Business.Entities.Entities
{
    /// <summary>
    /// Header of a sales bill or sales return (type 'S' or 'C'), with its payment split.
    /// </summary>
    public class Sales_header : PropertyChangedNotification
    {
        /// <summary>
        /// bill_no and Head_Id are non-nullable longs and bill_dt is a non-nullable DateTime, so an
        /// unset header reads 0 and DateTime.MinValue.
        /// </summary>
        public long bill_no { get { return GetValue(() => bill_no); } set { SetValue(() => bill_no, value); } }
        public DateTime bill_dt { get { return GetValue(() => bill_dt); } set { SetValue(() => bill_dt, value); } }
        public string ref_no { get { return GetValue(() => ref_no); } set { SetValue(() => ref_no, value); } }
        public long Head_Id { get { return GetValue(() => Head_Id); } set { SetValue(() => Head_Id, value); } }
        public string type { get { return GetValue(() => type); } set { SetValue(() => type, value); } }
        /// <summary>
        /// The four payment amounts are separate nullable columns, and nothing in this class adds
        /// them up or checks them against net_amount.
        /// </summary>
        public decimal? cheque_amt { get { return GetValue(() => cheque_amt); } set { SetValue(() => cheque_amt, value); } }
        public decimal? cash_amt { get { return GetValue(() => cash_amt); } set { SetValue(() => cash_amt, value); } }
        public decimal? bank_other_amt { get { return GetValue(() => bank_other_amt); } set { SetValue(() => bank_other_amt, value); } }
        public decimal? creditcard_amt { get { return GetValue(() => creditcard_amt); } set { SetValue(() => creditcard_amt, value); } }
        public decimal? rounded_amt { get { return GetValue(() => rounded_amt); } set { SetValue(() => rounded_amt, value); } }
        public decimal? net_amount { get { return GetValue(() => net_amount); } set { SetValue(() => net_amount, value); } }
        public decimal? alt_net_amount { get { return GetValue(() => alt_net_amount); } set { SetValue(() => alt_net_amount, value); } }
        public long? brokerage_Id { get { return GetValue(() => brokerage_Id); } set { SetValue(() => brokerage_Id, value); } }
        public decimal? brokerage_amt { get { return GetValue(() => brokerage_amt); } set { SetValue(() => brokerage_amt, value); } }
        public string note { get { return GetValue(() => note); } set { SetValue(() => note, value); } }
        /// <summary>
        /// discount_coupon holds text, not a numeric id.
        /// </summary>
        public string discount_coupon { get { return GetValue(() => discount_coupon); } set { SetValue(() => discount_coupon, value); } }
        public long? createdBy { get { return GetValue(() => createdBy); } set { SetValue(() => createdBy, value); } }
        public DateTime? createdOn { get { return GetValue(() => createdOn); } set { SetValue(() => createdOn, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
        /// <summary>
        /// modifiedCount is a nullable long, and nothing here increments it when modifiedOn or
        /// modifiedBy change.
        /// </summary>
        public long? modifiedCount { get { return GetValue(() => modifiedCount); } set { SetValue(() => modifiedCount, value); } }
        public string fld1 { get { return GetValue(() => fld1); } set { SetValue(() => fld1, value); } }
        public string fld2 { get { return GetValue(() => fld2); } set { SetValue(() => fld2, value); } }
        public string fld3 { get { return GetValue(() => fld3); } set { SetValue(() => fld3, value); } }
        public string fld4 { get { return GetValue(() => fld4); } set { SetValue(() => fld4, value); } }
        public string fld5 { get { return GetValue(() => fld5); } set { SetValue(() => fld5, value); } }
        [Editable(false)]
        public long? price_Id { get { return GetValue(() => price_Id); } set { SetValue(() => price_Id, value); } }
        /// <summary>
        /// CreatedUser and ModifiedUser are not filled from createdBy and modifiedBy by this class,
        /// so they stay null until something assigns them.
        /// </summary>
        [Editable(false)]
        public Users CreatedUser { get { return GetValue(() => CreatedUser); } set { SetValue(() => CreatedUser, value); } }
        [Editable(false)]
        public Users ModifiedUser { get { return GetValue(() => ModifiedUser); } set { SetValue(() => ModifiedUser, value); } }
        [Editable(false)]
        public Sales_address Sales_Address { get { return GetValue(() => Sales_Address); } set { SetValue(() => Sales_Address, value); } }
        /// <summary>
        /// The list is held by reference, so adding or removing lines raises no PropertyChanged,
        /// and only assigning a new list does.
        /// </summary>
        [Editable(false)]
        public List<Sales_invoice> Sales_invoice { get { return GetValue(() => Sales_invoice); } set { SetValue(() => Sales_invoice, value); } }
    }
}
