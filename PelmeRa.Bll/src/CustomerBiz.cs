/*
 * Customer validation and lookups. It checks that a code exists and that name, mobile and phone
 * are unique, queries the DAO for the highest code, unpaid balance and settlement price, and
 * checks deletion through the CheckDelete procedure.
 */
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 客户 业务逻辑
    /// </summary>
    public partial class CustomerBiz : EntityBiz<CustomerBiz, Customer>
    {
        /// <summary>
        /// 客户编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // A null or empty id returns false without querying. Otherwise the id is normalized
            // with VarToStr before the lookup.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<Customer>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他客户是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            return IsUsedByOther("Name", id, name);
        }

        /// <summary>
        /// 其他客户是否已用此手机
        /// </summary>
        public virtual bool IsExistMobile(string id, string mobile)
        {
            return IsUsedByOther("Mobile", id, mobile);
        }

        /// <summary>
        /// 其他客户是否已用此电话
        /// </summary>
        public virtual bool IsExistTel(string id, string tel)
        {
            return IsUsedByOther("Tel", id, tel);
        }

        /// <summary>
        /// Shared by the name, mobile and tel checks. Returns true when any customer with that
        /// field value has a code that differs case-insensitively from id. Example: id "c01" and a
        /// single match "C01" is the same customer, so the result is false.
        /// </summary>
        bool IsUsedByOther(string field, string id, string value)
        {
            return Session.ListBy<Customer>(field, BaseUtil.VarToStr(value))
                .Any(c => BaseUtil.VarToStr(c.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// 区域下已用的最大客户编码
        /// </summary>
        public virtual string GetMaxCustomerNo(string no, int autoIdLength)
        {
            return Get<CustomerDao>().GetMaxCustomerNo(no, autoIdLength);
        }

        /// <summary>
        /// 客户未收款金额
        /// </summary>
        public virtual double GetCustomerUnpaidAccount(string customerId)
        {
            return Get<CustomerDao>().GetCustomerUnpaidAccount(customerId);
        }

        /// <summary>
        /// 客户(或客户等级)的商品结算价
        /// </summary>
        public virtual double GetJZPrice(string customerId, string customerGradeId, string itemId, string barcode)
        {
            return Get<CustomerDao>().GetJZPrice(customerId, customerGradeId, itemId, barcode);
        }

        /// <summary>
        /// 检查客户能否删除
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "Customer";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // RetParm -1 from the procedure means the customer is referenced in business data, so
            // deletion is refused with a message naming the key.
            if (cd.RetParm == -1)
            {
                msg = "客户[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }
    }
}
