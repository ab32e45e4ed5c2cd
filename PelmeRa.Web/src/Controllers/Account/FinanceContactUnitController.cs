///<summary>
///往来单位
///</summary>
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using System.Data;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Account;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// Drives a tree-plus-list page of AccountProject records. The tree's top level is built from
    /// project types with their counts, and its children are the projects of one type. A clicked
    /// node becomes a SQL filter fragment for the list.
    /// </summary>
    public class FinanceContactUnitController : TreePageController<AccountProject>
    {
        protected override string GetFuncId()
        {
            return "0982";
        }

        #region 加载树

        /// <summary>
        /// Both tree levels share this four-column shape, so the client reads every node the same
        /// way. Only type nodes fill "count"; item nodes leave it empty.
        /// </summary>
        private DataTable CreateTable()
        {
            DataTable dtTree = new DataTable();
            dtTree.Columns.Add(new DataColumn("Id"));
            dtTree.Columns.Add(new DataColumn("Name"));
            dtTree.Columns.Add(new DataColumn("type"));//类别，type大类，item具体客户
            dtTree.Columns.Add(new DataColumn("count"));
            return dtTree;
        }

        /// <summary>
        /// Builds the root level from the first table of one dataset call, which must hold
        /// ProTypeId, ProTypeName and CNT. Each type row becomes one "type" node, and CNT is copied
        /// into "count" as is.
        /// </summary>
        public override DataTable GetTreeData(object obj)
        {
            DataSet ds = AccountProjectBiz.Proxy.GetAccountProjectTypeAndAccountProjectInfo();
            DataTable dtType = ds.Tables[0];
            DataTable dtInfo = ds.Tables[1];
            DataTable dtTree = CreateTable();

            foreach (DataRow dr1 in dtType.Rows)
            {
                DataRow newRow = dtTree.NewRow();
                newRow["Id"] = dr1["ProTypeId"];
                newRow["Name"] = dr1["ProTypeName"];
                newRow["type"] = "type";
                newRow["count"] = dr1["CNT"];
                dtTree.Rows.Add(newRow);
            }
            return dtTree;
        }

        /// <summary>
        /// Loads the children of one type id. Each project becomes an "item" node holding its Id
        /// and AccountProName. If the id has no projects, the result is an empty table that still
        /// has all four columns.
        /// </summary>
        public override DataTable GetTreeData(string id)
        {
            List<AccountProject> acctProj = AccountProjectBiz.Proxy.ListEntityBy(id);

            DataTable accountProj = CreateTable();
            foreach (AccountProject dr2 in acctProj)
            {
                DataRow newRow = accountProj.NewRow();
                newRow["Id"] = dr2.Id;
                newRow["Name"] = dr2.AccountProName;
                newRow["type"] = "item";
                accountProj.Rows.Add(newRow);
            }
            return accountProj;
        }

        /// <summary>
        /// Turns the selected node into an AND clause for the list query. A "type" node filters on
        /// AccountProType and an "item" node filters on Id. If the id or type is empty, or the type
        /// is any other value, it returns an empty string and no filter is added.
        /// </summary>
        protected override string OnTreeFilter(dynamic obj)
        {
            string where = string.Empty;
            string treeNodeId = obj.treeNodeId;
            string type = obj.type;

            if (!string.IsNullOrEmpty(treeNodeId) && !string.IsNullOrEmpty(type))
            {
                // Doubles each single quote so the id stays inside the quoted SQL literal. For
                // example, a'b becomes a''b.
                string safeNodeId = treeNodeId.Replace("'", "''");
                if (type == "type")
                {
                    where = string.Format(" AND AccountProType = '{0}' ", safeNodeId);
                }
                else if (type == "item")
                {
                    where = string.Format(" AND Id = '{0}' ", safeNodeId);
                }
            }
            return where;
        }
        #endregion

        /// <summary>
        /// Runs its checks in order, and the first failure returns Status 0 with Msg set. The type
        /// must be present before the uniqueness checks, because the key is read from it.
        /// </summary>
        protected override ObjResult OnValidate(AccountProject entity)
        {
            ObjResult r = new ObjResult { Status = 0 };

            //非空判断
            if (string.IsNullOrEmpty(entity.AccountProType))
            {
                r.Msg = "系统往来单位类型不能为空！";
                return r;
            }

            //编号、名称的唯一性 判断
            if (entity.IsNewEntity)
            {
                //取出 [] 中的编号
                string key = entity.AccountProType.DecodeKeyAsStr().Trim();
                // Code and name uniqueness is checked only for new entities, so edits skip both
                // checks. The name check uses the partner name, AccountProName.
                string id = entity.AccountProId;
                //编号是否已经存在
                if (AccountProjectBiz.Proxy.IsExistId(id.VarToStr(), key))
                {
                    r.Msg = "系统往来单位编码已经存在！";
                    return r;
                }

                //名称存在
                if (AccountProjectBiz.Proxy.IsExistName(id.VarToStr(), entity.AccountProName.VarToStr()))
                {
                    r.Msg = "系统往来单位名称已经存在！";
                    return r;
                }
            }

            //往来单位编码 最长 10 个汉字即 不能超过20位
            if (!string.IsNullOrEmpty(entity.AccountProCode) && entity.AccountProCode.Length > 10)
            {
                r.Msg = "往来单位编码长度不超过20位字符(10个汉字)";
                return r;
            }


            // Reached only when every earlier check has passed.
            r.Status = 1;
            return r;
        }
    }
}
