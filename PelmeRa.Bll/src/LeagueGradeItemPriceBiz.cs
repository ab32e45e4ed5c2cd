/*
 * Grade-level item prices. Update and insert each hand five entity fields to the DAO, and the
 * adjustment sheet approval chooses between them. The paged listing runs a stored procedure object
 * and writes its output total back to the pager.
 */
using System.Data;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class LeagueGradeItemPriceBiz : EntityBiz<LeagueGradeItemPriceBiz, LeagueGradeItemPrice>
    {
        /// <summary>
        /// 修改联营门店商品价格
        /// </summary>
        public virtual void UpdatePrice(LeagueGradeItemPrice Price)
        {
            Get<LeagueGradeItemPriceeDao>().UpdatePrice(Price.LeagueGradeId, Price.ItemId, Price.PriceFlag,Price.Discount, Price.PreferentialPrice);
        }

        /// <summary>
        /// 新增联营门店商品价格
        /// </summary>
        public virtual void InsertPrice(LeagueGradeItemPrice Price)
        {
            Get<LeagueGradeItemPriceeDao>().InsertPrice(Price.LeagueGradeId, Price.ItemId, Price.PriceFlag, Price.Discount, Price.PreferentialPrice);
        }

        public virtual DataTable ListAllByLeagueItemPrice(IPagerInfo info, string LeagueId, string Barcode, string ItemId)
        {
            GetLeaguItemPrice proc = new GetLeaguItemPrice();
            proc.LeagueId = LeagueId;
            proc.Barcode = Barcode;
            proc.ItemId = ItemId;
            proc.CurrentPage = 1;
            // With a pager, the zero-based active index becomes a one-based page number, so index
            // 2 asks for page 3. Without a pager, page and size are both 0 and no record count is
            // set.
            if (info != null)
            {
                proc.CurrentPage = info.GetActiveIndex() + 1;
                proc.PageSize = info.GetPageSize();
            }
            else
            { proc.CurrentPage = 0; proc.PageSize = 0; }
            DataTable dt = Session.GetProcDataTable(proc);
            // TotalSize is read only after the call, so it is filled by the procedure as an output
            // value.
            if (info != null) { info.SetRecordCount(proc.TotalSize); }
            return dt;
        }
        
    }
}
