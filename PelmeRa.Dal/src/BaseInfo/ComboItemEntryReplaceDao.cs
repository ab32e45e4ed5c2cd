/*
 * Removes the substitute rows recorded for one component of one combo product, matching
 * ComboItemEntryReplace on both combo id and component id.
 */
using System.Linq;

using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal.BaseInfo
{
    public class ComboItemEntryReplaceDao : BaseDao
    {
        /// <summary>
        /// 删除组合商品指定子商品的替代商品记录
        /// </summary>
        /// <param name="ComboId">组合商品Id</param>
        /// <param name="entryId">子商品Id</param>
        public void DeleteByEntryId(string ComboId, string entryId)
        {
            // Null arguments are sent as empty strings, so they match only rows whose ids are
            // empty.
            this.Context.Execute(@"delete from ComboItemEntryReplace where ComboItemId=@ComboId and ItemId = @EntryId",
                new SqlParameter[] { new SqlParameter("@ComboId", (object)ComboId ?? string.Empty), new SqlParameter("@EntryId", (object)entryId ?? string.Empty) });
        }
    }
}
