/*
 * Describes a stock register header row: a reference number and date, a ledger type, particular
 * text, five free-text fields and created/modified audit values. Most properties go through the
 * inherited GetValue/SetValue store, while Id and particular are plain auto-properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dapper;
namespace Business.Entities.Entities
{
    public class Stock_register_header : PropertyChangedNotification
    {
        /// <summary>
        /// Id is an unsigned 64-bit value mapped to the column named rowid, whereas the other
        /// entities use int or long ids.
        /// </summary>
        [Column("rowid")]
        public UInt64 Id { get; set; }

        /// <summary>
        /// ref_no and ref_dt use the RequiredField message from ErrorResources. The attribute names
        /// are fully qualified because LocalResources is not imported in this file.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(LocalResources.ErrorResources))]
        public long ref_no { get { return GetValue(() => ref_no); } set { SetValue(() => ref_no, value); } }

        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(LocalResources.ErrorResources))]
        public DateTime ref_dt { get { return GetValue(() => ref_dt); } set { SetValue(() => ref_dt, value); } }

        public int ledger_type { get { return GetValue(() => ledger_type); } set { SetValue(() => ledger_type, value); } }
        /// <summary>
        /// particular skips SetValue but still carries a 150-character length limit.
        /// </summary>
        [StringLength(150)]
        public string particular { get; set; }

        public string fld1 { get { return GetValue(() => fld1); } set { SetValue(() => fld1, value); } }
        public string fld2 { get { return GetValue(() => fld2); } set { SetValue(() => fld2, value); } }
        public string fld3 { get { return GetValue(() => fld3); } set { SetValue(() => fld3, value); } }
        public string fld4 { get { return GetValue(() => fld4); } set { SetValue(() => fld4, value); } }
        public string fld5 { get { return GetValue(() => fld5); } set { SetValue(() => fld5, value); } }

        // For all
        public long? createdBy { get { return GetValue(() => createdBy); } set { SetValue(() => createdBy, value); } }
        public DateTime? createdOn { get { return GetValue(() => createdOn); } set { SetValue(() => createdOn, value); } }
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }
    }
}
