/*
 * Holds the SQL text for stock, batch, ledger, VAT and bill-balance queries as public static
 * format strings; nothing here runs a query. Placeholders such as {0} for an item or head id and
 * {1}/{2} for a date range are filled in by callers, and several strings carry further slots for
 * extra columns, filters or lists. The queries use ifnull, date() and || concatenation. Many of
 * them combine per-type subqueries or UNION ALL branches keyed on the type column of
 * purchase_Invoice, Stock_register and sales_Invoice. Some strings embed the company's currency
 * decimal places when the class is initialized, and that value stays in the text afterwards.
 */
using System.Data.SqlClient;
using System.Linq;

namespace InventoryPlus.Helpers
{
    /// <summary>
    /// The fields built with string.Concat or + read
    /// Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace during static initialization,
    /// which runs before any field here is first read. An exception thrown there surfaces as a
    /// TypeInitializationException on every later access to SQLHelper. A change to the decimal
    /// places after that point is not reflected in the stored text.
    /// </summary>
    public static class SQLHelper
    {
        /// <summary>
        /// Returns one row with the net quantity of item {0} across all batches and dates: O + P −
        /// R from purchase_Invoice, − S + C from sales_Invoice, and + SIN − SOUT from
        /// Stock_register types 'I' and 'O'. A sum over no rows is NULL, so ifnull turns it into 0;
        /// without that, one empty category would make the whole result NULL. Example: O=10, P=5,
        /// R=2, S=4, C=1, SIN=3, SOUT=1 gives 10+5−2−4+1+3−1 = 12.
        /// </summary>
        public static string SQL_Stock_by_QTY = @"select ifnull(O,0)+ifnull(P,0)-ifnull(R,0)-ifnull(S,0)+ifnull(C,0)+ifnull(SIN,0)-ifnull(SOUT,0) as qty from  
                                                ( SELECT  (select sum(purchase_Invoice.qty)  FROM purchase_Invoice WHERE item_id={0} and type='P') as P,  
                                                (select sum(purchase_Invoice.qty)  FROM purchase_Invoice WHERE item_id={0} and type='O') as O,  
                                                (select sum(purchase_Invoice.qty)  FROM purchase_Invoice WHERE item_id={0} and type='R') as R , 
                                                (select sum(Stock_register.qty)  FROM Stock_register WHERE item_id={0} and type='O') as SOUT , 
                                                (select sum(Stock_register.qty)  FROM Stock_register WHERE item_id={0} and type='I') as SIN , 
                                                (select sum(sales_Invoice.qty) AS qty FROM sales_Invoice WHERE item_id={0}  and type='S') as S,
                                                (select sum(sales_Invoice.qty) AS qty FROM sales_Invoice WHERE item_id={0}  and type='C') as C ) stockbyQty";

