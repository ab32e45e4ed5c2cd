/*
 * Exposes system-level Web API actions for POS clients, and most of them pass their arguments
 * straight to the BaseInfoServ, ShopSheetServ or SendScaleServ services and return the result.
 * Several list actions share one incremental-sync pattern: the client sends its last flow id, the
 * service fills a DataSet and reports the new maximum flow id through an out parameter, and the
 * first table is mapped into a SyncListResponse. The other actions read web.config settings,
 * decrypt licence data, write uploaded log chunks under the site's Log folder, or use the shared
 * HttpRuntime cache to bind a branch to each operator.
 */
using System;
using System.Collections.Generic;
using ElleRio.Api;
using System.Web.Http;
using System.Data;
using MireLio.BLL.Shop;
using MireLio.BLL.Sys;
using Quanerel.Core;
using PelmeRa.Web.PosApi.Framework;
using System.IO;
using System.Text;
using BelneFen;
using PelmeRa.Web.Auth;
using ElleRio.Sys;
using TellaVan.Model;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Web;
using System.Web.Caching;
using ElleRio.BaseInfo;
using MireLio.Common;
using MireLio.BLL.SendScale;


namespace PelmeRa.Web.PosApi.Controllers
{
    public class SysController : BaseApiController
    {
        /// <summary>
        /// WCF更新单品库存状态
        /// </summary>
        [HttpGet]
        public bool GetNoStockFlag(string branchId, string itemId, double actualQty)
        {
            return BaseInfoServ.GetNoStockFlag(branchId, itemId, actualQty);
        }

        /// <summary>
        /// WCF公告信息
        /// </summary>
        [HttpGet]
        public DataTable GetBulletinContent(string branchId, int maxFlowId)
        {
            return BaseInfoServ.GetBulletinContent(branchId, maxFlowId);
        }
        /// <summary>
        /// WCF获取客户编号
        /// </summary>
        [HttpGet]
        public string GetCustId()
        {
            // The stored value is ciphertext. It is decrypted with the key and index kept on the
            // same record, and a missing "CustId" record gives null rather than an error.
            SysSoftWareAuth sysSoftWareAuth = SysSoftWareAuthServ.GetSysSoftWareAuth("CustId");
            if (sysSoftWareAuth == null)
            {
                return null;
            }
            else
                return TellaVan.Model.DecryUtil.DecryString(BaseUtil.VarToStr(sysSoftWareAuth.Value), sysSoftWareAuth.EncryKey, sysSoftWareAuth.EncryIndex);
        }

        /// <summary>
        /// WCF获取客户名称
        /// </summary>
        [HttpGet]
        public string GetCustName()
        {
            AuthListAnalysis authListAnalysis = AuthUtil.GetAuthListAnalysis(null);
            // The licence analysis reports a missing customer name with a sentinel string, and
            // that case is turned into an empty string, so callers never receive the sentinel.
            if (authListAnalysis.GetCustName() != "-NotFoundEntryInSn-")//不是不存在
            {
                return authListAnalysis.GetCustName();
            }
            return "";
        }

        /// <summary>
        /// 获取字典表
        /// </summary> 
        [HttpGet]
        public DataSet GetDictTableByType(string type)
        {
            return BaseInfoServ.GetDictTableByType(type);
        }

        /// <summary>
        /// WCF获取授权信息
        /// </summary>
        [HttpGet]
        public GetSysSoftWareAuthInfoResponse GetSysSoftWareAuthInfo()
        {
            GetSysSoftWareAuthInfoResponse response = new GetSysSoftWareAuthInfoResponse();
            string msg = "";
            // The service fills msg through ref, so the response carries both the result and any
            // message the service produced.
            response.Result = BaseInfoServ.GetSysSoftWareAuthInfo(ref msg);
            response.Msg = msg;
            return response;
        }

        /// <summary>
        ///WCF判断是否对接云平台
        /// </summary>
        [HttpGet]
        public bool IsSAAS()
        {
            // The raw setting text is compared exactly, so a missing key, or any other spelling
            // such as "True", gives false.
            return System.Configuration.ConfigurationManager.AppSettings["CityPlatForm"] == "true";
        }

        /// <summary>
        /// 服务端多版本类型
        /// </summary>
        [HttpGet]
        public string ServerMultiVersion_Type()
        {
            return BaseInfoServ.ServerMultiVersion_Type();
        }

        /// <summary>
        /// 获取POS上传流水到软件服务器中下载地址
        /// </summary>
        [HttpGet]
        public string GetPosTransInfo()
        {
            return BaseInfoServ.GetPosTransInfo();
        }

