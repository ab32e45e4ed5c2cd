/*
 * Builds the id and name strings for a multi-select role box from a ';'-separated code list,
 * looking up each code through RoleBiz.Proxy.
 */
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    public partial class RoleBiz
    {
        /// <summary>
        /// 多选框的值: 角色编码串("a;b")对应的编码与名称(';'连接, 按给出的顺序, 不存在的略过)
        /// </summary>
        public static MultiModel GetMultiPickValue(string ids)
        {
            string idStr = string.Empty;
            string nameStr = string.Empty;
            foreach (string id in BaseUtil.VarToStr(ids).Split(';'))
            {
                // Blank pieces are skipped without a lookup, and codes with no role are dropped.
                // For "a; ;x" with no role x, Ids is "a".
                Role role = id.Trim() == "" ? null : RoleBiz.Proxy.Find(id.Trim());
                if (role != null)
                {
                    // Ids and names are appended in step, so both strings keep the same order.
                    idStr = StrUtil.Link(idStr, ";", role.Id);
                    nameStr = StrUtil.Link(nameStr, ";", role.Name);
                }
            }
            return new MultiModel { Ids = idStr, Names = nameStr };
        }
    }
}
