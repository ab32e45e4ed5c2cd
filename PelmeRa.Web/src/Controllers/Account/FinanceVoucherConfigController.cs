/*
 * Manages the per-sheet-type voucher configuration screens on top of the generic tree-page
 * controller. The navigation tree is built from the sheet-type rows returned by SubjectFinanceBiz
 * and reshaped into Id/Name/count rows. The base class calls the override hooks: OnSqlFilter
 * builds the list query, OnNewEntity fills defaults, OnValidate gates saving, OnSaveEntity
 * normalizes keys, and OnLoadPage supplies dropdown data.
 */
#region
using System;
using System.Data;
using System.Text;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using System.Web.Mvc;
using System.Collections.Generic;
using PelmeRa.Model;
#endregion

namespace PelmeRa.Web.Controllers.Account
{
    public class FinanceVoucherConfigController : TreePageController<VoucherSheetConfig>
    {
        #region 基本的增删改查

        /// <summary>
        ///     得到当前Controller 的功能编号
        /// </summary>
        protected override string GetFuncId()
        {
            return "0984";
        }

        protected override PowerItem GetLoadPower()
        {
            var funcid = this.GetFuncId();
            var powerItem = this.GetPowerItemByFuncId(funcid);
            // The list is comma-delimited, so the id is wrapped in commas to match only whole
            // entries: ",0984," is found in ",0984,1001," but not in ",10984,".
            if (getPertinentList().IndexOf("," + funcid + ",") >= 0) {
                powerItem.CanPertinent = true;
            } else {
                powerItem.CanPertinent = false;
            }
            // Delete is enabled whatever the permission lookup returned.
            powerItem.CanDelete = true;
            return powerItem;
        }

        #endregion

        #region 导航树

        public override global::System.Data.DataTable GetTreeData(object obj)
        {  
            // "1 = 1" matches every row, so the root request lists all sheet types.
            string filterExpression = string.Format("1 = 1");
            return GenerateTable(filterExpression);
        }

        /// <summary>
        /// 处理TreeView展开时下级节点的查询
        /// </summary>
        public override DataTable GetTreeData(string id) {
            // Expanding a node keeps only the rows whose SheetType equals the node id.
            string filterExpression = string.Format("SheetType = '{0}'", id);
            return GenerateTable(filterExpression);
        }

        /// <summary>
        /// Copies SheetType into Id and SheetTypeName into Name, with count fixed at 0. An empty
        /// filter returns the three columns with no rows.
        /// </summary>
        private DataTable GenerateTable(string filterExpression) {
            var dt = new DataTable();
            dt.Columns.Add("Id");
            dt.Columns.Add("Name");
            dt.Columns.Add("count");

            if (!string.IsNullOrEmpty(filterExpression)) {
                var data = SubjectFinanceBiz.Proxy.GetTreeViewInfoByVoucherSheetType ();
                var select = data.Select(filterExpression);
                foreach (DataRow subject in select)
                {
                    var newRow = dt.NewRow();
                    newRow["Id"] = subject["SheetType"];
                    newRow["Name"] = subject["SheetTypeName"];
                    newRow["count"] = 0;
                    dt.Rows.Add(newRow);
                }
            }
            return dt;
        }

        #endregion

        #region 基类接口实现
         
        /// <summary>
        /// Returns " 1=1 " when both fields are empty, so later " and ..." clauses always append
        /// cleanly.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj) {
            //得到查询条件
            string sheetTypeId = obj.Id;
            string sheetTypeName = obj.SheetTypeName;

            //创建查询语句
            var sql = new StringBuilder(" 1=1 ");
            if (!string.IsNullOrEmpty(sheetTypeId)) {
                // Quotes are doubled before insertion, so O'Neil becomes O''Neil inside the LIKE
                // literal.
                sql.AppendFormat(" and Id like'%{0}%' ", BaseUtil.VarToStr(sheetTypeId).Replace("'", "''"));
            }
            if (!string.IsNullOrEmpty(sheetTypeName))
            {
                sql.AppendFormat( " and v.SheetName like'%{0}%' ",BaseUtil.VarToStr(sheetTypeName).Replace("'", "''"));
            }
            return sql.ToString();
        }

        /// <summary>
        /// The new entity takes the sheet type id and name only when the request carries a
        /// sheetTypeId that loads. It always starts with exactly one entry at Sequence 1.
        /// </summary>
        protected override void OnNewEntity(VoucherSheetConfig entity) {

            dynamic o = ExtSessions.Request(this);
            string sheetTypeId =  o.sheetTypeId;
           
            if (!string.IsNullOrEmpty(sheetTypeId))
            {
                var sheetType = VoucherSheetTypeBiz.Proxy.Load(sheetTypeId);
                if (sheetType != null)
                {
                    entity.Id = sheetTypeId;
                    entity.SheetTypeName = sheetType.SheetTypeName;
                }
            }
            entity.VoucherType = "记";
            entity.VoucherSummary ="";
            entity.VoucherSummaryDesc ="";
            entity.Entities =  new List<VoucherSheetConfigEntry>();
            entity.Entities.Add(new VoucherSheetConfigEntry()
            {
                Sequence = 1, 
                Direction = "C", 
                MoneyType = "S",
                TaxType = "H",
            });
        }

        /// <summary>
        /// Status stays 0 and Msg is set on the first failing check. Status becomes 1 only after
        /// every check passes.
        /// </summary>
        protected override ObjResult OnValidate(VoucherSheetConfig entity)
        {
            var retVal = new ObjResult {Status = 0};
              // The duplicate check runs only for new entities and uses the decoded id, the same
              // form that OnSaveEntity stores.
              if (entity.IsNewEntity &&  VoucherSheetConfigBiz.Proxy.IsExistId(entity.Id.DecodeKeyAsStr()))
            {
                retVal.Msg = "该单据已经存在配置信息！";
                return retVal;
            }
            if (!WebUI.LenValidate(entity.VoucherSummaryDesc, 120))
            {
                retVal.Msg = "备注长度不能超过120位字符（60个汉字）！";
                return retVal;
            }
            // Every entry needs a subject id, and the first empty one stops validation.
            foreach (var detail in entity.Entities)
            {
                if (string.IsNullOrEmpty(detail.VoucherSubjectId))
                {
                    retVal.Msg += "科目编码不能为空！";
                    return retVal;
                }
            }
            retVal.Status = 1;
            return retVal;
        }

        protected override void OnSaveEntity(VoucherSheetConfig entity) {
            // The id is decoded here, so the saved key matches the one checked for duplicates in
            // OnValidate.
            entity.Id = entity.Id.DecodeKeyAsStr();
            foreach (var detail in entity.Entities)
            {
                detail.VoucherSubjectId = BaseUtil.VarToStr(detail.VoucherSubjectId);
             }
        }

        protected override object OnLoadPage(VoucherSheetConfig entity)
        {
            // The page receives the voucher-type list as voucherType.
            return new
            {
                voucherType = DictBiz.Proxy.ListFianceVoucherType()
            };
        }
        #endregion
    }
}
