/*
 * Reads every invoice print item setting together with readable names for its item type and data
 * type, looked up in the dictionary table.
 */
#region Using

using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
    /// <summary>
    /// InvoicePrintItemDao 的摘要说明。
    /// </summary>
    public class InvoicePrintItemDao : BaseDao
    {
        #region 扩展接口
        public IDataReader SelectPrintItem()
        {
            // Both joins are left joins narrowed by DictType, so a setting whose type code has no
            // dictionary entry still appears, with a null name.
            string sql = @"   select  PrintItemId,PrintItemName,
                                      PrintItemType, b.OptionName as PrintItemTypeName, 
                                      PrintDataType, c.OptionName as PrintDataTypeName
                                 from InvoicePrintSetting a
                            left join DictTable b on a.PrintItemType=b.OptionId and b.DictType='PrintItemType'
                            left join DictTable c on a.PrintDataType=c.OptionId and c.DictType='PrintDataType' ";

            return Context.GetRecordReader(sql);
        }

        #endregion
    }
}
