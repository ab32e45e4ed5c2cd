/*
 * Queries store commission settings in BranchComSetting. Two lookups return settings whose date
 * range overlaps a given period; one of them also requires the given store text to appear in the
 * setting's BranchId. The list query filters by sheet type and an optional field match. It joins
 * dictionary, operator and approval-stage names, and limits store-scoped settings to stores
 * granted to the operator. With no pager info the whole result is returned; otherwise
 * AutoPagerByTop pages it, ordered by OperDate descending.
 */
using System;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Text;

namespace PelmeRa.Dal.Retail
{
    public class BranchComSettingDao : BaseDao
    {
        #region "提成挂靠方案相关"

        #region 方案管理--根据门店集合获取重叠范围门店
        /// <summary>
        /// 方案管理--根据门店集合获取重叠范围门店
        /// </summary>
        /// <returns></returns>
        public IDataReader GetBranchdeduct(DateTime BegDate, DateTime EndDate, string branchsId,string BranchFlag)
        {

            // The three between tests match every way the period [BegDate, EndDate] can overlap
            // [beginDate, endDate]. Example: a query for the 5th to 10th against a setting for the
            // 1st to 20th matches the first test; a setting for the 6th to 8th, lying inside the
            // query, matches the third. CHARINDEX(...) > 0 is a substring test on the trimmed
            // BranchId text, so a setting whose BranchId lists several ids matches when branchsId
            // appears anywhere within it.
            string Sql = @"select Id,Type,BranchFlag,BranchId,BeginDate,endDate  from BranchComSetting where ((@BegDate between beginDate and endDate)  or (@EndDate between beginDate and endDate) or (beginDate between @BegDate and @EndDate) )
                        and CHARINDEX(@BranchsId,rtrim(ltrim(BranchId)))>0  and BranchFlag=@BranchFlag";
            IDataReader resulView = Context.GetRecordReader(Sql, new SqlParameter[]
            {
                new SqlParameter("@BegDate", BegDate),
                new SqlParameter("@EndDate", EndDate),
                new SqlParameter("@BranchsId", branchsId ?? ""),
                new SqlParameter("@BranchFlag", BranchFlag ?? "")
            });


            return resulView;
        }
        #endregion

        #region 方案管理--根据门店集合获取重叠范围门店
        /// <summary>
        /// 方案管理--根据门店集合获取重叠范围门店
        /// </summary>
        /// <returns></returns>
        public IDataReader GetBranchdeductFlag(DateTime BegDate, DateTime EndDate,string BranchFlag)
        {

            // Uses the same overlap test as GetBranchdeduct without the store filter, so every
            // setting with the given BranchFlag that overlaps the period is returned.
            string Sql = @"select Id,Type,BranchFlag,BranchId,BeginDate,endDate  from BranchComSetting where ((@BegDate between beginDate and endDate)  or (@EndDate between beginDate and endDate) or (beginDate between @BegDate and @EndDate) )
                         and BranchFlag=@BranchFlag";
            IDataReader resulView = Context.GetRecordReader(Sql, new SqlParameter[]
            {
                new SqlParameter("@BegDate", BegDate),
                new SqlParameter("@EndDate", EndDate),
                new SqlParameter("@BranchFlag", BranchFlag ?? "")
            });


            return resulView;
        }
        #endregion

        #endregion

        /// <summary>
        /// 获得门店提成设置列表
        /// </summary>
        public IDataReader listByParamsD(IPagerInfo info,string fieldName,string fieldValue,string SheetType,string OperId, string SqlFilter)
        {
            StringBuilder sb;

            sb = new StringBuilder();
            // StageName shows the approved label when ApproveFlag is 1. Otherwise it takes the
            // name of the matching approval step, and it is null when no step matches.
            sb.Append(@"    select a.Id as Id
                                  ,[Type]
                                  ,[BranchFlag]
                                  ,a.BranchId as BranchId
                                  ,[BeginDate]
                                  ,[EndDate]
                                  ,[OperId]
                                  ,[OperDate]
                                  ,[OperBranchId]
                                  ,[ApproveOper]
                                  ,[ApproveDate]
                                  ,a.[ApproveFlag]
                                  ,a.Memo as Memo
                                  ,b.OptionName as BranchFlagName
                                  ,d.Name as OperName
                                  ,e.Name as ApproveOperName
                                  ,case when(a.ApproveFlag=1) then '已审核' else m.StageName end StageName
                              FROM BranchComSetting a ");
            sb.Append(@"       left join DictTable b on b.OptionId = a.BranchFlag and b.DictType = 'BranchFlag' ");
            sb.Append(@"       left join Operator d on d.Id = a.OperId  ");
            sb.Append(@"       left join Operator e on e.Id = a.ApproveOper  ");
            // The subquery joins approval flows to their templates and to the templates' stores. A
            // step matches when its StatusFlag is '1', its SeqNum equals the setting's StageId and
            // its SheetType equals the setting's Type. The template store is the operating store
            // itself, or that store's ParentId when its Property is '9'.
            sb.Append(@"      left join (
                                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                                  from MultipleApproveFlow mf 
                                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                                       ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = (
                                                                                                                                      select case when Property = '9' then ParentId else Id end 
                                                                                                                                        from Branch 
                                                                                                                                       where Id = (select id from branch where id = a.OperBranchId)
                                                                                                                                      )");
            sb.Append(@" where ");

            // An empty or null SqlFilter becomes 1=1, so the 'and' clauses appended next always
            // follow a condition. A non-empty filter is appended as written and must be a complete
            // condition.
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                sb.Append(SqlFilter);
            }
            else
            {
                sb.Append(" 1=1 ");
            }


            // The field match is added only when neither value equals the empty string. Closing
            // brackets in the name are doubled and quotes in the value are doubled, so each stays
            // inside its bracket or string literal; for example, the value O'Neil becomes like
            // '%O''Neil%'.
            if (fieldName != "" && fieldValue != "")
            {
                sb.Append("and a.[" + (fieldName ?? "").Replace("]", "]]") + "] like '%" + (fieldValue ?? "").Replace("'", "''") + "%' ");
            }
            sb.Append(string.Format(" and a.Type ='{0}' ", (SheetType ?? "").Replace("'", "''")));
            // Scope rule: settings with BranchFlag '0' are listed regardless of grants. Settings
            // with BranchFlag '1' are listed only when at least one store granted to OperId in
            // OperatorBranchGrant appears, by charindex, within the setting's BranchId text.
            sb.Append(" and (a.BranchFlag ='0' ");
            sb.Append(" or ");
            sb.Append(" (a.BranchFlag ='1' ");
            sb.Append(string.Format(" and (select count(1) from OperatorBranchGrant where OperId ='{0}' and charindex(rtrim(ltrim(BranchId)), a.BranchId) > 0) > 0 ", (OperId ?? "").Replace("'", "''")));
            sb.Append("  ))  ");

            // A null info returns the full result in one reader, without the OperDate ordering
            // that the paged form adds.
            if (info == null)  //不需要分页
            {
                return this.Context.GetRecordReader(sb.ToString());
            }
            // For paging, the built query is wrapped as a derived table ordered by OperDate
            // descending, with "Id" passed to SqlTable. pager.Convert then rewrites it for the
            // page described by info before it runs.
            AutoPagerByTop pager = new AutoPagerByTop(this.Context);

            ////子查询，从统计表中获取数据
            SqlTable t = new SqlTable("select * from (" + sb.ToString() + ") a where 1=1 order by a.OperDate desc ", null, "Id");
            t = pager.Convert(t, info);


            return this.Context.GetRecordReader(t);

        }

    }

}
