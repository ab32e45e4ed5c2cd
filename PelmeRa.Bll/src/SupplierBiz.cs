/*
 * Answers the uniqueness questions a supplier edit form needs: whether a code is taken, and
 * whether another supplier already has a given name or phone. It also passes code generation and
 * filtered tree listing through to SupplierDao. The name and phone checks ignore the supplier
 * whose id is passed, so saving an unchanged record is not reported as a clash.
 */
using System.Data;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 供应商 业务逻辑
    /// </summary>
    public partial class SupplierBiz : EntityBiz<SupplierBiz, Supplier>
    {
        /// <summary>
        /// 供应商编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // An id that VarToStr turns into an empty string returns false at once, without a
            // session lookup.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<Supplier>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他供应商是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            // Matching on Name is left to ListBy; only the id test is case-insensitive. For id
            // "S01", a row with id "s01" counts as the same supplier, while a new record with an
            // empty id clashes with any row of that name.
            return Session.ListBy<Supplier>("Name", BaseUtil.VarToStr(name))
                .Any(s => BaseUtil.VarToStr(s.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// 其他供应商是否已用此电话
        /// </summary>
        public virtual bool IsExistTel(string id, string tel)
        {
            // Same rule as IsExistName, applied to the Tel column.
            return Session.ListBy<Supplier>("Tel", BaseUtil.VarToStr(tel))
                .Any(s => BaseUtil.VarToStr(s.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// 区域下已用的最大供应商编码
        /// </summary>
        public virtual string GetMaxSupplierNo(string no, int autoIdLength)
        {
            return Get<SupplierDao>().GetMaxSupplierNo(no, autoIdLength);
        }

        /// <summary>
        /// 供应商树(按条件)
        /// </summary>
        public virtual DataTable ListForTreeAsyn(string sqlFilter)
        {
            // The DAO result is converted by DbUtil.ConvertTable, so the caller receives a
            // DataTable.
            return DbUtil.ConvertTable(Get<SupplierDao>().ListForTreeAsyn(sqlFilter));
        }
    }
}
