/*
 * Checks member traits before saving and deleting: whether a code exists, and whether the
 * CheckDelete procedure reports the trait as in use.
 */
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class VipTradeBiz : EntityBiz<VipTradeBiz, VipTrade>
    {
        /// <summary>是否存在该编码的特性</summary>
        public virtual bool IsExistId(string id)
        {
            return Session.Find<VipTrade>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>删除检测：空串可删除，否则为提示信息</summary>
        public virtual string ValiteDelete(string key)
        {
            CheckDelete chk = new CheckDelete();
            chk.Type = "VipTrade";
            chk.KeyValue = key;
            Session.ExecProc(chk);
            // A RetParm of -1 yields the in-use message; any other value means the trait may be
            // deleted.
            if (chk.RetParm == -1)
            {
                return "会员特性[" + key + "]已被会员档案使用，不能删除!";
            }
            return "";
        }
    }
}
