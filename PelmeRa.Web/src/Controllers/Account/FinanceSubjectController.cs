/*
 * Serves the finance-subject tree page: it builds SQL filters for the grid and tree queries, turns
 * subject rows into Id/Name/count tables for tree nodes, and fills in, normalises and validates a
 * SubjectFinance entity around the base controller's new, load and save steps. The tree is flat
 * data linked by SubParentID, and rows with an empty SubParentID are the roots. Saving runs
 * OnSaveEntity, which decodes the parent key, derives the subject type and level from it, and
 * stamps the subject Id onto every child list. The interfaceType setting is loaded once per
 * controller instance and picks how levels below the second are counted.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text;
using PelmeRa.Bll;
using PelmeRa.Model;
using LanteTec.Model;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using PelmeRa.Web.Models;
using System.Data;
using ZalvoRa.Core;
namespace PelmeRa.Web.Controllers.Account
{
    public class FinanceSubjectController : PelmeRa.Web.Controllers.Page.TreePageController<PelmeRa.Model.Account.SubjectFinance>
	{
		/// <summary>
		/// 菜单的功能Id
		/// </summary>
		/// <returns></returns>
		protected override string GetFuncId()
		{
			return "0983";
		}
	
		#region 重写实体列表控制器的OnSqlFilter
		/// <summary>
		/// 查询功能过滤，前台的查询参数在这里实现查询功能
		/// </summary>
		/// <param name="obj">datagrid表格参数</param>
		/// <returns>返回</returns>
		protected override string OnSqlFilter(object obj)
		{
			// Both values come from the grid's query object. A null or empty value adds no
			// condition.
			string strSubjectId = ((dynamic)obj).Id;
			string strSubjectName = ((dynamic)obj).Name;
			
			// The base condition always drops rows with an empty SubparentId, so root nodes never
			// show in the grid.
			StringBuilder strSql = new StringBuilder(" 1=1 AND SubparentId<>'' ");
			if (!string.IsNullOrEmpty(strSubjectId))
			{
				// This is a prefix match on the code, so "1122" also finds "112201". Single quotes
				// are doubled before they go into the SQL text.
				strSql.AppendFormat(" and Id like'{0}%' ", BaseUtil.VarToStr(strSubjectId).Replace("'", "''"));
			}
			if (!string.IsNullOrEmpty(strSubjectName))
			{
				// The name is matched anywhere in SubName.
				strSql.AppendFormat(" and SubName like'%{0}%' ", BaseUtil.VarToStr(strSubjectName).Replace("'", "''"));
			}
			return strSql.ToString();

		}
		#endregion
		
		//树的sql
        protected override string OnTreeFilter(object obj)
        {
            string strSubParentId = ((dynamic)obj).SubParentID;
 			
            string filterSql = "";
            if (!string.IsNullOrEmpty(strSubParentId))
            {
            	// This keeps the chosen node and its direct children, not deeper descendants. With
            	// no parent given, the filter stays empty.
            	filterSql += string.Format("AND (SubParentID = '{0}' OR Id = '{0}')", strSubParentId.Replace("'", "''"));
            }
            return filterSql;
        }
		
		/// <summary>
		/// Returns the root level of the tree, the rows whose SubParentID is empty.
		/// </summary>
		public override System.Data.DataTable GetTreeData(object obj)
        {
			//SQL查询条件
			string filterExpression = string.Format("SubParentID = ''");
			
			return GenerateTable(filterExpression);
        }
		#region 重写GetTreeData方法
		/// <summary>
		/// 重写GetTreeData方法
		/// </summary>
		/// <param name="id">树节点ID</param>
		/// <returns>返回实体集合数据源</returns>
        public override System.Data.DataTable GetTreeData(string id)
        {
            //SQL查询条件
            string filterExpression = string.Format("SubParentID = '{0}'", id);

            // Returns the direct children of the node with the given id.
            return GenerateTable(filterExpression);
        }
		#endregion

		#region GenerateTable
		/// <summary>
		/// 生成树型结构
		/// </summary>
		/// <param name="filterExpression">SQL查询条件</param>
		/// <returns></returns>
        private System.Data.DataTable GenerateTable(string filterExpression)
        {
			// Every node table has these three text columns, whatever the source columns are
			// called.
			DataTable table = new DataTable();
			table.Columns.Add("Id");
			table.Columns.Add("Name");
			table.Columns.Add("count");
			
            //构造遍历数据集合的筛选表达式
            
            if (!string.IsNullOrEmpty(filterExpression))
            {
                // The whole subject tree view is fetched, then narrowed in memory with
                // DataTable.Select and the given expression.
                DataRow[] rows = SubjectFinanceBiz.Proxy.GetTreeViewInfoBySubjectFinance().Select(filterExpression);
                foreach (DataRow info in rows)
                {
                    DataRow row = table.NewRow();
	                	
	                row["Id"] = info["Id"];
		            row["Name"] = info["SubName"];
				    // SubName is renamed to Name and CNT to count. An empty filter gives a table
				    // with columns and no rows.
				    row["count"] = info["CNT"];
	                
	                table.Rows.Add(row);
	                
                }
            }
            return table;
        }
		#endregion

        #region 给新增加的实体初始化数据
        /// <summary>
        /// 给新增加的实体初始化数据
        /// </summary>
        /// <param name="entity">实体类</param>
        protected override void OnNewEntity(SubjectFinance entity)
        {
        	// The parent id comes from the request, not from the entity. It is set only if that
        	// parent still loads, so a stale id leaves the entity without a parent.
        	dynamic request = Global.ExtSessions.Request(this);
        	
        	string subParentID = request.subParentID;
	        if(!string.IsNullOrEmpty(subParentID))
	        {
	        	SubjectFinance sbj = SubjectFinanceBiz.Proxy.Load(subParentID);
	        	if(sbj!=null)
	        	{
	        		entity.SubParentID = subParentID;
	        		entity.SubParentName = sbj.SubName;
	        	}
	        }
	        
            // Null flags default to "N", while flags that are already set keep their value.
            // SubAbout is always reset to "N" for a new record.
            if (entity.IsGroupByPro == null) { entity.IsGroupByPro = "N"; }
            if (entity.HasBankAccount == null) { entity.HasBankAccount = "N"; }
            if (entity.HasDepositItem == null) { entity.HasDepositItem = "N"; }
            entity.SubAbout = "N";
        }
        #endregion

        #region 装载一个实体
        /// <summary>
        /// 装载一个实体
        /// </summary>
        /// <param name="entity">实体类</param>
        protected override void OnLoadEntity(SubjectFinance entity)
        {
            // Old records with null flags get the same "N" defaults as new ones, so the form shows
            // a definite value.
            if (entity.IsGroupByPro == null) { entity.IsGroupByPro = "N"; }
            if (entity.HasBankAccount == null) { entity.HasBankAccount = "N"; }
            if (entity.HasDepositItem == null) { entity.HasDepositItem = "N"; }
        }
        #endregion

        #region OnSaveEntity 实体保存操作
        /// <summary>
        /// 实体保存操作
        /// </summary>
        /// <param name="entity">实体类</param>
        protected override void OnSaveEntity(SubjectFinance entity)
        {
        	//解密父ID
        	entity.SubParentID = entity.SubParentID.DecodeKeyAsStr();
            //父类科目
            SubjectFinance info = SubjectFinanceBiz.Proxy.Load(entity.SubParentID);
            // The parent key must be decoded before this lookup and before the length checks
            // below. If the parent is missing, SubParentName is null.
            entity.SubParentName = info != null ? info.SubName : null;
            //科目类别

            if (entity.SubParentID.Trim().Length==1)
            {
                // If the parent code is one character long, the parent itself is the subject type.
                entity.SubType = entity.SubParentID;
                entity.SubTypeName = entity.SubParentName;
            }
            else if(entity.SubParentID.Trim().Length == 4)
            {
            	// Otherwise the type key is decoded from the text returned for the parent, and
            	// that text with "[key]" removed becomes the type name.
            	string name = SubjectFinanceBiz.Proxy.GetSubjectTypeInfo(entity.SubParentID);
                entity.SubType = name.DecodeKeyAsStr().Trim();
                entity.SubTypeName = name.Replace("[" + entity.SubType + "]", "").Trim();
            }
            else
            {
	            string name = SubjectFinanceBiz.Proxy.GetSubjectTypeInfo(entity.SubParentID);
                entity.SubType = name.DecodeKeyAsStr().Trim();
                entity.SubTypeName = name.Replace("["+entity.SubType+"]","").Trim();
            }

            //科目级次（一级科目为1）
            int level = 0;
            
            if (entity.SubParentID.Trim().Length == 1)
            {
            	// A parent code of length 1 gives level 1, and a parent code of length 4 gives
            	// level 2.
            	level = 1;
            }
            else if(entity.SubParentID.Trim().Length == 4)
            {
            	level = 2;
            }
            else
            {
	            int interfaceInt = 0;
				int.TryParse(interfaceType.Value,out interfaceInt);
				
				// A setting value of "1" means dotted codes. For example, a parent at level 2
				// gives a child at level 3, and with no parent level the Id "1122.01.02" has 2
				// dots, so its level is 3.
				if (interfaceType.Value == "1")
	            {
		        	if (entity.SubParentID.Length > 1)
		            {
		            	level = (info != null ? info.SubLevel : 0) + 1;
		            }
		            else
		            {
		                level = entity.Id.Trim().Length - entity.Id.Trim().Replace(".", "").Length + 1;
		            }
	            }
	            else
	            {
	            	// Without that setting, the level is (Id length − 2) / 2 in integer division.
	            	// For example, the Id "112201" gives (6 − 2) / 2 = 2.
	            	level = Convert.ToInt32((entity.Id.Trim().Length-2)/2);
	            }
            }
            entity.SubLevel = level;

            // HasAccountPro is always cleared on save.
            entity.HasAccountPro = string.Empty;
            // Only the child list that matches SubAbout is rewritten: "I" for item classes, "S"
            // for sell ways, "P" for pay ways. Lists for other modes are left unchanged.
            if (entity.SubAbout == "I")
            {
                if (entity.SubItemCls != null)
                {
                    entity.SubItemCls = entity.SubItemCls.Select(x =>
                                                                   {
                                                                   	x.SubjectId = entity.Id;
                                                                   	// Each row is linked to this subject's Id, and its
                                                                   	// key field is decoded from the form value.
                                                                   	x.ItemClsId = x.ItemClsId.DecodeKeyAsStr();
                                                                   	return x;
                                                                   }).ToList();
                }
            }
            else if (entity.SubAbout == "S")
            {
                if (entity.SubSellWay != null)
                {
                    entity.SubSellWay = entity.SubSellWay.Select(x =>
                                                                   {
                                                                   	x.SubjectId = entity.Id;
                                                                   	x.SellWay = x.SellWay.DecodeKeyAsStr();
                                                                   	return x;
                                                                   }).ToList();
                }
            }
            else if (entity.SubAbout == "P")
            {
                if (entity.SubPayWay != null)
                {
                    entity.SubPayWay = entity.SubPayWay.Select(x =>
                                                                 {
                                                                 	x.SubjectId = entity.Id;
                                                                 	x.PayWay = x.PayWay.DecodeKeyAsStr();
                                                                 	return x;
                                                                 }).ToList();
                }
            }


            // The bank account and deposit item lists are rewritten only when their flag is "Y".
            if (entity.HasBankAccount == "Y")
            {
                if (entity.SubBankAccount != null)
                {
                    entity.SubBankAccount = entity.SubBankAccount.Select(x =>
                                                                           {
                                                                           	x.SubjectId = entity.Id;
                                                                           	x.BankId = x.BankId.DecodeKeyAsStr();
                                                                           	return x;
                                                                           }).ToList();
                }
            }

            if (entity.HasDepositItem == "Y")
            {
                if (entity.SubDepositItem != null)
                {
                    entity.SubDepositItem = entity.SubDepositItem.Select(x =>
                                                                           {
                                                                           	x.SubjectId = entity.Id;
                                                                           	x.DepositItemId = x.DepositItemId.DecodeKeyAsStr();
                                                                           	return x;
                                                                           }).ToList();
                }
            }
			
            // Entries are renumbered 1, 2, 3… in list order, so earlier Sequence values from the
            // client are replaced.
            if (entity.Entries != null)
            {
            	int sequence = 0;
            	entity.Entries = entity.Entries.Select(x =>
                                                               {
                                                               	x.SubjectId = entity.Id;
                                                               	x.ProId = x.ProId.DecodeKeyAsStr();
                                                               	x.Sequence = ++sequence;
                                                               	return x;
                                                               }).ToList();
            }
        }
        #endregion
		
		#region OnValidate
		/// <summary>
        /// 数据验证
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        protected override ObjResult OnValidate(SubjectFinance entity)
        {
            ObjResult objR = new ObjResult();
            // Status starts at 0 (failure). The first failed check returns at once with its
            // message, and Status becomes 1 only when every check passes.
            objR.Status = 0;
            //新增记录的时候验证科目编码是否存在
            if (entity.IsNewEntity)
            {
                // The code must be unique only for new records. The name check below runs on every
                // save and passes the Id along with the name.
                if (SubjectFinanceBiz.Proxy.IsExistId(entity.Id.VarToStr()))
                {
                    objR.Msg = "科目编码已经存在！";
                    return objR;
                }
            }
            //验证科目名称是否存在
            if (SubjectFinanceBiz.Proxy.IsExistName(entity.Id, entity.SubName.VarToStr()))
            {
                objR.Msg = "科目名称已经存在！";
                return objR;
            }
            //验证科目名称的长度是否合法
            if (entity.SubName.VarToStr().Length > 20)
            {
                // The name must be 20 characters or fewer. An empty or null name passes this
                // check.
                objR.Msg = "科目名称长度不能超过20位！";
                return objR;
            }

            //运营科目的验证
            if (entity.SubItemCls == null || entity.SubItemCls.Count == 0)
            {
                // An empty or null list fails only when the matching mode or flag selects it. For
                // example, SubAbout "I" needs at least one item class.
                if (entity.SubAbout == "I")
                {
                    objR.Msg = "请选择商品类别！";
                    return objR;
                }
            }

            if (entity.SubSellWay == null || entity.SubSellWay.Count == 0)
            {
                if (entity.SubAbout == "S")
                {
                    objR.Msg = "请选择销售类型！";
                    return objR;
                }
            }

            if (entity.SubPayWay == null || entity.SubPayWay.Count == 0)
            {
                if (entity.SubAbout == "P")
                {
                    objR.Msg = "请选择付款方式！";
                    return objR;
                }
            }

            if (entity.SubBankAccount == null || entity.SubBankAccount.Count == 0)
            {
                if (entity.HasBankAccount == "Y")
                {
                    objR.Msg = "请选择银行账号！";
                    return objR;
                }
            }

            if (entity.SubDepositItem == null || entity.SubDepositItem.Count == 0)
            {
                if (entity.HasDepositItem == "Y")
                {
                    objR.Msg = "请选择存款项目！";
                    return objR;
                }
            }

            objR.Status = 1;
            return objR;
        }

		/// <summary>
		/// This setting is read when the controller is created, and OnSaveEntity reads its Value to
		/// choose how deeper levels are counted.
		/// </summary>
		private SysSetting interfaceType = SysSettingBiz.Proxy.Load("Finance_Interface_Type");

		#endregion
    }
}
