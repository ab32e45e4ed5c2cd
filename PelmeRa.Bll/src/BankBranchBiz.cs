/*
 * Wraps BankBranchDao for the links between banks and trading units. It can insert one link,
 * remove all links of a bank, and list links by bank, by unit or without a filter. Each list
 * method turns the DAO's data reader into a DataTable with DbUtil.ConvertTableFromReader.
 */
using PelmeRa.Dal;
using PelmeRa.Model;
using PelmeRa.Dal.Cash;
using ZalvoRa.Core;
using System.Data;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 银行往来单位设置 的摘要说明。
    /// </summary>

    public class BankBranchBiz : EntityBiz<BankBranchBiz, BankBranch>
    {
        /// <summary>
        /// 银行机构添加
        /// </summary>
        public virtual void BankBranchInsert(BankBranch bankBranch)
        {
            // Only BankId and BranchId of the passed object reach the DAO; its other properties
            // are not used.
            this.Get<BankBranchDao>().BankBranchInsert(bankBranch.BankId, bankBranch.BranchId);
        }

        /// <summary>
        /// 删除银行机构
        /// </summary>
        public virtual void DeleteBankBranch(string bankId)
        {
            this.Get<BankBranchDao>().Delete(bankId);
        }

        /// <summary>
        /// 返回指定银行的往来单位
        /// </summary>
        public virtual System.Data.DataTable ListAll(string BankId)
        {
            return DbUtil.ConvertTableFromReader(this.Get<BankBranchDao>().GetBankBranch(BankId));
        }

        /// <summary>
        /// 返回指定往来单位的所有银行
        /// </summary>
        public virtual System.Data.DataTable ListAllByBranchId(string BranchId)
        {
            return DbUtil.ConvertTableFromReader(this.Get<BankBranchDao>().GetBankBranchByBranchId(BranchId));
        }

        /// <summary>
        /// Calls the DAO's parameterless GetBankBranch overload, while ListAll passes a bank Id to
        /// the other overload.
        /// </summary>
        public virtual System.Data.DataTable GetBankBranch()
        {
            return DbUtil.ConvertTableFromReader(this.Get<BankBranchDao>().GetBankBranch());
        }
    }
}
