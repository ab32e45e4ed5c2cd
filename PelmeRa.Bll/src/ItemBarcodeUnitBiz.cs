/*
 * Manages records that give an item several barcodes. It loads barcode rows, runs existence and
 * match checks, deletes rows, checks whether a row may be deleted, imports rows in bulk, looks up
 * by barcode and fetches prices through a stored procedure. Most methods pass straight to
 * ItemBarcodeUnitDao. CheckDelete first loads the record through Proxy and then runs a CheckDelete
 * procedure object. GetItemBarcodeUnitPrice maps the procedure's table only when the procedure
 * returns no message.
 */
using System.Collections.Generic;
using System;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 一品多码 的摘要说明。
    /// </summary>
    public class ItemBarcodeUnitBiz : EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>
    {
        /// <summary>
        /// 加载一个商品的条码记录
        /// </summary>
        public virtual System.Data.DataTable GetItemBarcode(string ItemId)
        {
            return DbUtil.ConvertTable(this.Get<ItemBarcodeUnitDao>().GetItemBarcode(ItemId));
        }

        public virtual System.Data.DataTable GetItemBarcodeUnit(string ItemId, string BranchId)
        {
            return DbUtil.ConvertTable(this.Get<ItemBarcodeUnitDao>().GetItemBarcodeUnit(ItemId, BranchId));
        }
        
        /// <summary>
        /// 查询是否有相同的Barcode
        /// </summary>
        public virtual object IsExistBarcodeUnit(string ItemId, string Barcode)
        {
            return this.Get<ItemBarcodeUnitDao>().IsExistBarcodeUnit(ItemId, Barcode);
        }

        /// <summary>
        /// 查询ItemId和Barcode是否完全相同
        /// </summary>
        public virtual object IsEqualItem(string ItemId, string Barcode)
        {
            return this.Get<ItemBarcodeUnitDao>().IsEqualItem(ItemId, Barcode);
        }

        /// <summary>
        /// 删除一个商品指定的条码
        /// </summary>
        public virtual void DeleteItemBarcodeUnitByItem(Item NewItem)
        {
            // Calls the DAO's DeleteItemBarcodeUnit, while DeleteItemBarcodeByItem below calls
            // DeleteItemBarcode with the same Id and Barcode; the two remove rows through
            // different DAO methods.
            this.Get<ItemBarcodeUnitDao>().DeleteItemBarcodeUnit(NewItem.Id, NewItem.Barcode);
        }

        /// <summary>
        /// 删除一个商品指定的条码
        /// </summary>
        public virtual void DeleteItemBarcodeByItem(Item NewItem)
        {
            this.Get<ItemBarcodeUnitDao>().DeleteItemBarcode(NewItem.Id, NewItem.Barcode);
        }

        /// <summary>
        /// 检测数据是否可以删除
        /// </summary>
        /// <param name="key">商品条码</param>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;

            // The key is resolved to a record first because the delete check works on the record's
            // Barcode, not on the key itself.
            ItemBarcodeUnit Unit= EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.Load(key);

            // A missing record returns false with a message; without this check, reading
            // Unit.Barcode below would throw.
            if (Unit == null)
            {
                msg = "该条一品多包装的数据不存在。";
                
                return false;
            }

            CheckDelete oCheckDelete = new CheckDelete();
            oCheckDelete.Type = "ItemBarcodeUnit";
            oCheckDelete.KeyValue = Unit.Barcode;
            this.Session.ExecProc(oCheckDelete);
            // Only -1 blocks deletion and names the barcode in the message; any other return value
            // falls through to true.
            if (oCheckDelete.RetParm == -1)
            {
                msg = "一品多包装国际条码[" + Unit.Barcode + "]已在业务中被使用，不能删除。";

                return false;
            }

            return true;
        }

        /// <summary>
        /// 删除一个商品的条码
        /// </summary>
        public virtual void DeleteItemBarcode(string ItemId)
        {
            this.Get<ItemBarcodeUnitDao>().DeleteItemBarcode(ItemId);
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        [Transaction]
        public virtual void Insert2(List<ItemBarcodeUnit> obj)
        {
            // Imports rows in list order through this.Insert under the method's Transaction
            // attribute; an empty list does nothing.
            foreach (ItemBarcodeUnit model in obj)
            {
                this.Insert(model);
            }
        }

        public override void Insert(ItemBarcodeUnit obj)
        {
            base.Insert(obj);
        }

        /// <summary>
        /// 检测工程里是否存在相应的商品
        /// </summary>
        public virtual object SelectIsExistItem(string ItemId)
        {
            return this.Get<ItemBarcodeUnitDao>().SelectIsExistItem(ItemId);
        }

        /// <summary>
        /// 检测工程里是存在相应的商品的国际条码
        /// </summary>
        public virtual object SelectIsExistItemBarcode(string ItemId)
        {
            return this.Get<ItemBarcodeUnitDao>().SelectIsExistItemBarcode(ItemId);
        }

        public virtual bool SelectIsExistItemBarcodeUnit(string ItemId)
        {
            // Unlike the object-returning checks above, this one hands back the DAO's bool.
            return this.Get<ItemBarcodeUnitDao>().SelectIsExistItemBarcodeUnit(ItemId);
        }

        public virtual string SelectIsExistItemBarcodeUnit1(string ItemId, string Name)
        {
            return this.Get<ItemBarcodeUnitDao>().SelectIsExistItemBarcodeUnit1(ItemId, Name);
        }

        public virtual string GetItemStrByBarCode(string barcode)
        {
            return this.Get<ItemBarcodeUnitDao>().GetItemStrByBarCode(barcode);
        }

        public virtual string GetItemStrByBarCodeUnit(string barcode)
        {
            return this.Get<ItemBarcodeUnitDao>().GetItemStrByBarCodeUnit(barcode);
        }

        /// <summary>
        /// 根据条码查询商品信息
        /// </summary>
        public virtual ItemBarcodeUnit LoadByBarCode(string barCode)
        {
            return Session.SearchBy<ItemBarcodeUnit>("Barcode", barCode);
        }

        /// <summary>
        /// 执行[PGetItemBarcodeUnitPrice]SqlServer存储过程。
        /// 根据商品条码获得商品信息，价格
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="barcode">商品条码</param>
        /// <param name="branchid">本地机构Id或往来机构Id</param>
        /// <param name="supplierId">供应商Id</param>
        /// <param name="customerId">客户Id</param>
        public virtual ItemBarcodeUnit GetItemBarcodeUnitPrice(string sheetType, string barcode, string branchid = "", string supplierId = "", string customerId = "")
        {
            // The operator fields are sent blank, and the branch, supplier and customer parameters
            // default to empty strings when the caller leaves them out.
            GetItemBarcodeUnitPrice proc = new GetItemBarcodeUnitPrice();
            proc.SheetType = sheetType;
            proc.OperId = "";
            proc.OperBranchId = "";
            proc.BranchId = branchid;
            proc.SupplierId = supplierId;
            proc.CustomerId = customerId;
            proc.Barcode = barcode;

            // One call fills both the price table and the procedure's Message output, and Message
            // is checked only after that call.
            System.Data.DataTable priceTable = this.Session.GetProcDataTable(proc);

            // A null or empty Message means success, and the first table row is mapped to the
            // result; any message text makes the method return null instead.
            if (string.IsNullOrEmpty(proc.Message))
            {
                return this.Session.ListFromTable<ItemBarcodeUnit>(priceTable)[0];
            }

            return null;
        }
    }
}
