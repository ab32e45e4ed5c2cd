/*
 * Checks whether a bank may be deleted and whether a bank Id is already taken, and deletes a bank
 * along with its branch links. The delete check runs a CheckDelete procedure object through the
 * session and reads its return value. Deletion goes through BankBranchBiz first and then removes
 * the bank row.
 */
using System;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 银行设置表 的摘要说明。
    /// </summary>

    public class BankBiz : EntityBiz<BankBiz, Bank>
    {
        /// <summary>
        /// 检测数据是否可以删除
        /// </summary>
        /// <param name="key">银行编码</param>
        public virtual bool CheckDelete(string key)
        {
            CheckDelete oCheckDelete = new CheckDelete();
            oCheckDelete.Type = "Bank";
            oCheckDelete.KeyValue = key;
            this.Session.ExecProc(oCheckDelete);
            // Only a return value of exactly 1 counts as deletable; any other value, such as 0 or
            // -1, gives false.
            return oCheckDelete.RetParm == 1;
        }

        /// <summary>
        /// 检测指定Id值是否已经存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            Bank model = Session.SearchBy<Bank>("Id", id);
            return model != null && BaseUtil.VarToStr(model.Id)!="";
        }

        /// <summary>
        /// 删除
        /// </summary>
        public override void Delete(string key)
        {
            // The links for this bank code are removed before the bank row itself, so no link rows
            // are left keyed to a deleted bank.
            BankBranchBiz.Proxy.DeleteBankBranch(key);
            Session.Delete<Bank>(key);
        }
    }
}
