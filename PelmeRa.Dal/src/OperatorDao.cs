/*
 * Reads and writes operator accounts and the per-operator grant tables (roles, item classes,
 * suppliers, branches, salesmen, delivery branches) through the inherited Context. Every method
 * builds one SQL string and hands it to Context: GetRecordReader for row sets, GetScalar for
 * single values and Execute for changes. Most Save/Set methods send a delete of the operator's
 * existing rows followed by inserts in the same batch, so a grant set is replaced as a whole
 * rather than merged. Several of them pick the rows to insert by testing whether ';'+Id+';' occurs
 * in a caller-supplied list, so those lists must put semicolons around every id unless the method
 * adds them itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class OperatorDao : BaseDao
    {
        /// <summary>
        /// Returns the Id column of every operator matching the field filter; the 1=1 base
        /// predicate lets the condition that SqlUtil.AndQDoubleLike appends to sql start with and.
        /// </summary>
        public object[] List(string fieldname, string fieldvalue)
        {
            string sql = "select id from Operator where 1=1 ";
            SqlUtil.AndQDoubleLike(ref sql, fieldname, fieldvalue);
            return Context.GetArray(sql);
        }

        /// <summary>
        /// 获取除管理员以外的其他用户
        /// </summary>
        /// <returns></returns>
        public virtual IDataReader ListOperIsNotAdmin()
        {
            // Selects operators holding at least one role other than 'admin' in a branch returned
            // by Sys_Fn_Select_OperatorBranch('9001'). An operator with both admin and another
            // role still qualifies, because the non-admin relation row matches on its own. The
            // distinct and the outer Id in(...) collapse operators with several such roles into
            // one row each.
            string str = @" select * from Operator where Id in(                
            select distinct Id from (select Id from Operator a ,RoleOperRelation b  where a.Id=b.OperId and  1=1 
            and b.RoleId<>'admin' and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('9001'))) t)";
            return Context.GetRecordReader(str);
        }

        /// <summary>
        /// 根据权限获取用户
        /// </summary>
        /// <returns></returns>
        public IDataReader GetOperByRole(string roleId)
        {
            //今日供货-增加是否送货员信息(存在SalesmanFlag字段中)
            string strSQL = @" select row_number() over (order by b.Id) as RowId,
                b.RoleId, b.Id, b.Name,b.BranchId,c.Name as BranchName,b.Status,d.OptionName as StatusName, b.Tel,
                case b.SalesmanFlag when '1' then 'true' else 'false' end as SalesmanFlag,
                case b.CashierFlag when '1' then 'true' else 'false' end as CashierFlag,
                case b.OperatorFlag when '1' then 'true' else 'false' end as OperatorFlag
	            from RoleOperRelation  a left join Operator b 
	            on a.OperId=b.Id  
	            left join Branch c
	            on b.BranchId=c.Id
	            left join DictTable d on d.OptionId = b.Status
	            where (a.RoleId=@RoleId or CHARINDEX(';'+@RoleId+';',a.RoleId,0)>0) and d.DictType='OpratorStatus'";

            // Matches a relation whose RoleId equals roleId or contains it between semicolons:
            // roleId 'B' finds RoleId ';A;B;' because charindex(';B;', ';A;B;') is 4. The flag
            // columns become the strings 'true' or 'false', with '1' the only true value. The
            // d.DictType test in the where clause drops operators whose Status has no
            // 'OpratorStatus' dictionary row, despite the left join. RowId numbers the result by
            // operator Id.
            return Context.GetRecordReader(strSQL, new SqlParameter("@RoleId", roleId ?? ""));
        }

        public IDataReader GetOperByRoleName(string roleName)
        {
            // Finds operator ids through the role's Name, not its Id; the where test on Role.Name
            // removes relation rows whose role is missing, so the left join to Role acts like an
            // inner join.
            string strSQL = @" SELECT RoleOperRelation.OperId FROM dbo.RoleOperRelation
                            LEFT JOIN dbo.Role ON RoleOperRelation.RoleId=Role.Id
                            LEFT JOIN dbo.Operator ON RoleOperRelation.OperId=Operator.Id
                            WHERE dbo.Role.Name=@Name";
            SqlParameter param = new SqlParameter("@Name", roleName);
            return Context.GetRecordReader(strSQL, param);
        }

        public IDataReader GetOperatorById(string Id)
        {
            // Exact Id lookup; the left join keeps an operator whose BranchId has no Branch row,
            // returning BranchId and BranchName as null.
            string strSQL = @"select  o.Id,o.Name,b.Id as BranchId,b.Name as BranchName from Operator o
                            left join Branch b on o.BranchId =b.Id
                            where o.Id  =@Id";
            return Context.GetRecordReader(strSQL, new SqlParameter("@Id", Id ?? ""));
        }

        public IDataReader GetOperatorTable(string Id)
        {
            // Same columns as GetOperatorById but a substring match on Id, so an empty or null Id
            // becomes '%%' and lists every operator with a non-null Id.
            string strSQL = @"select  o.Id,o.Name,b.Id as BranchId,b.Name as BranchName from Operator o
                            left join Branch b on o.BranchId =b.Id
                            where o.Id  like '%'+@Id+'%'";
            return Context.GetRecordReader(strSQL, new SqlParameter("@Id", Id ?? ""));
        }

        public IDataReader GetRoleOperRelationByOper(string operId)
        {
            // operId goes into the text through SqlUtil.GetSQLValue; the reader yields one RoleId
            // row per relation.
            string strSQL = string.Format(@" select RoleId from RoleOperRelation where OperId={0}", SqlUtil.GetSQLValue(operId));
            return Context.GetRecordReader(strSQL);
        }

        public void SetRoleOperRelation(string operId, string roleIdStr)
        {
            // Deletes and then inserts in one batch, which replaces the operator's roles. A Role
            // is inserted when ';'+trimmed Id+';' occurs inside '\'+roleIdStr+'\', so roleIdStr
            // must carry semicolons on both sides of each id. For example, ';A;B;' becomes
            // '\;A;B;\' and matches roles A and B, while 'A;B' becomes '\A;B\' and matches none. A
            // null or empty roleIdStr leaves the operator with no roles.
            string strSQL = string.Format(@" delete RoleOperRelation where OperId={0}", SqlUtil.GetSQLValue(operId));

            strSQL += @" insert into RoleOperRelation 
                                                  select @OperId,Id from Role 
                                                   where charindex(';'+rtrim(ltrim(Id))+';','\'+@RoleIdStr+'\') > 0";
            Context.Execute(strSQL, new SqlParameter("@OperId", operId ?? ""), new SqlParameter("@RoleIdStr", roleIdStr ?? ""));
        }

        //更改营业员可供货商品大类
        public void SaveOperatorItemClsGrant(bool grantFlag, string operId, string itemClsIdStr)
        {

            // When grantFlag is true, the operator's item-class rows are only cleared. When it is
            // false, each ItemCls whose Id appears as ';Id;' in itemClsIdStr is also inserted,
            // using the same semicolon-wrapped format as SetRoleOperRelation.
            string strSQL = string.Format(@" DELETE FROM OperatorItemClsGrant WHERE OperId={0}", SqlUtil.GetSQLValue(operId));
            if (!grantFlag)
            {
                strSQL += @" INSERT INTO OperatorItemClsGrant 
                                        SELECT @OperId,Id FROM ItemCls 
                                        WHERE charindex(';'+rtrim(ltrim(Id))+';','\'+@ItemClsIdStr+'\') > 0";
            }
            Context.Execute(strSQL, new SqlParameter("@OperId", operId ?? ""), new SqlParameter("@ItemClsIdStr", itemClsIdStr ?? ""));

        }

        public IDataReader GetOperatorItemClsGrant(string operId)
        {
            string strSQL = string.Format("SELECT * FROM dbo.OperatorItemClsGrant WHERE OperId = {0}", SqlUtil.GetSQLValue(operId));
            return Context.GetRecordReader(strSQL);
        }

        public IDataReader GetAllOperatorItemClsGrant()
        {
            string strSQL = "SELECT * FROM dbo.OperatorItemClsGrant";
            return Context.GetRecordReader(strSQL);
        }

        //更改营业员可供货供应商
        public void SaveOperatorSupplierGrant(bool grantFlag, string operId, string supplierStr)
        {

            // Mirrors SaveOperatorItemClsGrant for suppliers: true clears the rows, while false
            // clears them and inserts the Supplier ids listed as ';Id;' in supplierStr.
            string strSQL = string.Format(@" DELETE FROM OperatorSupplierGrant WHERE OperId={0}", SqlUtil.GetSQLValue(operId));
            if (!grantFlag)
            {
                strSQL += @" INSERT INTO OperatorSupplierGrant 
                                        SELECT @OperId,Id FROM Supplier 
                                        WHERE charindex(';'+rtrim(ltrim(Id))+';','\'+@SupplierStr+'\') > 0";
            }
            Context.Execute(strSQL, new SqlParameter("@OperId", operId ?? ""), new SqlParameter("@SupplierStr", supplierStr ?? ""));

        }

        public IDataReader GetOperatorSupplierGrant(string operId)
        {
            string strSQL = string.Format("SELECT * FROM dbo.OperatorSupplierGrant WHERE OperId = {0}", SqlUtil.GetSQLValue(operId));
            return Context.GetRecordReader(strSQL);
        }

        public IDataReader GetAllOperatorSupplierGrant()
        {
            string strSQL = "SELECT * FROM dbo.OperatorSupplierGrant";
            return Context.GetRecordReader(strSQL);
        }

        //更改分店权限
        public void SetOperatorBranchGrant(string GrantFlag, string BranchIdStr, string id, string BranchId)
        {
            // The operator's branch grants are always cleared first. GrantFlag '1' then inserts
            // every Branch, '2' inserts the listed ones, and any other value leaves the operator
            // with none.
            string strSQL = " delete from  OperatorBranchGrant where OperId = @Id  ";

            if (GrantFlag == "1")
            {
                //有所有分店权限时，则将所有分店写入权限表中
                strSQL += @" insert into OperatorBranchGrant 
                                                  select @Id,Id from Branch ";
            }

            if (GrantFlag == "2")
            {
                string stris = BaseUtil.VarToStr(Context.GetScalar("select Value from SysSetting where Id='System_Headquarters_Code'"));

                // A Branch is inserted when its Id is listed as ';Id;' in BranchIdStr, and the
                // union adds every Property '9' branch whose ParentId is listed. union drops a
                // branch that matches both ways, so each branch is inserted once. Example:
                // BranchIdStr ';01;' with child 0101 (ParentId 01, Property 9) grants both 01 and
                // 0101.
                strSQL += @" insert into OperatorBranchGrant 
                                                  select @Id,Id from Branch 
                                                   where charindex(';'+rtrim(ltrim(Id))+';','\'+@BranchIdStr+'\') > 0";
                //非总部分店且总部，直属加盟商,子加盟商全选时,默认选上自己
                strSQL += @" union 
                                                  select @Id,Id from Branch 
                                                   where charindex(';'+rtrim(ltrim(ParentId))+';','\'+@BranchIdStr+'\') > 0 
                                                     and Property = '9' ";
            }

            Context.Execute(strSQL, new SqlParameter("@Id", id ?? ""), new SqlParameter("@BranchIdStr", BranchIdStr ?? ""));
        }

        //更改业务员权限
        //此方法中OperIdStr参数以“;”开头
        public void SetSaleManGrant(string BrowserAllSaleMansFlag, string OperIdStr, string id)
        {

            // Brings OperIdStr to the ';A;B;' form the charindex test needs: 'A;B' gets a trailing
            // ';' and then a leading one, giving ';A;B;'. An input already starting with ';' ends
            // up with ';;' in front, which still matches. Null or blank input skips the trailing
            // step and becomes ';' (or ';' plus the blanks), which matches no operator.
            if (!string.IsNullOrWhiteSpace(OperIdStr) && OperIdStr.Substring(OperIdStr.Length - 1, 1) != ";")
            {
                OperIdStr += ";";
            }

            OperIdStr = ";" + OperIdStr;

            string strSQL = " delete from  SaleManGrant where OperId = @Id  ";

            // Flag '1' grants every Operator, the operator itself included.
            if (BrowserAllSaleMansFlag == "1")
            {
                strSQL += @" insert into SaleManGrant 
                                                  select @Id,Id from Operator ";
            }
            else
            {
                strSQL += @" insert into SaleManGrant 
                                                  select @Id,Id from Operator 
                                                   where charindex(';'+rtrim(ltrim(Id))+';','\'+@OperIdStr+'\') > 0";
                // After the listed operators are inserted, the self row is deleted and reinserted,
                // so the operator holds exactly one grant on itself whether or not it was in the
                // list. This depends on the statements running in this order within one batch.
                strSQL += " delete from  SaleManGrant where OperId = @Id and SalesManId  = @Id ";
                strSQL += " insert into SaleManGrant VALUES ( @Id, @Id)";
            }

            Context.Execute(strSQL, new SqlParameter("@Id", id ?? ""), new SqlParameter("@OperIdStr", OperIdStr));
        }

        //获取分店字符串
        public string GetBranchIdStr(string GrantBranchGroup)
        {

            // FOR XML PATH('') joins the matching BranchIds into one string such as ';01;02', with
            // a leading ';' and no trailing one; XML-special characters in ids come back
            // entity-encoded. A group matches when its trimmed BranchGrpId occurs anywhere in
            // GrantBranchGroup, with no delimiter check. When nothing matches, the query gives
            // NULL, which Convert.ToString turns into an empty string.
            string strSQL = @"  SELECT(  SELECT ';'+LTRIM(RTRIM(BranchId))   
                                            FROM dbo.BranchGroupSetting 
                                           where charindex(rtrim(ltrim(BranchGrpId)),@GrantBranchGroup) > 0
                                             FOR XML PATH('') ) AS ids";

            return Convert.ToString(Context.GetScalar(strSQL, new SqlParameter("@GrantBranchGroup", GrantBranchGroup ?? "")));
        }

        public string GetBranchIdStrByBranch(string Branch)
        {
            //获取自身和直属加盟商的Id集合
            string strSQL = @" SELECT(  SELECT ';'+LTRIM(RTRIM(Id))   
                                            FROM Branch 
                                           where charindex(rtrim(ltrim('\'+@Branch+'\')),Relation) > 0 and Property <>'9'
                                             FOR XML PATH('') ) AS ids";

            // Collects, in the same ';id;id' form, the branches whose Property is not '9' and
            // whose Relation contains '\'+Branch+'\'. The ltrim and rtrim act on the wrapped
            // string, so spaces inside the backslashes are kept.
            return Convert.ToString(Context.GetScalar(strSQL, new SqlParameter("@Branch", Branch ?? "")));
        }

        /// <summary>
        /// 删除营运员的分系建权限
        /// </summary>
        /// <param name="key"></param>
        public void DeleteOperatorEffectedTable(string key)
        {
            // Removes the operator's branch grants and role relations in one Execute call; the
            // item-class, supplier, salesman and delivery-branch grant tables are not touched.
            string strSQL = " delete from  OperatorBranchGrant where OperId = @Key  ";

            strSQL = strSQL + "  delete from RoleOperRelation where OperId = @Key  ";

            Context.Execute(strSQL, new SqlParameter("@Key", key ?? ""));
        }

        /// <summary>
        /// 修改登录密码
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="newPW"></param>
        public void UpdatePsw(string operId, string newPW)
        {
            // LastModifyPwdDate gets the application machine's current date as yyyy-MM-dd, not the
            // database server's date.
            Context.Execute("update Operator set LastModifyPwdDate='" + DateTime.Now.ToString("yyyy-MM-dd") + "',Password ="
               + SqlUtil.GetSQLValue(newPW) + " where Id =" + SqlUtil.GetSQLValue(operId));
        }

        /// <summary>
        /// 更新密码修改日期
        /// </summary>
        /// <param name="operId"></param>
        public void UpdatePwdModifyDate(string operId)
        {
            Context.Execute("update Operator set LastModifyPwdDate='" + DateTime.Now.ToString("yyyy-MM-dd") + "' where Id ="
               + SqlUtil.GetSQLValue(operId));
        }
        /// <summary>
        /// 修改首次登录标志
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="isFirstLoginFlag"></param>
        public void UpdateIsFirstLoginFlag(string operId, string isFirstLoginFlag)
        {
            Context.Execute("update Operator set IsFirstLoginFlag ="
               + SqlUtil.GetSQLValue(isFirstLoginFlag) + " where Id =" + SqlUtil.GetSQLValue(operId));
        }

        /// <summary>
        /// 修改登录分店
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="branchId"></param>
        public void UpdateBranchId(string operId, string branchId)
        {
            Context.Execute("update Operator set BranchId =" + SqlUtil.GetSQLValue(branchId)
                + " where Id =" + SqlUtil.GetSQLValue(operId));
        }


        /// <summary>
        /// 修改用户的信息
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="mobile"></param>
        /// <param name="Tel"></param>
        /// <param name="Addres"></param>
        /// <param name="Name"></param>
        public void UpdateInformation(string operId, string mobile, string Tel, string Addres, string Name)
        {
            // All four columns are overwritten together, so callers must pass the current values
            // of any fields they do not mean to change.
            Context.Execute("update Operator set Mobile =" + SqlUtil.GetSQLValue(mobile) + "," +
                "  Tel=" + SqlUtil.GetSQLValue(Tel) + "," +
                " Addr=" + SqlUtil.GetSQLValue(Addres) + "," +
                " Name=" + SqlUtil.GetSQLValue(Name) +
                " where Id =" + SqlUtil.GetSQLValue(operId));
        }

        public IDataReader ListModuleTree()
        {
            // Returns one row per SysModule. ParentId here is the module's own Id, and count is
            // how many SysFunc rows name the module in ModuleId; count is null when there are
            // none, because of the left join.
            string sql = @"select
                          a.Id,
                          a.Name as FunName,                     
                          isnull(a.Id,'')as ParentId,
                          b.count from SysModule a left join
                          (select isnull(ModuleId,'') as ParentId,count(ModuleId) as count from SysFunc  group by ModuleId) b
                          on a.Id=b.ParentId  ";
            return Context.GetRecordReader(sql);
        }

        public IDataReader ListFunTree()
        {
            // Returns one row per SysFunc: ParentId is its ModuleId (or '' when null) and count is
            // the number of SysFunc rows sharing its Id. The join to SysModule on SysModule.Id =
            // a.Id adds no columns.
            string sql = @"select
                              a.Id ,
                              a.Name as FunName,             
                              isnull(a.ModuleId,'')as ParentId,
                              b.count from SysFunc a left join
                              (select isnull(Id,'') as ParentId,count(Id) as count from SysFunc  group by Id) b
                              on b.ParentId =a.Id
                              left join  SysModule on SysModule.Id=a.Id";
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetFunctionList(string strFuctionName)
        {
            string sql = "select FuncUrl from dbo.SysFunc where name=@Name";
            return Context.GetRecordReader(sql, new SqlParameter("@Name", strFuctionName ?? ""));
        }

        /// <summary>
        /// 更加功能表中的URL路径来获取该表中相应的功能ID
        /// </summary>
        /// <param name="strFuctionUrl"></param>
        /// <returns></returns>
        public IDataReader GetFunctionListByUrl(string strFuctionUrl)
        {
            // Substring match on FuncUrl, so several functions can match one URL fragment, and an
            // empty fragment matches every function with a non-null FuncUrl.
            string sql = "select id from dbo.SysFunc where FuncUrl like '%'+@FuncUrl+'%'";
            return Context.GetRecordReader(sql, new SqlParameter("@FuncUrl", strFuctionUrl ?? ""));
        }

        /// <summary>
        /// 根据user登录表的查询收银员用户表常用操作收银员登录表
        /// </summary>
        /// <returns></returns>
        public IDataReader GetCustOperList()
        {
            // Role names are built per operator by dbo.Sys_Fn_GetJoinedRoleName, and the stored
            // Password column is returned as OperPwd.
            string str = "select r.Id OperId,r.Name OperName,r.Password OperPwd,(select dbo.Sys_Fn_GetJoinedRoleName(r.Id)) RoleNames from Operator r";
            return Context.GetRecordReader(str);
        }

        public void SetBaseOperatorBranch(string strSQL)
        {
            // Executes whatever statement text the caller builds.
            Context.Execute(strSQL);
        }

        /// <summary>
        /// 根据条件获取用户权限得分店
        /// </summary>
        /// <param name="operatorId"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public IDataReader GetOperBranchGrant(string operatorId, string branchId)
        {
            // Returns one '[Id]Name' row, for example Id ' 01 ' with Name 'East' gives '[01]East'.
            // The row appears only when branchId is among the operator's branches from
            // Sys_Fn_Select_OperatorBranch; otherwise the reader is empty.
            string str = @"SELECT '['+RTRIM(LTRIM(Id)) +']'+Name FROM dbo.Branch a WHERE id IN (
            SELECT branchid FROM Sys_Fn_Select_OperatorBranch(@OperatorId)) AND id=@BranchId";
            return Context.GetRecordReader(str, new SqlParameter("@OperatorId", operatorId ?? ""), new SqlParameter("@BranchId", branchId ?? ""));
        }

        /// <summary>
        /// 获取所有的信息
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllInfo()
        {
            string sql = " select * from Operator where RequireValidateMacAddr='0' ";
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 获取对应ID的用户信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IDataReader GetOneInfo(string id)
        {
            string sql = " select * from Operator  where id=@Id";
            return Context.GetRecordReader(sql, new SqlParameter("@Id", id ?? ""));
        }

        public string GetOperName(string OperId)
        {
            string sql = "select Name from Operator where Id=@Id";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, new SqlParameter("@Id", OperId ?? "")));
        }

        public void SaveDeliveryBanchGrant(string BranchList, string OperId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@OperId", OperId ?? ""));
            // Replaces the operator's delivery branches. The loop stops at Length - 1, so
            // BranchList must end with ';': 'B1;B2;' splits into B1, B2 and an empty last item and
            // inserts B1 and B2, while 'B1;B2' inserts only B1. Each branch gets its own trimmed
            // parameter @BranchId0, @BranchId1 and so on. An empty BranchList only deletes, and a
            // null one throws at Split.
            string strSQL = string.Format(@" delete BaseOperatorBranch where OperId={0} ", SqlUtil.GetSQLValue(OperId));
            if (BranchList != "")
            {
                string[] branchlist = BranchList.Split(';');
                for (int i = 0; i < branchlist.Length - 1; i++)
                {
                    strSQL += string.Format(@" insert into BaseOperatorBranch(BranchId, OperId )
                            VALUES  (@BranchId{0},@OperId) ", i);
                    parameters.Add(new SqlParameter("@BranchId" + i, branchlist[i].ToString().Trim()));
                }
            }
            Context.Execute(strSQL, parameters.ToArray());
        }

        public IDataReader GetDeliveryBranchGrant(string OperId)
        {
            // The implicit inner join leaves out delivery rows whose BranchId has no Branch row.
            string strSQL = "select FlowId,BranchId,Name as BranchName from dbo.BaseOperatorBranch,Branch where BaseOperatorBranch.BranchId=Branch.Id and OperId=@OperId";
            return Context.GetRecordReader(strSQL, new SqlParameter("@OperId", OperId ?? ""));
        }

        //根据供货权限分店获取配送单分店权限
        public int GetBaseOperatorBranchCount(string Branch)
        {
            // Counts delivery grants for the branch across all operators, not for a single
            // operator.
            string strSQL = "select count(*) from BaseOperatorBranch where BranchId =@BranchId";
            return Convert.ToInt32(this.Context.GetScalar(strSQL, new SqlParameter("@BranchId", Branch ?? "")));
        }

        public IDataReader GetBillDefaultBranchByUserId(string OperId,string OperBranchId,bool SystemBusinessInstead)
        { 
            //供货默认分店 1.供货员的直属分店默认 2.系统参数总部代替业务
            IDataReader Branch =null;
            try
            {
                 // Starts from the usable stock branches: InOutStockFlag and UseFlag are '1', and
                 // Property has a 'Property' dictionary entry other than '0'. Without
                 // SystemBusinessInstead, the list narrows to the operator's own branch plus its
                 // Property '9' children. With it, the list is every branch
                 // Sys_Fn_Select_OperatorBranch returns for OperId. Both parameters are bound
                 // either way. Any exception while building or opening the reader is swallowed and
                 // null is returned, so callers must check for null.
                 string strSQL=" SELECT  Branch.Id AS BranchId"+
		                                      ",Branch.Name AS BranchName"+
                                           " FROM dbo.Branch"+
		                                   " INNER JOIN DictTable ON Branch.Property = DictTable.OptionId AND DictTable.DictType='Property'"+
		                                   " WHERE  dbo.DictTable.OptionId!='0'"+
		  	                                       " AND Branch.InOutStockFlag='1'"+
		  	                                       " AND Branch.UseFlag='1' ";
                    if (!SystemBusinessInstead)
                    {
                        strSQL = strSQL + "  AND Branch.Id IN ( SELECT Id FROM dbo.Branch " +
                                          " WHERE (ParentId=@OperBranchId AND Property='9') OR Id=@OperBranchId ) ";
                    }
                    else
                    {
                        strSQL = strSQL  + " AND Branch.Id IN  (SELECT branchid FROM  Sys_Fn_Select_OperatorBranch(@OperId) ) ";
                    }
                    

                    Branch = this.Context.GetRecordReader(strSQL, new SqlParameter("@OperBranchId", OperBranchId ?? ""), new SqlParameter("@OperId", OperId ?? ""));
            }
            catch
            {
                Branch=null;
            }
            return Branch;
        }
        //去营业员的提成比例
        public double getCommissionRate(string Id)
        {
            string strSQL = " select CommissionRate from Operator where Id=@Id";
            // Reads one column for one operator; getDiscountRate below differs only in the column.
            return BaseUtil.VarToFloat(this.Context.GetScalar(strSQL, new SqlParameter("@Id", Id ?? "")), 2);
        }
        //取营业员的折扣比例
        public double getDiscountRate(string Id)
        {
            string strSQL = " select DiscountRate from Operator where Id=@Id";
            return BaseUtil.VarToFloat(this.Context.GetScalar(strSQL, new SqlParameter("@Id", Id ?? "")), 2);
        }

        /// <summary>
        /// 判断是否存在相同手机号
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public bool IsExistsMobile(string Id,string mobile)
        {
            // True only when an operator with a different Id already has this mobile; leaving out
            // Id lets an operator keep its own number when saving. The select 1 yields '1' for the
            // first match.
            string strSQL = " select 1 from Operator where Id<>@Id and mobile=@Mobile";
            return BaseUtil.VarToStr(this.Context.GetScalar(strSQL, new SqlParameter("@Id", Id ?? ""), new SqlParameter("@Mobile", mobile ?? ""))) == "1";
        }
        
        /// <summary>
        /// 解除操作员的微信绑定信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public void DeleteWeixinId(string Id)
        {

            // Clears WeixinId and WeixinPhoto together.
            Context.Execute("update Operator set WeixinId=NULL,WeixinPhoto=NULL where Id ="
               + SqlUtil.GetSQLValue(Id));
        }

        /// <summary>
        /// 根据用户ID得到是否有新客户查询权限,如果有返回该角色的ID，否则返回空白
        /// </summary>
        public string GetUserNewQueryGrant(string UserId)
        {
            // Returns the NewQueryGrant column itself, so the result is '1' when any of the user's
            // roles has the flag set; top 1 keeps the scalar single when several roles match.
            string strSQL = @" select top 1 NewQueryGrant from RoleOperRelation a
                            inner join Operator b on a.OperId=b.Id
                            inner join Role c on a.RoleId=c.Id
                            where c.NewQueryGrant='1' and a.OperId=@UserId";
            return BaseUtil.VarToStr(this.Context.GetScalar(strSQL, new SqlParameter("@UserId", UserId ?? "")));
        }

        /// <summary>
        /// 登录登录是要打开的基础报表报表
        /// </summary>
        public string LoginGeneralReport()
        {
            string sql = "select Value from SysSetting where Id = 'Boss_CustNo' ";

            // A missing 'Boss_CustNo' row or a NULL value yields an empty string through
            // Convert.ToString.
            return Convert.ToString(this.Context.GetScalar(sql));
        }

        /// <summary>
        /// 获取系统所有的促销员业务员数据
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllSalesMan()
        {
            // Returns only operators with SalesmanFlag '1', ordered by BranchId so that each
            // branch's salesmen are adjacent.
            string sql = @"select t.Id as SaleManId,t.Name SaleManName,b.Name as BranchName 
                                  from Operator t
                                  left join Branch b  on t.BranchId=b.Id where t.SalesmanFlag='1'  order by t.BranchId";
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 获取指定分店下的主管/业务员数据集合
        /// </summary>
        /// <param name="OperBranchId"></param>
        /// <returns></returns>
        public IDataReader GetSalesManList(string OperBranchId)
        {
            // Returns the branch's salesman only when the branch has exactly one. With zero, or
            // with two or more, the count test fails and the reader is empty; for example, two
            // salesmen give COUNT 2, so no rows come back.
            string SQL = @"SELECT Id,Name FROM dbo.Operator WHERE BranchId = @BranchId AND SalesmanFlag = '1' 
                                                  AND (SELECT COUNT(1) FROM dbo.Operator WHERE BranchId = @BranchId AND SalesmanFlag = '1') = 1 ";
            return Context.GetRecordReader(SQL, new SqlParameter("@BranchId", OperBranchId ?? ""));
        }
    }
}
