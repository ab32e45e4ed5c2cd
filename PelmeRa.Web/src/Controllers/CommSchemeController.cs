/*
 * Serves commission scheme sheets through the base sheet page controller by overriding its hooks
 * for the list filter, validation, saving, pick lists and detail row building. OnSqlFilter turns
 * the list page's query object into a SQL WHERE fragment. OnValidate runs before OnSaveEntity,
 * which sets the sheet number and parent keys on the role, branch and detail lists. GetPickData
 * hands pick requests to the item, brand or class pick controllers. OnGetDataById turns the picked
 * keys into detail rows shaped by CreateTableByMode.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;


using LanteTec.Model;

using ZalvoRa.Core;

using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;



using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;


namespace PelmeRa.Web.Controllers
{
    public class CommSchemeController : PelmeRa.Web.Controllers.Page.SheetPageController<AssCommScheme>
    {
        protected override string OnSqlFilter(dynamic obj)
        {

            string keyWords = obj.SchemeName;
            // A CommType of "0" becomes empty, so AndQSame below adds no type condition and the
            // list shows every type for the page.
            string commType = obj.CommType == "0"?"": obj.CommType;
            string branchId = obj.BranchId;

            string pageType = obj.PageType; //RD:批发提成; RB:零售提成

            // Starts from an always-true clause so each later condition can be appended with " and
            // ". A PageType other than "RD" or "RB" returns only this clause, so no other filter
            // applies.
            string result = "1 = 1 ";

            if (pageType == "RD")
            {
                result += " and a.CommissionType in ('6','7','8')";
                SqlUtil.AndQDoubleLike(ref result, "a.Name", keyWords);
                SqlUtil.AndQSame(ref result, "a.CommissionType", commType);
                
                if (!string.IsNullOrEmpty(branchId))
                {
                    // The subquery counts a grant whose BranchId is '*' as matching every branch,
                    // so schemes granted that way show for any branch picked. Quotes in the branch
                    // id are doubled before it is put into the string.
                    result += string.Format(" and b.SheetId in (select distinct SheetId from SheetBranchGrant a inner join Branch b on (a.BranchId=b.Id or a.BranchId='*') and b.Id='{0}')", branchId.Replace("'", "''"));
                }
            }

            if (pageType == "RB")
            {
                result += " and a.CommissionType in ('1','2','3','5')";
                SqlUtil.AndQDoubleLike(ref result, "a.Name", keyWords);
                SqlUtil.AndQSame(ref result, "a.CommissionType", commType);

                if (!string.IsNullOrEmpty(branchId))
                {
                    result += string.Format(" and b.SheetId in (select distinct SheetId from SheetBranchGrant a inner join Branch b on (a.BranchId=b.Id or a.BranchId='*') and b.Id='{0}')", branchId.Replace("'", "''"));
                }
            }
           

            return result;
        }

        /// <summary>
        /// 保存数据之前对数据进行验证
        /// </summary>
        protected override ObjResult OnValidate(AssCommScheme entity)
        {
            ObjResult result = new ObjResult { Status = 0 };

            if (entity.RoleList == null || entity.RoleList.Count == 0)
            {
                result.Msg = "必须指定角色范围。";
                return result;
            }

            if (entity.Details == null || entity.Details.Count == 0)
            {
                result.Msg = "没有明细，不能保存";
                return result;
            }

            // Always true once the check at the top of the method has passed.
            if (entity.RoleList != null && entity.RoleList.Count() > 0)
            {
                // Loads the roles held by other schemes of type '5'. The Id<>'...' clause leaves
                // out the scheme being saved, so re-saving an existing scheme does not clash with
                // itself. A new scheme with a null Id becomes Id<>''.
                DataTable dt = AssCommSchemeBiz.Proxy.GetRoleByCommType(" and CommissionType='5' and Id<>'" + (entity.Id ?? "").Replace("'", "''") + "'");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < entity.RoleList.Count(); i++)
                    {
                        // Checks each role in the scheme against the loaded roles in memory and
                        // fails on the first match, so the message names only that role.
                        if (dt.Select(string.Format(" RoleId='{0}'", entity.RoleList[i].RoleId)).Length > 0)
                        {
                            result.Msg = string.Format("角色[{0}]已存在按店长提成方案中", entity.RoleList[i].RoleId);
                            return result;
                        }
                    }
                }

                // Stays an empty table unless the scheme's own type is 6, 7 or 8. For any other
                // type the next check finds no rows and skips the second role test.
                DataTable dtRD = new DataTable();
                if (entity.CommissionType == "6" || entity.CommissionType == "7" || entity.CommissionType == "8")
                     dtRD = AssCommSchemeBiz.Proxy.GetRoleByCommType(" and (CommissionType='6' or CommissionType='7' or CommissionType='8') and Id<>'" + (entity.Id ?? "").Replace("'", "''") + "'");
                if (dtRD.Rows.Count > 0)
                {
                    for (int i = 0; i < entity.RoleList.Count(); i++)
                    {
                        if (dtRD.Select(string.Format(" RoleId='{0}'", entity.RoleList[i].RoleId)).Length > 0)
                        {
                            result.Msg = string.Format("提成角色[{0}]已存在批发提成方案中", entity.RoleList[i].RoleId);
                            return result;
                        }
                    }
                }
            }

            result.Status = 1;

            return result;
        }

        /// <summary>
        /// 保存主表
        /// </summary>
        protected override void OnSaveEntity(AssCommScheme entity)
        {
            // Only a new sheet gets an Id, so an existing scheme keeps its number. The Id must be
            // set before the child lists below are stamped with it.
            if (entity.IsNewEntity)
            {
                //获取保存的No
                entity.Id = MiscBiz.Proxy.GetSheetNo("RB", Sess.User.OperBranchId);//Id以RB开头
                entity.OperDate = DateTime.Now;
                entity.CalculateType = "";
            }
            entity.ModifyDate = DateTime.Now;

            // Points every role, branch and detail row at this sheet before the base save, so
            // children of a new sheet carry the number it was just given.
            if (entity.RoleList.Count > 0)
            {
                foreach (var role in entity.RoleList)
                {
                    role.SheetId = entity.Id;
                    role.SheetType = "RB";
                }
            }

            if (entity.BranchList.Count > 0)
            {
                foreach (var schemeBranch in entity.BranchList)
                {
                    schemeBranch.SheetId = entity.Id;
                    schemeBranch.SheetType = "RB";
                }
            }
            else
            {
                // With no branches picked, the grant falls back to the operator. An operator with
                // SuperGrantFlag gets one '*' branch. Any other operator gets one row per branch
                // assigned to them. If they have no branches, the list stays empty.
                var user = OperatorBiz.Proxy.Load(Sess.User.ID);
                if (user.SuperGrantFlag)
                {
                    entity.BranchList.Add(new AssCommSchemeBranch() { SheetId = entity.Id, SheetType = "RB", BranchId = "*" });
                }
                else
                {
                    DataTable dtBranchs = BranchBiz.Proxy.GetBranchByOperId(Sess.User.ID);
                    if (dtBranchs != null && dtBranchs.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtBranchs.Rows)
                        {
                            string branchId = BaseUtil.VarToStr(dr["Id"]);
                            entity.BranchList.Add(new AssCommSchemeBranch() { SheetId = entity.Id, SheetType = "RB", BranchId = branchId });
                        }
                    }
                }            
            }

            //明细
            if (entity.Details.Count > 0)
            {
                foreach (var detail in entity.Details)
                {
                    detail.AssCommSchemeId = entity.Id;
                }
            }

            // Saving is left to the base controller and runs only after all keys are set.
            base.OnSaveEntity(entity);
        }

        protected override object GetPickData(dynamic obj)
        {
            PagedList pickResult = new PagedList() ;
            dynamic param = obj.Param;
            string pickName = param.pickName.Value;
            // Any pickName other than the brand or class picker falls through to the item picker.
            if (pickName == "ItemBrandPick")
            {
                var pick = new Pick.ItemBrandPickController();
                pickResult = pick.GetListData(obj);
            }
            else if (pickName == "ItemClsPick")
            {
                var pick = new Pick.ItemClsPickController();
                pickResult = pick.GetListData(obj);
            }
            else
            {
                var pick = new Pick.ItemPickController();
                pickResult = pick.GetListData(obj);
            }

            return pickResult;
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {

            string tabMode = param.tabMode;
            // Queryparam.Id holds picked keys joined by ';'. For example "A01;A02" yields two keys
            // and at most two rows.
            var ids = ((string)queryParam.Id).Split(';').ToList();
            var result = CreateTableByMode(tabMode);
            foreach (var key in ids)
            {
                // Unknown tab modes add no rows, and CreateTableByMode then returns a table with
                // no columns.
                if (tabMode == "itemMode")
                {

                    string _itemId = "";
                    string _itemName = "";

                    string safeItem = key.Replace("'", "''");
                    // Matches the key against either the item id or the barcode. When several rows
                    // come back, only the first is used. A key that matches nothing adds no row.
                    DataTable _itemDt = ItemBiz.Proxy.GetItemInfobyCondi(" AND (t.ItemId = '" + safeItem + "' or t.ItemBarcode = '" + safeItem + "' ) ");
                    if (_itemDt != null && _itemDt.Rows.Count > 0)
                    {
                        _itemId = _itemDt.Rows[0]["ItemId"].ToString();
                        _itemName = _itemDt.Rows[0]["ItemName"].ToString();


                        var row = result.NewRow();
                        row["StrId"] = _itemId;
                        row["StrName"] = _itemName;
                        // Item rows default to commission by amount with both values zero. Brand
                        // rows (way "1") and class rows (way "2") default to commission by rate
                        // with a rate of 0.1.
                        row["CommissionWay"] = "0";
                        row["CommissionFlag"] = "0";
                        row["CommissionFlagName"] = "按金额提成";
                        row["CommissionAmt"] = 0;
                        row["CommissionRate"] = 0;
                        result.Rows.Add(row);
                    }
                }
                else if (tabMode == "itemBrandMode")
                {
                    // The Find result is used directly, with no lookup by barcode.
                    ItemBrand itemBrand = ItemBrandBiz.Proxy.Find(key);
                    var row = result.NewRow();
                    row["StrId"] = itemBrand.Id;
                    row["StrName"] = itemBrand.Name;
                    row["CommissionWay"] = "1";
                    row["CommissionFlag"] = "1";
                    row["CommissionFlagName"] = "按比例提成";
                    row["CommissionAmt"] = 0;
                    row["CommissionRate"] = 0.1;
                    result.Rows.Add(row);
                }
                else if (tabMode == "itemClsMode")
                {
                    ItemCls itemCls = ItemClsBiz.Proxy.Find(key);
                    var row = result.NewRow();
                    row["StrId"] = itemCls.Id;
                    row["StrName"] = itemCls.Name;
                    row["CommissionWay"] = "2";
                    row["CommissionFlag"] = "1";
                    row["CommissionFlagName"] = "按比例提成";
                    row["CommissionAmt"] = 0;
                    row["CommissionRate"] = 0.1;
                    result.Rows.Add(row);
                }
            }

            return result;
        }

        /// <summary>
        /// The same seven columns serve all three detail modes, so the grid gets one row shape
        /// whatever was picked. Columns added by name alone are string columns, so amounts such as
        /// 0 or 0.1 are stored as text.
        /// </summary>
        protected DataTable CreateTableByMode(string mode)
        {
            var result = new DataTable();
            if (mode == "itemMode" || mode == "itemBrandMode" || mode == "itemClsMode")
            {

                result.Columns.Add("StrId");
                result.Columns.Add("StrName");
                result.Columns.Add("CommissionWay");
                result.Columns.Add("CommissionFlag");
                result.Columns.Add("CommissionFlagName");
                result.Columns.Add("CommissionAmt");
                result.Columns.Add("CommissionRate");
            }
            return result;
        }
 

    }
}
