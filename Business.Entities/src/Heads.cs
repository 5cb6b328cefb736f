/*
 * Describes one Heads row: a key Id, the required head and Group_Id, then optional address and
 * contact fields, credit and interest settings, five free text fields fld1 to fld5, and
 * modification fields. Apart from Id, which is a plain auto-property, every property stores its
 * value through the base class's GetValue and SetValue, keyed by a lambda that names the property.
 * DataAnnotations attributes set the validation rules, and Required messages come from
 * ErrorResources under RequiredField.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LocalResources;
using Dapper;

namespace Business.Entities.Entities
{ 
    public class Heads : PropertyChangedNotification
    {
        /// <summary>
        /// Id is an auto-property marked as the Dapper key, so unlike the other properties it
        /// bypasses GetValue and SetValue.
        /// </summary>
        [Dapper.Key]
        public long Id { get; set; }

        /// <summary>
        /// Required rejects null, empty or whitespace-only text with the RequiredField message.
        /// StringLength(90) accepts up to 90 characters, so a 91-character head fails.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceType = typeof(ErrorResources), ErrorMessageResourceName = "RequiredField")]
        [StringLength(90)]
        public string head
        {
            get => GetValue(() => head);
            set => SetValue(() => head, value);
        }

        /// <summary>
        /// alias has only a length limit, so a null or empty value passes validation.
        /// </summary>
        [StringLength(90)]
        public string alias
        {
            get => GetValue(() => alias);
            set => SetValue(() => alias, value);
        }

        /// <summary>
        /// Group_Id is a non-nullable long, so Required never sees null and a value of 0 passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceType = typeof(ErrorResources), ErrorMessageResourceName = "RequiredField")]
               public long Group_Id
        {
            get => GetValue(() => Group_Id);
            set => SetValue(() => Group_Id, value);
        }

        /// <summary>
        /// ob is nullable, so null stays distinct from a stored zero. obtype below holds at most 2
        /// characters.
        /// </summary>
        public decimal? ob
        {
            get => GetValue(() => ob);
            set => SetValue(() => ob, value);
        }
        [StringLength(2)]
        public string obtype
        {
            get => GetValue(() => obtype);
            set => SetValue(() => obtype, value);
        }
        /// <summary>
        /// cust_code carries no length attribute, so text of any length passes validation.
        /// </summary>
        public string cust_code
        {
            get => GetValue(() => cust_code);
            set => SetValue(() => cust_code, value);
        }
        [StringLength(100)]
        public string name
        {
            get => GetValue(() => name);
            set => SetValue(() => name, value);
        }
        [StringLength(80)]
        public string address1
        {
            get => GetValue(() => address1);
            set => SetValue(() => address1, value);
        }
        [StringLength(80)]
        public string address2
        {
            get => GetValue(() => address2);
            set => SetValue(() => address2, value);
        }
        [StringLength(100)]
        public string city
        {
            get => GetValue(() => city);
            set => SetValue(() => city, value);
        }
        [StringLength(100)]
        public string state
        {
            get => GetValue(() => state);
            set => SetValue(() => state, value);
        }
        [StringLength(80)]
        public string country
        {
            get => GetValue(() => country);
            set => SetValue(() => country, value);
        }
        /// <summary>
        /// zipcode allows at most 6 characters: a 6-character code passes and a 7-character value
        /// fails. No attribute checks which characters it contains.
        /// </summary>
        [StringLength(6)]
        public string zipcode
        {
            get => GetValue(() => zipcode);
            set => SetValue(() => zipcode, value);
        }
        /// <summary>
        /// This flag and the bool? flags below have three states, null, true and false, so callers
        /// must decide how null is treated.
        /// </summary>
        public bool? interstate_party
        {
            get => GetValue(() => interstate_party);
            set => SetValue(() => interstate_party, value);
        }
        [StringLength(15)]
        public string Tin_no
        {
            get => GetValue(() => Tin_no);
            set => SetValue(() => Tin_no, value);
        }
        [StringLength(15)]
        public string phone
        {
            get => GetValue(() => phone);
            set => SetValue(() => phone, value);
        }
        /// <summary>
        /// StringLength only limits Email to 30 characters; no attribute checks its format.
        /// </summary>
        [StringLength(30)]
        public string Email
        {
            get => GetValue(() => Email);
            set => SetValue(() => Email, value);
        }
        [StringLength(15)]
        public string cst
        {
            get => GetValue(() => cst);
            set => SetValue(() => cst, value);
        }
        public bool? Balance_bybill
        {
            get => GetValue(() => Balance_bybill);
            set => SetValue(() => Balance_bybill, value);
        }
        /// <summary>
        /// credit_period is a short?, so it is either null or a value from -32768 to 32767.
        /// </summary>
        public short? credit_period
        {
            get => GetValue(() => credit_period);
            set => SetValue(() => credit_period, value);
        }
        public bool? Activate_interest
        {
            get => GetValue(() => Activate_interest);
            set => SetValue(() => Activate_interest, value);
        }
        public bool? Interest_bytransaction
        {
            get => GetValue(() => Interest_bytransaction);
            set => SetValue(() => Interest_bytransaction, value);
        }
        public bool? Interest_parameter
        {
            get => GetValue(() => Interest_parameter);
            set => SetValue(() => Interest_parameter, value);
        }
        /// <summary>
        /// Interest_per is a decimal? with no range attribute. Interest_type below is limited to 1
        /// character.
        /// </summary>
        public decimal? Interest_per
        {
            get => GetValue(() => Interest_per);
            set => SetValue(() => Interest_per, value);
        }
        [StringLength(1)]
        public string Interest_type
        {
            get => GetValue(() => Interest_type);
            set => SetValue(() => Interest_type, value);
        }
        public string discount_coupon
        {
            get => GetValue(() => discount_coupon);
            set => SetValue(() => discount_coupon, value);
        }
        public long? price_Id
        {
            get => GetValue(() => price_Id);
            set => SetValue(() => price_Id, value);
        }
        /// <summary>
        /// modifiedBy and modifiedOn are nullable, so a row can carry neither value, and nothing in
        /// this class fills them in.
        /// </summary>
        public long? modifiedBy
        {
            get => GetValue(() => modifiedBy);
            set => SetValue(() => modifiedBy, value);
        }
        public DateTime? modifiedOn
        {
            get => GetValue(() => modifiedOn);
            set => SetValue(() => modifiedOn, value);
        }
        /// <summary>
        /// fld1 to fld5 are strings with no validation attributes.
        /// </summary>
        public string fld1
        {
            get => GetValue(() => fld1);
            set => SetValue(() => fld1, value);
        }
        public string fld2
        {
            get => GetValue(() => fld2);
            set => SetValue(() => fld2, value);
        }
        public string fld3
        {
            get => GetValue(() => fld3);
            set => SetValue(() => fld3, value);
        }
        public string fld4
        {
            get => GetValue(() => fld4);
            set => SetValue(() => fld4, value);
        }
        public string fld5
        {
            get => GetValue(() => fld5);
            set => SetValue(() => fld5, value);
        }
        public string photo
        {
            get => GetValue(() => photo);
            set => SetValue(() => photo, value);
        }
        public DateTime? dob
        {
            get => GetValue(() => dob);
            set => SetValue(() => dob, value);
        }
        /// <summary>
        /// IsSelected is marked non-editable with Dapper's attribute but still goes through
        /// GetValue and SetValue like the other fields.
        /// </summary>
        [Dapper.Editable(false)]
        public bool IsSelected
        {
            get => GetValue(() => IsSelected);
            set => SetValue(() => IsSelected, value);
        }

    }
}