        /// <summary>
        /// Returns quantity and value per type and uom for item {0}, labelled 'O', 'P', 'R', 'OUT',
        /// 'IN', 'S' and 'C', and copies {3} into every row as batch_no. The rate column holds a
        /// rounded total, not a unit price: purchases use qty*lc, Stock_register uses qty*rate, and
        /// sales use qty*(rate−discount), e.g. 3 × (10 − 1) = 27. Only the 'O' branch ignores the
        /// {1}..{2} date range. Because each branch groups by uom, a type with no rows yields no
        /// row at all instead of a zero row.
        /// </summary>
        public static string SQL_Stock_by_QTY_Amount = string.Concat(
                                           @"select * from  ( select ifnull(sum(purchase_Invoice.qty),0) as qty, round(ifnull(sum(purchase_Invoice.qty*purchase_Invoice.lc ),0),", InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace.ToString(), @") as rate , 'O' as type, '{3}' as batch_no, uom   FROM purchase_Invoice WHERE item_id={0} and type='O' group by uom union all 
                                                        SELECT  ifnull(sum(purchase_Invoice.qty),0) as qty,  round(ifnull(sum(purchase_Invoice.qty*purchase_Invoice.lc),0),", InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace.ToString(), @") as rate, 'P' as type, '{3}' as batch_no, uom    FROM purchase_Invoice WHERE item_id={0} and type='P' and date(bill_dt) between date('{1}') and  date('{2}') group by uom   union all 
                                                        select ifnull(sum(purchase_Invoice.qty),0) as qty, round(ifnull(sum(purchase_Invoice.qty*purchase_Invoice.lc),0),", InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace.ToString(), @") as rate, 'R' as type, '{3}' as batch_no, uom     FROM purchase_Invoice WHERE item_id={0} and type='R'  and date(bill_dt) between date('{1}') and  date('{2}') group by uom  union all
                                                        select ifnull(sum(Stock_register.qty),0) as qty, round(ifnull(sum(Stock_register.qty*Stock_register.rate),0),", InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace.ToString(), @") as rate, 'OUT' as type, '{3}' as batch_no, uom     FROM Stock_register WHERE item_id={0} and type='O'  and date(ref_dt) between date('{1}') and  date('{2}') group by uom  union all
                                                        select ifnull(sum(Stock_register.qty),0) as qty, round(ifnull(sum(Stock_register.qty*Stock_register.rate),0),", InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace.ToString(), @") as rate, 'IN' as type, '{3}' as batch_no, uom     FROM Stock_register WHERE item_id={0} and type='I'  and date(ref_dt) between date('{1}') and  date('{2}') group by uom  union all
                                                        select ifnull(sum(sales_Invoice.qty),0) AS qty, round(ifnull(sum(sales_Invoice.qty*(sales_Invoice.rate-sales_Invoice.discount)),0),",
                                                                        InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace.ToString(),
                                                                        @") AS rate, 'S' as type, '{3}' as batch_no, uom    FROM sales_Invoice  WHERE item_id={0}  and type='S'  and date(bill_dt) between date('{1}') and  date('{2}') group by uom  union all
                                                        select ifnull(sum(sales_Invoice.qty),0) AS qty, round(ifnull(sum(sales_Invoice.qty * (sales_Invoice.rate-sales_Invoice.discount)),0),",
                                                                        InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace.ToString(),
                                                                      @") AS rate, 'C' as type, '{3}' as batch_no, uom   FROM sales_Invoice WHERE item_id={0}  and type='C' and date(bill_dt) between date('{1}') and  date('{2}') group by uom  )");

        /// <summary>
        /// Lists each batch of item {0} that still has stock, keyed by batch_no, batch date, mrp
        /// and uom. The rst subquery collects candidate keys from purchase 'O'/'P', sales 'C' and
        /// Stock_register 'I' rows. For each key, the correlated subqueries recompute the
        /// O+P−R−S+C+SIN−SOUT balance for that key only, and qty&gt;0 drops batches whose balance
        /// is zero or less. NULL batch numbers and dates are mapped to '' on both sides so they
        /// still match. {1} adds output columns, {2} adds a filter to the purchase and
        /// Stock_register branches, {3} adds one to the sales branch, and {4} follows each GROUP
        /// BY.
        /// </summary>
        public static string SQL_Stock_by_QTY_AllBatch = @"select distinct rst.batch_no, date(rst.batch_dt) as batch_dt, rst.mrp, rst.uom, {1},
                                                        (select ifnull(O,0)+ifnull(P,0)-ifnull(R,0)-ifnull(S,0)+ifnull(C,0)+ifnull(SIN,0)-ifnull(SOUT,0) from  ( SELECT  
                                                        (select sum(purchase_Invoice.qty)  FROM purchase_Invoice WHERE item_id={0} and ifnull(uom,0)=rst.uom  and type='P' and mrp=rst.mrp and ifnull(batch_no,'') = rst.batch_no and ifnull(date(batch_dt),'')=ifnull(rst.batch_dt,'') ) as P,  
											            (select sum(purchase_Invoice.qty)  FROM purchase_Invoice WHERE item_id={0}  and ifnull(uom,0)=rst.uom and type='O'  and mrp=rst.mrp and ifnull(batch_no,'') = rst.batch_no and ifnull(date(batch_dt),'')=ifnull(rst.batch_dt,'') ) as O,  
											            (select sum(purchase_Invoice.qty)  FROM purchase_Invoice WHERE item_id={0}  and ifnull(uom,0)=rst.uom and type='R'  and mrp=rst.mrp  and ifnull(batch_no,'') = rst.batch_no and ifnull(date(batch_dt),'')=ifnull(rst.batch_dt,'') ) as R, 
											            (select sum(Stock_register.qty) AS qty FROM Stock_register  WHERE item_id={0}  and ifnull(uom,0)=rst.uom and type='I'  and mrp=rst.mrp and ifnull(batch_no,'') = rst.batch_no and ifnull(date(batch_dt),'')=ifnull(rst.batch_dt,'') ) as SIN,
											            (select sum(Stock_register.qty) AS qty FROM Stock_register  WHERE item_id={0}  and ifnull(uom,0)=rst.uom and type='O'  and mrp=rst.mrp and ifnull(batch_no,'') = rst.batch_no and ifnull(date(batch_dt),'')=ifnull(rst.batch_dt,'') ) as SOUT,
											            (select sum(sales_Invoice.qty) AS qty FROM sales_Invoice  WHERE item_id={0}  and ifnull(uom,0)=rst.uom and type='S'  and mrp=rst.mrp and ifnull(batch_no,'') = rst.batch_no and ifnull(date(batch_dt),'')=ifnull(rst.batch_dt,'') ) as S,
											            (select sum(sales_Invoice.qty) AS qty  FROM sales_Invoice  WHERE item_id={0}  and ifnull(uom,0)=rst.uom and type='C'   and mrp=rst.mrp and ifnull(batch_no,'') = rst.batch_no and ifnull(date(batch_dt),'')=ifnull(rst.batch_dt,'') ) as C )) as qty                                            
                                                         from ( SELECT  DISTINCT ifnull(batch_no,'') as batch_no,date(batch_dt) as batch_dt, mrp,rate, ifnull(uom,0) as uom   FROM purchase_Invoice  WHERE item_id={0} and (type='O' or type='P') {2} GROUP BY batch_no,batch_dt, mrp   {4}
                                                         UNION  SELECT DISTINCT  ifnull(batch_no,'') as batch_no,date(batch_dt) as batch_dt, mrp,rate, ifnull(uom,0) as uom   FROM sales_Invoice  WHERE item_id={0} and type='C' {3} GROUP BY batch_no, mrp  {4}  
                                                         UNION  SELECT DISTINCT  ifnull(batch_no,'') as batch_no,date(batch_dt) as batch_dt, mrp,rate, ifnull(uom,0) as uom   FROM Stock_register  WHERE item_id={0} and type='I' {2} GROUP BY batch_no, mrp   {4}  
											             ) as rst  where qty>0 ";

        /// <summary>
        /// A correlated expression for a query that exposes rst.mrp, rst.batch_no and rst.batch_dt,
        /// such as slot {1} of SQL_Stock_by_QTY_AllBatch; it yields an expire_dt column. It takes
        /// the earliest expiry among the matching batch's purchase 'P'/'O' rows, combines it by
        /// UNION with the Stock_register 'I' expiries, and skips rows whose nil_stock is nonzero.
        /// When it is itself passed to string.Format as an argument, its own {0} must be replaced
        /// first, because substituted arguments are not scanned again for placeholders.
        /// </summary>
        public static string SQL_ExpireDateIncludeInBatch = @"(select expire_dt from ( select expire_dt from ( select date(purchase_Invoice.expire_dt) as expire_dt  FROM purchase_Invoice WHERE item_id={0} and (type='P' or type='O')  and mrp=rst.mrp  and ifnull(batch_no,'') = ifnull(rst.batch_no,'') and ifnull(date(batch_dt),'')=ifnull(date(rst.batch_dt),'') and ifnull(nil_stock,0)=0 order by purchase_Invoice.expire_dt LIMIT 1)
                                                                union select date(Stock_register.expire_dt) as expire_dt  FROM Stock_register WHERE item_id={0} and (type='I')  and mrp=rst.mrp  and ifnull(batch_no,'') = ifnull(rst.batch_no,'') and ifnull(date(batch_dt),'')=ifnull(date(rst.batch_dt),'') and ifnull(nil_stock,0)=0 ) LIMIT 1) as expire_dt ";

