/*
 * Serves the role list page and its permission editor. It builds the list's SQL filter, gives new
 * roles a default display mode and checks that a role is unused before it is deleted.
 * GetRoleGrantFunc loads a role's modules, function groups and functions as three tables, marks
 * each function and module as checked or not, and returns them as one JSON string. SaveRoleGrant
 * writes the role record first, then its function grants, then its workspace settings, and stops
 * at the first failure. Other actions return the operators holding a role and the role's workspace
 * settings as JSON.
 */
using ElleRio.Upgrade;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PelmeRa.Bll.SysManagement;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Sys
{
    public class RoleController : PelmeRa.Web.Controllers.Page.ListPageController<PelmeRa.Model.Role>
    {
        protected override string GetFuncId()
        {
            return "1205";
        }

        /// <summary>
        /// Starting with "1=1" lets each optional clause begin with "and". Empty or missing Id and
        /// Name are skipped, and single quotes are doubled so they stay inside the literal. For
        /// example, Name "O'Neil" gives " 1=1  and  a.Name like '%O''Neil%' ".
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" 1=1 ");
            if (obj.Id != null && obj.Id.Value != "")
            {
                sb.AppendFormat(" and a.Id  like '%{0}%' ", obj.Id.Value.ToString().Replace("'", "''"));
            }
            if (obj.Name != null && obj.Name.Value != "")
            {
                sb.AppendFormat(" and  a.Name like '%{0}%' ", obj.Name.Value.ToString().Replace("'", "''"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only DisplayWay is preset on a new role, to "0".
        /// </summary>
        protected override void OnNewEntity(PelmeRa.Model.Role entity)
        {
            entity.DisplayWay = "0";
        }

        #region 获取角色权限

        /// <summary>
        /// 获取角色权限树菜单信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public string GetRoleGrantFunc(dynamic obj)
        {
            string result = string.Empty;
            // The current user's own role is the default, and a posted RoleId replaces it.
            string role = this.user.RoleNO;
            if (obj.RoleId != null)
            {
                role = HttpUtility.UrlDecode(obj.RoleId.Value);
            }
            // RoleLoad "1" means a role that is being created, so every IsChecked flag below is
            // forced to false.
            string addFuncJson = HttpUtility.UrlDecode(obj.RoleLoad.Value);

            string OnOffMode = Sess.User.MultiVersion_Type.ToUpper();

            SysSetting show3Module = PelmeRa.Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_UnionPayType", "");

            // The same query runs three times with a different level argument, giving modules,
            // groups within modules and functions within groups. Only the module and function
            // tables get an IsChecked column; the group table is sent unchanged.
            System.Data.DataTable dTable = PelmeRa.Bll.EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>.Proxy.GetAllFunc(role, OnOffMode, "Model", "");
            System.Data.DataTable dTableGroup = PelmeRa.Bll.EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>.Proxy.GetAllFunc(role, OnOffMode, "GroupInModule", "");
            System.Data.DataTable dTableFuncs = PelmeRa.Bll.EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>.Proxy.GetAllFunc(role, OnOffMode, "FuncInGroup", "");
            dTableFuncs.Columns.Add("IsChecked", typeof(bool));
            dTable.Columns.Add("IsChecked", typeof(bool));

            foreach (DataRow dr in dTableFuncs.Rows)
            {
                // A function counts as granted unless its FuncGrant text contains a "0" anywhere.
                // A DBNull value is not null and prints as "", so it also counts as granted.
                bool IsCheckedFunc = true;
                if (dr["FuncGrant"] != null)
                {
                    if (dr["FuncGrant"].ToString().Contains("0"))
                    {
                        IsCheckedFunc = false;
                    }
                }
                dr["IsChecked"] = (addFuncJson == "1") ? false : IsCheckedFunc;
            }

            // This loop must run after the function loop, because it reads the function rows'
            // IsChecked values.
            foreach (DataRow dr in dTable.Rows)
            {
                bool IsCheckedModule = true;
                if (dr["ModuleId"] != null)
                {
                    string ModuleId = dr["ModuleId"].ToString();
                    // A module is checked only when none of its function rows is unchecked, so a
                    // module with no functions counts as checked. ModuleId is placed into the
                    // filter without quotes, which makes the comparison numeric.
                    string selectParam = string.Format(" ModuleId={0} And IsChecked=false ", ModuleId);
                    IsCheckedModule = (dTableFuncs.Select(selectParam).Count() > 0) ? false : true;
                }
                dr["IsChecked"] = (addFuncJson == "1") ? false : IsCheckedModule;
            }
            // The "select all" state is true when no module row is unchecked; with no modules at
            // all it is "True". bool.ToString gives "True" or "False" with a capital first letter.
            bool isAllChecked = (dTable.Select("IsChecked=false").Count() > 0) ? false : true;
            string isAllCheckResult = isAllChecked.ToString();


            string jsonParamsFuncMgr = PelmeRa.Bll.DataBiz<PelmeRa.Bll.MiscBiz>.Proxy.CreateJsonParameters(dTable);
            string jsonParamsFuncMgrGroup = PelmeRa.Bll.DataBiz<PelmeRa.Bll.MiscBiz>.Proxy.CreateJsonParameters(dTableGroup);
            string jsonParamsFuncMgrFuncs = PelmeRa.Bll.DataBiz<PelmeRa.Bll.MiscBiz>.Proxy.CreateJsonParameters(dTableFuncs);
            // If any of the three JSON strings is empty, all three are sent as quoted strings
            // rather than as raw JSON. The client therefore gets either three arrays or three
            // strings, never a mix.
            if (jsonParamsFuncMgr == "" || jsonParamsFuncMgr == null || jsonParamsFuncMgrFuncs == "" || jsonParamsFuncMgrFuncs == null || jsonParamsFuncMgrGroup == "" || jsonParamsFuncMgrGroup == null)
            {
                jsonParamsFuncMgr = "{\"Message\":\"" + result + "\",\"ModuleData\":\"" + jsonParamsFuncMgr + "\",\"FuncGroupData\":\"" + jsonParamsFuncMgrGroup + "\",\"FuncData\":\"" + jsonParamsFuncMgrFuncs + "\",\"isAllChecked\":\"" + isAllCheckResult + "\"}";
            }
            else
            {
                jsonParamsFuncMgr = "{\"Message\":\"" + result + "\",\"ModuleData\":" + jsonParamsFuncMgr + ",\"FuncGroupData\":" + jsonParamsFuncMgrGroup + ",\"FuncData\":" + jsonParamsFuncMgrFuncs + ",\"isAllChecked\":\"" + isAllCheckResult + "\"}";
            }
            return jsonParamsFuncMgr;

        }

        #endregion

        #region 保存角色权限

        /// <summary>
        /// 保存角色权限
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public object SaveRoleGrant(dynamic req)
        {
            ObjResult objResult = new ObjResult();
            // Status starts at 0 and each branch sets it to 1 just before its call. The catch then
            // resets it to 0, so a failed call reports 0 along with the exception message.
            objResult.Status = 0;

            string id = HttpUtility.UrlDecode(req.RoleId.Value);
            string name = HttpUtility.UrlDecode(req.RoleName.Value);
            string memo = HttpUtility.UrlDecode(req.RoleMemo.Value);
            bool newQueryGrant = req.NewQueryGrant.Value;
            string isAllCheck = HttpUtility.UrlDecode(req.IsAllCheck.Value);
            string roleGrantJson = HttpUtility.UrlDecode(req.RoleGrant.Value);
            string displayway = HttpUtility.UrlDecode(req.RoleDisplayWay.Value);
            string addFuncJson = HttpUtility.UrlDecode(req.RoleLoad.Value);
            string workSpaceFuncJson = HttpUtility.UrlDecode(req.WorkSpaceFuncJson.Value);
            // The name is checked together with the id, and this check runs for both new and
            // existing roles.
            if (PelmeRa.Bll.EntityBiz<RoleBiz, Role>.Proxy.IsExistName(id, name))
            {
                objResult.Msg = "角色名称已经存在。";
                return objResult;
            }
            // The id is checked for duplicates only when a role is being created (RoleLoad "1"),
            // since an update keeps its id.
            if (addFuncJson == "1")
            {
                if (PelmeRa.Bll.EntityBiz<RoleBiz, Role>.Proxy.IsExistId(id))
                {
                    objResult.Msg = "角色编码已经存在。";
                    return objResult;
                }
            }
            // A new role is inserted. Otherwise the stored role is loaded and only its name, memo,
            // query flag and display way are overwritten.
            if (addFuncJson == "1")
            {
                Role role2 = new Role();
                role2.Id = id;
                role2.Name = name;
                role2.Memo = memo;
                role2.NewQueryGrant = newQueryGrant;
                role2.DisplayWay = displayway;
                try
                {
                    objResult.Status = 1;
                    PelmeRa.Bll.EntityBiz<RoleBiz, Role>.Proxy.Insert(role2);
                    Share.Log("角色信息", "新增角色信息[" + role2.Id + "]" + role2.Name);
                }
                catch (Exception ex)
                {
                    objResult.Status = 0;
                    objResult.Msg = ex.Message;
                    return objResult;
                }
            }
            else
            {
                Role role3 = PelmeRa.Bll.EntityBiz<RoleBiz, Role>.Proxy.Load(id);
                role3.Name = name;
                role3.Memo = memo;
                role3.NewQueryGrant = newQueryGrant;
                role3.DisplayWay = displayway;
                try
                {
                    objResult.Status = 1;
                    PelmeRa.Bll.EntityBiz<RoleBiz, Role>.Proxy.Update(role3);
                    Share.Log("角色信息", "修改角色信息[" + role3.Id + "]" + role3.Name);
                }
                catch (Exception ex)
                {
                    objResult.Status = 0;
                    objResult.Msg = ex.Message;
                    return objResult;
                }
            }
            // IsAllCheck "1" grants every function to the role and "2" revokes every one. Any
            // other value applies the per-function grants sent in RoleGrant.
            if (isAllCheck == "1")
            {
                try
                {
                    objResult.Status = 1;
                    PelmeRa.Bll.EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>.Proxy.UpdateAllRoleFuncGrantAsAllow(id, true);
                }
                catch (Exception ex)
                {
                    objResult.Status = 0;
                    objResult.Msg = ex.Message;
                    return objResult;
                }
            }
            else if (isAllCheck == "2")
            {
                try
                {
                    objResult.Status = 1;
                    PelmeRa.Bll.EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>.Proxy.UpdateAllRoleFuncGrantAsAllow(id, false);
                }
                catch (Exception ex)
                {
                    objResult.Status = 0;
                    objResult.Msg = ex.Message;
                    return objResult;
                }
            }
            else
            {
                // If the grant JSON yields no table, this grant step is skipped and the method
                // goes on to the workspace step.
                DataTable dTable = PelmeRa.Bll.DataBiz<MiscBiz>.Proxy.JsonToDataTable(roleGrantJson);
                if (dTable != null)
                {
                    // Each posted row updates the stored grant with the same FuncId and RoleId.
                    // Posted rows with no stored match are ignored, and stored grants not posted
                    // keep their value. The nested loops cost posted rows times stored grants.
                    List<RoleFuncGrant> roleFuncGrantList = PelmeRa.Bll.EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>.Proxy.List(id);
                    for (int i = 0; i < dTable.Rows.Count; i++)
                    {
                        foreach (RoleFuncGrant iEntity in roleFuncGrantList)
                        {
                            if (iEntity.FuncId == dTable.Rows[i]["FuncId"].ToString() && iEntity.RoleId == dTable.Rows[i]["RoleId"].ToString())
                            {
                                iEntity.FuncGrant = dTable.Rows[i]["FuncGrant"].ToString();
                            }
                        }
                    }
                    // Each step is committed on its own. A failure here returns early, but the
                    // role record already saved above stays saved.
                    try
                    {
                        objResult.Status = 1;
                        PelmeRa.Bll.EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>.Proxy.UpdateGrant(roleFuncGrantList);
                    }
                    catch (Exception ex)
                    {
                        objResult.Status = 0;
                        objResult.Msg = ex.Message;
                        return objResult;
                    }
                }
            }
            #region 工作区
            // Workspace settings are saved on every successful path, whatever IsAllCheck was.
            System.Data.DataTable dTableWorkSpace = PelmeRa.Bll.DataBiz<MiscBiz>.Proxy.JsonToDataTable(workSpaceFuncJson);
            try
            {
                PelmeRa.Bll.EntityBiz<PelmeRa.Bll.SysManagement.WorkSpaceSettingBiz, WorkSpaceSetting>.Proxy.SaveWorkSpaceSetting(id, dTableWorkSpace);
            }
            catch (Exception e)
            {
                // This failure path returns a hand-built JSON string instead of an ObjResult, so
                // callers get a different response shape here.
                return "{\"Message\":\"" + e.Message + "\",\"success\":\"false\",\"SaveClientSuccessed\":\"false;\"}";
            }
            #endregion
            objResult.Status = 1;
            return objResult;
        }

        #endregion

        [HttpGet]
        public System.Data.DataTable GetOperator(string roleId)
        {
            // An empty result gets one placeholder row whose third column (index 2) holds a
            // message, so the grid shows a line instead of nothing. This needs the table to have
            // at least three columns. A null table is returned as it is.
            System.Data.DataTable odt = new System.Data.DataTable();
            odt = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.SysManagement.OperatorBiz, PelmeRa.Model.Operator>.Proxy.GetOperByRole(roleId);
            if (odt != null)
            {
                if (odt.Rows.Count == 0)
                {
                    System.Data.DataRow newrow = odt.NewRow();
                    newrow[2] = "没有记录行！";
                    odt.Rows.Add(newrow);
                }
            }
            return odt;
        }

        #region 输出自定义功能

        /// <summary>
        /// 输出自定义功能
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public string OutputSpecRoleGrantedFunc(dynamic obj)
        {
            string result = "";
            EntityParams ep = new EntityParams();
            string keyValue = HttpUtility.UrlDecode(obj.RoleId.Value);

            // The role's workspace settings, read by role id, are turned into a DataTable so they
            // can go through the same JSON builder as the permission tree.
            System.Data.DataTable dTable = LanteTec.Model.EntityUtil.ConvertTableFromEntityList(PelmeRa.Bll.EntityBiz<PelmeRa.Bll.SysManagement.WorkSpaceSettingBiz, WorkSpaceSetting>.Proxy.ListByWorkSpaceCls(keyValue), null);
            string jsonParamsFuncMgr = PelmeRa.Bll.DataBiz<PelmeRa.Bll.MiscBiz>.Proxy.CreateJsonParameters(dTable);
            string jsonFuncMgr = "";

            if (jsonParamsFuncMgr == "" || jsonParamsFuncMgr == null)
            {
                // Each branch leaves a trailing comma, which the next block replaces with the
                // closing brace. An empty result is sent as a quoted empty string instead of raw
                // JSON.
                jsonFuncMgr = "{\"Message\":\"" + result + "\",\"WorkSpaceSetData\":\"" + jsonParamsFuncMgr + "\",";
            }
            else
            {
                jsonFuncMgr = "{\"Message\":\"" + result + "\",\"WorkSpaceSetData\":" + jsonParamsFuncMgr + ",";
            }
            // jsonFuncMgr is always non-empty at this point, so the last character (the comma) is
            // always cut and "}" is appended.
            if (jsonFuncMgr != "")
            {
                jsonFuncMgr = jsonFuncMgr.Substring(0, jsonFuncMgr.Length - 1) + "}";
            }

            return jsonFuncMgr;
        }

        #endregion

        /// <summary>
        /// A blank id passes straight through with Status 1. Otherwise CheckDelete must return
        /// true. When it returns false, the message names the role id and Status is left unset.
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult v = new ObjResult();
            if (!string.IsNullOrWhiteSpace(id))
            {
                if (!PelmeRa.Bll.EntityBiz<PelmeRa.Bll.SysManagement.RoleBiz, PelmeRa.Model.Role>.Proxy.CheckDelete(id))
                {
                    v.Msg = "角色编码[" + id + "]已在业务中被使用，不能删除!";
                    return v;
                }
            }

            v.Status = 1;
            return v;
        }
    }
}
