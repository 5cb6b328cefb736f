/*
 * Holds one cashbook row. Every property except Id is read and written through the
 * PropertyChangedNotification base's GetValue and SetValue, each given a lambda that selects the
 * property itself, so those values live in the base class rather than in fields declared here.
 * Data-annotation attributes carry the column mapping and the validation limits.
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.Linq.Expressions;

using System.ComponentModel.DataAnnotations;
using Business.Entities;
using LocalResources;

namespace Business.Entities.Entities
{
    public class cashbook : PropertyChangedNotification
    {
        /// <summary>
        /// Maps Id to the rowid column. Unlike the other properties it is a plain auto-property, so
        /// setting it never goes through SetValue.
        /// </summary>
        [Column("rowid")]
        public ulong Id { get; set; }		
		public Nullable<System.DateTime> date
        {
            get { return GetValue(() => date); }
            set { SetValue(() => date, value); }
		}
		/// <summary>
		/// Validation fails only when Head_Id is null, with the message looked up by the
		/// RequiredField name in ErrorResources; a value of 0 is non-null and passes.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
		public Nullable<long> Head_Id
        {
            get { return GetValue(() => Head_Id); }
            set { SetValue(() => Head_Id, value); }
		}
		[StringLength(150)]
		public string particular
        {
            get { return GetValue(() => particular); }
            set { SetValue(() => particular, value); }
		}
		public Nullable<decimal> debit
        {
            get { return GetValue(() => debit); }
            set { SetValue(() => debit, value); }
		}
		public Nullable<decimal> credit
        {
            get { return GetValue(() => credit); }
            set { SetValue(() => credit, value); }
		}
		public string vrano
        {
            get { return GetValue(() => vrano); }
            set { SetValue(() => vrano, value); }
		}
		/// <summary>
		/// Allows at most one character: "C" passes validation, "CR" fails, and null is not
		/// rejected by this attribute.
		/// </summary>
		[StringLength(1)]
		public string vratype
        {
            get { return GetValue(() => vratype); }
            set { SetValue(() => vratype, value); }
		}
		public Nullable<System.DateTime> reconcile_date
        {
            get { return GetValue(() => reconcile_date); }
            set { SetValue(() => reconcile_date, value); }
		}
		public Nullable<long> modifiedBy
        {
            get { return GetValue(() => modifiedBy); }
            set { SetValue(() => modifiedBy, value); }
		}
		public Nullable<System.DateTime> modifiedOn
        {
            get { return GetValue(() => modifiedOn); }
            set { SetValue(() => modifiedOn, value); }
        }
    }
}
