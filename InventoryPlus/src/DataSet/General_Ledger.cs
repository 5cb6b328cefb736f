/*
 * Adds query-only columns (account head, balance, transaction and group details, and a list of
 * bill-wise payments) to the cashbook entity so ledger rows can be read with extra joined data.
 * Each added property is marked Editable(false), and each stores its value through the inherited
 * GetValue/SetValue pair, keyed by the property's own expression.
 */
using System;
using System.Collections.ObjectModel;
using Dapper;
using Business.Entities.Entities;
using System.Data.SQLite;


namespace InventoryPlus.DataSet
{
    /// <summary>
    /// Maps the type to the cashbook table, so the inherited columns stay the writable part of each
    /// row.
    /// </summary>
    [Table("cashbook")]
    public class General_Ledger : cashbook
    {
        [Editable(false)]
        public string Head
        {
            get { return GetValue(() => Head); }
            set { SetValue(() => Head, value); }
        }
        [Editable(false)]
        public Nullable<decimal> balance
        {
            get { return GetValue(() => balance); }
            set { SetValue(() => balance, value); }
        }
        [Editable(false)]
        public string transactionType
        {
            get { return GetValue(() => transactionType); }
            set { SetValue(() => transactionType, value); }
        }
        [Editable(false)]
        public string Group_Name
        {
            get { return GetValue(() => Group_Name); }
            set { SetValue(() => Group_Name, value); }
        }
        [Editable(false)]
        public Nullable<long> Group_Id
        {
            get { return GetValue(() => Group_Id); }
            set { SetValue(() => Group_Id, value); }
        }
        [Editable(false)]
        public string type
        {
            get { return GetValue(() => type); }
            set { SetValue(() => type, value); }
        }
        /// <summary>
        /// Holds the bill-wise payment rows tied to this ledger line, replaced as a whole
        /// collection through the setter.
        /// </summary>
        [Editable(false)]
        public ObservableCollection<Invoice_BillWise_payment> Customer_Transaction
        {
            get { return GetValue(() => Customer_Transaction); }
            set { SetValue(() => Customer_Transaction, value); }
        }
    }
}
