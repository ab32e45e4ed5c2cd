/*
 * Loads the account-project page data in one round trip. A two-statement batch returns a DataSet
 * whose first table lists project types with their project counts, and whose second lists all
 * projects ordered by type.
 */
using System.Data;
using LanteTec.Dal;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 系统往来单位数据持久化
    /// </summary>
    public partial class AccountProjectDao : BaseDao
    {
        /// <summary>
        /// 往来单位类型(带单位数 CNT)与全部往来单位
        /// </summary>
        public DataSet GetAccountProjectTypeAndAccountProjectInfo()
        {
            string sql = @"select t.ProTypeId,t.ProTypeName,(select count(1) from AccountProject p where p.AccountProType=t.ProTypeId) as CNT
                             from AccountProjectType t order by t.ProTypeId;
                           select a.Id,a.AccountProId,a.AccountProName,a.AccountProCode,a.AccountProType from AccountProject a order by a.AccountProType,a.AccountProId";
            return Context.GetDataSet(sql);
        }
    }
}
