/*
 * Pages the item-on-shelf list, joining each shelf entry to its item, unit, shelf and branch. Rows
 * are limited to the operator's branches and narrowed by optional filters.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.StockManage
{
    public partial class ItemShelfDao
    {
        /// <summary>
        /// 货架陈列商品分页列表, 只列操作员有权限机构的货架; 空条件不过滤
        /// </summary>
        public IDataReader ListAllByItemShelf(IPagerInfo info, string operId, string shelfId, string barcode, string itemId, string branchId)
        {
            // Each filter is switched off when its parameter is empty. The barcode matches as a
            // substring, so 123 finds 9912345. The shelf filter accepts either the shelf id or its
            // unique string. An entry whose shelf is not found has a null BranchId and fails the
            // branch test, so it never appears.
            string sql = @"select a.FlowId, e.UniquenessStr, a.ItemShelfId, e.Id, e.Name, e.BranchId, d.Name BranchName,
                                  a.ItemId, a.Barcode, b.Name ItemName, b.UnitId, c.Name UnitName, b.Size,
                                  a.SectionQty, a.LayerQty, a.ShelfQty, a.Memo
                             from ItemShelfEntry a
                        left join Item b on b.Id = a.ItemId
                        left join Unit c on c.Id = b.UnitId
                        left join ItemShelf e on e.UniquenessStr = a.UniquenessStr
                        left join Branch d on d.Id = e.BranchId
                            where e.BranchId in (select * from Sys_Fn_Select_OperatorBranch(@OperId))
                              and (@ShelfId = '' or e.Id = @ShelfId or e.UniquenessStr = @ShelfId)
                              and (@Barcode = '' or a.Barcode like '%' + @Barcode + '%')
                              and (@ItemId = '' or a.ItemId = @ItemId)
                              and (@BranchId = '' or e.BranchId = @BranchId)";
            // A null argument becomes an empty string, which switches its filter off rather than
            // leaving the parameter unsupplied.
            SqlParameter[] ps = {
                new SqlParameter("@OperId", operId ?? ""), new SqlParameter("@ShelfId", shelfId ?? ""),
                new SqlParameter("@Barcode", barcode ?? ""), new SqlParameter("@ItemId", itemId ?? ""),
                new SqlParameter("@BranchId", branchId ?? "") };
            // The query is converted to the requested page before it is read.
            SqlTable table = new AutoPagerByTop(Context).Convert(new SqlTable(sql, ps, "FlowId"), info);
            return Context.GetRecordReader(table);
        }
    }
}
