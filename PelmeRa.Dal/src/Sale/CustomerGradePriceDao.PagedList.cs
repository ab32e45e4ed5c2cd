/*
 * Pages the customer grade price list. Each priced item is shown with its grade, unit, retail
 * price and price-flag text. The list is limited to items the operator may see and narrowed by a
 * filter the caller builds.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Sale
{
    public partial class CustomerGradePriceDao
    {
        /// <summary>
        /// 客户等级价格分页列表: 过滤条件以别名 t 写出, 只列操作员有权限的商品。
        /// </summary>
        public IDataReader ListAllByCustomerGradePrice(IPagerInfo info, string sqlFilter, string operId)
        {
            // The inner select takes display values from the row's barcode. When the barcode has
            // an ItemBarcodeUnit row, the unit and retail price come from that row; otherwise they
            // come from the item. A null BarcodeName, which includes the case of no barcode row,
            // gives the item name. A blank BarcodeName gives the item name with its base unit in
            // brackets, so Cola with box becomes Cola(box). sqlFilter is pasted in as text and
            // must use the columns of t; an empty filter becomes 1=1.
            string sql = @"select * from (
                    select a.FlowId, a.CustomerGradeId, g.Name CustomerGradeName, a.ItemId, a.Barcode,
                           case when rtrim(e.BarcodeName) is null then b.Name
                                when rtrim(e.BarcodeName) = '' then b.Name + '(' + c.Name + ')'
                                else e.BarcodeName end ItemName,
                           a.PriceFlag, y.OptionName PriceFlagName,
                           case when e.ItemId is null then c.Id else f.Id end UnitId,
                           case when e.ItemId is null then c.Name else f.Name end UnitName,
                           b.Size, a.PreferentialPrice, a.Discount,
                           case when e.ItemId is null then b.RetailPrice else e.RetailPrice end RetailPrice
                      from CustomerGradePrice a
                      left join Item b on b.Id = a.ItemId
                      left join Unit c on c.Id = b.UnitId
                      left join ItemBarcodeUnit e on e.ItemId = a.ItemId and e.Barcode = a.Barcode
                      left join Unit f on f.Id = e.UnitId
                      left join DictTable y on y.OptionId = a.PriceFlag and y.DictType = 'CustomerItemPrice_PriceFlag'
                      left join CustomerGrade g on g.Id = a.CustomerGradeId) t
                 where " + (string.IsNullOrEmpty(sqlFilter) ? " 1=1 " : sqlFilter) + @"
                   and t.ItemId in (select Id from dbo.Sys_Fn_Select_OperatorClsItem(@OperId))";
            // A null operator id is sent as an empty string.
            SqlTable table = new SqlTable(sql, new SqlParameter[] { new SqlParameter("@OperId", operId ?? "") }, "FlowId");
            // The pager turns the query into the page that info asks for, and this converted table
            // is what gets read.
            table = new AutoPagerByTop(Context).Convert(table, info);
            return Context.GetRecordReader(table);
        }
    }
}
