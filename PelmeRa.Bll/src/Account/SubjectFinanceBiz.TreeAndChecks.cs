/*
 * Finance subject logic for the subject tree and for entry checks. It returns two tree tables from
 * SubjectFinanceDao, each converted with DbUtil.ConvertTable, and it looks up subjects by code and
 * by name through Session.
 */
using System.Data;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    public partial class SubjectFinanceBiz : EntityBiz<SubjectFinanceBiz, SubjectFinance>
    {
        /// <summary>
        /// 科目树数据(Id、SubName、SubParentID 空为顶层、CNT 下级科目数)
        /// </summary>
        public virtual DataTable GetTreeViewInfoBySubjectFinance()
        {
            return DbUtil.ConvertTable(Get<SubjectFinanceDao>().GetTreeViewInfoBySubjectFinance());
        }

        /// <summary>
        /// 财务凭证单据类型(SheetType、SheetTypeName)
        /// </summary>
        public virtual DataTable GetTreeViewInfoByVoucherSheetType()
        {
            return DbUtil.ConvertTable(Get<SubjectFinanceDao>().GetTreeViewInfoByVoucherSheetType());
        }

        /// <summary>
        /// 上级科目的科目类别，形如 "[类别编码]类别名称"；上级不存在时为空串
        /// </summary>
        public virtual string GetSubjectTypeInfo(string subParentId)
        {
            SubjectFinance parent = Session.Find<SubjectFinance>(BaseUtil.VarToStr(subParentId));
            if (parent == null)
            {
                return "";
            }
            // Both parts go through VarToStr. A parent with SubType 1001 and SubTypeName Assets
            // gives "[1001]Assets".
            return "[" + BaseUtil.VarToStr(parent.SubType) + "]" + BaseUtil.VarToStr(parent.SubTypeName);
        }

        /// <summary>
        /// 是否存在该编码的科目
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // The subject exists when Find returns a record for the code after VarToStr is
            // applied.
            return Session.Find<SubjectFinance>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>
        /// 是否有别的科目(编码不同)用了这个名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            object key = Session.SearchKeyBy<SubjectFinance>("SubName", BaseUtil.VarToStr(name));
            // The key of the record that holds the name is compared with id, so the record itself
            // is not a clash. A name held by key 101 gives false for id 101 and true for id 102.
            return key != null && BaseUtil.VarToStr(key) != BaseUtil.VarToStr(id);
        }
    }
}
