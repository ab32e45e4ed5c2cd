/*
 * Supplies the readers for the finance tree views: finance subjects with their child counts, and
 * voucher sheet types with template names. Each method runs one fixed query and hands the open
 * reader to the caller.
 */
using System.Data;
using LanteTec.Dal;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 财务科目数据持久化
    /// </summary>
    public partial class SubjectFinanceDao : BaseDao
    {
        /// <summary>
        /// 科目及其下级科目数
        /// </summary>
        public IDataReader GetTreeViewInfoBySubjectFinance()
        {
            // A null parent is returned as '', so root subjects share one parent key; CNT counts
            // rows whose SubParentID equals this Id, so a leaf subject gets 0.
            string sql = @"select a.Id,a.SubName,isnull(a.SubParentID,'') as SubParentID,
                                  (select count(1) from SubjectFinance b where b.SubParentID=a.Id) as CNT
                             from SubjectFinance a order by a.Id";
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 财务凭证单据类型及其名称
        /// </summary>
        public IDataReader GetTreeViewInfoByVoucherSheetType()
        {
            string sql = @"select a.SheetType,c.SheetName as SheetTypeName
                             from VoucherSheetType a left join SysSheetTemplate c on c.SheetType=a.SheetType
                            order by a.Sequence";
            return Context.GetRecordReader(sql);
        }
    }
}
