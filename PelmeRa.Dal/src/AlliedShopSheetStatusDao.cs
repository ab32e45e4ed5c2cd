/*
 * Lists the open sheets of one allied shop as a data reader, limited to the operator's branches,
 * and picks one of two query shapes by a system setting. ListByAlliedShopId reads that setting
 * first, then builds an optional branch filter from PropertyFlag and ParentId, splices it into the
 * chosen query and passes the SQL to Context. Quote escapes the literal values used in that
 * splicing.
 */
using System;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class AlliedShopSheetStatusDao : BaseDao
    {
        public IDataReader ListByAlliedShopId(string alliedShopId, string operId, string PropertyFlag, string ParentId)
        {
            string sqlBusinessIns = " select Value from SysSetting where Id='System_Business_Instead' ";
            // A setting value of 0 selects the exact-shop query. Any other value selects the query
            // that also matches shops nested under alliedShopId.
            int business_Instead = BaseUtil.VarToInt(Context.GetScalar(sqlBusinessIns));
            string propertyFlag = "";
            // Flag "0" drops the parent branch's own sheets and flag "6" keeps only them. Any
            // other flag, or an empty ParentId, leaves the branch unfiltered.
            if (PropertyFlag == "0" && ParentId != "")
            {
                propertyFlag = " and a.BranchId<>" + Quote(ParentId);
            }
            if (PropertyFlag == "6" && ParentId != "")
            {
                propertyFlag = " and a.BranchId=" + Quote(ParentId);
            }
            string sql = string.Empty;
            if (business_Instead == 0)
            {
                // Sheet_Type ranks each row by the first two letters of its id: AY 1, RO 2, AF 3,
                // PI 4, anything else 4. The final sort therefore groups sheet kinds and then
                // orders them by date. Only PayStatus '0' and '1' rows are kept.
                sql = " select b.*,c.Name as BranchName from (select (case LEFT(a.SheetId,2) when 'AY' then 1 when 'RO' then 2 when 'AF' then 3 when 'PI' then 4 else 4 end) as Sheet_Type , \r\n                                a.* \r\n                               from AlliedShopSheetStatus a left join SysSheetTemplate on a.SheetType=SysSheetTemplate.SheetType,\r\n                            Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(operId) + ") as OperatorBranch\r\n                              where a.Memo not like '%红冲%' and a.BranchId=OperatorBranch.Branchid and a.BranchId=OperatorBranch.Branchid\r\n                                and a.AlliedShopId=" + SqlUtil.GetSQLValue(alliedShopId) + "\r\n                                and a.PayStatus in('0','1') " + propertyFlag + "\r\n                              ) b left join Branch c on b.BranchId=c.Id  order by Sheet_Type ,b.OperDate";
            }
            else
            {
                // A row matches when the shop's own Branch row has "\id\" in its Relation, or when
                // AlliedShopId equals the id. For example, alliedShopId 012 searches for \012\.
                // BranchName here comes from the shop's Branch row, joined on AlliedShopId.
                sql = " select (case LEFT(a.SheetId,2) when 'AY' then 1 when 'RO' then 2 when 'AF' then 3 when 'PI' then 4 else 4 end) as Sheet_Type , \r\n                                    SysSheetTemplate.SheetName  as SheetTypeName,a.*,b.Name as BranchName from AlliedShopSheetStatus a\r\n                               left join SysSheetTemplate on a.SheetType=SysSheetTemplate.SheetType\r\n                               INNER JOIN Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(operId) + ") as OperatorBranch on a.BranchId=OperatorBranch.Branchid\r\n                               left join Branch b on a.AlliedShopId=b.Id  \r\n                        where (charindex(" + Quote("\\" + BaseUtil.VarToStr(alliedShopId) + "\\") + ",b.Relation) > 0 OR a.AlliedShopId=" + Quote(BaseUtil.VarToStr(alliedShopId)) + ")";
                sql += " and  a.Memo not like '%红冲%' and a.PayStatus in('0','1') " + propertyFlag + " order by Sheet_Type ,a.OperDate ";
            }
            return Context.GetRecordReader(sql);

        }

        private static string Quote(object value)
        {
            // Doubles each single quote and wraps the value in quotes, so it's becomes 'it''s'. A
            // null value turns into '' because Convert.ToString returns an empty string for it.
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }
    }

}
