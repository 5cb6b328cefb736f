/*
 * Loads one party's bill-wise outstanding balances from SQLite through Dapper and maps each row to
 * an Invoice_BillWise_payment. When the type filter includes sales, it then makes sales amounts
 * and balances positive, fills missing credit periods from the party's default, and derives due
 * dates from the bill date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Common.Utilities;
using Entities = Business.Entities.Entities;
using System.Data.SQLite;
using NLog;
using InventoryPlus.DataSet;

namespace InventoryPlus.Helpers
{
    /// <summary>
    /// Only functions specific to Inventory plus. Couldn't find a better name.
    /// </summary>
    public partial class GalneVexFunc
    {
        #region Fields
        private static Logger _logger = LogManager.GetCurrentClassLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Fields

        #region Methods
        public static List<Invoice_BillWise_payment> getCustomerTranBalance(Entities.Heads objParty, String type, string additionalWhareClause)
        {
            SQLiteConnection CN = DBHelper.Instance.DbConnection;
            // The type and extra clause are spliced into the SQL text as written, so type must
            // carry its own quotes (for example 'S'), which is what the check below looks for.
            string whareClause = string.Format(SQLHelper.SQLCustomerBillwiseBalance, objParty.Id, type, additionalWhareClause);
            var lista = (from s in (CN.Query(whareClause))
                         select new Invoice_BillWise_payment
                         {
                             party_id = objParty.Id,
                             bill_no = s.bill_no,
                             bill_dt = Convert.ToDateTime(s.bill_dt),
                             bill_type = s.bill_type,
                             balance = Convert.ToDecimal(s.bal_amount),
                             balance_type = s.bal_amount < 0 ? "DB" : "CR",
                             amount = s.amount,
                             credit_period = Convert.ToInt16(s.credit_period),
                         }).ToList();


            if (type.Contains("'S'"))
            {
                lista.Where(s => s.bill_type == "S").ForEach(s =>
                {
                    // Only the sign is dropped: -500 becomes 500, and the direction stays in
                    // balance_type.
                    s.amount = Math.Abs(s.amount.GetValueOrDefault(0));
                    s.balance = Math.Abs(s.balance.GetValueOrDefault(0));

                });

                // Set credit period default
                lista.Where(s => s.bill_type == "S" && s.credit_period == 0)
                    .ForEach(s => { s.credit_period = objParty.credit_period; }
                ); // here no other type shoudl exists, only sales needs to be showed

                // Only a positive period sets a date, e.g. a bill dated 1 Jan with 30 days is due
                // 31 Jan.
                lista.Where(s => s.credit_period.GetValueOrDefault(0) > 0)
                    .ForEach(s => { s.due_date = s.bill_dt.AddDays(s.credit_period.GetValueOrDefault(0)); }
                );


                // Rows still without a due date, such as non-sales rows with a zero period, fall
                // back to the party's credit period.
                if (objParty.credit_period != null && objParty.credit_period > 0)
                {
                    lista.Where(s => s.due_date == null)
                        .ForEach(s => { s.due_date = s.bill_dt.AddDays(objParty.credit_period ?? 0); }
                    );
                }
            }
            // Without 'S' in type, rows come back as mapped, with no due dates set.
            return lista;
        }
        #endregion Methods
    }
}
