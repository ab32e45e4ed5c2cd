/*
 * Assigns document roles. The batch insert and the single insert both delete every grant for the
 * sheet Id and then insert the given role Ids, so each call replaces the sheet's grants. The query
 * method reads the grants back as a DataTable.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 单据角色授权表 的摘要说明。
    /// </summary>

    public class SheetRoleGrantBiz : EntityBiz<SheetRoleGrantBiz, SheetRoleGrant>
    {
        /// <summary>
        /// 批量插入用户角色授权
        /// </summary>
        [Transaction]
        public virtual void InsertSheetRoleGrant(string SheetId,string SheetType, List<string> RoleId)
        {
            // With an empty RoleId list the sheet ends up with no grants; each Id in the list,
            // duplicates included, gets its own insert call.
            this.Get<SheetRoleGrantDao>().delete(SheetId);
            foreach (string id in RoleId)
            {
                this.Get<SheetRoleGrantDao>().InsertSheetRoleGrant(SheetId, SheetType, id);

            }
        }

        /// <summary>
        /// 单个插入用户角色授权
        /// </summary>
        public virtual void InsertSheetRoleGrantZero(string SheetId, string SheetType, string RoleId)
        {
            this.Get<SheetRoleGrantDao>().delete(SheetId);
            this.Get<SheetRoleGrantDao>().InsertSheetRoleGrant(SheetId, SheetType, RoleId);

        }

        /// <summary>
        /// 查询指定编号的单据角色授权
        /// </summary>
        public virtual System.Data.DataTable SelectSheetRoleGrant(string id)
        {
            return ZalvoRa.Core.DbUtil.ConvertTableFromReader(this.Get<SheetRoleGrantDao>().SelectSheetRoleGrant(id));
        }



      

       
    }
}