        /// <summary>
        /// Finds the item ids whose batch_no equals {0} after trimming both sides, searching
        /// purchase rows of type 'P' or 'O' and sales rows of type 'C'. UNION removes an id found
        /// in both tables, so each item appears once. An unknown batch returns no rows.
        /// </summary>
        public static string SQL_GetBarcodeByBatchNo =@"SELECT DISTINCT Item_Id  AS item FROM purchase_Invoice
                                                        WHERE trim(batch_no)=trim('{0}') and (type='P' or type='O')   GROUP BY item UNION SELECT DISTINCT sales_Invoice.Item_Id  AS item
                                                        FROM sales_Invoice  WHERE trim(batch_no)=trim('{0}') and (type='C') GROUP BY item;";

        /// <summary>
        /// Uses the same O+P−R−S+C+SIN−SOUT arithmetic as SQL_Stock_by_QTY, but sums money instead
        /// of quantity for item {0}. Purchases multiply qty by lc, while Stock_register and sales
        /// multiply by rate, and no discount is taken off sales here. Example: P = 5 × 20 = 100 and
        /// S = 2 × 30 = 60, with all else empty, gives 100 − 60 = 40.
        /// </summary>
        public static string SQL_Item_Stockvalue = @"select ifnull(O,0)+ifnull(P,0)-ifnull(R,0)-ifnull(S,0)+ifnull(C,0)+ifnull(SIN,0)-ifnull(SOUT,0) as stockvalue from  ( SELECT  
                                                            (select sum(purchase_Invoice.qty*purchase_Invoice.lc)  FROM purchase_Invoice WHERE item_id={0} and type='P') as P,  
                                                            (select sum(purchase_Invoice.qty*purchase_Invoice.lc)  FROM purchase_Invoice WHERE item_id={0} and type='O') as O,  
                                                            (select sum(purchase_Invoice.qty*purchase_Invoice.lc)  FROM purchase_Invoice WHERE item_id={0} and type='R') as R , 
                                                            (select sum(Stock_register.qty*Stock_register.rate)  FROM Stock_register WHERE item_id={0} and type='O') as SOUT , 
                                                            (select sum(Stock_register.qty*Stock_register.rate)  FROM Stock_register WHERE item_id={0} and type='I') as SIN , 
                                                            (select sum(sales_Invoice.qty*sales_Invoice.rate) AS amt FROM sales_Invoice  WHERE item_id={0}  and type='S') as S, 
                                                            (select sum(sales_Invoice.qty*sales_Invoice.rate) AS amt FROM sales_Invoice  WHERE item_id={0}  and type='C') as C ) stockval";

