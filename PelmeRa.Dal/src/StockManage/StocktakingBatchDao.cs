/*
 * Runs the database checks that come before and during stocktaking. It sets flags on batch rows,
 * counts pending batches, and lists sheets of many kinds that are still unapproved or unfinished,
 * either for a branch or for one item. The list queries are long UNION ALL texts with a {0} slot.
 * The branch-based ones go through GetSqlWithCondition, which fills the slot with the escaped
 * branch id and appends an item filter chosen by the range flag. The item-based one fills the slot
 * itself through EscapeSqlText. Every statement runs through the inherited Context, and the
 * reader-returning methods pass the IDataReader from Context.GetRecordReader straight back to the
 * caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.StockManage
{
    /// <summary>
    /// 盘点批次Dao
    /// </summary>
    public class StocktakingBatchDao : BaseDao
    {
        /// <summary>
        /// 批次进场
        /// </summary>
        /// <param name="sheetid">单据ID</param>
        public void UpdateEntryFlag(string sheetid)
        {

            // Sets EntryFlag '1' on the batch row whose Id equals sheetid. The id is turned into
            // SQL text by SqlUtil.GetSQLValue and joined into the statement rather than bound as a
            // parameter. An id that matches no row changes nothing.
            string sql = "update StocktakingBatch set EntryFlag='1' where Id=" + SqlUtil.GetSQLValue(sheetid);
            this.Context.Execute(sql);
        }

        /// <summary>
        /// 取投盘方式下，商品是否盘点
        /// </summary>
        /// <param name="sheetid">单据ID</param>
        public void UpdateNeglectFlag(string sheetid)
        {
            // Same pattern as UpdateEntryFlag, but sets NeglectFlag '1'. Nothing here checks the
            // batch's approval or destroy state first, so the caller decides when this may run.
            string sql = "update StocktakingBatch set NeglectFlag='1' where Id=" + SqlUtil.GetSQLValue(sheetid);
            this.Context.Execute(sql);
        }

        /// <summary>
        /// 是否存在未审核的盘点批次
        /// </summary>
        public bool IsExistBatch(string BranchId, string RangeFlag, string ItemClsId)
        {
            // Counts the branch's batches. The range conditions added below depend on RangeFlag,
            // and ApproveFlag '0' limits the count to batches not yet approved.
            string sql = "select count(*) from StocktakingBatch where BranchId=@BranchId";
            // Flag '0' counts unapproved whole-store batches of the branch whatever their class.
            // Any other flag must match both the flag and the class; for example, RangeFlag '1'
            // with ItemClsId 'A' counts only unapproved batches whose RangeFlag is '1' and whose
            // ItemClsId is 'A'.
            if (RangeFlag == "0")
            {
                sql += " and RangeFlag='0'";
            }
            else
            {
                sql += " and RangeFlag=@RangeFlag and  ItemClsId=@ItemClsId ";
            }
            sql += " and ApproveFlag='0' ";
            // All three parameters are always supplied, even when the '0' branch leaves @RangeFlag
            // and @ItemClsId out of the text. Null arguments are bound as empty strings.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@BranchId", BranchId ?? string.Empty),
                new SqlParameter("@RangeFlag", RangeFlag ?? string.Empty),
                new SqlParameter("@ItemClsId", ItemClsId ?? string.Empty)
            };
            // True as soon as one matching batch exists.
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, parameters)) > 0;
        }

        /// <summary>
        /// 是否存在盘点批次
        /// </summary>
        public bool IsExistBatchById(string Id)
        {
            // Existence check by batch Id alone, with no approval or destroy condition. A null Id
            // is bound as an empty string.
            string sql = "select count(*) from StocktakingBatch where Id=@Id";
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", Id ?? string.Empty) })) > 0;
        }

        /// <summary>
        /// 取盘点相关的未审核单据
        /// </summary>
        /// <param name="branchId">盘点分店</param>
        /// <param name="rangeFlag"></param>
        /// <param name="mulitId"></param>
        /// <returns>查询结果</returns>
        public IDataReader GetNotApproveSheet(string branchId, string rangeFlag, string mulitId)
        {
            // Returns one row per entry line of every pending sheet at the branches returned by
            // Bi_Fn_Get_Branch('Local', branchId). Each row carries the sheet name from
            // Rpt_Fn_Get_SheetName and the item's class, supplier and brand from Item, which the
            // range filter uses. Most sources count as pending when ApproveFlag is '0'.
            // DeliveryNote uses Status '1' instead, and IntegralExChange also needs PlanFlag null
            // or '0'. Delivery, DeliveryReturnReceiving, DeliveryNote and DeliveryReturnStock are
            // matched on DCBranchId rather than BranchId. The second CombineSplit part takes
            // ItemId from the header row, so the sheet's own item is listed as well as its lines.
            string sql = @" SELECT dbo.Rpt_Fn_Get_SheetName(m.Id) name,m.*,i.ItemClsId,i.SupplierId,i.ItemBrandId FROM (
                            SELECT Id,BranchId,b.ItemId from StockAdjust a
                            LEFT JOIN StockAdjustEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from TransferInternal a
                            LEFT JOIN TransferInternalEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from BriefStocktaking a
                            LEFT JOIN BriefStocktakingEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from Delivery a
                            LEFT JOIN DeliveryEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.DCBranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReceiving a
                            LEFT JOIN DeliveryReceivingEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReturning a
                            LEFT JOIN DeliveryReturningEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReturnReceiving a
                            LEFT JOIN DeliveryReturnReceivingEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.DCBranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from TransferOut a
                            LEFT JOIN TransferOutEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from TransferIn a
                            LEFT JOIN TransferInEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryNote a
                            LEFT JOIN DeliveryNoteEntry b
                            ON a.id=b.SheetId
                            where a.Status = '1' and a.DCBranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReturnStock a
                            LEFT JOIN DeliveryReturnStockEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.DCBranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryDiff a
                            LEFT JOIN DeliveryDiffEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from ReceivingNote a
                            LEFT JOIN ReceivingNoteEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from PresentEntry a
                            LEFT JOIN PresentEntryEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from SalesTicket a
                            LEFT JOIN SalesTicketEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from SalesReturning a
                            LEFT JOIN SalesReturningEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from CombineSplit a
                            LEFT JOIN CombineSplitEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,a.ItemId from CombineSplit a
                            LEFT JOIN CombineSplitEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from IntegralExChange a
                            LEFT JOIN IntegralExChangeEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and ISNULL(a.PlanFlag,'0')='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from Returning a
                            LEFT JOIN ReturningEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.branchid in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))) m
                            LEFT JOIN dbo.Item i
                            ON m.ItemId=i.Id
                            WHERE 1=1 ";
            // GetSqlWithCondition fills every {0} with the escaped branch id and appends the range
            // filter after WHERE 1=1. Because the entries are LEFT JOINed, a sheet without lines
            // still gives a row with a null ItemId and null item columns. Such rows survive only
            // when no item filter is appended: rangeFlag '0', or a flag other than '1' to '3' with
            // a non-empty mulitId.
            sql = GetSqlWithCondition(sql, branchId, rangeFlag, mulitId);
            return this.Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 商品是否存在未完成归档的单据
        /// </summary>
        /// <param name="itemId">商品Id</param>
        /// <returns>查询结果</returns>
        public IDataReader ItemInNotApproveSheet(string itemId)
        {
            // Lists pending sheets that contain one item, with no branch restriction. It uses the
            // same sources as GetNotApproveSheet plus StockLimit, StockPretaking, Stocktaking,
            // StocktakingBatch and Processing. The b.ItemId test in each WHERE makes the LEFT
            // JOINs act like inner joins, so only sheets with a matching line appear; the second
            // CombineSplit part matches the header's ItemId instead. Stocktaking rows count only
            // while their batch is not destroyed, StocktakingBatch rows only while not destroyed
            // themselves, and Processing rows only for lines with Flag '1'. The final NOT EXISTS
            // drops rows whose item is an ItemCombineEntry line of a combination with
            // CombineSplitFlag '2'.
            string sql = @" SELECT dbo.Rpt_Fn_Get_SheetName(m.Id) name,m.*,i.ItemClsId,i.SupplierId,i.ItemBrandId FROM (
                            SELECT Id,BranchId,b.ItemId from StockAdjust a
                            LEFT JOIN StockAdjustEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from TransferInternal a
                            LEFT JOIN TransferInternalEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from BriefStocktaking a
                            LEFT JOIN BriefStocktakingEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from Delivery a
                            LEFT JOIN DeliveryEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReceiving a
                            LEFT JOIN DeliveryReceivingEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReturning a
                            LEFT JOIN DeliveryReturningEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReturnReceiving a
                            LEFT JOIN DeliveryReturnReceivingEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from TransferOut a
                            LEFT JOIN TransferOutEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from TransferIn a
                            LEFT JOIN TransferInEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryNote a
                            LEFT JOIN DeliveryNoteEntry b
                            ON a.id=b.SheetId
                            where a.Status = '1' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryReturnStock a
                            LEFT JOIN DeliveryReturnStockEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from DeliveryDiff a
                            LEFT JOIN DeliveryDiffEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from ReceivingNote a
                            LEFT JOIN ReceivingNoteEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from PresentEntry a
                            LEFT JOIN PresentEntryEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from SalesTicket a
                            LEFT JOIN SalesTicketEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from SalesReturning a
                            LEFT JOIN SalesReturningEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from CombineSplit a
                            LEFT JOIN CombineSplitEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,a.ItemId from CombineSplit a
                            LEFT JOIN CombineSplitEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and a.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from IntegralExChange a
                            LEFT JOIN IntegralExChangeEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and ISNULL(a.PlanFlag,'0')='0'  and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from Returning a
                            LEFT JOIN ReturningEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0'  and b.ItemId='{0}'
                            UNION ALL
                            SELECT Id,BranchId,b.ItemId from StockLimit a
                            LEFT JOIN StockLimitEntry b
                            ON a.id=b.SheetId
                            where a.ApproveFlag='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT a.Id,BranchId,b.ItemId from StockPretaking a
                            LEFT JOIN StockPretakingEntry b
                            ON a.id=b.SheetId
                            where IsNull(a.ApproveFlag,'0')='0' and b.ItemId='{0}'
                            UNION ALL
                            SELECT a.Id,a.BranchId BranchId,b.ItemId from Stocktaking a
                            LEFT JOIN StocktakingEntry b
                            ON a.id=b.SheetId
                            LEFT JOIN StocktakingBatch c ON a.BatchId=c.Id
                            where IsNull(a.ApproveFlag,'0')='0'  and b.ItemId='{0}' and Isnull(c.DesTroyFlag,'0')!='1'
                            UNION ALL
                            SELECT a.Id,BranchId,b.ItemId from StocktakingBatch a
                            LEFT JOIN StocktakingBatchEntry b
                            ON a.id=b.SheetId
                            where IsNull(a.ApproveFlag,'0')='0'  and b.ItemId='{0}' and Isnull(a.DesTroyFlag,'0')!='1'
                            UNION ALL
                            SELECT a.Id,BranchId,b.ItemId from Processing a
                            LEFT JOIN ProcessingEntry b
                            ON a.id=b.SheetId
                            where IsNull(a.ApproveFlag,'0')='0'  and b.ItemId='{0}' and Isnull(b.Flag,'0')='1') m
                            LEFT JOIN dbo.Item i
                            ON m.ItemId=i.Id
                            WHERE 1=1  and not exists (select 1  from ItemCombineEntry left join ItemCombine on (ItemCombineEntry.CombineId=ItemCombine.ParentItemId) where CombineSplitFlag='2' and ItemCombineEntry.ItemId=i.Id) ";
            // The single escaped item id fills every {0}. The last four sources wrap ApproveFlag
            // in IsNull, so a null flag counts as unapproved there, while the others require
            // exactly '0'.
            sql = string.Format(sql, EscapeSqlText(itemId));
            return this.Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 取商品的库存定额是否存在
        /// </summary>
        /// <param name="Id">商品ID</param>
        /// <returns>查询结果</returns>
        public bool IsExistInStockTarget(string Id)
        {
            // Counts StockTarget rows for the item. A null Id is bound as an empty string, and
            // true means at least one row exists.
            string sql = "select count(*) from StockTarget where ItemId=@ItemId";
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@ItemId", Id ?? string.Empty) })) > 0;
        }

        #region private 公共类

        /// <summary>
        /// 取得SQL
        /// </summary>
        /// <param name="sqlMain">主SQL</param>
        /// <param name="branchId">分店ID</param>
        /// <param name="rangeFlag">盘点方式：0全店，1大类盘点，2供应商盘点，3品牌盘点</param>
        /// <param name="mulitId">条件值，单个值或以逗号分隔的多个值</param>
        /// <returns>SQL</returns>
        private string GetSqlWithCondition(string sqlMain, string branchId, string rangeFlag, string mulitId)
        {
            // string.Format fills every {0} with the branch id, with its quotes doubled by
            // EscapeSqlText. This means sqlMain must contain no braces other than {0}.
            sqlMain = string.Format(sqlMain, EscapeSqlText(branchId));
            // Splits mulitId on commas, drops empty pieces, passes each piece through
            // SqlUtil.GetSQLValue and rejoins them. For example, '01,,02' becomes the two
            // converted values separated by a single comma. mulitId must not be null, since Split
            // is called on it directly.
            string query = string.Join(",", mulitId.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select<string, string>(SqlUtil.GetSQLValue).ToArray());
            
            // No usable ids. A whole-store range ('0') gets no item filter, and any other flag
            // gets AND 1=2 so the query returns nothing. For example, rangeFlag '2' with mulitId
            // '' or ',' gives an empty result.
            if (string.IsNullOrEmpty(query))
            {
                if (rangeFlag != "0")
                {
                    sqlMain = sqlMain + " AND 1=2";
                }
                return sqlMain;
            }
            // Flags other than '1' to '3', including '0' with ids given, append nothing. Each
            // appended clause starts with AND and no leading space, so sqlMain must end in
            // whitespace or a closing parenthesis and must join Item under alias i.
            switch (rangeFlag)
            {
                case "1":
                    // For a class range, each raw id produces the rows of Bi_Fn_Get_ItemCls for it
                    // plus the id itself. These are joined by UNION ALL into one query that runs
                    // at once, adding a database round trip on every call;
                    // GetNotReceivingOfDelivery makes five such calls.
                    string sql = string.Join(" UNION ALL ", mulitId.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => string.Format(@"select * from dbo.Bi_Fn_Get_ItemCls('{0}') UNION ALL SELECT '{0}'", EscapeSqlText(t))));
                    // Reads the Id column, trims, re-escapes and quotes each value, then removes
                    // duplicates. A class returned by several lookups, or returned by a lookup and
                    // also given directly, therefore appears once. clsId is never empty, because
                    // each id is also selected as itself.
                    string clsId = string.Join(",", DbUtil.ConvertTable(this.Context.GetRecordReader(sql)).AsEnumerable().ToList().Select(t => "'" + EscapeSqlText(t.Field<string>("Id").Trim()) + "'").Distinct().ToArray());  
                    sqlMain = sqlMain + "AND i.ItemClsId in (" + clsId + ")";
                    break;
                case "2":
                    // Supplier and brand ranges use the converted ids in query unchanged as the IN
                    // list.
                    sqlMain = sqlMain + "AND i.SupplierId in (" + query + ")";
                    break;
                case "3":
                    sqlMain = sqlMain + "AND i.ItemBrandId in (" + query + ")";
                    break;
            }
            return sqlMain;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">原值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSqlText(string value)
        {
            // Null becomes empty and each single quote is doubled, so a'b becomes a''b. The result
            // is meant only for placing between single quotes inside a SQL literal.
            return (value ?? string.Empty).Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// 获取盘点批次数据信息
        /// </summary>
        /// <param name="BranchId">营业点ID</param>
        public IDataReader GetStocktakingBatchInfo(string BranchId)
        {
            // Returns one row per distinct batch Id, class and range flag for the branch. Only
            // unapproved batches whose DestroyFlag is null or '0' are included, whereas
            // IsExistBatch does not look at DestroyFlag.
            string sql = "select DISTINCT StocktakingBatch.Id, ItemClsId,RangeFlag from StocktakingBatch";
            sql += " where BranchId=@BranchId and ApproveFlag='0' AND (DestroyFlag IS NULL OR DestroyFlag='0')";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@BranchId", BranchId ?? string.Empty) });
        }
        /// <summary>
        /// 执行SQL
        /// </summary>
        public void ExecSql(string Sql)
        {
            // Runs the caller's statement text exactly as given through Context.Execute, with no
            // parameters and nothing added.
            this.Context.Execute(Sql);
        }

        /// <summary>
        /// 取得盘点时缺少收货单的配送单
        /// </summary>
        /// <param name="branchId">盘点分店</param>
        /// <param name="rangeFlag">盘点范围方式</param>
        /// <param name="mulitId">商品范围Id</param>
        /// <returns>查询结果</returns>
        public IDataReader GetNotReceivingOfDelivery(string branchId, string rangeFlag, string mulitId)
        {
            // First part: approved, non-red Delivery sheets of the branch set that have no
            // DeliveryReceiving whose VoucherId equals the sheet Id; the left join plus dr.Id is
            // null picks exactly those. Every part returns Id, a fixed sheet-type label and a
            // fixed caption. DISTINCT folds the per-line rows from the entry and Item joins back
            // into one row per sheet.
            string sql = @" select DISTINCT d.Id, '配送单' as SheetName,'没有做配送收货单' as Caption from dbo.Delivery d
                            left join dbo.DeliveryReceiving dr on d.Id=dr.VoucherId
                            LEFT JOIN DeliveryEntry b
                            ON d.id=b.SheetId
                            LEFT JOIN Item i
                            ON b.ItemId=i.Id
                            where d.BranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}')) and d.ApproveFlag='1' and d.RedState='0' and dr.Id is null ";
            // Each part is filtered separately before concatenation, because the item filter must
            // sit inside that part's own WHERE. With an empty mulitId and a flag other than '0',
            // every part gets AND 1=2 and the whole result is empty.
            sql = GetSqlWithCondition(sql, branchId, rangeFlag, mulitId);

            // Delivery notes with Status '0', matched on the DC branch.
            string sqlDelieverNote = @" UNION ALL SELECT  DISTINCT a.Id,'送货单' as SheetName,'还未开始送货' as Caption from DeliveryNote a
                            LEFT JOIN DeliveryNoteEntry b
                            ON a.id=b.SheetId
                            LEFT JOIN Item i
                            ON b.ItemId=i.Id
                            where a.Status = '0' and a.DCBranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))";
            sqlDelieverNote = GetSqlWithCondition(sqlDelieverNote, branchId, rangeFlag, mulitId);

            // Processing sheets whose ApproveFlag is not '1'. A null ApproveFlag does not satisfy
            // <> '1', so those rows are not listed.
            string sqlProcess = @" UNION ALL SELECT  DISTINCT a.Id,  '加工单' as SheetName,'未审核' as Caption from Processing a
                            LEFT JOIN ProcessingEntry b
                            ON a.id=b.SheetId
                            LEFT JOIN Item i
                            ON b.ItemId=i.Id
                            where a.ApproveFlag<>'1' and a.BranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))";
            sqlProcess = GetSqlWithCondition(sqlProcess, branchId, rangeFlag, mulitId);

            // Same rule, applied to BeginStocktaking sheets.
            string sqlBeginStocktaking = @" UNION ALL SELECT  DISTINCT a.Id,  '期初盘点单' as SheetName,'未审核' as Caption from BeginStocktaking a
                            LEFT JOIN BeginStocktakingEntry b
                            ON a.id=b.SheetId
                            LEFT JOIN Item i
                            ON b.ItemId=i.Id
                            where  a.ApproveFlag<>'1' and a.BranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))";
            sqlBeginStocktaking = GetSqlWithCondition(sqlBeginStocktaking, branchId, rangeFlag, mulitId);

            // Approved, non-red DeliveryReturning sheets whose DC branch has DeliveryFlag '1' and
            // which lack an approved DeliveryReturnReceiving. ISNULL makes a missing receipt count
            // as not approved. A sheet with several receipts is listed if any one of them is
            // unapproved.
            string sqlDeliveryRetruning = @" UNION ALL SELECT DISTINCT a.id,'配退单' as SheetName,'还没有配退收货' as Caption FROM DeliveryReturning a
                LEFT JOIN DeliveryReturnReceiving c ON a.Id = c.VoucherId
                LEFT JOIN dbo.DeliveryReturningEntry b ON b.SheetId = a.Id
                LEFT JOIN Item i ON b.ItemId=i.Id LEFT JOIN dbo.Branch bb ON a.DCBranchId = bb.id
                WHERE a.ApproveFlag = '1' and a.RedState='0' AND ISNULL(c.ApproveFlag,'0') <> '1' AND bb.DeliveryFlag = '1' and a.DCBranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))";
            sqlDeliveryRetruning = GetSqlWithCondition(sqlDeliveryRetruning, branchId, rangeFlag, mulitId);

            // The later parts begin with UNION ALL, so they form valid SQL only when appended
            // after the first part. All five parts must keep the same column count and compatible
            // types.
            return this.Context.GetRecordReader(sql + sqlDelieverNote + sqlProcess + sqlBeginStocktaking + sqlDeliveryRetruning);
        }

        /// <summary>
        /// 取得未审核的送货单
        /// </summary>
        /// <param name="branchId">盘点分店</param>
        /// <param name="rangeFlag">盘点范围方式</param>
        /// <param name="mulitId">商品范围Id</param>
        /// <returns>查询结果</returns>
        public IDataReader GetUnFinishDeliveryNote(string branchId, string rangeFlag, string mulitId)
        {
            // Returns one row per entry line of each DeliveryNote with Status '0' at the DC
            // branches, carrying Id, BranchId and ItemId. Rows are not collapsed with DISTINCT.
            string sqlDeliveryNote = @" SELECT a.Id,a.BranchId,b.ItemId from DeliveryNote a
                            LEFT JOIN DeliveryNoteEntry b
                            ON a.id=b.SheetId
                            LEFT JOIN Item i
                            ON b.ItemId=i.Id
                            where a.Status = '0' and a.DCBranchId in( select branchid from Bi_Fn_Get_Branch('Local','{0}'))";
            sqlDeliveryNote = GetSqlWithCondition(sqlDeliveryNote, branchId, rangeFlag, mulitId);

            return this.Context.GetRecordReader(sqlDeliveryNote);
        }
    }
}
