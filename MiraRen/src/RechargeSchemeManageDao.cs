/*
 * Reads recharge schemes and their item entries from the local SQLite database through static
 * helpers inherited from SQLiteHelper, with the connection string prepared in the constructor
 * before any query runs. GetList returns a DataTable of the schemes active today for a branch,
 * optionally narrowed to one member class. GetRechargeSchemeGiftEntry maps one scheme's rows to
 * RechargeSchemeManage objects, GetRechargeSchemeEntryTable returns the item entries of a sheet,
 * and GetRechargeSchemeLimitTimes reads a single scheme's LimitTimes. Every query binds its inputs
 * as parameters, and a null argument is bound as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalnoVo;
using System.Data;
using Quanerel.Core;
using System.Data.SQLite;


namespace MiraRen
{
    /// <summary>
    /// 充值方案
    /// </summary>
    public class RechargeSchemeManageDao : SQLiteHelper
    {
        /// <summary>
        /// The connection string is built in the constructor, so it is ready before any query runs.
        /// </summary>
        public RechargeSchemeManageDao()
        { 
            SQLiteHelper.CreateConnectionString_Base();
        }

        /// <summary>
        /// 获取充值方案数据
        /// </summary>
        /// <param name="vipClsId"></param>
        /// <param name="VipClsCardFlag"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public DataTable GetList(string vipClsId, string VipClsCardFlag, string branchId)
        {         
            DataTable tab = new DataTable();

            // Both the scheme and its gift-ticket subquery keep only rows whose BeginDate..EndDate
            // covers the current date and whose EffectFlag is '1'. BranchId '*' means all
            // branches. Several rows share a SchemeId, one per gift-ticket class, so the outer
            // query is grouped by SchemeId and GiftTicketClsList joins them as "Name x count"
            // text.
            string sql = " select rtrim(a.SchemeId) as Id,\r\n" +
                                     "rtrim(a.SchemeName) as Name,\r\n" +
                                     "b.Name as VipCls,\r\n" +
                                     "0 as OnlineRechargeAmt,\r\n" +
                                     "a.RechargeAmt,\r\n" +
                                     "cast(a.PresentAmt as text) as PresentAmt, \r\n" +
                                     "cast(a.PresentIntegral as text)  as PresentIntegral,\r\n" +
                                     "a.PresentType as PresentTypeId,\r\n" +
                                     "a.VipClsCardFlag,  \r\n" +
                                     "case a.VipClsCardFlag when '1' then '限期' when '2' then '计次' else '储值' end  as DepositTypeName,\r\n" +
                                     "'0' as IsOnline, \r\n" +
                                     "a.CashFlag, a.IntegralFlag,a.ItemFlag, a.GiftTicketFlag,a.GiftNumber,\r\n" +
                                      " ( select GROUP_CONCAT(giftticketclsName || 'x' || cast(GiftNumber as text))  from " +
                                      " ( select giftticketclsId,b1.Name as giftticketclsName,a1.GiftNumber  from RechargeSchemeManage a1 left join  GiftTicketCls b1 on a1.giftticketclsId  =b1.Id \r\n" +
                        "where datetime(a1.BeginDate) <= datetime(current_date)\r\n" +
                                           "and datetime(a1.EndDate) >= datetime(current_date) \r\n" +
                                           "and a1.EffectFlag='1' and  a1.SchemeId = a.SchemeId  ) )  \r\n" +
                                      " as  GiftTicketClsList  ,\r\n" +
                                     " a.IsStaging,"+
                                     " a.Staging,"+
                                     " a.Islimit,"+
                                     " a.IntegralType,"+ 
                                     " (case when a.IntegralType='0' then '按积分' else '按比例' end) as IntegralTypeName,"+
                                     " a.IntegralRate ,a.Validate,a.LimitTimes,rtrim(a.PlanId) as PlanId\r\n" +
                                "from RechargeSchemeManage a\r\n" +
                           "left join vipcls  b \r\n" +
                                  "on b.Id=a.vipclsid \r\n" +
                          "where datetime(a.BeginDate) <= datetime(current_date)\r\n" +
                            "and datetime(a.EndDate) >= datetime(current_date) \r\n" +
                            "and a.EffectFlag='1' "+
                            "and (rtrim(a.BranchId)=@BranchId or  rtrim(a.BranchId)='*')";           

            // A list is used so that @VipClsId can be added only when the member-class filter is
            // appended below.
            List<SQLiteParameter> prams = new List<SQLiteParameter>();
            // Stored BranchId values are compared after rtrim, but the argument itself is not
            // trimmed. A branchId with trailing spaces would therefore match only the '*' rows.
            prams.Add(new SQLiteParameter("@BranchId", branchId ?? ""));

            // Only an empty string skips the member-class filter; a null vipClsId still adds it
            // with an empty value. VipClsIdStr holds ids each followed by ';', and an empty or
            // null list means every class qualifies.
            if (vipClsId != "")
            {
                // Example: VipClsIdStr "A01;B02;" becomes ";A01;B02;", and the pattern for "B02"
                // is "%;B02;%", so it matches. "B0" gives "%;B0;%" and does not match, so the
                // surrounding ';' stops partial ids from matching. SQLite's LIKE ignores case for
                // ASCII letters, so "b02" matches as well.
                sql += " and (length(a.VipClsIdStr)=0 or a.VipClsIdStr is null or (';' || a.VipClsIdStr) like '%;' || @VipClsId || ';%')";
                // A null vipClsId reaches this point, because it is not equal to "", and is bound
                // as "". The pattern then becomes "%;;%", so apart from schemes with an empty or
                // null list, it matches only lists that contain an empty entry.
                prams.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            }

            // The outer select has no aggregate of its own. SQLite then takes the other columns
            // from one row of each SchemeId group. When rows of one scheme differ in fields such
            // as VipCls or GiftNumber, the values shown come from one of those rows. Only
            // GiftTicketClsList combines them all.
            sql += " group by a.SchemeId";

            // The table is returned as the query shapes it. OnlineRechargeAmt is always 0 and
            // IsOnline is always '0', while PresentAmt and PresentIntegral come back as text.
            tab = SQLiteHelper.ExecuteDataTable_Base(sql, prams.ToArray());

            return tab;
        }

        /// <summary>
        /// 获取充值方案现金赠送
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public List<RechargeSchemeManage> GetRechargeSchemeGiftEntry(string Id, string branchId)
        {
            // Stays empty, and is returned empty, when no row matches the scheme and branch.
            List<RechargeSchemeManage> rechargeSchemeGiftEntry = new List<RechargeSchemeManage>();
            // Unlike GetList, this query does not check the BeginDate/EndDate range, so
            // out-of-date rows with EffectFlag '1' are still returned. The GROUP BY collapses
            // duplicates from the item join.
            string selectStr = " select BranchId,\r\n" +
                                     "SchemeId,\r\n" +
                                     "SchemeName,\r\n" +
                                     "VipClsId,\r\n" +
                                     "RechargeAmt,\r\n" +
                                     "PresentAmt,\r\n" +
                                     "Validate,\r\n" +
                                     "BeginDate,\r\n" +
                                     "EndDate,\r\n" +
                                     "RechargeSchemeManage.Memo as Memo,\r\n" +                                  
                                     "VipClsCardFlag,\r\n" +
                                     "PresentType,\r\n" +
                                     "PresentIntegral,\r\n" +
                                     "GiftTicketClsId,\r\n" +
                                     "GiftValidPeriodFlag,\r\n" +
                                     "GiftBeginDate,\r\n" +
                                     "GiftEndDate,\r\n" +
                                     "GiftValidDays,\r\n" +
                                     "MessageTemplate,\r\n" +
                                     "CashFlag,\r\n" +
                                     "RechargeSchemeManage.IntegralFlag IntegralFlag,\r\n" +
                                     "GiftTicketFlag,\r\n" +
                                     "GiftNumber,\r\n" +
                                     "ItemFlag,\r\n" +
                                     "IntegralType,\r\n" +
                                     "IntegralRate,\r\n" +
                                     "PlanId\r\n" +
                                "from RechargeSchemeManage\r\n"+
                          "left join item on item.id = RechargeSchemeManage.ItemId\r\n" +
                          "where SchemeId = @SchemeId and EffectFlag='1' and (rtrim(RechargeSchemeManage.BranchId)=@BranchId or rtrim(RechargeSchemeManage.BranchId)='*')";
            // The grouping omits BranchId, BeginDate, EndDate, Memo, IntegralType and
            // IntegralRate, so those values come from one row of each group. A scheme stored both
            // for '*' and for this branch with otherwise equal fields therefore yields a single
            // entry.
            selectStr+="   group by\r\n" +
                                     "SchemeId,\r\n" +
                                     "SchemeName,\r\n" +
                                     "VipClsId,\r\n" +
                                     "RechargeAmt,\r\n" +
                                     "PresentAmt,\r\n" +
                                     "Validate,\r\n" +                                  
                                     "VipClsCardFlag,\r\n" +
                                     "PresentType,\r\n" +
                                     "PresentIntegral,\r\n" +
                                     "GiftTicketClsId,\r\n" +
                                     "GiftValidPeriodFlag,\r\n" +
                                     "GiftBeginDate,\r\n" +
                                     "GiftEndDate,\r\n" +
                                     "GiftValidDays,\r\n" +
                                     "MessageTemplate,\r\n" +
                                     "CashFlag,\r\n" +
                                     "RechargeSchemeManage.IntegralFlag,\r\n" +
                                     "GiftTicketFlag,\r\n" +
                                     "GiftNumber,\r\n" +
                                     "ItemFlag,\r\n" +
                                     "PlanId";
            // A null Id or branchId is bound as "". This matches only rows whose SchemeId is
            // empty, or rows with BranchId '*' for the branch.
            SQLiteParameter[] prams = new SQLiteParameter[]
            {
                new SQLiteParameter("@SchemeId", Id ?? ""),
                new SQLiteParameter("@BranchId", branchId ?? "")
            };
            // The using block disposes the reader once the loop ends, including when a conversion
            // below throws.
            using (IDataReader reader = SQLiteHelper.ExecuteReader_Base(selectStr, prams))
            {
                while (reader.Read())
                {
                    // One object is built per grouped row. Numeric columns such as RechargeAmt and
                    // PresentAmt are read back as strings.
                    RechargeSchemeManage RechargeSchemeManageGiftEntry = new RechargeSchemeManage();
                    RechargeSchemeManageGiftEntry.BranchId = SQLiteHelper.GetString(reader["BranchId"]);
                    RechargeSchemeManageGiftEntry.SchemeId = SQLiteHelper.GetString(reader["SchemeId"]);
                    RechargeSchemeManageGiftEntry.SchemeName = SQLiteHelper.GetString(reader["SchemeName"]);
                    RechargeSchemeManageGiftEntry.VipClsId = SQLiteHelper.GetString(reader["VipClsId"]);
                    RechargeSchemeManageGiftEntry.RechargeAmt = SQLiteHelper.GetString(reader["RechargeAmt"]);
                    RechargeSchemeManageGiftEntry.PresentAmt = SQLiteHelper.GetString(reader["PresentAmt"]);
                    RechargeSchemeManageGiftEntry.Validate = SQLiteHelper.GetString(reader["Validate"]);
                    RechargeSchemeManageGiftEntry.BeginDate = SQLiteHelper.GetString(reader["BeginDate"]);
                    RechargeSchemeManageGiftEntry.EndDate = SQLiteHelper.GetString(reader["EndDate"]);
                    // Memo and IntegralFlag are qualified and aliased in the select so that these
                    // reader lookups resolve to the scheme's columns rather than to columns of the
                    // joined item table.
                    RechargeSchemeManageGiftEntry.Memo = SQLiteHelper.GetString(reader["Memo"]);                   
                    RechargeSchemeManageGiftEntry.VipClsCardFlag = SQLiteHelper.GetString(reader["VipClsCardFlag"]);
                    RechargeSchemeManageGiftEntry.PresentType = SQLiteHelper.GetString(reader["PresentType"]);
                    RechargeSchemeManageGiftEntry.PresentIntegral = SQLiteHelper.GetString(reader["PresentIntegral"]);
                    RechargeSchemeManageGiftEntry.GiftTicketClsId = SQLiteHelper.GetString(reader["GiftTicketClsId"]);
                    RechargeSchemeManageGiftEntry.GiftValidPeriodFlag = SQLiteHelper.GetString(reader["GiftValidPeriodFlag"]);
                    RechargeSchemeManageGiftEntry.GiftBeginDate = SQLiteHelper.GetString(reader["GiftBeginDate"]);
                    RechargeSchemeManageGiftEntry.GiftEndDate = SQLiteHelper.GetString(reader["GiftEndDate"]);
                    RechargeSchemeManageGiftEntry.GiftValidDays = SQLiteHelper.GetString(reader["GiftValidDays"]);
                    RechargeSchemeManageGiftEntry.MessageTemplate = SQLiteHelper.GetString(reader["MessageTemplate"]);
                    // Flag columns become true only for the exact text "1".
                    RechargeSchemeManageGiftEntry.CashFlag = "1" == SQLiteHelper.GetString(reader["CashFlag"]);
                    RechargeSchemeManageGiftEntry.IntegralFlag = "1" == SQLiteHelper.GetString(reader["IntegralFlag"]);
                    RechargeSchemeManageGiftEntry.GiftTicketFlag = "1" == SQLiteHelper.GetString(reader["GiftTicketFlag"]);
                    // GiftNumber and IntegralRate are the only numeric fields in the object; every
                    // other value is kept as text or turned into a flag.
                    RechargeSchemeManageGiftEntry.GiftNumber = SQLiteHelper.GetInt32(reader["GiftNumber"]);
                    RechargeSchemeManageGiftEntry.ItemFlag = "1" == SQLiteHelper.GetString(reader["ItemFlag"]);
                    RechargeSchemeManageGiftEntry.IntegralType = SQLiteHelper.GetString(reader["IntegralType"]);
                    RechargeSchemeManageGiftEntry.IntegralRate = SQLiteHelper.GetDouble(reader["IntegralRate"]);
                    rechargeSchemeGiftEntry.Add(RechargeSchemeManageGiftEntry);
                }
            }
            // Rows come back in the order SQLite returns the groups; no ORDER BY is applied.
            return rechargeSchemeGiftEntry;
        }

        /// <summary>
        /// 获取RechargeSchemeEntry
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public System.Data.DataTable GetRechargeSchemeEntryTable(string sheetId)
        {
                     
            // The first branch names an entry's item from Item, taking the barcode from Item when
            // the entry has none. The second names it from ItemBarcodeUnit for unit barcodes, so
            // an entry matching both can appear twice.
            string selectStr = @"select a.*, b.Name ItemName 
                                                from ( select t.FlowId,t.SheetId,t.Sequence,t.ItemId,t.UseCounter,
                                                (case when ifnull(t.Barcode,'')='' then t1.Barcode else t.Barcode end) as Barcode 
                                                ,t.RechargeType,t.Validate,t.LimitQuantity
                                                from  RechargeSchemeEntry t
                                                left join Item t1 on t.Itemid=t1.Id  where SheetId = @SheetId  ) a
                                                inner join Item b on a.ItemId = b.Id and ifnull(a.Barcode,b.Barcode) = b.Barcode
                                                where SheetId = @SheetId
                                                union all
                                                select a.*, b.BarcodeName ItemName 
                                                from RechargeSchemeEntry a
                                                inner join ItemBarcodeUnit b on a.ItemId = b.ItemId and a.Barcode = b.Barcode
                                                where SheetId = @SheetId ";
            // The one @SheetId parameter serves all three places it appears: the inner subquery,
            // the outer filter of the first branch and the second branch.
            SQLiteParameter[] prams = new SQLiteParameter[] { new SQLiteParameter("@SheetId", sheetId ?? "") };
            
           // With UNION ALL, the result's column names come from the first branch. The first
           // branch's inner join keeps an entry even when its computed Barcode is null, because
           // ifnull then compares the item's barcode with itself. An entry whose Barcode is '' and
           // whose item barcode is also '' matches only an Item row with barcode ''.
           return ExecuteDataTable_Base(selectStr, prams);           
        }

        /// <summary>
        /// 充值方案的限购次数
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public int GetRechargeSchemeLimitTimes(string sheetId)
        {
            //获取充值方案单据的限购次数
            string xSql = @"select LimitTimes  from rechargeSchemeManage where schemeId = @SchemeId";
            // The argument named sheetId is bound to SchemeId, so callers pass a scheme id here.
            SQLiteParameter[] prams = new SQLiteParameter[] { new SQLiteParameter("@SchemeId", sheetId ?? "") };
            // An unknown scheme yields a null scalar, which Convert.ToInt32 turns into 0.
            object limitTimes = SQLiteHelper.ExecuteScalar_Base(xSql, prams);
            // A scheme whose LimitTimes is NULL reads as DBNull and returns 0, the same as an
            // unknown scheme. If several rows share the SchemeId, the value comes from the first
            // row returned.
            return limitTimes == DBNull.Value ? 0 : Convert.ToInt32(limitTimes);
        }
    }
}
