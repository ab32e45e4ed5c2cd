/*
 * Stock lookups: single Stock rows found through the session by item, barcode or branch, plus
 * reports and quantities forwarded to StockDao, with readers turned into DataTables.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 库存
    /// </summary>
    public class StockBiz : EntityBiz<StockBiz, Stock>
    {

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="id">商品Id</param>
        /// <returns></returns>
        public virtual Stock GetStockQty(string id)
        {
            // Searches on ItemId alone, so the branch plays no part; null comes back when nothing
            // matches.
            id = BaseUtil.VarToStr(id);
            Stock model = Session.SearchBy<Stock>("ItemId", id);
            if (model != null)
                return model;
            else
                return null;
        }


        /// <summary>
        /// 根据主码查询本店库存对象	
        /// </summary>
        /// <returns></returns>
        public virtual Stock LoadByItemBranch(string itemId, string branchId)
        {
            // The item id is first replaced by the result of ItemBiz.GetItemCombineSXParentId, so
            // the stock row is found under that id and the branch rather than under the id passed
            // in.
            itemId = EntityBiz<ItemBiz, Item>.Proxy.GetItemCombineSXParentId(BaseUtil.VarToStr(itemId));
            return Session.SearchBy<Stock>("ItemId;BranchId", itemId, branchId);
        }

        /// <summary>
        /// 根据主码查询本店库存对象	
        /// </summary>
        /// <returns></returns>
        public virtual Stock LoadByItemBarcode(string barcode, string branchId)
        {
            barcode = BaseUtil.VarToStr(barcode);
            // Only barcode is normalised with VarToStr; branchId is passed on as given.
            return Session.SearchBy<Stock>("Barcode;BranchId", barcode, branchId);
        }

        /// <summary>
        /// 根据主码查询库存对象
        /// </summary>
        /// <returns></returns>
        public virtual Stock LoadByItemRetail(string itemId)
        {
            itemId = BaseUtil.VarToStr(itemId);
            return Session.SearchBy<Stock>("ItemId", itemId);
        }

        /// <summary>
        /// 库存录入商品时显示库存取值
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="ItemId">商品编号</param>
        /// <param name="Barcode">Barcode</param>
        /// <param name="ItemName">商品名称</param>
        /// <returns></returns>
        public virtual DataTable SelectStockItemQty(string BranchId, string ItemId, string Barcode, string ItemName)
        {
            // Each report method from here on forwards its arguments to StockDao and converts the
            // reader it returns with DbUtil.ConvertTableFromReader.
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().SelectStockItemQty(BranchId, ItemId, Barcode, ItemName));
        }

        /// <summary>
        /// 查询商品信息 跨门店查询
        /// </summary>
        /// <param name="OperPOSBranchId">操作门店</param>
        /// <param name="ItemId">商品编号</param>
        /// <param name="Barcode">Barcode</param>
        /// <param name="ItemName">商品名称</param>
        /// <param name="BranchId">门店</param>
        /// <returns></returns>
        public virtual DataTable SelectStockItemQtyBranch(string OperPOSBranchId, string ItemId, string Barcode, string ItemName, string BranchId)
        {
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().SelectStockItemQtyBranch(OperPOSBranchId, ItemId, Barcode, ItemName, BranchId));
        }

        /// <summary>
        /// 获得商品统计信息:供应商，库存，最近两次入库(数量、成本、进货日期）,最近一次批发、零售价
        /// </summary>
        /// <param name="branchId">门市</param>
        /// <param name="itemId">编码</param>
        /// <returns>商品统计信息</returns>
        public virtual DataTable GetStockByItemBranch(string branchId, string itemId)
        {
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().GetStockByItemBranch(branchId, itemId));
        }

        /// <summary>
        /// 获取库存预警商品
        /// </summary>
        /// <param name="Operator">操作员</param>
        /// <returns>库存预警商品</returns>
        public virtual DataTable GetStockWarn(string Operator)
        {
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().GetStockWarn(Operator));
        }



        public virtual DataTable GetStockBulkItem(string ItemId, string BranchId)
        {
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().GetStockBulkItem(ItemId, BranchId));
        }



        /// <summary>
        /// 获取批号预警商品
        /// </summary>
        /// <param name="Operator">操作员</param>
        /// <returns></returns>
        public virtual DataTable GetItemValidDate(string Operator)
        {
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().GetItemValidDate(Operator));
        }
        /// <summary>
        /// 查询选取商品过程中的商品库存，上次、上次成本信息
        /// </summary>
        /// <param name="itemId">商品编码</param>
        /// <param name="branchId">门店</param>
        /// <param name="supplierId">供应商</param>
        /// <param name="day">销售时间</param>
        /// <returns></returns>
        public virtual DataTable GetSheetHelpItemInfo(string itemId, string branchId, string supplierId, int day)
        {
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().GetSheetHelpItemInfo(itemId, branchId, supplierId, day));
        }

        /// <summary>
        /// Returns the DAO's answer for the branch unchanged.
        /// </summary>
        public virtual bool IsExistStock(string branchId)
        {
            return base.Get<StockDao>().IsExistStock(branchId);
        }

        /// <summary>
        /// 获得操作员对应的一个商品具体库存和具体销售情况
        /// </summary>
        /// <param name="operId">操作员</param>
        /// <param name="SuperGrantFlag">是否超级会员</param>
        /// <param name="itemId">商品编码</param>
        /// <param name="day">销售时间</param>
        /// <returns></returns>
        public virtual DataTable GetOperItemBranchStockRetail(string operId, string SuperGrantFlag, string itemId, int day)
        {
            return DbUtil.ConvertTableFromReader(base.Get<StockDao>().GetOperItemBranchStockRetail(operId, SuperGrantFlag, itemId, day));
        }

        /// <summary>
        /// 根据门店、商品返回该商品最近一次入库成本
        /// </summary>
        /// <param name="itemid">商品号</param>
        /// <param name="branchId">门店号</param>
        /// <returns></returns>
        public virtual double GetItemCostPrice(string itemid, string branchId)
        {
            // This and the two numeric lookups after it return the DAO's value directly, with no
            // rounding or default applied here.
            return base.Get<StockDao>().GetItemCostPrice(itemid, branchId);
        }

        public virtual double GetItemStockQty(string itemId)
        {
            return base.Get<StockDao>().GetItemStockQty(itemId);
        }

        public virtual double GetItemStockLimitMaxQty(string itemId, string branchId)
        {
            return base.Get<StockDao>().GetItemStockLimitMaxQty(itemId, branchId);
        }






    }
}
