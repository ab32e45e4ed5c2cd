/*
 * Serves shop data to clients through a service contract, mostly by reading base-data tables and
 * turning their rows into entity lists. Most list methods follow one path: pass flowId to a
 * BaseInfoDal query that also fills maxFlowId, map the first DataTable of the returned DataSet
 * with XmlSendResult.ToEntityList, and return the list; any failure is logged through LogHelper
 * and then rethrown. A few single-value methods forward straight to ShopDataDal or SysDataDal
 * without that try/catch wrapper. The member-class and package queries go further and attach child
 * rows to each parent entity before returning. This part of the class declares no fields, so its
 * methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MireLio.Contract.IShopService;
using BaseInfoDal = MireLio.BLL.Shop.BaseInfoServ;
using LogConfig;
using MireLio.Realize.ErrorHandler;
using ElleRio;
using ElleRio.BaseInfo;
using System.ServiceModel.Activation;
using MireLio.Common;
using TellaVan.Model;
using ShopDataDal = MireLio.BLL.Shop.ShopSheetServ;
using ElleRio.Sheet;
using Newtonsoft.Json;
using Quanerel.Core;
using MireLio.BLL;
using SysDataDal = MireLio.BLL.Sys.SysSoftWareAuthServ;
using ElleRio.Sys;
namespace MireLio.Realize.ShopService
{
    /// <summary>
    /// 表态
    /// 后续会经常增删类，类名修改不要改动接口的相应返回类名 否则会发生莫名其妙的bug
    /// 每次修改增删类名后重新生成网站
    /// </summary>
    [ExceptionBehaviour(typeof(ExceptionHandler))]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public partial class ShopWCFService : IShopWCFService
    {

        /// <summary>
        /// 获取分店参数列表
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<AssistantEntity> GetAssistantEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<AssistantEntity> result = new List<AssistantEntity>();
            try
            {
                // flowId goes in and maxFlowId comes back from this one BaseInfoDal call, and this
                // method changes neither. branchId is passed on as a third argument.
                DataSet ds = BaseInfoDal.GetAssistant(flowId, out maxFlowId, branchId);
                // Only the first table of the DataSet is mapped. A null DataSet, or one with no
                // tables, throws at this line and ends up in the catch below.
                result = XmlSendResult.ToEntityList<AssistantEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                // The exception is logged first and then rethrown, so the service caller still
                // sees the failure and never gets a partial list.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 授权客户号
        /// </summary>
        /// <returns></returns>
        public string GetCustId()
        {
            // The authorization row is looked up by the fixed key "CustId". If no row is found,
            // the method returns null instead of throwing.
            SysSoftWareAuth entity = SysDataDal.GetSysSoftWareAuth("CustId");
            if (entity == null) return null;
            // The stored Value is turned into a string with BaseUtil.VarToStr and then decrypted
            // with that row's own EncryKey and EncryIndex. Unlike the list methods, nothing here
            // catches or logs, so a failed lookup or decryption goes straight to the caller.
            string result = DecryUtil.DecryString(BaseUtil.VarToStr( entity.Value), entity.EncryKey, entity.EncryIndex);
            return result;
        }

        /// <summary>
        /// 用于本机或其他机器更改流水程序编码后，本机的销售单编码要继续增加，需要先将数据库的销售单编码更新为最新
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string GetSheetIdService(string Key)
        {
            // Passes Key through unchanged and returns whatever string ShopDataDal gives back,
            // null included. There is no try/catch, so exceptions reach the caller without being
            // logged at this level.
            return ShopDataDal.GetSheetIdServ(Key);
        }

        /// <summary>
        /// 获取sql版本号
        /// </summary>
        /// <returns></returns>
        public string GetSqlVersionService()
        {
            // Forwards the same way as GetSheetIdService, but takes no input at all.
            return ShopDataDal.GetSqlVersionService();
        }

        /// <summary>
        /// 获取小票会员小票价格
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetVipPrintService(string key)
        {
            // Passes key to ShopDataDal.GetVipPrintServ. As with the other single-value methods, a
            // failure propagates without being logged here.
            return ShopDataDal.GetVipPrintServ(key);
        }


        /// <summary>
        /// 获取BranchEntity（分店表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<BranchEntity> GetBranchEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            BranchEntity _BranchEntity = new BranchEntity();
            List<BranchEntity> result = new List<BranchEntity>();
            try
            {
                // The branch query gets only flowId. So, as far as this method is concerned, the
                // rows depend on flowId alone, and maxFlowId is filled by the same call.
                DataSet ds = BaseInfoDal.GetBranch(flowId, out maxFlowId);
                // The mapping step is shared with every list method in this class: the first table
                // becomes the returned list, and any other tables in the DataSet are ignored.
                result = XmlSendResult.ToEntityList<BranchEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                // A failure in the query or the mapping is logged and rethrown. The out value is
                // never seen by a caller in that case, because no normal return happens.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取CurrencyEntity（币种表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<CurrencyEntity> GetCurrencyEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<CurrencyEntity> result = new List<CurrencyEntity>();
            try
            {
                // C# requires maxFlowId to be set before any normal return. The out argument to
                // GetCurrency does that, so if a change ever skips this call on some path,
                // maxFlowId must be assigned there explicitly.
                DataSet ds = BaseInfoDal.GetCurrency(flowId, out maxFlowId);
                // Currency rows are mapped as they come. No filtering or ordering is added at this
                // layer, so the list keeps the table's row order.
                result = XmlSendResult.ToEntityList<CurrencyEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取DictTableEntity（字典表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<DictTableEntity> GetDictTableEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<DictTableEntity> result = new List<DictTableEntity>();
            try
            {
                // The dictionary query also takes flowId only. Its result passes through the same
                // single-table mapping.
                DataSet ds = BaseInfoDal.GetDictTable(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<DictTableEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                // Same logging and rethrow as the other list methods, so every failure path of a
                // flowId-based read looks alike to callers.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取ItemEntity（商品表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemEntity> GetItemEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemEntity> result = new List<ItemEntity>();
            try
            {
                // branchId goes to GetItem together with flowId. It is one of five queries in this
                // file that receive the branch (assistant, item, item-branch, barcode-unit-branch,
                // operator).
                DataSet ds = BaseInfoDal.GetItem(flowId, out maxFlowId, branchId);
                // Every row in the first table becomes one ItemEntity, in table order.
                result = XmlSendResult.ToEntityList<ItemEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取VipGradientIntegralEntity（积分表）所有的实体
        /// </summary>
        /// <returns></returns>
        public List<VipGradientIntegralEntity> GetVipGradientIntegralList()
        {
            try
            {
                // This read has no flowId and no maxFlowId. The result of
                // GetVipGradientIntegralList goes directly into ToEntityList without a DataSet
                // step, and the mapped list is returned at once.
                return XmlSendResult.ToEntityList<VipGradientIntegralEntity>(BaseInfoDal.GetVipGradientIntegralList());
            }
            catch (Exception ex)
            {
                // Same logging and rethrow. A single failing step here aborts the whole list.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取ItemBranchEntity（分店库存表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemBranchEntity> GetItemBranchEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemBranchEntity> result = new List<ItemBranchEntity>();
            try
            {
                // Stock rows are requested with both flowId and branchId, so the branch argument
                // travels all the way into the business layer.
                DataSet ds = BaseInfoDal.GetItemBranch(flowId, out maxFlowId, branchId);
                result = XmlSendResult.ToEntityList<ItemBranchEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取ItemBarcodeEntity（条码表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemBarcodeEntity> GetItemBarcodeEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemBarcodeEntity> result = new List<ItemBarcodeEntity>();
            try
            {
                // The barcode query gets flowId only, and maxFlowId comes back from the same call.
                DataSet ds = BaseInfoDal.GetItemBarcode(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<ItemBarcodeEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取ItemBarcodeUnitEntity（条码单位表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemBarcodeUnitEntity> GetItemBarcodeUnitEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemBarcodeUnitEntity> result = new List<ItemBarcodeUnitEntity>();
            try
            {
                // The barcode-unit query follows the same flowId-only pattern as the barcode query
                // above.
                DataSet ds = BaseInfoDal.GetItemBarcodeUnit(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<ItemBarcodeUnitEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取ItemBarcodeUnitBranchEntity（条码分店单位价格表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemBarcodeUnitBranchEntity> GetItemBarcodeUnitBranchEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemBarcodeUnitBranchEntity> result = new List<ItemBarcodeUnitBranchEntity>();
            try
            {
                // Branch unit prices need branchId, so the query receives it along with flowId.
                DataSet ds = BaseInfoDal.GetItemBarcodeUnitBranch(flowId, out maxFlowId, branchId);
                // The mapped list is returned as it is; no per-row work is done after mapping.
                result = XmlSendResult.ToEntityList<ItemBarcodeUnitBranchEntity>(ds.Tables[0]);

                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
        /// <summary>
        /// 获取ItemSupEntity（商品供应商表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemSupEntity> GetItemSupEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemSupEntity> result = new List<ItemSupEntity>();
            try
            {
                // The item-supplier query gets flowId only.
                DataSet ds = BaseInfoDal.GetItemSup(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<ItemSupEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取CustomerEntity（客户表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<CustomerEntity> GetCustomerEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<CustomerEntity> result = new List<CustomerEntity>();
            try
            {
                // The customer query gets flowId only. Its rows are mapped after the query
                // returns.
                DataSet ds = BaseInfoDal.GetCustomer(flowId, out maxFlowId);

                result = XmlSendResult.ToEntityList<CustomerEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取SupplierEntity（供应商表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<SupplierEntity> GetSupplierEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<SupplierEntity> result = new List<SupplierEntity>();
            try
            {
                // The supplier query follows the same flowId-only, first-table pattern.
                DataSet ds = BaseInfoDal.GetSupplier(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<SupplierEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取ItemBrandEntity（商品品牌表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemBrandEntity> GetItemBrandEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemBrandEntity> result = new List<ItemBrandEntity>();
            try
            {
                // The brand query gets flowId only. Its result is mapped at the line below.
                DataSet ds = BaseInfoDal.GetItemBrand(flowId, out maxFlowId);


                result = XmlSendResult.ToEntityList<ItemBrandEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取ItemClsEntity（商品类别表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemClsEntity> GetItemClsEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemClsEntity> result = new List<ItemClsEntity>();
            try
            {
                // The category query gets flowId only.
                DataSet ds = BaseInfoDal.GetItemCls(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<ItemClsEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }


        }
        /// <summary>
        /// 获取ItemPicEntity（商品图表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<ItemPicEntity> GetItemPicEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<ItemPicEntity> result = new List<ItemPicEntity>();
            try
            {

                // The picture query gets flowId only, so picture rows pass through the same
                // single-table mapping as all the others.
                DataSet ds = BaseInfoDal.GetItemPic(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<ItemPicEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取OperatorEntity（操作员表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<OperatorEntity> GetOperatorEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<OperatorEntity> result = new List<OperatorEntity>();
            try
            {
                // The operator query receives branchId along with flowId.
                DataSet ds = BaseInfoDal.GetOperator(flowId, out maxFlowId, branchId);
                result = XmlSendResult.ToEntityList<OperatorEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取PaymentEntity（收款方式表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<PaymentEntity> GetPaymentEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<PaymentEntity> result = new List<PaymentEntity>();
            try
            {
                // The payment-method query gets flowId only.
                DataSet ds = BaseInfoDal.GetPayment(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<PaymentEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取SysSettingEntity（系统设置表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<SysSettingEntity> GetSysSettingEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<SysSettingEntity> result = new List<SysSettingEntity>();
            try
            {
                // The system-setting query gets flowId only, and each row is mapped to one
                // SysSettingEntity.
                DataSet ds = BaseInfoDal.GetSysSetting(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<SysSettingEntity>(ds.Tables[0]);


                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取UnitEntity（单位表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<UnitEntity> GetUnitEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<UnitEntity> result = new List<UnitEntity>();
            try
            {
                // The unit query gets flowId only.
                DataSet ds = BaseInfoDal.GetUnit(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<UnitEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取VipEntity（会员表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<VipEntity> GetVipEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<VipEntity> result = new List<VipEntity>();
            try
            {
                // The member query gets flowId only. maxFlowId is set by this call.
                DataSet ds = BaseInfoDal.GetVip(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<VipEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取VipPhotoEntity（会员照片表）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<VipPhotoEntity> GetVipPhotoEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<VipPhotoEntity> result = new List<VipPhotoEntity>();
            try
            {
                // The member-photo query gets flowId only. It is mapped the same way as the member
                // list.
                DataSet ds = BaseInfoDal.GetVipPhoto(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<VipPhotoEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取VipClsEntity（会员类型）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<VipClsEntity> GetVipClsEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<VipClsEntity> result = new List<VipClsEntity>();
            try
            {
                // The member classes are read and mapped first. The loop below then works on those
                // mapped entities, so this order cannot be reversed.
                DataSet ds = BaseInfoDal.GetVipCls(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<VipClsEntity>(ds.Tables[0]);
                // This makes one extra discount query per class. For example, three classes mean
                // four database reads in all: one for the classes and one for each class.
                foreach (VipClsEntity item in result)
                {
                    // Each class's discounts are fetched by its VipClsId. If any one discount
                    // DataSet lacks a first table, the exception aborts the whole method and no
                    // classes are returned.
                    DataSet vipDis = BaseInfoDal.GetVipClsDiscountEntity(item.VipClsId);
                    List<VipClsDiscountEntity> listVipDis = new List<VipClsDiscountEntity>();
                    listVipDis = XmlSendResult.ToEntityList<VipClsDiscountEntity>(vipDis.Tables[0]);
                    // The mapped discount list replaces whatever VipClsDiscountList held. A class
                    // with no discount rows gets the result of mapping an empty table.
                    item.VipClsDiscountList = listVipDis;
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

        }
        /// <summary>
        /// 获取GiftTicketClsEntity（礼券类型）所有的实体
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<GiftTicketClsEntity> GetGiftTicketClsEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<GiftTicketClsEntity> result = new List<GiftTicketClsEntity>();
            try
            {
                // The gift-ticket-class query gets flowId only. This is the last of the plain
                // single-table reads in this file.
                DataSet ds = BaseInfoDal.GetGiftTicketCls(flowId, out maxFlowId);
                result = XmlSendResult.ToEntityList<GiftTicketClsEntity>(ds.Tables[0]);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }


        /// <summary>
        /// 获取生效的搭配套餐
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<RecommendPackageEntity> GetEffectRecommendPackage(string branchId)
        {
            List<RecommendPackageEntity> result = new List<RecommendPackageEntity>();
            List<RecommendPackageEntryEntity> resultItemEntry = new List<RecommendPackageEntryEntity>();
            try
            {
                // Packages come from ShopDataDal rather than BaseInfoDal. The query takes only
                // branchId, with no flowId.
                DataSet ds = ShopDataDal.GetEffectRecommendPackage(branchId);
                // A null DataSet skips all mapping, so the method returns the empty list created
                // above instead of throwing.
                if (ds != null && ds.Tables != null)
                {
                    // The first table holds the package headers. Each row becomes one
                    // RecommendPackageEntity.
                    result = ds.Tables[0].ToEntityList<RecommendPackageEntity>();
                    // Detail rows are read only when a second table exists. With a single table,
                    // each package's Details is left as it is.
                    if (ds.Tables.Count >= 2)
                    {
                        resultItemEntry = ds.Tables[1].ToEntityList<RecommendPackageEntryEntity>();
                        // Each package collects every entry whose SheetId matches its Id, compared
                        // as BaseUtil.VarToStr strings. For example, entries with SheetId A, A, B
                        // split into two details for package A and one for package B. A package
                        // with no matching entry gets an empty list from FindAll, and entries
                        // matching no package are dropped.
                        result.ForEach(entity => entity.Details = resultItemEntry.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                    }
                }
                // The packages are returned with their details attached. Every package scans the
                // full entry list, so the work grows with packages times entries.
                return result;
            }
            catch (Exception ex)
            {
                // Any failure while querying or pairing is logged and rethrown, so partially
                // filled packages never reach the caller.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取搭配套餐（实体）
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<RecommendPackageEntity> GetRecommendPackageEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<RecommendPackageEntity> result = new List<RecommendPackageEntity>();
            List<RecommendPackageEntryEntity> resultItemEntry = new List<RecommendPackageEntryEntity>();
            try
            {
                // This differs from GetEffectRecommendPackage because it also passes flowId and
                // gets maxFlowId back, together with branchId.
                DataSet ds = ShopDataDal.GetRecommendPackage(flowId, out maxFlowId, branchId);
                if (ds != null && ds.Tables != null)
                {
                    result = ds.Tables[0].ToEntityList<RecommendPackageEntity>();
                    // As in the effective-package read, details are attached only when a second
                    // table is present.
                    if(ds.Tables.Count>=2)
                    {
                        resultItemEntry = ds.Tables[1].ToEntityList<RecommendPackageEntryEntity>();
                        // The header-to-entry pairing uses the same string-form comparison of Id
                        // and SheetId, so a change to one of the two methods should be mirrored in
                        // the other.
                        result.ForEach(entity => entity.Details = resultItemEntry.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                    }
                }

                // If the DataSet was null, this returns the empty list, and maxFlowId still holds
                // whatever the query call set.
                return result;
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown here as well. This keeps the package reads
                // consistent with the base-data list methods.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }


        }




    }
}
