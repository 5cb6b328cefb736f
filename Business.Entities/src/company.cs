/*
 * Holds one company's settings record: names, address lines, contact details, several identifier
 * strings, an accounting period, display options for a main and an alternative currency, and five
 * spare string fields. Every property except trial_slno is read and written through the
 * PropertyChangedNotification base's GetValue and SetValue, each given a lambda naming the
 * property itself, so those values live in the base class. Id carries Dapper's Key attribute and
 * maps to the rowid column. StringLength attributes cap the text columns for validation.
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
    public class company : PropertyChangedNotification
    {
		/// <summary>
		/// Dapper's Key attribute marks Id as the record's key, and Column maps it to the rowid
		/// column.
		/// </summary>
		[Dapper.Key()]
        [Column("rowid")]
        public int Id
        {
            get { return GetValue(() => Id); }
            set { SetValue(() => Id, value); }
		}
		[StringLength(200)]
		public string name
        {
            get { return GetValue(() => name); }
            set { SetValue(() => name, value); }
		}
		/// <summary>
		/// The logo is kept as raw bytes, with no length attribute, unlike the capped string fields
		/// around it.
		/// </summary>
		public byte [] company_logo
        {
            get { return GetValue(() => company_logo); }
            set { SetValue(() => company_logo, value); }
		}
		/// <summary>
		/// mail_name and the three address lines share the same 200-character cap as name.
		/// </summary>
		[StringLength(200)]
		public string mail_name
        {
            get { return GetValue(() => mail_name); }
            set { SetValue(() => mail_name, value); }
		}
		[StringLength(200)]
		public string address1
        {
            get { return GetValue(() => address1); }
            set { SetValue(() => address1, value); }
		}
		[StringLength(200)]
		public string address2
        {
            get { return GetValue(() => address2); }
            set { SetValue(() => address2, value); }
		}
		[StringLength(200)]
		public string address3
        {
            get { return GetValue(() => address3); }
            set { SetValue(() => address3, value); }
		}
		[StringLength(50)]
		public string phone
        {
            get { return GetValue(() => phone); }
            set { SetValue(() => phone, value); }
		}
		[StringLength(50)]
		public string email
        {
            get { return GetValue(() => email); }
            set { SetValue(() => email, value); }
		}
		[StringLength(20)]
		public string status
        {
            get { return GetValue(() => status); }
            set { SetValue(() => status, value); }
		}
		/// <summary>
		/// Capped at ten characters: a ten-character value passes StringLength validation, an
		/// eleven-character one fails, and null passes.
		/// </summary>
		[StringLength(10)]
		public string pano
        {
            get { return GetValue(() => pano); }
            set { SetValue(() => pano, value); }
		}
		[StringLength(50)]
		public string it_no
        {
            get { return GetValue(() => it_no); }
            set { SetValue(() => it_no, value); }
		}
		[StringLength(50)]
		public string tin_no
        {
            get { return GetValue(() => tin_no); }
            set { SetValue(() => tin_no, value); }
		}
		[StringLength(150)]
		public string Properator
        {
            get { return GetValue(() => Properator); }
            set { SetValue(() => Properator, value); }
		}
		public Nullable<System.DateTime> last_date_of_entry
        {
            get { return GetValue(() => last_date_of_entry); }
            set { SetValue(() => last_date_of_entry, value); }
		}
		/// <summary>
		/// Period is a non-nullable DateTime, unlike last_date_of_entry above, so it always holds a
		/// date and cannot record the absence of one.
		/// </summary>
		public System.DateTime Period
        {
            get { return GetValue(() => Period); }
            set { SetValue(() => Period, value); }
		}
		[StringLength(20)]
		public string adminpassword
        {
            get { return GetValue(() => adminpassword); }
            set { SetValue(() => adminpassword, value); }
		}
		/// <summary>
		/// hide_Company, show_name_in_title and IsStartupCompany are nullable bools, so each can be
		/// true, false or null, and any code reading them must decide how null counts.
		/// </summary>
		public Nullable<bool> hide_Company
        {
            get { return GetValue(() => hide_Company); }
            set { SetValue(() => hide_Company, value); }
		}
		public string company_meta
        {
            get { return GetValue(() => company_meta); }
            set { SetValue(() => company_meta, value); }
		}
		[StringLength(10)]
		public string application_vershion
        {
            get { return GetValue(() => application_vershion); }
            set { SetValue(() => application_vershion, value); }
		}
		public Nullable<bool> show_name_in_title
        {
            get { return GetValue(() => show_name_in_title); }
            set { SetValue(() => show_name_in_title, value); }
		}
		public Nullable<bool> IsStartupCompany
        {
            get { return GetValue(() => IsStartupCompany); }
            set { SetValue(() => IsStartupCompany, value); }
		}
		/// <summary>
		/// trial_slno is a plain auto-property, so its value is held by the property itself rather
		/// than in the base class, and setting it never goes through SetValue.
		/// </summary>
		[StringLength(50)]
		public string trial_slno
        {
            get; set;
        }
		public string Sales_bill_Summary_Info
        {
            get { return GetValue(() => Sales_bill_Summary_Info); }
            set { SetValue(() => Sales_bill_Summary_Info, value); }
		}
		public string Currency_Symbol
        {
            get { return GetValue(() => Currency_Symbol); }
            set { SetValue(() => Currency_Symbol, value); }
		}
		public string Currency_Formal_Name
        {
            get { return GetValue(() => Currency_Formal_Name); }
            set { SetValue(() => Currency_Formal_Name, value); }
		}
		public Boolean Currency_Suffix_Symbol_To_Amount
        {
            get { return GetValue(() => Currency_Suffix_Symbol_To_Amount); }
            set { SetValue(() => Currency_Suffix_Symbol_To_Amount, value); }
		}
		public Boolean Currency_SpaceBetween_Symbol
        {
            get { return GetValue(() => Currency_SpaceBetween_Symbol); }
            set { SetValue(() => Currency_SpaceBetween_Symbol, value); }
		}
		public Boolean Currency_ShowAmountInMillion
        {
            get { return GetValue(() => Currency_ShowAmountInMillion); }
            set { SetValue(() => Currency_ShowAmountInMillion, value); }
		}
		/// <summary>
		/// Two decimal-place counts are kept: this one and Currency_No_Of_DecimalPlace_AmountWord
		/// below. Each is a plain int set independently, so the two can differ, for example 2 here
		/// and 0 there.
		/// </summary>
		public int Currency_No_Of_DecimalPlace
        {
            get { return GetValue(() => Currency_No_Of_DecimalPlace); }
            set { SetValue(() => Currency_No_Of_DecimalPlace, value); }
		}
		public string Currency_Rep_Word_After_Decimal
        {
            get { return GetValue(() => Currency_Rep_Word_After_Decimal); }
            set { SetValue(() => Currency_Rep_Word_After_Decimal, value); }
		}
		public int Currency_No_Of_DecimalPlace_AmountWord
        {
            get { return GetValue(() => Currency_No_Of_DecimalPlace_AmountWord); }
            set { SetValue(() => Currency_No_Of_DecimalPlace_AmountWord, value); }
		}
		/// <summary>
		/// EnableAltCurrency is a plain bool, while AltCurrencyConvertionRate is a nullable
		/// decimal, so the flag can be true while the rate is still null.
		/// </summary>
		public Boolean EnableAltCurrency
        {
            get { return GetValue(() => EnableAltCurrency); }
            set { SetValue(() => EnableAltCurrency, value); }
		}
		public Nullable<decimal> AltCurrencyConvertionRate
        {
            get { return GetValue(() => AltCurrencyConvertionRate); }
            set { SetValue(() => AltCurrencyConvertionRate, value); }
		}
		public string AltCurrency_Symbol
        {
            get { return GetValue(() => AltCurrency_Symbol); }
            set { SetValue(() => AltCurrency_Symbol, value); }
		}
		public string AltCurrency_Formal_Name
        {
            get { return GetValue(() => AltCurrency_Formal_Name); }
            set { SetValue(() => AltCurrency_Formal_Name, value); }
		}
		public int AltCurrency_No_Of_DecimalPlace
        {
            get { return GetValue(() => AltCurrency_No_Of_DecimalPlace); }
            set { SetValue(() => AltCurrency_No_Of_DecimalPlace, value); }
		}
		public string AltCurrency_Rep_Word_After_Decimal
        {
            get { return GetValue(() => AltCurrency_Rep_Word_After_Decimal); }
            set { SetValue(() => AltCurrency_Rep_Word_After_Decimal, value); }
		}
		/// <summary>
		/// fld1 through fld5 are strings with no StringLength cap, each routed through GetValue and
		/// SetValue like the rest.
		/// </summary>
		public string fld1
        {
            get { return GetValue(() => fld1); }
            set { SetValue(() => fld1, value); }
		}
		public string fld2
        {
            get { return GetValue(() => fld2); }
            set { SetValue(() => fld2, value); }
		}
		public string fld3
        {
            get { return GetValue(() => fld3); }
            set { SetValue(() => fld3, value); }
		}
		public string fld4
        {
            get { return GetValue(() => fld4); }
            set { SetValue(() => fld4, value); }
		}
		public string fld5
        {
            get { return GetValue(() => fld5); }
            set { SetValue(() => fld5, value); }
        }
    }
}
