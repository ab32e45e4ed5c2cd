/*
 * Web API actions that pass Evtatix branch settings, stock flags, orders, refund questions,
 * delivery status and return flags to BaseInfoServ and ShopSheetServ. Most return the service
 * result unchanged; a few reshape it, and no state is kept between calls.
 */
using ElleRio;
using ElleRio.Api;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using MireLio.Common;
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace PelmeRa.Web.PosApi.Controllers
{
    public class EvtatixController : BaseApiController
    {
        /// <summary>
        /// Attributes are fully qualified because System.Web.Http and System.Web.Mvc are both
        /// imported and both define HttpPost and HttpGet.
        /// </summary>
        [System.Web.Http.HttpPost]
        public bool UpLoadEvtatixBranchSet(EvtatixBranchSetEntity evtatixBranchSet)
        {
            return BaseInfoServ.UpLoadEvtatixBranchSet(evtatixBranchSet);
        }

        [System.Web.Http.HttpGet]
        public bool UpdateEvtatixItemStockFlag(string branchId, string itemId)
        {
           
             return BaseInfoServ.UpdateEvtatixItemStockFlag(branchId, itemId);
        }

        [System.Web.Http.HttpGet]
        public DataTable GetEvtatixFullOrSoldOutByBranchId(string branchId)
        {
            return BaseInfoServ.GetEvtatixFullOrSoldOutByBranchId(branchId);

        }

        [System.Web.Http.HttpGet]
        public EvtatixBranchSetEntity GetEvtatixBranchSet(string BranchId, string POSId)
        {
            // Starts empty so the Count check below still works when the table is null or has no
            // rows.
            List<EvtatixBranchSetEntity> list = new List<EvtatixBranchSetEntity>();

            DataTable dt = BaseInfoServ.GetEvtatixBranchSet(BranchId, POSId);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = XmlSendResult.ToEntityList<EvtatixBranchSetEntity>(dt);
            }

            // Only the first row is used if several come back; with none, a new default entity is
            // returned instead of null.
            if (list.Count > 0)
            {
                return list[0];
            }

            return new EvtatixBranchSetEntity();
        }

       
        [System.Web.Http.HttpPost]
        public List<EvtatixRetailEntity> InsertEvtatixRetailEntity(InsertEvtatixRetailEntityRequest req)
        {
            List<EvtatixRetailEntity> evtatixOrderList = req.List;
            string key = req.Key;

             // A null result from the service is read as a duplicate order number; any non-null
             // list, even an empty one, is returned.
             List<EvtatixRetailEntity> repeated= ShopSheetServ.InsertEvtatixRetailEntity(evtatixOrderList);
            if (repeated == null)
            {
                // The message quotes only the first order's id, and First throws if the posted
                // list is empty.
                throw new Exception("存在重复产生的外卖单号" + evtatixOrderList.First().id.ToString());
            }

            return repeated;        
        }

        [System.Web.Http.HttpPost]
        public List<EvtatixRefundQuestionEntity> InsertEvtatixRefundQuestionEntity(List<EvtatixRefundQuestionEntity> list)
        {
            return BaseInfoServ.InsertEvtatixRefundQuestionEntity(list);
        }

        [System.Web.Http.HttpGet]
        public string UpdateDeliveryNoteStatus(string RTSheetId)
        {
            return ShopSheetServ.UpdateDeliveryNoteStatus(RTSheetId);
        }

        [System.Web.Http.HttpGet]
        public string GetEvtatixReturnFlag(string xddid)
        {
            return MireLio.BLL.Shop.ShopSheetServ.GetEvtatixReturnFlag(xddid);
        }

        [System.Web.Http.HttpGet]
        public int UpdateEvtatixReturnFlag(string xddid,string EvtatixReturnFlag , double EvtatixReturnAmt)
        {
            // Converts the service's bool to 1 for success and 0 otherwise.
            if (MireLio.BLL.Shop.ShopSheetServ.UpdateEvtatixReturnFlag(xddid, EvtatixReturnFlag, EvtatixReturnAmt))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        [System.Web.Http.HttpPost]
        public int InsertEvtatixOrderRefundVoEntity(EvtatixOrderRefundVoEntity request)
        {
            return MireLio.BLL.Shop.ShopSheetServ.InsertEvtatixOrderRefundVoEntity(request);
        }
    }
}
