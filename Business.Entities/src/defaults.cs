/*
 * Holds a record of counters for several document numbers, stock and profit-and-loss amounts, ids
 * in the *_head fields, print and printer choices, bill formats and prefixes, and brokerage and
 * feature switches. Id is a plain auto-property marked as the Dapper key. Every other property
 * stores its value through the base class's GetValue and SetValue, keyed by a lambda that names
 * the property. No validation attributes are applied, so nothing in this class bounds the numbers
 * or the text lengths.
 */
using System.ComponentModel.DataAnnotations;
using Dapper;

namespace Business.Entities.Entities
{
    public class defaults : PropertyChangedNotification
    {
        [Dapper.Key]
        public int Id { get; set; }
        /// <summary>
        /// receiptno, paymentno and adjno are non-nullable longs, so each always holds a number and
        /// has no null state to mean unset.
        /// </summary>
        public long receiptno
        {
            get => GetValue(() => receiptno);
            set => SetValue(() => receiptno, value);
        }
        public long paymentno
        {
            get => GetValue(() => paymentno);
            set => SetValue(() => paymentno, value);
        }
        public long adjno
        {
            get => GetValue(() => adjno);
            set => SetValue(() => adjno, value);
        }
        /// <summary>
        /// stockvalue is a double? while the other amounts here are decimal?, so it is subject to
        /// binary floating-point rounding; for example, 0.1 plus 0.2 gives 0.30000000000000004.
        /// </summary>
        public double? stockvalue
        {
            get => GetValue(() => stockvalue);
            set => SetValue(() => stockvalue, value);
        }
        public decimal? pandlamount
        {
            get => GetValue(() => pandlamount);
            set => SetValue(() => pandlamount, value);
        }
        public decimal? capitalob
        {
            get => GetValue(() => capitalob);
            set => SetValue(() => capitalob, value);
        }
        /// <summary>
        /// netamontdecimalround is an int and roundDecimaltoNearValue is a bool, and both are
        /// non-nullable. No code in this class applies either one to an amount.
        /// </summary>
        public int netamontdecimalround
        {
            get => GetValue(() => netamontdecimalround);
            set => SetValue(() => netamontdecimalround, value);
        }
        public bool roundDecimaltoNearValue
        {
            get => GetValue(() => roundDecimaltoNearValue);
            set => SetValue(() => roundDecimaltoNearValue, value);
        }
        /// <summary>
        /// roundamt_head is a non-nullable long, while the other *_head fields below are long?, so
        /// only those others can be left null.
        /// </summary>
        public long roundamt_head
        {
            get => GetValue(() => roundamt_head);
            set => SetValue(() => roundamt_head, value);
        }
        public long? bank_chrg_head
        {
            get => GetValue(() => bank_chrg_head);
            set => SetValue(() => bank_chrg_head, value);
        }
        public long? discount_head
        {
            get => GetValue(() => discount_head);
            set => SetValue(() => discount_head, value);
        }
        public long? addother_head
        {
            get => GetValue(() => addother_head);
            set => SetValue(() => addother_head, value);
        }
        public long? creditcard_head
        {
            get => GetValue(() => creditcard_head);
            set => SetValue(() => creditcard_head, value);
        }
        public long? cashaccount_head
        {
            get => GetValue(() => cashaccount_head);
            set => SetValue(() => cashaccount_head, value);
        }
        /// <summary>
        /// These four numbering fields are non-nullable longs, and no code in this class advances
        /// them.
        /// </summary>
        public long salesbill_no
        {
            get => GetValue(() => salesbill_no);
            set => SetValue(() => salesbill_no, value);
        }
        public long creditbill_no
        {
            get => GetValue(() => creditbill_no);
            set => SetValue(() => creditbill_no, value);
        }
        public long stockJournal_no
        {
            get => GetValue(() => stockJournal_no);
            set => SetValue(() => stockJournal_no, value);
        }
        public long physicalStock_no
        {
            get => GetValue(() => physicalStock_no);
            set => SetValue(() => physicalStock_no, value);
        }
        /// <summary>
        /// The print and preview flags are bool?, so each can be null as well as true or false.
        /// </summary>
        public bool? vraprint
        {
            get => GetValue(() => vraprint);
            set => SetValue(() => vraprint, value);
        }
        public bool? vraprintpreview
        {
            get => GetValue(() => vraprintpreview);
            set => SetValue(() => vraprintpreview, value);
        }
        public bool? salesbillprint
        {
            get => GetValue(() => salesbillprint);
            set => SetValue(() => salesbillprint, value);
        }
        public bool? billprintpreview
        {
            get => GetValue(() => billprintpreview);
            set => SetValue(() => billprintpreview, value);
        }
        /// <summary>
        /// stock_ob and stock_cb are decimal? and are kept separately from the double? stockvalue
        /// above.
        /// </summary>
        public decimal? stock_ob
        {
            get => GetValue(() => stock_ob);
            set => SetValue(() => stock_ob, value);
        }
        public decimal? stock_cb
        {
            get => GetValue(() => stock_cb);
            set => SetValue(() => stock_cb, value);
        }
        public bool? show_stock_warning
        {
            get => GetValue(() => show_stock_warning);
            set => SetValue(() => show_stock_warning, value);
        }
        public bool? barcode_enabled
        {
            get => GetValue(() => barcode_enabled);
            set => SetValue(() => barcode_enabled, value);
        }
        /// <summary>
        /// Printer names are free text, with no length limit and no check against installed
        /// printers.
        /// </summary>
        public string bill_printer_name
        {
            get => GetValue(() => bill_printer_name);
            set => SetValue(() => bill_printer_name, value);
        }
        public string voucher_printer_name
        {
            get => GetValue(() => voucher_printer_name);
            set => SetValue(() => voucher_printer_name, value);
        }
        /// <summary>
        /// salesBill_Format is a plain int, and this class gives no meaning to its values.
        /// </summary>
        public int salesBill_Format
        {
            get => GetValue(() => salesBill_Format);
            set => SetValue(() => salesBill_Format, value);
        }
        /// <summary>
        /// The prefixes are strings with no constraints and may be null.
        /// </summary>
        public string salesBill_Prefix
        {
            get => GetValue(() => salesBill_Prefix);
            set => SetValue(() => salesBill_Prefix, value);
        }
        public string creditBill_Prefix
        {
            get => GetValue(() => creditBill_Prefix);
            set => SetValue(() => creditBill_Prefix, value);
        }
        /// <summary>
        /// currency_decimal_size is a short? that is null when unset, and no range attribute limits
        /// it.
        /// </summary>
        public short? currency_decimal_size
        {
            get => GetValue(() => currency_decimal_size);
            set => SetValue(() => currency_decimal_size, value);
        }
        public string brokerage_label
        {
            get => GetValue(() => brokerage_label);
            set => SetValue(() => brokerage_label, value);
        }
        /// <summary>
        /// brokerage_rate_type is a non-nullable int beside a nullable brokerage_rate, so a type
        /// can be set with no rate.
        /// </summary>
        public int brokerage_rate_type
        {
            get => GetValue(() => brokerage_rate_type);
            set => SetValue(() => brokerage_rate_type, value);
        }
        public decimal? brokerage_rate
        {
            get => GetValue(() => brokerage_rate);
            set => SetValue(() => brokerage_rate, value);
        }
        /// <summary>
        /// The enable_ and show_ switches from here down are non-nullable bools, unlike the bool?
        /// flags above, so each is only ever true or false.
        /// </summary>
        public bool enable_item_name_edit_in_sales
        {
            get => GetValue(() => enable_item_name_edit_in_sales);
            set => SetValue(() => enable_item_name_edit_in_sales, value);
        }
        public bool enable_brokerage
        {
            get => GetValue(() => enable_brokerage);
            set => SetValue(() => enable_brokerage, value);
        }
        public bool enable_coupon
        {
            get => GetValue(() => enable_coupon);
            set => SetValue(() => enable_coupon, value);
        }
        public bool enable_stock_journal
        {
            get => GetValue(() => enable_stock_journal);
            set => SetValue(() => enable_stock_journal, value);
        }
        public bool enable_stock_verification
        {
            get => GetValue(() => enable_stock_verification);
            set => SetValue(() => enable_stock_verification, value);
        }
        public bool enable_locations
        {
            get => GetValue(() => enable_locations);
            set => SetValue(() => enable_locations, value);
        }
        public bool enable_free_qty
        {
            get => GetValue(() => enable_free_qty);
            set => SetValue(() => enable_free_qty, value);
        }
        public bool show_Item_profile_margin_in_Sales
        {
            get => GetValue(() => show_Item_profile_margin_in_Sales);
            set => SetValue(() => show_Item_profile_margin_in_Sales, value);
        }
    }
}
