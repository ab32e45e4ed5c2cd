/*
 * Keeps workspace settings per role and function. The list insert and update methods call
 * WorkSpaceSettingDao once per model. SaveWorkSpaceSetting replaces a role's settings by deleting
 * them and then inserting one row per DataTable row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal;
namespace PelmeRa.Bll.SysManagement
{
    public class WorkSpaceSettingBiz : EntityBiz<WorkSpaceSettingBiz, WorkSpaceSetting>
    {
        public virtual void InsertGrantWorkSpace(List<WorkSpaceSetting> workSpaceSettings)
        {
            foreach (WorkSpaceSetting model in workSpaceSettings)
            {
                Get<WorkSpaceSettingDao>().Insert(model.RoleId, model.FuncId, model.WorkSpaceCls);
            }
        }

        public virtual List<WorkSpaceSetting> ListByWorkSpaceCls(string roleId)
        {
            return Session.ListFrom<WorkSpaceSetting>(Get<WorkSpaceSettingDao>().ListByFuncCls(roleId));
        }

        public virtual void UpdateGrantWorkSpace(List<WorkSpaceSetting> workSpaceSettings)
        {
            foreach (WorkSpaceSetting model in workSpaceSettings)
            {
                Get<WorkSpaceSettingDao>().Update(model.WorkSpaceCls, model.FlowId);
            }
        }

        [Transaction]
        public virtual void SaveWorkSpaceSetting(string roleId, DataTable dtGrantWorkSpase)
        {
            try
            {
                // The delete runs before the table is checked, so a null or empty table leaves the
                // role with no settings.
                bool result = Get<WorkSpaceSettingDao>().DeleteWorkSpaceSetting(roleId);

                if (dtGrantWorkSpase == null || dtGrantWorkSpase.Rows.Count == 0)
                    return;

                // Rows are inserted only when the delete reports true; otherwise the method
                // returns without inserting anything.
                if (result)
                {
                    for (int index = 0; index < dtGrantWorkSpase.Rows.Count; index++)
                    {
                        // Each row must supply the RoleId, opFuncId and FuncWorkSpaceSetting
                        // columns, or the DataRow indexer throws.
                        string strRoleId = BaseUtil.VarToStr(dtGrantWorkSpase.Rows[index]["RoleId"].ToString());
                        string strOpFuncId = BaseUtil.VarToStr(dtGrantWorkSpase.Rows[index]["opFuncId"].ToString());
                        string strFuncWorkSpaceSetting = BaseUtil.VarToStr(dtGrantWorkSpase.Rows[index]["FuncWorkSpaceSetting"].ToString());

                        Get<WorkSpaceSettingDao>().Insert(strRoleId, strOpFuncId, strFuncWorkSpaceSetting);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is rethrown as a plain Exception that holds only the original message.
                throw new Exception(ex.Message);
            }

        }
    }
}
