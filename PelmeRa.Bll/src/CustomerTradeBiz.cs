/*
 * Customer trades: checks whether a trade code exists, whether another trade already uses a name,
 * and whether the CheckDelete procedure reports the code as in use.
 */
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 客户行业 业务逻辑
    /// </summary>
    public partial class CustomerTradeBiz : EntityBiz<CustomerTradeBiz, CustomerTrade>
    {
        /// <summary>
        /// 行业编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<CustomerTrade>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他行业是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            // A name match on the same code, compared case-insensitively, is not a clash, so a
            // trade can keep its own name.
            return Session.ListBy<CustomerTrade>("Name", BaseUtil.VarToStr(name))
                .Any(c => BaseUtil.VarToStr(c.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// 检查客户行业能否删除
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "CustomerTrade";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // Deletion is refused only when RetParm is -1, and the message names the key.
            if (cd.RetParm == -1)
            {
                msg = "客户行业[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }
    }
}
