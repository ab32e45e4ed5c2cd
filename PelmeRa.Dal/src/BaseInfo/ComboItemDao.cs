/*
 * Stores combo products across three tables: a ComboItem header row keyed by ItemId,
 * ComboItemEntry rows for each component in Details, and ComboItemEntryReplace rows for each
 * substitute in a detail's ReplaceDetails. Insert and update build one batched SQL string per
 * child table, then run the entry batch and run the replacement batch only if the entry batch
 * affected rows. Update and delete clear the child rows by combo id first. The other methods are
 * single statements for existence checks, classification lookups and price propagation, with
 * parameters built through CreateParameter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    public class ComboItemDao : BaseDao
    {
        /// <summary>
        /// A null value becomes an empty string instead of a null parameter value, so a missing id
        /// is sent as '' and matches only rows whose column holds ''.
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        /// 插入
        /// </summary>
        public void InsertComboItem(ComboItem item)
        {
            string itemSql = @"insert into ComboItem(ItemId) values (@ItemId)";//基本信息
            // Child rows are built only when the header insert reports at least one affected row;
            // otherwise the method returns with nothing else written.
            if (this.Context.Execute(itemSql, new SqlParameter[] { CreateParameter("@ItemId", item.ItemId) }) > 0)//基本信息插入成功才添加从表
            {
                StringBuilder itemEntrySql = new StringBuilder();//子产品明细
                StringBuilder itemEntryReplaceSql = new StringBuilder();//替代产品
                List<SqlParameter> itemEntryParams = new List<SqlParameter>();
                List<SqlParameter> itemEntryReplaceParams = new List<SqlParameter>();

                foreach (var detail in item.Details)
                {
                    // The suffix is the current list size, which grows by two per detail, so names
                    // run @ComboItemId0, @ComboItemId2, @ComboItemId4 and stay unique within the
                    // batch; Sequence, quantity, price and amount are formatted straight into the
                    // statement text.
                    int entryIndex = itemEntryParams.Count;
                    itemEntrySql.Append(
                        string.Format(@"insert into ComboItemEntry(ComboItemId,Sequence,ItemId,ActualQty,ActualPrice,SubAmt) values (@ComboItemId{0},{1},@ItemId{0},{2},{3},{4});",
                        entryIndex, detail.Sequence, detail.ActualQty, detail.ActualPrice, detail.SubAmt));
                    itemEntryParams.Add(CreateParameter("@ComboItemId" + entryIndex, detail.ComboItemId));
                    itemEntryParams.Add(CreateParameter("@ItemId" + entryIndex, detail.ItemId));

                    if (detail.ReplaceDetails != null)
                    {
                        foreach (var itemReplace in detail.ReplaceDetails)
                        {
                            // This list grows by three per replacement, giving suffixes 0, 3, 6.
                            // It is kept apart from the entry list because both batches reuse the
                            // @ComboItemId and @ItemId prefixes, and the names would collide in
                            // one command. Each replacement row copies ItemId and ActualPrice from
                            // its parent detail.
                            int replaceIndex = itemEntryReplaceParams.Count;
                            itemEntryReplaceSql.Append(
                                string.Format(@"insert into ComboItemEntryReplace(ComboItemId,Sequence,ItemId,ActualPrice,ReplaceItemId,ReplacePrice) values (@ComboItemId{0},{1},@ItemId{0},{2},@ReplaceItemId{0},{3});",
                                replaceIndex, itemReplace.Sequence, detail.ActualPrice, itemReplace.ReplacePrice));
                            itemEntryReplaceParams.Add(CreateParameter("@ComboItemId" + replaceIndex, itemReplace.ComboItemId));
                            itemEntryReplaceParams.Add(CreateParameter("@ItemId" + replaceIndex, detail.ItemId));
                            itemEntryReplaceParams.Add(CreateParameter("@ReplaceItemId" + replaceIndex, itemReplace.ReplaceItemId));
                        }
                    }
                }

                // The replacement batch runs only when the entry batch affected rows, so
                // replacements are not written without their entries.
                if (this.Context.Execute(itemEntrySql.ToString(), itemEntryParams.ToArray()) > 0)//子产品插入成功才插入替代产品
                {
                    this.Context.Execute(itemEntryReplaceSql.ToString(), itemEntryReplaceParams.ToArray());
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void UpdateComboItem(ComboItem item)
        {
            string delSql = "delete from ComboItemEntry where ComboItemId=@ComboItemId;" +
                            "delete from ComboItemEntryReplace where ComboItemId=@ComboItemId";
            // Clears existing entries and replacements matched on item.ItemId and leaves the
            // ComboItem header row unchanged; the rebuild below runs whatever the delete count is.
            this.Context.Execute(delSql.ToString(), new SqlParameter[] { CreateParameter("@ComboItemId", item.ItemId) });
            {
                StringBuilder itemEntrySql = new StringBuilder();//子产品明细
                StringBuilder itemEntryReplaceSql = new StringBuilder();//替代产品
                List<SqlParameter> itemEntryParams = new List<SqlParameter>();
                List<SqlParameter> itemEntryReplaceParams = new List<SqlParameter>();

                // Rebuilds the children with the same parameter indexing and two-batch order as
                // InsertComboItem, so a change to one copy needs the same change in the other.
                foreach (var detail in item.Details)
                {
                    int entryIndex = itemEntryParams.Count;
                    itemEntrySql.Append(
                        string.Format(@"insert into ComboItemEntry(ComboItemId,Sequence,ItemId,ActualQty,ActualPrice,SubAmt) values (@ComboItemId{0},{1},@ItemId{0},{2},{3},{4});",
                        entryIndex, detail.Sequence, detail.ActualQty, detail.ActualPrice, detail.SubAmt));
                    itemEntryParams.Add(CreateParameter("@ComboItemId" + entryIndex, detail.ComboItemId));
                    itemEntryParams.Add(CreateParameter("@ItemId" + entryIndex, detail.ItemId));

                    if (detail.ReplaceDetails != null)
                    {
                        foreach (var itemReplace in detail.ReplaceDetails)
                        {
                            int replaceIndex = itemEntryReplaceParams.Count;
                            itemEntryReplaceSql.Append(
                                string.Format(@"insert into ComboItemEntryReplace(ComboItemId,Sequence,ItemId,ActualPrice,ReplaceItemId,ReplacePrice) values (@ComboItemId{0},{1},@ItemId{0},{2},@ReplaceItemId{0},{3});",
                                replaceIndex, itemReplace.Sequence, detail.ActualPrice, itemReplace.ReplacePrice));
                            itemEntryReplaceParams.Add(CreateParameter("@ComboItemId" + replaceIndex, itemReplace.ComboItemId));
                            itemEntryReplaceParams.Add(CreateParameter("@ItemId" + replaceIndex, detail.ItemId));
                            itemEntryReplaceParams.Add(CreateParameter("@ReplaceItemId" + replaceIndex, itemReplace.ReplaceItemId));
                        }
                    }
                }

                if (this.Context.Execute(itemEntrySql.ToString(), itemEntryParams.ToArray()) > 0)//子产品插入成功才插入替代产品
                {
                    this.Context.Execute(itemEntryReplaceSql.ToString(), itemEntryReplaceParams.ToArray());
                }
            }
        }

        public void DeleteComboItem(string comboItemId)
        {
            // Removes the header and both child tables in one batch, all matched through a single
            // @ComboItemId parameter.
            StringBuilder sql = new StringBuilder();
            sql.Append(@"delete from ComboItem where ItemId=@ComboItemId;");
            sql.Append(@"delete from ComboItemEntry where ComboItemId=@ComboItemId;");
            sql.Append(@"delete from ComboItemEntryReplace where ComboItemId=@ComboItemId;");
            this.Context.Execute(sql.ToString(), new SqlParameter[] { CreateParameter("@ComboItemId", comboItemId) });
        }

        public bool IsExistsCombo( string comboItemId)
        {
            string sql = @"select 1 from ComboItem where ItemId =@ComboItemId";
            // True only when the scalar, converted by VarToInt, is positive, meaning a header row
            // with this ItemId exists.
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { CreateParameter("@ComboItemId", comboItemId) })) > 0 ? true : false;
        }

        /// <summary>
        /// 判断是否为组合商品的组成项
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        public IDataReader IsComboItem(string ItemId)
        {
            // Rows carry 1 for each entry that uses the item as a component and 2 for each
            // replacement that names it as a substitute. Union all keeps every match, so the
            // reader yields one row per reference and is empty when the item is unused.
            string sql = @"select 1 from ComboItemEntry where ItemId =@ItemId union all select 2 from ComboItemEntryReplace where ReplaceItemId =@ItemId";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@ItemId", ItemId) });
        }

        /// <summary>
        /// 获取商品的分类ID
        /// </summary>
        public IDataReader GetClassifyId(string ItemId)
        {
            string sql = @"select ClassifyId from Item where Id =@ItemId;";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { CreateParameter("@ItemId", ItemId) });
        }

        /// <summary>
        /// 判断是否为分类商品
        /// </summary>
        public bool ExistsClassifyItem(string ItemId)
        {
            // Checks whether any Item row uses the given id as its ClassifyId, meaning other items
            // are classified under it.
            string sql = @"select 1 from Item where ClassifyId =@ItemId;";
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { CreateParameter("@ItemId", ItemId) })) > 0 ? true : false;
        }

        /// <summary>
        /// 更改组合商品单价
        /// </summary>
        public void UpdateComboItemRetailPrice(string ItemId, double RetailPrice)
        {
            // All three statements share the two parameters. Entries for the item get the new
            // price, and SubAmt is recomputed from their own ActualQty: ActualQty 3 at 2.5 gives
            // 7.5. Replacement rows take the price as ActualPrice where the item is the component
            // and as ReplacePrice where it is the substitute.
            string sql = " update ComboItemEntry set ActualPrice =@RetailPrice,SubAmt = ActualQty*@RetailPrice where ItemId=@ItemId;"
                + "  update ComboItemEntryReplace set ActualPrice =@RetailPrice where ItemId=@ItemId; "
                + " update ComboItemEntryReplace set ReplacePrice =@RetailPrice where ReplaceItemId=@ItemId; ";

            this.Context.Execute(sql, new SqlParameter[] { CreateParameter("@RetailPrice", RetailPrice), CreateParameter("@ItemId", ItemId) });
        }
    }
}
