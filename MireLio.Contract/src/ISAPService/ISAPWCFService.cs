/*
 * Declares SOAP WCF operations that return lists of base-info, stock and sheet entities. Most list
 * calls send a string and receive a second string through an out parameter. SOAP carries out and
 * ref values in the response message next to the return value, so callers must read both.
 */
using System.ServiceModel;        
using ElleRio.BaseInfo;
using ElleRio.Stock;
using System.Collections.Generic;
using ElleRio.Sheet;

namespace MireLio.Contract.ISAPService
{
    [ServiceContract]
    public interface ISAPWCFService
    {
        /// <summary>
        /// The out value ret_maxdate is serialized into the reply, so the caller receives the list
        /// and the string together.
        /// </summary>
        [OperationContract]
        List<ItemBrandEntity> GetItemBrandEntityList(string ldt_newdate, out string ret_maxdate);
      
        [OperationContract]
        List<ItemClsEntity> GetItemClsEntityList(string ldt_newdate, out string ret_maxdate);

        [OperationContract]
        List<ItemEntity> GetItemEntityList(string ldt_newdate, out string ret_maxdate);


        [OperationContract]
        List<UnitEntity> GetUnitEntityList(string ldt_newdate, out string ret_maxdate);

        /// <summary>
        /// 获取SAP进货入库
        /// </summary>
        /// <param name="time"></param>
        /// <param name="outtime"></param>
        /// <returns></returns>
        [OperationContract]
        List<DeliveryEntity> GetDeliveryEntityList(string time, out string outtime);

        /// <summary>
        /// All three filter values are plain strings.
        /// </summary>
        [OperationContract]
        List<HQStock> GetHQStockEntityList(string wareHouseId,string itemId,string  hashCode);

        /// <summary>
        /// 更新SQL Server 时间
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="keys"></param>
        /// <param name="errorKeys"></param>
        [OperationContract]
        void UpdateDateOnError(string TableName, string keys, ref string errorKeys);

        /// <summary>
        /// Takes no arguments and returns the stock entity list.
        /// </summary>
        [OperationContract]
        List<StockEntity> GetSAPStockEntity();

        /// <summary>
        /// Both arguments are strings, so any date format in operDate is interpreted by the
        /// implementation.
        /// </summary>
        [OperationContract]
        List<SheetEntity> GetSheetEntity(string sheetType,string operDate);
    
    }
}
