using System.Data.SqlClient;
using System.Text.RegularExpressions;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// Small queries the delivery and transfer sheets share: print count, a voucher's line
    /// quantity, whether a sheet is referenced, the effect flag. The table names come from the
    /// business classes as constants; values go in as parameters.
    /// </summary>
    public partial class DeliverySheetDao : BaseDao
    {
        static string Table(string name)
        {
            if (!Regex.IsMatch(name ?? "", "^[A-Za-z]+$"))
            {
                throw new System.ArgumentException("bad table name: " + name);
            }
            return name;
        }

        public int AddPrintCount(string table, string sheetId)
        {
            return Context.Execute("update " + Table(table) + " set PrintCount = isnull(PrintCount,0) + 1 where Id = @Id",
                new SqlParameter("@Id", sheetId ?? ""));
        }

        /// <summary>
        /// 单据明细上某商品的实际数量合计
        /// </summary>
        public double SumEntryQty(string entryTable, string sheetId, string itemId)
        {
            return BaseUtil.VarToFloat(Context.GetScalar(
                "select sum(ActualQty) from " + Table(entryTable) + " where SheetId = @SheetId and ItemId = @ItemId",
                new SqlParameter("@SheetId", sheetId ?? ""), new SqlParameter("@ItemId", itemId ?? "")));
        }

        /// <summary>
        /// 是否有单据以 voucherId 为来源单
        /// </summary>
        public bool IsVoucherUsed(string table, string voucherId)
        {
            return BaseUtil.VarToInt(Context.GetScalar("select count(1) from " + Table(table) + " where VoucherId = @VoucherId",
                new SqlParameter("@VoucherId", voucherId ?? ""))) > 0;
        }

        public int SetEffectFlag(string table, string sheetId, bool effect)
        {
            return Context.Execute("update " + Table(table) + " set EffectFlag = @Flag where Id = @Id",
                new SqlParameter("@Flag", effect ? "1" : "0"), new SqlParameter("@Id", sheetId ?? ""));
        }
    }
}