        /// <summary>
        /// Groups item {0}'s sales rows of type 'S' by batch_no and uom and sums their qty.
        /// batch_dt, rate, mrp and discount are not in the GROUP BY, so when the rows of one batch
        /// and uom differ in those columns, only one row's values are reported. rate appears twice
        /// in the select list.
        /// </summary>
        public static string SQL_GetBatchInSalesInvoice = @"SELECT DISTINCT batch_no,date(batch_dt) as batch_dt, rate, mrp, rate, discount, sum(sales_Invoice.qty) AS qty, uom FROM sales_Invoice  WHERE Item_Id={0} and (type='S')  GROUP BY batch_no, uom";

        /// <summary>
        /// Builds the 'OB' row for head {0} with the same seven columns, in the same order, as the
        /// rows of SQLTraderTransaction, so the two can be shown together. The date is the Period
        /// of the first company row. ob goes to credit when obtype is 'CR' and to debit when it is
        /// 'DB'; any other obtype gives 0.00 on both sides. A head id with no Heads row returns no
        /// row.
        /// </summary>
        public static string SQLTraderTransactionOB = @"select  (select date(Period) from company limit 1) as date, 'OB' as particular, (Case WHEN obtype='CR' THEN ob  ELSE 0.00 END) as credit,  (Case WHEN obtype='DB' THEN ob  ELSE 0.00 END) as debit,  Id as Head_Id,'' as vrano,'OB' as vratype from Heads where Id={0}";

