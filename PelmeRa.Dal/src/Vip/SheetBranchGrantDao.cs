/*
 * Stores which branches a sheet is granted to, in SheetBranchGrant, and runs a group of
 * recharge-scheme lookups and updates; every statement goes through Context. A sheet's grants can
 * be rewritten one row at a time, with delete followed by InsertSheetBranchGrant calls, or in a
 * single batch with BatchSave. Readers are returned open, and the caller reads and closes them.
 * The recharge-scheme methods let a caller check whether a scheme is referenced by effective or
 * approved documents before changing its status with UpdateSchemeStatus. Null string arguments to
 * the parameterized queries are bound as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;
using System.Linq;
using PelmeRa.Model.Vip;

namespace PelmeRa.Dal.Vip
{
    /// <summary>
    /// Each SheetBranchGrant row links a SheetId and SheetType to one BranchId. A BranchId of '*'
    /// is treated by SelectDtBySheetBranchGrantBranchId as matching any branch.
    /// </summary>
    public class SheetBranchGrantDao : BaseDao
    {
        /// <summary>
        /// Adds one grant row, with the values embedded as literals from SqlUtil.GetSQLValue.
        /// Nothing here checks for an existing row, so two calls with the same values issue two
        /// inserts.
        /// </summary>
        public void InsertSheetBranchGrant(string SheetId, string SheetType, string BranchId)
        {
            Context.Execute("insert into SheetBranchGrant(SheetId,SheetType,BranchId)"
                + "values(" + SqlUtil.GetSQLValue(SheetId)
                + ","+SqlUtil.GetSQLValue(SheetType)
                +","+SqlUtil.GetSQLValue(BranchId)
                + ")");
               
        }

        /// <summary>
        /// Removes every grant of the sheet. Calling this and then InsertSheetBranchGrant replaces
        /// the grants; BatchSave does both in one command.
        /// </summary>
        public void delete(string SheetId)
        {
            Context.Execute("delete from SheetBranchGrant where SheetId=" + SqlUtil.GetSQLValue(SheetId));
        }

        /// <summary>
        /// Returns BranchId and branch Name for each grant of the sheet. The left join keeps grants
        /// with no matching Branch row, giving a null Name, which includes '*' rows unless a branch
        /// has that Id.
        /// </summary>
        public IDataReader SelectSheetBranchGrant(string Id)
        {
            string sql = @"select BranchId,Branch.Name from SheetBranchGrant left join Branch on SheetBranchGrant.BranchId=Branch.Id where SheetId=@SheetId";

            return Context.GetRecordReader(sql, new SqlParameter("@SheetId", Id ?? ""));
        }

        /// <summary>
        /// A row matches when its BranchId equals the argument or is '*'. With rows (S1,B01) and
        /// (S1,'*'), asking for S1 and B02 returns only the '*' row, and asking for S1 and B01
        /// returns both. An empty result means the branch has no grant for the sheet.
        /// </summary>
        public IDataReader SelectDtBySheetBranchGrantBranchId(string SheetId, string BranchId)
        {
            string sql = @"select * from SheetBranchGrant where  SheetId=@SheetId and (BranchId=@BranchId or BranchId='*')";

            return Context.GetRecordReader(sql, new SqlParameter("@SheetId", SheetId ?? ""), new SqlParameter("@BranchId", BranchId ?? ""));
        }

        public IDataReader SelectBranch()
        {
            // Id is aliased as BranchId to match the grant readers above. A NULL Property fails
            // Property<>'9' under SQL comparison rules, so those branches are excluded as well.
            string sql = @"select Id as BranchId from Branch where Property<>'9'  and UseFlag='1'";

            return Context.GetRecordReader(sql);
        }

        #region  会员充值方案
        /// <summary>
        /// 删除方案
        /// </summary>
        /// <returns></returns>
        public int DeleterechargeScheme(string Id,string ItemId)
        {
            // Returns the number of entry rows deleted; 0 means no line matched that SheetId and
            // ItemId.
            return Context.Execute("delete from RechargeSchemeEntry where SheetId=@SheetId and ItemId=@ItemId ",
                new SqlParameter("@SheetId", Id ?? ""), new SqlParameter("@ItemId", ItemId ?? ""));
        }

        /// <summary>
        /// 查询充值商品
        /// </summary>
        /// <returns></returns>
        public IDataReader SelectItem(string ItemId)
        {
            // ItemId is a list joined by the three-character sequence quote, comma, quote. For
            // example A1','A2 splits into A1 and A2. A null or empty input gives one empty id.
            string[] ids = (ItemId ?? "").Split(new[] { "','" }, StringSplitOptions.None);
            var names = new List<string>();
            var parameters = new List<SqlParameter>();
            // Each id gets its own parameter, @ItemId0, @ItemId1 and so on, so ids A1 and A2
            // produce in(@ItemId0,@ItemId1).
            for (int i = 0; i < ids.Length; i++)
            {
                names.Add("@ItemId" + i);
                parameters.Add(new SqlParameter("@ItemId" + i, ids[i]));
            }

            // Items without a Unit row still appear, with a null UnitName. Ids with no Item row
            // produce no row.
            string sql = @"select a.Id  as ItemId,a.Barcode as Barcode,a.Name as ItemName,b.Name as UnitName, a.Size as Size,a.RetailPrice as RetailPrice 
                from Item a left join Unit b on b.Id = a.UnitId where a.Id in(" + string.Join(",", names.ToArray()) + ") ";

            return Context.GetRecordReader(sql, parameters.ToArray());
        }

        /// <summary>
        /// 判断充值方案是否被单据引用
        /// </summary>
        /// <returns></returns>
        public IDataReader SelectReferredPlan(string schemeId)
        {
            // A non-empty reader means at least one RechargeSchemeManage row with EffectFlag '1'
            // references the scheme.
            string sql = @"  select * from RechargeSchemeManage where SchemeId =  @SchemeId and EffectFlag = '1'";
            return Context.GetRecordReader(sql, new SqlParameter("@SchemeId", schemeId ?? ""));
        }

        /// <summary>
        /// 判断充值方案是否被单据引用
        /// </summary>
        /// <returns></returns>
        public IDataReader SelectReferredPlanAppoved(string schemeId)
        {
            // Same check against RechargeSchemePlanEntry, counting only entries with ApproveFlag
            // '1'.
            string sql = @"  select * from RechargeSchemePlanEntry where SchemeId =  @SchemeId and ApproveFlag = '1'";
            return Context.GetRecordReader(sql, new SqlParameter("@SchemeId", schemeId ?? ""));
        }

        /// <summary>
        /// 更新充值方案状态
        /// </summary>
        /// <param name="schemeId">充值方案ID</param>
        /// <returns></returns>
        public bool UpdateSchemeStatus(string schemeId, string schemeStatus)
        {
            string sql = @" update RechargeScheme set SchemeStatus=@SchemeStatus where Id=@Id";

            // Returns true when at least one RechargeScheme row was updated and false when no row
            // has that Id.
            return Context.Execute(sql, new SqlParameter("@SchemeStatus", schemeStatus ?? ""), new SqlParameter("@Id", schemeId ?? "")) > 0;
        }

        /// <summary>
        /// 查询充值方案状态
        /// </summary>
        /// <param name="schemeId">充值方案ID</param>
        /// <returns></returns>
        public string GetSchemeStatus(string schemeId)
        {
            string sql = "select SchemeStatus from RechargeScheme where Id=@Id";

            // GetScalar uses only the first row's SchemeStatus, which BaseUtil.VarToStr converts
            // to the returned string.
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter("@Id", schemeId ?? "")));
        }

        /// <summary>
        /// 判断所有单据是否是作废状态
        /// </summary>
        /// <param name="schemeId"></param>
        /// <returns></returns>
        public bool IsAllCancel(string schemeId)
        {
            string sql = "select * from RechargeSchemeManage  where SchemeId =@SchemeId";
            DataTable tb = new DataTable();
            // The management rows are copied into a DataTable so they can be checked one by one.
            tb = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql, new SqlParameter("@SchemeId", schemeId ?? "")));
            // A scheme with no management rows returns false, the same result as a scheme that
            // still has an effective row. The result alone cannot tell these two cases apart.
            if (tb == null || tb.Rows.Count == 0)
            {
                return false;
            }
            // Any row with EffectFlag '1' makes the result false. Flags '0','0' give true, while
            // '0','1' give false. A NULL flag becomes "" through DBNull.ToString and counts as not
            // effective.
            foreach (DataRow rw in tb.Rows)
            {
                if (rw["EffectFlag"].ToString() == "1")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 充值方案赠送券
        /// </summary>
        /// <returns></returns>
        public IDataReader GetRechargeSchemeGiftsBySchemeId(string SchemeId)
        {
            IDataReader reader = null;

            // Returns one row per gift line of the scheme, with the class name from GiftTicketCls,
            // which is null if the class is missing. The validity columns are returned as stored:
            // period flag, fixed begin and end dates, begin offset and valid days.
            string sql = @"SELECT a.FlowId,a.SchemeId ,a.GiftTicketClsId ,a.GiftNumber,
								b.Name  AS GiftTicketClsName,
                                    a.GiftValidPeriodFlag ,
                                    a.GiftBeginDate ,a.GiftEndDate , a.GiftBeginValidDays ,
                                    a.GiftValidDays 
                                    FROM RechargeSchemeGifts a
                                    left join  dbo.GiftTicketCls b ON a.GiftTicketClsId = b.Id
                                 WHERE a.SchemeId = @SchemeId";
            // Exceptions from GetRecordReader are rethrown to the caller, not swallowed.
            try
            {
                reader = Context.GetRecordReader(sql, new SqlParameter("@SchemeId", SchemeId ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return reader;
        }
        /// <summary>
        /// 付费卡赠送方式赠送券
        /// </summary>
        /// <returns></returns>
        public IDataReader GetPaidVipSendGiftByVipClsId(string VipClsId, string SendType)
        {
            IDataReader reader = null;

            // Keyed by card class and SendType. The name is built as '[' + id without spaces + ']
            // ' + name, so class ' T01 ' named Coupon gives '[T01] Coupon'. When there is no class
            // row, b.Name is null, and under SQL Server's default null concatenation the whole
            // name is null.
            string sql = @"SELECT a.FlowId,a.VipClsId ,a.GiftTicketClsId ,a.GiftNumber,
								'['+REPLACE(a.GiftTicketClsId,' ','')+'] '+b.Name  AS GiftTicketClsName,
                                    a.GiftValidPeriodFlag ,
                                    a.GiftBeginDate ,a.GiftEndDate , a.GiftBeginValidDays ,
                                    a.GiftValidDays 
                                    FROM PaidVipSendGift a
                                    left join  dbo.GiftTicketCls b ON a.GiftTicketClsId = b.Id
                                 WHERE a.VipClsId = @VipClsId and SendType= @SendType";
            try
            {
                reader = Context.GetRecordReader(sql, new SqlParameter("@VipClsId", VipClsId ?? ""), new SqlParameter("@SendType", SendType ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return reader;
        }
        /// <summary>
        /// 根据充值方案获取相应的方案明细
        /// </summary>
        /// <param name="SheetId">单据号</param>
        /// <param name="SchemeId">充值方案ID</param>
        /// <returns></returns>
        public IDataReader GetRechargeSchemePlansByPlanId(string sheetId, string SchemeId)
        {
            IDataReader reader = null;

            // The filter on c.SheetId keeps only schemes that have a plan entry on the given
            // sheet. Gifts are left joined, so a scheme with three gift lines gives three rows,
            // and one with no gift lines gives one row with null gift columns.
            string sql = @"SELECT a.id,a.Name,a.RechargeAmt,a.MessageTemplate,a.PresentIntegral,a.PresentType,a.VipClsCardFlag,b.GiftTicketClsId ,b.GiftNumber ,b.GiftValidPeriodFlag,b.GiftBeginDate,b.GiftEndDate,b.GiftBeginValidDays,b.GiftValidDays,c.BeginDate,c.EndDate,c.SheetId PlanSheetId
                        FROM dbo.RechargeScheme a LEFT JOIN dbo.RechargeSchemePlanEntry c ON a.id = c.SchemeId
                        LEFT JOIN dbo.RechargeSchemeGifts b ON a.id=b.SchemeId
                                 WHERE  c.SheetId = @SheetId";
            try
            {
                reader = Context.GetRecordReader(sql, new SqlParameter("@SheetId", sheetId ?? ""));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return reader;
        }

        #endregion 会员充值方案

        /// <summary>
        /// Replaces all grants of sheetId with the list in one command. A null or empty list only
        /// clears the sheet's grants.
        /// </summary>
        public void BatchSave(string sheetId, List<SheetBranchGrant> list)
        {
            var sb = new StringBuilder();
            var parameters = new List<SqlParameter>();
            sb.Append("delete from SheetBranchGrant where SheetId=@SheetId;");
            // The delete binds @SheetId from sheetId. Each insert binds its own @SheetId{n} from
            // the list item, so inserted rows take the item's SheetId.
            parameters.Add(new SqlParameter("@SheetId", sheetId ?? ""));
            if (list != null && list.Any())
            {
                // index keeps parameter names unique in the batch. Two items give @SheetId0,
                // @SheetType0, @BranchId0, @SheetId1, @SheetType1 and @BranchId1.
                int index = 0;
                list.ForEach(e => {
                    sb.AppendFormat("insert into SheetBranchGrant(SheetId,SheetType,BranchId) values(@SheetId{0},@SheetType{0},@BranchId{0});", index);
                    parameters.Add(new SqlParameter("@SheetId" + index, e.SheetId ?? ""));
                    parameters.Add(new SqlParameter("@SheetType" + index, e.SheetType ?? ""));
                    parameters.Add(new SqlParameter("@BranchId" + index, e.BranchId ?? ""));
                    index++;
                });
            }
            // The delete and all inserts are sent in one Execute, carrying 1 + 3n parameters for n
            // items.
            Context.Execute(sb.ToString(), parameters.ToArray());
        }
  
    }
}
