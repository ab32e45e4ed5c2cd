/*
 * Returns the records for an id from SysMacAddrUnionOperatorDao, converted into a DataTable by
 * DbUtil.ConvertTable.
 */
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model.SysManagement;
using PelmeRa.Dal.SysManagement;

namespace PelmeRa.Bll.SysManagement
{
    public class SysMacAddrUnionOperatorBiz : EntityBiz<SysMacAddrUnionOperatorBiz, SysMacAddrUnionOperator>
    {
        public virtual System.Data.DataTable GetAllInfo(string id)
        {
            return DbUtil.ConvertTable(Get<SysMacAddrUnionOperatorDao>().GetAllInfo(id));
        }
    }
}
