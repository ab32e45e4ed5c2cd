/*
 * Builds the codes and names for a multi-select box from a ';'-separated supplier code string,
 * joining each supplier found with ';'.
 */
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class SupplierBiz
    {
        /// <summary>
        /// 多选框的值: 供应商编码串("a;b")对应的编码与名称(';'连接, 按给出的顺序, 不存在的略过)
        /// </summary>
        public static MultiModel GetMultiPickValue(string ids)
        {
            string idStr = string.Empty;
            string nameStr = string.Empty;
            foreach (string id in BaseUtil.VarToStr(ids).Split(';'))
            {
                // Blank codes skip the lookup and unknown codes are dropped; e.g. "S1;;X" with
                // only S1 on file yields just S1's code and name.
                Supplier supplier = id.Trim() == "" ? null : SupplierBiz.Proxy.Find(id.Trim());
                if (supplier != null)
                {
                    idStr = StrUtil.Link(idStr, ";", supplier.Id);
                    nameStr = StrUtil.Link(nameStr, ";", supplier.Name);
                }
            }
            return new MultiModel { Ids = idStr, Names = nameStr };
        }
    }
}
