/*
 * Business layer for units of measure. It loads units through a stored procedure or the base
 * entity path, imports batches with generated ids, and checks ids and names. It also runs a
 * stored-procedure delete check and uses UnitDao to look up an item's units, barcodes and
 * conversion factors. Reader results become DataTables through OperatorBiz.ConvertTableFromReader
 * rather than DbUtil.
 */
using System;
using System.Collections.Generic;

using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;
using PelmeRa.Bll.SysManagement;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// Unit业务逻辑组件。
    /// </summary>
    public class UnitBiz : EntityBiz<UnitBiz, Unit>
    {     
        /// <summary>
        /// Loads through the GetUnit procedure rather than the entity session. key must not be null
        /// because it is trimmed. The first row of the result is returned, so the procedure must
        /// return at least one row.
        /// </summary>
        public override Unit Load(string key)
        {
            GetUnit myProc = new GetUnit();
            myProc.key = key.Trim();

            DataTable myTable = Session.GetProcDataTable(myProc);
            return Session.ListFromTable<Unit>(myTable)[0];
        }

        /// <summary>
        /// Uses the base entity load and skips the GetUnit procedure.
        /// </summary>
        public virtual Unit LoadNew(string key)
        {
            return base.Load(key);
        }

        #region 用于批量导入

        /// <summary>
        /// GetMaxId is queried again for each unit, after the previous unit's insert, rather than
        /// once for the whole batch. The returned number replaces the unit's own Id only when its
        /// decimal text is shorter than five characters: 42 gives "42", while 12345 leaves the
        /// supplied Id in place.
        /// </summary>
        [Transaction]
        public virtual void Insert2(List<Unit> obj)
        {
            foreach (Unit item in obj)
            {
                int maxid = this.GetMaxId();
                if (maxid.ToString().Length<5)
                {
                    item.Id = maxid.ToString();
                }
                Insert(item);
            }
        }

        #endregion

        public override void Insert(Unit obj)
        {
            base.Insert(obj);
        }

        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            Unit p = Session.SearchBy<Unit>(Unit.fld.Id.Name, id);
            return (p != null && BaseUtil.VarToStr(p.Id) != "");
        }

        /// <summary>
        /// Detects a name clash with a different unit: a match whose Id equals id, ignoring case,
        /// is the unit itself and is not counted.
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);

            Unit p = Session.SearchBy<Unit>(Unit.fld.Name.Name, name);

            return (p != null && BaseUtil.VarToStr(p.Id) != "" && BaseUtil.VarToStr(p.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// Unlike IsExistName, any unit with this name counts, including the caller's own record.
        /// </summary>
        public virtual bool ExistName(string name)
        {
            name = BaseUtil.VarToStr(name);

            Unit p = Session.SearchBy<Unit>(Unit.fld.Name.Name, name);

            return p != null ? true : false;
        }


        /// <summary>
        /// Runs CheckDelete with Type "Unit". A RetParm of -1 means item data still uses the unit,
        /// so msg is set and false is returned; otherwise it returns true with msg empty.
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;

            CheckDelete myProc = new CheckDelete();
            myProc.Type = "Unit";
            myProc.KeyValue = key;

            Session.ExecProc(myProc);

            if (myProc.RetParm == -1)
            {
                msg = "单位编码[" + key + "]已被商品信息使用，不能删除!";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <param name="strUnitName"></param>
        /// <returns></returns>
        public virtual DataTable GetUnitInfo(string strUnitName)
        {
            return OperatorBiz.ConvertTableFromReader(Get<UnitDao>().GetUnitInfo(strUnitName));
        }

        /// <summary>
        /// Insert2 uses this value to number imported units.
        /// </summary>
        public virtual int GetMaxId()
        {
            return Get<UnitDao>().GetMaxId();
        }

        /// <summary>
        /// 根据商品编码得到该商品的配送单位
        /// </summary>
        /// <param name="Itemid"></param>
        public virtual string GetDeliveryUnitByItemid(string Itemid)
        {
            return Get<UnitDao>().GetDeliveryUnitByItemid(Itemid);
        }

        public virtual string GetDeliveryOrItemBarcodeUnitByItemid(string Itemid)
        {
            return Get<UnitDao>().GetDeliveryOrItemBarcodeUnitByItemid(Itemid);
        }

        /// <summary>
        /// 获取商品配送单位转换系数
        /// </summary>
        /// <param name="Itemid">商品编号</param>
        /// <param name="DeliveryUnit">配送单位</param>
        /// <returns>商品配送单位转换系数</returns>
        public virtual double GetDeliveryUnitFactor(string Itemid, string DeliveryUnit)
        {
            return Get<UnitDao>().GetDeliveryUnitFactor(Itemid, DeliveryUnit);
        }
       
        public virtual string GetItemUnitByItemId(string itemId)
        {
            return Get<UnitDao>().GetItemUnitByItemId(itemId);
        }

        /// <summary>
        /// 获取商品进货单位转换系数
        /// </summary>
        /// <param name="itemid">商品编号</param>
        /// <param name="purchaseUnit">进货单位编号</param>
        /// <returns>商品进货单位转换系数</returns>
        public virtual double GetPurchaseUnitFactor(string itemid, string purchaseUnit)
        {
            return Get<UnitDao>().GetPurchaseUnitFactor(itemid, purchaseUnit);
        }

        /// <summary>
        /// 获取商品销售单位转换系数
        /// </summary>
        /// <param name="itemid">商品编号</param>
        /// <param name="salesUnit">销售单位编号</param>
        /// <returns>商品销售单位转换系数</returns>
        public virtual double GetSalesUnitFactor(string itemid, string salesUnit)
        {
            return Get<UnitDao>().GetSalesUnitFactor(itemid, salesUnit);
        }

        /// <summary>
        /// 根据商品编号及单位编号获取条码编码
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="UnitId"></param>
        /// <returns></returns>
        public virtual string GetBarcodeByUnitId(string ItemId, string UnitId)
        {
            return Get<UnitDao>().GetBarcodeByUnitId(ItemId, UnitId);
        }

        /// <summary>
        /// 根据商品编号获取条码所有单位
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual DataTable GetItemBarcodeUnitId(string ItemId)
        {
            return OperatorBiz.ConvertTableFromReader(Get<UnitDao>().GetItemBarcodeUnitId(ItemId));
        }
    }
}
