/*
 * Maintains report column definitions in SysReportSetup and related tables, and runs the sales
 * summary and stock-settlement date queries used by reports. Most writers insert one column row
 * with fixed display settings. Several are tied to the report ids
 * Dm_Query_EnquiryRequestItem_Daily and Rm_Query_CashierDaysum. For the daily report,
 * InitEnquiryRequestItemDaily seeds ItemId, Barcode and ItemName, and DeleteSysReportSetup()
 * removes every other column, so dynamic columns can be cleared and re-added around the fixed
 * three. ReportCustomInit rebuilds a report's columns from ReportColConfig, and BuildInList turns
 * comma-separated lists into numbered SqlParameters for GetSaleData and
 * DeleteSysReportSetupByParams.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Report
{
    public class ReportDao : BaseDao
    {
        /// <summary>
        /// Adds a visible, summed decimal column with format f2 and width 110px to the daily
        /// enquiry report. ColumnDesc keeps the full caption, while ColumnHeader gets at most its
        /// first 25 characters; a 30-character caption is cut to 25 for the header. The sort number
        /// i is an int, so concatenating it adds only digits to the SQL.
        /// </summary>
        public void InitSysReportSetup(string ColumnName,string Cap,int i)
        {
            string cap2 = Cap;
            // The null check must come before Length; a null caption later becomes an empty string
            // for both fields.
            if (cap2 != null && cap2.Length > 25)
            {
                cap2 = cap2.Substring(0,25);
            }
            string sql = @"insert into SysReportSetup(SysReportId,ColumnCode,ColumnDesc,ColumnHeader,SortNo,DisplayFlag,PrintFlag,GroupcolumnFlag,DbType,DefaultValue,AggregateFunc,FooterText,FormatString,X,Y,Width,Height,Color,Font,Fontsize,Alignment) values('Dm_Query_EnquiryRequestItem_Daily',@ColumnName,@Cap,@Cap2," + i.ToString() + ",'1','1','0','decimal','','Sum','','f2','','','110px','','','','','0')	";
            this.Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@ColumnName", ColumnName ?? string.Empty),
                new SqlParameter("@Cap", Cap ?? string.Empty),
                new SqlParameter("@Cap2", cap2 ?? string.Empty) });
        }

        /// <summary>
        /// 初始化计算列信息
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="ColumnName"></param>
        /// <param name="Cap"></param>
        /// <param name="calcExpr"></param>
        /// <param name="dataType"></param>
        public void InsertSysReportCalcSetup(string reportId, string ColumnName, string Cap,string calcExpr, string dataType,int sort,string sqlExpr,string FormatString)
        {
            // Only the decimal type is summed; any other type gets 'none'. Because the value is
            // one of these two fixed words, it is spliced into the text. isCalc=1 marks the row as
            // a calculated column, and its width is 80px.
            string aggregateFunc = "none";
            if (dataType == "decimal")
            {
                aggregateFunc = "Sum";
            }
            string sql = @"insert into SysReportSetup(SysReportId,ColumnCode,ColumnDesc,ColumnHeader,SortNo,DisplayFlag,PrintFlag,GroupcolumnFlag,DbType,DefaultValue,AggregateFunc,FooterText,FormatString,X,Y,Width,Height,Color,Font,Fontsize,Alignment,isCalc,calcExpr,sqlExpr) values(@ReportId,@ColumnName,@Cap,@Cap," + sort.ToString() + ",'1','1','0',@DataType,'','" + aggregateFunc + "','',@FormatString,'','','80px','','','','','0',1,@CalcExpr,@SqlExpr)";
            this.Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@ReportId", reportId ?? string.Empty),
                new SqlParameter("@ColumnName", ColumnName ?? string.Empty),
                new SqlParameter("@Cap", Cap ?? string.Empty),
                new SqlParameter("@DataType", dataType ?? string.Empty),
                new SqlParameter("@FormatString", FormatString ?? string.Empty),
                new SqlParameter("@CalcExpr", calcExpr ?? string.Empty),
                new SqlParameter("@SqlExpr", sqlExpr ?? string.Empty) });
        }

        /// <summary>
        /// 删除计算列信息
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="code"></param>
        public void DeleteSysReportCalcSetup(string reportId, string code)
        {
            // Both deletes run in one batch, so the column row and its total-column row are
            // removed together. A null code becomes '' and then matches only rows with an empty
            // code.
            string sql = "delete SysReportSetup where SysReportId=@ReportId and ColumnCode=@Code; delete sysReportTotalCol where SysReportId=@ReportId and ColumnCode=@Code";
            this.Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@ReportId", reportId ?? string.Empty),
                new SqlParameter("@Code", code ?? string.Empty) });
        }

        /// <summary>
        /// 更新计算列信息
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="ColumnName"></param>
        /// <param name="Cap"></param>
        /// <param name="calcExpr"></param>
        /// <param name="dataType"></param>
        public void UpdateSysReportCalcSetup(string reportId, string ColumnName, string Cap, string calcExpr, string dataType,string code , string sqlExpr, string FormatString, string calcExprs, string AggregateFunc)
        {
            // Decimal columns switch their query condition to FilterNum, and anything else to
            // Text. The second statement updates the SysReportCondi row whose ParamName equals the
            // column code. The code is only the lookup key and is never changed; ColumnHeader
            // takes ColumnName and ColumnDesc takes Cap.
            string paramType = "Text";
            if (dataType == "decimal")
            {
                paramType = "FilterNum";
            }
            string sql = "update  SysReportSetup set ColumnHeader=@ColumnName,ColumnDesc=@Cap,DbType=@DataType,calcExpr=@CalcExpr,CalcExprs=@CalcExprs,sqlExpr =@SqlExpr,FormatString=@FormatString,AggregateFunc=@AggregateFunc  where SysReportId=@ReportId and ColumnCode=@Code";
            sql += ";update SysReportCondi set ParamType='"+paramType+"' where SysReportId=@ReportId and  ParamName=@Code";
            this.Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@ColumnName", ColumnName ?? string.Empty),
                new SqlParameter("@Cap", Cap ?? string.Empty),
                new SqlParameter("@DataType", dataType ?? string.Empty),
                new SqlParameter("@CalcExpr", calcExpr ?? string.Empty),
                new SqlParameter("@CalcExprs", calcExprs ?? string.Empty),
                new SqlParameter("@SqlExpr", sqlExpr ?? string.Empty),
                new SqlParameter("@FormatString", FormatString ?? string.Empty),
                new SqlParameter("@AggregateFunc", AggregateFunc ?? string.Empty),
                new SqlParameter("@ReportId", reportId ?? string.Empty),
                new SqlParameter("@Code", code ?? string.Empty) });
        }

        /// <summary>
        /// 判断列标题是否存在
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="code"></param>
        public bool IsExitCalcCol(string reportId,string code)
        {
            // A code counts as existing when it equals either a ColumnCode or a ColumnHeader of
            // the report, so a new code matching an existing header is also reported as existing.
            // count(1) returns an int, which matches the unboxing cast.
            string sql = "select count(1) from SysReportSetup where SysReportId= @ReportId and (ColumnCode =@Code or ColumnHeader =@Code)";
            int matchCount = (int)this.Context.GetScalar(sql, new SqlParameter[] {
                new SqlParameter("@ReportId", reportId ?? string.Empty),
                new SqlParameter("@Code", code ?? string.Empty) });
            if (matchCount > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same insert as the three-argument InitSysReportSetup, except that DisplayFlag '0' hides
        /// the column and the caption is not truncated for the header.
        /// </summary>
        public void InitSysReportSetupNum(string ColumnName, string Cap,int i)
        {
            string sql = @"insert into SysReportSetup(SysReportId,ColumnCode,ColumnDesc,ColumnHeader,SortNo,DisplayFlag,PrintFlag,GroupcolumnFlag,DbType,DefaultValue,AggregateFunc,FooterText,FormatString,X,Y,Width,Height,Color,Font,Fontsize,Alignment) values('Dm_Query_EnquiryRequestItem_Daily',@ColumnName,@Cap,@Cap," + i.ToString() + ",'0','1','0','decimal','','Sum','','f2','','','110px','','','','','0')	";
            this.Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@ColumnName", ColumnName ?? string.Empty),
                new SqlParameter("@Cap", Cap ?? string.Empty) });
        }


        /// <summary>
        /// The guard checks only the ItemId row: once it exists nothing is inserted, even if the
        /// Barcode or ItemName rows are missing. ItemId uses the Custom aggregate with a footer
        /// label, the other two have no aggregate, and the sort numbers are 1 to 3.
        /// </summary>
        public void InitEnquiryRequestItemDaily()
        {
            string sql = @" if not exists(select * from SysReportSetup where SysReportId = 'Dm_Query_EnquiryRequestItem_Daily' and ColumnCode = 'ItemId')
                             begin
	                            insert into SysReportSetup(SysReportId,ColumnCode,ColumnDesc,ColumnHeader,SortNo,DisplayFlag,PrintFlag,GroupcolumnFlag,DbType,DefaultValue,AggregateFunc,FooterText,FormatString,X,Y,Width,Height,Color,Font,Fontsize,Alignment) values('Dm_Query_EnquiryRequestItem_Daily','ItemId','商品编码','商品编码',1,'1','1','0','string','','Custom','合计','','','','110px','','','','','0')
	                            insert into SysReportSetup(SysReportId,ColumnCode,ColumnDesc,ColumnHeader,SortNo,DisplayFlag,PrintFlag,GroupcolumnFlag,DbType,DefaultValue,AggregateFunc,FooterText,FormatString,X,Y,Width,Height,Color,Font,Fontsize,Alignment) values('Dm_Query_EnquiryRequestItem_Daily','Barcode','国际条码','国际条码',2,'1','1','0','string','','None','','','','','110px','','','','','0')
	                            insert into SysReportSetup(SysReportId,ColumnCode,ColumnDesc,ColumnHeader,SortNo,DisplayFlag,PrintFlag,GroupcolumnFlag,DbType,DefaultValue,AggregateFunc,FooterText,FormatString,X,Y,Width,Height,Color,Font,Fontsize,Alignment) values('Dm_Query_EnquiryRequestItem_Daily','ItemName','商品名称','商品名称',3,'1','1','0','string','','None','','','','','150px','','','','','0')	
                             end";
            this.Context.Execute(sql);
        }

        /// <summary>
        /// Inserts into the given report instead of the fixed one, with width 90px, an untruncated
        /// header and the extra ColumnHeaderCap2 value.
        /// </summary>
        public void InitSysReportSetup(string SysReportId,string ColumnName, string Cap,int i,string ColumnHeaderCap2)
        {
            string sql = @"insert into SysReportSetup(SysReportId,ColumnCode,ColumnDesc,ColumnHeader,SortNo,DisplayFlag,PrintFlag,GroupcolumnFlag,DbType,DefaultValue,AggregateFunc,FooterText,FormatString,X,Y,Width,Height,Color,Font,Fontsize,Alignment,ColumnHeaderCap2) values(@SysReportId,@ColumnName,@Cap,@Cap," + i.ToString() + ",'1','1','0','decimal','','Sum','','f2','','','90px','','','','','0',@ColumnHeaderCap2)	";
            this.Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@SysReportId", SysReportId ?? string.Empty),
                new SqlParameter("@ColumnName", ColumnName ?? string.Empty),
                new SqlParameter("@Cap", Cap ?? string.Empty),
                new SqlParameter("@ColumnHeaderCap2", ColumnHeaderCap2 ?? string.Empty) });
        }
        /// <summary>
        /// Keeps exactly the three columns seeded by InitEnquiryRequestItemDaily and removes every
        /// other column of that report.
        /// </summary>
        public void DeleteSysReportSetup()
        {
            string sql = "delete from SysReportSetup where SysReportId='Dm_Query_EnquiryRequestItem_Daily' and ColumnCode not in ('ItemId','Barcode','ItemName') ";
            this.Context.Execute(sql);
        }


        /// <summary>
        /// Removes a report's payment columns: those whose code equals any Payment id, plus the
        /// PayAmt column.
        /// </summary>
        public void DeleteSysReportSetup(string SysReportId)
        {
            string sql = "delete from SysReportSetup where SysReportId=@SysReportId and (ColumnCode IN (SELECT id FROM dbo.Payment) or ColumnCode='PayAmt')";
            this.Context.Execute(sql, new SqlParameter[] { new SqlParameter("@SysReportId", SysReportId ?? string.Empty) });
        }

        /// <summary>
        /// Keeps the nine fixed branch, cashier and date columns of the cashier daily summary and
        /// removes the rest.
        /// </summary>
        public void DeleteSysReportSetupCashierDaysum()
        {
            string sql = "delete from SysReportSetup where SysReportId='Rm_Query_CashierDaysum' and ColumnCode not in ('BranchId','BranchName','BranchRegionId','BranchRegionName','BranchClsId','BranchClsName','CashierId','CashierName','OperDate') ";
            this.Context.Execute(sql);
        }

        /// <summary>
        /// Removes only non-calculated columns that have no PrimaryKey value; calculated columns
        /// and columns with a PrimaryKey remain.
        /// </summary>
        public void DeleteSysReportSetupByKey(string SysReportId)
        {
            string sql = " delete SysReportSetup where SysReportId=@SysReportId and  isCalc =0 and (PrimaryKey IS NULL or PrimaryKey ='')";
            this.Context.Execute(sql, new SqlParameter[] { new SqlParameter("@SysReportId", SysReportId ?? string.Empty) });
        }

        /// <summary>
        /// The int id is formatted into a T-SQL batch. The batch looks up the procedure name
        /// through ReportConfig, deletes that report's columns, and re-inserts them from
        /// ReportColConfig with SortNo = Sequence+1, so Sequence 0 gives SortNo 1. With no
        /// ReportColConfig rows the name variable stays NULL, so the delete matches nothing and the
        /// insert adds nothing.
        /// </summary>
        public void ReportCustomInit(int reportId)
        {
            string sql = "DECLARE @ReportId int  \r\n                              DECLARE @ReportIdName VARCHAR(200)";
            sql += string.Format(" SET @ReportId={0} ",reportId.ToString());
            sql+=@" SELECT DISTINCT @ReportIdName=B.ProcName FROM dbo.ReportColConfig A
                        JOIN dbo.ReportConfig B ON A.ReportId=B.Id WHERE ReportId=@ReportId 
                        DELETE FROM dbo.SysReportSetup WHERE SysReportId=@ReportIdName --删除再创建
                        INSERT dbo.SysReportSetup
                                ( SysReportId , ColumnCode ,  ColumnDesc ,  ColumnHeader ,  SortNo ,
                                    DisplayFlag , PrintFlag , GroupcolumnFlag , DbType , DefaultValue ,
                                    AggregateFunc , FooterText ,  FormatString , X , Y , Width , Height ,
                                    Color , Font , Fontsize , Alignment
                                )
                        SELECT @ReportIdName,FieldName,Title,Title,Sequence+1,IsVisible,IsPrintable,'0',DataType,'',AggrFunc,
                        FooterText,StringFormat,'','',Width,'','','','','0' FROM dbo.ReportColConfig 
                        WHERE ReportId=@ReportId  ";
            this.Context.Execute(sql);

        }

        /// <summary>
        /// 获取时间段的销售和退货金额
        /// </summary>  
		/// <param name="BranchId"></param>
        /// <param name="conDateStr"></param>
        /// <returns></returns>
        public DataTable GetSaleData(string BranchId, string conDateStr)
        {
            DataTable dt = null;
            // Produces three rows (today, this week, this month) from StockFlow sheets of type RT
            // and RA. SaleAmt signs each absolute amount by -IOFlag, and ReturnAmt adds negated
            // negative SubAmt values, so -20 adds 20. With SaleAmt 200, ReturnAmt 10 and 8 Retail
            // sheets, ReturnRate is '5.00%' and KeDanPrice is 25.00; a zero SaleAmt or zero count
            // gives 0. The day compares the first 10 characters of style 121 and the month the
            // first 7. The week compares the year plus datename(WEEK), which depends on the
            // session's DATEFIRST.
            string sql =
              @"  select Data.QueryDate,
                                     isnull(Data.SaleAmt,0.00)  as SaleAmt,
                                     isnull(Data.ReturnAmt,0.00) as ReturnAmt,
                                     cast(cast((case when isnull(Data.SaleAmt,0)=0 then 0 else isnull(Data.ReturnAmt,0)/Data.SaleAmt end)*100 as decimal(12,2)) as varchar) + '%' as ReturnRate,
                                     Data.KeDanCount,
                                     cast((case when Data.KeDanCount=0 then 0 else Data.SaleAmt/Data.KeDanCount end) as decimal(12,2)) as KeDanPrice,
                                     isnull(Data.PromotionAmt,0) as PromotionAmt,
                                     cast(cast((case when isnull(Data.SaleAmt,0)=0 then 0 else isnull(Data.PromotionAmt,0)/Data.SaleAmt end)*100 as decimal(12,2)) as varchar) + '%' as PromotionRate,
                                     isnull(Data.ProficeAmt,0.00) as ProficeAmt
                                from (  select '当天' as QueryDate,
                                               Sum(-1 * IOFlag * abs(SubAmt)) as SaleAmt, --销售金额
                                               Sum(case when sf.SubAmt<0 then -1*sf.SubAmt else 0 end) as ReturnAmt, --退货金额
                                               (select count(1) from Retail 
                                                where convert(varchar(10),OperDate,121)=CONVERT(varchar(10),@ConDate,121)
                                                and BranchId in {0} )as KeDanCount,--客单数
                                               SUM(-1 * sf.IOFlag * (abs(sf.SubAmt)-abs(sf.CostAmt))) as ProficeAmt, --毛利
                                              (select SUM(case when ISNULL(b.promotionSheet,'')='' then 0 else b.SubAmt end) 
                                                 from Retail a,RetailEntry b 
                                                where a.Id=b.sheetId 
                                                  and convert(varchar(10),a.OperDate,121)=CONVERT(varchar(10),@ConDate,121)
                                                  and a.BranchId in {0}
                                               ) as PromotionAmt --促销金额
                                          from StockFlow sf
                                         where sf.SheetType in('RT','RA')
                                           and BranchId in {0}
                                           and CONVERT(varchar(10),sf.OperDate,121)=CONVERT(varchar(10),@ConDate,121)
                                     union all
			                            select '本周' as QueryDate,
					                            Sum(-1 * IOFlag * abs(SubAmt)) as SaleAmt, --销售金额
					                            Sum(case when sf.SubAmt<0 then -1*sf.SubAmt else 0 end) as ReturnAmt, --退货金额
					                            (select count(1) from Retail
                                                where YEAR(OperDate) = YEAR (@ConDate)
			                                    and datename(WEEK,OperDate) = datename(WEEK,@ConDate)
                                                    and BranchId in {0} ) as KeDanCount,--客单数
					                            SUM(-1 * sf.IOFlag * (abs(sf.SubAmt)-abs(sf.CostAmt))) as ProficeAmt, --毛利
					                            (select SUM(case when ISNULL(b.promotionSheet,'')='' then 0 else b.SubAmt end) 
					                               from Retail a,RetailEntry b 
					                              where a.Id=b.sheetId 
		                                          and YEAR(a.OperDate) = YEAR (@ConDate)
			                                      and datename(WEEK,a.OperDate) = datename(WEEK,@ConDate)
                                                    and a.BranchId in {0}
					                            ) as PromotionAmt --促销金额
			                               from StockFlow sf
			                              where sf.SheetType in('RT','RA')
			                                and BranchId in {0}
			                                   and YEAR(sf.OperDate) = YEAR (@ConDate)
			                                      and datename(WEEK,sf.OperDate) = datename(WEEK,@ConDate)
		                              union all 
			                             select '本月' as QueryDate,
					                             Sum(-1 * IOFlag * abs(SubAmt)) as SaleAmt, --销售金额
					                             Sum(case when sf.SubAmt<0 then -1*sf.SubAmt else 0 end) as ReturnAmt, --退货金额
					                             (select count(1) from Retail
                                                  where convert(varchar(7),Operdate,121) =convert(varchar(7),@ConDate,121)
                                                  and BranchId in {0}) as KeDanCount,--客单数
					                             SUM(-1 * sf.IOFlag * (abs(sf.SubAmt)-abs(sf.CostAmt))) as ProficeAmt, --毛利
					                            (select SUM(case when ISNULL(b.promotionSheet,'')='' then 0 else b.SubAmt end) 
					                               from Retail a,RetailEntry b 
					                              where a.Id=b.sheetId 
                                                    and convert(varchar(7),a.Operdate,121) =convert(varchar(7),@ConDate,121)
                                                    and a.BranchId in {0}
					                            ) as PromotionAmt --促销金额
			                               from StockFlow sf
			                              where sf.SheetType in ('RT','RA')
			                                and BranchId in {0}
			                                and convert(varchar(7),sf.Operdate,121) = convert(varchar(7),@ConDate,121)       
                                   ) Data";
            List<SqlParameter> ps = new List<SqlParameter>();
            // conDateStr is passed as text and converted by each CONVERT and YEAR call in the
            // query.
            ps.Add(new SqlParameter("@ConDate", conDateStr ?? string.Empty));
            // Every {0} receives the same parenthesised list; "('01','02')" becomes
            // (@Branch0,@Branch1) with values 01 and 02. @ConDate is added first, and its name
            // differs from the Branch names.
            sql = string.Format(sql, "(" + BuildInList(BranchId, "Branch", ps) + ")");
            try
            {
                dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql, ps.ToArray()));

            }
            catch
            {

                // Any query failure returns null rather than an exception.
                return null;
            }
            return dt;
        }

        /// <summary>
        /// 获取进销存日结起始日期
        /// </summary>
        /// <returns></returns>
        public string GetJXCDaySumBeginDate()
        {
            // Converts the function's date to yyyy-mm-dd text, and VarToStr turns the scalar into
            // a string.
            return BaseUtil.VarToStr(Context.GetScalar("select convert(varchar(10),dbo.Bi_Fn_Get_JxcDaySumBeginDate(),121) as jxcdaysumDate"));
        }

        /// <summary>
        /// 获取进销存日结截止日期
        /// </summary>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public string GetJxcDaySumEndDate(string endDate)
        {
            // Dates are compared as yyyy-mm-dd text, so endDate must use that format for the
            // comparison to order correctly. The result is the last StockFlow day on or before
            // endDate.
            return BaseUtil.VarToStr(Context.GetScalar("select top 1 convert(varchar(10),MAX(OperDate),121) from StockFlow where Convert(varchar(10),operdate,121)<=@EndDate", new SqlParameter[] { new SqlParameter("@EndDate", endDate ?? string.Empty) }));
        }

        /// <summary>
        /// 判断进销存月结时间是否合法
        /// </summary>
        /// <param name="month"></param>
        /// <returns></returns>
        public bool JudgeIsJxcSettleMonth(string month)
        {
            // True only when a month-sum row exists whose AccountMonth, read back as text, equals
            // the argument exactly.
            return BaseUtil.VarToStr(Context.GetScalar("SELECT TOP 1 AccountMonth FROM ItemJxcMonthsum WHERE AccountMonth=@Month", new SqlParameter[] { new SqlParameter("@Month", month ?? string.Empty) })) == month;
            
        }

        /// <summary>
        /// 判断进销存日结时间是否合法
        /// </summary>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public bool JudgeIsJxcSettleDay(string endDate)
        {
            // Each half is an aggregate without grouping, so it yields one row even when no rows
            // match (a NULL maximum). UNION drops duplicates, so the table has one row when the
            // latest StockFlow day and the latest ItemJxcDaysum date coincide or are both NULL,
            // and two rows otherwise. One row means true.
            string sql = @"select top 1 CONVERT(VARCHAR(10),MAX(OperDate),121) as JxcSettleDate from StockFlow WHERE CONVERT(VARCHAR(10),OperDate,121)<=@EndDate 
                               union 
                              select top 1 MAX(OperDate) as JxcSettleDate from ItemJxcDaysum where Operdate <=@EndDate ";
            
            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@EndDate", endDate ?? string.Empty) }));
            if (dt.Rows.Count <= 1)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// 设置进销存最新日结日期
        /// </summary>
        /// <param name="endDate"></param>
        public void SetSettleEndDate(string endDate)
        {
            // Acts as an upsert that only moves forward: an existing setting is overwritten only
            // when its stored Value is lower than @EndDate, so an earlier date never replaces a
            // later one. A missing setting is inserted with the given date.
            string sql = @"  if exists(select 1 from SysSetting where Id='Analysis_SettleEndDate')
                                begin
                                    if (select Value from SysSetting where Id='Analysis_SettleEndDate')<@EndDate
                                    begin
		                                update SysSetting set Value=@EndDate where Id='Analysis_SettleEndDate'
                                    end
                                end
                                else
                                begin
                                    insert into SysSetting(Id,Name,Value)values('Analysis_SettleEndDate','最近日结日期',@EndDate)
                                end  ";
            Context.Execute(sql, new SqlParameter[] { new SqlParameter("@EndDate", endDate ?? string.Empty) });

        }

        /// <summary>
        /// 查询收银日销售汇总表和支付方式表字段数据集
        /// </summary>
        /// <returns></returns>
        public DataSet GetPayAndPayment()
        {
            // Returns two tables in this order: distinct trimmed PayWay values from CashierDaysum,
            // then trimmed Payment ids other than 'G'.
            string sql =
                @"  select distinct RTRIM(PayWay)  as Id From CashierDaysum ; select RTRIM(Id) as Id From payment  where Id !='G'";
            return Context.GetDataSet(sql);
        }

        /// <summary>
        /// 删除匹配参数中的统计列
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="sqlFilter"></param>
        public void DeleteSysReportSetupByParams(string reportId, string sqlFilter)
        {
            string sql = @"  delete  SysReportSetup where SysReportId =@ReportId and ColumnCode in ({0})";

           List<SqlParameter> ps = new List<SqlParameter>();
           ps.Add(new SqlParameter("@ReportId", reportId ?? string.Empty));
           // sqlFilter becomes @Col0, @Col1 and so on. An empty or null filter still yields one
           // empty-string parameter, so only columns with an empty code are deleted.
           Context.Execute(string.Format(sql, BuildInList(sqlFilter, "Col", ps)), ps.ToArray());

        }

        /// <summary>
        /// Strips surrounding whitespace and all leading '(' and trailing ')' characters, splits on
        /// every comma, then trims and unquotes each item, turning doubled quotes into one:
        /// "('A','B''C')" yields values A and B'C. A comma inside quotes still splits the value.
        /// The parameters are appended to ps and their names returned comma-joined. Names are the
        /// prefix plus an index, so each call that shares one list needs its own prefix.
        /// </summary>
        private static string BuildInList(string list, string prefix, List<SqlParameter> ps)
        {
            string[] items = (list ?? string.Empty).Trim().TrimStart('(').TrimEnd(')').Split(',');
            string names = string.Empty;
            for (int i = 0; i < items.Length; i++)
            {
                string v = items[i].Trim();
                if (v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'')
                {
                    v = v.Substring(1, v.Length - 2).Replace("''", "'");
                }
                string n = "@" + prefix + i.ToString();
                ps.Add(new SqlParameter(n, v));
                names += (names.Length > 0 ? "," : "") + n;
            }
            return names;
        }
    }
}
