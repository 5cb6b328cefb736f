/*
 * Holds one discount coupon row. That covers its code and name, the kind of discount and what it
 * applies to, the window it is valid in, how many claims are allowed overall and per user, the
 * count so far, and audit fields. Every column but Id goes through the base class's value store,
 * so changes notify bindings, while Id is a plain auto-property.
 */
using System;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A discount coupon: amount or percentage, its validity and how often it may be claimed.
    /// </summary>
    public class Discount_Coupon : PropertyChangedNotification
    {
        public long Id { get; set; }
        public string code { get { return GetValue(() => code); } set { SetValue(() => code, value); } }
        public string name { get { return GetValue(() => name); } set { SetValue(() => name, value); } }
        public int? discount_type { get { return GetValue(() => discount_type); } set { SetValue(() => discount_type, value); } }
        /// <summary>
        /// Non-nullable, so an unset coupon reads 0 here, while the other amounts read null.
        /// </summary>
        public decimal discount { get { return GetValue(() => discount); } set { SetValue(() => discount, value); } }
        public int? discount_type_on { get { return GetValue(() => discount_type_on); } set { SetValue(() => discount_type_on, value); } }
        public decimal? on_amount { get { return GetValue(() => on_amount); } set { SetValue(() => on_amount, value); } }
        public decimal? upto_max_discount { get { return GetValue(() => upto_max_discount); } set { SetValue(() => upto_max_discount, value); } }
        public DateTime? valid_from { get { return GetValue(() => valid_from); } set { SetValue(() => valid_from, value); } }
        public DateTime? valid_to { get { return GetValue(() => valid_to); } set { SetValue(() => valid_to, value); } }
        public int? coupon_can_be_used { get { return GetValue(() => coupon_can_be_used); } set { SetValue(() => coupon_can_be_used, value); } }
        public int? coupon_can_be_used_by_user { get { return GetValue(() => coupon_can_be_used_by_user); } set { SetValue(() => coupon_can_be_used_by_user, value); } }
        /// <summary>
        /// Nothing in this class compares claim_Count with the two limits above or with the
        /// validity dates.
        /// </summary>
        public int? claim_Count { get { return GetValue(() => claim_Count); } set { SetValue(() => claim_Count, value); } }
        /// <summary>
        /// disabled and isDeleted are nullable, so an unset row reads null rather than false, and a
        /// check written as == true treats null like false.
        /// </summary>
        public bool? disabled { get { return GetValue(() => disabled); } set { SetValue(() => disabled, value); } }
        public long? createdBy { get { return GetValue(() => createdBy); } set { SetValue(() => createdBy, value); } }
        public DateTime? createdOn { get { return GetValue(() => createdOn); } set { SetValue(() => createdOn, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
        public bool? isDeleted { get { return GetValue(() => isDeleted); } set { SetValue(() => isDeleted, value); } }
    }
}
