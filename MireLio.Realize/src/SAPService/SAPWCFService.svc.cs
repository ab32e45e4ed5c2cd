/*
 * Exposes a WCF service that hands SAP-side base data, deliveries, stock and documents to callers.
 * Most operations call a static business class (BaseInfoServ or SAPSheetServ) and map the returned
 * DataTables to entity lists with XmlSendResult. When Common.Common.isDebug is set, they also log
 * the serialized result. The base-data and delivery reads pass the caller's ldt_newdate to the
 * business layer and return whatever it assigns to ret_maxdate. Only the WMS stock query checks a
 * hash, using the WcfHashKey setting. Errors are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

using MireLio.Common;
using ElleRio.BaseInfo;
using MireLio.Contract.ISAPService;

using Quanerel.Core;
using LogConfig;
using MireLio.BLL.SAP;
using ElleRio.Sheet;
using MireLio.Contract;
using ElleRio.Stock;

namespace MireLio.Realize.SAPService
{
    /// <summary>
    /// Allowed lets the service be hosted whether or not ASP.NET compatibility mode is enabled.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class SAPWCFService : ISAPWCFService
    {
        /// <summary>
        /// Read from appSettings once per service instance. A missing setting leaves it null, and
        /// that null is what CipherHelper.ServiceDecrypt then receives.
        /// </summary>
        private string key = ConfigurationManager.AppSettings["WcfHashKey"];
        /// <summary>
        /// Controls only the debug message in UpdateDateOnError.
        /// </summary>
        private bool isOpen = false;

        #region 数据
        /// <summary>
        /// 查询商品品牌
        /// </summary>
        /// <param name="ldt_newdate"></param>
        /// <param name="ret_maxdate"></param>
        /// <returns></returns>
        public List<ItemBrandEntity> GetItemBrandEntityList(string ldt_newdate, out string ret_maxdate)
        {
            ItemBrandEntity entity = new ItemBrandEntity();
            List<ItemBrandEntity> entityList = new List<ItemBrandEntity>();/*准备返回给客户端的*/
            try
            {
                // The first table of the BaseInfoServ result is converted. ret_maxdate is assigned
                // by that call, before any mapping happens.
                entityList = XmlSendResult.ToEntityList<ItemBrandEntity>(BaseInfoServ.GetItemBrand(ldt_newdate, out ret_maxdate).Tables[0]);

                // The whole list is serialized to XML for the debug log, which adds a full extra
                // serialization to each call in debug mode.
                if (Common.Common.isDebug)
                {
                    string sendResXml = XmlSendResult.ToEntity<ItemBrandEntity>(entityList.ToArray());
                    LogHelper.SetDebugLogAsync("GetItemBrandEntityList"
                        + string.Format("{0}={1}", "返回值:", sendResXml));
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return entityList;
        }
        
        /// <summary>
        /// 查询商品分类
        /// </summary>
        /// <returns></returns>
        public List<ItemClsEntity> GetItemClsEntityList(string ldt_newdate, out string ret_maxdate)
        {
            ItemClsEntity entity = new ItemClsEntity();
            List<ItemClsEntity> entityList = new List<ItemClsEntity>();/*准备返回给客户端的*/
            try
            {
                // Same flow as the brand query, for item categories.
                entityList = XmlSendResult.ToEntityList<ItemClsEntity>(BaseInfoServ.GetItemCls(ldt_newdate, out ret_maxdate).Tables[0]);

                if (Common.Common.isDebug)
                {
                    string sendResXml = XmlSendResult.ToEntity<ItemClsEntity>(entityList.ToArray());
                    LogHelper.SetDebugLogAsync("GetItemClsEntityList"
                        + string.Format("{0}={1}", "返回值:", sendResXml));
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return entityList;
        }

        /// <summary>
        /// 查询商品
        /// </summary>
        /// <returns></returns>
        public List<ItemEntity> GetItemEntityList(string ldt_newdate, out string ret_maxdate)
        {
            ItemEntity entity = new ItemEntity();
            List<ItemEntity> entityList = new List<ItemEntity>();/*准备返回给客户端的*/
            try
            {
                // Same flow as the brand query, for items.
                entityList = XmlSendResult.ToEntityList<ItemEntity>(BaseInfoServ.GetItem(ldt_newdate, out ret_maxdate).Tables[0]);

                if (Common.Common.isDebug)
                {
                    string sendResXml = XmlSendResult.ToEntity<ItemEntity>(entityList.ToArray());
                    LogHelper.SetDebugLogAsync("GetItemEntityList"
                        + string.Format("{0}={1}", "返回值:", sendResXml));
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return entityList;
        }

        /// <summary>
        /// 查询商品单位
        /// </summary>
        /// <returns></returns>
        public List<UnitEntity> GetUnitEntityList(string ldt_newdate, out string ret_maxdate)
        {
            UnitEntity entity = new UnitEntity();
            List<UnitEntity> entityList = new List<UnitEntity>();/*准备返回给客户端的*/
            try
            {
                // Same flow as the brand query, for units.
                entityList = XmlSendResult.ToEntityList<UnitEntity>(BaseInfoServ.GetUnit(ldt_newdate, out ret_maxdate).Tables[0]);

                if (Common.Common.isDebug)
                {
                    string sendResXml = XmlSendResult.ToEntity<UnitEntity>(entityList.ToArray());
                    LogHelper.SetDebugLogAsync("GetUnitEntityList"
                        + string.Format("{0}={1}", "返回值:", sendResXml));
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return entityList;
        }

        /// <summary>
        /// 查询SAP单据
        /// </summary>
        /// <returns></returns>
        public List<DeliveryEntity> GetDeliveryEntityList(string ldt_newdate, out string ret_maxdate)
        {
            List<DeliveryEntity> deliveryList = new List<DeliveryEntity>();
            List<DeliveryEntryEntity> deliveryEntryList = new List<DeliveryEntryEntity>();
            try
            {
                // Headers and lines arrive as two tables. With any other count an empty list is
                // returned, while ret_maxdate still holds the value set by this call.
                DataSet ds = SAPSheetServ.GetDelivery(ldt_newdate, out ret_maxdate);
                if (ds != null && ds.Tables != null && ds.Tables.Count == 2)
                {
                    DataTable dt1 = ds.Tables[0];
                    DataTable dt2 = ds.Tables[1];

                    deliveryList = XmlSendResult.ToEntityList<DeliveryEntity>(dt1);
                    deliveryEntryList = XmlSendResult.ToEntityList<DeliveryEntryEntity>(dt2);

                    foreach (var item in deliveryList)
                    {
                        // Lines are attached to the header whose SAPDocEntry matches as a string.
                        // Lines with no matching header are not returned, and a header with no
                        // lines gets an empty Details list.
                        item.Details = deliveryEntryList.FindAll(p => BaseUtil.VarToStr(item.SAPDocEntry) == BaseUtil.VarToStr(p.SAPDocEntry));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return deliveryList;
        }

        /// <summary>
        /// 查询WMS库存
        /// </summary>
        /// <returns></returns>
        public List<HQStock> GetHQStockEntityList(string wareHouseId, string itemId, string hashCode)
        {
            List<HQStock> list = new List<HQStock>();
            // 在服务器端对传过来的要解密的参数进行解密验证，只有验证成功才予继续执行
            try
            {
                // The hash is checked against itemId only, using the configured key. If the check
                // fails, the method returns an empty list without logging or throwing, so a caller
                // sees the same result as for no stock.
                if (CipherHelper.ServiceDecrypt(hashCode, itemId, key))
                {
                    DataSet ds = SAPSheetServ.GetStockQty(wareHouseId, itemId);

                    // Exactly one table is expected; any other count returns an empty list.
                    if (ds != null && ds.Tables != null && ds.Tables.Count == 1)
                    {
                        DataTable dt = ds.Tables[0];

                        list = XmlSendResult.ToEntityList<HQStock>(dt);
                    }

                    if (Common.Common.isDebug)
                    {
                        string sendResXml = XmlSendResult.ToEntity<HQStock>(list.ToArray());
                        LogHelper.SetDebugLogAsync("GetHQStockEntityList" + "(获取可用数量)" + string.Format("{0}={1}", "返回值:", sendResXml));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// 推送失败时更新线下基础信息的时间
        /// </summary>
        /// <param name="TableName"></param>
        public void UpdateDateOnError(string TableName, string keys, ref string errorKeys)
        {
            try
            {
                // errorKeys is passed by reference, so the business layer can change the caller's
                // value.
                BaseInfoServ.UpdateDateOnError(TableName, keys, ref errorKeys);
            }
            catch (Exception ex)
            {
                // The message is logged only when isOpen is true, and unlike the other methods
                // this one writes no error log. The exception is rethrown either way.
                if (isOpen)
                {
                    LogHelper.SetDebugLogAsync("UpdateDateOnError(推送失败时更新线下基础信息的时间)" + ex.Message);
                }
                throw ex;
            }
        }
        #endregion

        #region 库存
        /// <summary>
        /// 获取库存信息的方法
        /// </summary>
        /// <returns>返回库存信息列表</returns>
        public List<StockEntity> GetSAPStockEntity()
        {
            List<StockEntity> list = new List<StockEntity>();

            try
            {
                DataSet ds = SAPSheetServ.GetStock();

                // Only the row count of the first table is checked; when it has no rows, an empty
                // list is returned.
                if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count>0)
                {
                    list = XmlSendResult.ToEntityList<StockEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }
        #endregion

        #region 单据

        /// <summary>
        /// 获取单据的方法
        /// </summary>
        /// <param name="sheetType">单据类型: select OrderPlanId,OrderPlanName from KM_OrderPlan where OrderPlanId in ('01','02','03','04','05','06','07','11')</param>
        /// <param name="operDate">业务日期</param>
        /// <returns>返回单据列表</returns>
        public List<SheetEntity> GetSheetEntity(string sheetType, string operDate)
        {
            List<SheetEntity> list = new List<SheetEntity>();

            try
            {
                // sheetType and operDate go to SAPSheetServ unchanged. If the first table has no
                // rows, an empty list is returned.
                DataSet ds = SAPSheetServ.GetSheet(sheetType, operDate);

                if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
                {
                    list = XmlSendResult.ToEntityList<SheetEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }

        #endregion
    }
}
