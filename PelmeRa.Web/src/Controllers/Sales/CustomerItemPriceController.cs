/*
 * Serves customer-specific item prices through the tree-and-list page base class. The tree lists
 * customers, and OnTreeFilter and OnSqlFilter turn JSON filter objects into SQL WHERE fragments
 * for the grid. OnValidate and OnSaveEntity run before a record is stored.
 * SelectLastPreferentialPrice is a separate GET endpoint: it works out the barcode that matches an
 * item name, then looks up the customer's last sales price for that barcode.
 */
using System;
using System.Linq;
using LanteTec.Bll;
using LanteTec.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.Sales;
using PelmeRa.Model;
using PelmeRa.Model.Sales;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using System.Data;
using PelmeRa.Web.Models;
using System.Web.Http;
using System.Net.Http;
using PelmeRa.Web.Global;

namespace PelmeRa.Web.Controllers.Sales
{
    public class CustomerItemPriceController : TreePageController<CustomerItemPrice>
    {
        protected override string GetFuncId()
        {
            return "0514";
        }

        public override DataTable GetTreeData(object obj)
        {
            return CustomerItemPriceBiz.Proxy.ListForTree("");
        }


        /// <summary>
        /// Only the "id" key, the selected tree node, is used, and it filters on a.CustomerId. Any
        /// other key gives an empty string, so no extra condition is added.
        /// </summary>
        protected override string OnTreeFilter(object obj)
        {
            string q = "";

            foreach (var jproperty in (JObject)obj)
            {
                if (jproperty.Key == "id")
                {
                    q = " and a.CustomerId=" + SqlUtil.GetSQLValue(jproperty.Value);
                }
            }
            
            return q;
        }

        protected override string OnSqlFilter(object obj)
        {
            // The base condition keeps only rows that have a customer, even when obj is null, so
            // every later clause can start with AND.
            string q = " 1=1 and a.CustomerId is not null ";
            if (obj != null)
            {
                foreach (var jproperty in (JObject)obj)
                {
                    if (jproperty.Key == "CustomerId")
                    {
                        // CustomerId is matched with AndQSame, while ItemId and Barcode below use
                        // AndQDoubleLike instead.
                        SqlUtil.AndQSame(ref q, "a.CustomerId", BaseUtil.VarToStr(jproperty.Value));
                    }
                    else if (jproperty.Key == "ItemId")
                    {
                        SqlUtil.AndQDoubleLike(ref q, "a.ItemId", BaseUtil.VarToStr(jproperty.Value));
                    }
                    else if (jproperty.Key == "Barcode")
                    {
                        SqlUtil.AndQDoubleLike(ref q, "a.Barcode", BaseUtil.VarToStr(jproperty.Value));
                    }
                }
            }

            // Always appended: keeps only rows whose g.SalesMan is among the salesmen returned for
            // the current user by Sys_Fn_Select_OperatorSaleMan.
            q += string.Format(" AND (g.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}'))) ",Sess.User.ID);

            // If either grant flag is not "1", items are further limited to the set returned for
            // this operator. Only when both flags are "1" is this clause skipped.
            if ((Sess.User.GrantSupplierFlag != "1") || (Sess.User.GrantItemClsFlag != "1"))
            {
                q += string.Format(" and a.ItemId in (select Id from dbo.Sys_Fn_Select_OperatorClsItem ({0}) )", SqlUtil.GetSQLValue(Sess.User.ID));
            }

            return q;
        }

        protected override void OnSaveEntity(CustomerItemPrice entity)
        {
            // PriceFlag and Discount are overwritten on every save, so any values sent by the
            // client for these fields are discarded.
            entity.PriceFlag = "0";
            entity.Discount = 0.00;            
        }

        protected override ObjResult OnValidate(CustomerItemPrice entity)
        {
            //保存修改时控制
            if (entity.IsNewEntity)
            {
                string itemId = BaseUtil.DecodeKeyAsStr(entity.ItemId);
                if (CustomerItemPriceBiz.Proxy.IsExistCustomerItemPrice(itemId,entity.Barcode,entity.CustomerId))
                {
                    return new ObjResult { Msg = "该客户商品已经存在。", Status = 0 };
                }
            }
            return new ObjResult { Msg = "", Status = 1 };
        }

        /// <summary>
        /// 摁商品查询客户该商品在此单位状态下最近一次的价格
        /// </summary>
        /// <param name="CustomerId">客户Id</param>
        /// <param name="ItemId">商品Id</param>
        /// <param name="ItemName">商品名称</param>
        /// <returns></returns>
        [HttpGet]
        public object SelectLastPreferentialPrice(string CustomerId,string ItemId,string ItemName)
        {

            string lastprofer = "";
            string ItemBarcode = "";
            // If either CustomerId or ItemId is missing, both price and barcode come back as empty
            // strings.
            if (!string.IsNullOrEmpty(CustomerId) && !string.IsNullOrEmpty(ItemId))
            {
                string _Id = ItemId;

                Item item = ItemBiz.Proxy.Find(_Id);
                string barcode = item.Barcode;//取商品本身带出来的barcode

                //判断商品名称不同，则为条码单位名称
                if (item.Name.Trim() != ItemName.Trim())
                {
                    barcode = ItemBarcodeUnitBiz.Proxy.SelectIsExistItemBarcodeUnit1(_Id, ItemName);
                }

                ItemBarcode = barcode;
                // The chosen barcode is also returned, so the client knows which unit the price
                // belongs to.
                lastprofer = ItemBiz.Proxy.GetLastSalesPrice(_Id, barcode, CustomerId);
            }
            else
            {
                lastprofer = "";
            }
            return new
            {
                price = lastprofer,
                barcode = ItemBarcode
            };
        }
       
    }
}
