/*
 * Checks expense item codes and names for uniqueness and decides whether an expense may be
 * deleted, the last through the CheckDelete procedure.
 */
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 费用项目 业务逻辑
    /// </summary>
    public partial class ExpenseBiz : EntityBiz<ExpenseBiz, Expense>
    {
        /// <summary>
        /// 是否存在该编码的费用
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // The code exists exactly when Find returns a record.
            return Session.Find<Expense>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>
        /// 是否有别的费用(编码不同)用了这个名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            object key = Session.SearchKeyBy<Expense>("Name", BaseUtil.VarToStr(name));
            // Ids are compared ignoring case, so "e01" and "E01" are the same expense and not a
            // clash. No match at all means the name is free.
            return key != null && BaseUtil.VarToStr(key).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 删除检测：可删除返回 true；已被单据使用返回 false 并给出提示
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = "";
            CheckDelete chk = new CheckDelete();
            chk.Type = "Expense";
            chk.KeyValue = key;
            Session.ExecProc(chk);
            // Only -1 blocks deletion; any other result lets it go ahead.
            if (chk.RetParm == -1)
            {
                msg = "费用编码[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }
    }
}
