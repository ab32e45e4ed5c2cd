/*
 * Builds a branch's item list, limited to items whose ValuationFlag is '1' or '2', with each row's
 * current promotion price worked out in SQL and then adjusted in C#. GetItemPlu inserts a
 * correlated promotion subquery into the item query, appends optional category and barcode
 * filters, and binds the current date, weekday and time. Finally, it replaces missing or higher
 * promotion prices with the retail price.
 */
using System;
using System.Collections.Generic;

using JalnoVo;
using System.Data;
using System.Data.SQLite;

namespace MiraRen
{
    public class SendScaleDao : SQLiteHelper
    {
        

        public SendScaleDao()
        {
            CreateConnectionString_Base();
        }

        public System.Data.DataTable GetItemPlu(string BranchId, string ItemClsId, string BarCode)
        {

            // Correlated subquery evaluated per item row. It picks the newest active, approved
            // promotion of function '6' or '1' (ordered by OperDate) that covers this branch,
            // today, this weekday and this time. Function '6' yields its fixed PromotionPrice.
            // Function '1' yields Discount times the effective retail price, with a missing
            // Discount counted as 1.00; for example, Discount 0.8 on a retail price of 12.50 gives
            // 10.0.
            string PromoStr = @"(SELECT case when PromotionFun='6' then  cast( B.PromotionPrice as text)
                             else cast( 
                            (ifnull(B.Discount,1.00) * (case when ItemBranch.retailprice IS NOT NULL then ItemBranch.retailprice else item.RetailPrice end))
                            as text)
                             end
                              FROM Promotion A
                                                LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
                                                WHERE  (PromotionFun='6'	or PromotionFun='1')			
                                                   AND (A.BranchId ='' OR A.BranchId LIKE @_BrandId )	
                                                   AND (A.PromotionFlag=='0' OR A.PromotionFlag=='2' )  
	                                               AND A.BeginDate<= datetime(@BeginDate)
	                                               AND A.EndDate>=datetime(@EndDate)
	                                               AND substr(A.WeekdayStr, @WeekDay+1 ,1)='1'
	                                               AND A.BeginTime<=@BeginTime
	                                               AND A.EndTime>=@EndTime    
	                                               AND B.ItemId=item.Id      
                                                       AND A.EffectFlag=1 AND A.ApproveFlag=1
	                                               ORDER BY OperDate DESC  LIMIT 1  )";

            // The subquery is spliced in with string.Format, but it holds only parameter names and
            // no caller values. Items listed in BulkItemEntry are dropped by the left join plus
            // the IS NULL test. An item passes the scope test when the branch's ManageScope is
            // empty, when any barcode is supplied, or when the item or its parent appears in the
            // branch's scope entries.
            string strSql = string.Format(@"SELECT ValuationFlag
                                   ,ifnull({0},'0')  as PromotionPrice 
	                               ,item.Barcode as ItemScaleCode
	                               ,item.Id as itemid
                                   ,item.Barcode as barcode
                                   ,item.Name as name
                                   ,item.SubName as SubName 
                                   , CAST(case when ItemBranch.retailprice IS NOT NULL then ItemBranch.retailprice else item.RetailPrice end AS TEXT ) as retailprice 
                                   ,item.ItemClsId,itemcls.Name as itemclsname 
                                   ,item.ItemStatus as ItemStatus 
                                   ,item.ShelfLife as ShelfLife 
                                    ,Unit.Name as UnitName
			                            FROM Item   left join Unit on Item.UnitId = Unit.Id
                                      LEFT JOIN ItemBranch ON item.Id= ItemBranch.ItemId and ItemBranch.branchid=@BranchId
			                          INNER JOIN ItemCls ON ItemCls.Id=Item.ItemClsId
                                        left join BulkItemEntry on BulkItemEntry.itemid=Item.Id
		                            WHERE ( item.ValuationFlag='1' OR Item.ValuationFlag='2')
		                               AND Item.ItemStatus!='2'  And BulkItemEntry.ItemId IS NULL 
		                               and ((SELECT ManageScope FROM Branch WHERE Id=@BranchId )=''
			                            OR    @BarCode <> ''  or
			                            ( Item.Id IN( SELECT ItemId FROM Branch a
									                                            LEFT join BranchManageScope b ON a.ManageScope=b.Id
									                                            LEFT JOIN BranchManageScopeEntry c ON b.Id=c.ScopeId
																										    WHERE a.Id=@BranchId  ) )
                                            or 
                                            (Item.ParentId IN( SELECT ItemId FROM Branch a
									                                            LEFT join BranchManageScope b ON a.ManageScope=b.Id
									                                            LEFT JOIN BranchManageScopeEntry c ON b.Id=c.ScopeId
																										    WHERE a.Id=@BranchId ))
                                            ) ", PromoStr);
            // These filters are appended after the scope test's closing bracket, so they narrow
            // the whole result with AND. The category filter is a prefix match: "01" also matches
            // "0101".
            if (!string.IsNullOrEmpty(ItemClsId))
            {
                strSql += " and item.ItemClsId like @ItemClsId";
            }

            if (!string.IsNullOrEmpty(BarCode))
            {
                strSql += " and item.Barcode=@BarCode";
            }

            DateTime thisDate = DateTime.Now;
            List<System.Data.SQLite.SQLiteParameter> Params = new List<System.Data.SQLite.SQLiteParameter>();
            Params.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", thisDate.ToString("yyyy-MM-dd")));
            Params.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", thisDate.ToString("yyyy-MM-dd")));
            // DayOfWeek as a number runs from 0 for Sunday to 6 for Saturday, and the subquery
            // reads character WeekDay+1 of WeekdayStr, so Sunday is the first character and
            // Wednesday (3) is the fourth.
            Params.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", thisDate.DayOfWeek.ToString("d")));
            // Time is passed as four-digit HHmm text, so 2:05 pm becomes "1405".
            Params.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", thisDate.ToString("HHmm")));
            Params.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", thisDate.ToString("HHmm")));
            Params.Add(new System.Data.SQLite.SQLiteParameter("@BranchId", BranchId));
            // Promotion BranchId is matched as a comma-wrapped list, so branch "02" is found in
            // ",01,02," by the pattern "%,02,%"; an empty BranchId applies the promotion to all
            // branches.
            Params.Add(new System.Data.SQLite.SQLiteParameter("@_BrandId", "%," + BranchId + ",%"));
            // Bound even when empty because the scope test reads @BarCode unconditionally; an
            // empty string keeps the scope restriction in force.
            Params.Add(new System.Data.SQLite.SQLiteParameter("@BarCode", string.IsNullOrEmpty(BarCode) ? "" : BarCode));
            if (!string.IsNullOrEmpty(ItemClsId))
            {
                Params.Add(new System.Data.SQLite.SQLiteParameter("@ItemClsId", ItemClsId + "%"));
            }



            DataTable tb = ExecuteDataTable_Base(strSql, Params.ToArray());
            // Prices come back as text, with '0' when no promotion applies, and are compared as
            // decimals. A zero promotion price, or one above retail, is replaced by the retail
            // price, so a row with no promotion ends with PromotionPrice equal to its retailprice.
            foreach (DataRow r in tb.Rows)
            {
                decimal Pprice = Convert.ToDecimal(r["PromotionPrice"]);
                decimal Rprice = Convert.ToDecimal(r["retailprice"]);
                if (Pprice == decimal.Zero || Pprice > Rprice)
                {
                    r["PromotionPrice"] = Rprice.ToString();
                }
            }
            return tb;



        }
    }
}
