/*
 * Declares the EntityBiz base for the OperatorBiz partial class and exposes DbUtil's
 * reader-to-table conversion as a static helper that needs no instance.
 */
using System.Data;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 操作员 业务逻辑
    /// </summary>
    public partial class OperatorBiz : EntityBiz<OperatorBiz, Operator>
    {
        /// <summary>
        /// datareader -> DataTable
        /// </summary>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            return DbUtil.ConvertTableFromReader(reader);
        }
    }
}
