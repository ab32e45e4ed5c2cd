/*
 * Serves the web page that lists and edits per-branch item prices, on top of a tree-plus-grid base
 * controller. The base controller calls GetTreeData for the tree, OnGetData for the paged grid,
 * OnLoadPage for dropdown sources, OnLoadEntity when a record is loaded, and OnValidate before
 * saving. OnLoadEntity and GetItemPrice both read the organisation's League_Price_Type setting to
 * choose which of an item's price fields counts as its purchase price. The logged-in user's ID and
 * organisation number from the base class scope the grid query and the setting lookup.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Model;
using System.Data;
using System.Web.Http;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;

using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web;
namespace PelmeRa.Web.Controllers.League
{
    ///<summary>
    /// 类名: LeagueItemPriceController
    /// 描述: 前台控制器加盟商品单,分 类别管理菜单及新增修改等操作。
    /// 创建日期：2016-05-27 10:46:48
    /// </summary>
    public class LeagueItemPriceController : Controllers.Page.TreePageController<LeagueBranchItemPrice>
    {
        protected override string GetFuncId()
        {
            return "1505";
        }
        /// <summary>
        /// 为树状列表添加数据.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>DataTable.</returns>
        public override DataTable GetTreeData(Object obj)
        {
            // The tree rows come straight from the business layer, and the passed object is not
            // used.
            return LeagueBranchItemPriceBiz.Proxy.ListForTree2();
        }

        /// <summary>
        /// 取列表页的GRID显示数据
        /// </summary>
        /// <param name="pm">分页参数及查询参数</param>
        /// <returns></returns>
        protected override Object OnGetData(EntityParams pm)
        {
            // Builds four filters from the session request, each starting at "%" so that an
            // omitted criterion still passes a value to the query.
            dynamic param = Global.ExtSessions.Request(this);
            string branchid = "%";
            string branchIdName = "%";
            string itemId = "%";
            string itemIdName = "%";
            if (param != null) {
                if (param.QueryParam != null)
                {
                    foreach (var item in (JObject)param.QueryParam)
                    {
                        // Empty query values are skipped, so a blank field leaves its filter at
                        // "%" instead of clearing it.
                        if (!BaseUtil.IsEmpty(BaseUtil.VarToStr(item.Value)))
                        {
                            if (item.Key == "BranchId")
                            {
                                branchid = BaseUtil.VarToStr(item.Value);
                            }
                            else if (item.Key == "BranchIdName")
                            {
                                branchIdName = BaseUtil.VarToStr(item.Value);
                            }
                            else if (item.Key == "ItemId")
                            {
                                itemId = BaseUtil.VarToStr(item.Value);
                            }
                        }
                    }
                }
                // 查询加盟商品信息
                if (param.TreeParam != null)
                {
                    // The tree selection is read after the query fields, so a selected node's id
                    // overrides any BranchId typed into the query. For example, BranchId "B01"
                    // with tree id "B07" queries "B07".
                    foreach (var item in (JObject)param.TreeParam)
                    {
                        if (Equals("id", item.Key))
                        {
                            branchid = BaseUtil.VarToStr(item.Value);
                        }
                    }
                }
            }
            // The tree id is copied without an emptiness check, so the filters are normalised
            // again here. An empty tree id turns back into "%".
            branchid = BaseUtil.IsEmpty(branchid) ? "%" : branchid;
            branchIdName = BaseUtil.IsEmpty(branchIdName) ? "%" : branchIdName;
            itemId = BaseUtil.IsEmpty(itemId) ? "%" : itemId;
            itemIdName = BaseUtil.IsEmpty(itemIdName) ? "%" : itemIdName;
            // Paging comes from pm.PagerInfo, and the current user's ID is passed along with the
            // four filters.
            return LeagueBranchItemPriceBiz.Proxy.ListAllByItemPrice(pm.PagerInfo, branchid, branchIdName, itemId, itemIdName, user.ID);
        }
        /// <summary>
        /// 加载Page下拉框数据源
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override Object OnLoadPage(LeagueBranchItemPrice entity)
        {
            // The price-flag dropdown is filled from the dictionary entry
            // LeagueItemPrice_PriceFlag, with "1=1" passed as its condition.
            return new
            {
                dt_pricetype = DictTableBiz.Proxy.GetDict("LeagueItemPrice_PriceFlag", "1=1")
            };
        }

        /// <summary>
        /// 改变价格标识后进行修改
        /// </summary>
        /// <param name="entity">实体</param>
        protected override void OnLoadEntity(LeagueBranchItemPrice entity)
        {
            // 当修改的时候
            if (!entity.IsNewEntity)
            {
                // Runs only for existing records. The organisation's setting picks which price the
                // edit form shows as PurchasePrice: 0 sales, 1 delivery (from item), 2 retail, 4
                // to 8 the five VIP prices. Any value without a branch leaves PurchasePrice as
                // loaded.
                SysSetting setting = SysSettingBiz.Proxy.LoadByKey("League_Price_Type",user.OrganNo);
                // 标识为销售价
                if (setting.Value == "0")
                {
                    entity.PurchasePrice = entity.SalesPrice;
                }
                // 标识为配送价
                if (setting.Value == "1")
                {
                    entity.PurchasePrice = entity.DeliveryPriceFromItem;
                }
                // 标识为零售价
                if (setting.Value == "2")
                {
                    entity.PurchasePrice = entity.RetailPrice;
                }
                // 标识为会员价
                if (setting.Value == "4")
                {
                    entity.PurchasePrice = entity.VipPrice;
                }
                // 标识会员价2
                if (setting.Value == "5")
                {
                    entity.PurchasePrice = entity.VipPrice2;
                }
                // 标识会员价3
                if (setting.Value == "6")
                {
                    entity.PurchasePrice = entity.VipPrice3;
                }
                // 标识会员价4
                if (setting.Value == "7")
                {
                    entity.PurchasePrice = entity.VipPrice4;
                }
                // 标识会员价5
                if (setting.Value == "8")
                {
                    entity.PurchasePrice = entity.VipPrice5;
                }
            }
        }

        /// <summary>
        /// 保存前验证数据实体有效性
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        protected override ObjResult OnValidate(LeagueBranchItemPrice entity)
        {
            // 新增前先检查加盟商中商品价格是否存在
            if (entity.IsNewEntity)
            {
                // Keys are decoded before the lookup. A CheckId result of 1 means this branch
                // already has a price for this item, so the new record is rejected with Status 0.
                if (LeagueBranchItemPriceBiz.Proxy.CheckId(BaseUtil.DecodeKeyAsStr(entity.BranchId), BaseUtil.DecodeKeyAsStr(entity.ItemId)) == 1)
                {
                    return new ObjResult
                    {
                        Msg = "新增加盟商品失败，请检查是否为同一机构同一商品编辑价格！",
                        Status = 0
                    };
                }
            }
            // 改变价格后对配送价进行逻辑验证
            if (entity.PriceFlag == "0")
            {
                // 配送价为空
                if (entity.PreferentialPrice == "")
                {
                    // PreferentialPrice is a string, so the empty check comes first and the
                    // numeric range check follows.
                    return new ObjResult
                    {
                        Msg = "配送价不能为空！",
                        Status = 0
                    };
                }
                // 配送价范围
                if (BaseUtil.VarToFloat(entity.PreferentialPrice) <= 0 || BaseUtil.VarToFloat(entity.PreferentialPrice) > 999999)
                {
                    // The price must be above 0 and at most 999999. "0" fails, "999999" passes and
                    // "999999.5" fails.
                    return new ObjResult
                    {
                        Msg = "配送价必须大于0,且必须小于999999！",
                        Status = 0
                    };
                }
            }
            else
            {
                // For every flag other than "0", Discount must lie strictly between 0 and 10. 0
                // and 10 are rejected, 9.5 is accepted.
                if (entity.Discount <= 0 || entity.Discount >= 10)
                {
                    return new ObjResult
                    {
                        Msg = "浮动比例必须为0-10之间。",
                        Status = 0
                    };
                }
            }
            // Status 1 with an empty message signals that validation passed.
            return new ObjResult
            {
                Msg = "",
                Status = 1
            };
        }

        /// <summary>
        /// 根据商品名称获取单价
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        [HttpPost]
        public Object GetItemPrice(LeagueBranchItemPrice entity)
        {
            // Status is never set here, and the price travels in Msg as text.
            ObjResult result = new ObjResult();
            string id = BaseUtil.VarToStr(entity.ItemId);
            if (!String.IsNullOrEmpty(id))
            {
                // If ItemId is empty or no item is found, the empty result is returned and Msg is
                // unset.
                Item data = ItemBiz.Proxy.Load(id);
                if (data != null)
                {
                    // Same setting as OnLoadEntity, but this method also maps 3 to the item's own
                    // purchase price. Each price is formatted with four decimals, so 12.5 becomes
                    // "12.5000" using the current culture's decimal separator.
                    SysSetting setting = SysSettingBiz.Proxy.LoadByKey("League_Price_Type",user.OrganNo);
                    // 标识为销售价
                    if (setting.Value == "0")
                    {
                        result.Msg = data.SalesPrice.ToString("f4");
                    }
                    // 标识为配送价
                    if (setting.Value == "1")
                    {
                        result.Msg = data.DeliveryPrice.ToString("f4");
                    }
                    // 标识为零售价
                    if (setting.Value == "2")
                    {
                        result.Msg = data.RetailPrice.ToString("f4");
                    }
                    // 标识为采购价
                    if (setting.Value == "3")
                    {
                        result.Msg = data.PurchasePrice.ToString("f4");
                    }
                    // 标识为会员价
                    if (setting.Value == "4")
                    {
                        result.Msg = data.VipPrice.ToString("f4");
                    }
                    // 标识会员价2
                    if (setting.Value == "5")
                    {
                        result.Msg = data.VipPrice2.ToString("f4");
                    }
                    // 标识会员价3
                    if (setting.Value == "6")
                    {
                        result.Msg = data.VipPrice3.ToString("f4");
                    }
                    // 标识会员价4
                    if (setting.Value == "7")
                    {
                        result.Msg = data.VipPrice4.ToString("f4");
                    }
                    // 标识会员价5
                    if (setting.Value == "8")
                    {
                        result.Msg = data.VipPrice5.ToString("f4");
                    }
                }
            }
            return result;
        }
    }
}
