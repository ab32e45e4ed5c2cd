/*
 * Business logic for payment methods. It covers a paged listing, saving the sort order, duplicate
 * checks for code, name, sort number and shortcut key, and updates that PaymentDao applies to
 * groups of methods. Most methods pass straight to PaymentDao and turn its result into entities or
 * a DataTable. The name, sort-number and key checks share one helper. Whether a method can be
 * deleted is decided by the CheckDelete stored procedure.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll.Retail
{
    /// <summary>
    /// 付款方式 业务逻辑
    /// </summary>
    public partial class PaymentBiz : EntityBiz<PaymentBiz, Payment>
    {
        /// <summary>
        /// 付款方式分页列表
        /// </summary>
        public virtual List<Payment> LoadPayMent(IPagerInfo pagerInfo, string sqlFilter)
        {
            // A null or empty filter becomes " 1=1 ", a condition that always holds, so the DAO
            // always gets a usable WHERE fragment.
            return Session.ListFromFree<Payment>(Get<PaymentDao>().LoadPayMent(pagerInfo, string.IsNullOrEmpty(sqlFilter) ? " 1=1 " : sqlFilter));
        }

        /// <summary>
        /// 保存付款方式排序
        /// </summary>
        [Transaction]
        public virtual void UpdateOrderSetting(List<Payment> list)
        {
            // Each sort number is written by its own DAO call, in list order; an empty list writes
            // nothing.
            foreach (Payment p in list)
            {
                Get<PaymentDao>().UpdateOrderSetting(p.Id, p.orderNum);
            }
        }

        /// <summary>
        /// 付款方式编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // A blank code after VarToStr counts as not existing, and the database is not queried.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<Payment>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他付款方式是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            return IsUsedByOther("Name", id, name);
        }

        /// <summary>
        /// 其他付款方式是否已用此排序号
        /// </summary>
        public virtual bool OrderNom(string id, string orderNum)
        {
            return IsUsedByOther("orderNum", id, orderNum);
        }

        /// <summary>
        /// 其他付款方式是否已用此快捷键
        /// </summary>
        public virtual bool IsExistKeyName(string id, string keyName)
        {
            return IsUsedByOther("keyName", id, keyName);
        }

        /// <summary>
        /// True when some Payment whose field equals value has an Id other than id, compared after
        /// Trim and ToLower; e.g. editing "P01" with its own name finds only " p01 " itself and
        /// returns false.
        /// </summary>
        bool IsUsedByOther(string field, string id, string value)
        {
            return Session.ListBy<Payment>(field, BaseUtil.VarToStr(value))
                .Any(p => BaseUtil.VarToStr(p.Id).Trim().ToLower() != BaseUtil.VarToStr(id).Trim().ToLower());
        }

        /// <summary>
        /// 当前最大排序号
        /// </summary>
        public virtual int getIdByPayment()
        {
            return Get<PaymentDao>().getIdByPayment();
        }

        /// <summary>
        /// 父付款方式(享钱/团购券/现金)的虚拟与入账标识
        /// </summary>
        public virtual DataTable GetFatherPayInfo(string fatherId)
        {
            return DbUtil.ConvertTable(Get<PaymentDao>().GetFatherPayInfo(fatherId));
        }

        /// <summary>
        /// 子付款方式随父方式的虚拟与入账标识
        /// </summary>
        public virtual void UpdateChildrenInfo(string type, string virtualPayFlag, string handInFlag)
        {
            Get<PaymentDao>().UpdateChildrenInfo(type, virtualPayFlag, handInFlag);
        }

        /// <summary>
        /// 现金类付款方式的抹零标识
        /// </summary>
        public virtual void UpdateRoundFlag(string flag)
        {
            Get<PaymentDao>().UpdateRoundFlag(flag);
        }

        /// <summary>
        /// 付款方式未被业务使用时可删除
        /// </summary>
        public virtual bool CheckDelete(string key)
        {
            CheckDelete cd = new CheckDelete();
            cd.Type = "Payment";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // The procedure sets RetParm to -1 when the key is still in use; any other value
            // allows deletion.
            return cd.RetParm != -1;
        }
    }
}
