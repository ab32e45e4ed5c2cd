/*
 * Reads shop documents and small-shop lookup data from the ShopSheetServ and BaseInfoServ business
 * layers and reshapes them into entities for the service's callers. Document readers fetch a
 * DataSet whose first table holds headers and whose later tables hold entry rows (and, for JMD
 * retail, payment rows). They map each table with XmlSendResult.ToEntityList and then attach the
 * child rows to each header by comparing sheet keys as strings. Member, customer, branch and POS
 * lookups return either the first mapped row, a list, or a raw DataTable. Most methods log
 * failures through LogHelper.SetErrorLogAsync and rethrow; the stock and shelf pass-throughs have
 * no handler, and GetPosIdByBranchIdAndMac logs without rethrowing.
 */
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using MireLio.Contract.IShopService;
using MireLio.Realize.ErrorHandler;
using LogConfig;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Activation;
using MireLio.Common;
using Newtonsoft.Json.Linq;

namespace MireLio.Realize.ShopService
{   
    public partial class ShopWCFService : IShopWCFService
    {
        #region 获取要传到电商的数据
        /// <summary>
        /// Builds enquiry headers with their entry lines. Data is mapped only when the DataSet has
        /// more than two tables and both table 0 (headers) and table 1 (entries) have rows;
        /// otherwise the empty list created here is returned. Only the first two tables are read.
        /// </summary>
        public List<EnquiryRequestEntity> GetEnquiryRequestEntity()
        {
            List<EnquiryRequestEntity> modelList = new List<EnquiryRequestEntity>();
            List<EnquiryRequestEntryEntity> subModelList = new List<EnquiryRequestEntryEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetEnquiryRequest();
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];

