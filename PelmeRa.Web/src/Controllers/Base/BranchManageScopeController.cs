/*
 * Serves the store transfer-scope settings page on top of the generic sheet controller, whose
 * hooks it overrides. The list filter limits templates to what the signed-in operator may see.
 * Save and delete run validation and checks in the business layer. New templates are stamped with
 * the operator and time. A separate path turns a list of item/barcode pairs into detail rows, and
 * a lookup finds items by code or barcode for the grid.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using BelneFen;
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 门店可调拨范围设置
    /// </summary>
    public class BranchManageScopeController : SheetPageController<BranchManageScope>
    {
        protected override string GetFuncId()
        {
            return "0127";
        }
        /// <summary>
        /// 重载取得过滤条件存储过程
        /// </summary>
        /// <param name="obj"></param>
        protected override string OnSqlFilter(dynamic obj)
        {
            // When no query object arrives, " 1=1 " is returned and the list is not restricted.
            string strSql = " 1=1 ";
            if (obj != null)
            {
                string filter = " 1=1 ";
                if (obj.Id != null)
                {
                    SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(obj.Id));
                }
                if (obj.Name != null)
                {
                    SqlUtil.AndQDoubleLike(ref filter, "a.Name", BaseUtil.VarToStr(obj.Name));
                }
                // Single quotes are doubled so the operator id can sit inside the SQL string
                // literals below.
                string operId = Convert.ToString(Sess.User.ID).Replace("'", "''");
                // A template is shown if the operator's SuperGrantFlag is '1', or its id is a
                // ManageScope of a branch returned by Sys_Fn_Select_OperatorBranch for this
                // operator, or no branch uses it as ManageScope at all.
                filter = filter + " AND ((SELECT SuperGrantFlag FROM dbo.Operator {WHERE} id = '" + operId + "') = '1'   OR (  a.id IN (  SELECT ManageScope FROM branch {WHERE} id IN ( SELECT branchid FROM Sys_Fn_Select_OperatorBranch('" + operId + "')) ) )   OR a.id NOT IN (SELECT DISTINCT ManageScope FROM branch)) ";
                strSql = filter;
            }
            return strSql;
        }
        protected override PowerItem GetLoadPower()
        {
            var power = base.GetLoadPower();
            // Approval is turned off for this page whatever the base permission allows.
            power.CanApprove = false;
            return power;
        }
        protected override void OnSaveEntity(BranchManageScope entity)
        {
            // The entity is not passed on; the business layer's CheckSave is called with no
            // arguments.
            EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.CheckSave();
        }

        /// <summary>
        /// 新增实体类
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(BranchManageScope entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
        }


        protected override ObjResult OnValidate(BranchManageScope entity)
        {
            // Status starts at 0 and only becomes 1 after every check passes, so each early return
            // reports failure with its message.
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据没有明细，不能保存。";
                return result;
            }
            // The id and name uniqueness checks run only for new templates; edits of existing ones
            // skip them.
            if (entity.IsNewEntity)
            {
                //存在ID不能新增
                if (EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "模板编码已经存在。";
                    return result;
                }

                //存在名称不能新增
                if (EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.IsExistName(entity.Id, entity.Name))
                {
                    result.Msg = "模板名称已经存在。";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 删除校验
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            string errMsg;
            // CheckDelete supplies both the verdict and the message shown when deletion is
            // refused.
            if (!EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.CheckDelete(id, out errMsg)){
                result.Msg = errMsg;
                return result;
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 重写获取ById方法
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // Id holds several selections joined by ';', each as itemId#barcode; see
            // GetItemBySheetType.
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        /// <summary>
        /// 根据SheetType获取默认值值
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id,object param)
        {
            //id通过切割
            var selectItemList = id.Split(';');
            foreach (string selectItem in selectItemList)
            {
                // Indexing [1] requires every segment to contain '#'. For example
                // "1001#690123;1002#690456" gives items 1001 and 1002 with barcodes 690123 and
                // 690456.
                var itemId = selectItem.Split('#')[0];
                var barcode = selectItem.Split('#')[1];
                var itemUnit = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.GetItemBarcodeUnitPrice("ALL", barcode, "", "", "");
                var item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);
                // An item id that does not load adds no row and raises no message.
                if (item != null)
                {
                    DataRow row = dt.NewRow();
                    row["ItemId"] = item.Id;
                    row["Barcode"] = item.Barcode;
                    row["ItemName"] = item.Name;
                    row["UnitId"] = item.UnitId;
                    row["UnitName"] = item.UnitName;
                    row["Size"] = item.Size;
                    row["ItemClsName"] = item.ClsName;
                    row["ItemBrandName"] = item.BrandName;
                    // Columns made by GetTable hold strings, so the item's price is stored as text
                    // with four decimals, for example 12.5 becomes "12.5000".
                    row["RetailPrice"] = item.RetailPrice.ToString("f4");
                    //如果包装单位有货品  替换掉一些值
                    if (itemUnit != null)
                    {
                        row["Barcode"] = itemUnit.Barcode;
                        row["ItemName"] = itemUnit.BarcodeName;
                        row["UnitId"] = itemUnit.UnitId;
                        row["UnitName"] = itemUnit.UnitName;
                        row["Size"] = itemUnit.Size;
                        row["RetailPrice"] = itemUnit.RetailPrice;
                    } 
                    dt.Rows.Add(row);
                }
            }

            var msg = string.Empty;
            
            return new ObjResult { Msg = msg, Data = dt };
        }

        /// <summary>
        /// 表格数据源
        /// </summary>
        /// <returns></returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // Decoding this empty SelectItemParams document gives a parameter object with default
            // values, which is then filled in below.
            var emptyFilter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var entityParams = new EntityParams();
            // Page 0 with page size 1, so at most one matching item comes back.
            entityParams.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 1
            };
            entityParams.SqlFilter = emptyFilter;
            var param = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "MS";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;

            //首先判断该货品编码/条码是否存在且合法，且是否为唯一存在
            string fieldValue = obj.QueryParam.FieldValue;
            var barcodeTable = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(fieldValue, false, "", "");
            // Exactly one match for the typed code or barcode narrows the query to that barcode.
            // Zero or several matches fall through to the clause built by Share.GetValueToSql with
            // "cb".
            if (barcodeTable.Rows.Count == 1)
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'", Convert.ToString(barcodeTable.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                param.SQL = Share.GetValueToSql(fieldValue, "cb");
            }
            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, param);
        }
        
        /// <summary>
        /// These column names must match the ones GetItemBySheetType writes. Each column is added
        /// by name only, so it holds strings.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("ItemClsName");
            dt.Columns.Add("ItemBrandName");
            dt.Columns.Add("RetailPrice");
            return dt;
        }
    }
}
