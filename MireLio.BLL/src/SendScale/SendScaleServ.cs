/*
 * Builds SQL text for sending priced items to scales and runs it through Db.GetDateSetByText or
 * Db.GetScalar. The item queries take only items whose ValuationFlag is '1' or '2', resolve a
 * branch price from ItemBranch with fallback to the item's own RetailPrice, and in the
 * promotion-aware variants let an active promotion price override both; the NoAvailPromotionPrice
 * variants return the same columns without the promotion join. Callers may narrow item queries
 * with a raw WHERE fragment and, in the ByBarcode variants, a code matched against barcode or id.
 * Helper queries list classes and branches that have such items, read two SysSetting values and
 * look up one item.
 */
using System;
using System.Linq;
using Quanerel.Core;
using ElleRio.Sheet;
using ElleRio;
using System.Data;
namespace MireLio.BLL.SendScale
{
    public class SendScaleServ : BaseServ
    {
        public static DataTable GetItemPluFromMssql(string whereOfItemClsId = null, string branchId = "-1")
        {
            // retailprice is the ItemBranch price when a row for branchId exists, otherwise
            // Item.RetailPrice; PromotionPrice prefers the promotion subquery, then the branch
            // price, then Item.RetailPrice. The subquery keeps approved, effective 'ps' promotions
            // whose BeginDate to EndDate range contains GETDATE(); with PromotionFlag '1' it
            // computes ReferReatailPrice times discount, e.g. 10.00 × 0.8 = 8.00. BranchFlag '0'
            // applies to every branch, while '1' needs branchId wrapped in commas inside BranchId,
            // e.g. 003 matches ',001,003,' but not '001,003'.
            string sql = "select ValuationFlag,item.Barcode as ItemScaleCode,item.Id as itemid,\r\n    item.Barcode as barcode,item.Name as name,item.SubName as SubName,case when ItemBranch.retailprice IS NOT NULL then ItemBranch.retailprice else item.RetailPrice end as retailprice,\r\n    item.SupplierId as supplierid,supplier.Name as supplierName,item.ItemClsId,itemcls.Name as itemClsName,\r\n     case when PromotionPrice IS not null then PromotionPrice \r\n\t      when itembranch.RetailPrice IS not null then itembranch.RetailPrice\r\n\t      ELSE  item.RetailPrice\r\n     end as 'PromotionPrice' from Item left outer join\r\n                                (select case PromotionEntry.PromotionFlag when '1' \r\n                                then ReferReatailPrice*PromotionEntry.discount \r\n    else promotionprice end as PromotionPrice,type,PromotionEntry.itemid \r\n                                 from Promotion inner join PromotionEntry \r\n    on promotion.Id=PromotionEntry.SheetId where type='ps' and ApproveFlag='1' \r\n    and promotion.EffectFlag='1'  and (GETDATE()>=BeginDate and GETDATE()<=EndDate) \r\n    and (BranchFlag='0' or (BranchFlag = '1' and charindex(','+rtrim(ltrim(" + SqlUtil.GetSQLValue(branchId) + "))+',',BranchId) > 0)))as b on item.id=b.itemid LEFT OUTER JOIN ItemBranch " +
                         " ON ItemBranch.itemid = item.id and ItemBranch.branchid=" + SqlUtil.GetSQLValue(branchId) + " inner join Supplier on  item.SupplierId=Supplier.Id inner join ItemCls on ItemCls.Id=item.ItemClsId where (item.ValuationFlag='1' or item.ValuationFlag='2') ";
            // The fragment is appended verbatim right after the ValuationFlag condition, so it has
            // to begin with a connector, e.g. " and item.ItemClsId in ('01','02')"; null and empty
            // both mean no extra filter.
            if (whereOfItemClsId != null && whereOfItemClsId != "")
            {
                sql += whereOfItemClsId;
            }
            DataSet dt = new DataSet();
            try
            {
                dt = Db.GetDateSetByText(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            // The first table is returned; with promotions joined, an item matched by several
            // active promotion entries appears in several rows.
            if (dt.Tables[0] != null)
            {
                return dt.Tables[0];
            }
            else
            {
                return null;
            }
        }
        public static DataTable GetItemPluFromMssqlNoAvailPromotionPrice(string whereOfItemClsId = null, string branchId = "-1")
        {
            // Same filters and column names as GetItemPluFromMssql, differing only in the case of
            // subName, but PromotionPrice is just the branch price or Item.RetailPrice, so active
            // promotions are ignored.
            string sql = "select ValuationFlag,item.Barcode as ItemScaleCode,item.Id as itemid,\r\n                            item.Barcode as barcode,item.Name as name,item.SubName as subName,\r\n                            case when ItemBranch.retailprice IS NOT NULL then ItemBranch.retailprice else item.RetailPrice end as retailprice,item.SupplierId as supplierid,\r\n                            supplier.Name as supplierName,item.ItemClsId,itemcls.Name as itemClsName, \r\n                            case when itembranch.retailPrice is not null then itembranch.retailprice \r\n                            else item.RetailPrice \r\n                            end as 'PromotionPrice' \r\n                            from Item \r\n                            inner join Supplier on  item.SupplierId=Supplier.Id\r\n                            inner join ItemCls on ItemCls.Id=item.ItemClsId\r\n                            LEFT OUTER JOIN ItemBranch ON item.id=itembranch.ItemId and  itembranch.branchId=" + SqlUtil.GetSQLValue(branchId) + " where (item.ValuationFlag='1' or item.ValuationFlag='2')  ";
            if (whereOfItemClsId != null && whereOfItemClsId != "")
            {
                // Appended the same way as in GetItemPluFromMssql, so the same leading-connector
                // rule applies.
                sql += whereOfItemClsId;
            }
            DataSet dt = new DataSet();
            try
            {
                dt = Db.GetDateSetByText(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            if (dt.Tables[0] != null)
            {
                return dt.Tables[0];
            }
            else
            {
                return null;
            }
        }
        public static DataTable GetItemClsFromMssql()
        {
            // distinct collapses the many items of one class into a single id and Name row;
            // classes with no item flagged '1' or '2' are left out by the inner join and WHERE.
            string sql = "SELECT distinct itemcls.id ,ItemCls.Name\r\n                      FROM ItemCls INNER JOIN item ON itemcls.Id=item.ItemClsId\r\n                      WHERE item.ValuationFlag='1' OR item.ValuationFlag='2'";
            DataSet dt = new DataSet();
            try
            {
                dt = Db.GetDateSetByText(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            if (dt.Tables[0] != null)
            {
                return dt.Tables[0];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the value of the 'Fresh_SendScales_SpecialPrice' setting as a string.
        /// </summary>
        public static string GetFreshSendScalesSpecialPriceFromMssql()
        {
            string sql = "select value from syssetting where id='Fresh_SendScales_SpecialPrice'";
            DataSet dt = new DataSet();
            object dresult;
            try
            {
                dresult = Db.GetScalar(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            // A null scalar becomes an empty string, so callers get a string rather than null.
            if (dresult != null)
            {
                return dresult.ToString();
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Reads the 'Fresh_barcode_mark' setting the same way as
        /// GetFreshSendScalesSpecialPriceFromMssql, returning an empty string when the scalar is
        /// null.
        /// </summary>
        public static string BarcodeMarkFormMssql()
        {
            string sql = "select Value  from  SysSetting where id='Fresh_barcode_mark'";
            object dresult;
            try
            {
                dresult = Db.GetScalar(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            if (dresult != null)
            {
                return dresult.ToString();
            }
            else
            {
                return "";
            }
        }

        public static DataTable GetItemPluFromMssqlByBarcode(string barcode, string whereOfItemClsId = null, string branchId = "-1")
        {
            // Same price columns and promotion rules as GetItemPluFromMssql with the joins in
            // another order; the ItemBranch and promotion joins are both outer and the inner joins
            // test only item columns, so the order does not change which items are kept.
            string sql = "select ValuationFlag,item.Barcode as ItemScaleCode,item.Id as itemid,item.Barcode as barcode,item.Name as name,item.SubName as subName,case when ItemBranch.retailprice IS NOT NULL then ItemBranch.retailprice else item.RetailPrice end as retailprice,item.SupplierId as supplierid,supplier.Name as supplierName,item.ItemClsId,itemcls.Name as itemClsName, case when promotionprice IS NOT  null then promotionprice\r\nwhen itembranch.RetailPrice IS NOT  null then itembranch.RetailPrice else  Item.RetailPrice end as 'PromotionPrice'  from Item left outer join\r\n                            (select case PromotionEntry.PromotionFlag when '1' then ReferReatailPrice*PromotionEntry.discount \r\nelse promotionprice end as PromotionPrice,type,PromotionEntry.itemid from Promotion inner join PromotionEntry on promotion.Id=PromotionEntry.SheetId where type='ps' and ApproveFlag='1' and promotion.EffectFlag='1'  and (GETDATE()>=BeginDate and GETDATE()<=EndDate) and (BranchFlag='0' or (BranchFlag = '1' and charindex(','+rtrim(ltrim(" + SqlUtil.GetSQLValue(branchId) + "))+',',BranchId) > 0))) as b on item.id=b.itemid inner join Supplier on  item.SupplierId=Supplier.Id inner join ItemCls on ItemCls.Id=item.ItemClsId left outer join itembranch on item.id=itembranch.itemid and itembranch.branchid=" + SqlUtil.GetSQLValue(branchId) + " where (item.ValuationFlag='1' or item.ValuationFlag='2') ";
            if (whereOfItemClsId != null && whereOfItemClsId != "")
            {
                sql += whereOfItemClsId;
            }
            // An empty barcode skips this filter, giving the same rows as GetItemPluFromMssql;
            // otherwise the code matches either barcode or id, so 1001 finds an item whose Id is
            // 1001 as well as one whose Barcode is 1001. It is appended after any class fragment.
            if (barcode != "")
            {
                sql = sql + "  and (item.barcode=" + SqlUtil.GetSQLValue(barcode) + " or item.Id=" + SqlUtil.GetSQLValue(barcode) + ") ";
            }
            DataSet dt = new DataSet();
            try
            {
                dt = Db.GetDateSetByText(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            if (dt.Tables[0] != null)
            {
                return dt.Tables[0];
            }
            else
            {
                return null;
            }
        }
        public static DataTable IsExistsItem(string itemId)
        {
            // The code is matched against both id and barcode, so the table can hold several rows
            // when one item's id equals another's barcode, and none when nothing matches;
            // itemstatus and valuationflag come back for the caller to check.
            string sql = "select id,itemstatus,valuationflag from item where id=" + SqlUtil.GetSQLValue(itemId) + " or barcode=" + SqlUtil.GetSQLValue(itemId) + " ";
            DataSet dt = new DataSet();
            try
            {
                dt = Db.GetDateSetByText(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            if (dt.Tables[0] != null)
            {
                return dt.Tables[0];
            }
            else
            {
                return null;
            }
        }
        public static DataTable GetItemPluFromMssqlNoAvailPromotionPriceByBarcode(string barcode, string whereOfItemClsId = null, string branchId = "-1")
        {
            // Promotion-free counterpart of GetItemPluFromMssqlByBarcode: PromotionPrice falls
            // back only from the branch price to Item.RetailPrice.
            string sql = "select ValuationFlag,item.Barcode as ItemScaleCode,item.Id as itemid,\r\n                            item.Barcode as barcode,item.Name as name,item.SubName as subName,\r\n                            case when ItemBranch.retailprice IS NOT NULL then ItemBranch.retailprice else item.RetailPrice end as retailprice,item.SupplierId as supplierid,\r\n                            supplier.Name as supplierName,item.ItemClsId,itemcls.Name as itemClsName,\r\n                             CASE WHEN  itembranch.retailprice is not null then itembranch.retailprice\r\n                             else item.RetailPrice  end as 'PromotionPrice' \r\n                            from Item \r\n                            inner join Supplier on  item.SupplierId=Supplier.Id\r\n                            inner join ItemCls on ItemCls.Id=item.ItemClsId\r\n                            LEFT OUTER JOIN ItemBranch  ON itembranch.Itemid=item.Id  and itembranch.branchid=" + SqlUtil.GetSQLValue(branchId) + " where (item.ValuationFlag='1' or item.ValuationFlag='2')  ";
            if (whereOfItemClsId != null && whereOfItemClsId != "")
            {
                sql += whereOfItemClsId;
            }
            // Same rule as the promotion-aware ByBarcode query: an empty code keeps every flagged
            // item, otherwise barcode or id must equal it.
            if (barcode != "")
            {
                sql = sql + "  and (item.barcode=" + SqlUtil.GetSQLValue(barcode) + " or item.Id=" + SqlUtil.GetSQLValue(barcode) + ") ";
            }
            DataSet dt = new DataSet();
            try
            {
                dt = Db.GetDateSetByText(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            if (dt.Tables[0] != null)
            {
                return dt.Tables[0];
            }
            else
            {
                return null;
            }
        }
        public static DataTable GetBranchOfItemFromMssql()
        {
            // Lists each branch with at least one ItemBranch row for an item flagged '1' or '2',
            // returning the branch id as id plus the branch name; distinct removes the repeat per
            // item.
            string sql = "SELECT distinct ItemBranch.branchid as id ,branch.name \r\n                      FROM ItemBranch " +
                        "INNER JOIN item ON ItemBranch.itemid=item.id\r\n" +
                        "                      INNER JOIN Branch  ON branch.id=itembranch.BranchId                      \r\n" +
                        "                      WHERE item.ValuationFlag='1' OR item.ValuationFlag='2'";
            DataSet dt = new DataSet();
            try
            {
                dt = Db.GetDateSetByText(sql);
            }
            catch (Exception e)
            {
                throw e;
            }
            if (dt.Tables[0] != null)
            {
                return dt.Tables[0];
            }
            else
            {
                return null;
            }
        }

    }
}
