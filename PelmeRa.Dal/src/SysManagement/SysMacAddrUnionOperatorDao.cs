/*
 * Lists MAC address bindings and operator records as one combined set with text labels, filtered
 * by a condition the caller gives.
 */
#region Using

using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// SysMacAddrUnionOperatorDao 的摘要说明。
	/// </summary>
	public class SysMacAddrUnionOperatorDao:BaseDao 
	{
        #region 扩展接口

        public IDataReader GetAllInfo(string id)
        {
            // Operator columns are renamed to the SysMacAddr names, so the single filter applies
            // to both sources, and Operator's Status lands in the FlowId column. UNION removes
            // duplicate rows across the two sources. The id text follows where as it is, so it
            // must be a complete condition.
            string sql = @"select * from                                
                                (select  (case AddType when '0' then  '用户' else '电脑'  end) as AddType,MacAddr,OperBranchId ,OperId,(case ApproveFlag when '0' then  '启用' when '1' then  '停用' else '删除'  end) as ApproveFlag,memo,FlowId from SysMacAddr 
                                union
                                 select (case AddType when '0' then  '用户' else '电脑'  end) as AddType,Id as MacAddr,BranchId as OperBranchId,OpId,(case RequireValidateMacAddr when '0' then  '启用' when '1' then  '停用' else '删除'  end) as ApproveFlag,memo,Status from Operator ) as b
                                 where " + id;
            return Context.GetRecordReader(sql);
        }

        #endregion
    }
}