        [HttpPost]
        public string UpLoadFileInfo(ElleRio.BaseInfo.CustomFileInfo fileInfo)
        {
            // Uploads go into a Log folder under the site root. The name sent by the client is
            // combined with that folder and fully resolved before it is used.
            String logPath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + "Log\\";
            string fullLogPath = Path.GetFullPath(logPath);
            string filePath = Path.GetFullPath(Path.Combine(fullLogPath, fileInfo.Name));
            // After resolution, a name with ".." segments or a rooted path ends up outside the Log
            // folder, and such a request is rejected with 400 before any file is opened.
            if (!filePath.StartsWith(fullLogPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            // OpenOrCreate keeps the existing content, so a file can be sent in pieces, each
            // written at its own offset. Bytes outside the written range stay as they were.
            FileStream myFs = new FileStream(filePath, FileMode.OpenOrCreate);
            long offset = fileInfo.OffSet;
            BinaryWriter w = new BinaryWriter(myFs, Encoding.UTF8);// 把二进制数据写到文件中
            w.Seek((int)offset, SeekOrigin.Begin);//"移动到指定位置
            w.Write(fileInfo.SendByte);// 写入
            fileInfo.OffSet = myFs.Length;
            fileInfo.SendByte = null;
            w.Close(); //关闭
            myFs.Close();
            // Returns the Log folder path, not the path of the file that was written.
            return logPath;
        }
        [HttpPost]
        public bool UpLoadSysSetting(UpLoadSysSettingRequest request)
        {
            List<ElleRio.BaseInfo.SysSettingEntity> ListUpload = request.ListUpload;
            // A null or empty list is answered with false, and the service is not called.
            if (ListUpload != null && ListUpload.Count > 0)
            {
                return BaseInfoServ.UpLoadSysSetting(ListUpload);
            }
            else
            {
                return false;
            }
        }

        [HttpGet]
        public DataTable GetDownLoadSysSetting()
        {
            DataTable dt = null;
            DataSet dSet = BaseInfoServ.GetDownLoadSysSetting();
            // Returns null rather than an empty table when the service yields no data set, no
            // tables or no rows. Otherwise it returns only the first table.
            if (dSet != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0)
            {
                dt = dSet.Tables[0];
            }
            return dt;
        }

        [HttpPost]
        public bool UpLoadItemOrClsDisplay(UploadItemOrClsDisplayRequest request)
        {
            return BaseInfoServ.UpLoadItemOrClsDisplay(request.ListUpload);
        }

        [HttpGet]
        public DataTable GetDownLoadItemOrClsDisplay()
        {
            DataTable dt = null;
            DataSet dSet = BaseInfoServ.GetDownLoadItemOrClsDisplay();
            // Follows the same rule as the settings download: null unless the first table has at
            // least one row.
            if (dSet != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0)
            {
                dt = dSet.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// 获取热键信息
        /// </summary>
        [HttpGet]
        public SyncListResponse<ElleRio.BaseInfo.SysHotKeyConfigEntity> GetSysHotKeyConfigEntityList(int validateKey, string key, string branchId)
        {
            // The service call takes no arguments, so the whole list comes back on every call and
            // MaxFlowId is fixed at -1.
            int i = -1;
            List<ElleRio.BaseInfo.SysHotKeyConfigEntity> list = BaseInfoServ.GetSysHotKeyConfigEntityList();
            return new SyncListResponse<ElleRio.BaseInfo.SysHotKeyConfigEntity>
            {
                MaxFlowId = i,
                List = list
            };
        }

        /// <summary>
        /// 根据ID或者名称查询出商品，供应商，类别，仓库，部门对象
        /// </summary>
        [HttpPost]
        public DataSet GetBaseInfoByIdOrName(GetBaseInfoByIdOrNameResponse request)
        {
            return BaseInfoServ.GetBaseInfoByIdOrName(request.type, request.filter, request.state, request.where);
        }
        /// <summary>
        /// 根据入库 出库 销售(零售 批发 退货) ，进货退出(零售 批发 退货)等50单据信息表 获取单据最大流水号
        /// </summary>
        [HttpGet]
        public Dictionary<string, int> GetEntityListMaxFlowIds(string rndSeed, string branchId, string key)
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            // The service returns one row per document table, holding its entity name and highest
            // flow id. These become the dictionary's keys and values.
            DataSet dataSet = ShopSheetServ.GetEntityListMaxFlowIds(branchId);
            if (dataSet != null && dataSet.Tables != null)
            {
                foreach (DataRow dr in dataSet.Tables[0].Rows)
                {

                    string entityName = BaseUtil.VarToStr(dr["EntityName"]);
                    int flowId = -1;
                    // TryParse sets flowId to 0 when the text does not parse, so a blank or
                    // non-numeric MaxFlowId is reported as 0, not -1.
                    int.TryParse(BaseUtil.VarToStr(dr["MaxFlowId"]), out flowId);

                    // When an entity name appears more than once, the flow id from its first row
                    // is kept.
                    if (!dictionary.ContainsKey(entityName))
                    {
                        dictionary.Add(entityName, flowId);
                    }
                }
            }

            return dictionary;
        }


        /// <summary>
        /// 获取营业员列表
        /// </summary>
        [HttpGet]
        public SyncListResponse<AssistantEntity> GetAssistantEntityList(Int32 flowId, string key, string branchId)
        {
            SyncListResponse<AssistantEntity> response = new SyncListResponse<AssistantEntity>();
            int x = 0;
            // Incremental sync: the service takes the client's last flowId, returns rows in the
            // first table and puts the new maximum flow id in x, which the client sends on its
            // next call.
            DataSet ds = BaseInfoServ.GetAssistant(flowId, out x, branchId);
            response.List = ds.Tables[0].ToEntityList<AssistantEntity>();
            response.MaxFlowId = x;
            return response;
        }

        /// <summary>
        /// WCF获取字典表
        /// </summary>
        [HttpGet]
        public SyncListResponse<ElleRio.BaseInfo.DictTableEntity> GetDictTableEntityList(int flowId, string key, string branchId)
        {
            int x = 0;
            SyncListResponse<ElleRio.BaseInfo.DictTableEntity> response = new SyncListResponse<ElleRio.BaseInfo.DictTableEntity>();
            // Uses the same sync pattern as the assistant list, but the service call is not given
            // the branch.
            DataSet ds = BaseInfoServ.GetDictTable(flowId, out x);
            response.List = ds.Tables[0].ToEntityList<ElleRio.BaseInfo.DictTableEntity>();
            response.MaxFlowId = x;
            return response;
        }

        /// <summary>
        /// WCF系统参数
        /// </summary>
        [HttpGet]
        public SyncListResponse<ElleRio.BaseInfo.SysSettingEntity> GetSysSettingEntityList(int flowId, string key, string branchId)
        {
            int x = 0;
            SyncListResponse<ElleRio.BaseInfo.SysSettingEntity> response = new SyncListResponse<ElleRio.BaseInfo.SysSettingEntity>();
            // Uses the same sync pattern for system settings, again without a branch argument.
            DataSet ds = BaseInfoServ.GetSysSetting(flowId, out x);
            response.List = ds.Tables[0].ToEntityList<ElleRio.BaseInfo.SysSettingEntity>();
            response.MaxFlowId = x;
            return response;
        }

        /// <summary>
        /// WCF获取流水盘点
        /// </summary>
        [HttpGet]
        public List<ElleRio.BaseInfo.SysSettingEntity> GetPosFlow(string branchId, string posId, string key)
        {
            List<ElleRio.BaseInfo.SysSettingEntity> sysList = new List<ElleRio.BaseInfo.SysSettingEntity>();
            // The service returns a single settings entity, which is wrapped in a one-item list
            // for the response.
            var result = BaseInfoServ.GetPosFlow(branchId, posId);
            sysList.Add(result);
            return sysList;
        }

        /// <summary>
        /// 是否存储绕开流水pos交易明细已超过10%
        /// </summary>
        [HttpGet]
        public bool GetOverAlllimitFlag(string LastDateTime)
        {
            return BaseInfoServ.GetOverAlllimitFlag(LastDateTime);
        }

        /// <summary>
        /// WCF取单一门店服务器上的POS交易明细
        /// </summary>
        [HttpGet]
        public GetAllPOSTrancingResponse GetAllPOSTrancing(string LastDateTime, string OperId, string PosBranchId)
        {
            // Returns the POS transaction details after LastDateTime together with the latest date
            // time the service saw. It also returns a branch id chosen per operator through the
            // HttpRuntime cache.
            GetAllPOSTrancingResponse response = new GetAllPOSTrancingResponse();
            string MaxDateTime = string.Empty;
            string BranchIdNew = string.Empty;
            try
            {
                Cache oCache = System.Web.HttpRuntime.Cache;
                // Each operator has two cache entries: the branch last bound to them, and the time
                // that binding was last confirmed.
                string BranchKeyName = "LoginUser" + OperId;
                string TimeKeyName = "LoginTime" + OperId;
                string BranchValue = PosBranchId;
                if (oCache[BaseUtil.VarToStr(BranchKeyName).Trim()] != null)
                {
                    string CacheBranchId = BaseUtil.VarToStr(oCache[BaseUtil.VarToStr(BranchKeyName).Trim()]);
                    // Example: operator 7 is bound to branch A. A request for branch B within 50
                    // seconds of the stored time still gets A. A request arriving 60 seconds later
                    // rebinds the operator to B and gets B. The stored time is not refreshed on
                    // this path.
                    if (CacheBranchId != PosBranchId)
                    {
                        DateTime CacheDateTime = BaseUtil.VarToDate(oCache[BaseUtil.VarToStr(TimeKeyName).Trim()]);
                        if ((DateTime.Now - CacheDateTime).TotalSeconds > 50)
                        {
                            oCache[BaseUtil.VarToStr(BranchKeyName).Trim()] = PosBranchId;
                            BranchValue = PosBranchId;
                        }
                        else
                            BranchValue = CacheBranchId;
                    }
                    else
                    {
                        // When the same branch is requested again, the stored time is refreshed,
                        // or recreated with a 30-second sliding expiration if it is absent, and
                        // the cached branch is returned.
                        if (oCache[BaseUtil.VarToStr(TimeKeyName).Trim()] != null)
                            oCache[BaseUtil.VarToStr(TimeKeyName).Trim()] = BaseUtil.VarToStr(DateTime.Now);
                        else
                            oCache.Insert(TimeKeyName, BaseUtil.VarToStr(DateTime.Now), null, Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));

                        BranchValue = CacheBranchId;
                    }
                }
                else
                {
                    // On the first request for this operator, or after the entry has expired, the
                    // requested branch is bound with a 30-second sliding expiration.
                    oCache.Insert(BranchKeyName, BranchValue, null, Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));
                }
                BranchIdNew = BranchValue;
                // The transaction query does not depend on which branch is chosen; the branch id
                // is only echoed back.
                response.Trancing = BaseInfoServ.GetAllPOSTrancing(LastDateTime, out MaxDateTime);
                response.MaxDateTime = MaxDateTime;
                response.BranchId = BranchIdNew;
                return response;
            }
            catch (System.Exception)
            {
            }
            // Any exception in the cache logic or in the query lands here. The requested branch is
            // returned unchanged and the query runs again.
            BranchIdNew = PosBranchId;
            response.Trancing = BaseInfoServ.GetAllPOSTrancing(LastDateTime, out MaxDateTime);
            response.MaxDateTime = MaxDateTime;
            response.BranchId = BranchIdNew;
            return response;
        }

        /// <summary>
        /// 获取生鲜称重运行类型
        /// </summary>        
        [HttpGet]
        public string GetFreshSendScalesSpecialPriceFromMssql(Int32 flowId, string key)
        {
            return SendScaleServ.GetFreshSendScalesSpecialPriceFromMssql();
        }

        /// <summary>
        /// 获取系统参数条码自定义格式
        /// </summary>        
        [HttpGet]
        public string BarcodeMarkFormMssql(Int32 flowId, string key)
        {
            return SendScaleServ.BarcodeMarkFormMssql();
        }

        /// <summary>
        /// 获取POS socket服务端端口
        /// </summary>
        [HttpGet]
        public int GetSocketServerPost()
        {
            int posPort = 0;
            // The setting is read as text ending in ":port", and everything after the last colon
            // is parsed. For example, "host:8080" gives 8080.
            string serverIpPost = ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString();
            // If there is no colon, LastIndexOf returns -1 and the whole string is parsed. Any
            // text that is not a number gives 0.
            int.TryParse(serverIpPost.Substring(serverIpPost.LastIndexOf(":") + 1, serverIpPost.Length - serverIpPost.LastIndexOf(":") - 1), out posPort);
            return posPort;
        }

        /// <summary>
        /// 获取POS socket服务端ID
        /// </summary>
        [HttpGet]
        public string GetSocketServerIp()
        {
            // Returns the first address DNS lists for this machine's host name. No address family
            // is filtered, so the result depends on resolution order.
            return Dns.GetHostByName(Dns.GetHostName()).AddressList[0].ToString();
        }

        /// <summary>
        /// WCF批量插入柜台日志
        /// </summary>
        [HttpPost]
        public List<ElleRio.BaseInfo.SysLogEntity> InsertSysLogEntity(List<ElleRio.BaseInfo.SysLogEntity> list)
        {
            return BaseInfoServ.InsertSysLogEntity(list);
        }


         /// <summary>
        /// WCF取客显视频表数据
        /// </summary>
        [HttpGet]
        public SyncListResponse<DoubleScreenFileEntity> GetDoubleScreenFileEntity(int flowId, string key, string branchId)
        {
            int maxFlow = 0;
            SyncListResponse<DoubleScreenFileEntity> response = new SyncListResponse<DoubleScreenFileEntity>();
            // Uses the same sync pattern, filtered by branch, and maxFlow becomes the client's
            // next flowId.
            DataSet ds = BaseInfoServ.GetDoubleScreenFileEntity(flowId,out maxFlow,branchId);
            response.List = ds.Tables[0].ToEntityList<DoubleScreenFileEntity>();
            response.MaxFlowId = maxFlow;
            return response;
        }
        

    }
}
