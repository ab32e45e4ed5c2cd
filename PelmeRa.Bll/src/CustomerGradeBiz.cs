/*
 * Checks whether a customer grade code exists and whether the grade can be deleted. The delete
 * check runs the CheckDelete procedure with type CustomerGrade.
 */
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 客户等级 业务逻辑
    /// </summary>
    public partial class CustomerGradeBiz : EntityBiz<CustomerGradeBiz, CustomerGrade>
    {
        /// <summary>
        /// 等级编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // A null or empty code short-circuits to false before the database is asked.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<CustomerGrade>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 检查客户等级能否删除
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "CustomerGrade";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // Only RetParm -1 blocks deletion.
            if (cd.RetParm == -1)
            {
                msg = "客户等级[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }
    }
}
