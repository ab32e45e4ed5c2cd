/*
 * Exposes utility Web API actions for POS clients. These cover server time and database version,
 * login and MAC-address records, AI authorization, POS version upload, barcode and price-tag
 * printing data, and item picture downloads. Most actions forward their arguments to BaseInfoServ,
 * ShopSheetServ, PosBiz.Proxy or FileProvider and return the result unchanged. The few that add
 * logic turn empty service results into defaults or return a fixed value.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using MireLio.BLL.Sys;
using MireLio.BLL.Shop;
using BelneFen;
using System.Data;
using TellaVan.Model;
using Quanerel.Core;
using ElleRio.Api;
using ElleRio.BaseInfo;
using PelmeRa.Bll;
using PelmeRa.Model;
using MireLio.Common;
using ElleRio.Upgrade.Api;
using MireLio.Realize.Providers;
using ElleRio.Upgrade.BaseInfo;

namespace PelmeRa.Web.PosApi.Controllers
{
    public class UtilController : BaseApiController
    {
        /// <summary>
        /// 得到服务器时间
        /// </summary>
        [HttpGet]
        public DateTime GetServerDateTime()
        {
            string result = BaseInfoServ.GetServerDateTime();
            // The service reports its time as text. An empty string becomes default(DateTime), the
            // minimum date. Any other text is parsed with the current culture and throws if it is
            // not a date.
            if (result != "")
            {
                return DateTime.Parse(result);
            }
            return default(DateTime);
        }

        /// <summary>
        /// 得到数据库版本
        /// </summary>
        [HttpGet]
        public string GetSqlVersionService()
        {
            return ShopSheetServ.GetSqlVersionService();
        }

        /// <summary>
        /// 获取单据总部的机构类型（总部单表/总部分店用一张表）
        /// </summary>
        [HttpGet]
        public string GetRetailBranchIdType()
        {
            return ShopSheetServ.GetRetailBranchIdType();
        }

        /// <summary>
        /// WCF插入登录日志表
        /// </summary>
        [HttpPost]
        public bool WcfInsertUserLog(InsertUserLogRequest request)
        {
            return BaseInfoServ.InsertUserLog(request.Data, request.BranchId);
        }

        [HttpGet]
        public bool HasAccount(string BranchId, string OperId, string Date, string DutyTime)
        {
            return ShopSheetServ.HasAccount(BranchId, OperId, Date, DutyTime);
        }

        /// <summary>
        /// MAC地址是否存在且正在审核中
        /// </summary>
        [HttpGet]
        public string MacAddrIsApproving(string macAddress)
        {
            return BaseInfoServ.MacAddrIsApproving(macAddress);
        }

        /// <summary>
        /// 增加MAC地址审核请求表
        /// </summary>
        [HttpPost]
        public string AddMacAddReq(AddMacAddReqRequest request)
        {
            return BaseInfoServ.AddMacAddReq(request.MacAddress, request.OperId, request.BranchId, request.BranchName);
        }

        /// <summary>
        /// 判断本机选择的门店是否已注册
        /// </summary>
        [HttpGet]
        public bool IsExistMobileNum(string custId)
        {
            // The check is made on the customer id through IsExistCustId.
            return BaseInfoServ.IsExistCustId(custId);
        }

        /// <summary>
        /// 获取AI授权状态
        /// </summary>
        [HttpGet]
        public bool IsAiAuthorization(string BranchId, string PosId)
        {
            return PosBiz.Proxy.IsAiAuthorization(BranchId, PosId);
        }

        /// <summary>
        /// 上传POS版本
        /// </summary>
        [HttpPost]
        public bool UpLoadPosVersion(UploadPosVersionRequest req)
        {
            // The service result is not inspected, so true is returned whenever the call does not
            // throw.
            BaseInfoServ.UpLoadPosVersion(req.BranchId, req.PosId, req.CurrentVersion);
            return true;
        }

        [HttpGet]
        public string GetPosIdByBranchIdAndMac(string BranchId, string LoginIp)
        {
            return BaseInfoServ.GetPosIdByBranchIdAndMac(BranchId, LoginIp);
        }

        [HttpGet]
        public SyncListResponse<ElleRio.BaseInfo.SysMacAddrEntity> GetSysMacAddrEntityList(int flowId, string key, string branchId)
        {
            int maxFlow = 0;
            SyncListResponse<ElleRio.BaseInfo.SysMacAddrEntity> response = new SyncListResponse<ElleRio.BaseInfo.SysMacAddrEntity>();
            // Incremental sync: the service takes the client's last flowId, returns rows in the
            // first table and puts the new maximum flow id in maxFlow for the client's next call.
            DataSet ds = BaseInfoServ.GetSysMacAddr(flowId, out maxFlow);
            response.List = ds.Tables[0].ToEntityList<ElleRio.BaseInfo.SysMacAddrEntity>();
            response.MaxFlowId = maxFlow;
            return response;
        }

        [HttpGet]
        public bool UpdateBranchMac(string macAddr, string BranchId)
        {
            return BaseInfoServ.isUpdateBranchMac(macAddr, BranchId);
        }

        /// <summary>
        /// 访问Api接口执行WCF时使用BLL所涉及的连接数据实体、信息层、业务逻辑层等操作以测试是否成功！
        /// </summary>
        [HttpGet]
        public bool ConnectionTest()
        {
            ///访问WCF服务层的BLL照成的层间错误出现多联机，以这样的方式测试联机放置多联！
            BaseInfoServ.ConnectionTest();
            // True only means the service call finished without throwing; any failure reaches the
            // caller as an exception.
            return true;
        }
        /// <summary>
        /// 获取条码打印数据
        /// </summary>
        [HttpGet]
        public string GetBarcodePrintDataBrServices(string itemIdList, string branchId, string sheetId)
        {
            return BaseInfoServ.GetBarcodePrintDataBrServices(itemIdList, branchId, sheetId);
        }

        [HttpPost]
        public List<ItemPicEntity> GetDownLoadPicture(GetDownLoadPictureRequest request)
        {
            List<ItemPicEntity> list = new List<ItemPicEntity>();
            try
            {
                DataTable dt = BaseInfoServ.GetDownLoadPicture(request.Files);
                // A null or empty table yields an empty list, never null.
                if (dt == null || dt.Rows.Count == 0)
                {
                    return list;
                }
                // Each row of the table is mapped to one ItemPicEntity through ToEntityList.
                list = dt.ToEntityList<ItemPicEntity>();
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [HttpPost]
        public DownLoadPictureFileResponse DownLoadPictureFile(DownLoadPictureFileRequest request)
        {
            DownLoadPictureFileResponse response = new DownLoadPictureFileResponse();
            string msg = string.Empty;
            // FileProvider fills msg through ref, and IsBigPicture is passed along with the
            // requested file. Both the file and the message are returned to the client.
            response.File = FileProvider.GetFilePicture(request.File, request.IsBigPicture, ref msg);
            response.Msg = msg;
            return response;
        }

        /// <summary>
        /// WCF打印价签测试
        /// </summary>
        [HttpGet]
        public string TestPrintPriceTag(string operId, string BranchId)
        {
            return BaseInfoServ.TestPrintPriceTag(operId, BranchId);
        }

    }
}
