/*
 * Business logic for branch (机构) records: it builds SQL filter text, stored-procedure parameter
 * objects or DAO calls, and returns entities, DataTables or scalars. Entity queries go through the
 * inherited Session (SearchBy, ListByParams, GetProcDataTable, ExecProc). Reports and lookups are
 * forwarded to BranchDao and converted with DbUtil. Values written directly between single quotes
 * in filter text go through EscapeSql, other values go through SqlUtil.GetSQLValue, and table
 * names go through QuoteTableName. Insert, Insert2 and Update share one rule: child branches whose
 * ParentId is the saved branch and whose Property is '9' receive the saved branch's
 * DeliveryPriceFlag.
 */
using System;
using System.Collections.Generic;
using PelmeRa.Model;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Dal.BaseInfo;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using System.Data;
using LanteTec.Model;

namespace PelmeRa.Bll
{
    public class BranchBiz : EntityBiz<BranchBiz, Branch>
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
        /// O'Neil becomes O''Neil. A null input returns null, and C# string concatenation adds
        /// nothing for null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Brackets each dot-separated part of a possibly schema-qualified name so it can be placed
        /// in SQL as an identifier, not as a quoted value.
        /// </summary>
        private static string QuoteTableName(string tableName)
        {
            string[] parts = BaseUtil.VarToStr(tableName).Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                // An already bracketed part is first unwrapped and its ]] turned back into ], so
                // quoting twice gives the same result: both dbo.[My]]Tab] and dbo.My]Tab become
                // [dbo].[My]]Tab].
                if (part.Length >= 2 && part.StartsWith("[") && part.EndsWith("]"))
                {
                    part = part.Substring(1, part.Length - 2).Replace("]]", "]");
                }
                parts[i] = "[" + part.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// 按机构名称查找对象，返回机构编码
        /// </summary>
        /// <param name="name">机构名称</param>
        public virtual string SearchByName(string name)
        {
            // Looks up by the Name column and hands back only the found branch's Id.
            Branch m = this.Session.SearchBy<Branch>("Name", new object[] { name });
            if (m != null)
            {
                return m.Id;
            }
            return null;
        }

        /// <summary>
        /// Fills the PrSelectBranch procedure parameters from the arguments, each passed through
        /// BaseUtil.VarToStr, runs the procedure and maps the returned rows to Branch objects.
        /// </summary>
        public virtual List<Branch> ListByProc(IPagerInfo info, string _SheetType, string _OperId, string _OperBranchId, string _ListDetailFlag, string _OperSuperGrantFlag, string _SupplierId, string _CustomerId, string _BranchId, string _OptionId, string _PropertyId, string DCBranch)
        {
            PrSelectBranch pr = new PrSelectBranch();
            pr.SheetType = BaseUtil.VarToStr(_SheetType);
            pr.ListDetailFlag = BaseUtil.VarToStr(_ListDetailFlag);
            pr.OperId = BaseUtil.VarToStr(_OperId);
            pr.OperBranchId = BaseUtil.VarToStr(_OperBranchId);
            pr.OperSuperGrantFlag = BaseUtil.VarToStr(_OperSuperGrantFlag);
            pr.SupplierId = BaseUtil.VarToStr(_SupplierId);
            pr.CustomerId = BaseUtil.VarToStr(_CustomerId);
            // The _BranchId argument is sent as Param, not as the procedure's BranchId field, and
            // DCBranch goes to DestBranchId.
            pr.Param = BaseUtil.VarToStr(_BranchId);
            pr.PropertyId = BaseUtil.VarToStr(_PropertyId); //属性
            pr.OptionId = BaseUtil.VarToStr(_OptionId); //选项机构
            pr.DestBranchId = BaseUtil.VarToStr(DCBranch);
            if (info != null)//是否分页
            {
                // The pager's active index is zero-based while the procedure's page number is
                // one-based: index 0 requests page 1, and index 2 requests page 3.
                pr.CurrentPage = info.GetActiveIndex() + 1;
                pr.PageSize = info.GetPageSize();
            }
            else
            {
                // Without a pager, only page 1 of 50 rows is requested; ListBranchByProc instead
                // sends 0 for both values.
                pr.CurrentPage = 1;
                pr.PageSize = 50;
            }
            DataTable dt = this.Session.GetProcDataTable(pr);
            if (info != null)
            {
                // TotalSize is read back from the parameter object after the call, so the pager
                // gets the full row count rather than this page's count.
                info.SetRecordCount(pr.TotalSize);
            }
            return this.Session.ListFromTable<Branch>(dt);
        }

        #region new
        /// <summary>
        /// 网点选择界面数据
        /// </summary>
        public virtual DataTable ListForTree(string strSQL = null)
        {
            // The optional strSQL is passed through to the DAO unchanged, and the DAO result is
            // converted to a DataTable.
            return DbUtil.ConvertTable(Get<BranchDao>().ListForTree(strSQL));
        }
        public virtual DataTable ListForTree2(string strSQL = null)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().ListForTree2(strSQL));
        }
        public virtual DataTable getBranchByAround(String aroundBranchId, string filter, IPagerInfo pagerInfo)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().getBranchByAround(aroundBranchId, filter, pagerInfo));
        }
        /// <summary>
        /// 判断机构编码是否存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            Branch br = this.Session.SearchBy<Branch>("Id", new object[] { id });
            // Returns true only when a branch is found and its Id is non-empty.
            if (br != null && BaseUtil.VarToStr(br.Id) != "")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断机构性质是否存在
        /// </summary>
        public virtual bool IsExistProperty(string id)
        {
            id = BaseUtil.VarToStr(id);
            // Matches on the Property column, so true means at least one branch carries this
            // property value.
            Branch br = this.Session.SearchBy<Branch>("Property", new object[] { id });
            if (br != null && BaseUtil.VarToStr(br.Property) != "")
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 判断机构名称是否存在
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);

            Branch br = this.Session.SearchBy<Branch>("Name", new object[] { name });
            // A hit on the same Id, compared case-insensitively, is not a duplicate, so saving an
            // edited record under its own name passes. With id "b01", a name held by "B01" gives
            // false, while a name held by "B02" gives true.
            if (br != null && BaseUtil.VarToStr(br.Id) != "" && BaseUtil.VarToStr(br.Id).ToLower() != BaseUtil.VarToStr(id).ToLower())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 机构删除检查
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            bool ret = true;
            msg = string.Empty;
            CheckDelete m = new CheckDelete();
            m.Type = "Branch";
            m.KeyValue = key;
            // The procedure reports usage through RetParm; only -1 blocks the delete, and any
            // other value returns true with an empty message.
            this.Session.ExecProc(m);
            if (m.RetParm == -1)
            {
                msg = "机构编码[" + key + "]已在业务中被使用，不能删除!";
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// 判断调出机构是否正确
        /// </summary>
        public virtual int getIsEqualLevel(string BranchId, string DestBranchId)
        {
            // Passes both branch ids to the GetIsEqualLevel procedure and returns its IsEqualLevel
            // output unchanged.
            GetIsEqualLevel m = new GetIsEqualLevel();
            m.BranchId = BranchId;
            m.DestBranchId = DestBranchId;
            this.Session.ExecProc(m);
            return m.IsEqualLevel;
        }

        /// <summary>
        /// 获取机构
        /// </summary>
        public virtual List<Branch> getBranch(string type, string branchid, string id, string OperId)
        {
            // The operator is loaded for every call, but its SuperGrantFlag is only tested for the
            // AllChildOrgan and AllowIOStock types.
            Operator oper = OperatorBiz.Proxy.Load(OperId);
            EntityParams param = new EntityParams();

            if (type == "AllChildOrgan_9" || type == "All")
            {
                // "All" and "AllChildOrgan_9" restrict the result to branches returned by
                // Sys_Fn_Select_OperatorBranch for this operator and leave out Property '9'.
                param.SqlFilter = " 1=1 and a.Property <>'9' and (a.id in(select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(OperId) + "))) ";
                if (!string.IsNullOrEmpty(id))
                {
                    // The search text is matched as a substring of Id, MnemonicCode or Name; empty
                    // text adds no clause in this case.
                    param.SqlFilter += " and (a.Id like '%" + EscapeSql(id) + "%' or a.MnemonicCode like '%" + EscapeSql(id) + "%' or a.Name like '%" + EscapeSql(id) + "%')";
                }
            }
            else if (oper.SuperGrantFlag == true && BaseUtil.VarToStr(type) == "AllChildOrgan")
            {
                // A super-grant operator asking for AllChildOrgan gets every branch, narrowed only
                // by the search text.
                param.SqlFilter = " 1=1";
                if (!string.IsNullOrEmpty(id))
                {
                    param.SqlFilter += " and (a.Id like '%" + EscapeSql(id) + "%' or a.MnemonicCode like '%" + EscapeSql(id) + "%' or a.Name like '%" + EscapeSql(id) + "%')";
                }
            }
            else if (oper.SuperGrantFlag == true && BaseUtil.VarToStr(type) == "AllowIOStock")
            {
                // For AllowIOStock, a super-grant operator gets every branch with InOutStockFlag
                // '1'.
                param.SqlFilter = " 1=1  and a.InOutStockFlag='1'";
                if (!string.IsNullOrEmpty(id))
                {
                    param.SqlFilter += " and (a.Id like '%" + EscapeSql(id) + "%' or a.MnemonicCode like '%" + EscapeSql(id) + "%' or a.Name like '%" + EscapeSql(id) + "%')";
                }
            }
            else
            {
                // Every other type, and AllChildOrgan or AllowIOStock for an operator without the
                // super grant, goes through Bi_Fn_Get_Branch(type, branchid). Here the search
                // clause is always added: an empty or null id yields LIKE '%%', which drops only
                // rows whose three columns are all null.
                param.SqlFilter = " 1=1 and (a.id in(select * from dbo.Bi_Fn_Get_Branch(" + SqlUtil.GetSQLValue(type) + "," + SqlUtil.GetSQLValue(branchid) + "))) " +
                                  "and (a.Id like '%" + EscapeSql(id) + "%' or a.MnemonicCode like '%" + EscapeSql(id) + "%' or a.Name like '%" + EscapeSql(id) + "%')";
            }
            return this.Session.ListByParams<Branch>(param);

        }

        /// <summary>
        /// 根据操作员获取机构信息
        /// </summary>
        public virtual DataTable GetBranchByOperId(string OperId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetBranchByOperId(OperId));
        }

        /// <summary>
        ///  根据时间返回零售统计数据
        /// </summary>
        public virtual DataTable GetRetailInfoByTime(string beginDate, string endDate, string branchId, string operId, string type = "")
        {
            // When type is omitted, an empty string is passed on to the DAO.
            return DbUtil.ConvertTable(Get<BranchDao>().GetRetailInfoByTime(beginDate, endDate, branchId, operId, type));
        }
        /// <summary>
        /// 根据时间返回客流统计数据
        /// </summary>
        public virtual DataTable GetPassengerFlow(string beginDate, string endDate, string branchId, string type)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetPassengerFlow(beginDate, endDate, branchId, type));
        }
        /// <summary>
        /// 根据时间返回采购统计数据
        /// </summary>
        public virtual DataTable GetPurchaseInfoByTime(string beginDate, string endDate, string branchId, string operId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetPurchaseInfoByTime(beginDate, endDate, branchId, operId));
        }
        /// <summary>
        /// 根据牌码返回门店库存信息
        /// </summary>
        public virtual DataTable GetStockInfoByNum(string num, string branchId, string operId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetStockInfoByNum(num, branchId, operId));
        }
        #endregion
        /// <summary>
        /// 起始生成系统编码
        /// </summary>
        public virtual string getSystemId()
        {
            // Returns the DAO's current system number as text; SystemId turns that value into the
            // next number.
            return Get<BranchDao>().getSystemId();
        }

        # region 送货机构查询
        /// <summary>
        /// 查询送货机构
        /// </summary>
        public virtual List<Branch> getBranch_ByDCBranch(IPagerInfo info, string DCBranchId, string BranchId = null)
        {
            EntityParams param = new EntityParams();
            // Keeps branches whose DeliveryBranchId is DCBranchId; a non-empty BranchId narrows
            // this to that single branch. Only branches that allow stock in and out and have
            // UseFlag '1' are returned.
            param.SqlFilter = " 1=1 and a.DeliveryBranchId = '" + EscapeSql(DCBranchId) + "' ";
            if (!string.IsNullOrEmpty(BranchId))
            {
                param.SqlFilter += " and a.Id = '" + EscapeSql(BranchId) + "' ";
            }
            param.SqlFilter += " and a.InoutStockFlag = '1'";
            param.SqlFilter += " and a.UseFlag = '1' ";
            return Session.ListByParams<Branch>(param);
        }
        #endregion

        #region 批发单机构选择
        /// <summary>
        /// 批发单机构选择
        /// </summary>
        public virtual List<Branch> getBranchs(string id)
        {
            EntityParams param = new EntityParams();
            // Returns in-use branches listed by Bi_Fn_Get_Branch('AllChildOrgan', id), with id
            // itself left out.
            param.SqlFilter = " a.Id in ( select * from Bi_Fn_Get_Branch('AllChildOrgan'," + SqlUtil.GetSQLValue(id) + ")) and a.UseFlag='1' and a.Id<>" + SqlUtil.GetSQLValue(id);
            return Session.ListByParams<Branch>(param);
        }
        #endregion
        /// <summary>
        /// 批量机构ID获取所有下级机构ID
        /// </summary>
        public virtual string GetAllChildByBranchs(string BranchIds)
        {
            return Get<BranchDao>().GetAllChildByBranchs(BranchIds);
        }

        #region 仓库选择
        /// <summary>
        /// 仓库选择
        /// </summary>
        public virtual List<Branch> getBranch_Warehouse(IPagerInfo info, string TableName, string VoucherId)
        {
            EntityParams param = new EntityParams();
            // TableName goes into the SQL as an identifier, so it is bracketed instead of escaped
            // like VoucherId.
            string quotedTable = QuoteTableName(TableName);
            // Reads the voucher's BranchId from that table and keeps that branch plus its children
            // whose Property is '9'. The result is then limited to branches that allow stock in
            // and out and are in use.
            param.SqlFilter = " a.Id in (             select Id               from Branch              {where} Id in ( select Id                              from Branch                             {where} Id=(select BranchId from " + quotedTable + " where id='" + EscapeSql(VoucherId) + "')                                or ( ParentId=(select BranchId from " + quotedTable + " where id='" + EscapeSql(VoucherId) + "') and Property='9' )                           )        )  and a.InoutStockFlag = '1' ";
            param.SqlFilter += "  and a.UseFlag ='1' ";
            return Session.ListByParams<Branch>(param);
        }
        #endregion
        /// <summary>
        /// Runs a caller-built PrSelectBranch as given and maps its rows; paging values and
        /// TotalSize are left to the caller.
        /// </summary>
        public virtual List<Branch> ListBranchByProcs(PrSelectBranch pb)
        {
            List<Branch> lb = new List<Branch>();
            try
            {
                DataTable dt = this.Session.GetProcDataTable(pb);
                lb = this.Session.ListFromTable<Branch>(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lb;
        }
        /// <summary>
        /// Copies every SelectBranchParams field one-to-one into PrSelectBranch, including
        /// BranchRegion and Name, which ListByProc never sets.
        /// </summary>
        public virtual List<Branch> ListBranchByProc(IPagerInfo info, SelectBranchParams pa)
        {
            PrSelectBranch pr = new PrSelectBranch();
            pr.SheetType = pa.SheetType;
            pr.OperId = pa.OperId;
            pr.OperBranchId = pa.OperBranchId;
            pr.ListDetailFlag = pa.ListDetailFlag;
            pr.OperSuperGrantFlag = pa.OperSuperGrantFlag;
            pr.SupplierId = pa.SupplierId;
            pr.CustomerId = pa.CustomerId;
            pr.BranchId = pa.BranchId;
            pr.DestBranchId = pa.DestBranchId;
            pr.PropertyId = pa.PropertyId;
            pr.OptionId = pa.OptionId;
            pr.BranchRegion = pa.BranchRegion;
            pr.Name = pa.Name;
            pr.Param = pa.Param;
            if (info != null)//是否分页
            {
                pr.CurrentPage = info.GetActiveIndex() + 1;
                pr.PageSize = info.GetPageSize();
            }
            else
            {
                // With no pager, both page values are 0, whereas ListByProc requests page 1 of 50;
                // how 0 is handled is up to the procedure.
                pr.CurrentPage = 0;
                pr.PageSize = 0;
            }
            DataTable dt = this.Session.GetProcDataTable(pr);
            if (info != null)
            {
                info.SetRecordCount(pr.TotalSize);
            }
            return this.Session.ListFromTable<Branch>(dt);
        }

        /// <summary>
        /// Same flow as ListBranchByProc but for the delivery search procedure, whose fields are
        /// named differently. SheetType goes to SearchType, BranchId to SelectBranchId,
        /// BranchRegion to SelectBranchRegion, PropertyId to SelectProperty and Name to SelectName.
        /// </summary>
        public virtual List<Branch> ListDeliverySearchBranchByProc(IPagerInfo info, SelectBranchParams pa)
        {
            Bi_Pr_Delivery_Select_Branch pr = new Bi_Pr_Delivery_Select_Branch();
            pr.SearchType = pa.SheetType;
            pr.OperId = pa.OperId;
            pr.OperBranchId = pa.OperBranchId;
            pr.SelectBranchId = pa.BranchId;
            pr.SelectBranchRegion = pa.BranchRegion;
            pr.SelectProperty = pa.PropertyId;
            pr.SelectName = pa.Name;
            pr.Param = pa.Param;
            // A null pager sends 0 for both page values, as ListBranchByProc does.
            pr.CurrentPage = (info == null ? 0 : info.GetActiveIndex() + 1);
            pr.PageSize = (info == null ? 0 : info.GetPageSize());

            DataTable dt = this.Session.GetProcDataTable(pr);
            if (info != null)
            {
                info.SetRecordCount(pr.TotalSize);
            }
            return this.Session.ListFromTable<Branch>(dt);
        }
        /// <summary>
        /// 盘点空间校验
        /// </summary>
        public virtual int CheckSheetStatus(string branchid, out string Msg)
        {
            // Runs the CheckSheet procedure for the branch and returns both of its outputs: Status
            // as the return value and Msg through the out parameter.
            CheckSheet m = new CheckSheet();
            m.BranchId = branchid;
            this.Session.ExecProc(m);
            Msg = m.Msg;
            return m.Status;
        }
        /// <summary>
        /// 插入
        /// </summary>
        public override void Insert(Branch obj)
        {
            // Before the new branch is stored, its children with Property '9' (rows whose ParentId
            // equals obj.Id) are updated to carry obj's DeliveryPriceFlag.
            EntityParams param = new EntityParams();
            param.SqlFilter = " 1=1 and a.ParentId = '" + EscapeSql(obj.Id) + "' and a.Property ='9' ";
            foreach (var item in this.Session.ListByParams<Branch>(param))
            {
                item.DeliveryPriceFlag = obj.DeliveryPriceFlag;
                this.Session.Update(item);
            }
            base.Insert(obj);
        }

        /// <summary>
        /// Turns the last system number into the next one, padded with zeros to four digits. An id
        /// read as 7 gives "0008", 99 gives "0100", and 9999 gives "10000" unpadded, because five
        /// digits fall through to the else branch.
        /// </summary>
        public virtual string SystemId(string id)
        {
            string SystemId;
            int SystemNum = BaseUtil.VarToInt(id) + 1;
            if (BaseUtil.VarToStr(SystemNum).Length == 1)
            {
                SystemId = "000" + BaseUtil.VarToStr(SystemNum);
            }
            else if (BaseUtil.VarToStr(SystemNum).Length == 2)
            {
                SystemId = "00" + BaseUtil.VarToStr(SystemNum);
            }
            else if (BaseUtil.VarToStr(SystemNum).Length == 3)
            {
                SystemId = "0" + BaseUtil.VarToStr(SystemNum);
            }
            else
            {
                SystemId = SystemNum.ToString();
            }
            return SystemId;
        }
        /// <summary>
        /// Each item's system number is fetched from getSystemId again for every item, after the
        /// previous item has been inserted, and then advanced by SystemId. Insert already copies
        /// DeliveryPriceFlag to the item's Property '9' children before storing it, and the inner
        /// loop runs the same update again after the insert.
        /// </summary>
        [Transaction]
        public virtual void Insert2(List<Branch> obj)
        {
            EntityParams param = new EntityParams();
            string SystemId = "";
            foreach (var item in obj)
            {
                SystemId = getSystemId();
                item.SystemId = this.SystemId(SystemId);
                this.Insert(item);
                param.SqlFilter = " 1=1 and a.ParentId = '" + EscapeSql(item.Id) + "' and a.Property ='9' ";
                foreach (var rtl in this.Session.ListByParams<Branch>(param))
                {
                    rtl.DeliveryPriceFlag = item.DeliveryPriceFlag;
                    this.Session.Update(rtl);
                }
            }
        }
        /// <summary>
        /// The Property '9' children take the new DeliveryPriceFlag first; base.Update then stores
        /// the branch itself.
        /// </summary>
        [Transaction]
        public override void Update(Branch obj)
        {
            EntityParams param = new EntityParams();
            param.SqlFilter = " 1=1 and a.ParentId = '" + EscapeSql(obj.Id) + "' and a.Property ='9' ";
            foreach (var item in this.Session.ListByParams<Branch>(param))
            {
                item.DeliveryPriceFlag = obj.DeliveryPriceFlag;
                this.Session.Update(item);
            }
            base.Update(obj);
        }

        public virtual string GetMainBranch(string BranchId)
        {
            return Get<BranchDao>().GetMainBranch(BranchId);
        }
        public virtual string GetHeadBranch()
        {
            return Get<BranchDao>().GetHeadBranch();
        }
        public virtual string GetHeadBranchName()
        {
            return Get<BranchDao>().GetHeadBranchName();
        }

        #region 零售
        /// <summary>
        /// 根据登录操作员，返回零售客户机构
        /// </summary>
        public virtual DataTable getRetailBranch(string OperId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().getRetailBranch(OperId));

        }
        /// <summary>
        /// 根据零售客户机构Id，返回该机构属性
        /// </summary>
        public virtual DataTable getRetailBranchById(string BranchId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().getRetailBranchById(BranchId));

        }
        /// <summary>
        /// 根据零售客户机构Id，返回对应POS机构,POS仓库，是否后台库存查询
        /// </summary>
        public virtual DataTable getPOSStorageById(string BranchId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().getPOSStorageById(BranchId));

        }
        /// <summary>
        /// 获取序列号规则设置信息
        /// </summary>
        public virtual DataTable getSnSettingByBranch(string OperId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().getSnSettingByBranch(OperId));

        }

        public virtual DataTable getSnSettingByBranchByIC(string BranchId)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().getSnSettingByBranchByIC(BranchId));
        }
        #endregion


        /// <summary>
        /// 获取所有操作员个数
        /// </summary>
        public virtual int GetOperCount()
        {
            return Get<BranchDao>().GetOperCount();
        }
        /// <summary>
        /// 获取所有机构的个数
        /// </summary>
        public virtual int GetBranchCount()
        {
            return Get<BranchDao>().GetBranchCount();
        }

        public virtual List<Branch> GetAccountSettle(IPagerInfo info, string sqlFilter)
        {
            // info and sqlFilter go straight to the DAO, and the result is converted to a
            // DataTable and then mapped to Branch objects.
            DataTable dt = DbUtil.ConvertTable(Get<BranchDao>().GetAccountSettle(info, sqlFilter));
            return Session.ListFromTable<Branch>(dt);
        }

        public virtual List<Branch> GetDestBranch(IPagerInfo info, string sqlFilter, string OperId = "")
        {
            DataTable dt = DbUtil.ConvertTable(Get<BranchDao>().GetDestBranch(info, sqlFilter, OperId));
            return Session.ListFromTable<Branch>(dt);
        }



        public virtual List<Branch> ListAll()
        {
            return Session.ListAll<Branch>();
        }


        /// <summary>
        /// 机构下拉框
        /// </summary>
        public virtual DataTable GetCustBranchList()
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetCustBranchList());
        }
        /// <summary>
        /// 获取机构ID
        /// </summary>
        public virtual string GetSystemId(string POSBranchId)
        {
            return Get<BranchDao>().GetSystemId(POSBranchId);
        }

        /// <summary>
        /// 根据机构Id判断是否是配送管理
        /// </summary>
        public virtual bool IsDelivery(string BranchId)
        {
            // Any count above zero from the DAO means true; zero or a negative count gives false.
            if (Get<BranchDao>().IsDelivery(BranchId) > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 根据机构Id获取机构名称
        /// </summary>
        public virtual string GetBranchName(string BranchId)
        {
            return Get<BranchDao>().GetBranchName(BranchId);
        }
        /// <summary>
        /// 取得本部所有直属俱乐部仓
        /// </summary>
        public virtual DataTable GetWarehouse(string BranchId)
        {
            // The empty table created here is replaced by the DAO result; an exception from the
            // DAO call or the conversion is thrown on.
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTable(Get<BranchDao>().GetWarehouse(BranchId));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// 取得规则设置-老板可订货的机构
        /// </summary>
        public virtual DataTable GetStoreBranch(string BranchId)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTable(Get<BranchDao>().GetStoreBranch(BranchId));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// 获取业绩提成
        /// </summary>
        public virtual double GetLeagueUnpaidAccount(string branchId)
        {
            return Get<BranchDao>().GetLeagueUnpaidAccount(branchId);
        }

        public virtual Branch SearchById(string id)
        {
            id = BaseUtil.VarToStr(id);
            EntityParams param = new EntityParams();
            // Unlike the SearchBy lookups above, this builds its own filter on a.Id from the
            // VarToStr-normalised id.
            param.SqlFilter = "a.Id='" + EscapeSql(id) + "'";

            return this.Session.SearchByParams<Branch>(param);
        }

        public virtual DataTable GetBranchesByIds(string branchIds)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetBranchesByIds(branchIds));
        }

        public virtual void UpdateChildInfo(Branch entity)
        {
            // Only the entity's POSFlag, ParentId and Relation reach the DAO.
            Get<BranchDao>().UpdateChildInfo(entity.POSFlag, entity.ParentId, entity.Relation);
        }

        public virtual DataTable GetBranchesByIdAndName(string branchIdName)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetBranchesByIdAndName(branchIdName));
        }

        /// <summary>
        /// 取得指定操作员所属机构
        /// </summary>
        public virtual DataTable GetOperBranch(string operId, string SuperGrantFlag)
        {
            return DbUtil.ConvertTable(Get<BranchDao>().GetOperBranch(operId,SuperGrantFlag));
        }

        /// <summary>
        /// 取得有数经营品项
        /// </summary>
        public virtual DataTable GetYouShuItem(string BranchId)
        {
            // This DAO result is converted with ConvertTableFromReader, not with ConvertTable like
            // the other lookups.
            return DbUtil.ConvertTableFromReader(Get<BranchDao>().GetYouShuItem(BranchId));
        }

        [Transaction]
        public virtual void SaveYouShuItem(string BranchId, string ItemIdStr)
        {
            Get<BranchDao>().SaveYouShuItem(BranchId, ItemIdStr);
        }
        public virtual string GetBranchNames(string branchIds)
        {
            return Get<BranchDao>().GetBranchNames(branchIds);
        }
    }
}
