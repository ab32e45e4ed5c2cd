/*
 * Validates create and delete requests for BranchCls records through the list page base
 * controller, and declares plain data classes for item queries, paged query requests, batch item
 * edits and option lists. OnValidate and OnDeleteValidate each return an ObjResult whose Status is
 * 0 with a message on failure and 1 on success. The data classes carry no logic. Every value in
 * them is a string apart from the page numbers, the select-all flag, the id list and the nested
 * objects.
 */
using Quanerel.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Collections.Generic;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>机构类别
    public class BranchClsController : ListPageController<BranchCls>
    {      

        protected override string GetFuncId()
        {
            return "0119";
        }

        protected override ObjResult OnValidate(BranchCls entity)
        {
            ObjResult result = new ObjResult();
            // Status stays 0 on every early return, so only the final assignment marks success.
            result.Status = 0;
            // The Id check runs only for new entities, so saving an existing record does not fail
            // on its own Id. It runs before the name check, so a new entity that duplicates both
            // the Id and the name reports only the Id message.
            if (entity.IsNewEntity && BranchClsBiz.Proxy.IsExistId(entity.Id))
            {
                result.Msg = "机构类别编码已经存在！";
                return result;
            }

            // The name check runs for new and existing entities alike, and it passes the Id to the
            // proxy along with the name.
            if (BranchClsBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg = "机构类别名称已经存在！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            // Msg starts as an empty string, so a successful delete check carries "" in Msg.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            string msg;
            // Whether a record can be deleted is decided entirely by BranchClsBiz.CheckDelete, and
            // its out message is returned unchanged when it refuses.
            if (!BranchClsBiz.Proxy.CheckDelete(id, out msg))
            {
                result.Msg = msg;
                return result;
            }

            result.Status = 1;
            return result;
        }
    }


    /// <summary>查询条件实体类
    /// </summary>
    public class QueryParamModel
    {
        /// <summary>
        /// Every filter here is a string, including the date bounds OperDateFrom and OperDateTo and
        /// ProfitRate. No format or range is enforced on this model, so parsing falls to whatever
        /// consumes it.
        /// </summary>
        public string SupplierId { set; get; }
        public string ItemClsId { set; get; }
        public string ItemBrandId { set; get; }
        public string ItemName { set; get; }
        public string OperDateFrom { set; get; }
        public string OperDateTo { set; get; }
        public string OrderBy { set; get; }
        public string ItemId { set; get; }
        public string SubItemName { set; get; }
        public string UnitId { set; get; }
        public string Memo { set; get; }
        public string Operator { set; get; }
        public string ProfitRate { set; get; }
        public string ValuationFlag { set; get; }
        public string SellWay { set; get; }
    }

    /// <summary>查询请求实体
    /// </summary>
    public class QueryRequestModel
    {
        /// <summary>当前页索引
        /// </summary>
        public int ActiveIndex { set; get; }

        /// <summary>每页数量
        /// </summary>
        public int PageSize { set; get; }

        /// <summary>查询条件
        /// </summary>
        public QueryParamModel QueryParam { set; get; }
    }
    /// <summary>批量修改对象
    /// </summary>
    public class SaveModel
    {
        /// <summary>被修改商品Id
        /// </summary>
        public List<string> ItemIdList { set; get; }

        /// <summary>单品标识
        /// </summary>
        public string ItemProperty { set; get; }

        /// <summary>服务品标志
        /// </summary>
        public string ServesItemFlag { set; get; }

        /// <summary>计量单位状态
        /// </summary>
        public string Unit { set; get; }

        /// <summary>积分标记
        /// </summary>
        public string IntegralFlag { set; get; }

        /// <summary>允许赠送标记
        /// </summary>
        public string POSPresentFlag { set; get; }

        /// <summary>商品状态
        /// </summary>
        public string ItemStatus { set; get; }

        /// <summary>允许折扣标记
        /// </summary>
        public string POSDiscountFlag { set; get; }

        /// <summary>允许议价标记
        /// </summary>
        public string POSBargainingFlag { set; get; }

        /// <summary>机构不可见标记
        /// </summary>
        public string DisplayObsoleteFlag { set; get; }

        /// <summary>零售价设置标记
        /// </summary>
        public string RetailSetPriceFlag { set; get; }

        /// <summary>允许换货标记
        /// </summary>
        public string POSSwapFlag { set; get; }

        /// <summary>类型ID
        /// </summary>
        public string ItemCls { set; get; }

        /// <summary>供应商ID
        /// </summary>
        public string SupplierId { set; get; }

        /// <summary>采购税率
        /// </summary>
        public string PurchaseTaxRate { set; get; }

        /// <summary>品牌ID
        /// </summary>
        public string ItemBrand { set; get; }

        /// <summary>禁止调价天数
        /// </summary>
        public string DisPreDays { set; get; }

        /// <summary>提货方式
        /// </summary>
        public string PickUpType { set; get; }

        /// <summary>采购系数
        /// </summary>
        public string PurchaseUnitFactor { set; get; }

        /// <summary>销售系数
        /// </summary>
        public string SalesUnitFactor { set; get; }

        /// <summary>配送系数
        /// </summary>
        public string DeliveryUnitFactor { set; get; }

        /// <summary>保质期
        /// </summary>
        public string ShelfLife { set; get; }

        /// <summary>销售税率
        /// </summary>
        public string SalesTaxRate { set; get; }

        /// <summary>采购单位
        /// </summary>
        public string PurchaseUnit { set; get; }

        /// <summary>销售单位
        /// </summary>
        public string SalesUnit { set; get; }

        /// <summary>配送单位
        /// </summary>
        public string DeliveryUnit { set; get; }

        /// <summary>允许清仓
        /// </summary>
        public string ClearoutFlag { set; get; }

        /// <summary>礼券支付
        /// </summary>
        public string CardPaymentFlag { set; get; }

        /// <summary>允许促销
        /// </summary>
        public string AllowPromotionFlag { set; get; }

        /// <summary>产地
        /// </summary>
        public string ProductPlace { set; get; }

        /// <summary>联营扣率
        /// </summary>
        public string PoolRate { set; get; }

        /// <summary>全选标记
        /// </summary>
        public bool SelectAll { set; get; }

        /// <summary>查询对象
        /// </summary>
        public QueryRequestModel RequestModel { set; get; }

    }

    /// <summary>
    /// Holds OptionId and OptionName as two strings with no other members or behavior.
    /// </summary>
    public class DictTable
    {
        /// <summary>选项编号
        /// </summary>
        public string OptionId { set; get; }

        /// <summary>选项名称
        /// </summary>
        public string OptionName { set; get; }
    }
}
