/*
 * Maintains WorkSpaceSetting rows, which tie a role and a function to a workspace class. Update
 * changes the class of one row by FlowId, and Insert adds a row. ListByFuncCls reads a role's rows
 * with the function name and group from SysFunc. DeleteWorkSpaceSetting removes every row of a
 * role.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
	public class WorkSpaceSettingDao:BaseDao
	{
		
		public void Update(string workSpaceSetting,string flow_id)
		{
            string sql = @"
                    update WorkSpaceSetting 
                    set WorkSpaceCls = @WorkSpaceCls 
                    where FlowId= @FlowId
                    ";
            SqlParameter[] parameters = new SqlParameter[] {
					new SqlParameter("@WorkSpaceCls",SqlDbType.NVarChar), 
					new SqlParameter("@FlowId",SqlDbType.NVarChar)
				
            };
            // Values are assigned as given, with no step that turns null into an empty string.
            parameters[0].Value = workSpaceSetting;
            parameters[1].Value = flow_id;
            Context.Execute(sql, parameters);
		}
		
		public  void Insert(string roleId,string  funcId,string workSpaceSetting)
		{
            string sql = @"insert into WorkSpaceSetting(RoleId,FuncId,WorkSpaceCls) values(@RoleId,@FuncId,@WorkSpaceCls)";
            SqlParameter[] parameters = new SqlParameter[] {
					new SqlParameter("@RoleId",SqlDbType.NVarChar), 
					new SqlParameter("@FuncId",SqlDbType.NVarChar), 
					new SqlParameter("@WorkSpaceCls",SqlDbType.NVarChar)};
            parameters[0].Value = roleId;
            parameters[1].Value =  funcId; 
            parameters[2].Value = workSpaceSetting;
            Context.Execute(sql, parameters);
		}
		
		
		
		//根据工作区类别查询 其他信息
		public IDataReader ListByFuncCls(string roleId)
		{
            // The inner join drops settings whose FuncId has no SysFunc row; roleId is passed
            // through SqlUtil.GetSQLValue.
            string sql = "select a.FlowId,a.RoleId,a.FuncId,a.WorkSpaceCls,b.Name as FuncName,b.FuncGroupId as FuncGroupId from WorkSpaceSetting a,SysFunc b where a.FuncId=b.Id and RoleId=" + SqlUtil.GetSQLValue(roleId);
            return Context.GetRecordReader(sql);
		}
		
		
		//删除工作区设置
		public bool DeleteWorkSpaceSetting(string roleId)
        {
            string sql = "delete WorkSpaceSetting where RoleId=" + SqlUtil.GetSQLValue(roleId);
            // Any non-negative count returns true, including a delete that matched no rows.
            if (Context.Execute(sql) >= 0)
            {
                return true; 
            }
            return false;
        }
	}
}