        /// <summary>
        /// Builds the ledger for head {0} between dates {1} and {2}, ordered by date. Each UNION
        /// ALL branch turns a header into one credit or debit line. A 'P' purchase credits
        /// net_amount and debits any cash, and type 'R' does the reverse. An 'S' sale debits
        /// net_amount and credits cheque plus card and cash, and type 'C' does the reverse.
        /// Cashbook rows are added as stored. Example: a 'P' bill of 1000 with 400 cash gives a
        /// 1000 credit and a 400 debit. Every sales branch skips heads whose group id is 20.
        /// </summary>
        public static string SQLTraderTransaction = @" --party purchase transaction
                            select * from ( select date(bill_dt) as date, ('P. Inv No. '||CAST(bill_no as text)) as particular, net_amount as credit, 0 as debit,  Head_Id, bill_no as vrano,'IP' as vratype from Purchase_header where Head_Id={0} and type='P'  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --party purchase cash paid
                            select date(bill_dt) as date, ('Cash Paid : '|| CAST(cash as text) || ' - P. Inv No. '||CAST(bill_no as text)) as particular, 0 as credit, cash as debit,  Head_Id, bill_no as vrano,'IP' as vratype from Purchase_header where Head_Id={0} and type='P' and cash>0  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --party purchase return transaction
                            select date(bill_dt) as date, ('P. R. Inv No. '||CAST(bill_no as text)) as particular, 0 as credit, net_amount as debit,  Head_Id, bill_no as vrano,'IR' as vratype from Purchase_header where Head_Id={0} and type='R'  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --party purchase return cash paid
                            select date(bill_dt) as date, ('Cash Paid : '|| CAST(cash as text) || ' - P. R. Inv No. '||CAST(bill_no as text)) as particular, cash as credit, 0 as debit,  Head_Id, bill_no as vrano,'IR' as vratype from Purchase_header where Head_Id={0} and type='R' and cash>0  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --customer sales transaction
                            select date(bill_dt) as date, ('S. Bill No. '||CAST(bill_no as text)) as particular, 0 as credit, net_amount as debit,  Head_Id, CAST(bill_no as text) as vrano,'S' as vratype from sales_header where Head_Id={0} and type='S' and Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --cheque and credit card paid for sale
                            select date(bill_dt) as date, ((CASE WHEN ifnull(cheque_amt,0)>0 THEN 'Cheque : '|| CAST(cheque_amt as text) || ' ' else '' END)  || (CASE WHEN ifnull(creditcard_amt,0)>0 THEN 'Credit Card : '|| CAST(creditcard_amt as text) else '' END)  ||  ' - S. Bill No. '||CAST(bill_no as text)) as particular, (cheque_amt+creditcard_amt) as credit, 0 as debit, Head_Id, CAST(bill_no as text) as vrano,'S' as vratype from sales_header where Head_Id={0}  and Head_Id in (select Id from Heads where Id={0} and Group_Id!=20) and type='S' and (cheque_amt+creditcard_amt)>0  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --Sales ledger Partial cash paid
                            select date(bill_dt) as date,((CASE WHEN ifnull(cash_amt,0)>0 THEN 'Cash Paid : '|| CAST(cash_amt as text) || ' ' else '' END)  ||  ' - S. Bill No. '||CAST(bill_no as text)) as particular, sum(cash_amt) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh where cash_amt>0  and type='S' and sh.Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all
                            --Sales return ledger Partial cash paid
                            select date(bill_dt) as date,((CASE WHEN ifnull(cash_amt,0)>0 THEN 'Cash Paid : '|| CAST(cash_amt as text) || ' ' else '' END)  ||  ' - Sales Return. Bill No. '||CAST(bill_no as text)) as particular, 0 as credit, sum(cash_amt) as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh where cash_amt>0  and type='C' and sh.Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all
                           --customer sales return transaction
                            select date(bill_dt) as date, ('S. Return Bill No. '||CAST(bill_no as text)) as particular, net_amount as credit, 0 as debit,  Head_Id, CAST(bill_no as text) as vrano,'C' as vratype from sales_header where Head_Id={0} and type='C' and Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --cheque and credit card paid for sale return
                            select date(bill_dt) as date, ((CASE WHEN ifnull(cheque_amt,0)>0 THEN 'Cheque : '|| CAST(cheque_amt as text) ||' ' else '' END)  || (CASE WHEN ifnull(creditcard_amt,0)>0 THEN ' Credit Card : '|| CAST(creditcard_amt as text) else '' END)  ||  ' - Sales Return. Bill No. '||CAST(bill_no as text)) as particular, 0 as credit, (cheque_amt+creditcard_amt) as debit, Head_Id, CAST(bill_no as text) as vrano,'C' as vratype from sales_header where Head_Id={0}  and Head_Id in (select Id from Heads where Id={0} and  Group_Id!=20) and type='C' and (cheque_amt+creditcard_amt)>0  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --get all account cash book entry
                            select date, particular, credit, debit, Head_Id, vrano, vratype from cashbook where Head_Id={0}  and date(date) between date('{1}') and  date('{2}') ) order by date ";

