/*
 * Reads and writes promotion sheets in SQL Server, building T-SQL text and running it through the
 * inherited Context, which returns IDataReader for queries and affected-row counts for writes. The
 * list methods listByParamsD and GetPromotionInfo combine a caller-supplied filter fragment with
 * operator and branch visibility rules, then optionally wrap the query for paging keyed on Id and
 * sorted by OperDate, newest first. The single-sheet readers look up the header, entries, valid
 * days, gift settings, outside-item range and rule rows by SheetId. Bound values pass through
 * CreateParameter, which turns null into an empty string. Each write is a separate Execute call,
 * so deleting entries, days and outside items takes one call per table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.Common;
using PelmeRa.Model;
using System.Text;

namespace PelmeRa.Dal
{
  public  partial class PromotionMDao: BaseDao
    {

      /// <summary>
      /// Wraps a value in a SqlParameter and substitutes string.Empty for null, so a missing
      /// argument still binds as '' and is never left without a value. For example,
      /// GetPromotionDaysById(null) runs with SheetId = ''.
      /// </summary>
      private static SqlParameter CreateParameter(string name, object value)
      {
          return new SqlParameter(name, value ?? string.Empty);
      }

      /// <summary>
      /// Builds the promotion list for one sheet type. It joins dictionary names, operator names
      /// and the current approval stage, applies the caller's filter, an optional contains-search
      /// on one column, and the branch visibility rule for OperId. With info null it returns every
      /// matching row unsorted; otherwise it returns one page sorted by OperDate descending.
      /// </summary>
      public IDataReader listByParamsD(IPagerInfo info, string fieldName, string fieldValue, string SheetType, string OperId, string SqlFilter)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            // Collects the bound parameters in step with the text appended to sqlBuilder, so every
            // @name written into the SQL has a matching entry here.
            List<SqlParameter> parameters = new List<SqlParameter>();

            // StageName shows a fixed label once ApproveFlag is 1. Otherwise it is the name of the
            // approval-flow step whose SeqNum equals the sheet's StageId, and it is null when no
            // flow step matches.
            sqlBuilder.Append(@"    select a.Id as Id
                                  ,a.Type as Type
                                  ,[BranchFlag]
                                  ,a.BranchId as BranchId
                                  ,[PromotionFlag]
                                  ,[VipClsId]
                                  ,[ShresholdAmt]
                                  ,[AffixAmt]
                                  ,[Discount]
                                  ,[ProfitAmt]
                                  ,[ProfitType]
                                  ,[SuitePrice]
                                  ,[PromotionWay]
                                  ,[BeginDate]
                                  ,[EndDate]
                                  ,[WeekdayFlag]
                                  ,[WeekdayStr]
                                  ,A.[OperId]
                                  ,[OperDate]
                                  ,[OperBranchId]
                                  ,[ApproveOper]
                                  ,[ApproveDate]
                                  ,[ApproveFlag]
                                  ,[EffectFlag]
                                  ,a.StageId as StageId
                                  ,[WholeFlag]
                                  ,[FoldedFlag]
                                  ,[PromotionAmtFlag]
                                  ,[PresentFlag]
                                  ,[MultiplicateFlag]
                                  ,a.Memo as Memo
                                  ,b.OptionName as BranchFlagName
                                  ,c.OptionName as PromotionFlagName
                                  ,d.Name as OperName
                                  ,e.Name as ApproveOperName
                                  ,case when(a.ApproveFlag=1) then '已审核' else m.StageName end as StageName
                              FROM Promotion a ");
            // DictTable is keyed by DictType plus OptionId, so each of these left joins picks the
            // display name for one flag column. A flag with no dictionary row keeps the promotion
            // and yields a null name.
            sqlBuilder.Append("       left join DictTable b on b.OptionId = a.BranchFlag and b.DictType = 'BranchFlag' ");
            sqlBuilder.Append("       left join DictTable c on c.OptionId = a.PromotionFlag and c.DictType = 'PromotionFlag' ");
            // Operator is joined twice, once for the creator (d) and once for the approver (e).
            // Before approval ApproveOper has no match, so ApproveOperName is null.
            sqlBuilder.Append("       left join Operator d on d.Id = a.OperId  ");
            sqlBuilder.Append("       left join Operator e on e.Id = a.ApproveOper  ");
            // The m subquery flattens approval flows with their templates and template branches. A
            // row matches when the template StatusFlag is '1', the step SeqNum equals StageId, and
            // the template SheetType equals a.Type. Its branch must also equal the operating
            // branch resolved upward: a branch with Property '9' maps to its ParentId and any
            // other branch to its own Id. Because this is a left join, a promotion with several
            // matching flow rows appears once per match.
            sqlBuilder.Append(@"      left join (
                                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                                  from MultipleApproveFlow mf 
                                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                                       ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = (
                                                                                                                                      select case when Property = '9' then ParentId else Id end 
                                                                                                                                        from Branch 
                                                                                                                                       where Id = (select id from branch where id = a.OperBranchId)
                                                                                                                                      )");


            // WHERE is written here so that either the caller filter or the 1=1 placeholder always
            // comes first, which lets every later condition start with "and".
            sqlBuilder.Append(@" where  ");

            //权限处理
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                // SqlFilter is appended verbatim as the first condition, so it must be a complete
                // boolean expression with no leading "where" or "and".
                sqlBuilder.Append(SqlFilter);
            }
            else
            {
                // 1=1 keeps the clause valid when no filter is given, so the "and ..." conditions
                // that follow still parse.
                sqlBuilder.Append(" 1=1 ");
            }

            //查询
            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue))
            {
                // The column name is bracketed and any ']' in it is doubled, so a]b becomes
                // [a]]b]. The value is bound and wrapped in % on both sides, giving a contains
                // match. This search runs only when both fieldName and fieldValue are non-empty.
                sqlBuilder.Append("and a.[" + fieldName.Replace("]", "]]") + "] like '%' + @FieldValue + '%' ");
                parameters.Add(CreateParameter("@FieldValue", fieldValue));
            }
            // The sheet-type filter always applies. A null SheetType binds as '' through
            // CreateParameter.
            sqlBuilder.Append(" and a.Type = @SheetType ");
            parameters.Add(CreateParameter("@SheetType", SheetType));


            // Visibility rule: rows with BranchFlag '0' are visible to every operator. Rows with
            // BranchFlag '1' are visible only when at least one branch granted to OperId in
            // OperatorBranchGrant, after trimming, occurs inside a.BranchId. For example, a grant
            // of 001 and BranchId ',001,002,' give CHARINDEX 2, which is greater than 0, so the
            // row shows.
            sqlBuilder.Append(" and (a.BranchFlag ='0' ");
            sqlBuilder.Append(" or ");//中央开
            sqlBuilder.Append(" (a.BranchFlag ='1' ");
            sqlBuilder.Append(" and (select count(1) from OperatorBranchGrant where OperId = @OperId and charindex(rtrim(ltrim(BranchId)), a.BranchId) > 0) > 0 ");
            parameters.Add(CreateParameter("@OperId", OperId));
            // Closes both the BranchFlag '1' group and the outer OR group. This keeps the OR from
            // escaping the preceding and-conditions, which would otherwise let BranchFlag '0' rows
            // bypass the type and search filters.
            sqlBuilder.Append("  ))  ");

            //排序
            string getSelectRecordsSQL = sqlBuilder.ToString();
            // Turns any {WHERE} or {where} token in the built text, for example one carried in by
            // SqlFilter, into the plain keyword before execution.
            getSelectRecordsSQL = getSelectRecordsSQL.Replace("{WHERE}", "WHERE").Replace("{where}", "where");

            if (info == null)
            {
                // Without pager info the query runs as built with no ORDER BY, so the row order is
                // whatever the server produces.
                return Context.GetRecordReader(getSelectRecordsSQL, parameters.ToArray());
            }

            else
            {
                // Paged path: the query becomes a derived table so the outer select can sort by
                // OperDate descending. The SqlTable carries the text, the same parameter array and
                // Id as its key column, and AutoPagerByTop.Convert reshapes it for the page
                // described by info before it is read.
                AutoPagerByTop paging = new AutoPagerByTop(Context);//翻页通用类
                SqlTable table = new SqlTable("select * from (" + getSelectRecordsSQL + ") a where 1=1 order by a.OperDate desc ", parameters.ToArray(), "Id");//读记录通用类
                table = paging.Convert(table, info);
                return Context.GetRecordReader(table);
            }
        }






        /// <summary>
        /// 促销类型
        /// </summary>
        /// <returns></returns>
        public IDataReader LoadPromotionWay()
        {
            // Returns the id/name pairs of the PromotionWay dictionary, leaving out OptionId '2'.
            // The query has no placeholders, so null is passed for the parameter array.
            string SQLstring = "select OptionId,OptionName from DictTable where DictType='PromotionWay' and OptionId<>'2'";
            return Context.GetRecordReader(SQLstring, null);
        }




        /// <summary>
        /// 添加促销单的明细信息
        /// </summary>
        /// <param name="SQL"></param>
        /// <returns></returns>
        public int AddEntry(string SQL)
        {
            // Runs caller-built SQL text exactly as given and returns the affected-row count from
            // Context.Execute. Nothing is bound here, so any values must already be embedded in
            // the text.
            int i = 0;
            try
            {
                i = Context.Execute(SQL);
            }
            catch (Exception ex)
            {
                // The catch only rethrows, so any database error still reaches the caller.
                throw ex;
            }
            return i;
        }


        /// <summary>
        /// 删除促销单
        /// </summary>
        /// <returns></returns>
        public bool DeleteEntry(string sheetID)
        {
            // Removes every PromotionEntry row of the sheet. True means at least one row was
            // deleted, so a sheet that had no entries returns false even though nothing failed.
            bool result = false;
            try
            {
                string sqlDel = " DELETE PromotionEntry WHERE SheetId=@SheetId ";
                result = (Context.Execute(sqlDel, new SqlParameter[] { CreateParameter("@SheetId", sheetID) }) > 0);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }


        /// <summary>
        /// 删除促销单对应的有效日
        /// </summary>
        /// <param name="sheetID"></param>
        /// <returns></returns>
        public bool DeleteDays(string sheetID)
        {
            // Removes the sheet's PromotionDay rows and returns true only if at least one existed;
            // an empty day list gives false without an error.
            bool result = false;
            try
            {
                string sqlDel = " DELETE PromotionDay WHERE SheetId=@SheetId ";
                result = (Context.Execute(sqlDel, new SqlParameter[] { CreateParameter("@SheetId", sheetID) }) > 0);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }


        /// <summary>
        ///根据条件查询促销列表主表信息
        /// </summary>
        /// <returns></returns>
        public IDataReader GetPromotionInfo(IPagerInfo info, string SqlFilter, string UserId)
        {
            // Returns one page of promotion headers visible to UserId. Each row carries ISO dates,
            // model and function names from DictTable, the current approval stage name, and the
            // branch list rendered by Bi_Fn_Get_BranchGroupByIds.
            IDataReader reader;
            try
            {

                // SqlFilter is placed at {0} by string.Format, so it must be a full boolean
                // expression. A row is visible in three cases. First, its comma-wrapped BranchId
                // contains ',branch,' for any branch that Sys_Fn_Select_OperatorBranch(@UserId)
                // returns, for example BranchId ',001,002,' matches a user branch '001 ' after
                // rtrim. Second, its OperBranchId is one of those branches. Third, BranchFlag is
                // 0. The inner GROUP BY and the UNION collapse duplicates before the IN test.
                string sqlQuery = string.Format(@"SELECT   A.Id
		                                                ,B.Name AS OperName
		                                                ,A.ApproveFlag
                                                        ,c.Name as ApproveOperName
		                                                ,OperDate
		                                                ,A.Memo
                                                        ,CONVERT(VARCHAR(20),A.BeginDate ,23) AS BeginDate
                                                        ,CONVERT(VARCHAR(20),A.EndDate ,23) AS EndDate
		                                                ,EffectFlag
                                                        ,Dic1.OptionName as Model
		                                                ,Dic2.OptionName as Fun
                                                        ,case when(A.ApproveFlag=1) then '已审核' else m.StageName end as StageName
                                                        ,dbo.Bi_Fn_Get_BranchGroupByIds(A.BranchId) as BranchName
                                                        ,A.ActivityName
                                                        ,A.PromotionModel,A.PromotionFun
			                                            FROM Promotion A
                                                        LEFT JOIN DictTable Dic1 ON A.PromotionModel=Dic1.OptionId AND Dic1.DictType='PromotionModel'
			                                            LEFT JOIN DictTable Dic2 ON A.PromotionFun=Dic2.OptionId AND Dic2.DictType='PromotionWAy'
		                                                LEFT JOIN Operator B ON A.OperId=B.Id  
                                                        left join Operator c on c.Id = a.ApproveOper 
                                                        LEFT JOIN  (
                                                                    select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag from MultipleApproveFlow mf 
                                                                    left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                                                                    left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                                                                    ) m on (m.StatusFlag=1 and m.SeqNum=a.StageId and  m.SheetType=a.Type and   m.BranchId=(SELECT case when Property='9' then ParentId else Id end from Branch where Id=a.OperBranchId) )
                                                        where {0}
                                                        and ( A.Id in (
                                                                        SELECT  A.Id FROM PROMOTION A
			                                                                inner join ( SELECT BranchId FROM Sys_Fn_Select_OperatorBranch(@UserId) ) as B 
                                                                                on a.BranchId like '%,'+rtrim(b.branchid)+',%'  GROUP BY A.Id
	                                                                            union 
	                                                                            SELECT A.id FROM Promotion A
			                                                                        WHERE OperBranchId IN ( SELECT BranchId FROM Sys_Fn_Select_OperatorBranch(@UserId) )
	                                                                            )	
	                                                                            or 	BranchFlag =0	  
                                                                            )", SqlFilter);

                // The query is wrapped as a derived table and sorted by OperDate desc, then Id
                // desc. Id breaks ties, so sheets created at the same moment keep a stable order
                // across pages. @UserId is the only bound parameter; the filter text is already
                // inlined.
                AutoPagerByTop paging = new AutoPagerByTop(Context);//翻页通用类
                SqlTable table = new SqlTable("select * from (" + sqlQuery + ") a where 1=1 order by OperDate desc, Id desc", new SqlParameter[] { CreateParameter("@UserId", UserId) }, "Id");//读记录通用类
                table = paging.Convert(table, info);

                reader = Context.GetRecordReader(table);
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }


        /// <summary>
        /// 根据ID查询促销单主表
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public IDataReader GetPromotionInfoById(string sheetId)
        {
            IDataReader reader;
            try
            {
                // Returns the full header of one sheet. BeginDate and EndDate use style 120 cut to
                // varchar(10), giving yyyy-mm-dd, while OperDate and ApproveDate keep varchar(20),
                // giving yyyy-mm-dd hh:mi:ss. c_PromotionFlag copies PromotionFlag from one entry
                // of the sheet, taken by TOP 1 with no ordering, and is '0' when the sheet has no
                // entries. A null PresentChooseNum is replaced through ISNULL with ''.
                string sqlQuery = @"SELECT  A.Id
                                                       ,A.Type 
                                                       ,A.OperId   
		                                               ,B.Name as OperName
                                                       ,A.ApproveOper
                                                       ,C.Name as ApproveOperName
		                                               ,A.BranchId
		                                               ,A.VipClsId
		                                               ,CONVERT(varchar(10),A.BeginDate,120) as BeginDate   
		                                               ,CONVERT(varchar(10),A.EndDate,120) as EndDate  
                                                       ,A.WeekdayFlag
		                                               ,A.WeekdayStr
		                                               ,A.BeginTime
		                                               ,A.EndTime
		                                               ,CONVERT(varchar(20),OperDate,120) as OperDate    
		                                               ,A.Memo
                                                       ,A.VipDiscountFlag
		                                               ,EffectFlag
                                                       ,PromotionWay
                                                       ,ShresholdAmt
                                                       ,Discount,PromotionWayStr,ApproveFlag
                                                       ,FoldedFlag
                                                        ,PromotionAmtFlag
                                                        ,ProfitAmt
                                                        ,BranchFlag
                                                        ,MultiplicateFlag
                                                        ,PresentFlag,PromotionModel,PromotionFun
                                                        ,CONVERT(varchar(20),ApproveDate,120) as ApproveDate,PromotionFlag    
                                                       ,ISNULL( (SELECT TOP 1 PromotionFlag FROM PromotionEntry WHERE SheetId=A.Id),'0')AS c_PromotionFlag
                                                       ,A.ActivityName
                                                       ,A.VipBirthdayFlag
                                                       ,A.PromotionDayFlag
                                                       ,ISNULL(A.PresentChooseNum,'') as PresentChooseNum
                                                       ,A.DiffItemNotCumuFlag
                                                       ,A.PromotionIntegralFlag
                                                       ,A.PromotionIntegralSet
                                                       ,A.LimitedTimes
		                                                  FROM Promotion A
		                                                  LEFT JOIN Operator B ON A.OperId=B.Id 
                                                          LEFT JOIN Operator C ON A.ApproveOper=C.Id 
		                                                             WHERE A.Id=@SheetId   ORDER BY  OperDate DESC  ";

                reader = Context.GetRecordReader(sqlQuery, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }







        /// <summary>
        /// 根据ID查询赠券范围
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public IDataReader GetPromotionItemsideInfoById(string sheetId)
        {
            IDataReader reader;
            try
            {
                // Lists the outside-item range rows (item, barcode, sequence) of the sheet with no
                // ORDER BY. The sequence column is returned so the caller can restore the stored
                // order.
                string sqlQuery = @" SELECT ItemId,Barcode,sequence FROM dbo.PromotionOutsideItem WHERE SheetId = @SheetId";

                reader = Context.GetRecordReader(sqlQuery, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }


        /// <summary>
        /// 根据ID查询赠券信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public IDataReader GetPromotionGiftInfoById(string sheetId)
        {
            IDataReader reader;
            try
            {
                // Returns the gift ticket settings of the sheet: class, validity mode, fixed dates
                // or day counts, and per-sale and maximum gift numbers. It returns one row per
                // PromotionGifts record with that SheetId.
                string sqlQuery = @" SELECT SheetId , GiftTicketClsId , GiftValidPeriodFlag , GiftBeginDate , GiftEndDate , GiftBeginValidDays , GiftValidDays, GiftNumber,MaxGiftNumber FROM dbo.PromotionGifts WHERE SheetId = @SheetId";

                reader = Context.GetRecordReader(sqlQuery, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }

        /// <summary>
        /// 查询促销单的有效日
        /// </summary>
        /// <param name="sheetId"></param>
        public IDataReader GetPromotionDaysById(string sheetId)
        {
            IDataReader reader;
            try
            {
                // Day is cast to INT for both the output and the sort, so days order numerically:
                // 2, 9, 10 rather than the string order 10, 2, 9. A Day value that is not numeric
                // makes the cast, and therefore the query, fail.
                string sqlQuery = @"SELECT CAST([Day] AS INT) [Day] FROM PromotionDay WHERE SheetId=@SheetId ORDER BY CAST([Day] AS INT) ASC ";

                reader = Context.GetRecordReader(sqlQuery, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }




        /// <summary>
        ///根据ID查询促销取消单明细LoadPromotionCancel
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public IDataReader GetPromotionCancelInfoById(string sheetId)
        {
            IDataReader reader;
            try
            {

                // Reads a cancellation sheet from PromotionCancel rather than Promotion. Here
                // ApproveOper is replaced by the approver's name from Operator, and both dates are
                // formatted as yyyy-mm-dd hh:mi:ss.
                string sqlQuery = @"SELECT  A.Id
                                                       ,A.Type
                                                       ,A.VoucherId    
		                                               ,B.Name as OperName
                                                       ,CONVERT(varchar(20),A.OperDate,120) as OperDate 
		                                               ,A.OperBranchId
                                                       ,C.Name as ApproveOper
                                                       ,CONVERT(varchar(20),A.ApproveDate,120) as ApproveDate 
		                                               ,A.ApproveFlag
		                                               ,A.CancelFlag
                                                       ,A.CancelTimeFlag  
		                                               ,A.StageId
                                                       ,A.Memo
		                                                  FROM PromotionCancel A
		                                                  LEFT JOIN Operator B ON A.OperId=B.Id 
                                                          LEFT JOIN Operator C ON A.ApproveOper=C.Id 
		                                                             WHERE A.Id=@SheetId   ORDER BY  OperDate DESC  ";
                reader = Context.GetRecordReader(sqlQuery, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }



        /// <summary>
        /// 获取Entry记录信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public IDataReader GetEntryinfoBySheetId(string sheetId, string findBranchid = "",string AffiliateBranchId="")
        {
            // Returns the entry rows of a sheet with item, barcode, brand and class details, in
            // one of two query shapes. Passing findBranchid selects the branch-priced shape.
            // Passing AffiliateBranchId additionally recomputes PurchasePrice through a stored
            // procedure. Both options can be combined.
            IDataReader reader = null;
            try
            {

                string sqlString = "";
                List<SqlParameter> parameters = new List<SqlParameter>();
                // @SheetId is bound for every shape. The other parameters are added only when
                // their text is included, so no unused placeholders are sent.
                parameters.Add(CreateParameter("@SheetId", sheetId));
                if (!string.IsNullOrEmpty(findBranchid))
                {
                    // Branch shape: the Name column uses the unit barcode's name when one exists;
                    // an empty unit name gives "item name(brand name)" and a missing unit row
                    // gives the item name. RetailPrice for a row without a unit barcode is the
                    // branch item price e, unless that is null or 0, in which case it falls back
                    // to the item price. For a unit barcode it is the branch barcode price H,
                    // falling back to the unit price. For example, e.RetailPrice null becomes 0
                    // and then b.RetailPrice is used. PurchasePrice comes from the parent item
                    // whenever the item has a ParentId.
                    sqlString = @"SELECT  RTRIM(A.ItemId) as ItemId
		                                                ,case when rtrim(F.BarcodeName) is null then B.Barcode
															else F.Barcode 
			                                            end Barcode
		                                                ,case when rtrim(F.BarcodeName) is null then B.Name
					                                            else case when rtrim(F.BarcodeName) = ''
							                                            then B.Name + '('+C.Name+')'
							                                            else F.BarcodeName
						                                            end
			                                            end Name
                                                        ,A.Sequence
                                                        ,A.ItemClsId
                                                        ,A.BrandId
                                                        ,A.PromotionFlag
                                                        ,case when rtrim(F.BarcodeName) is null 
																									then  (case isnull(e.RetailPrice,0) 
																												when 0 then b.RetailPrice
																												else   e.RetailPrice end)
					                                            else (case isnull(H.RetailPrice,0) 
																												when 0 then F.RetailPrice
																												else   H.RetailPrice end)  
															                                            
			                                            end  
                                                         as RetailPrice 
                                                        ,case when ISNULL(B.ParentId,'') <> '' then (select PurchasePrice from Item where Id=B.ParentId)
                                                         else (case when rtrim(F.BarcodeName) is null then B.PurchasePrice else f.PurchasePrice end) end as PurchasePrice
                                                        ,C.Id    AS Brand_Id
		                                                ,C.Name	 AS Brand_Name
                                                        ,D.Id	 AS Cls_Id
		                                                ,D.Name	 AS Cls_Name
                                                        ,B.MinRetailPrice AS MinRetailPrice
		                                                ,A.PromotionPrice AS PromotionPrice
		                                                ,A.limitQty AS limitQty
                                                        ,A.OverAlllimitQty AS OverAlllimitQty
                                                        ,A.ThresholdQty AS ThresholdQty
                                                        ,A.Discount AS Discount
                                                        ,A.Flag
                                                        ,A.VipDayLimitQty
                                                        ,A.VipMonthLimitQty
                                                        ,isnull(A.VipStageQty,0.00) as VipStageQty
                                                        ,B.ValuationFlag as ValuationFlag
                                                        ,A.ApportionPrice
                                                        ,A.PoolRate as PoolRate
                                                        ,A.GroupNum 
                                                 FROM PromotionEntry A
			                                                            LEFT JOIN Item B ON A.ItemId=B.Id
                                                      LEFT JOIN ItemBrand C ON A.BrandId=C.Id  
                                                      LEFT JOIN ItemCls D ON A.ItemClsId = D.Id    
                                                      LEFT JOIN ItemBranch e ON b.id=e.itemid   and e.branchid =@FindBranchId  
                                                      left join ItemBarcodeUnit F on F.ItemId=A.ItemId and F.Barcode=A.Barcode 
                                                      left join Unit G on G.Id = F.UnitId 
                                                      left join ItemBarcodeUnitBranch H on b.id=H.itemid   and H.branchid =@FindBranchId  and F.Barcode=H.Barcode
			                                                            WHERE A.SheetId=@SheetId ";
                    // @FindBranchId appears in both the ItemBranch and ItemBarcodeUnitBranch
                    // joins, so one parameter restricts both price lookups to the same branch.
                    parameters.Add(CreateParameter("@FindBranchId", findBranchid));
                }
                else
                {
                    // Shape without a branch: the same columns, but RetailPrice comes only from
                    // the unit barcode row when it has a name, otherwise from the item, with no
                    // branch-level override. Here the unit barcode alias is E instead of F.
                    sqlString = @"  SELECT  RTRIM(A.ItemId) as ItemId
		                                                ,case when rtrim(E.BarcodeName) is null then B.Barcode
															else E.Barcode 
			                                            end Barcode
		                                                ,case when rtrim(E.BarcodeName) is null then B.Name
					                                            else case when rtrim(E.BarcodeName) = ''
							                                            then B.Name + '('+C.Name+')'
							                                            else E.BarcodeName
						                                            end
			                                            end Name
                                                        ,A.Sequence
                                                        ,A.ItemClsId
                                                        ,A.BrandId
                                                        ,A.PromotionFlag
                                                        ,case when rtrim(E.BarcodeName) is null then B.RetailPrice
															else E.RetailPrice 
			                                            end RetailPrice
                                                        ,case when ISNULL(B.ParentId,'') <> '' then (select PurchasePrice from Item where Id=B.ParentId)
                                                         else (case when rtrim(E.BarcodeName) is null then B.PurchasePrice else E.PurchasePrice end) end as PurchasePrice
                                                        ,C.Id    AS Brand_Id
		                                                ,C.Name	 AS Brand_Name
                                                        ,D.Id	 AS Cls_Id
		                                                ,D.Name	 AS Cls_Name
                                                        ,B.MinRetailPrice AS MinRetailPrice
		                                                ,A.PromotionPrice AS PromotionPrice
		                                                ,A.limitQty AS limitQty
                                                        ,A.OverAlllimitQty AS OverAlllimitQty
                                                        ,A.ThresholdQty AS ThresholdQty
                                                        ,A.Discount AS Discount
                                                        ,A.Flag
                                                        ,A.VipDayLimitQty
                                                        ,A.VipMonthLimitQty
                                                        ,isnull(A.VipStageQty,0.00) as VipStageQty
                                                        ,B.ValuationFlag as ValuationFlag
                                                        ,A.ApportionPrice
                                                        ,A.PoolRate as PoolRate
                                                        ,A.GroupNum 
                                                 FROM PromotionEntry A
			                                                            LEFT JOIN Item B ON A.ItemId=B.Id
                                                      LEFT JOIN ItemBrand C ON A.BrandId=C.Id  
                                                      LEFT JOIN ItemCls D ON A.ItemClsId = D.Id   
                                                      left join ItemBarcodeUnit E on E.ItemId=A.ItemId and E.Barcode=A.Barcode 
                                                      left join Unit F on F.Id = E.UnitId      
			                                                                WHERE A.SheetId=@SheetId 
";
                }
                if (!string.IsNullOrEmpty(AffiliateBranchId))
                {
                    // The chosen query is materialised into temp table #C. A cursor then walks its
                    // ItemId values and calls Dm_Pr_Get_Item_DeliveryPrice for the affiliate
                    // branch, overwriting PurchasePrice on every #C row with that ItemId, and the
                    // batch ends by selecting #C. Because the update keys only on ItemId, all
                    // barcodes of one item end up with the same price. @tempPrice is numeric(14,
                    // 2), so returned prices carry two decimals.
                    sqlString = string.Format(@"      select * into #C from({0}) t DECLARE @ItemId CHAR(20)
                                        DECLARE @tempPrice numeric(14, 2)
                                        declare BMcursor cursor for
                                        select ItemId  from #C    
                                        open BMcursor 
                                        fetch next from BMcursor into @ItemId 
                                        while @@FETCH_STATUS=0 
                                        begin
                                            exec Dm_Pr_Get_Item_DeliveryPrice '',@AffiliateBranchId,'',@ItemId,@tempPrice out
				                            update #C SET PurchasePrice = @tempPrice where ItemId = @ItemId
                                        fetch next from BMcursor into @ItemId 
                                        end
                                        close BMcursor 
                                        deallocate BMcursor
                                        
                                        select * from #c", sqlString);
                    // The inner query text still references @SheetId, and @FindBranchId when set,
                    // so those parameters stay bound alongside @AffiliateBranchId in the one
                    // batch.
                    parameters.Add(CreateParameter("@AffiliateBranchId", AffiliateBranchId));
                }
                reader = Context.GetRecordReader(sqlString, parameters.ToArray());
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }

        /// <summary>
        /// 获取Entry记录信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public IDataReader GetEntryinfoBySheetId2(string sheetId)
        {
            IDataReader reader = null;
            try
            {
                // Returns only entries with EffectFlag '1' and Flag '1', plus display name,
                // barcode and retail price. FlowId numbers the rows from 1 in the order of ItemId,
                // falling back to brand Id and then class Id when an entry has no item; for
                // example, a brand-only entry for B01 sorts under B01.
                string sqlString = @"SELECT  row_number() over(order by Isnull(A.ItemId,Isnull(C.Id,D.Id))) as FlowId , RTRIM(A.ItemId) as ItemId
		                                ,case when rtrim(g.BarcodeName) is null then b.Barcode
										  else g.Barcode end Barcode
		                                ,case when rtrim(g.BarcodeName) is null then b.Name
											else case when rtrim(g.BarcodeName) = ''
												then b.Name + '('+c.Name+')'
												else g.BarcodeName
											end
										end  Name
                                        ,case when rtrim(g.BarcodeName) is null then b.RetailPrice
										  else g.RetailPrice end RetailPrice
                                        ,C.Id    AS Brand_Id
		                                ,C.Name	 AS Brand_Name
                                        ,D.Id	 AS Cls_Id
		                                ,D.Name	 AS Cls_Name
		                                ,PromotionPrice AS PromotionPrice
		                                ,A.limitQty AS limitQty
                                        ,A.OverAlllimitQty AS OverAlllimitQty
                                        ,A.ThresholdQty AS ThresholdQty
                                        ,A.Discount AS Discount
                                        ,A.Flag
                                        ,A.PoolRate as PoolRate
                                        FROM PromotionEntry A
			                                LEFT JOIN Item B ON A.ItemId=B.Id
                                                LEFT JOIN ItemBrand C ON A.BrandId=C.Id  
                                                LEFT JOIN ItemCls D ON A.ItemClsId = D.Id    
                                                left join ItemBarcodeUnit g on g.ItemId=a.ItemId and g.Barcode=a.Barcode 
												left join Unit h on h.Id = g.UnitId        
			                                   WHERE A.SheetId=@SheetId and A.EffectFlag='1' and A.Flag='1' ";

                reader = Context.GetRecordReader(sqlString, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }

        /// <summary>
        /// 获取Entry记录信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public IDataReader GetEntryinfoBySheetId3(string sheetId)
        {
            IDataReader reader = null;
            try
            {
                // Same columns and FlowId numbering as GetEntryinfoBySheetId2, but only Flag '1'
                // is required. Entries whose EffectFlag is not '1' are therefore included too.
                string sqlString = @"SELECT   row_number() over(order by Isnull(A.ItemId,Isnull(C.Id,D.Id))) as FlowId ,RTRIM(A.ItemId) as ItemId
		                                ,case when rtrim(g.BarcodeName) is null then b.Barcode
										  else g.Barcode end Barcode
		                                ,case when rtrim(g.BarcodeName) is null then b.Name
											else case when rtrim(g.BarcodeName) = ''
												then b.Name + '('+c.Name+')'
												else g.BarcodeName
											end
										end  Name
                                        ,case when rtrim(g.BarcodeName) is null then b.RetailPrice
										  else g.RetailPrice end RetailPrice
                                        ,C.Id    AS Brand_Id
		                                ,C.Name	 AS Brand_Name
                                        ,D.Id	 AS Cls_Id
		                                ,D.Name	 AS Cls_Name
		                                ,A.PromotionPrice AS PromotionPrice
		                                ,A.limitQty AS limitQty
                                        ,A.OverAlllimitQty AS OverAlllimitQty
                                        ,A.ThresholdQty AS ThresholdQty
                                        ,A.Discount AS Discount
                                        ,A.Flag
                                        ,A.PoolRate as PoolRate
                                        FROM PromotionEntry A
			                                LEFT JOIN Item B ON A.ItemId=B.Id
                                                LEFT JOIN ItemBrand C ON A.BrandId=C.Id  
                                                LEFT JOIN ItemCls D ON A.ItemClsId = D.Id   
                                                left join ItemBarcodeUnit g on g.ItemId=a.ItemId and g.Barcode=a.Barcode 
												left join Unit h on h.Id = g.UnitId             
			                                   WHERE A.SheetId=@SheetId and A.Flag='1' ";

                reader = Context.GetRecordReader(sqlString, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }

        /// <summary>
        /// 审核
        /// </summary>
        public virtual bool UpdateApprove(string sheetNo, string userNo)
        {
            bool result = false;
            try
            {
                // Sets ApproveFlag and EffectFlag to '1' through the format arguments, and records
                // the approver and the server time. Nothing checks the previous state, so
                // approving again overwrites ApproveOper and ApproveDate. The result is true when
                // a row with that Id was updated and false for an unknown sheet.
                string sqlUpdate = string.Format(@" UPDATE Promotion 
	                                                    SET  ApproveOper=@UserNo
                                                            ,ApproveDate= GetDate() 
                                                            ,ApproveFlag='{0}'
                                                            ,EffectFlag='{1}'
	                                                        WHERE Id=@SheetNo ", "1", "1");

                result = (Context.Execute(sqlUpdate, new SqlParameter[] { CreateParameter("@UserNo", userNo), CreateParameter("@SheetNo", sheetNo) }) > 0);

            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }




        /// <summary>
        /// 生成券活动
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public bool SetGiftTicketActivity(String sheetNo, String ActivityName, String Memo, String BeginDate, String EndDate, String OperId, String OperBranchId)
        {
            bool result = false;
            try
            {
                // Creates a GiftTicketActivity whose Id is the promotion sheet number, linking the
                // two records one to one. It writes fixed defaults: ActivityType and
                // ActivityStatus '0', an empty ticket class, validity flag '0' with placeholder
                // dates 1999-01-01 and 0 valid days, and SendWay '1'. It also stores a message
                // template whose bracketed tokens are left for later substitution.
                string sqlInsert = @" INSERT INTO [GiftTicketActivity]
                                                             ([Id],[Name],[Remark],[ActivityType]
                                                             ,[ActivityStatus],[ActivityBeginDate],[ActivityEndDate],[GiftTicketClsId]
                                                             ,[GiftValidPeriodFlag],[GiftBeginDate],[GiftEndDate],[GiftValidDays]
                                                             ,[SendWay],[SendGroup],[EachSendCount],[SendTime]
                                                             ,[OperId],[OperDate],[OperBranchId],[MessageTemplate])
                                                            VALUES(@SheetNo,@ActivityName,@Memo,'0'
             ,'0',@BeginDate,@EndDate,''
             ,'0','1999-01-01','1999-01-01',0
             ,'1',null,null,NULL
              ,@OperId,getdate(),@OperBranchId,
             '尊敬的会员，恭喜您获得[公司名称][门店名称][活动名称]，赠券[赠券张数]张，券号为[券号]，有效期为[有效期]，适用门店为[适用门店]。详情到店了解或咨询店面电话[店面电话]')
              ";

                // The date strings are passed as text, so SQL Server converts them to the column
                // type. A null date arrives as '' because of CreateParameter.
                result = (Context.Execute(sqlInsert, new SqlParameter[] {
                    CreateParameter("@SheetNo", sheetNo),
                    CreateParameter("@ActivityName", ActivityName),
                    CreateParameter("@Memo", Memo),
                    CreateParameter("@BeginDate", BeginDate),
                    CreateParameter("@EndDate", EndDate),
                    CreateParameter("@OperId", OperId),
                    CreateParameter("@OperBranchId", OperBranchId) }) > 0);

            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }




        /// <summary>
        /// 促销范围查询
        /// </summary>
        public IDataReader GetPromotionOutsideItemBySheetId(string sheetId)
        {
            IDataReader reader = null;
            try
            {
                // Names each outside item from its unit barcode row when one matches on item and
                // barcode. Otherwise it uses the item row, which must match on both Id and the
                // item's own Barcode, so Name is null when neither matches.
                string sqlString = @"select poi.ItemId as Id,poi.Barcode
	                                                    ,case when ibu.ItemId is null then i.Name
		                                                    else ibu.BarcodeName 
	                                                    end Name
                                                    from PromotionOutsideItem poi
                                                    left join Item i on poi.ItemId=i.Id and poi.Barcode=i.Barcode
                                                    left join ItemBarcodeUnit ibu on poi.ItemId=ibu.ItemId and poi.Barcode=ibu.Barcode 
			                                WHERE poi.SheetId=@SheetId ";
                reader = Context.GetRecordReader(sqlString, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }

        /// <summary>
        /// 根据商品查找促销信息
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public IDataReader GetPromotionInfoByItemId(string itemId, string BranchId)
        {
            IDataReader reader;
            try
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                // Finds approved, effective promotions containing the item, limited to five fixed
                // PromotionModel/PromotionFun pairs; two of those pairs count only entries with
                // Flag '0'. Only the end date is tested, against today, so promotions that have
                // not started yet are also returned. The filter on B.ItemId makes the left join
                // behave like an inner join.
                string sqlString = @"SELECT A.Id,B.ItemId 
                                                FROM dbo.Promotion A
                                                LEFT JOIN dbo.PromotionEntry B ON A.Id = B.SheetId
                                                WHERE A.ApproveFlag='1' AND A.EffectFlag='1' AND B.ItemId = @ItemId 
                                                AND ( (A.PromotionModel='2' AND A.PromotionFun='6') OR (A.PromotionModel='1' AND A.PromotionFun='1') 
                                                        OR (A.PromotionModel='3' AND A.PromotionFun='12') OR (A.PromotionModel='5' AND A.PromotionFun='20' AND B.Flag='0') 
                                                        OR (A.PromotionModel='4' AND A.PromotionFun='16' AND B.Flag='0') ) 
                                                AND CONVERT(DATE,GETDATE()) <= A.EndDate ";
                parameters.Add(CreateParameter("@ItemId", itemId));
                if (!string.IsNullOrEmpty(BranchId))
                {
                    // The branch list is split on commas. Each non-empty piece is bound as
                    // @BranchId0, @BranchId1 and so on, and matched as ',piece,' inside
                    // A.BranchId; promotions with a null or empty BranchId always pass. For
                    // example, "001,,002" binds 001 and 002 and skips the empty piece without
                    // using up a number. An empty BranchId argument adds no branch condition at
                    // all.
                    string strBarnchId = " And (A.BranchId is NULL or A.BranchId ='' ";
                    int branchIndex = 0;
                    foreach (string item in BranchId.Split(','))
                    {
                        if (item.Length > 0)
                        {
                            string parameterName = "@BranchId" + branchIndex++;
                            strBarnchId += " or A.BranchId like '%,' + " + parameterName + " + ',%' ";
                            parameters.Add(CreateParameter(parameterName, item));
                        }
                    }
                    strBarnchId += ")";
                    sqlString = sqlString + strBarnchId;
                }
                reader = Context.GetRecordReader(sqlString, parameters.ToArray());
            }
            catch (Exception e)
            {
                throw e;
            }
            return reader;
        }
        /// <summary>
        /// 检查某表是否存在数据
        /// </summary>
        /// <param name="ProId">促销单号</param>
        /// <param name="name">活动名称</param>
        /// <returns></returns>
        public IDataReader IsExistsActName(string ProId, string name)
        {
            // Returns a row containing 1 for each other promotion with the same ActivityName, so
            // the caller tests whether the reader has a row. Excluding ProId lets a sheet keep its
            // own name when it is edited.
            string sql = "select 1 from Promotion where Id <> @ProId and ActivityName = @Name";
            return Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@ProId", ProId), CreateParameter("@Name", name) });

        }

        /// <summary>
        /// 删除赠券范围内商品
        /// </summary>
        /// <returns></returns>
        public int DeleteOutSideItems(string sheetId)
        {
            int result = -1;
            try
            {
                string sqlDel = @"  DELETE FROM dbo.PromotionOutsideItem WHERE SheetId = @SheetId";
                // Returns the number of PromotionOutsideItem rows deleted for the sheet, which is
                // 0 when it had none.
                result = (Context.Execute(sqlDel, new SqlParameter[] { CreateParameter("@SheetId", sheetId) }));
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        /// <summary>
        /// Inserts one outside-item range row. Rows only accumulate; the sheet's existing rows are
        /// removed only by DeleteOutSideItems. Sequence is a boxed int, so the null-to-empty
        /// substitution in CreateParameter never applies to it.
        /// </summary>
        public int InsertPromotionOutsideItems(string sheetId, string itemid, string Barcode, int Sequence)
        {

            int i = 0;
            try
            {
                string sqlDel = @"INSERT INTO dbo.PromotionOutsideItem
                                                            ( SheetId, Sequence, ItemId, Barcode )
                                                    VALUES  ( @SheetId,@Sequence,@ItemId,@Barcode)
                                                        ";
                i = (Context.Execute(sqlDel, new SqlParameter[] {
                    CreateParameter("@SheetId", sheetId),
                    CreateParameter("@Sequence", Sequence),
                    CreateParameter("@ItemId", itemid),
                    CreateParameter("@Barcode", Barcode) }));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return i;
        }

        /// <summary>
        /// 促销规则查询
        /// </summary>
        public IDataReader GetPromotionRulesEntryBySheetId(string sheetId)
        {
            IDataReader reader = null;
            try
            {
                // Returns the tiered rules of the sheet (item count, discount, amount, count,
                // remark) ordered by their stored Sequence, so tiers come back in the order they
                // were entered.
                string sqlString = @"SELECT  SheetId,
                                                        ItemCount,
                                                        Discount,
                                                        Amt,
                                                        Count,
                                                        Remark
                                                 FROM PromotionRulesEntry 
			                                WHERE SheetId=@SheetId order by Sequence ";
                reader = Context.GetRecordReader(sqlString, new SqlParameter[] { CreateParameter("@SheetId", sheetId) });
            }
            catch (Exception e)    //捕获无条件异常
            {
                throw e;
            }
            return reader;
        }
    }
}
