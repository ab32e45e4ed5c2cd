/*
 * Exposes the store-side cashier operations of the shop service as one part of the ShopWCFService
 * partial class. Nearly every public method hands its arguments to the static business classes
 * BaseInfoServ, ShopSheetServ or BLL.Vip.VipBiz and, where a DataSet or DataTable comes back, maps
 * it to entity lists with ToEntityList. Many wrappers log a failure through
 * LogHelper.SetErrorLogAsync and rethrow it, but the three online-order list readers log and
 * return whatever they have built so far. The delivery and pick status updates run checks in a
 * fixed order (pending refund, already completed, then the update) and call WxVipCostReturnCash
 * only after a "1" result. Two private helpers build hyphen-separated MAC address strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MireLio.Contract.IShopService;
using System.Net.NetworkInformation;
using MireLio.BLL;
using ElleRio;
using MireLio.Realize.ErrorHandler;
using System.ServiceModel.Activation;
using System.Data.SqlClient;
using MireLio.Common;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using Quanerel.Core;
using LogConfig;


namespace MireLio.Realize.ShopService
{
    public partial class ShopWCFService : MireLio.Contract.IShopService.IShopWCFService
    {
        #region 基本资料
        /// <summary>
        /// 获取商品跨店组关系数据
        /// </summary>
        /// <param name="branchId">门店ID</param>
        /// <param name="maxFlowId">maxFlowId</param>
        /// <param name="key">秘钥</param>
        /// <returns>商品跨店组关系实体集合</returns>
        public List<VipGroupRelationEntity> GetVipGroupRelationEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            // The empty list is always replaced inside the try. If the query fails, the method
            // rethrows, so a caller never receives this initial value.
            var result = new List<VipGroupRelationEntity>();
            try
            {
                // flowId is the row number to read from, and BaseInfoServ writes the highest row
                // number it returned into maxFlowId, which goes straight back to the caller for
                // the next request. Only the first table of the returned DataSet is mapped to
                // entities, so any further tables are dropped.
                result = BLL.Shop.BaseInfoServ.GetVipGroupRelation(flowId, out maxFlowId).Tables[0].ToEntityList<VipGroupRelationEntity>();
            }
            catch (Exception ex)
            {
                // Logging comes before the rethrow, so the failure is recorded on the service side
                // as well as reaching the caller.
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 获取会员分类类型控制表记录
        /// </summary>
        /// <param name="flowId">行号</param>
        /// <param name="maxFlowId">函数返回的最大行号</param>
        /// <param name="key">秘钥</param>
        /// <returns></returns>
        public List<VipClsItemClsGrantEntity> GetVipClsItemClsGrantEntityList(int flowId, out int maxFlowId, string key, string ItemClsId)
        {
            var result = new List<VipClsItemClsGrantEntity>();
            try
            {
                // Uses the same flow-id paging as the group relation reader. Rows after flowId are
                // read, the new maximum comes back through maxFlowId, and only Tables[0] is
                // mapped.
                result = BLL.Shop.BaseInfoServ.GetVipClsItemClsGrant(flowId, out maxFlowId).Tables[0].ToEntityList<VipClsItemClsGrantEntity>();
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 获取授信额度控制表记录
        /// </summary>
        /// <param name="flowId">行号</param>
        /// <param name="maxFlowId">函数返回的最大行号</param>
        /// <param name="key">秘钥</param>
        /// <param name="branchId">门店ID</param>
        /// <returns>授信额度控制实体集合</returns>
        public List<VipCreditBranchGrantEntity> GetVipCreditBranchGrantEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            var result = new List<VipCreditBranchGrantEntity>();
            try
            {
                // Credit grant rows are paged by flowId in the same way, and the branchId argument
                // is not part of the query call.
                result = BLL.Shop.BaseInfoServ.GetVipCreditBranchGrant(flowId, out maxFlowId).Tables[0].ToEntityList<VipCreditBranchGrantEntity>();
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 获取会员基础积分控制表记录
        /// </summary>
        /// <param name="flowId">行号</param>
        /// <param name="maxFlowId">函数返回的最大行号</param>
        /// <param name="key">秘钥</param>
        /// <param name="branchId">门店ID</param>
        /// <returns>会员基础积分控制表实体集合</returns>
        public List<VipBaseIntegralEntity> GetVipBaseIntegralEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            var result = new List<VipBaseIntegralEntity>();
            try
            {
                // Base integral control rows use the same flowId and maxFlowId exchange, and the
                // first table becomes the entity list.
                result = BLL.Shop.BaseInfoServ.GetVipBaseIntegralEntityList(flowId, out maxFlowId).Tables[0].ToEntityList<VipBaseIntegralEntity>();
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 获取会员推荐门店控制表记录
        /// </summary>
        /// <param name="flowId">行号</param>
        /// <param name="maxFlowId">函数返回的最大行号</param>
        /// <param name="key">秘钥</param>
        /// <param name="branchId">门店Id</param>
        /// <returns>会员推荐门店控制实体集合</returns>
        public List<VipReferComSettingEntity> GetVipReferComSettingEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            var result = new List<VipReferComSettingEntity>();
            try
            {
                // Referrer setting rows are read from flowId onward, and maxFlowId reports the
                // highest row returned.
                result = BLL.Shop.BaseInfoServ.GetVipReferComSettingEntityList(flowId, out maxFlowId).Tables[0].ToEntityList<VipReferComSettingEntity>();
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 获取会员倍增积分控制表
        /// </summary>
        /// <param name="flowId">行号</param>
        /// <param name="maxFlowId">函数返回的最大行号</param>
        /// <param name="key">秘钥</param>
        /// <param name="branchId">门店ID</param>
        /// <returns>>会员倍增积分控制表实体集合</returns>
        public List<VipMultipleIntegralEntity> GetVipMultipleIntegralEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            var result = new List<VipMultipleIntegralEntity>();
            try
            {
                // Multiple-integral control rows follow the same paging. An exception is logged
                // and rethrown, so maxFlowId is only meaningful on a normal return.
                result = BLL.Shop.BaseInfoServ.GetVipMultipleIntegral(flowId, out maxFlowId).Tables[0].ToEntityList<VipMultipleIntegralEntity>();
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return result;
        }
        #endregion
        #region 收银相关


        #region
        #region 登入
        /// <summary>
        /// 验证收银员、密码的合法性
        /// </summary>
        /// <param name="OperId"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        public string SelectOperId(string OperId, string Password)
        {
            // Credentials pass through unchanged. The returned string and its meaning come
            // entirely from BaseInfoServ.SelectOperId, and there is no local logging or catch.
            return BaseInfoServ.SelectOperId(OperId, Password);
        }
        #endregion



        #region  MAC地址
        /// <summary>
        /// 请求MAC地址
        /// </summary>
        /// <param name="macAddr"></param>
        /// <param name="operId"></param>
        /// <param name="branchId"></param>
        /// <param name="branchName"></param>
        /// <returns></returns>
        public string AddMacAddReq(string macAddr, string operId, string branchId, string branchName, string key)
        {
           // The MAC request is forwarded with operator and branch details. Exceptions propagate
           // directly because this wrapper has no try block.
           return BaseInfoServ.AddMacAddReq(macAddr, operId, branchId, branchName);
        }
         
         
        /// <summary>
        /// 查询MAC地址是否有待审批
        /// </summary>
        /// <param name="localMacAddrList"></param>
        /// <returns></returns>
        public string MacAddrIsApproving(string localMacAddrList)
        {
            // The whole list arrives as one string and is passed unsplit to BaseInfoServ. Any
            // splitting of the list happens there.
            return BaseInfoServ.MacAddrIsApproving(localMacAddrList);
        }
        /// <summary>
        /// 转化Mac地址
        /// </summary>
        /// <param name="strMAC"></param>
        /// <returns></returns>
        private string GetMacByChar(string strMAC)
        {
            // Turns a comma-separated string into a hyphen-separated one by splitting and
            // rejoining. For example, "AA,BB,CC" becomes "AA-BB-CC". Input with no comma yields an
            // empty string rather than the input itself. A null strMAC throws at IndexOf.
            string mac = "";

            // The test is > 0, not >= 0, so a string starting with a comma (IndexOf returns 0)
            // also falls through and returns "".
            if (strMAC.IndexOf(",") > 0)
            {
                string[] arrTmp = strMAC.Split(',');

                for (int i = 0; i < arrTmp.Length; i++)
                {
                    // Each part, including an empty one from adjacent commas, gets a trailing
                    // hyphen. "AA,,BB" therefore builds "AA--BB-".
                    mac += arrTmp[i] + "-";
                }

                // Drops the hyphen added after the last part. For example, "AA,BB" builds "AA-BB-"
                // in the loop and ends as "AA-BB". This is safe only because the comma branch
                // guarantees at least one appended hyphen.
                mac = mac.Substring(0, mac.Length - 1);
            }

            return mac;


        }

        #endregion
        #region  交班
        /// <summary>
        /// 是否已经交班
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <param name="Date"></param>
        /// <param name="DutyTime"></param>
        /// <returns></returns>
        public bool HasAccount(string BranchId, string OperId, string Date, string DutyTime)
        {
            // Date and DutyTime stay strings here. Their interpretation and the check itself
            // happen in ShopSheetServ.HasAccount.
            return ShopSheetServ.HasAccount(BranchId, OperId, Date, DutyTime);
        }
        /// <summary>
        /// 交班
        /// </summary>
        /// <param name="list">交收存表数据</param>
        /// <param name="BranchId">门店</param>
        /// <param name="OperId">操作员id</param>
        /// <param name="Date">日期</param>
        /// <param name="key"></param>
        /// <param name="DutyTime">交班时间</param>
        /// <param name="Retail_PayAccount_Flag">交收存查询参数;0:本人 1:所有 </param>
        /// <returns></returns>
        public List<PayAndCheckAccountFlowEntity> InsertPayAndCheckAccountFlowByPos(List<PayAndCheckAccountFlowEntity> list, string BranchId, string OperId, string Date, string key, string DutyTime,string Retail_PayAccount_Flag)
        {
            try
            {
                // The caller's list of handover rows goes to ShopSheetServ together with the duty
                // time and the self/all flag. The list returned by ShopSheetServ is handed back
                // as-is. A failure is logged and rethrown.
                return ShopSheetServ.InsertPayAndCheckAccountFlowEntity(list, BranchId, OperId, Date,DutyTime, Retail_PayAccount_Flag);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
        }
        /// <summary>
        /// 本门店当天是否已经交班
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="OperId">当前操作员</param>
        /// <param name="Datetime">当前日期</param>
        /// <returns></returns>
        public bool GetCheckAccountFlag(string BranchId, string OperId, string Datetime)
        {
            // Forwards to BaseInfoServ.GetAccountFlag, whose name differs from this method's.
            // Datetime is passed as the caller formatted it.
            return BaseInfoServ.GetAccountFlag(BranchId, OperId, Datetime);
        }
        #endregion

        #region
        /// <summary>
        /// 更新MAC地址
        /// </summary>
        /// <param name="macAddr"></param>
        /// <returns></returns>
        public bool updateBranchMac(string macAddr,string BranchId)
        {
            // Returns BaseInfoServ's success flag directly, with no logging around the call.
            return BaseInfoServ.isUpdateBranchMac(macAddr, BranchId);
        }
        #endregion
        /// <summary>
        /// 获取Mac地址
        /// </summary>
        /// <returns></returns>
        private string getMacAddr()
        {
            // Reads the MAC of the machine running this code, not of the calling POS. Only an
            // interface whose trimmed name equals "本地连接" is used. If no interface has that name,
            // the empty string is returned.
            string macAddress = "";
            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netInterface.Name.Trim() == "本地连接")
                {
                    // GetAddressBytes gives the raw bytes of the physical address. An interface
                    // with no hardware address produces an empty array and so an empty result
                    // string.
                    byte[] macAddressByte = netInterface.GetPhysicalAddress().GetAddressBytes();
                    StringBuilder macAddressStrTemp = new StringBuilder();
                    for (int i = 0; i < macAddressByte.Length; i++)
                    {
                        // X2 writes each byte as two uppercase hex digits. Bytes 0x0A and 0x1B
                        // give "0A" and "1B".
                        macAddressStrTemp.Append(macAddressByte[i].ToString("X2"));
                        // A hyphen is added only between bytes, so no trailing separator needs
                        // trimming. Six bytes give a string like "0A-1B-2C-3D-4E-5F".
                        if (i != macAddressByte.Length - 1)
                        {
                            macAddressStrTemp.Append("-");
                        }
                    }
                    macAddress = macAddressStrTemp.ToString();
                    // Stops at the first matching interface, so if several share the name, only
                    // the first one enumerated is used.
                    break;
                }
            }
            return macAddress;
        }
        #endregion

        /// <summary>
        /// 获取单据号.
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="OperBranchId">销售点</param>
        /// <returns>单据号</returns>
        public string GetSheetNo(string sheetType, string OperBranchId)
        {
            string result = "";
            // The sheet number arrives through BaseInfoServ's out parameter, which always
            // overwrites the "" above. Any value BaseInfoServ.GetSheetNo returns itself is not
            // used here.
            BaseInfoServ.GetSheetNo(sheetType, OperBranchId, out result);
            return result;
        }



        /// <summary>
        /// Forwards the return-amount id to ShopSheetServ.UpdateStateByReturnId. With no try block,
        /// exceptions reach the caller without being logged.
        /// </summary>
        public void UpdateStateByReturnId(string ReturnAmtIdNum)
        {
            ShopSheetServ.UpdateStateByReturnId(ReturnAmtIdNum);
        }


        #region

        /// <summary>
        /// 会员零钱退回
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public void ReturnSmallChangeByVipId(string vipId, double SmallChange, string OperId, string BranchId)
        {
            try
            {
                // SmallChange is a double and is passed without rounding or range checks. Any
                // validation of the amount belongs to ShopSheetServ.
                ShopSheetServ.ReturnSmallChangeByVipId(vipId, SmallChange, OperId, BranchId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
        }



        #region 会员注册及修改按需求对接相关接口

        /// <summary>
        /// 修改会员密码
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="NewPW"></param>
        /// <returns></returns>
        public int VipResetPW(string vipId, string cardId, string NewPW, string NumType = "")
        {
            int Result = 0;
            try
            {
                // Both vipId and cardId go to VipBiz, and NumType defaults to "" when the caller
                // omits it. The int result is whatever VipBiz reports and is returned unchanged.
                Result = BLL.Vip.VipBiz.VipResetPW(vipId, cardId, NewPW, NumType);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return Result;
        }
        /// <summary>
        /// 修改会员信息
        /// </summary>
        /// <param name="vipInfo"></param>
        /// <returns></returns>
        public int VipUpdateInfo(VipMEntity vipInfo)
        {
            int result = 0;
            try
            {
                // The whole VipMEntity is passed to VipBiz.VipUpdateInfo. The int it returns
                // becomes this method's result, and failures are logged then rethrown.
                result = BLL.Vip.VipBiz.VipUpdateInfo(vipInfo);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 查找线上送货单
        /// </summary>
        /// <param name="O2OId">线上订单号</param>
        /// <param name="BranchIds">门店号 多个以;号隔开</param>
        /// <returns></returns>
        public DataTable SelectRetailIndent(string O2OId, string BranchIds)
        {
            DataTable dt = new DataTable();
            try
            {
                // BranchIds is forwarded as one string, so splitting on the separator happens in
                // BaseInfoServ.
                dt = BaseInfoServ.SelectRetailIndent(O2OId, BranchIds);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// 查找线上送货单明细信息
        /// </summary>
        /// <param name="SheetId">送货单 单号</param>
        /// <returns></returns>
        public DataTable SelectRetailIndentEntry(string SheetId)
        {
            DataTable dt = new DataTable();
            try
            {
                // Returns the detail rows for one delivery sheet as a raw DataTable, without
                // entity mapping.
                dt = BaseInfoServ.SelectRetailIndentEntry(SheetId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// 调商品动态视图获取商品增量数据.
        /// </summary>
        /// <param name="maxFlowId">最大的商品的流水号</param>
        /// <param name="branchId">门店ID</param>
        /// <returns>商品动态视图list</returns>
        public string GetIncrementItemId(Dictionary<string, int> maxFlowId, string branchId)
        {
            // The dictionary carries one maximum flow id per key, and ShopSheetServ builds the
            // returned string from it. Nothing is logged or caught here.
            return ShopSheetServ.GetIncrementItemId(maxFlowId, branchId);
        }
















        #endregion


        /// <summary>
        /// 获取门店库存，判断是否能指定发货/自提
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public double GetItemStock(string ItemId, string branchId)
        {
            double dstock = 0;
            try
            {
                // The stock comes back as a double, so fractional quantities pass through. On
                // failure the exception is logged and rethrown rather than reported as zero stock.
                dstock = ShopSheetServ.GetItemStock(ItemId, branchId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
              throw ex;
            }

            return dstock;
        }
        #region 对接O2O线上平台
        /// <summary>
        /// 获取O2O单据数量
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="OperDate">日期 yyyy-MM-dd</param>
        /// <param name="orderCount">0：未接受单数;1：已接受单数</param>
        /// <param name="returnOrderCount">0：未接受单数;1：已接受单数</param>
        public void GetOnLineCount(string BranchId, string OperDate,ref int orderCount,ref int returnOrderCount)
        {
            // Both counters are ref parameters, so BaseInfoServ writes the order and return-order
            // counts straight into the caller's variables. Their starting values are also visible
            // to it.
            BaseInfoServ.GetOnLineCount(BranchId, OperDate, ref orderCount, ref returnOrderCount);
        }

        /// <summary>
        /// 验证商品是否超出应询量
        /// </summary>
        /// <param name="enquiryRequest">询价单*.EnquiryRequest</param>
        /// <param name="sheetDetailList">询价单明细4.SheetDetail</param>
        /// <param name="ErroMsg">返回的错误提示</param>
        /// <returns></returns>
        public bool ValiteItemMaxEnquiryQty(EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, out string ErroMsg)
        {
            // ErroMsg is filled by BaseInfoServ through the out parameter. The bool says whether
            // the quantities passed, and ErroMsg explains a failure.
            return BaseInfoServ.ValiteItemMaxEnquiryQty(enquiryRequest, sheetDetailList, out ErroMsg);
        }

        /// <summary>
        /// 获取线上的送货单
        /// </summary>
        /// <param name="BranchId">门店ID</param>
        /// <returns></returns>
        public List<OnLineRetailIndent> GetOnLineRetailIndentLst(string BranchId)
        {
            // Builds delivery headers from Tables[0] and attaches child rows from the later
            // tables. Tables[1] supplies entry lines matched on SheetId, and Tables[2] supplies
            // payments matched on Id. Each lookup scans the whole child list for each header.
            var retailIndentLst = new List<OnLineRetailIndent>();
            var onLReatailIndentEntryLst = new List<OnLineRetailIndentEntry>();
            var onLinePayLst = new List<OnLinePay>();
            try
            {
                DataSet ds = ShopSheetServ.GetOnLineRetailIndent(BranchId);
                // A DataSet with no tables still passes this test. Tables[0] then throws, and the
                // catch below returns the empty list.
                if (ds != null && ds.Tables != null)
                {
                    retailIndentLst = ds.Tables[0].ToEntityList<OnLineRetailIndent>();
                    // Entries are attached only when a second table exists. Otherwise every
                    // header's OnLRetailIndentList keeps whatever ToEntityList left in it.
                    if (ds.Tables.Count > 1)
                    {
                        onLReatailIndentEntryLst = ds.Tables[1].ToEntityList<OnLineRetailIndentEntry>();
                        foreach (var entity in retailIndentLst)
                        {
                            // Both ids go through BaseUtil.VarToStr before comparing, so the match
                            // is string equality on the converted values. A header with no entries
                            // gets an empty list from FindAll, not null.
                            entity.OnLRetailIndentList = onLReatailIndentEntryLst.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId));
                        }
                    }
                    if (ds.Tables.Count > 2)
                    {
                        onLinePayLst = ds.Tables[2].ToEntityList<OnLinePay>();
                        // Payments are attached only when the third table maps to a non-empty
                        // list. With no payment rows, OnLinePayList is left untouched on every
                        // header.
                        if (onLinePayLst != null && onLinePayLst.Count > 0)
                        {
                            foreach (var entity in retailIndentLst)
                            {
                                // Payments are matched on the payment's own Id column, not on a
                                // SheetId. A payment row joins a header when its Id equals the
                                // header's Id.
                                entity.OnLinePayList = onLinePayLst.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.Id));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {                
                // No rethrow here, so a failure still returns a list. If mapping the payment table
                // throws, the headers already mapped, with any entries attached, are returned.
                LogHelper.SetErrorLogAsync(ex, 0);
            }
            return retailIndentLst;
        }

        /// <summary>
        /// 获取线上的订单
        /// </summary>
        /// <param name="BranchId">门店ID</param>
        /// <returns></returns>
        public List<OnLineOrder> GetOnLineOrderLst(string BranchId)
        {
            // Same header-and-entries assembly as the delivery list, but without a payment table.
            // Order lines from Tables[1] are attached to each order.
            var OrderLst = new List<OnLineOrder>();
            var onLOrderEntryLst = new List<OnLineOrderEntry>();
            try
            {
                DataSet ds =ShopSheetServ.GetOnLineOrder(BranchId);
                if (ds != null && ds.Tables != null)
                {
                    OrderLst = ds.Tables[0].ToEntityList<OnLineOrder>();
                    if (ds.Tables.Count > 1)
                    {
                        onLOrderEntryLst = ds.Tables[1].ToEntityList<OnLineOrderEntry>();
                        foreach (var entity in OrderLst)
                        {
                            // An order whose Id matches no entry SheetId gets an empty
                            // OnLOrderList.
                            entity.OnLOrderList = onLOrderEntryLst.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId));
                        }
                    }
                }
            }
            catch (Exception ex)
            {                
                // The error is only logged. The caller gets the list as built so far, which is
                // empty if the query or the first mapping failed.
                LogHelper.SetErrorLogAsync(ex, 0);
            }           
            return OrderLst;
        }

        /// <summary>
        /// Reads refund orders through ShopSheetServ.GetRefundOnLineOrder and returns them as
        /// OnLineOrder entities. It uses the same header and entry stitching as GetOnLineOrderLst.
        /// A failure is logged and yields an empty or partly built list instead of an exception.
        /// </summary>
        public List<OnLineOrder> GetOnLineRefundOrderLst(string BranchId)
        {
            var OrderLst = new List<OnLineOrder>();
            var onLOrderEntryLst = new List<OnLineOrderEntry>();
            try
            {
                DataSet ds = ShopSheetServ.GetRefundOnLineOrder(BranchId);
                if (ds != null && ds.Tables != null)
                {
                    OrderLst = ds.Tables[0].ToEntityList<OnLineOrder>();
                    if (ds.Tables.Count > 1)
                    {
                        onLOrderEntryLst = ds.Tables[1].ToEntityList<OnLineOrderEntry>();
                        foreach (var entity in OrderLst)
                        {
                            // Refund entry rows are matched to refund headers by string-compared
                            // Id and SheetId, as for normal orders.
                            entity.OnLOrderList = onLOrderEntryLst.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId));
                        }
                    }
                }
            }
            catch (Exception ex)
            {               
                LogHelper.SetErrorLogAsync(ex, 0);
            }          
            return OrderLst;
        }

        /// <summary>
        /// 更新O2O订单送货状态
        /// </summary>
        /// <param name="Retail"></param>
        /// <param name="PayFlag"></param>
        /// <param name="outPrintRetailId"></param>
        /// <param name="isSendMsg"></param>
        /// <param name="SendMsg"></param>
        /// <param name="isNew"></param>
        /// <returns></returns>
        public string updateOnDeliveryStatus(RetailEntity Retail, string PayFlag, ref string outPrintRetailId, bool isSendMsg = false, string SendMsg = "",bool isNew = false)
        {
            // Set only for vouchers that pass the length test below. It later decides whether
            // WxVipCostReturnCash may run.
            bool msg4RetailSend = false;

            // Only a voucher id longer than 18 characters after trimming triggers the refund check
            // and the message flag. For example, a 20-character VoucherId is checked, while a
            // 10-character one skips straight to the status check. A null VoucherId throws here.
            if (Retail.VoucherId.Trim().Length > 18)
            {
                // isNew switches the lookup key from VoucherId to O2oOrderno. Any positive count
                // stops the update before anything is written.
                var hasUnApproveRefund = BaseInfoServ.checkOnDelivery(isNew ? Retail.O2oOrderno : Retail.VoucherId);
                if (hasUnApproveRefund > 0)
                {
                    return "线上送货单存在对应的退款申请，不能更新状态。";
                }
                msg4RetailSend = true;
            }

            $"physical-stock,step-步骤11,ms:updateOnDeliveryStatus 验证送货单有效性:{Retail.Id}".ToLogFile();

            //check 线上单据是否已经签收
            //前置仓线上单据 送货单号和单号是一样的，所以要使用新传的参数
            var onlineOrderStatusCount = BaseInfoServ.checkOnDeliveryOrderStatus(isNew ? Retail.O2oOrderno : Retail.Id, "0", isNew);
            // The status check runs with type "0" for deliveries. The pick path uses "1". Any
            // positive count means the sheet is already finished, and isNew only changes the
            // wording to include pickup.
            if (onlineOrderStatusCount > 0)
            {
                if (isNew)
                {
                    return "送货单已经送货/提货完成，不能更新状态。";
                }

                return "送货单已经送货完成，不能更新状态。";
            }
            
            $"physical-stock,step-步骤12,ms:updateOnDeliveryStatus 更新线上单据送货状态1:{Retail.Id}".ToLogFile();

            // BaseInfoServ performs the update and may fill outPrintRetailId through the ref
            // parameter. Its string result is returned as-is.
            var result = BaseInfoServ.updateOnDeliveryStatus(Retail, ref outPrintRetailId, isSendMsg, SendMsg, isNew);
            // The cash return runs only when all four hold: the update returned "1", the voucher
            // passed the length test, the caller asked for a message, and this is not the isNew
            // path. For example, isNew=true never reaches WxVipCostReturnCash, whatever the
            // result.
            if (result == "1" && msg4RetailSend && isSendMsg && (!isNew))
            {
                WxVipCostReturnCash(Retail,"0");
            }

            $"physical-stock,step-步骤13,ms:updateOnDeliveryStatus 更新线上单据送货状态2:{Retail.Id}".ToLogFile();
            // The caller gets either one of the fixed rejection messages above or BaseInfoServ's
            // result string.
            return result;
        }

        /// <summary>
        /// 线上提货单更新提货状态
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="ReceiveBranchId">入库门店</param>
        /// <param name="isSendMsg"></param>
        /// <param name="SendMsg"></param>
        /// <returns></returns>
        public string InsertRetailPayInfoByPick(RetailEntity entity, string ReceiveBranchId, bool isSendMsg = false, string SendMsg = "")
        {

            // Set when the order number is longer than 18 characters. It must be read before
            // O2oOrderno is cleared further down.
            bool msg4RetailPick = false;

            // A null O2oOrderno throws here, before any status check runs.
            if (entity.O2oOrderno.Trim().Length > 18)
            {
                msg4RetailPick = true;
            }

            //check 线上单据是否已经签收
            var onlineOrderStatusCount = BaseInfoServ.checkOnDeliveryOrderStatus(entity.Id, "1", false);
            // The check uses entity.Id with type "1" and isNew fixed to false. Any positive count
            // rejects the pick and leaves the data unchanged.
            if (onlineOrderStatusCount > 0)
            {
                return "提货单已经提货完成，不能更新状态。";
            }

            // Clearing O2oOrderno has to come after the length test above. Otherwise Trim would
            // throw on null and the message flag could never be set. Both ShopSheetServ and
            // WxVipCostReturnCash then receive the entity with a null O2oOrderno.
            entity.O2oOrderno = null;
            var ret = ShopSheetServ.InsertRetailPayInfoByPick(entity, ReceiveBranchId, isSendMsg, SendMsg);
            // The cash return needs a "1" result, the long order number seen earlier, and
            // isSendMsg. Pick returns are sent with type "1", and delivery returns with "0".
            if (ret == "1" && msg4RetailPick && isSendMsg)
            {
                WxVipCostReturnCash(entity,"1");
            }
            return ret;
        }

        public void WxVipCostReturnCash(RetailEntity retail,string type)
        {
            // The type string goes unchanged to ShopSheetServ, which decides what "0" (delivery)
            // and "1" (pick) mean.
            ShopSheetServ.WxVipCostReturnCash(retail,type);
        }

        /// <summary>
        /// 检查线上订单是否可提货
        /// </summary>
        /// <param name="O2oOrderno"></param>
        /// <returns></returns>
        public bool CheckO2OInfoByPick(string O2oOrderno)
        {
            // Reuses the same pending-refund count as the delivery update. Any positive count
            // blocks pickup, and zero or a negative count allows it.
            var onlineOrderStatusCount = BaseInfoServ.checkOnDelivery(O2oOrderno);
            if (onlineOrderStatusCount > 0)
            { 
                return false;        
            }

            return true;
        }


        /// <summary>
        /// 更新线上单据状态
        /// </summary>
        /// <param name="Ids"></param>
        /// <param name="Flag">1.已接收 2撤单</param>
        /// <param name="BranchMo"></param>
        /// <param name="isNew">true  为push新版接口</param>
        /// <param name="retailId"></param>
        /// <param name="Memo"></param>
        /// <param name="PosId"></param>
        /// <returns></returns>
        public bool updateOnLineStatus(string Ids, string Flag, string BranchMo, bool isNew, ref string retailId, string Memo = "", string PosId = "")
        {
            // retailId is a ref parameter, so BaseInfoServ can hand back a retail id along with
            // the bool. Memo and PosId default to "" when omitted.
            return BaseInfoServ.updateOnLineStatus(Ids, Flag, BranchMo, isNew, ref retailId, Memo, PosId);
        }

        /// <summary>
        /// 更新线上单据状态
        /// </summary>
        /// <param name="Ids"></param>
        /// <param name="Flag"></param>
        /// <param name="BranchMo"></param>
        /// <returns></returns>
        public bool updateRefundOnLineStatus(string Ids, string Flag, string BranchMo)
        {
            // Unlike updateOnLineStatus, there is no isNew switch or ref output. Only the ids,
            // flag and branch are passed.
            return BaseInfoServ.updateRefundOnLineStatus(Ids, Flag, BranchMo);
        }
        /// <summary>
        ///送货单订单详情查询接口 线上或线下送货单
        /// </summary>
        /// <param name="RetailId">送货单号</param>
        /// <returns></returns>
        public DataSet wcf_RetailIndentInfo(string RetailId)
        {
            DataSet ds = null;
            try
            {
                // The DataSet is returned unmapped, so callers read its tables directly. Errors
                // are logged and rethrown.
                ds = ShopSheetServ.RetailIndentInfo(RetailId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 连接测试
        /// </summary>
        public void ConnectionTest()
        {
            // Any exception from the test call reaches the caller without logging, so a failed
            // connection surfaces as a fault.
            BaseInfoServ.ConnectionTest();
        }

        /// <summary>
        /// 15查询线上订单送货单对照关系
        /// </summary>
        /// <param name="O2OId">线上订单号</param>
        /// <returns></returns>
        public DataSet RetailIndentO2OInfo(string O2OId)
        {
            DataSet ds = null;
            try
            {
                // Returns the order-to-delivery mapping as a raw DataSet, with logging and rethrow
                // on failure.
                ds = ShopSheetServ.RetailIndentO2OInfo(O2OId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return ds;
        }
        /// <summary>
        /// 更新线上单据结算标示
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public bool updatePayment(string Ids)
        {
            // Ids is passed as one string, and BaseInfoServ decides how multiple ids are
            // separated.
            return BaseInfoServ.updatePayment(Ids);
        }
        #endregion


        #region 打印价签机
        /// <summary>
        /// 打印价签机
        /// </summary>
        /// <param name="operId">操作员id</param>
        /// <param name="BranchId">门店ID</param>
        public string TestPrintPriceTag(string operId, string BranchId)
        {
            // The string result comes straight from BaseInfoServ.TestPrintPriceTag, with no catch
            // around it.
            return BaseInfoServ.TestPrintPriceTag(operId, BranchId);
        }
        #endregion


        #region 按关键字查询会员数据
        /// <summary>
        /// 按关键字查询会员数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<VipMEntity> GetVipByInputStr(string key, bool isIdentity = false, bool isNotByName = false, string Retail_Vip_ReaderCardFlag = "0")
        {
            List<VipMEntity> list = new List<VipMEntity>();
            try
            {
                // A fixed "" is passed as the fifth argument, so callers cannot set it through
                // this method. The card-reader flag defaults to "0".
                var dt = BaseInfoServ.GetVipByInputStr(key, isIdentity, isNotByName, Retail_Vip_ReaderCardFlag, "");
                // A null table or one with no rows leaves the empty list, so callers get an empty
                // list rather than null when nothing matches.
                if (dt != null && dt.Rows.Count > 0)
                {
                    list = dt.ToEntityList<VipMEntity>();
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return list;
        }
        /// <summary>
        /// 会员查询旧卡查询
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataTable GetVipOldByInputStr(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                // Old-card lookups return the raw DataTable. A failure is logged and rethrown.
                dt = BaseInfoServ.GetVipOldByInputStr(key);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// 会员换卡处理
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string CutoverVipInfo(string key)
        {
            try
            {
                // The card switch is carried out entirely by BaseInfoServ.CutoverVipInfo, and its
                // string result is returned unchanged.
                return BaseInfoServ.CutoverVipInfo(key);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                throw ex;
            }
        }
        #endregion


        #region 单据相关
        /// <summary>
        /// 单据查询
        /// </summary>
        /// <param name="operId">操作员id</param>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="branchId">门店id</param>
        /// <param name="sheetType">单据类型</param>
        /// <returns></returns>
        public DataTable GetBatchListByParam(string operId, string beginDate, string endDate, string branchId, string sheetType)
        {
            // Dates stay strings and are interpreted by BaseInfoServ. There is no catch, so errors
            // reach the caller unlogged.
            return  BaseInfoServ.GetBatchListByParam(operId, beginDate, endDate, branchId, sheetType);
        }
        /// <summary>
        /// 查询单据明细的商品编码
        /// </summary>
        /// <returns></returns>
        public List<string> GetBatchListItemId(string sheetId)
        {
            try
            {
               
                // Projects the ItemId column of every detail row into a list. Field<string> gives
                // null for a DBNull value, so the list can hold nulls. A table without an ItemId
                // column throws.
                return BaseInfoServ.GetBatchListItemId(sheetId).AsEnumerable().Select(r => r.Field<string>("ItemId")).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 单据处理

        #endregion

        #region 盘点处理
        #region 盘点单处理

        /// <summary>
        /// 盘点单新增/修改
        /// </summary>
        /// <param name="stockTaking">盘点单</param>
        /// <param name="itemAndItemQty">盘点单明细</param>
        /// <returns>true：成功， false：失败</returns>
        public bool SaveAndApproveStockTaking(StockTaking stockTaking, List<SheetDetail> itemAndItemQty)
        {
            try
            {
                    // Save and approve happen in one BaseInfoServ call. Unlike the member and
                    // online-order wrappers, this catch rethrows without logging.
                    return BaseInfoServ.SaveAndApproveStockTaking(stockTaking, itemAndItemQty);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 简单盘点单处理
        /// <summary>
        /// 简单盘点单新增/修改
        /// </summary>
        /// <param name="briefStockTaking">简单盘点单</param>
        /// <param name="itemAndItemQty">简单盘点单明细</param>
        /// <returns>true：成功， false：失败</returns>
        public bool SaveAndApproveBriefStockTaking(BriefStockTaking briefStockTaking, List<SheetDetail> itemAndItemQty)
        {
            try
            {
                    // Brief stock-taking uses the same single save-and-approve call, and its bool
                    // comes straight from BaseInfoServ.
                    return BaseInfoServ.SaveAndApproveBriefStockTaking(briefStockTaking, itemAndItemQty);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 清货盘点单处理
        /// <summary>
        /// 清货盘点单新增/修改
        /// </summary>
        /// <param name="clearOutStockTaking">清货盘点单</param>
        /// <param name="itemAndItemQty">清货盘点单明细</param>
        /// <returns>true：成功， false：失败</returns>
        public bool SaveAndApproveClearOutStockTaking(ClearOutStockTaking clearOutStockTaking, List<SheetDetail> itemAndItemQty)
        {
            try
            {
                // Clear-out stock-taking follows the same pattern, and failures are rethrown
                // unlogged.
                return BaseInfoServ.SaveAndApproveClearOutStockTaking(clearOutStockTaking, itemAndItemQty);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #endregion

        #region 门店和供应商、会员单位等的查询
        /// <summary>
        /// 门店查询
        /// </summary>
        /// <param name="operId">操作员id</param>
        /// <param name="operBranchId">操作员的归属门店</param>
        /// <param name="BranchId">门店id</param>
        /// <param name="sheetType">单据类型</param>
        /// <param name="searchParam">查询参数</param>
        /// <returns></returns>
        public DataTable GetDCBranchListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam)
        {
            try
            {
                    // searchParam is passed through as a dictionary, so the filter keys it
                    // understands are defined in BaseInfoServ.
                    return BaseInfoServ.GetDCBranchListByParam(operId, operBranchId, BranchId, sheetType, searchParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 供应商查询
        /// </summary>
        /// <param name="operId">操作员id</param>
        /// <param name="operBranchId">操作员的归属门店</param>
        /// <param name="BranchId">门店id</param>
        /// <param name="sheetType">单据类型</param>
        /// <param name="searchParam">查询参数</param>
        /// <returns></returns>
        public DataTable GetCustomerListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam)
        {
            try
            {
                    // Customer lookup takes the same operator, branch, sheet type and dictionary
                    // filters as the branch lookup.
                    return BaseInfoServ.GetCustomerListByParam(operId, operBranchId, BranchId, sheetType, searchParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询调拨门店
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="SelectBranchId">前台输入的门店ID</param>
        /// <param name="SelectBranchName">前台输入的门店名</param>
        /// <returns>调拨门店DataTable</returns>
        public DataTable GetTransferBranch(string BranchId, string SelectBranchId, string SelectBranchName)
        {
            try
            {
                    // Both the typed branch id and the typed branch name go to BaseInfoServ
                    // together with the caller's branch.
                    return BaseInfoServ.GetTransferBranch(BranchId, SelectBranchId, SelectBranchName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 调供应商接口，获取供应商.
        /// </summary>
        /// <param name="selectBranchId">查询的供应商ID</param>
        /// <param name="selectBranchName">查询的供应商名称</param>
        /// <returns>供应商list</returns>
        public DataTable GetSupplier(string selectBranchId, string selectBranchName)
        {
            try
            {
                    // Supplier lookup by id and name returns a raw DataTable, and errors are
                    // rethrown without logging.
                    return BaseInfoServ.GetSupplier(selectBranchId, selectBranchName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 调询价模板ID接口，获取商品类别模板.
        /// </summary>
        /// <param name="TemplateId">模板ID</param>
        /// <param name="TemplateName">模板名称</param>
        /// <returns>询价模板ID list</returns>
        public DataTable GetEnquiryTemplate(string TemplateId, string TemplateName)
        {
            try
            {

                // Template id and name are forwarded as entered, and matching rules live in
                // BaseInfoServ.
                return BaseInfoServ.GetEnquiryTemplate(TemplateId, TemplateName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 询价单处理
        /// <summary>
        /// 询价单保存/修改
        /// </summary>
        /// <param name="enquiryRequest">询价单model</param>
        /// <param name="itemAndItemQty">询价单明细model</param>
        /// <returns>true：成功， false：失败</returns>
        public bool SaveAndApproveEnquiryRequest(EnquiryRequest enquiryRequest, List<SheetDetail> itemAndItemQty, List<RetailPayEntity> listPay = null, ZFBRetailEntryEntity evtatixInfo = null)
        {
            try
            {
                    // listPay and evtatixInfo default to null and are forwarded as given, so
                    // BaseInfoServ must accept nulls for them.
                    return BaseInfoServ.SaveAndApproveEnquiryRequest(enquiryRequest, itemAndItemQty, listPay, evtatixInfo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 询价单-保存，不做处理，直接返回成功
        /// </summary>
        /// <param name="isAdd"></param>
        /// <param name="enquiryRequest"></param>
        /// <param name="sheetDetailList"></param>
        /// <param name="listPay"></param>
        /// <param name="evtatixInfo"></param>
        /// <returns></returns>
        public bool SaveEnquiryRequest(bool isAdd, EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, List<RetailPayEntity> listPay = null, ZFBRetailEntryEntity evtatixInfo = null)
        {
            // This method has no side effects, whatever arguments arrive. The actual save goes
            // through SaveAndApproveEnquiryRequest.
            return true;
        }
        /// <summary>
        /// 询价单-审核，不做处理，直接返回成功
        /// </summary>
        /// <param name="enquiryRequest"></param>
        /// <param name="sheetDetailList"></param>
        /// <param name="listPay"></param>
        /// <returns></returns>
        public bool ApproveEnquiryRequest(EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, List<RetailPayEntity> listPay = null)
        {
            // Returns true without reading any argument or touching any data.
            return true;
        }
        #endregion

        #region 盘点/询价处理 检查单据是否有效
        /// <summary>
        /// Asks BaseInfoServ whether a stock-taking or enquiry batch id is still valid and returns
        /// its bool. Any exception is rethrown without logging.
        /// </summary>
        public bool IsEffectiveBatch(string batchId)
        {
            try
            {
                    return BaseInfoServ.IsEffectiveBatch(batchId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion


        #region 单据存档

        /// <summary>
        /// 单据存档查询
        /// </summary>
        /// <param name="searchParam">查询条件集合</param>
        /// <returns>DataTable</returns>
        public DataTable GetVoucherListByParam(Dictionary<string, string> searchParam)
        {
            try
            {
                    // All archive filters travel in one dictionary, so adding a new filter needs
                    // matching handling in BaseInfoServ.
                    return BaseInfoServ.GetVoucherListByParam(searchParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region 检查是否已经过去b2b传销曾经传输过的询价单
        /// <summary>
        /// 检查是否已经收货dc传销曾经传输过的询价单
        /// </summary>
        /// <param name="searchParam">查询条件集合</param>
        /// <returns>true:存在询价单； false：不存在询价单</returns>
        public bool GetEnquiryRequestRecord(Dictionary<string, string> searchParam)
        {
            try
            {
                    // True means a matching enquiry record exists, as decided by BaseInfoServ from
                    // the search dictionary.
                    return BaseInfoServ.GetEnquiryRequestRecord(searchParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region 判断条码是否为总部要码
        /// <param name="searchParam">查询条件集合</param>
        /// <returns>true：总部要码，false：返回结果为空，表示要码；或者表示上游并未进行要码</returns>
        public bool CheckBranchItemIdByZC(Dictionary<string, string> searchParam)
        {
            try
            {
                    // The bool comes straight from BaseInfoServ.CheckBranchItemIdByZC. Failures
                    // are rethrown without logging.
                    return BaseInfoServ.CheckBranchItemIdByZC(searchParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #endregion
        #endregion

    }
}