        /// <summary>
        /// Builds the ledger for head {0} between {1} and {2}, ordered by date, matching each
        /// branch only when {0} is the head set for that role. Item-group purchase heads get a
        /// debit per bill of rounded rate*qty plus VAT, sales heads a credit of rate*qty less
        /// qty*discount, and tax heads the VAT. defaults.cashaccount_head gets the cash of
        /// purchases, returns and sales. defaults.roundamt_head gets the absolute rounded_amt, so
        /// −0.25 becomes a 0.25 debit and +0.40 a 0.40 credit. The comma join with defaults repeats
        /// each header row once per matching defaults row.
        /// </summary>
        public static string SQLInvoiceSplTransaction = @"--purchase ledger for purchase head
                            select * from (select date(bill_dt) as date,  0 as credit, sum(ROUND(rate*qty,"+ InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + @")+ifnull(vat_amt,0)) as debit,  Head_Id, bill_no  as vrano, type as vratype from Purchase_invoice pi where Item_Id in (select i.Id from Items i inner join Item_groups ig on i.group_Id=ig.Id where ig.purchase_Head_Id={0} or ig.purchaseReturn_Head_Id={0} ) and  date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type      union all 
                           --purchase ledger for Cash head 
                            select date(bill_dt) as date, cash as credit, 0 as debit,  Head_Id, bill_no as vrano,type as vratype from Purchase_header sh, defaults where  sh.type='P' and cash>0 and defaults.cashaccount_head={0}  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                           --purchase return ledger for Cash head 
                            select date(bill_dt) as date, 0 as credit, cash as debit,  Head_Id, bill_no as vrano,type as vratype from Purchase_header sh, defaults where  sh.type='R' and cash>0 and defaults.cashaccount_head={0}  and date(bill_dt) between date('{1}') and  date('{2}')  union all
                            --Sales ledger for sales head
                            select date(bill_dt) as date, sum(ROUND((rate*qty)-(qty*ifnull(discount,0)),2)) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text) as vrano, type as vratype from sales_invoice si where Item_Id in (select i.Id from Items i inner join Item_groups ig on i.group_Id=ig.Id where ig.sales_Head_Id={0} or ig.SalesReturn_Head_Id={0} ) and  date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type      union all 
                            --Sales ledger for vat head
                            select date(bill_dt) as date, sum(ROUND(ifnull(vat_amt,0),2)) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text) as vrano, type as vratype from sales_invoice si where Item_Id in (select i.item_Id from Item_rates i join Tax_Informations it on i.tax_Id=it.id where it.tax_head_Id={0} ) and  date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all 
                             --Sales ledger Partial cash paid
                            select date(bill_dt) as date, 0 as credit, sum(cash_amt) as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where sh.type='S' and cash_amt>0 and defaults.cashaccount_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all
                             --Sales return ledger Partial cash paid
                            select date(bill_dt) as date, sum(cash_amt) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where sh.type='C' and  cash_amt>0 and defaults.cashaccount_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all
                             --Sales ledger Rounded amount
                            select date(bill_dt) as date, 0 as credit,  round(sum(abs(rounded_amt)),"+ InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + @") as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where rounded_amt<0 and defaults.roundamt_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type union all
                            select date(bill_dt) as date,  round(sum(abs(rounded_amt)),2) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where rounded_amt>0 and defaults.roundamt_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type union all
                             --Sales ledger Add other bank amount
                            select date(bill_dt) as date,  round(sum(bank_other_amt),2) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where bank_other_amt>0 and defaults.addother_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type )  order by date";



         /// <summary>
         /// Returns the distinct VAT percentages above zero used in either invoice table, rounded
         /// to two places; NULL rates become 0 and are filtered out. Values like these, joined with
         /// commas, fit the IN ({0}) list of SQLVatReport.
         /// </summary>
         public static string SQLVatPer = @"select distinct vat_per from ( select ifnull(round(vat_per,2),0) as vat_per from Purchase_invoice union all
                            select ifnull(round(vat_per,2),0) as vat_per from Sales_invoice) qry_vat  where vat_per>0";

        /// <summary>
        /// Builds the VAT register for the rates listed in {0} (comma-separated, e.g. 5, 12.5)
        /// between {1} and {2}. Invoice lines are joined to their headers on bill number, bill date
        /// and type, then grouped per bill, type and rate, summing vat_amt and the rounded line
        /// amount; sales amounts subtract qty*discount. The party name comes from the purchase
        /// line's Head_Id but from the sales header's Head_Id. A left join is used, so a missing
        /// head gives a NULL name instead of dropping the row.
        /// </summary>
        public static string SQLVatReport = @"select pi.bill_no, pi.bill_dt, ifnull(vat_per,0) as vat_per, sum(vat_amt) as vat_amt,sum(ROUND((pi.rate*pi.qty),"+ InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + @")) as amount, pi.type, phds.name as party from Purchase_invoice pi join Purchase_header ph on pi.bill_no=ph.bill_no and date(pi.bill_dt)=date(ph.bill_dt) and pi.type=ph.type left join Heads phds on phds.Id=pi.Head_Id where vat_per in  ({0}) and date(pi.bill_dt) between date('{1}') and  date('{2}')  group by  pi.bill_no, pi.bill_dt, pi.head_id,pi.type, pi.vat_per 
                                                union all
                                                select CAST(si.bill_no as text) as bill_no, date(si.bill_dt) as bill_dt,  ifnull(vat_per,0) as vat_per, sum(vat_amt) as vat_amt,sum(ROUND((si.rate*si.qty)-(si.qty*ifnull(si.discount,0)),"+ InventoryPlus.Library.Utility.Instance.CompanySettings.Currency_No_Of_DecimalPlace + @")) as amount, si.type, shds.name as party from Sales_invoice si join Sales_header sh on si.bill_no=sh.bill_no and date(si.bill_dt)=date(sh.bill_dt) and si.type=sh.type  left join Heads shds on shds.Id=sh.Head_Id  where vat_per in  ({0})  and date(si.bill_dt) between date('{1}') and  date('{2}')   group by si.bill_no, si.type,  vat_per";

        /// <summary>
        /// Computes the open balance per bill for party {0}, for bill types in the list {1}, with
        /// {2} as extra filter text on the bill rows. Invoice_payment rows with an empty or NULL
        /// vra_no are the bills. Rows with a vra_no are payments, matched back by bill_no and bill
        /// date and subtracted. Example: a bill of 500 with payments of 200 and 150 gives
        /// bal_amount 150. A bill with no payments keeps its full amount because of the outer
        /// ifnull.
        /// </summary>
        public static string SQLCustomerBillwiseBalance = @"select bill_no, bill_dt, bill_type, amount, (sum( ifnull(qry.amount,0)) -  ifnull((select sum(ifnull(amount,0)) from Invoice_payment ipt where ipt.bill_no=qry.bill_no and date(ipt.bill_dt)=qry.bill_dt and ifnull(ipt.vra_no,'')!='' and ipt.party_id={0} and bill_type in ({1}) ),0) ) as bal_amount, credit_period from  
                                                            (select bill_no, date(bill_dt) as bill_dt, bill_type, amount,credit_period from Invoice_payment where party_id={0} and bill_type in ({1})  and ifnull(vra_no,'')='' {2}  group by bill_no,bill_dt, bill_type) qry group by bill_no, bill_dt, bill_type";
    }
}