                    modelList = XmlSendResult.ToEntityList<EnquiryRequestEntity>(dt1);
                    subModelList = XmlSendResult.ToEntityList<EnquiryRequestEntryEntity>(dt2);
                    foreach (var entity in modelList)
                    {
                        // Each header receives every entry whose SheetId equals its SheetID after
                        // both pass through the same VarToStr conversion, so keys held as
                        // different types still compare as strings. With headers A and B and
                        // entries (A,1), (A,2), (B,3), A gets two details and B gets one. FindAll
                        // returns a new list, so a header with no matching entries gets an empty
                        // Details list. Every header scans the whole entry list.
                        entity.Details = subModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));

                    }


                }
            }
            catch (Exception ex)
            {
                // The error is logged before the rethrow, so callers still see the failure and
                // never receive a partly built list.
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }

        /// <summary>
        /// Returns a new empty list on every call; no data source is read, and nothing is added to
        /// the list.
        /// </summary>
        public List<RetailEntity> GetRetailEntity()
        {
            List<RetailEntity> modelList = new List<RetailEntity>();
            List<RetailEntryEntity> subModelList = new List<RetailEntryEntity>();
            List<RetailPayEntity> subpayModelList = new List<RetailPayEntity>();
            return modelList;
        }

        /// <summary>
        /// Builds JMD retail headers with entry lines and payment lines. This reader requires
        /// exactly three tables, and rows in the first two. The payment table may be empty, and
        /// then every header gets an empty RetailPayDetails list.
        /// </summary>
        public List<JMDRetailEntity> GetJMDRetailEntity()
        {
            List<JMDRetailEntity> modelList = new List<JMDRetailEntity>();
            List<JMDRetailEntryEntity> subModelList = new List<JMDRetailEntryEntity>();
            List<JMDRetailPayEntity> subpayModelList = new List<JMDRetailPayEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetJMDRetail();
                if (ds != null && ds.Tables != null && ds.Tables.Count == 3 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];
                    DataTable dt3 = ds.Tables[2];

                    modelList = XmlSendResult.ToEntityList<JMDRetailEntity>(dt1);
                    subModelList = XmlSendResult.ToEntityList<JMDRetailEntryEntity>(dt2);
                    subpayModelList = XmlSendResult.ToEntityList<JMDRetailPayEntity>(dt3);
                    foreach (var entity in modelList)
                    {
                        // Children here are matched on the header's Id rather than SheetID, unlike
                        // the other document readers. Entries and payments use the same key, so
                        // both lists of one header describe the same sheet.
                        entity.Details = subModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                        entity.RetailPayDetails = subpayModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }

        /// <summary>
        /// Stock adjustment documents, following the same rule as the enquiry reader: more than two
        /// tables are required, and rows are needed in the first two. For example, a DataSet with
        /// only two populated tables fails the Count &gt; 2 test and yields an empty list.
        /// </summary>
        public List<StockAdjustEntity> GetStockAdjustEntity()
        {
            List<StockAdjustEntity> modelList = new List<StockAdjustEntity>();
            List<StockAdjustEntryEntity> subModelList = new List<StockAdjustEntryEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetStockAdjust();
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];

                    modelList = XmlSendResult.ToEntityList<StockAdjustEntity>(dt1);
                    subModelList = XmlSendResult.ToEntityList<StockAdjustEntryEntity>(dt2);
                    foreach (var entity in modelList)
                    {
                        // Details are joined on SheetID versus SheetId through VarToStr, as in the
                        // enquiry reader.
                        entity.Details = subModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }

        /// <summary>
        /// Stocktaking documents, read from ShopSheetServ.GetStocktaking with the same table-count
        /// and row checks and the same header-to-entry join.
        /// </summary>
        public List<StocktakingEntity> GetStocktakingEntity()
        {
            List<StocktakingEntity> modelList = new List<StocktakingEntity>();
            List<StocktakingEntryEntity> subModelList = new List<StocktakingEntryEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetStocktaking();
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];

                    modelList = XmlSendResult.ToEntityList<StocktakingEntity>(dt1);
                    subModelList = XmlSendResult.ToEntityList<StocktakingEntryEntity>(dt2);
                    foreach (var entity in modelList)
                    {
                        entity.Details = subModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }

        /// <summary>
        /// Transfer-in documents. If the header table has rows but the entry table is empty, the
        /// whole result is an empty list, not headers without details.
        /// </summary>
        public List<TransferInEntity> GetTransferInEntity()
        {
            List<TransferInEntity> modelList = new List<TransferInEntity>();
            List<TransferInEntryEntity> subModelList = new List<TransferInEntryEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetTransferIn();
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];

                    modelList = XmlSendResult.ToEntityList<TransferInEntity>(dt1);
                    subModelList = XmlSendResult.ToEntityList<TransferInEntryEntity>(dt2);
                    foreach (var entity in modelList)
                    {
                        entity.Details = subModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }

        /// <summary>
        /// Transfer-out documents, mapped and joined exactly like transfer-in but from
        /// ShopSheetServ.GetTransferOut.
        /// </summary>
        public List<TransferOutEntity> GetTransferOutEntity()
        {
            List<TransferOutEntity> modelList = new List<TransferOutEntity>();
            List<TransferOutEntryEntity> subModelList = new List<TransferOutEntryEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetTransferOut();
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];

                    modelList = XmlSendResult.ToEntityList<TransferOutEntity>(dt1);
                    subModelList = XmlSendResult.ToEntityList<TransferOutEntryEntity>(dt2);
                    foreach (var entity in modelList)
                    {
                        entity.Details = subModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }

        /// <summary>
        /// Store payment documents. Headers come from table 0, entries from table 1, and they are
        /// joined by sheet key.
        /// </summary>
        public List<StorePayEntity> GetStorePayEntity()
        {
            List<StorePayEntity> modelList = new List<StorePayEntity>();
            List<StorePayEntryEntity> subModelList = new List<StorePayEntryEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetStorePay();
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];

                    modelList = XmlSendResult.ToEntityList<StorePayEntity>(dt1);
                    subModelList = XmlSendResult.ToEntityList<StorePayEntryEntity>(dt2);
                    foreach (var entity in modelList)
                    {
                        entity.Details = subModelList.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(entity.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }


        /// <summary>
        /// Direct pass-through with no handler, so any exception reaches the caller without being
        /// logged here.
        /// </summary>
        public String GetBranchItemShelfName(String ItemId, String BranchId)
        {
            return BaseInfoServ.GetBranchItemShelfName(ItemId, BranchId);
        }


        /// <summary>
        /// Returns the business layer's stock figure for the item at the branch unchanged, and also
        /// has no handler.
        /// </summary>
        public double GetBranchStockNum(String ItemId, String BranchId)
        {
            return BaseInfoServ.GetBranchStockNum(ItemId, BranchId);
        }


        /// <summary>
        /// DeliveryQty is passed by ref straight through, so any value the business layer writes to
        /// it reaches the caller. The return value is the stock figure from the same call.
        /// </summary>
        public double GetPosBranchAndDeliveryStock(String ItemId, String BranchId, ref double DeliveryQty)
        {
            return BaseInfoServ.GetPosBranchAndDeliveryStock(ItemId, BranchId, ref DeliveryQty);
        }


        /// <summary>
        /// Calls GetBranchStockNum, so for the same item and branch it returns exactly what
        /// GetBranchStockNum returns.
        /// </summary>
        public double GetDoubleScreenFile(String ItemId, String BranchId)
        {
            return BaseInfoServ.GetBranchStockNum(ItemId, BranchId);
        }

        #endregion

        #region 重传BILL使用的方法
        /// <summary>
        /// Hands the sheet id and table name to the business layer for that sheet's row; failures
        /// are logged and rethrown.
        /// </summary>
        public void ResetTransFlag(String sheetId, String tableName)
        {
            try
            {
                ShopSheetServ.ResetTransFlag(sheetId, tableName);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern as ResetTransFlag, with the extra key forwarded as the third argument.
        /// </summary>
        public void ResetTransDate(String sheetId, String tableName, String key)
        {
            try
            {
                ShopSheetServ.ResetTransDate(sheetId, tableName, key);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
        }


        /// <summary>
        /// Lists sheets of the given type and operation date. Only table 0 is mapped, and a first
        /// table without rows leaves the returned list empty.
        /// </summary>
        public List<SheetEntity> GetSheetEntity(String sheetType, String operDate)
        {
            List<SheetEntity> modelList = new List<SheetEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetSheet(sheetType, operDate);
                if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
                {
                    modelList = XmlSendResult.ToEntityList<SheetEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }
        #endregion

        #region 小店业务使用的方法
        /// <summary>
        /// 小程序平板等使用的方法
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public VipMEntity GetVipBaseInfo(string VipId)
        {
            // Only the first mapped row is returned. When no row is found, a new default
            // VipMEntity comes back instead of null, so callers must detect "not found" from its
            // field values.
            List<VipMEntity> modelList = new List<VipMEntity>();

            try
            {
                DataSet ds = BaseInfoServ.GetVipBaseInfo(VipId);
                if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
                {
                    modelList = XmlSendResult.ToEntityList<VipMEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            if (modelList.Count > 0)
            {
                return modelList[0];
            }
            else
            {
                return new VipMEntity();
            }


        }
        /// <summary>
        /// Customer lookup by mobile number, using the same first-row-or-default rule: no match
        /// yields a new empty RetailCustomerEntity.
        /// </summary>
        public RetailCustomerEntity GetCusInfoByMobile(string Mobile)
        {
            List<RetailCustomerEntity> modelList = new List<RetailCustomerEntity>();

            try
            {
                DataSet ds = BaseInfoServ.GetCusInfoByMobile(Mobile);
                if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
                {
                    modelList = XmlSendResult.ToEntityList<RetailCustomerEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);

                throw ex;
            }
            if (modelList.Count > 0)
            {
                return modelList[0];
            }
            else
            {
                return new RetailCustomerEntity();
            }
        }

        /// <summary>
        /// flowId is handed to ShopSheetServ.GetRetail. maxFlowId is filled by that call and
        /// returned to the caller, who can pass it back as the next flowId if the data layer uses
        /// it as a cursor. The language accepts the out parameter because that call is the only
        /// path to a normal return; if it throws, the catch rethrows.
        /// </summary>
        public List<RetailSynEntity> GetRetailSynEntity(int flowId,out int maxFlowId)
        {
            List<RetailSynEntity> modelList = new List<RetailSynEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetRetail(flowId,out maxFlowId);
                // There is no row check here, so table 0 is mapped even when it is empty. Whatever
                // ToEntityList gives for an empty table is returned.
                if (ds != null && ds.Tables != null)
                {
                    modelList = XmlSendResult.ToEntityList<RetailSynEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }
        /// <summary>
        /// Only branchId reaches the query, through the single-argument GetRetail overload; rndSeed
        /// and key are not passed on. The result is mapped from table 0 like GetRetailSynEntity,
        /// but no flow id is returned.
        /// </summary>
        public List<RetailSynEntity> GetRetailSynEntityFromBranch(string rndSeed, string branchId, string key)
        {
            List<RetailSynEntity> modelList = new List<RetailSynEntity>();
            try
            {
                DataSet ds = ShopSheetServ.GetRetail(branchId);
                if (ds != null && ds.Tables != null)
                {
                    modelList = XmlSendResult.ToEntityList<RetailSynEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }

        /// <summary>
        /// Branch list for the given storage id, branch id and name, all forwarded to
        /// BaseInfoServ.GetBranchEntityByAround. The result is empty when table 0 has no rows.
        /// </summary>
        public List<BranchEntity> GetBranchEntityListByAround(string posStorageId, string BranchId, string BranchName)
        {
            List<BranchEntity> modelList = new List<BranchEntity>();
            try
            {
                DataSet ds = BaseInfoServ.GetBranchEntityByAround(posStorageId, BranchId, BranchName);
                if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
                {
                    modelList = XmlSendResult.ToEntityList<BranchEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }
        /// <summary>
        /// Returns the raw first table rather than entities. The result is null when the DataSet or
        /// its tables are missing or table 0 has no rows, so callers must check for null.
        /// GiftTicketType is "0" unless the caller supplies it.
        /// </summary>
        public DataTable GetGiftCertificateEntity(string GiftCardNo, string GiftTicketType = "0")
        {
            List<GiftCertificateEntity> modelList = new List<GiftCertificateEntity>();
            DataTable dt = null;
            try
            {
                DataSet ds = BaseInfoServ.GetGiftCertificateEntity(GiftCardNo, GiftTicketType);
                if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// mac保存pos
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="LoginIp"></param>
        /// <returns></returns>
        public string SearchPos(string BranchId, string LoginIp)
        {
            // PosId starts empty, but it is replaced by whatever BaseInfoServ.SearchPos returns,
            // because every failure is rethrown.
            String PosId = string.Empty;
            try
            {
                PosId = BaseInfoServ.SearchPos(BranchId, LoginIp);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return PosId;
        }

        /// <summary>
        /// Unlike its neighbours, the catch here does not rethrow. A failure is logged and the
        /// initial "" is returned, so callers cannot tell an error apart from "no terminal found".
        /// </summary>
        public string GetPosIdByBranchIdAndMac(string BranchId, string LoginIp)
        {
            string posid = "";
            try
            {
                posid  = BaseInfoServ.GetPosIdByBranchIdAndMac(BranchId, LoginIp);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
            }
            return posid;
        }

        /// <summary>
        /// Saves a POS terminal for a branch. POSId2 must be assigned on every normal return, which
        /// is why the guard branch sets it to "" before returning.
        /// </summary>
        public int SavePos(string BranchId, string POSId, string MachineName, string LoginIp, out string POSId2)
        {
            try
            {
                // Each of the four inputs is converted with VarToStr and compared to "". If any
                // comparison matches, 3 is returned without calling the business layer. For
                // example, a MachineName of "" returns 3 with POSId2 = "".
                if (Quanerel.Core.BaseUtil.VarToStr(BranchId) == "" || Quanerel.Core.BaseUtil.VarToStr(POSId) == "" || Quanerel.Core.BaseUtil.VarToStr(MachineName) == "" || Quanerel.Core.BaseUtil.VarToStr(LoginIp) == "")
                {
                    POSId2 = "";
                    return 3;
                }
                // The int result and POSId2 both come from BaseInfoServ.SavePos unchanged.
                return MireLio.BLL.Shop.BaseInfoServ.SavePos(BranchId, POSId, MachineName, LoginIp, out POSId2);

            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }

        }

        /// <summary>
        /// Member lookup by id. BaseInfoServ returns a DataTable here, not a DataSet, and the first
        /// mapped row or a new empty VipMEntity is returned.
        /// </summary>
        public VipMEntity GetVipInfoById(string VipId)
        {
            List<VipMEntity> modelList = new List<VipMEntity>();
            try
            {
                DataTable dt = BaseInfoServ.GetVipInfoById(VipId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    modelList = XmlSendResult.ToEntityList<VipMEntity>(dt);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            if (modelList.Count > 0)
            {
                return modelList[0];
            }
            else
            {
                return new VipMEntity();
            }
        }



        /// <summary>
        /// Same first-row-or-default lookup as GetVipInfoById, but against
        /// BaseInfoServ.GetVipInfoByIdInBak.
        /// </summary>
        public VipMEntity GetVipInfoByIdInBak(string VipId)
        {
            List<VipMEntity> modelList = new List<VipMEntity>();
            try
            {
                DataTable dt = BaseInfoServ.GetVipInfoByIdInBak(VipId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    modelList = XmlSendResult.ToEntityList<VipMEntity>(dt);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            if (modelList.Count > 0)
            {
                return modelList[0];
            }
            else
            {
                return new VipMEntity();
            }
        }


        /// <summary>
        /// The argument named VipId is passed to BaseInfoServ.GetVipInfoByMobile. All matching rows
        /// are returned as a list, which is empty when nothing matches.
        /// </summary>
        public List<VipMEntity> GetVipInfoByMobile(string VipId)
        {
            List<VipMEntity> modelList = new List<VipMEntity>();
            try
            {
                DataTable dt = BaseInfoServ.GetVipInfoByMobile(VipId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    modelList = XmlSendResult.ToEntityList<VipMEntity>(dt);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }


        /// <summary>
        /// 地址测试
        /// </summary>
        /// <returns></returns>
        public string Test()
        {
            // Touches no data layer, so a reply of "1" only shows that the service endpoint
            // answered.
            return "1";
        }

        #region 获取小店配置流水号
        /// <summary>
        /// 获取小店配置流水号SysSetting
        /// </summary>
        /// <param name="posId"></param>
        /// <returns></returns>
        public List<SysSettingEntity> GetPosFlow(string branchId, string posId, string key)
        {
            // The single SysSettingEntity from BaseInfoServ.GetPosFlow is wrapped in a one-element
            // list. Only branchId and posId are forwarded; key is not.
            List<SysSettingEntity> modelList = new List<SysSettingEntity>();
            try
            {
                SysSettingEntity entity = BaseInfoServ.GetPosFlow(branchId, posId);
                modelList.Add(entity);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex,0);
                throw ex;
            }
            return modelList;
        }
        #endregion
        #endregion
    }
}
