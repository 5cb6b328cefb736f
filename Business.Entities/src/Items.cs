/*
 * Defines the item record and the item group record, and most of their properties store values
 * through the inherited GetValue/SetValue pair. Items carries validation attributes on its own
 * columns and a block of values marked not editable, such as quantity, group name, tax and
 * discount. It also holds lists of rates and units, and the first rate supplies selling_rate.
 * Item_groups holds a name, a classification, a long value under, four nullable head identifiers
 * and two display flags for expiry date and batch number.
 */
using LocalResources;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace Business.Entities.Entities {
    public class Items : PropertyChangedNotification {
        /// <summary>
        /// Id is a plain auto-property with no key or column attribute, unlike the rowid-mapped ids
        /// in the other entities.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Required reports the RequiredField text from ErrorResources when name is null, empty or
        /// whitespace only. StringLength caps it at 90 characters, so a 91-character name fails
        /// validation.
        /// </summary>
        [StringLength(90)]
        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string name { get { return GetValue(() => name); } set { SetValue(() => name, value); } }
        [StringLength(90)]
        public string alias { get { return GetValue(() => alias); } set { SetValue(() => alias, value); } }
        [StringLength(30)]
        public string code { get { return GetValue(() => code); } set { SetValue(() => code, value); } }
        /// <summary>
        /// group_Id and unit are nullable, so they can be unset, and Required fails only while they
        /// are null; a value of 0 passes.
        /// </summary>
        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public long? group_Id { get { return GetValue(() => group_Id); } set { SetValue(() => group_Id, value); } }
        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public long? unit { get { return GetValue(() => unit); } set { SetValue(() => unit, value); } }
        public short? reorder_level { get { return GetValue(() => reorder_level); } set { SetValue(() => reorder_level, value); } }
        public decimal? lc { get { return GetValue(() => lc); } set { SetValue(() => lc, value); } }
        public decimal? purchase_unit { get { return GetValue(() => purchase_unit); } set { SetValue(() => purchase_unit, value); } }
        public decimal? avg_wt { get { return GetValue(() => avg_wt); } set { SetValue(() => avg_wt, value); } }
        public decimal? stock_value { get { return GetValue(() => stock_value); } set { SetValue(() => stock_value, value); } }
        [StringLength(20)]
        public string rack_no { get { return GetValue(() => rack_no); } set { SetValue(() => rack_no, value); } }
        [StringLength(30)]
        public string barcode { get { return GetValue(() => barcode); } set { SetValue(() => barcode, value); } }
        [StringLength(30)]
        public string packing { get { return GetValue(() => packing); } set { SetValue(() => packing, value); } }
        //free qty for packed
        public int? free_qty_pack { get { return GetValue(() => free_qty_pack); } set { SetValue(() => free_qty_pack, value); } }
        public int? free_qty_pack_issue { get { return GetValue(() => free_qty_pack_issue); } set { SetValue(() => free_qty_pack_issue, value); } }

        // For all
        public long? modifiedBy { get { return GetValue(() => modifiedBy); } set { SetValue(() => modifiedBy, value); } }
        public DateTime? modifiedOn { get { return GetValue(() => modifiedOn); } set { SetValue(() => modifiedOn, value); } }

        /// <summary>
        /// selling_rate has no setter and no stored value; it is computed on each read. Null or
        /// empty item_rates gives 0. Otherwise the first entry's rate is used, with 0 when that
        /// rate is null. Example: rates of 12.5 and 10 give 12.5, and a single entry with a null
        /// rate gives 0. Because it never calls SetValue, changing item_rates does not pass through
        /// the property store.
        /// </summary>
        [Editable(false)]
        public decimal? selling_rate { get { return item_rates == null || item_rates.Count == 0 ? 0 : (item_rates[0].rate ?? 0); } }
        [Editable(false)]
        public decimal? qty { get { return GetValue<decimal?>(() => qty); } set { SetValue(() => qty, value); } }
        [Editable(false)]
        public int stock_type { get { return GetValue(() => stock_type); } set { SetValue(() => stock_type, value); } }
        [Editable(false)]
        public string gpname { get { return GetValue(() => gpname); } set { SetValue(() => gpname, value); } }
        /// <summary>
        /// vat, vat_head_Id, discount and discount_per are plain auto-properties, unlike their
        /// neighbours, so assigning them bypasses SetValue.
        /// </summary>
        [Editable(false)]
        
        public decimal? vat { get; set; }
        [Editable(false)]
        public long? vat_head_Id {get;set;}
        [Editable(false)]
        public decimal? discount { get; set; }
        [Editable(false)]
        public decimal? discount_per { get; set; }
        [Editable(false)]
        public decimal? import_rate { get { return GetValue(() => import_rate); } set { SetValue(() => import_rate, value); } }
        public bool allow_Nill_Stock { get { return GetValue(() => allow_Nill_Stock); } set { SetValue(() => allow_Nill_Stock, value); } }
        public string fld1 { get { return GetValue(() => fld1); } set { SetValue(() => fld1, value); } }
        public string fld2 { get { return GetValue(() => fld2); } set { SetValue(() => fld2, value); } }
        public string fld3 { get { return GetValue(() => fld3); } set { SetValue(() => fld3, value); } }
        public string fld4 { get { return GetValue(() => fld4); } set { SetValue(() => fld4, value); } }
        public string fld5 { get { return GetValue(() => fld5); } set { SetValue(() => fld5, value); } }
        public string photo { get { return GetValue(() => photo); } set { SetValue(() => photo, value); } }
        public string splFld1 { get { return GetValue(() => splFld1); } set { SetValue(() => splFld1, value); } }
        public string splFld2 { get { return GetValue(() => splFld2); } set { SetValue(() => splFld2, value); } }
        public string splFld3 { get { return GetValue(() => splFld3); } set { SetValue(() => splFld3, value); } }
        public string splFld4 { get { return GetValue(() => splFld4); } set { SetValue(() => splFld4, value); } }
        /// <summary>
        /// Only index 0 of item_rates feeds selling_rate, so the rate meant for selling must come
        /// first in the list.
        /// </summary>
        [Editable(false)]
        public List<Item_rates> item_rates { get; set; }
        [Editable(false)]
        public List<Item_uom> item_uom { get; set; }
    }

    /// <summary>
    /// Item_groups follows the same validation scheme: group_name is required and limited to 90
    /// characters, and classification is limited to 50.
    /// </summary>
    public class Item_groups : PropertyChangedNotification {
        public long Id { get; set; }
        [StringLength(90)]
        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public string group_name { get { return GetValue(() => group_name); } set { SetValue(() => group_name, value); } }
        [StringLength(50)]
        public string classification { get { return GetValue(() => classification); } set { SetValue(() => classification, value); } }

        /// <summary>
        /// under is a non-nullable long, unlike the four head identifiers that follow it.
        /// </summary>
        public long under { get { return GetValue(() => under); } set { SetValue(() => under, value); } }
        public long? sales_Head_Id { get { return GetValue(() => sales_Head_Id); } set { SetValue(() => sales_Head_Id, value); } }
        public long? SalesReturn_Head_Id { get { return GetValue(() => SalesReturn_Head_Id); } set { SetValue(() => SalesReturn_Head_Id, value); } }
        public long? purchase_Head_Id { get { return GetValue(() => purchase_Head_Id); } set { SetValue(() => purchase_Head_Id, value); } }
        public long? purchaseReturn_Head_Id { get { return GetValue(() => purchaseReturn_Head_Id); } set { SetValue(() => purchaseReturn_Head_Id, value); } }
        [Required(ErrorMessageResourceName = "RequiredField", ErrorMessageResourceType = typeof(ErrorResources))]
        public int stock_type { get { return GetValue(() => stock_type); } set { SetValue(() => stock_type, value); } }
        public bool? show_expiredt { get { return GetValue(() => show_expiredt); } set { SetValue(() => show_expiredt, value); } }
        public bool? show_batchno { get { return GetValue(() => show_batchno); } set { SetValue(() => show_batchno, value); } }
    }
}
