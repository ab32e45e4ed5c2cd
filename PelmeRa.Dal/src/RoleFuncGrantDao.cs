/*
 * Reads and updates the per-role grant strings in RoleFuncGrant and joins them with SysFunc,
 * SysFuncGroup and SysModule to build menus and permission lists. A grant string is a run of '0'
 * and '1' characters. Several queries treat its first character as whether the role has the
 * function at all, while others accept a '1' in any position or test one fixed position. Several
 * roles travel as one semicolon-separated list, which the SQL side either splits with
 * Sys_Fn_Split_By_Char or merges into one grant string with Sys_Fn_Get_RoleGrants. The menu
 * methods fill a base SELECT template and then wrap it in an outer query chosen by
 * customReturnType.
 */
namespace PelmeRa.Dal
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using PelmeRa.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// Every query runs through the Context inherited from BaseDao. The class holds no state of its
    /// own, so its methods can be called in any order.
    /// </summary>
    public class RoleFuncGrantDao : BaseDao
    {
        /// <summary>
        /// Overwrites the whole grant string of the single RoleFuncGrant row keyed by FlowId. If no
        /// row matches, nothing changes, and the affected-row count from Execute is not returned.
        /// </summary>
        public void Update(string grant_string, string flow_id)
        {
            string sql = @"
                    update RoleFuncGrant 
                    set FuncGrant = @grant_string 
                    where FlowId= @flow_id
                    ";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@grant_string", SqlDbType.NVarChar), new SqlParameter("@flow_id", SqlDbType.NVarChar) };
            parameterValues[0].Value = grant_string;
            parameterValues[1].Value = flow_id;
            base.Context.Execute(sql, parameterValues);
        }

        /// <summary>
        /// Collects the FuncId of each row for one role whose grant string starts with '0', that
        /// is, functions the role has a row for but does not hold.
        /// </summary>
        public object[] GetWasteFuncs(string roleNo)
        {
            string sql = @"
select FuncId from RoleFuncGrant 
where RoleId= @roleNo and left(FuncGrant,1)='0'
";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@roleNo", SqlDbType.NVarChar) };
            parameterValues[0].Value = roleNo;
            return base.Context.GetArray(sql, parameterValues);
        }

        /// <summary>
        /// Merges the grant strings of several roles for one function by a per-position OR, where a
        /// position is '1' if any role has '1' there. For example, "A;B;" with grants "101" and
        /// "0110" is sorted to "0110","101", giving length 4. Positions 0 to 2 each find a '1' in
        /// some string, and position 3 exists only in "0110", where it is '0'. The result is
        /// "1110".
        /// </summary>
        public string GetFuncPower(string roleNos, string funcID)
        {
            string sql = @"
	SELECT  
		FuncGrant
        FROM RoleFuncGrant  A 
	WHERE A.RoleId = @roleNo and A.FuncId=@funcID
";

            // Trimming ';' drops leading and trailing separators, so "R1;R2;" splits into two ids.
            // Null or empty input still yields a single empty id, which is queried like any other.
            string[] rns = (roleNos ?? "").Trim(';').Split(';');
            List<string> funcList = new List<string>();
            // The same two parameter objects are reused for every role. Only their values change
            // on each pass of the loop.
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@roleNo", SqlDbType.NVarChar), new SqlParameter("@funcID", SqlDbType.NVarChar) };

            foreach (string rn in rns)
            {
                parameterValues[0].Value = rn;
                parameterValues[1].Value = funcID;
                // One entry is added per split id, in role order, whatever the scalar query
                // returns.
                funcList.Add(BaseUtil.VarToStr(base.Context.GetScalar(sql, parameterValues)));
            }
            // Sorting longest first puts the longest string at index 0, which fixes the merged
            // length. Shorter strings count as '0' past their end.
            funcList = funcList.OrderByDescending(t => t.Length).ToList();


            // If every collected string is empty, the loop below never runs and an empty string is
            // returned.
            int maxLength = funcList.Count > 0 ? funcList[0].Length : 0;
            string resutString = "";
            for (var i = 0; i < maxLength; i++)
            {
                // The length test keeps shorter strings from being indexed past their end.
                bool granted = funcList.Any(t => t.Length >= (i + 1) && t[i] == '1');
                resutString = resutString + (granted ? '1' : '0');
            }

            return resutString;
        }

        /// <summary>
        /// Builds the function list for a set of roles from one templated SELECT, then shapes it by
        /// customReturnType. AllFunc returns the raw rows. AllFuncGroup, GroupInModule, FuncInGroup
        /// and Model wrap the base query in a grouping or filtering query. Any other value, null
        /// included, falls to the last branch.
        /// </summary>
        public IDataReader GetNotOwnFunc(string roleId, bool listallfunc, string multiVersion_Type, string customReturnType, string CustId = "")
        {
            // {0} takes the quoted role list. {1} is "1=1" when listallfunc is set, so every
            // visible function passes whatever its grant; otherwise it is "1=0", so only functions
            // whose merged grant starts with '1' pass. {2} is the FuncGrant column expression.
            // Custom functions stay only when linked to @CustId in CustomerReprots or reachable
            // through ReportTableStrSql, and rows with a GroupFlag of 1 or more are excluded.
            string sqlTemplate = @"
                SELECT  'show' Sorh,
	                func.Id FuncId,func.Name FuncName,func.FuncCaption,func.ModuleId,
	                module.Name ModuleName,
	                func.FuncGroupId,funcGroup.Name FuncGroupName,funcGroup.Sort FuncGroupSort,
	                {2} FuncGrant,
	                module.Sort,func.FuncUrl,func.FuncSort,func.IsCustom
                  FROM SysFunc func,SysFuncGroup funcGroup,SysModule module
                WHERE func.ModuleId=module.Id AND func.FuncGroupId=funcGroup.Id And module.HiddenFlag!='1'
                AND (ISNULL(func.IsCustom,'') <> '1' OR func.id IN (SELECT FuncNo FROM dbo.CustomerReprots WHERE CustomId = @CustId) OR func.Id in (SELECT b.FuncNo FROM ReportTableStrSql a
                                                                                     LEFT JOIN SysReport b ON b.Id = a.Reportid))
                and isnull(GroupFlag,0)<1  
                and (SUBSTRING((SELECT dbo.Sys_Fn_Get_RoleGrants({0},func.Id)),1,1)='1' or {1})";
            string roleIds = BaseUtil.VarToStr(roleId);
            // Forces a trailing ';' on the role list, so "R1;R2" becomes "R1;R2;" before it is
            // handed to Sys_Fn_Get_RoleGrants.
            if (!roleIds.EndsWith(";"))
            {
                roleIds += ";";
            }

            // For AllFunc every row reports the grant '1'. Otherwise each row carries the merged
            // grant string that Sys_Fn_Get_RoleGrants computes for the role list.
            string GrantFunc = (customReturnType == "AllFunc") ? "'1'" : string.Format("(SELECT dbo.Sys_Fn_Get_RoleGrants({0}, func.Id))", SqlUtil.GetSQLValue(roleIds));
            // The role list is written into the SQL text as a literal through SqlUtil.GetSQLValue,
            // while CustId is sent as a parameter.
            string strsql = string.Format(sqlTemplate, SqlUtil.GetSQLValue(roleIds), listallfunc ? "1=1" : "1=0", GrantFunc);
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@CustId", SqlDbType.NVarChar) };
            // A null CustId is sent as an empty string rather than as DBNull.
            parameterValues[0].Value = CustId ?? "";
            IDataReader rdr;


            // This branch runs the base query unwrapped, so the ORDER BY is appended straight to
            // it.
            if (customReturnType == "AllFunc")
            {
                strsql += "order by func.FuncSort ";
                rdr = base.Context.GetRecordReader(strsql, parameterValues);
            }
            else if (customReturnType == "AllFuncGroup")
            {
                // Keeps one row per function group in which at least one function has a '1'
                // anywhere in its grant string (charindex greater than 0).
                string innerSql = " select FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName from (" + strsql + @") temp
                        where charindex('1',FuncGrant)>0 group by FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName
                        order by FuncGroupSort ";

                DateTime dt1 = DateTime.Now;
                rdr = base.Context.GetRecordReader(innerSql, parameterValues);
                double sec1 = (DateTime.Now - dt1).TotalMilliseconds;
            }
            else if (customReturnType == "GroupInModule")
            {
                // Unlike AllFuncGroup, there is no grant filter here. Every group that produced a
                // row in the base query is listed, ordered by module and then by group sort.
                string innerSql = " select FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName from (" + strsql + @") temp
                        group by FuncGroupId,FuncGroupName,Sort,ModuleId,ModuleName,FuncGroupSort
                        order by Sort,FuncGroupSort";
                rdr = base.Context.GetRecordReader(innerSql, parameterValues);
            }
            else if (customReturnType == "FuncInGroup")
            {
                // The "where 1=1" lets each version check below append its own " and ..." clause
                // unconditionally.
                string innerSql = " select sorh,FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName,FuncId,FuncName,FuncGrant,FuncCaption,FuncSort,IsCustom from (" + strsql + ") temp where 1=1";

                // multiVersion_Type decides which functions are hidden. The first two names are
                // kept only for E, the next name only for E or B, function 0716 only for B, and
                // 0137 and 0821 only for Z, E or B.
                if (multiVersion_Type != "E")
                {
                    innerSql += " and FuncName not in ('要货模板','大小包装销售流水')";
                }
                if (multiVersion_Type != "E" && multiVersion_Type != "B")
                {
                    innerSql += " and FuncName not in ('要货赠送促销单')";
                }
                if (multiVersion_Type != "B")
                {
                    innerSql += " and FuncId not in ('0716')";
                }
                if (!(new string[] { "Z", "E", "B" }).Contains(multiVersion_Type))
                {
                    innerSql += " and FuncId not in ('0137','0821')";
                }
                innerSql += " order by FuncSort";
                rdr = base.Context.GetRecordReader(innerSql, parameterValues);
            }
            else if (customReturnType == "Model")
            {
                // Lists every module that has rows in the base query, with no grant check, ordered
                // by module sort.
                string innerSql = " select ModuleId,ModuleName,Sort from (" + strsql + @") temp
                       group by ModuleId,ModuleName,Sort
                      order by Sort";
                rdr = base.Context.GetRecordReader(innerSql, parameterValues);
            }
            else
            {
                // Lists only modules holding at least one function with a '1' anywhere in its
                // grant string.
                string innerSql = " select ModuleId,ModuleName,Sort from (" + strsql + @") temp
                        where charindex('1',FuncGrant)>0 group by ModuleId,ModuleName,Sort
                        order by Sort ";
                rdr = base.Context.GetRecordReader(innerSql, parameterValues);
            }
            return rdr;
        }

        /// <summary>
        /// Report version of GetNotOwnFunc. Joining SysReport keeps only functions that are reports
        /// and adds ReportId to each row. There is no customer filter, so every query runs with an
        /// empty parameter array.
        /// </summary>
        public IDataReader GetRptNotOwnFunc(string roleId, bool listAllFunc, string customReturnType)
        {
            bool listallfunc = listAllFunc;
            string sqlTemplate = @"
                SELECT
	                'show' Sorh,
	                func.Id FuncId,func.Name FuncName,func.FuncCaption,func.ModuleId,
	                module.Name ModuleName,
	                func.FuncGroupId,funcGroup.Name FuncGroupName,funcGroup.Sort FuncGroupSort,
	                {2} FuncGrant,
	                module.Sort,func.FuncUrl,func.FuncSort,Rpt.Id ReportId
                  FROM SysFunc func,SysFuncGroup funcGroup,SysModule module,SysReport Rpt
                WHERE func.ModuleId=module.Id AND func.FuncGroupId=funcGroup.Id And module.HiddenFlag!='1' AND func.Id=Rpt.FuncNo
                and (SUBSTRING((SELECT dbo.Sys_Fn_Get_RoleGrants({0},func.Id)),1,1)='1' or {1})";
            string roleIds = BaseUtil.VarToStr(roleId);
            if (!roleIds.EndsWith(";"))
            {
                roleIds = roleIds + ";";
            }
            // listAllFunc takes effect only when roleId is exactly "admin"; "admin;" does not
            // match. For any other value it is forced off, so only functions whose merged grant
            // starts with '1' appear.
            if (roleId != "admin")
            {
                listallfunc = false;
            }

            string GrantFunc = (customReturnType == "AllFunc") ? "'1'" : string.Format("(SELECT dbo.Sys_Fn_Get_RoleGrants({0}, func.Id))", SqlUtil.GetSQLValue(roleIds));
            string strsql = string.Format(sqlTemplate, SqlUtil.GetSQLValue(roleIds), listallfunc ? "1=1" : "1=0", GrantFunc);
            IDataReader rdr;
            if (customReturnType == "AllFunc")
            {
                strsql += "order by func.FuncSort ";
                rdr = base.Context.GetRecordReader(strsql, new SqlParameter[0]);
            }
            else if (customReturnType == "AllFuncGroup")
            {
                string innerSql = " select FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName from (" + strsql + @") temp
                        where charindex('1',FuncGrant)>0 group by FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName
                        order by FuncGroupSort ";
                DateTime dt1 = DateTime.Now;
                rdr = base.Context.GetRecordReader(innerSql, new SqlParameter[0]);
                double sec1 = (DateTime.Now - dt1).TotalMilliseconds;
            }
            else if (customReturnType == "GroupInModule")
            {
                // Groups are ordered by group sort descending, unlike the ascending order in
                // GetNotOwnFunc.
                string innerSql = " select FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName from (" + strsql + @") temp
                        group by FuncGroupId,FuncGroupName,Sort,ModuleId,ModuleName,FuncGroupSort
                        order by FuncGroupSort desc";
                rdr = base.Context.GetRecordReader(innerSql, new SqlParameter[0]);
            }
            else if (customReturnType == "FuncInGroup")
            {
                string innerSql = " select sorh,FuncGroupId,FuncGroupName,FuncGroupSort,Sort,ModuleId,ModuleName,FuncId,FuncName,FuncGrant,FuncCaption,FuncSort from (" + strsql + @") temp
                      order by FuncSort";
                rdr = base.Context.GetRecordReader(innerSql, new SqlParameter[0]);
            }
            else if (customReturnType == "QueryFunc")
            {
                // The URL filter is appended to the base query before it is wrapped, so it joins
                // the template's WHERE with AND. Only functions whose FuncUrl contains either of
                // the two query paths remain.
                string innerSql = @" 
                        select sorh,FuncGroupId,FuncGroupName,FuncGroupSort,
                               Sort,ModuleId,ModuleName,FuncId,FuncName,
                               FuncGrant,FuncCaption,FuncSort,ReportId  
                          from (" + strsql + @" and (func.FuncUrl like '%NewQuerys%' or func.FuncUrl like '%NewCommon/AutoQuery.aspx%')) temp
                      order by FuncSort";
                rdr = base.Context.GetRecordReader(innerSql, new SqlParameter[0]);
            }
            else if (customReturnType == "Model")
            {
                string innerSql = " select ModuleId,ModuleName,Sort from (" + strsql + @") temp
                       group by ModuleId,ModuleName,Sort
                      order by Sort";
                rdr = base.Context.GetRecordReader(innerSql, new SqlParameter[0]);
            }
            else
            {
                string innerSql = " select ModuleId,ModuleName,Sort from (" + strsql + @") temp
                        where charindex('1',FuncGrant)>0 group by ModuleId,ModuleName,Sort
                        order by Sort ";
                rdr = base.Context.GetRecordReader(innerSql, new SqlParameter[0]);
            }
            return rdr;
        }

        /// <summary>
        /// Returns each visible function group containing at least one function for which any role
        /// in the semicolon list has a '1' anywhere in its grant string. The role list is split on
        /// the SQL side by Sys_Fn_Split_By_Char.
        /// </summary>
        public IDataReader GetOwnedFuncGroup(string roleIds)
        {
            string sqlTemplate = @"SELECT sfg.Id FuncGroupId,sfg.Name FuncGroupName,sfg.Sort FuncGroupSort,
	sm.Id ModuleId,sm.Name ModuleName,sm.Sort Sort
  FROM SysFuncGroup sfg,SysModule sm WHERE sfg.ModuleId=sm.Id and sfg.Id
IN (SELECT sf.FuncGroupId FROM RoleFuncGrant rfg,SysFunc sf WHERE rfg.RoleId IN (SELECT * FROM dbo.Sys_Fn_Split_By_Char({0},';'))
AND rfg.FuncGrant LIKE '%1%' AND rfg.FuncId=sf.Id) And sm.HiddenFlag!='1' order by FuncGroupSort";
            return base.Context.GetRecordReader(string.Format(sqlTemplate, SqlUtil.GetSQLValue(roleIds)), new SqlParameter[0]);
        }

        /// <summary>
        /// Lists the functions the roles own, with module and group details, and reports every one
        /// with FuncGrant '1'. A function counts as owned when a role's row has a '1' anywhere or
        /// the function has a GroupFlag above 0. Custom functions count only when linked to custId
        /// or reachable through ReportTableStrSql.
        /// </summary>
        public IDataReader GetOwnedFunc(string roleIds, string custId)
        {
            // The outer query tests membership with IN, so a function matched through several
            // roles or several UNION ALL branches still appears once.
            string sqlTemplate = @"
                        SELECT  'show' Sorh ,
                        sf.Id FuncId ,
                        sf.Name FuncName ,
                        sf.FuncCaption FuncCaption ,
                        Rtrim(sf.ModuleId) ModuleId ,
                        Rtrim(sf.FuncGroupId) FuncGroupId ,
                        sf.FuncUrl FuncUrl ,
                        sf.FuncSort FuncSort ,
                        sfg.Name FuncGroupName ,
                        sfg.Sort FuncGroupSort ,
                        sfg.Id ,
                        sm.Name ModuleName ,
                        sm.Sort ,
                        '1' FuncGrant,
                        sf.IsCustom, 
                        sf.GroupFlag,
                        sf.Display,
                        sm.Icon ModuleIcon
                FROM    SysFunc sf ,
                        SysFuncGroup sfg ,
                        SysModule sm
                WHERE   sf.FuncGroupId = sfg.Id
                        AND sf.ModuleId = sm.Id
                        AND sf.Id IN (
                        SELECT DISTINCT
                                ( sf0.Id ) FuncId
                        FROM    RoleFuncGrant rfg0 ,
                                (
                                    select Id  from SysFunc  WHERE ISNULL(IsCustom,'') <> '1'
                                    UNION ALL
                                    SELECT FuncNo FROM  dbo.CustomerReprots 
                                    where CustomId = @custId
                                    UNION ALL
                                    SELECT b.FuncNo FROM ReportTableStrSql a
                                    LEFT JOIN SysReport b ON b.Id = a.Reportid
                                )
                                sf0
                        WHERE   rfg0.RoleId IN ( SELECT *
                                                    FROM   dbo.Sys_Fn_Split_By_Char({0}, ';') )
                                AND (rfg0.FuncGrant LIKE '%1%' or rfg0.FuncId in(select Id from SysFunc where GroupFlag>0))
                                AND rfg0.FuncId = sf0.Id
                        )
                        And sm.HiddenFlag!='1'
                        ORDER BY sm.Sort, sfg.Sort, sf.FuncSort ";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@custId", SqlDbType.NVarChar) };
            parameterValues[0].Value = BaseUtil.VarToStr(custId);
            // The role list goes into the SQL text through SqlUtil.GetSQLValue, while custId is
            // sent as a parameter after VarToStr conversion.
            return base.Context.GetRecordReader(string.Format(sqlTemplate, SqlUtil.GetSQLValue(roleIds)), parameterValues);
        }
        /// <summary>
        /// Returns the length of the longest grant string stored for any role, as converted by
        /// VarToInt.
        /// </summary>
        public int GetMaxFuncGrantLength()
        {
            string strSql = " select max(len(FuncGrant)) from RoleFuncGrant ";
            return BaseUtil.VarToInt(Context.GetScalar(strSql));
        }

        /// <summary>
        /// Returns the merged grant string itself, as computed by Sys_Fn_Get_RoleGrants, with null
        /// role and function ids sent as empty strings.
        /// </summary>
        public string GetGrantFuncLength(string roleIds, string funcId)
        {
            string strSql = "SELECT dbo.Sys_Fn_Get_RoleGrants(@roleIds, @funcId) GrantNo";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@roleIds", SqlDbType.NVarChar), new SqlParameter("@funcId", SqlDbType.NVarChar) };
            parameterValues[0].Value = roleIds ?? "";
            parameterValues[1].Value = funcId ?? "";
            return BaseUtil.VarToStr(Context.GetScalar(strSql, parameterValues));
        }

        /// <summary>
        /// MAX over an empty table yields one row holding NULL, which arrives as DBNull and maps to
        /// 0; a stored maximum of 57 returns 57. The reader is closed by the using block before the
        /// value is converted.
        /// </summary>
        public int GetMaxFlowIdOfRoleFuncGrant()
        {
            object v;
            using (IDataReader rdr = base.Context.GetRecordReader("select max(flowid) from RoleFuncGrant"))
            {
                v = rdr.Read() ? rdr.GetValue(0) : null;
            }
            if (v != null && v != DBNull.Value)
            {
                return Convert.ToInt32(v);
            }
            return 0;
        }

        /// <summary>
        /// Rewrites every grant string of the role position by position while keeping its length.
        /// With isAllCheck each '0' becomes '1', otherwise each '1' becomes '0', so "1010" turns
        /// into "1111" or "0000". Returns the affected row count.
        /// </summary>
        public int UpdateAllRoleFuncGrantAsAllow(string roleId, bool isAllCheck)
        {
            string sql = "";
            if (isAllCheck)
            {
                sql = "update RoleFuncGrant set FuncGrant=REPLACE(FuncGrant,'0',1) where RoleId=@roleId";
            }
            else
            {
                sql = "update RoleFuncGrant set FuncGrant=REPLACE(FuncGrant,'1',0) where RoleId=@roleId";
            }
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@roleId", SqlDbType.NVarChar) };
            parameterValues[0].Value = roleId ?? "";
            return base.Context.Execute(sql, parameterValues);
        }

        /// <summary>
        /// Returns grant rows for the given roles on functions picked by caption or name patterns.
        /// Caption matches also need the fifth grant character to be '1', while name matches are
        /// returned whatever the grant.
        /// </summary>
        public IDataReader GetRoleApproveBill(string[] roleIdList)
        {
            IDataReader res = null;
            try
            {
                string sql = @"SELECT	A.RoleId ,
		                                A.FuncGrant,
		                                B.Name,
		                                B.FuncCaption  
                                FROM	RoleFuncGrant A
                                INNER JOIN SysFunc B ON A.FuncId=B.Id 
                                WHERE 1=1 
                                AND (((B.FuncCaption like '%审核%' or B.FuncCaption like '%开始送货%') AND SUBSTRING(a.FuncGrant,5,1) ='1') 
                                OR (B.name like '%配送在途%') OR (B.name like '%加盟商应收账款明细%') OR (B.name like '%客户应收账款明细%') 
                                OR (B.name like '%挂账会员应收账款明细%') OR (B.name like '%供应商应付账款明细%') OR (B.name like '%宝宝生日查询%') 
                                OR (B.name like '%会员预产期查询%') OR (B.name like '%会员生日查询%') OR (B.name like '%商品保质期查询%')
                                OR (B.name like '%商品可用天数查询%')) ";
                List<SqlParameter> parameterValues = new List<SqlParameter>();
                // Starting from "1=2" lets each role add " OR A.RoleId=@roleIdN" without
                // special-casing the first one. An empty array leaves only "1=2" and returns no
                // rows.
                sql = sql + " AND ( 1=2  ";
                for (int i = 0; i < roleIdList.Length; i++)
                {
                    sql = sql + " OR A.RoleId=@roleId" + i + " ";
                    // Each role gets its own numbered parameter, so no role id is written into the
                    // SQL text. A null id is sent as an empty string.
                    parameterValues.Add(new SqlParameter("@roleId" + i, roleIdList[i] ?? ""));
                }
                sql = sql + " ) ";
                res = base.Context.GetRecordReader(sql, parameterValues.ToArray());
            }
            catch (Exception ee)
            {
                throw ee;
            }
            return res;
        }
        /// <summary>
        /// Uses the same role OR-list as GetRoleApproveBill, over a fixed set of function ids, and
        /// needs the first grant character to be '1'.
        /// </summary>
        public IDataReader GetRoleTodoBill(string[] roleIdList)
        {
            IDataReader res = null;
            try
            {
                string sql = @"SELECT   A.RoleId 
		                               ,A.FuncId
		                               ,B.Name
		                               ,B.FuncCaption  FROM RoleFuncGrant A
	                                INNER JOIN SysFunc B ON A.FuncId=B.Id 
	                                WHERE 1=1
		                                AND SUBSTRING(a.FuncGrant,1,1) ='1'
		                                AND a.FuncId in('0205','0208','0702','0703','0705','0706','0708','0712','0506','0508') ";

                List<SqlParameter> parameterValues = new List<SqlParameter>();
                sql = sql + " AND ( 1=2  ";
                for (int i = 0; i < roleIdList.Length; i++)
                {
                    sql = sql + " OR A.RoleId=@roleId" + i + " ";
                    parameterValues.Add(new SqlParameter("@roleId" + i, roleIdList[i] ?? ""));
                }
                sql = sql + " ) ";
                res = base.Context.GetRecordReader(sql, parameterValues.ToArray());
            }
            catch (Exception ee)
            {
                throw ee;
            }
            return res;
        }
        /// <summary>
        /// Returns custom functions (IsCustom '1') of one group that the roles hold with a '1'
        /// anywhere in a grant string. Functions listed in CustomerReprots under any customer are
        /// excluded. The reader is converted to a DataTable.
        /// </summary>
        public DataTable GetSysFunc(string gruopid, string roleIds)
        {
            //根据角色权限和组id获取自定义功能菜单
            string sqlTemplate = @"
SELECT sf.Id ,
sf.Name ,sf.FuncGroupId ,sf.FuncUrl
  FROM SysFunc sf,SysFuncGroup sfg,SysModule sm 
WHERE sf.FuncGroupId=sfg.Id
AND sf.ModuleId=sm.Id
AND sf.id IN(
SELECT DISTINCT(sf0.Id) FuncId
  FROM RoleFuncGrant rfg0,SysFunc sf0 WHERE rfg0.RoleId IN (SELECT * FROM dbo.Sys_Fn_Split_By_Char({0},';'))
AND rfg0.FuncGrant LIKE '%1%' AND rfg0.FuncId=sf0.Id) 
AND Isnull(sf.IsCustom,'') ='1'
AND sf.FuncGroupId=@groupId
AND sf.Id not in (select FuncNo from CustomerReprots)
 order by sf.FuncSort
";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@groupId", SqlDbType.NVarChar) };
            parameterValues[0].Value = gruopid ?? "";
            return DbUtil.ConvertTableFromReader(base.Context.GetRecordReader(string.Format(sqlTemplate, SqlUtil.GetSQLValue(roleIds)), parameterValues));
        }

        /// <summary>
        /// Follows the path operator, roles, grant rows, functions. The sf.Id test in WHERE
        /// discards rows the left joins left unmatched, so there is one row per role of the
        /// operator that has a grant row for the function.
        /// </summary>
        public DataTable GetFuncGrant(string operatorId, string funcId)
        {
            string strSql = @"select rfg.FuncGrant,sf.FuncCaption from Operator op
                        left join RoleOperRelation ror on op.Id=ror.OperId
                        left join RoleFuncGrant rfg on ror.RoleId=rfg.RoleId
                        left join SysFunc sf on rfg.FuncId=sf.Id
                        where op.Id=@operatorId and sf.Id=@funcId ";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@operatorId", SqlDbType.NVarChar), new SqlParameter("@funcId", SqlDbType.NVarChar) };
            parameterValues[0].Value = operatorId ?? "";
            parameterValues[1].Value = funcId ?? "";
            return DbUtil.ConvertTableFromReader(base.Context.GetRecordReader(strSql, parameterValues));
        }

        /// <summary>
        /// A null or empty bizType returns null without querying. When several functions share the
        /// type, the first row read is used; no match also returns null.
        /// </summary>
        public string GetFuncIdByBizType(string bizType)
        {
            if (string.IsNullOrEmpty(bizType))
            {
                return null;
            }
            string sql = "SELECT Id FROM SysFunc WHERE BizType = @bizType";
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@bizType", SqlDbType.NVarChar) };
            parameterValues[0].Value = bizType;
            DataTable dt = DbUtil.ConvertTableFromReader(base.Context.GetRecordReader(sql, parameterValues));
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                return dt.Rows[0][0].ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns the whole module, tab and function-group layout with no role filtering, ordered
        /// by module sort, tab sort, tab id and group sort.
        /// </summary>
        public DataTable GetOwnedModuleTabGroup()
        {
            string sql = @"SELECT  m.Id AS ModuleId, m.Name AS ModuleName, m.Sort AS ModuleSort,
		                        tab.Id AS TabId, tab.Name AS TabName, mtR.Sort AS TabSort,
		                        fGroup.Id AS FuncGroupId, fGroup.Name AS FuncGroupName, fGroup.Sort AS FuncGroupSort	 
                        FROM dbo.SysModule AS m  INNER JOIN dbo.SysModuleTabRelation AS mtR ON m.Id = mtR.ModuleId
	                        INNER JOIN dbo.SysModuleTab AS tab on tab.Id = mtR.TabId
	                        INNER JOIN dbo.SysTabFuncGroupRelation AS tabGroupR ON  tab.Id = tabGroupR.TabId
	                        INNER JOIN dbo.SysFuncGroup AS fGroup ON fGroup.Id = tabGroupR.FuncGroupId
                        ORDER BY m.Sort, mtR.Sort , tabGroupR.TabId, tabGroupR.Sort";
            return DbUtil.ConvertTableFromReader(base.Context.GetRecordReader(sql));
        }

        /// <summary>
        /// Writes FuncGrant and FuncCaption onto the SysFunc definition row, not onto any role's
        /// grant row. Null values are stored as empty strings, and the affected row count is
        /// returned.
        /// </summary>
        public int UpdateSysFuncGrant(string funcId, string funcGrant, string funcCaption)
        {
            SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@funcGrant", SqlDbType.NVarChar), new SqlParameter("@funcCaption", SqlDbType.NVarChar), new SqlParameter("@funcId", SqlDbType.NVarChar) };
            parameterValues[0].Value = funcGrant ?? "";
            parameterValues[1].Value = funcCaption ?? "";
            parameterValues[2].Value = funcId ?? "";
            return base.Context.Execute("update SysFunc set FuncGrant =@funcGrant,FuncCaption=@funcCaption where Id =@funcId", parameterValues);
        }


    }
}
