/*
 * Reads and writes per-branch item prices in LeagueBranchItemPrice. Two tree readers list the
 * branches whose Property is '6' or '8'. GetLeagueBranchItem returns one page of price rows for
 * the branches granted to an operator, and GetLeagueItemCount counts the rows under the same
 * filters. Check tells whether a branch-item row exists, and UpdatePrice and InsertPrice each
 * write one row. Prices are worked out in SQL from the League_Price_Type row of SysSetting and the
 * row's own PriceFlag.
 */
using System;
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class LeagueBranchItemPriceDao : BaseDao
    {
        public IDataReader ListForTree()
        {
            // The derived table counts child branches per ParentId across all branches. A selected
            // branch with no children gets a null count from the left join.
            string sql = @" select
                  a.Id,
                  a.Name,
                  a.Property,                     
                  isnull(a.ParentId,'') as ParentId,
                  b.count from Branch a left join
                  (select isnull(ParentId,'') as ParentId,count(ParentId) as count from Branch group by ParentId) b
                  on a.Id=b.ParentId  where a.Property='6' or a.Property='8'";
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 分级公司不需要读取下级节点
        /// </summary>
        /// <returns></returns>
        public IDataReader ListForTree2()
        {
            // Same branches, without the child count.
            string sql = @" select
                  a.Id,
                  a.Name,
                  a.Property,                     
                  isnull(a.ParentId,'') as ParentId
                  from Branch a 
                  where a.Property='6' or a.Property='8'";
            return Context.GetRecordReader(sql);
        }

        public int Check(string key, string value)
        {
            // Returns how many rows exist for the branch (key) and item (value). Zero means that
            // pair has no price row yet.
            return BaseUtil.VarToInt(Context.GetScalar("select COUNT(*) from LeagueBranchItemPrice " +
                " where BranchId=" + SqlUtil.GetSQLValue(key) + " and ItemId=" + SqlUtil.GetSQLValue(value)));
        }

        /// <summary>
        /// GetLeagueBranchItem
        /// </summary>
        /// <param name="info"></param>
        /// <param name="BrandId"></param>
        /// <param name="BrandIdName"></param>
        /// <param name="ItemId"></param>
        /// <param name="Barcode"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        public IDataReader GetLeagueBranchItem(IPagerInfo info, string BrandId, string BrandIdName, string ItemId, string Barcode, string operId)
        {
            int activeIndex;
            int pageSize;
            if (info != null)
            {
                // The pager index is treated as zero-based, hence the +1. With no pager,
                // everything is a single page of int.MaxValue rows.
                activeIndex = info.GetActiveIndex() + 1;
                pageSize = info.GetPageSize();
            }
            else
            {
                activeIndex = 1;
                pageSize = int.MaxValue;
            }
            // Both bounds are inclusive row numbers. A pager index of 2 with 20 rows per page
            // gives activeIndex 3, min 41 and max 60. With no pager, min is 1 and max is
            // int.MaxValue.
            int min = (activeIndex - 1) * pageSize + 1;
            int max = (activeIndex - 1) * pageSize + pageSize;

            // Price follows the League_Price_Type setting: '0' SalesPrice, '1' DeliveryPrice, '2'
            // RetailPrice, '3' PurchasePrice, and null for anything else because the CASE has no
            // ELSE. When PriceFlag is '1', DeliveryPrice is that base price times Discount, and
            // setting values '4' to '8' also select VipPrice through VipPrice5. For example,
            // setting '2', RetailPrice 10 and Discount 0.9 give 9. For any other PriceFlag,
            // DeliveryPrice is PreferentialPrice. The LIKE tests on Branch.Name and Item.Barcode
            // drop rows that have no matching branch or item.
            string sql = "SELECT  *" +
"FROM    ( SELECT    row_number() OVER ( ORDER BY t.FlowId ) AS RowId ,*" +
"          FROM      (" +
"                       select b.FlowId, b.BranchId ,Branch.Name as BranchIdName ,"+
"                       b.ItemId,"+
"                       item.Barcode,"+
"                       Item.Name as ItemName,"+
"                       Unit.Name as UnitName,"+
"                       Item.Size,"+
"                       (case (select value from SysSetting where Id='League_Price_Type') "+
			                //0-标准路径 1-批发价 2-零售价
"                when '0' then Item.SalesPrice "+
"                when '1' then Item.DeliveryPrice "+
"                when '2' then Item.RetailPrice "+
"                when '3' then Item.PurchasePrice "+
		 //价格类型 0标准路径 1-批发价 2-零售价     
"		                end) as Price,"+
"                       b.PriceFlag,"+
"                       b.Discount,"+
"                       d.optionname as CustomerItemPrice_PriceFlag,"+
"                       (case b.PriceFlag  "+
"                             when '1' then " +
"                            (case (select value from SysSetting where Id='League_Price_Type') "+
			               //0-标准路径 1-批发价 2-零售价
"                when '0' then Item.SalesPrice "+
"                when '1' then Item.DeliveryPrice "+
"                when '2' then Item.RetailPrice "+
"                when '3' then Item.PurchasePrice "+
"                                when '4' then Item.VipPrice "+
"                                when '5' then Item.VipPrice2 "+
"                                when '6' then Item.VipPrice3 "+
"                                when '7' then Item.VipPrice4 "+
"                                when '8' then Item.VipPrice5 "+
//价格类型 0标准路径 1-批发价 2-零售价  都按折扣后算
"		                     end)*b.Discount "+
"                             else b.PreferentialPrice "+
"                         end) as DeliveryPrice"+
"                from LeagueBranchItemPrice b" +
"                left join DICTTABLE d ON b.PriceFlag= d.optionid and d.dictType='LeagueItemPrice_PriceFlag' " +
"                left join Branch on Branch.Id=b.BranchId "+
"                left join Item on b.ItemId=Item.Id left join Unit on Item.UnitId=Unit.Id "+
"                where b.BranchId in(select branchid "+   
"                                from OperatorBranchGrant "+   
"                                where OperId = @OperId) "+ 
"                and b.BranchId like " + SqlUtil.GetSQLValue(BrandId) + " and Branch.Name like " + SqlUtil.GetSQLValue(BrandIdName) + " and Item.Id  like " + SqlUtil.GetSQLValue(ItemId) + " and  Item.Barcode  like " + SqlUtil.GetSQLValue(Barcode) + ") as t"+
"        ) as y " +
"WHERE   y.RowId BETWEEN " + min + " AND " + max;
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@OperId", operId ?? "") });
        }

        public int GetLeagueItemCount(string BrandId, string BrandIdName, string ItemId, string Barcode, string operId)
        {
            // Counts the rows GetLeagueBranchItem would return across all pages: same joins, same
            // operator grant test, same LIKE filters, but no row numbering. The price columns in
            // the inner query do not change the count.
            string sql = "select count(*) as num from (select b.FlowId, b.BranchId ,Branch.Name as BranchIdName ," +
"                       b.ItemId," +
"                       item.Barcode,"+
"                       Item.Name as ItemName,"+
"                       Unit.Name as UnitName,"+
"                       Item.Size,"+
"                       (case (select value from SysSetting where Id='League_Price_Type') "+
			                //0-标准路径 1-批发价 2-零售价
"                when '0' then Item.SalesPrice "+
"                when '1' then Item.DeliveryPrice "+
"                when '2' then Item.RetailPrice "+
"                when '3' then Item.PurchasePrice "+
		 //价格类型 0标准路径 1-批发价 2-零售价     
"		                end) as Price,"+
"                       b.PriceFlag,"+
"                       b.Discount,"+
"                       d.optionname as CustomerItemPrice_PriceFlag,"+
"                       b.PreferentialPrice DeliveryPrice" +
"                from LeagueBranchItemPrice b" +
"                left join DICTTABLE d ON b.PriceFlag= d.optionid and d.dictType='CustomerItemPrice_PriceFlag' " +
"                left join Branch on Branch.Id=b.BranchId " +
"                left join Item on b.ItemId=Item.Id left join Unit on Item.UnitId=Unit.Id " +
"                where b.BranchId in(select branchid " + 
"                                from OperatorBranchGrant " + 
"                                where OperId = @OperId) " + 
"                and b.BranchId like " + SqlUtil.GetSQLValue(BrandId) + " and Branch.Name like " + SqlUtil.GetSQLValue(BrandIdName) + " and Item.Id  like " + SqlUtil.GetSQLValue(ItemId) + " and  Item.Barcode  like " + SqlUtil.GetSQLValue(Barcode) + ") as y";
            return Convert.ToInt32(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@OperId", operId ?? "") }));
        }

        /// <summary>
        /// UpdatePrice
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="PriceFlag"></param>
        /// <param name="Discount"></param>
        public void UpdatePrice(string BrandId, string ItemId, string PriceFlag, double Discount, string PreferentialPrice)
        {
            // PreferentialPrice and BranchId are bound as parameters, with null sent as an empty
            // string. Discount is written into the statement text from its double value, and the
            // flag and item go through SqlUtil.GetSQLValue.
            Context.Execute("update  LeagueBranchItemPrice set PriceFlag ="+SqlUtil.GetSQLValue(PriceFlag)+",Discount="+ Discount +",PreferentialPrice=@PreferentialPrice where BranchId =@BranchId and ItemId =" + SqlUtil.GetSQLValue(ItemId),
                new SqlParameter[] {
                    new SqlParameter("@PreferentialPrice", PreferentialPrice ?? ""),
                    new SqlParameter("@BranchId", BrandId ?? "")
                });
        }

        /// <summary>
        /// InsertPrice
        /// </summary>
        /// <param name="BrandId"></param>
        /// <param name="ItemId"></param>
        /// <param name="PriceFlag"></param>
        /// <param name="Discount"></param>
        /// <param name="PreferentialPrice"></param>
        public void InsertPrice(string BrandId, string ItemId, string PriceFlag, double Discount, string PreferentialPrice)
        {
            // Writes a new row for the branch and item; Check tells whether one already exists.
            Context.Execute("  insert into LeagueBranchItemPrice(BranchId,ItemId,PriceFlag,Discount,PreferentialPrice) values(" + SqlUtil.GetSQLValue(BrandId) + "," + SqlUtil.GetSQLValue(ItemId) + "," + SqlUtil.GetSQLValue(PriceFlag) + ","+SqlUtil.GetSQLValue(Discount) + "," + SqlUtil.GetSQLValue(PreferentialPrice)+ ")");
        }

    }
}
