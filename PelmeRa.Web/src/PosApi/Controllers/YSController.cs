/*
 * Two API actions hand YS orders and YS return orders to ShopSheetServ and return whatever list it
 * gives back. A null result becomes an exception whose message quotes the first entry's order
 * number or refund number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using ElleRio.Api;
using System.Web.Mvc;

namespace PelmeRa.Web.PosApi.Controllers
{
    public class YSController : BaseApiController
    {
        [System.Web.Mvc.HttpPost]
        public List<YSOrderEntity> InsertYSOrderEntity(InsertYSOrderEntityRequest req)
        {
            List<YSOrderEntity> list = req.List;
            string key = req.Key;

            List<YSOrderEntity> repeated = ShopSheetServ.InsertYSOrderEntity(list);
            // Null from the service means a duplicate order number; if the posted list is empty,
            // First throws instead.
            if (repeated == null)
            {
                throw new Exception("存在重复产生的外卖单号" + list.First().orderId);
            }

            return repeated;
        }

        [System.Web.Mvc.HttpPost]
        public List<YSReturnOrderEntity> InsertYSReturnOrderEntity(InsertYSReturnOrderEntityRequest req)
        {
            List<YSReturnOrderEntity> list = req.List;
            string key = req.Key;

            List<YSReturnOrderEntity> repeated = ShopSheetServ.InsertYSReturnOrderEntity(list);
            // Same rule as for orders, with the refund number of the first entry quoted in the
            // message.
            if (repeated == null)
            {
                throw new Exception("存在重复产生的外卖单号" + list.First().refundNo);
            }

            return repeated;
        }
    }
}
