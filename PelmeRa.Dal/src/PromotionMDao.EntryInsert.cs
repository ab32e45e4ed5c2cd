/*
 * Writes a promotion sheet's rows, one row per call. InsertEntry stores every setting of a
 * PromotionEntry under the given sheet id. InsertDay adds one day to the sheet's list of valid
 * days. A sheet with several entries or days therefore needs one call for each row. Parameters are
 * built with the base class's CreateParameter.
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
    public partial class PromotionMDao : BaseDao
    {
        /// <summary>
        /// 插入一行促销明细(流水号由库生成)
        /// </summary>
        public int InsertEntry(string sheetId, PromotionEntry e)
        {
            // The column list and the VALUES list pair up by position, so a column added to one
            // must go into the other at the same place. The parameter array is matched by name, so
            // its order does not matter. FlowId is not listed, so the database fills it in. Names
            // such as ReferReatailPrice and limitQty are spelled the way the table's columns are
            // and must stay that way.
            string sql = @"INSERT INTO dbo.PromotionEntry
                             (SheetId,Sequence,ItemId,Barcode,ItemClsId,BrandId,ReferReatailPrice,ReferPurchasePrice,ThresholdQty,PromotionFlag,
                              PromotionPrice,ApportionPrice,Discount,OverAlllimitQty,limitQty,PoolRate,Flag,EffectFlag,UserQty,PresentFlag,
                              VipDayLimitQty,VipMonthLimitQty,VipStageQty,GroupNum)
                           VALUES
                             (@SheetId,@Sequence,@ItemId,@Barcode,@ItemClsId,@BrandId,@ReferReatailPrice,@ReferPurchasePrice,@ThresholdQty,@PromotionFlag,
                              @PromotionPrice,@ApportionPrice,@Discount,@OverAlllimitQty,@limitQty,@PoolRate,@Flag,@EffectFlag,@UserQty,@PresentFlag,
                              @VipDayLimitQty,@VipMonthLimitQty,@VipStageQty,@GroupNum)";
            // The sheet id comes from the argument, not from the entry, so the row always belongs
            // to the sheet the caller names.
            return Context.Execute(sql, new SqlParameter[] {
                CreateParameter("@SheetId", sheetId),
                CreateParameter("@Sequence", e.Sequence),
                CreateParameter("@ItemId", e.ItemId),
                CreateParameter("@Barcode", e.Barcode),
                CreateParameter("@ItemClsId", e.ItemClsId),
                CreateParameter("@BrandId", e.BrandId),
                CreateParameter("@ReferReatailPrice", e.ReferReatailPrice),
                CreateParameter("@ReferPurchasePrice", e.ReferPurchasePrice),
                CreateParameter("@ThresholdQty", e.ThresholdQty),
                CreateParameter("@PromotionFlag", e.PromotionFlag),
                CreateParameter("@PromotionPrice", e.PromotionPrice),
                CreateParameter("@ApportionPrice", e.ApportionPrice),
                CreateParameter("@Discount", e.Discount),
                CreateParameter("@OverAlllimitQty", e.OverAlllimitQty),
                CreateParameter("@limitQty", e.limitQty),
                CreateParameter("@PoolRate", e.PoolRate),
                CreateParameter("@Flag", e.Flag),
                CreateParameter("@EffectFlag", e.EffectFlag),
                CreateParameter("@UserQty", e.UserQty),
                CreateParameter("@PresentFlag", e.PresentFlag),
                CreateParameter("@VipDayLimitQty", e.VipDayLimitQty),
                CreateParameter("@VipMonthLimitQty", e.VipMonthLimitQty),
                CreateParameter("@VipStageQty", e.VipStageQty),
                CreateParameter("@GroupNum", e.GroupNum) });
        }

        /// <summary>
        /// 插入一个促销有效日
        /// </summary>
        public int InsertDay(string sheetId, string day)
        {
            // Each call stores one day. A promotion valid on three days takes three calls with the
            // same sheet id.
            return Context.Execute("INSERT INTO dbo.PromotionDay(SheetId,Day) VALUES(@SheetId,@Day)",
                new SqlParameter[] { CreateParameter("@SheetId", sheetId), CreateParameter("@Day", day) });
        }
    }
}
