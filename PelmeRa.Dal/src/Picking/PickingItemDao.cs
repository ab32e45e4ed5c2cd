/*
 * Returns every PickingItem row from all groups, with no filter: the group number, the sequence
 * and the item id trimmed of surrounding spaces, exposed as Id.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Picking
{
    /// <summary>
    /// 拣货小组货号Dao
    /// </summary>
    public class PickingItemDao : BaseDao
    {
      
        /// <summary>
        /// 得到其他拣货组的货号
        /// </summary>
        /// <returns></returns>
        public IDataReader GetOtherPickGroupAllItem()
        {
            string sqlstr = "SELECT Picking_no,Sequence,LTRIM(RTRIM(ItemId)) as Id FROM PickingItem ";
            return Context.GetRecordReader(String.Format(sqlstr));
        }
    }
}
