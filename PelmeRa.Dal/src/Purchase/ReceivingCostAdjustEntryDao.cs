/*
 * Deletes all ReceivingCostAdjustEntry detail rows of one cost-adjustment sheet. The sheet id is
 * turned into the SQL value through SqlUtil.GetSQLValue.
 */
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Purchase
{
    public class ReceivingCostAdjustEntryDao : BaseDao
    {
        /// <summary>
        /// 根据单据ID删除明细数据
        /// </summary>
        /// <param name="KeyAsStr"></param>
        public void DeleteReceivingCostAdjustEntry(string KeyAsStr)
        {
            Context.Execute("delete from ReceivingCostAdjustEntry where SheetId=" + SqlUtil.GetSQLValue(KeyAsStr));
        }
    }
}
