/*
 * Provides the business operations for Item records on top of EntityBiz: searching, validating,
 * inserting, updating, deleting and pricing items. Most methods either build a SQL filter string
 * and load Item entities through Session, fill a stored-procedure object and read its table and
 * output fields, or pass straight through to ItemDao. The Insert and Update overrides keep related
 * rows in step, namely the base ItemUnit row, the ItemSup supplier rows and any colour-size or
 * child items. Several lookups add the same operator grant restriction. SelectItemUnit combines
 * barcode-unit prices with the item procedures, choosing the path by sheet type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Model;
using LanteTec.Bll;
using PelmeRa.Dal.BaseInfo;
using PelmeRa.Model.View;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.BaseInfo;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品管理业务对象
    /// </summary>
    public class ItemBiz : EntityBiz<ItemBiz, Item>
    {
        /// <summary>
        /// 通过IDs批量修改商品属性
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        [Transaction]
        public virtual bool UpdatePropertyByIds(string keys, string propertyName, object propertyValue)
        {
            // The raw keys text is appended after "a.Id in", so the caller must already pass a
            // parenthesised, quoted SQL list such as ('A01','A02'). The text is inserted exactly
            // as given.
            EntityParams ep = new EntityParams();
            ep.SqlFilter = " a.Id in " + keys;
            // Every matched item is changed in memory according to propertyName and then written
            // back one at a time. Ids with no stored row are simply absent from the list, and an
            // empty list means no updates happen.
            List<Item> list = Session.ListByParams<Item>(ep);
            foreach (Item item in list)
            {
                // A propertyName that matches no case leaves the item unchanged, but the item
                // still goes through Update below, which re-runs the supplier and child
                // synchronisation. The method returns true in every case that does not throw.
                switch (propertyName)
                {
                    // ServesItemFlag also drives StockFlag. Value "0" with SellWay "A" sets
                    // StockFlag true. Value "0" with any other SellWay leaves StockFlag as it was.
                    // Value "1" sets it false. Both checks compare the string form of
                    // propertyValue, so only a value whose text is exactly "0" or "1" touches
                    // StockFlag.
                    case "ServesItemFlag":
                        item.ServesItemFlag = BaseUtil.VarToBool(propertyValue);
                        if (BaseUtil.VarToStr(propertyValue) == "0" && item.SellWay == "A")
                        {
                            item.StockFlag = true;
                        }
                        if (BaseUtil.VarToStr(propertyValue) == "1")
                        {
                            item.StockFlag = false;
                        }
                        break;
                    case "UnitId":
                        item.UnitId = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "IntegralFlag":
                        item.IntegralFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "POSPresentFlag":
                        item.POSPresentFlag = ZalvoRa.Core.BaseUtil.VarToBool(propertyValue);
                        break;
                    case "ItemStatus":
                        item.ItemStatus = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "POSDiscountFlag":
                        item.POSDiscountFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "POSBargainingFlag":
                        item.POSBargainingFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "DisplayObsoleteFlag":
                        item.DisplayObsoleteFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "RetailSetPriceFlag":
                        item.RetailSetPriceFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "POSSwapFlag":
                        item.POSSwapFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "ItemClsId":
                        item.ItemClsId = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "SupplierId":
                        // Changing the supplier also copies SellWay from the new Supplier record,
                        // so the id must name a Supplier that Session.Load can return. SellWay "B"
                        // then forces StockFlag false. Any other SellWay leaves StockFlag
                        // unchanged.
                        item.SupplierId = BaseUtil.VarToStr(propertyValue);
                        //条码支持改变【供应商】
                        item.SellWay = Session.Load<Supplier>(item.SupplierId).SellWay;
                        if (item.SellWay == "B")
                        {
                            item.StockFlag = false;
                        }
                        break;
                    case "PurchaseTaxRate":
                        // Tax rates and unit factors go through VarToFloat, day counts through
                        // VarToInt and codes through VarToStr. The conversion chosen must match
                        // the property type of Item, or the assignment will not compile.
                        item.PurchaseTaxRate = BaseUtil.VarToFloat(propertyValue);
                        break;
                    case "ItemBrandId":
                        item.ItemBrandId = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "DisPreDays":
                        item.DisPreDays = BaseUtil.VarToInt(propertyValue);
                        break;
                    case "PickUpType":
                        item.PickUpType = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "PurchaseUnitFactor":
                        item.PurchaseUnitFactor = BaseUtil.VarToFloat(propertyValue);
                        break;
                    case "SalesUnitFactor":
                        item.SalesUnitFactor = BaseUtil.VarToFloat(propertyValue);
                        break;
                    case "DeliveryUnitFactor":
                        item.DeliveryUnitFactor = BaseUtil.VarToFloat(propertyValue);
                        break;
                    case "ShelfLife":
                        item.ShelfLife = BaseUtil.VarToInt(propertyValue);
                        break;
                    case "SalesTaxRate":
                        item.SalesTaxRate = BaseUtil.VarToFloat(propertyValue);
                        break;
                    case "PurchaseUnit":
                        item.PurchaseUnit = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "SalesUnit":
                        item.SalesUnit = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "DeliveryUnit":
                        item.DeliveryUnit = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "ClearoutFlag":
                        item.ClearoutFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "CardPaymentFlag":
                        item.CardPaymentFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "AllowPromotionFlag":
                        item.AllowPromotionFlag = BaseUtil.VarToBool(propertyValue);
                        break;
                    case "ProductPlace":
                        item.ProductPlace = BaseUtil.VarToStr(propertyValue);
                        break;
                    case "PoolRate":
                        item.PoolRate = BaseUtil.VarToStr(propertyValue);
                        break;
                }
                // This calls this class's Update override, not base.Update. Before an item is
                // stored, its ItemSup rows are re-synchronised and the fields of its child items
                // (ParentId equal to its Id) are overwritten from it.
                Update(item);
            }
            return true;
        }

        public virtual void UpdateByKeys(string keys, string status)
        {
            Get<ItemDao>().UpdateByKeys(keys, status);
        }

        /// <summary>
        /// Returns true exactly when the DAO result for this operator has no rows, and false when
        /// it has any. Exceptions from the DAO call or the table conversion reach the caller
        /// unchanged in type.
        /// </summary>
        public virtual bool IsHaveAllItemClsGrant(string operId)
        {
            bool b = false;
            try
            {
                DataTable dt = DbUtil.ConvertTable(Get<ItemDao>().IsHaveAllItemClsGrant(operId));

                if (dt.Rows.Count <= 0)
                {
                    b = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return b;
        }

        /// <summary>
        /// 获取符合条件的商品列表
        /// </summary>
        /// <param name="types">types为oper时进行管理范围修改 
        /// types 为空时 组合商品不能选择
        /// GetItemByOperNoGradeSX 组合商品不能选择,上级组合拆分单使用
        /// </param>
        /// <returns></returns>
        public virtual List<Item> GetListItemLikeId(string txt, string operId = "", string types = "")
        {
            // Null text becomes empty, and each single quote is doubled, so O'Neil sits inside the
            // quoted LIKE patterns as O''Neil. With empty text every pattern becomes '%%', so only
            // the fixed conditions of the chosen branch limit the result.
            txt = (txt ?? "").Replace("'", "''");
            EntityParams ep = new EntityParams();
            // Branch "yh" drops child items (only an empty ParentId passes), bulk items and
            // ItemStatus 2. It matches the text anywhere in Id, Barcode, MnemonicCode or Name, or
            // in any extra barcode listed in ItemBarcode.
            if (types == "yh")
            {
                ep.SqlFilter = @" 1=1
                         and isnull(a.ParentId,'')='' 
                         and isnull(a.BulkItemFlag,'0')='0' 
                         and a.ItemStatus<>2 
                         and ((a.Id like '%" + txt + "%' or a.Barcode like '%" + txt + "%' or a.MnemonicCode like '%" + txt + "%' or a.Name like '%" + txt + "%') or a.Id in (SELECT ItemId FROM dbo.ItemBarcode WHERE Barcode LIKE '%" + txt + "%')) ";
            }
            else if (types == "combo")
            {
                // Branch "combo" keeps only items with ComboFlag '0' and does not search Name.
                // Part of a name therefore finds nothing here unless the same text also occurs in
                // Id, Barcode, MnemonicCode or an extra barcode. Bulk and child items are not
                // excluded in this branch.
                ep.SqlFilter = @" 1=1 and a.ItemStatus<>2 and a.ComboFlag='0' 
                         and ((a.Id like '%" + txt + "%' or a.Barcode like '%" + txt + "%' or a.MnemonicCode like '%" + txt + "%') or a.Id in (SELECT ItemId FROM dbo.ItemBarcode WHERE Barcode LIKE '%" + txt + "%'))  ";
            }
            else if (types == "GetItemByOperNoGradeSX")//角度2,用于组合拆分单
            {
                // Branch GetItemByOperNoGradeSX keeps only GradeItemFlag '0'. It drops any item
                // that appears as either ItemId or CombineId in ItemCombineEntry rows joined to an
                // ItemCombine row with CombineSplitFlag '2'. The item is excluded whichever side
                // of that link it sits on.
                ep.SqlFilter = @" 1=1
                         and a.ItemStatus<>2  
                         and a.GradeItemFlag = '0' 
                         and not exists (select 1  from ItemCombineEntry 
                                              left join ItemCombine on ItemCombineEntry.CombineId=ItemCombine.ParentItemId 
                                                  where CombineSplitFlag='2' and (ItemCombineEntry.ItemId=a.Id or ItemCombineEntry.CombineId=a.Id)) 
                         and ((a.Id like '%" + txt + "%' or a.Barcode like '%" + txt + "%' or a.MnemonicCode like '%" + txt + "%' or a.Name like '%" + txt + "%') or a.Id in (SELECT ItemId FROM dbo.ItemBarcode WHERE Barcode LIKE '%" + txt + "%'))  ";
            }
            else
            {
                // The default branch also serves types "oper" and any unknown types value. It
                // drops ComboFlag '1', ItemStatus 2 and bulk items. Unlike "yh", it keeps child
                // items that have a ParentId.
                ep.SqlFilter = @" 1=1
                         and a.ComboFlag <>'1'
                         and a.ItemStatus<>2  
                         and isnull(a.BulkItemFlag,'0')='0' 
                         and ((a.Id like '%" + txt + "%' or a.Barcode like '%" + txt + "%' or a.MnemonicCode like '%" + txt + "%' or a.Name like '%" + txt + "%') or a.Id in (SELECT ItemId FROM dbo.ItemBarcode WHERE Barcode LIKE '%" + txt + "%'))  ";
            }
            // The grant and manage-scope restrictions apply only when an operator id is given.
            // With an empty or blank operId, even types "oper" gets no scope filter.
            if (!string.IsNullOrWhiteSpace(operId))
            {
                // The operator record supplies the three grant flags and the BranchId used by the
                // scope filter below.
                Operator o = OperatorBiz.Proxy.Load(operId);
                //操作员权限： SuperGrantFlag = 0 而且 ( GrantItemClsFlag = 0 或者 GrantSupplierFlag = 0 ), 则需要权限过滤。
                if (!o.SuperGrantFlag &&
                   (!o.GrantItemClsFlag || !o.GrantSupplierFlag))
                {
                    // Trace: SuperGrantFlag false, GrantItemClsFlag true and GrantSupplierFlag
                    // false adds the restriction. SuperGrantFlag true never adds it, and neither
                    // does having both grant flags. The operator id goes through
                    // SqlUtil.GetSQLValue before it is placed in the function call.
                    ep.SqlFilter += string.Format(" and a.id in (select Id from dbo.Sys_Fn_Select_OperatorClsItem ({0}) )", SqlUtil.GetSQLValue(operId));
                }


                /*------------------------------------------------*/
                //管理范围修改:商品启用了库存核算方式需要管理范围限制
                //管理范围为空则不进行限制
                /*------------------------------------------------*/
                //start
                if (types == "oper")
                {
                    // Limits the result to items in the manage scope of the operator's branch.
                    // When that scope has no entries at all, the COUNT(1)=0 alternative lets every
                    // item through.
                    ep.SqlFilter += string.Format(@" and (a.Id  in (select ItemId from BranchManageScopeEntry 
                                      where ScopeId=(select ManageScope from Branch where Branch.Id ='{0}')) OR (SELECT COUNT(1) from BranchManageScopeEntry where ScopeId=(select ManageScope from Branch where  Branch.Id ='{0}')) =0) ", o.BranchId);
                }
                //end
            }
            // The accumulated filter is applied in one entity query. Each branch above only
            // appends conditions joined by "and".
            return Session.ListByParams<Item>(ep);
        }

        /// <summary>
        /// 通过商品编号获取符合条件的商品列表
        /// </summary>
        /// <param name="id"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        public virtual List<Item> SearchById(string id, string operId = "",Operator oper =null)
        {
            // Starting from an empty list means a failed id lookup returns an empty list.
            // SearchByItemId, SearchByBarcode_BarcodeUnit, SearchParById and SearchByPrId return
            // null instead on a miss.
            List<Item> list = new List<Item>();
            try
            {
                // The DAO first resolves the input to a stored item id. Row 0, column 0 of its
                // result is taken as that id, and any further rows are ignored.
                DataTable dt = DbUtil.ConvertTable(Get<ItemDao>().GetItemId(id));
                if (dt.Rows.Count == 0) return list;
                string itemid = dt.Rows[0][0].ToString();
                EntityParams ep = new EntityParams();
                // This is an exact match on the resolved id, passed through SqlUtil.GetSQLValue,
                // so the query returns at most the rows with that one Id.
                ep.SqlFilter = " 1=1 and a.Id=" + SqlUtil.GetSQLValue(itemid);

                if (!string.IsNullOrWhiteSpace(operId))
                {
                    // A caller that already holds the Operator can pass it in oper to avoid this
                    // load. IsExistOperid forwards its own oper argument here.
                    if (oper == null)
                    {
                        oper = OperatorBiz.Proxy.Load(operId);                        
                    }

                    // Applies the same grant rule as GetListItemLikeId, but this method never adds
                    // the manage-scope restriction.
                    if (!oper.SuperGrantFlag &&
                   (!oper.GrantItemClsFlag || !oper.GrantSupplierFlag))
                    {
                        ep.SqlFilter += string.Format(" and a.id in (select Id from dbo.Sys_Fn_Select_OperatorClsItem ({0}) )", SqlUtil.GetSQLValue(operId));
                    }
                }
                list = Session.ListByParams<Item>(ep);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// Returns the Id column of the matching rows with trailing spaces trimmed. The caller's
        /// sql text is appended after the grant condition, so it must begin with its own connector,
        /// such as " and a.ItemClsId='01'".
        /// </summary>
        public virtual IEnumerable<string> SearchByOperId(string operId, string sql)
        {
            string where = " WHERE 1=1 ";
            Operator o = OperatorBiz.Proxy.Load(operId);
            //操作员权限： SuperGrantFlag = 0 而且 ( GrantItemClsFlag = 0 或者 GrantSupplierFlag = 0 ), 则需要权限过滤。
            if (!o.SuperGrantFlag &&
               (!o.GrantItemClsFlag || !o.GrantSupplierFlag))
            {
                where += string.Format(" and a.id in (select Id from dbo.Sys_Fn_Select_OperatorClsItem ({0}) )", SqlUtil.GetSQLValue(operId));
            }
            where += sql;
            // The whole DAO result is copied into a DataTable here. The returned LINQ projection
            // is lazy, so TrimEnd runs over this table only when the caller enumerates.
            DataTable dt = DbUtil.ConvertTable(Get<ItemDao>().SearchByOperId(where));
            return from r in dt.AsEnumerable() select r.Field<string>("Id").TrimEnd();
        }

        /// <summary>
        /// 通过商品编号查找符合条件的商品列表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual List<Item> SearchByItemId(string id, string sheetid)
        {
            // A miss returns null rather than an empty list, so callers must test for null before
            // using Count.
            List<Item> list = null;
            try
            {
                // The lookup for id within sheet sheetid acts as a gate. If it finds nothing, the
                // item is never loaded.
                if (DbUtil.ConvertTable(Get<ItemDao>().GetItemIdAndPromotionEntry(id, sheetid)).Rows.Count == 0)
                    return list;

                // Row 0 is read directly, so this relies on GetItemId finding a row whenever the
                // gate above did.
                string itemid = DbUtil.ConvertTable(Get<ItemDao>().GetItemId(id)).Rows[0][0].ToString();
                EntityParams ep = new EntityParams();
                ep.SqlFilter = " 1=1  and a.Id=" + SqlUtil.GetSQLValue(itemid);
                list = Session.ListByParams<Item>(ep);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// 通过商品条码或商品编号在组合促销单子表中查找符合条件的商品列表
        /// </summary>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public virtual List<ItemBarcodeUnit> SearchByBarcode_BarcodeUnit(string Barcode, string sheetid)
        {
            // Returns null when the barcode is not found for the sheet, otherwise the
            // ItemBarcodeUnit rows for the resolved barcode.
            List<ItemBarcodeUnit> list = null;
            try
            {
                if (DbUtil.ConvertTable(Get<ItemDao>().GetItemIdAndPromotionEntry_BarcodeUnit(Barcode, sheetid)).Rows.Count == 0)
                    return list;

                // Despite its name, the variable itemid holds the barcode returned by GetBarcdoe.
                // That barcode is matched against a.Barcode of ItemBarcodeUnit rows.
                string itemid = DbUtil.ConvertTable(Get<ItemDao>().GetBarcdoe(Barcode)).Rows[0][0].ToString();
                EntityParams ep = new EntityParams();
                ep.SqlFilter = " 1=1  and a.Barcode=" + SqlUtil.GetSQLValue(itemid);
                list = Session.ListByParams<ItemBarcodeUnit>(ep);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// 通过商品编号查找符合条件的商品列表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual List<Item> SearchParById(string id)
        {
            // Returns null when the id cannot be resolved. Otherwise it returns the matching
            // top-level item, which can be an empty list.
            List<Item> list = null;
            try
            {
                if (DbUtil.ConvertTable(Get<ItemDao>().GetItemId(id)).Rows.Count == 0)
                    return list;

                // The same GetItemId query runs a second time to read the value that the check
                // above only counted.
                string itemid = DbUtil.ConvertTable(Get<ItemDao>().GetItemId(id)).Rows[0][0].ToString();
                EntityParams ep = new EntityParams();
                // The ParentId condition excludes child items, so a resolvable child id passes the
                // gate but yields an empty list.
                ep.SqlFilter = " 1=1 and isnull(a.ParentId,'')='' and a.Id=" + SqlUtil.GetSQLValue(itemid);
                list = Session.ListByParams<Item>(ep);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// 通过商品父编号查找符合条件的商品子项列表  客户端
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual List<Item> SearchByPrId(string id, string itemid)
        {
            // Returns null when the parent and item pair is not found. Otherwise it returns the
            // resolved record for itemid.
            List<Item> list = null;
            try
            {
                // Both id and itemid take part in the gate, but only itemid is resolved and loaded
                // afterwards.
                if (DbUtil.ConvertTable(Get<ItemDao>().GetItemIdByPrId(id, itemid)).Rows.Count == 0)
                    return list;

                string oneitemid = DbUtil.ConvertTable(Get<ItemDao>().GetItemId(itemid)).Rows[0][0].ToString();
                EntityParams ep = new EntityParams();
                ep.SqlFilter = " 1=1 and  a.Id=" + SqlUtil.GetSQLValue(oneitemid);
                list = Session.ListByParams<Item>(ep);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// 删除商品[为了不使用LanteTec.Model.KeyMap存储]
        /// </summary>
        /// <param name="key">实体主键</param>
        [Transaction]
        public override void Delete(string key)
        {
            // Deletion bypasses base.Delete. The item is loaded first and its Id goes to
            // ItemDao.DeleteItem, while the raw key goes to ItemBarcodeBiz to remove the item's
            // barcodes. The method carries the [Transaction] attribute.
            Item t = Session.Load<Item>(key);

            Get<ItemDao>().DeleteItem(t.Id);
            ItemBarcodeBiz.Proxy.DeleteItemBarcode(key);
        }

        /// <summary>
        /// 删除检查
        /// </summary>
        /// <param name="key">实体主键</param>
        public virtual bool CheckDelete(string key, out string msg)
        {
            // On success msg stays empty, so callers can show it without a null check.
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "Item";
            cd.KeyValue = key;
            // The CheckDelete procedure object receives Type "Item" and the key. Its RetParm and
            // RetMsg outputs decide the result.
            Session.ExecProc(cd);
            // Only RetParm -1 blocks deletion, and every other value returns true. For example,
            // with RetMsg naming a sheet type, msg becomes the item key followed by that text and
            // the refusal.
            if (cd.RetParm == -1)
            {
                msg = "商品[" + key + "]已在" + cd.RetMsg + "业务中被使用，不能删除。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查唯一
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns>不唯一 true; 唯一 false</returns>
        public virtual bool IsExistId(string id)
        {
            // The id goes through VarToStr before the lookup, as the name and barcode checks below
            // also do.
            id = ZalvoRa.Core.BaseUtil.VarToStr(id);
            Item item = Session.SearchBy<Item>("Id", id);
            // True when a stored item has this Id and that Id is non-empty. Unlike IsExistName, it
            // does not exclude the item being edited.
            return item != null && BaseUtil.VarToStr(item.Id) != "";
        }

        public virtual bool IsExistOperid(string id, string operid,Operator oper = null)
        {
            // Goes through SearchById, so the operator's grant filter applies. An item outside the
            // operator's grant reports as not existing.
            var list = SearchById(id, operid,oper);
            return list != null && list.Count != 0;
        }

        /// <summary>
        /// 检查唯一
        /// </summary>
        /// <param name="id">编号</param>
        /// <param name="name">名称</param>
        /// <returns>不唯一 true; 唯一 false</returns>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            // Only the one item returned by SearchBy on Name is compared.
            Item item = Session.SearchBy<Item>("Name", name);
            // The item being edited is excluded by a case-insensitive id comparison. Trace: id
            // "a01", name "Cola", found item Id "A01" gives false. Found Id "A02" gives true. An
            // empty id, as for a new item, makes any match true.
            return item != null && BaseUtil.VarToStr(item.Id) != "" && BaseUtil.VarToStr(item.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        public virtual bool IsExistBarcode(string id, string barcode)
        {
            id = BaseUtil.VarToStr(id);
            barcode = BaseUtil.VarToStr(barcode);
            Item item = Session.SearchBy<Item>("Barcode", barcode);
            // Same rule as IsExistName, applied to Barcode: a barcode held by a different item id
            // counts as taken, and one held by the same id does not.
            return item != null && BaseUtil.VarToStr(item.Id) != "" && BaseUtil.VarToStr(item.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 修改商品标志 
        /// </summary>
        /// <param name="AdjustFlag"></param>
        /// <param name="POSDiscountFlag"></param>
        /// <param name="POSBargainingFlag"></param>
        /// <param name="POSPresentFlag"></param>
        /// <param name="POSSwapFlag"></param>
        /// <param name="IntegralFlag"></param>
        /// <param name="ItemStatus"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public virtual void UpdateItemProperty(string AdjustFlag, string POSDiscountFlag, string POSBargainingFlag, string POSPresentFlag, string POSSwapFlag, string IntegralFlag, string ItemStatus, string ids)
        {
            Get<ItemDao>().UpdateItemProperty(AdjustFlag, POSDiscountFlag, POSBargainingFlag, POSPresentFlag, POSSwapFlag, IntegralFlag, ItemStatus, ids);
        }

        /// <summary>
        /// 单据商品列表查询
        /// </summary>
        /// <param name="info"></param>
        /// <param name="SheetType"></param>
        /// <param name="OperId"></param>
        /// <param name="OperBranchId"></param>
        /// <param name="SupplierId"></param>
        /// <param name="ItemId"></param>
        /// <param name="CustomerId"></param>
        /// <param name="BranchId"></param>
        /// <param name="ItemClsId"></param>
        /// <returns></returns>
        public virtual DataTable ListByProc(IPagerInfo info, string SheetType, string OperId, string OperBranchId, string SupplierId,
            string ItemId, string CustomerId, string BranchId, string ItemClsId = "")
        {
            // Maps the arguments onto the SelectItem procedure. OptionId is always sent as null,
            // and ItemClsId is left unset when it is empty.
            SelectItem selectItem = new SelectItem();
            selectItem.SheetType = SheetType;
            selectItem.OperId = OperId;
            selectItem.OperBranchId = OperBranchId;
            selectItem.BranchId = BranchId;
            selectItem.SupplierId = SupplierId;
            selectItem.CustomerId = CustomerId;
            selectItem.ItemId = ItemId;
            selectItem.OptionId = null;
            if (!string.IsNullOrEmpty(ItemClsId))
            {
                selectItem.ItemClsId = ItemClsId;
            }
            // ActiveIndex is zero-based while CurrentPage is one-based, so ActiveIndex 0 becomes
            // page 1. Without a pager, both CurrentPage and PageSize are 0.
            if (info != null)
            {
                selectItem.CurrentPage = info.GetActiveIndex() + 1;
                selectItem.PageSize = info.GetPageSize();
            }
            else
            {
                selectItem.CurrentPage = 0;
                selectItem.PageSize = 0;
            }

            DataTable dt = Session.GetProcDataTable(selectItem);
            if (info != null)
            {
                // TotalSize is read only after the procedure has run, and it is stored back into
                // the pager as the record count for the pager's page display.
                info.SetRecordCount(selectItem.TotalSize);
            }
            return dt;
        }

        /// <summary>
        /// 商品信息(分页参数由查询参数提供)
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual DataTable ListItemInfoByProc(SelectItemParams ps)
        {
            // Paging comes from ps instead of a pager. Mode is not set and TotalSize is not
            // reported, unlike ListItemByProc.
            SelectItem selectItem = new SelectItem();
            selectItem.SheetType = ps.SheetType;
            selectItem.OperId = ps.OperId;
            selectItem.OperBranchId = ps.OperBranchId;
            selectItem.BranchId = ps.BranchId;
            selectItem.SupplierId = ps.SupplierId;
            selectItem.CustomerId = ps.CustomerId;
            selectItem.ItemId = ps.ItemId;
            selectItem.MnemonicCode = ps.MnemonicCode;
            selectItem.Barcode = ps.Barcode;
            selectItem.ItemName = ps.ItemName;
            selectItem.ItemBrandId = ps.ItemBrandId;
            selectItem.ItemClsId = ps.ItemClsId;
            selectItem.VipClsId = ps.VipClsId;
            selectItem.OptionId = ps.OptionId;
            selectItem.IsHasItem = ps.IsHasItem;
            selectItem.DCBranchName = ps.DCBranchName;
            selectItem.SQL = ps.SQL;
            selectItem.CurrentPage = ps.CurrentPage;
            selectItem.PageSize = ps.PageSize;
            return Session.GetProcDataTable(selectItem);
        }

        /// <summary>
        /// 更新商品的助记码规则
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="MnemonicCode"></param>
        /// <param name="BulkItemFlag"></param>
        [Transaction]
        public virtual void UpdateMnemonicCodebyItemId(string itemId, string MnemonicCode,string BulkItemFlag)
        {
            Get<ItemDao>().UpdateMnemonicCodebyItemId(itemId, MnemonicCode, BulkItemFlag);
        }

        /// <summary>
        /// 显示可管理的有效品种
        /// </summary>
        /// <param name="info"></param>
        /// <param name="BranchId"></param>
        /// <param name="Id"></param>
        /// <param name="Name"></param>
        /// <param name="Barcode"></param>
        /// <param name="MnemonicCode"></param>
        /// <param name="ItemBrandId"></param>
        /// <param name="ItemClsId"></param>
        /// <returns></returns>
        public virtual DataTable LGetBranchManageScopeItem(IPagerInfo info, string BranchId, string Id, string Barcode, string Name, string MnemonicCode,
            string ItemBrandId, string ItemClsId, string ParentId, string OperId, string SupplierId, string sqlFilter = ""
            , string SheetType = "", string isJustSelectItemBarcodeUnit = "0")
        {
            // Maps the scope search arguments onto SelectBranchManageScopeItem.
            // isJustSelectItemBarcodeUnit, "0" by default, is passed as IsJustSelectBigUnit.
            SelectBranchManageScopeItem selectItem = new SelectBranchManageScopeItem();
            selectItem.ItemId = Id;
            selectItem.ItemName = Name;
            selectItem.Barcode = Barcode;
            selectItem.MnemonicCode = MnemonicCode;
            selectItem.ItemBrandId = ItemBrandId;
            selectItem.ItemClsId = ItemClsId;
            selectItem.BranchId = BranchId;
            selectItem.ParentId = ParentId;
            selectItem.OperId = OperId;
            selectItem.SupplierId = SupplierId;
            selectItem.sqlFilter = sqlFilter;
            selectItem.SheetType = SheetType;
            selectItem.IsJustSelectBigUnit = isJustSelectItemBarcodeUnit;
            // Uses the same one-based paging conversion as ListByProc, with 0 and 0 when no pager
            // is supplied.
            if (info != null)
            {
                selectItem.CurrentPage = info.GetActiveIndex() + 1;
                selectItem.PageSize = info.GetPageSize();
            }
            else
            {
                selectItem.CurrentPage = 0;
                selectItem.PageSize = 0;
            }

            DataTable dt = Session.GetProcDataTable(selectItem);
            if (info != null)
            {
                info.SetRecordCount(selectItem.TotalSize);
            }
            return dt;
        }

        /// <summary>
        /// 单据明细商品信息
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetItemInfoByItemIdList(string SheetType, string OperId, string OperBranchId, string BranchId,
            string DestBranchId, string SupplierId, string CustomerId, string ItemIdList, string OptionId, double ActualQty, out string Messages)
        {
            // Fills GetItemList with the sheet context and the caller's ItemIdList, passed as
            // given.
            GetItemList proc = new GetItemList();
            proc.SheetType = SheetType;
            proc.OperId = OperId;
            proc.OperBranchId = OperBranchId;
            proc.BranchId = BranchId;
            proc.DestBranchId = DestBranchId;
            proc.SupplierId = SupplierId;
            proc.CustomerId = CustomerId;
            proc.ItemIdList = ItemIdList;
            proc.OptionId = OptionId;
            proc.ActualQty = ActualQty;

            DataTable dt = Session.GetProcDataTable(proc);
            // Messages is copied from the procedure after it runs. The table is returned even when
            // Messages is not empty, so callers must check both.
            Messages = proc.Messages;
            return dt;
        }

        /// <summary>
        /// 取得单据明细商品信息
        /// </summary>
        /// <param name="SheetType"></param>
        /// <param name="OperId"></param>
        /// <param name="OperBranchId"></param>
        /// <param name="BranchId"></param>
        /// <param name="DestBranchId"></param>
        /// <param name="SupplierId"></param>
        /// <param name="CustomerId"></param>
        /// <param name="ItemId"></param>
        /// <param name="OptionId"></param>
        /// <param name="ActualQty"></param>
        /// <returns></returns>
        public virtual ItemProc ItemByProc(string SheetType, string OperId, string OperBranchId, string BranchId, string DestBranchId,
             string SupplierId, string CustomerId, string ItemId, string OptionId, double ActualQty, out string Message , string Mode = "", string InputStr = "")
        {
            // Fills GetItem with the sheet context, including Mode and InputStr, which default to
            // empty.
            GetItem proc = new GetItem();
            proc.SheetType = SheetType;
            proc.OperId = OperId;
            proc.OperBranchId = OperBranchId;
            proc.BranchId = BranchId;
            proc.DestBranchId = DestBranchId;
            proc.SupplierId = SupplierId;
            proc.CustomerId = CustomerId;
            proc.ItemId = ItemId;
            proc.OptionId = OptionId;
            proc.ActualQty = ActualQty;
            proc.Mode = Mode;
            proc.InPutStr = InputStr;

            DataTable dt = Session.GetProcDataTable(proc);
            Message = proc.Message;

            // A non-empty procedure Message turns into a null result, and the message reaches the
            // caller through the out parameter.
            if (!string.IsNullOrEmpty(Message))
            {
                return null;
            }
            // Only the first mapped row is returned, so this relies on the procedure returning at
            // least one row whenever Message is empty.
            return Session.ListFromTable<ItemProc>(dt)[0];
        }

        public virtual DataTable SelectListItemByProc(string SheetType, string OperId, string OperBranchId, string BranchId,
            string SupplierId, string CustomerId, string ItemId, out string Message)
        {
            GetDateilListItem proc = new GetDateilListItem();
            proc.SheetType = SheetType;
            proc.OperId = OperId;
            proc.OperBranchId = OperBranchId;
            proc.BranchId = BranchId;
            proc.SupplierId = SupplierId;
            proc.CustomerId = CustomerId;
            proc.ItemId = ItemId;

            DataTable dt = Session.GetProcDataTable(proc);
            // An empty result gives null plus a not-found message. Otherwise Message is set to "",
            // so callers can test it for emptiness.
            if (dt.Rows.Count < 1)
            {
                Message = "商品信息不存在";
                return null;
            }
            Message = "";
            return dt;
        }

        public virtual DataTable GetItemCheckImportList(string SheetType, string OperId, string OperBranchId, string BranchId, string DestBranchId, string SupplierId,
               string CustomerId, string OptionId, double ActualQty)
        {
            Bi_Pr_Get_ItemCheckImportList proc = new Bi_Pr_Get_ItemCheckImportList();
            proc.SheetType = SheetType;
            proc.OperId = OperId;
            proc.OperBranchId = OperBranchId;
            proc.BranchId = BranchId;
            proc.DestBranchId = DestBranchId;
            proc.SupplierId = SupplierId;
            proc.CustomerId = CustomerId;
            proc.OptionId = OptionId;
            proc.ActualQty = ActualQty;

            // Returns null instead of an empty table when the procedure returns no rows.
            DataTable dt = Session.GetProcDataTable(proc);
            if (dt.Rows.Count < 1)
            {
                return null;
            }
            return dt;
        }

        //商品导入
        public virtual DataTable GetImportItemList(string SheetType, string OperId, string OperBranchId, string BranchId, string DestBranchId, string SupplierId,
               string CustomerId, string OptionId, double ActualQty, string str_item, string VipClsId = "")
        {
            // Maps str_item to the procedure's ItemIds and passes VipClsId through, "" by default.
            // The result is null when no rows come back.
            Bi_Pr_Get_ItemImportList proc = new Bi_Pr_Get_ItemImportList();
            proc.SheetType = SheetType;
            proc.OperId = OperId;
            proc.OperBranchId = OperBranchId;
            proc.BranchId = BranchId;
            proc.DestBranchId = DestBranchId;
            proc.SupplierId = SupplierId;
            proc.CustomerId = CustomerId;
            proc.OptionId = OptionId;
            proc.ActualQty = ActualQty;
            proc.ItemIds = str_item;
            proc.VipClsId = VipClsId;

            DataTable dt = Session.GetProcDataTable(proc);
            if (dt.Rows.Count < 1)
            {
                return null;
            }
            return dt;
        }

        /// <summary>
        /// 取得单据打印商品信息
        /// </summary>
        /// <param name="OperId"></param>
        /// <param name="OperBranchId"></param>
        /// <param name="BranchId"></param>
        /// <param name="ItemIdstr"></param>
        /// <param name="SheetId"></param>
        /// <param name="SheetType"></param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="ItemSelectDate"></param>
        /// <returns></returns>
        public virtual List<ItemPrint> ItemhuicPrintByProc(string OperId, string OperBranchId, string BranchId, string ItemIdstr, string SheetId,
            string SheetType, string BeginDate, string EndDate, string ItemSelectDate, out string Message)
        {
            GetPrintItem proc = new GetPrintItem();
            proc.OperId = OperId;
            proc.OperBranchId = OperBranchId;
            proc.BranchId = BranchId;
            proc.ItemIdstr = ItemIdstr;
            proc.SheetId = SheetId;
            proc.SheetType = SheetType;
            proc.BeginDate = BeginDate;
            proc.EndDate = EndDate;
            proc.ItemSelectDate = ItemSelectDate;

            DataTable dt = Session.GetProcDataTable(proc);
            Message = proc.Message;

            // A non-empty Message gives null. Otherwise every row is mapped to ItemPrint, not only
            // the first.
            if (!string.IsNullOrEmpty(Message))
            {
                return null;
            }
            return Session.ListFromTable<ItemPrint>(dt);
        }

        public virtual DataTable ListItemPrintProc(IPagerInfo info, SelectPrintItemParams ps)
        {
            // Maps the print search parameters onto SelectPrintItem and uses the same pager
            // convention as ListByProc.
            SelectPrintItem selectPrintItem = new SelectPrintItem();
            selectPrintItem.OperId = ps.OperId;
            selectPrintItem.OperBranchId = ps.OperBranchId;
            selectPrintItem.BranchId = ps.BranchId;
            selectPrintItem.ItemId = ps.ItemId;
            selectPrintItem.MnemonicCode = ps.MnemonicCode;
            selectPrintItem.Barcode = ps.Barcode;
            selectPrintItem.ItemName = ps.ItemName;
            selectPrintItem.ItemClsId = ps.ItemClsId;
            selectPrintItem.ItemBrandId = ps.ItemBrandId;
            selectPrintItem.SupplierId = ps.SupplierId;
            selectPrintItem.OptionId = ps.OptionId;
            if (info != null)
            {
                selectPrintItem.CurrentPage = info.GetActiveIndex() + 1;
                selectPrintItem.PageSize = info.GetPageSize();
            }
            else
            {
                selectPrintItem.CurrentPage = 0;
                selectPrintItem.PageSize = 0;
            }

            DataTable dt = Session.GetProcDataTable(selectPrintItem);
            if (info != null)
            {
                info.SetRecordCount(selectPrintItem.TotalSize);
            }
            return dt;
        }

        /// <summary>
        /// 取单条商品存储过程
        /// </summary>
        /// <returns></returns>
        public virtual ItemProc SelectItemByProc(string SheetType, string OperId, string OperBranchId, string BranchId, string DestBranchId, string SupplierId, string CustomerId,
            string ItemId, string OptionId, double ActualQty, string VipClsId, out string Message, string Barcode="")
        {

            // Message starts empty, so a successful lookup returns with Message "". itemid keeps
            // the plain text used in messages.
            Message = string.Empty;
            string itemid = ItemId;
            SelectItemParams searchParams = new SelectItemParams();
            searchParams.SheetType = SheetType;
            searchParams.OperId = OperId;
            searchParams.OperBranchId = OperBranchId;
            searchParams.BranchId = BranchId;
            searchParams.SupplierId = SupplierId;
            searchParams.CustomerId = CustomerId;
            searchParams.OptionId = OptionId;
            // VipClsId is trimmed, so it must not be null. SelectItemUnit passes "" here.
            searchParams.VipClsId = VipClsId.Trim();


            // Plain input is taken as an item id. Input containing "[" is parsed as a tagged
            // search.
            if (!ItemId.Contains("["))
            {
                searchParams.ItemId = ItemId;
            }
            else
            {
                // Trace: "[Barcode#6901]" becomes "Barcode#6901" after the brackets are removed
                // and trimmed, and the text after '#' gives "6901". Input without '#' has no
                // element 1 after the split.
                itemid = ItemId.Replace("[", "").Replace("]", "").Trim().Split('#')[1];
                // The tag tests run on the whole input, value included, so more than one field can
                // be set. For example, "[Barcode#Id5]" sets both Barcode and ItemId to "Id5".
                if (ItemId.Contains("Barcode")) { searchParams.Barcode = itemid; }
                if (ItemId.Contains("MnemonicCode")) { searchParams.MnemonicCode = itemid; }
                if (ItemId.Contains("Id")) { searchParams.ItemId = itemid; }
            }
            // A non-blank Barcode argument overrides any barcode taken from the tag.
            if (Barcode.Trim() != "") { searchParams.Barcode = Barcode;}
           

            // ListItemByProc turns ActiveIndex 0 into page 1, so with PageSize 1 only the first
            // matching row is fetched.
            IPagerInfo PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            DataTable dt = ListItemByProc(PagerInfo, searchParams);

            // No row gives null, with a message built from the parsed text rather than the raw
            // tagged input.
            if (dt.Rows.Count == 0)
            {
                Message = "商品[" + itemid + "]不存在。";
                return null;
            }
            else
            {
                // For sheet types PO, PI, XJ, GI and PU, an item whose ItemStatus is "1" is
                // refused with a message. Other sheet types accept it.
                if (SheetType == "PO" || SheetType == "PI" || SheetType == "XJ" || SheetType == "GI" || SheetType == "PU")
                {
                    if (dt.Rows[0]["ItemStatus"].ToString() == "1")//预淘汰状态
                    {
                        Message = "商品[" + itemid + "]是预淘汰商品，不能采购。";
                        return null;
                    }
                }

            }

            // The single fetched row is mapped to ItemProc.
            return Session.ListFromTable<ItemProc>(dt)[0];
        }

        /// <summary>
        /// 商品级简易盘点
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual ItemBriefStocktaking GetItemByBranchId(string ItemId, string branchId)
        {
            // Returns null for an unknown item id. Otherwise it returns a blank stocktaking row
            // for the branch.
            Item item = Session.SearchBy<Item>("Id", ItemId);
            if (item == null)
            {
                return null;
            }
            ItemBriefStocktaking entity = new ItemBriefStocktaking();
            // Branch stock may be absent, in which case cost and quantities fall back to 0.
            Stock stock = StockBiz.Proxy.LoadByItemBranch(ItemId, branchId);
            entity.ItemId = item.Id;
            entity.Barcode = item.Barcode;
            entity.ItemName = item.Name;
            entity.UnitId = item.UnitId;
            entity.UnitName = item.UnitName;
            entity.StocktakingQty = 0;
            entity.UnitFactor = 1;
            entity.ActualQty = 0;
            entity.CostPrice = stock != null ? stock.CostPrice : 0;
            entity.SystemQty = stock != null ? stock.StockQty : 0;
            // The balance is the counted quantity (0) minus the system quantity. For example,
            // StockQty 12 gives SystemQty 12 and BalanceQty -12.
            entity.BalanceQty = stock != null ? -stock.StockQty : 0;
            entity.Memo = "";
            return entity;
        }

        public virtual double GetLastPurchar(string ItemId, string barcode)
        {
            return Get<ItemDao>().GetLastPurchar(ItemId, barcode);
        }

        public virtual double GetLastPurcharPrice(string ItemId, string barcode, string branchId)
        {
            return Get<ItemDao>().GetLastPurcharPrice(ItemId, barcode, branchId);
        }

        /// <summary>
        /// 获取商品最近销售价
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="Barcode"></param>
        /// <param name="CustomerId"></param>
        /// <returns></returns>
        public virtual string GetLastSalesPrice(string ItemId, string Barcode, string CustomerId)
        {
            return Get<ItemDao>().GetLastSalesPrice(ItemId, Barcode, CustomerId);
        }


        /// <summary>
        /// 获取商品采购价格
        /// </summary>
        public virtual double GetItemPurchar(string ItemId, string barcode)
        {
            return Get<ItemDao>().GetItemPurchar(ItemId, barcode);
        }

        /// <summary>
        /// 获取商品采购价格
        /// </summary>
        public virtual DataTable GetItemPurchasePrice(string itemIds, string Barcodes)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetItemPurchasePrice(itemIds, Barcodes));
        }

        /// <summary>
        /// 获取商品状态
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>

        public virtual string GetItemStatus(string itemId)
        {
            return Get<ItemDao>().GetItemStatus(itemId);
        }

        /// <summary>
        /// Builds a dictionary from the first column to the second, both trimmed.
        /// </summary>
        public virtual Dictionary<string, string> GetAllItemBarcodeWithIds()
        {
            IDataReader reader =
                Get<ItemDao>().GetAllItemBarCodeWithIds();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            while (reader.Read())
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so two rows whose
                // first column trims to the same text stop the method.
                dic.Add(reader[0].ToString().Trim(), reader[1].ToString().Trim());
            }
            return dic;
        }

        /// <summary>
        /// 查找表Valuation中的商品条码
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetAllItemBarcodeFromValuation()
        {
            // Reads the first column of each row, as returned by the DAO and untrimmed, unlike the
            // dictionary methods.
            IDataReader reader =
                Get<ItemDao>().GetAllItemBarcodeFromValuation();
            List<string> barcodes = new List<string>();
            while (reader.Read())
            {
                barcodes.Add(reader[0].ToString());
            }

            return barcodes;
        }

        /// <summary>
        /// Reads the first column of each row, untrimmed, in the order the DAO returns them.
        /// </summary>
        public virtual List<string> GetAllItemIds()
        {
            IDataReader reader =
                Get<ItemDao>().GetAllItemIds();
            List<string> itemids = new List<string>();
            while (reader.Read())
            {
                itemids.Add(reader[0].ToString());
            }

            return itemids;
        }

        /// <summary>
        /// Reads the first column, untrimmed, for the given branch.
        /// </summary>
        public virtual List<string> GetItemIdsByBranch(string BranchId)
        {
            IDataReader reader =
                Get<ItemDao>().GetItemIdsByBranch(BranchId);
            List<string> itemids = new List<string>();
            while (reader.Read())
            {
                itemids.Add(reader[0].ToString());
            }

            return itemids;
        }

        /// <summary>
        /// Same shape as GetAllItemBarcodeWithIds: both columns are trimmed, and a repeated first
        /// column throws.
        /// </summary>
        public virtual Dictionary<string, string> GetAllItemNameWithIds()
        {
            IDataReader reader =
                Get<ItemDao>().GetAllItemNames();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            while (reader.Read())
            {
                dic.Add(reader[0].ToString().Trim(), reader[1].ToString().Trim());
            }
            return dic;
        }

        public virtual DataTable GetItemKeyIncludeThirdPartyId(string str, bool byBarcode = true)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetMatchedItemKeys(str, byBarcode));
        }

        public virtual DataTable GetItemKeyIncludeName(string str)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetMatchedItemKeysByName(str));
        }

        public virtual string GetItemId(string str)
        {
            // Null input becomes text through VarToStr before it goes to the procedure.
            Pr_Get_Matched_Item_Info proc = new Pr_Get_Matched_Item_Info();
            proc.SearchStr = BaseUtil.VarToStr(str);
            DataTable dt = Session.GetProcDataTable(proc);

            // The result comes from the procedure's MatchedItemid output, not from the rows it
            // returns.
            return proc.MatchedItemid;
        }



        /// <summary>
        /// 获得包含商品编码,条码或者助记码为str的商品编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns>商品编码</returns>
        public virtual string GetAlikeItemId(string str)
        {
            DataRowCollection drs =
                DbUtil.ConvertTable(Get<ItemDao>().GetAlikeItemId(str)).Rows;
            // No match gives null. Otherwise it returns the first column of the first row.
            if (drs.Count <= 0) return null;
            return drs[0][0].ToString();
        }

        public virtual double GetTaxRateByItemId(string ItemId)
        {
            return Get<ItemDao>().GetTaxRateByItemId(ItemId);
        }

        public virtual double GetSalesTaxRateByItemId(string ItemId)
        {
            return Get<ItemDao>().GetSalesTaxRateByItemId(ItemId);
        }

        [Transaction]
        public virtual void Insert2(List<Item> list)
        {
            // Each element goes through the Insert override, so each gets its ItemUnit, master
            // ItemSup and colour-size children. The first duplicate-id exception stops the loop.
            foreach (var t in list)
            {
                Insert(t);
            }
        }

        [Transaction]
        public override void Insert(Item obj)
        {
            // Every new item gets one base unit row with factor 1, using the item's own UnitId,
            // with StockFlag and PurchaseFlag both true.
            ItemUnit itemUnit = new ItemUnit();
            itemUnit.ItemId = obj.Id;
            itemUnit.StockFlag = true;
            itemUnit.UnitFactor = 1;
            itemUnit.UnitId = obj.UnitId;
            itemUnit.PurchaseFlag = true;

            // This unit row is written before any duplicate check below runs.
            Session.Insert(itemUnit);

            // The master supplier row is built now but inserted only after the children and the
            // duplicate check on the parent.
            ItemSup itemSup = new ItemSup();
            itemSup.ItemId = obj.Id;
            itemSup.MasterFlag = true;
            itemSup.SupplierId = obj.SupplierId;
            itemSup.PurchasePrice = obj.PurchasePrice;
            // Each colour-size entry becomes its own Item with its own Id, Name, Barcode and
            // colour and size options. It also gets its own master ItemSup with the parent's
            // supplier and purchase price, but no ItemUnit row.
            if (obj.ItemColourSizeList != null)
            {
                foreach (var colourSize in obj.ItemColourSizeList)
                {
                    ItemSup itemSup1 = new ItemSup();
                    itemSup1.ItemId = colourSize.Id;
                    itemSup1.MasterFlag = true;
                    itemSup1.SupplierId = obj.SupplierId;
                    itemSup1.PurchasePrice = obj.PurchasePrice;
                    // Apart from Id, Name, Barcode and the two option ids, every field is copied
                    // from the parent, with SubName set to the child's name.
                    Item item = new Item();
                    item.Id = colourSize.Id;
                    item.Name = colourSize.Name;
                    item.Barcode = colourSize.Barcode;
                    item.ColourOptionId = colourSize.ColourOptionId;
                    item.SizeOptionId = colourSize.SizeOptionId;
                    item.Size = obj.Size;
                    item.MnemonicCode = obj.MnemonicCode;
                    item.SubName = colourSize.Name;
                    item.SellWay = obj.SellWay;


                    item.UnitId = obj.UnitId;
                    item.ItemClsId = obj.ItemClsId;
                    item.ItemBrandId = obj.ItemBrandId;
                    item.SupplierId = obj.SupplierId;
                    item.StockFlag = obj.StockFlag;
                    item.ItemStatus = obj.ItemStatus;
                    item.MinRetailPrice = obj.MinRetailPrice;

                    //辅助信息设置
                    item.PickUpType = obj.PickUpType;

                    item.PurchaseUnit = obj.PurchaseUnit;
                    item.PurchaseUnitFactor = obj.PurchaseUnitFactor;
                    item.SalesUnit = obj.SalesUnit;
                    item.SalesUnitFactor = obj.SalesUnitFactor;
                    item.DeliveryUnit = obj.DeliveryUnit;
                    item.DeliveryUnitFactor = obj.DeliveryUnitFactor;

                    item.RetailSetPriceFlag = obj.RetailSetPriceFlag;

                    item.ServesItemFlag = obj.ServesItemFlag;

                    item.PurchaseTaxRate = obj.PurchaseTaxRate;
                    item.SalesTaxRate = obj.SalesTaxRate;

                    item.ShelfLife = obj.ShelfLife;
                    //常规设置
                    item.BranchPriceAdjustFlag = obj.BranchPriceAdjustFlag;
                    item.POSDiscountFlag = obj.POSDiscountFlag;
                    item.POSBargainingFlag = obj.POSBargainingFlag;
                    item.POSPresentFlag = obj.POSPresentFlag;
                    item.POSSwapFlag = obj.POSSwapFlag;
                    item.POSSwapDays = obj.POSSwapDays;
                    item.PoolRate = obj.PoolRate;
                    //积分设置    
                    item.IntegralFlag = obj.IntegralFlag;
                    item.IntegralScore = obj.IntegralScore;

                    //营业员提成
                    item.AssistantCommissionFlag = obj.AssistantCommissionFlag;
                    item.AssistantCommissionRate = obj.AssistantCommissionRate;
                    item.AssistantCommissionAmt = obj.AssistantCommissionAmt;

                    item.ThirdPartyID = obj.ThirdPartyID;
                    item.Property1 = obj.Property1;
                    item.Property2 = obj.Property2;
                    item.Property3 = obj.Property3;
                    item.Property4 = obj.Property4;
                    item.Property5 = obj.Property5;
                    item.Property6 = obj.Property6;


                    //会员价
                    item.VipPrice = obj.VipPrice;
                    item.VipPrice4 = obj.VipPrice4;
                    item.VipPrice2 = obj.VipPrice2;
                    item.VipPrice3 = obj.VipPrice3;
                    item.VipPrice5 = obj.VipPrice5;

                    //价格管理
                    item.PurchasePrice = obj.PurchasePrice;
                    item.SalesPrice = obj.SalesPrice;
                    item.RetailPrice = obj.RetailPrice;
                    item.DeliveryPrice = obj.DeliveryPrice;

                    item.GradeItemFlag = obj.GradeItemFlag;
                    //审计信息
                    item.OperDate = obj.OperDate;
                    item.ModifyDate = obj.ModifyDate;
                    item.OperId = obj.OperId;
                    item.ModifyOper = obj.ModifyOper;
                    item.ValuationFlag = obj.ValuationFlag;
                    item.LastPurchasePrice = obj.LastPurchasePrice;

                    item.LastPurchaseDate = obj.LastPurchaseDate;
                    item.ProductPlace = obj.ProductPlace;
                    // Each child id is checked with IsExistIdNew. A duplicate throws with the id
                    // in the message, after earlier children have already been passed to
                    // Session.Insert.
                    if (ItemBiz.Proxy.IsExistIdNew(item.Id))
                    {
                        throw new Exception("商品编码[" + item.Id + "]已经存在,不允许重复。");
                    }
                    Session.Insert(itemSup1);
                    Session.Insert(item);
                }
            }
            // The parent id is checked with IsItemId, a different DAO check from the one used for
            // the children.
            if (ItemBiz.Proxy.IsItemId(obj.Id))
            {
                throw new Exception("商品编码[" + obj.Id + "]已经存在,不允许重复。");
            }
            Session.Insert(itemSup);
            // The parent itself is stored last, through base.Insert.
            base.Insert(obj);
        }

        [Transaction]
        public virtual void InsertItemByParentId(Item obj)
        {
            // Creates the same base unit row and master supplier row as Insert, but there are no
            // colour-size children and no duplicate-id check.
            ItemUnit itemUnit = new ItemUnit();
            itemUnit.ItemId = obj.Id;
            itemUnit.StockFlag = true;
            itemUnit.UnitFactor = 1;
            itemUnit.UnitId = obj.UnitId;
            itemUnit.PurchaseFlag = true;

            Session.Insert(itemUnit);

            ItemSup itemSup = new ItemSup();
            itemSup.ItemId = obj.Id;
            itemSup.MasterFlag = true;
            itemSup.SupplierId = obj.SupplierId;
            itemSup.PurchasePrice = obj.PurchasePrice;
            Session.Insert(itemSup);
            base.Insert(obj);
        }

        public override void Update(Item obj)
        {
            // The supplier rows and child items are synchronised before the item itself is stored.
            UpdateItemSupAndGradeItem(obj);
            base.Update(obj);
        }

        [Transaction]
        public virtual void Update2(List<Item> list)
        {
            // This calls base.Update directly, so it skips the supplier and child synchronisation
            // that the Update override performs.
            foreach (var item in list)
            {
                base.Update(item);
            }
        }

        [Transaction]
        private void UpdateItemSupAndGradeItem(Item obj)
        {
            // Single quotes are doubled because both values are placed inside quoted SQL literals
            // below. For example, O'K becomes O''K.
            string itemId = (obj.Id ?? "").Replace("'", "''");
            string supplierId = (obj.SupplierId ?? "").Replace("'", "''");
            EntityParams ep = new EntityParams();
            ep.SqlFilter = " 1=1 and a.ItemId ='" + itemId + "' and a.SupplierId ='" + supplierId + "'";
            var ilist = Session.ListByParams<ItemSup>(ep);
            // With no row for this item and supplier, a new master row is inserted with the item's
            // purchase price.
            if (ilist.Count == 0)
            {
                ItemSup itemSup = new ItemSup();
                itemSup.ItemId = obj.Id;
                itemSup.MasterFlag = true;
                itemSup.SupplierId = obj.SupplierId;
                itemSup.PurchasePrice = obj.PurchasePrice;
                Session.Insert(itemSup);
            }
            else
            {
                // When rows exist, only the first is updated. It becomes master and takes the
                // current purchase price.
                ItemSup itemSup = ilist[0];
                itemSup.MasterFlag = true;
                itemSup.PurchasePrice = obj.PurchasePrice;
                itemSup.ItemId = obj.Id;
                itemSup.SupplierId = obj.SupplierId;
                Session.Update(itemSup);
            }
            var ep2 = new EntityParams();
            // Handles every other supplier row for the item.
            ep2.SqlFilter = " 1=1 and a.ItemId ='" + itemId + "' and a.SupplierId <>'" + supplierId + "'";
            var allist = Session.ListByParams<ItemSup>(ep2);
            foreach (var i in allist)
            {
                // Trace: SellWay "C" deletes every other supplier row. Otherwise a row is deleted
                // only when the DAO reports its supplier as consign, and the rest stay with
                // MasterFlag false.
                if (obj.SellWay == "C" || (Get<ItemDao>().IsSuppierConsign(i.SupplierId))) 
                {
                    Get<ItemDao>().DeleteItemSup(obj.Id, i.SupplierId);
                }
                else
                {
                    i.MasterFlag = false;
                    Session.Update(i);
                }
            }
            //修改商品子组
            EntityParams ep1 = new EntityParams();
            // Child items are those whose ParentId equals this item's id.
            ep1.SqlFilter = " 1=1 and a.ParentId ='" + itemId + "'";
            var itemList = Session.ListByParams<Item>(ep1);
            if (itemList.Count != 0)
            {
                foreach (var item in itemList)
                {
                    // Children take the parent's classification, units, tax and flag fields.
                    // Prices, VIP prices, StockFlag and ItemStatus are not copied, so children
                    // keep their own values for those.
                    item.SellWay = obj.SellWay;
                    item.UnitId = obj.UnitId;
                    item.ItemClsId = obj.ItemClsId;
                    item.ItemBrandId = obj.ItemBrandId;
                    item.SupplierId = obj.SupplierId;

                    //辅助信息设置
                    item.PickUpType = obj.PickUpType;
                    item.PurchaseUnit = obj.PurchaseUnit;
                    item.PurchaseUnitFactor = obj.PurchaseUnitFactor;
                    item.SalesUnit = obj.SalesUnit;
                    item.SalesUnitFactor = obj.SalesUnitFactor;
                    item.DeliveryUnit = obj.DeliveryUnit;
                    item.DeliveryUnitFactor = obj.DeliveryUnitFactor;

                    item.RetailSetPriceFlag = obj.RetailSetPriceFlag;

                    item.ServesItemFlag = obj.ServesItemFlag;

                    item.PurchaseTaxRate = obj.PurchaseTaxRate;
                    item.SalesTaxRate = obj.SalesTaxRate;

                    item.ShelfLife = obj.ShelfLife;
                    //常规设置
                    item.BranchPriceAdjustFlag = obj.BranchPriceAdjustFlag;
                    item.POSDiscountFlag = obj.POSDiscountFlag;
                    item.POSPresentFlag = obj.POSPresentFlag;
                    item.POSSwapFlag = obj.POSSwapFlag;
                    item.POSSwapDays = obj.POSSwapDays;
                    item.PoolRate = obj.PoolRate;
                    //积分设置    
                    item.IntegralFlag = obj.IntegralFlag;
                    item.IntegralScore = obj.IntegralScore;

                    //营业员提成
                    item.AssistantCommissionFlag = obj.AssistantCommissionFlag;
                    item.AssistantCommissionRate = obj.AssistantCommissionRate;
                    item.AssistantCommissionAmt = obj.AssistantCommissionAmt;

                    item.ThirdPartyID = obj.ThirdPartyID;
                    item.Property1 = obj.Property1;
                    item.Property2 = obj.Property2;
                    item.Property3 = obj.Property3;
                    item.Property4 = obj.Property4;
                    item.Property5 = obj.Property5;
                    item.Property6 = obj.Property6;
                    //生鲜商品
                    item.GradeItemFlag = obj.GradeItemFlag;

                    item.CardPaymentFlag = obj.CardPaymentFlag;

                    item.AllowPromotionFlag = obj.AllowPromotionFlag;

                    // ParentId is written back with the same id that selected the child.
                    item.ParentId = obj.Id;
                    Session.Update(item);
                }
            }

        }

        [Transaction]
        public virtual void UpdateItemByParentId(Item obj)
        {
            // Quote doubling works as in UpdateItemSupAndGradeItem, because the values go into
            // quoted literals.
            string itemId = (obj.Id ?? "").Replace("'", "''");
            string supplierId = (obj.SupplierId ?? "").Replace("'", "''");
            EntityParams ep = new EntityParams();
            ep.SqlFilter = " 1=1 and a.ItemId ='" + itemId + "' and a.SupplierId ='" + supplierId + "'";
            var ilist = Session.ListByParams<ItemSup>(ep);
            // The master row is created or updated exactly as in UpdateItemSupAndGradeItem.
            if (ilist.Count == 0)
            {
                ItemSup itemSup = new ItemSup();
                itemSup.ItemId = obj.Id;
                itemSup.MasterFlag = true;
                itemSup.SupplierId = obj.SupplierId;
                itemSup.PurchasePrice = obj.PurchasePrice;
                Session.Insert(itemSup);
            }
            else
            {
                ItemSup itemSup = ilist[0];
                itemSup.MasterFlag = true;
                itemSup.PurchasePrice = obj.PurchasePrice;
                itemSup.ItemId = obj.Id;
                itemSup.SupplierId = obj.SupplierId;
                Session.Update(itemSup);
            }
            var ep2 = new EntityParams();
            ep2.SqlFilter = " 1=1 and a.ItemId ='" + itemId + "' and a.SupplierId <>'" + supplierId + "'";
            var allist = Session.ListByParams<ItemSup>(ep2);
            // Unlike the Update override, other suppliers are only demoted, never deleted, and
            // child items are not touched.
            foreach (var i in allist)
            {
                i.MasterFlag = false;
                Session.Update(i);
            }
            //面向对象修改
            base.Update(obj);
        }


        /// <summary>
        /// 批量修改商品数据 面向过程实现
        /// </summary>
        /// <returns></returns>
        public virtual bool BacthUpdateItem(Item obj, string ids, string integralFlag, string POSPresentFlag, string POSDiscountFlag,
            string POSBargainingFlag, string POSSwapFlag, string RetailSetPriceFlag, string PurchaseTaxRate, string SalesTaxRate, string AssistantCommissionRate, string ShelfLife , string sDisPreDays)
        {
            // Passes the ids list and the new values to the BacthUpdatItem procedure. Flags and
            // rates arrive as strings from the caller, and the rest are read from obj.
            BacthUpdatItem proc = new BacthUpdatItem();
            proc.UpdateIds = ids;
            proc.ItemClsId = obj.ItemClsId;
            proc.ItemBrandId = obj.ItemBrandId;
            proc.IntegralFlag = integralFlag;
            proc.PurchaseTaxRate = PurchaseTaxRate;
            proc.ItemStatus = obj.ItemStatus;
            proc.SalesTaxRate = SalesTaxRate;
            proc.POSPresentFlag = POSPresentFlag;
            proc.AssistantCommissionRate = AssistantCommissionRate;
            proc.UnitId = obj.UnitId;
            proc.POSDiscountFlag = POSDiscountFlag;
            proc.ShelfLife = ShelfLife;
            proc.ValuationFlag = obj.ValuationFlag;
            proc.POSBargainingFlag = POSBargainingFlag;
            proc.PickUpType = obj.PickUpType;
            proc.SupplierId = obj.SupplierId;
            proc.POSSwapFlag = POSSwapFlag;
            proc.RetailSetPriceFlag = RetailSetPriceFlag;
            // The boolean is sent as "1" or "0".
            proc.DisplayObsoleteFlag = obj.DisplayObsoleteFlag ? "1" : "0";
            proc.DeliveryUnitFactor = obj.DeliveryUnitFactor;
            proc.PurchaseUnitFactor = obj.PurchaseUnitFactor;
            proc.SalesUnitFactor = obj.SalesUnitFactor;
            proc.DisPreDays = sDisPreDays;
            // A negative MinRetailPrice is sent as null. Zero and positive values are sent as
            // their text.
            proc.MinRetailPrice = obj.MinRetailPrice < 0 ? null : obj.MinRetailPrice.ToString();
            Session.ExecProc(proc);
            // Only a procedure Result of 1 counts as success. Any other value returns false.
            if (proc.Result == 1) { return true; } else { return false; }
        }

        /// <summary>
        /// 通过商品类型取商品信息数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual DataTable GetItemByItemCls(IPagerInfo info, GetItemByClsParams ps)
        {
            // Maps the class-based search parameters onto GetItemByCls.
            GetItemByCls getItemByCls = new GetItemByCls();
            getItemByCls.SheetId = ps.SheetId;
            getItemByCls.SheetType = ps.SheetType;
            getItemByCls.ItemClsIdStr = ps.ItemClsIdStr;
            getItemByCls.ItemId = ps.ItemId;
            getItemByCls.ItemClsId = ps.ItemClsId;
            getItemByCls.ItemName = ps.ItemName;
            getItemByCls.Barcode = ps.Barcode;
            getItemByCls.MnemonicCode = ps.MnemonicCode;
            getItemByCls.ItemBrandId = ps.ItemBrandId;
            getItemByCls.OperId = ps.OperId;
            getItemByCls.SQL = ps.SQL;
            if (info != null)
            {
                getItemByCls.CurrentPage = info.GetActiveIndex() + 1;
                getItemByCls.PageSize = info.GetPageSize();
            }
            else
            {
                // Without a pager this procedure gets page 1 with 50 rows, not the 0 and 0 used by
                // the other paged lookups.
                getItemByCls.CurrentPage = 1;
                getItemByCls.PageSize = 50;
            }

            DataTable dt = Session.GetProcDataTable(getItemByCls);
            if (info != null)
            {
                info.SetRecordCount(getItemByCls.TotalSize);
            }
            return dt;
        }

        /// <summary>
        /// 得到商品库存数量，已调整数量，盈亏数量表
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetStockQty(string sheetId, string where)
        {
            // Uses DbUtil.ConvertTableFromReader, not the static converter defined in this class.
            return DbUtil.ConvertTableFromReader(
                Get<ItemDao>().GetStockQty(sheetId, where));
        }

        /// <summary>
        /// 得到商品库存数量
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetItemStockQty(string where)
        {
            return DbUtil.ConvertTableFromReader(
                Get<ItemDao>().GetItemStockQty(where));
        }

        /// <summary>
        /// 商品信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual DataTable ListItemByProc(IPagerInfo info, SelectItemParams ps)
        {
            // This is the lookup that SelectItemByProc calls. Unlike ListItemInfoByProc, it passes
            // Mode and reports TotalSize to the pager.
            SelectItem selectItem = new SelectItem();
            selectItem.SheetType = ps.SheetType;
            selectItem.OperId = ps.OperId;
            selectItem.OperBranchId = ps.OperBranchId;
            selectItem.BranchId = ps.BranchId;
            selectItem.SupplierId = ps.SupplierId;
            selectItem.CustomerId = ps.CustomerId;
            selectItem.ItemId = ps.ItemId;
            selectItem.MnemonicCode = ps.MnemonicCode;
            selectItem.Barcode = ps.Barcode;
            selectItem.ItemName = ps.ItemName;
            selectItem.ItemBrandId = ps.ItemBrandId;
            selectItem.ItemClsId = ps.ItemClsId;
            selectItem.VipClsId = ps.VipClsId;
            selectItem.OptionId = ps.OptionId;
            selectItem.IsHasItem = ps.IsHasItem;
            selectItem.DCBranchName = ps.DCBranchName;
            selectItem.Mode = ps.Mode;
            selectItem.SQL = ps.SQL;
            if (info != null)
            {
                selectItem.CurrentPage = info.GetActiveIndex() + 1;
                selectItem.PageSize = info.GetPageSize();
            }
            else
            {
                selectItem.CurrentPage = 0;
                selectItem.PageSize = 0;
            }
            DataTable dt = Session.GetProcDataTable(selectItem);
            if (info != null)
            {
                info.SetRecordCount(selectItem.TotalSize);
            }
            return dt;
        }

        /// <summary>
        /// 得到商品信息
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        public virtual ItemProc ListItemsByProc(GetItemParams ps)
        {
            // Fills GetItem from ps without OptionId, Mode or InPutStr.
            GetItem getItem = new GetItem();
            getItem.SheetType = ps.SheetType;
            getItem.OperId = ps.OperId;
            getItem.OperBranchId = ps.OperBranchId;
            getItem.BranchId = ps.BranchId;
            getItem.SupplierId = ps.SupplierId;
            getItem.CustomerId = ps.CustomerId;
            getItem.ItemId = ps.ItemId;
            getItem.DestBranchId = ps.DestBranchId;
            getItem.ActualQty = ps.ActualQty;
            DataTable dt = Session.GetProcDataTable(getItem);
            // A non-empty procedure Message gives null, but the message itself is not returned to
            // the caller.
            if (!string.IsNullOrEmpty(getItem.Message))
            {
                return null;
            }
            return Session.ListFromTable<ItemProc>(dt)[0];
        }

        /// <summary>
        /// 商品信息
        /// </summary>
        ///<param name="info"></param>
        ///<param name="ps"></param>
        /// <returns></returns>
        public virtual DataTable ListItemIntoByProc(IPagerInfo info, SelectItemParams ps)
        {
            // Same field mapping and paging convention as ListItemByProc, sent to the GetItemInfo
            // procedure without Mode.
            GetItemInfo getItem = new GetItemInfo();
            getItem.SheetType = ps.SheetType;
            getItem.OperId = ps.OperId;
            getItem.OperBranchId = ps.OperBranchId;
            getItem.BranchId = ps.BranchId;
            getItem.SupplierId = ps.SupplierId;
            getItem.CustomerId = ps.CustomerId;
            getItem.ItemId = ps.ItemId;
            getItem.MnemonicCode = ps.MnemonicCode;
            getItem.Barcode = ps.Barcode;
            getItem.ItemName = ps.ItemName;
            getItem.ItemBrandId = ps.ItemBrandId;
            getItem.ItemClsId = ps.ItemClsId;
            getItem.VipClsId = ps.VipClsId;
            getItem.OptionId = ps.OptionId;
            getItem.IsHasItem = ps.IsHasItem;
            getItem.DCBranchName = ps.DCBranchName;
            getItem.SQL = ps.SQL;
            if (info != null)
            {
                getItem.CurrentPage = info.GetActiveIndex() + 1;
                getItem.PageSize = info.GetPageSize();
            }
            else
            {
                getItem.CurrentPage = 0;
                getItem.PageSize = 0;
            }

            DataTable dt = Session.GetProcDataTable(getItem);
            if (info != null)
            {
                info.SetRecordCount(getItem.TotalSize);
            }
            return dt;
        }

        /// <summary>
        /// 更新商品的条码
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="Barcode"></param>
        /// <param name="NewBarcode"></param>
        [Transaction]
        public virtual void UpdateBarcode(string itemId, string Barcode, string NewBarcode)
        {
            // Runs the UpdateBarcode procedure with the old and new barcode. UpdateBarcodeInfo
            // runs the same procedure with the same fields.
            UpdateBarcode sp = new UpdateBarcode();
            sp.ItemId = itemId;
            sp.Barcode = Barcode;
            sp.NewBarcode = NewBarcode;

            Session.ExecProc(sp);
        }

        /// <summary>
        /// 商品多单位
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual DataTable GetItemUnit(string id, string type)
        {
            return DbUtil.ConvertTableFromReader(Get<ItemDao>().GetItemUnit(id, type));
        }

        /// <summary>
        /// 通过条码取商品
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public virtual Item LoadByBarcode(string barcode)
        {
            return Session.SearchBy<Item>("Barcode", barcode);
        }

        /// <summary>
        /// 取得组合商品相关信息
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetItemCombine(IPagerInfo info, string CombineSplitFlag, string ItemId)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetItemCombine(info, CombineSplitFlag, ItemId));
        }


        public virtual string GetItemCombineSXParentId(string ItemId)
        {
            return Get<ItemDao>().GetItemCombineSXParentId(ItemId);
        }



        public virtual string GetMaxItemNo(string no, int autoIdLength)
        {
            return Get<ItemDao>().GetMaxItemNo(no, autoIdLength);
        }

        //根据颜色尺码的默认前缀，查询商品编码最大号
        public virtual string GetMaxItemNoByColorSize(string no, int autoIdLength, int DefaultPrefixlen)
        {
            return Get<ItemDao>().GetMaxItemNoByColorSize(no, autoIdLength, DefaultPrefixlen);
        }

        public virtual string GetMaxBarCode(int autoIdLength = 5)
        {
            return Get<ItemDao>().GetMaxBarCode(autoIdLength);
        }

        public virtual bool IsExistsBarCodeForFreshGoods(string barcode)
        {
            return Get<ItemDao>().IsExistsBarCodeForFreshGoods(barcode);
        }

        public virtual bool IsExistsBarCode(string barcode, string itemid)
        {
            return Get<ItemDao>().IsExistsBarCode(barcode, itemid);
        }

        /// <summary>
        /// 校验生鲜主条码和商品级相等
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public virtual bool IfBarcodeLikeItemId(string itemId, string Barcode)
        {
            return Get<ItemDao>().IfBarcodeLikeItemId(itemId, Barcode);
        }

        public virtual bool IsExistsBarCodeForFreshGoodsByItemId(string barcode, string itemId)
        {
            return Get<ItemDao>().IsExistsBarCodeForFreshGoodsByItemId(barcode, itemId);
        }

        public virtual DataTable LoadPickUpType(string value)
        {
            return DbUtil.ConvertTableFromReader(Get<ItemDao>().LoadPickUpType(value));
        }

        public virtual DataTable GetItemByBranchManageScope(string ItemId, string BranchId)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetItemByBranchManageScope(ItemId, BranchId));
        }
        /// <summary>
        /// 零售导购查找商品信息
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public virtual DataTable GetRetailItem(string branchId, string where)
        {
            return DbUtil.ConvertTableFromReader(
                Get<ItemDao>().GetRetailItem(branchId, where));
        }

        public virtual string GetSupplierIdByItemId(string itemId)
        {
            return Get<ItemDao>().GetSupplierIdByItemId(itemId);
        }

        /// <summary>
        /// 查询商品配送价
        /// </summary>
        /// <returns></returns>
        public virtual double GetDeliveryPrice(string SheetType, string BranchId, string DestBranchId, string ItemId)
        {
            DeliveryPrice deliveryPrice = new DeliveryPrice();
            deliveryPrice.SheetType = SheetType;
            deliveryPrice.BranchId = BranchId;
            deliveryPrice.DestBranchId = DestBranchId;
            deliveryPrice.ItemId = ItemId;
            deliveryPrice.ReturnActualPrice = 0;
            Session.ExecProc(deliveryPrice);
            return Convert.ToDouble(deliveryPrice.ReturnActualPrice);
        }

        /// <summary>
        /// 取得a.首尾码b.商品编码(生鲜)
        /// </summary>
        /// <param name="ProcName"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public virtual string GetGradeItemBarcode(string ProcName, string Barcode = "")
        {
            GradeItemBarcode gradeItemBarcode = new GradeItemBarcode();
            gradeItemBarcode.ProcName = ProcName;
            gradeItemBarcode.Barcode = Barcode;
            Session.ExecProc(gradeItemBarcode);
            return Convert.ToString(gradeItemBarcode.NewBarcode);
        }

        /// <summary>
        /// 判断多条码是否已经存在
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public virtual bool IsExistItemBarcode(string itemId, string Barcode)
        {
            bool isExist = false;
            try
            {
                isExist = Get<ItemDao>().IsExistItemBarcode(itemId, Barcode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isExist;
        }

        /// <summary>
        /// 判断商品是否已有库存流水
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public virtual bool IsExistItemIdInStockFlow(string itemId)
        {
            return Get<ItemDao>().IsExistItemIdInStockFlow(itemId);
        }

        public virtual int GetIs1VNById(string Id)
        {
            return Get<ItemDao>().GetIs1VNById(Id);
        }

        /// <summary>
        /// 根据ID查询信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual DataTable GetItemById(string Id)
        {
            return DbUtil.ConvertTable(
                Get<ItemDao>().GetItemById(Id));
        }

        /// <summary>
        /// 取得进货价
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public virtual double GetPurchasePrice(string ItemId, string Barcode, string SupplierId)
        {
            return Get<ItemDao>().GetPurchasePrice(ItemId, Barcode, SupplierId);
        }

        /// <summary>
        /// 批量修改商品信息
        /// </summary>
        /// <returns></returns>
        public virtual void SaveBatchUpdateItem(Dictionary<string, string> dict)
        {
            Get<ItemDao>().SaveBatchUpdateItem(dict);
        }

        public virtual int ShelfLife(string Id)
        {
            return Get<ItemDao>().ShelfLife(Id);
        }

        /// <summary>
        /// 取得商品编号及条形码
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual DataTable GetItemIdBarcode(string ItemId, bool isPromotionSheet = false, string manageScopeBranchId = "", string sheetType = "")
        {
            return DbUtil.ConvertTable(
                Get<ItemDao>().GetItemIdBarcode(ItemId, isPromotionSheet, manageScopeBranchId, sheetType));
        }

        public virtual DataTable GetChildItemBarcode(string ItemId)
        {
            return DbUtil.ConvertTable(
                Get<ItemDao>().GetChildItemBarcode(ItemId));
        }

        //是否存在组合
        public virtual bool IsExitChildItem(string barCode)
        {
            // Only a five-character barcode ending in "0" is looked up. For example, "12340" is
            // checked against the child-item count, while "12345", an empty value or a
            // six-character barcode returns false at once.
            if (string.IsNullOrEmpty(barCode) || barCode.Length != 5 || (barCode.Substring(barCode.Length - 1) != "0"))
            {
                return false;
            }
            // Any count above zero means a child item exists for this barcode.
            if (Get<ItemDao>().GetChildItemCount(barCode) > 0)
            {
                return true;
            }
            return false;
        }

        //获取分店商品售价
        public virtual string GetItemBranchRetailPrice(string BranchId, string ItemId, string BarCode = "")
        {
            return Get<ItemDao>().GetItemBranchRetailPrice(BranchId, ItemId, BarCode);
        }

        /// <summary>
        /// 得到颜色名称
        /// </summary>
        /// <returns></returns>
        public virtual string ColourName(string DressColourId)
        {
            EntityParams ep = new EntityParams();
            // The colour id goes through SqlUtil.GetSQLValue and is matched within DictType
            // 'DressColour'.
            ep.SqlFilter = " a.DictType='DressColour' and a.OptionId = " + SqlUtil.GetSQLValue(DressColourId);

            List<Model.BaseInfo.Dictionary> dirc = DictionaryBiz.Proxy.ListByParams(ep);
            if (dirc.Count > 0)
            {
                // The first match's OptionName is returned, and "" when there is no match.
                return dirc[0].OptionName;
            }
            return "";
        }

        /// <summary>
        /// 得到尺码名称
        /// </summary>
        /// <returns></returns>
        public virtual string SizeName(string DressSize)
        {
            EntityParams ep = new EntityParams();
            // Same lookup as ColourName, within DictType 'DressSize'.
            ep.SqlFilter = " a.DictType='DressSize' and a.OptionId = " + SqlUtil.GetSQLValue(DressSize);

            List<Model.BaseInfo.Dictionary> dirc = DictionaryBiz.Proxy.ListByParams(ep);
            if (dirc.Count > 0)
            {
                return dirc[0].OptionName;
            }
            return "";
        }

        public virtual bool IsItemId(string itemId)
        {
            return Get<ItemDao>().IsItemId(itemId);
        }

        /// <summary>
        /// 得到总库存(总店+所有分店)
        /// </summary>
        /// <returns></returns>
        public virtual double ItemIdStockQtys(string itemId)
        {
            return Get<ItemDao>().ItemIdStockQtys(itemId);
        }

        public virtual bool IsExistsMutilBarCode(string itemId, string barcode)
        {
            return Get<ItemDao>().IsExistsMutilBarCode(itemId, barcode);
        }

        public virtual bool IsExistsBarCodeUnit(string barcode, string itemId = "")
        {
            return Get<ItemDao>().IsExistsBarCodeUnit(barcode, itemId);
        }

        public virtual string GetSameBarCode()
        {
            return Get<ItemDao>().GetSameBarCode();
        }

        /// <summary>
        /// 获取商品的最近的往来销售日期
        /// </summary>
        /// <param name="itemId">商品ID</param>
        /// <returns></returns>
        public virtual string GetItemLastSaleDate(string itemId)
        {
            return Get<ItemDao>().GetItemLastSaleDate(itemId);
        }

        /// <summary>
        /// 获取供应商的最近的付款时间
        /// </summary>
        /// <param name="supplierId">供应商ID</param>
        /// <returns></returns>
        public virtual string GetAlliedSupplierLastPayDate(string supplierId)
        {
            return Get<ItemDao>().GetAlliedSupplierLastPayDate(supplierId);
        }

        /// <summary>
        /// 是否存在联营singleSupp单据未结算
        /// </summary>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public virtual bool IsExistAlliedSupplierUnSettledAccount(string supplierId)
        {
            return Get<ItemDao>().IsExistAlliedSupplierUnSettledAccount(supplierId);
        }

        /// <summary>
        /// 是否存在supp单据未结算
        /// </summary>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public virtual bool IsExistSupplierUnSettledAccount(string supplierId)
        {
            return Get<ItemDao>().IsExistSupplierUnSettledAccount(supplierId);
        }

        /// <summary>
        /// 是否存在agent单据未结算
        /// </summary>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public virtual bool IsExistSupplierUnSettledAgentAccount(string supplierId)
        {
            return Get<ItemDao>().IsExistSupplierUnSettledAgentAccount(supplierId);
        }

        /// <summary>
        /// 更新【供应商属性】！！！
        /// </summary>
        /// <param name="supplierId"></param>
        /// <param name="sellWay"></param>
        public virtual void UpdateItemSellWay(string supplierId, string sellWay)
        {
            Get<ItemDao>().UpdateItemSellWay(supplierId, sellWay);
        }

        /// <summary>
        /// 判断商品编号是否存在
        /// </summary>
        /// <param name="id"></param>
        public virtual bool IsExistIdNew(string id)
        {
            return Get<ItemDao>().IsExistIdNew(id);
        }

        public virtual DataTable IdInSheetExist(string id)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().IdInSheetExist(id));
        }

        public virtual DataTable IsInItemCombineExist(string id)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().IsInItemCombineExist(id));
        }

        /// <summary>
        /// 模式问题查询报表
        /// </summary>
        /// <param name="MainProviderId"></param>
        /// <param name="BrandId"></param>
        /// <param name="TypeId"></param>
        /// <param name="IName"></param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public virtual DataTable ModifyItemToBOMFQuery(string MainProviderId, string BrandId, string TypeId, string IName, string BeginDate, string EndDate)
        {
            // Uses this class's own static converter below, not DbUtil's.
            return ConvertTableFromReader(
                Get<ItemDao>().ModifyItemToBOMFQuery(MainProviderId, BrandId, TypeId, IName, BeginDate, EndDate));
        }

        /// <summary>
        /// Copies a data reader into a DataTable whose columns follow the reader's schema. A reader
        /// with no schema produces a one-row RowsAffected table instead.
        /// </summary>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            DataTable dt = new DataTable();
            dt.Columns.Clear();

            DataTable dtSchema = reader.GetSchemaTable();
            if (dtSchema != null)
            {
                for (int i = 0; i < dtSchema.Rows.Count; i++)
                {
                    DataRow dr = dtSchema.Rows[i];
                    // Each schema row supplies the column name and the .NET type, so the DataTable
                    // columns are typed to match the result.
                    DataColumn col = new DataColumn((string)dr["ColumnName"],
                        (Type)dr["DataType"]);
                    dt.Columns.Add(col);
                }

                while (reader.Read())
                {
                    DataRow row = dt.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Values are copied by position, so column i of the table matches field i
                        // of the reader.
                        row[i] = reader.GetValue(i);
                    }
                    dt.Rows.Add(row);
                }
            }
            else
            {
                // With no schema the table has a single RowsAffected column holding
                // reader.RecordsAffected.
                DataColumn col = new DataColumn("RowsAffected");
                dt.Columns.Add(col);

                DataRow row = dt.NewRow();
                row[0] = reader.RecordsAffected;
                dt.Rows.Add(row);
            }

            // AcceptChanges marks every added row as Unchanged, so the returned table reports no
            // pending changes.
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// 建立临时表
        /// </summary>
        /// <param name="sql"></param>
        public virtual void CreateTempTable(string sql)
        {
            Get<ItemDao>().CreateTempTable(sql);
        }

        [Transaction]
        public virtual void InsertCS(Item obj)
        {
            // Stores only the unit row for obj.Id and the colour-size children. obj itself and its
            // own supplier and branch rows are not inserted here.
            ItemUnit itemUnit = new ItemUnit();
            itemUnit.ItemId = obj.Id;
            itemUnit.StockFlag = true;
            itemUnit.UnitFactor = 1;
            itemUnit.UnitId = obj.UnitId;
            itemUnit.PurchaseFlag = true;

            Session.Insert(itemUnit);
            List<BranchItem> branchItemModel = new List<BranchItem>();
            EntityParams ep = new EntityParams();
            string SqlFilter = " 1=1 and a.ItemId=" + SqlUtil.GetSQLValue(obj.Id);
            ep.SqlFilter = SqlFilter;
            // The parent's existing branch rows are loaded once and copied onto every child below.
            branchItemModel = BranchItemBiz.Proxy.ListByParams(ep);


            List<ItemSup> itemSupModel = new List<ItemSup>();
            EntityParams ep1 = new EntityParams();
            string SqlFilter1 = " 1=1 and a.ItemId=" + SqlUtil.GetSQLValue(obj.Id);
            ep1.SqlFilter = SqlFilter1;
            // The parent's existing supplier rows are also loaded once, so children copy the
            // supplier rows as already stored, not obj.SupplierId.
            itemSupModel = ItemSupBiz.Proxy.ListByParams(ep1);

            if (obj.ItemColourSizeList != null)
            {
                foreach (var colourSize in obj.ItemColourSizeList)
                {
                    Item item = new Item();
                    item.Id = colourSize.Id;
                    item.Name = colourSize.Name;
                    item.Barcode = colourSize.Barcode;
                    item.ColourOptionId = colourSize.ColourOptionId;
                    item.SizeOptionId = colourSize.SizeOptionId;
                    item.Size = obj.Size;
                    item.MnemonicCode = obj.MnemonicCode;
                    item.SubName = colourSize.Name;
                    item.SellWay = obj.SellWay;

                    item.UnitId = obj.UnitId;
                    item.ItemClsId = obj.ItemClsId;
                    item.ItemBrandId = obj.ItemBrandId;
                    item.SupplierId = obj.SupplierId;
                    item.StockFlag = obj.StockFlag;
                    item.ItemStatus = obj.ItemStatus;
                    item.MinRetailPrice = obj.MinRetailPrice;

                    //辅助信息设置
                    item.PickUpType = obj.PickUpType;

                    item.PurchaseUnit = obj.PurchaseUnit;
                    item.PurchaseUnitFactor = obj.PurchaseUnitFactor;
                    item.SalesUnit = obj.SalesUnit;
                    item.SalesUnitFactor = obj.SalesUnitFactor;
                    item.DeliveryUnit = obj.DeliveryUnit;
                    item.DeliveryUnitFactor = obj.DeliveryUnitFactor;

                    item.RetailSetPriceFlag = obj.RetailSetPriceFlag;

                    item.ServesItemFlag = obj.ServesItemFlag;

                    item.PurchaseTaxRate = obj.PurchaseTaxRate;
                    item.SalesTaxRate = obj.SalesTaxRate;

                    item.ShelfLife = obj.ShelfLife;
                    //常规设置
                    item.BranchPriceAdjustFlag = obj.BranchPriceAdjustFlag;
                    item.POSDiscountFlag = obj.POSDiscountFlag;
                    item.POSBargainingFlag = obj.POSBargainingFlag;
                    item.POSPresentFlag = obj.POSPresentFlag;
                    item.POSSwapFlag = obj.POSSwapFlag;
                    item.POSSwapDays = obj.POSSwapDays;
                    item.PoolRate = obj.PoolRate;
                    //积分设置    
                    item.IntegralFlag = obj.IntegralFlag;
                    item.IntegralScore = obj.IntegralScore;

                    //营业员提成
                    item.AssistantCommissionFlag = obj.AssistantCommissionFlag;
                    item.AssistantCommissionRate = obj.AssistantCommissionRate;
                    item.AssistantCommissionAmt = obj.AssistantCommissionAmt;

                    item.ThirdPartyID = obj.ThirdPartyID;
                    item.Property1 = obj.Property1;
                    item.Property2 = obj.Property2;
                    item.Property3 = obj.Property3;
                    item.Property4 = obj.Property4;
                    item.Property5 = obj.Property5;
                    item.Property6 = obj.Property6;

                    //会员价
                    item.VipPrice = obj.VipPrice;
                    item.VipPrice4 = obj.VipPrice4;
                    item.VipPrice2 = obj.VipPrice2;
                    item.VipPrice3 = obj.VipPrice3;
                    item.VipPrice5 = obj.VipPrice5;

                    //价格管理
                    item.PurchasePrice = obj.PurchasePrice;
                    item.SalesPrice = obj.SalesPrice;
                    item.RetailPrice = obj.RetailPrice;
                    item.DeliveryPrice = obj.DeliveryPrice;

                    item.GradeItemFlag = obj.GradeItemFlag;
                    //审计信息
                    item.OperDate = DateTime.Now;
                    item.ModifyDate = DateTime.Now;
                    item.OperId = obj.OperId;
                    item.ModifyOper = obj.ModifyOper;
                    item.ValuationFlag = obj.ValuationFlag;
                    item.LastPurchasePrice = obj.LastPurchasePrice;

                    item.LastPurchaseDate = obj.LastPurchaseDate;
                    item.ProductPlace = obj.ProductPlace;

                    // A duplicate child id throws before any of that child's supplier, branch or
                    // scope rows are written.
                    if (ItemBiz.Proxy.IsExistIdNew(item.Id))
                    {
                        throw new Exception("商品编码[" + item.Id + "]已经存在,不允许重复。");
                    }

                    if (itemSupModel != null && itemSupModel.Count > 0)
                    {
                        // Each stored supplier row is copied with its MasterFlag and
                        // PurchasePrice, so the child keeps the parent's master and non-master
                        // pattern.
                        foreach (ItemSup itemSup in itemSupModel)
                        {

                            ItemSup itemSup6 = new ItemSup();
                            itemSup6.ItemId = colourSize.Id;
                            itemSup6.MasterFlag = itemSup.MasterFlag;
                            itemSup6.SupplierId = itemSup.SupplierId;
                            itemSup6.PurchasePrice = itemSup.PurchasePrice;
                            Session.Insert(itemSup6);

                        }

                    }
                    if (branchItemModel != null && branchItemModel.Count > 0)
                    {
                        // Each branch row is copied with its prices, VIP prices and ItemStatus
                        // under the child's id.
                        foreach (BranchItem BranchItem in branchItemModel)
                        {
                            BranchItem BranchItem1 = new BranchItem();
                            BranchItem1.ItemId = colourSize.Id;
                            BranchItem1.BranchId = BranchItem.BranchId;
                            BranchItem1.DeliveryPrice = BranchItem.DeliveryPrice;
                            BranchItem1.PurchasePrice = BranchItem.PurchasePrice;
                            BranchItem1.SalesPrice = BranchItem.SalesPrice;
                            BranchItem1.RetailPrice = BranchItem.RetailPrice;
                            BranchItem1.VipPrice = BranchItem.VipPrice;
                            BranchItem1.VipPrice2 = BranchItem.VipPrice2;
                            BranchItem1.VipPrice3 = BranchItem.VipPrice3;
                            BranchItem1.VipPrice4 = BranchItem.VipPrice4;
                            BranchItem1.VipPrice5 = BranchItem.VipPrice5;
                            BranchItem1.ItemStatus = BranchItem.ItemStatus;



                            Session.Insert(BranchItem1);
                        }
                    }
                    List<string> branchids = new List<string>();

                    //得到包含该商品的管理范围
                    DataTable dt = BranchManageScopeBiz.Proxy.GetScopeByItem(obj.Id);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            branchids.Add(Convert.ToString(dr["Id"]));
                        }
                        if (branchids != null && branchids.Count > 0)
                        {
                            //管理范围中有商品
                            BranchManageScopeBiz.Proxy.CheckManageScopeAndInsert(item.Id, branchids);
                        }

                    }
                    // The child item row is inserted after its supplier, branch and scope rows.
                    Session.Insert(item);
                }
            }
        }

        /// <summary>
        /// 通过商品editId复制时判断商品是否发生过销售
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public virtual bool IsExistsSales(string itemId)
        {
            return Get<ItemDao>().IsExistsSales(itemId);
        }

        /// <summary>
        /// 取商品门店指定流水光盘
        /// </summary>
        /// <param name="itemid">商品ID</param>
        /// <param name="branchid">门店ID</param>
        public virtual DataTable GetItemPriceByBranch(string itemid, string branchid)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetItemPriceByBranch(itemid, branchid));
        }

        /// <summary>
        /// 取商品门店指定流水光盘（联营类型）
        /// </summary>
        /// <param name="itemid">商品ID</param>
        /// <param name="branchid">门店ID</param>
        public virtual DataTable GetItemAlliedShopPriceByBranch(string itemid, string branchid)
        {
            return DbUtil.ConvertTableFromReader(Get<ItemDao>().GetItemAlliedShopPriceByBranch(itemid, branchid));
        }

        /// <summary>
        /// 取商品门店多条码指定流水光盘
        /// </summary>
        /// <param name="itemid">商品ID</param>
        /// <param name="branchid">门店ID</param>
        public virtual DataTable GetItemBarcodeUnitPriceByBranch(string itemid, string branchid)
        {
            return DbUtil.ConvertTableFromReader(Get<ItemDao>().GetItemBarcodeUnitPriceByBranch(itemid, branchid));
        }

        /// <summary>
        /// 取商品中心库指定流水光盘
        /// </summary>
        /// <param name="itemid">商品ID</param>
        /// <param name="branchid">门店ID</param>
        public virtual double GetItemPurchasePriceByBranch(string itemid, string branchid, string barcode)
        {
            return Get<ItemDao>().GetItemPurchasePriceByBranch(itemid, branchid, barcode);
        }


        public virtual DataTable GetItemStockByItemID(string itemid)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetItemStockByItemID(itemid));
        }

        public virtual bool ItemStockIsZero(string itemid)
        {
            return Get<ItemDao>().ItemStockIsZero(itemid);
        }

        public virtual void InitDeliveryAmt()
        {
            // The DAO initialisation runs only while no item with id "000000" exists.
            if (!IsExistIdNew("000000"))
                Get<ItemDao>().InitDeliveryAmt();
        }

        public virtual DataTable GetSupplierForId(string itemId)
        {
            return Get<ItemDao>().GetSupplierForId(itemId);
        }

        public virtual List<Item> GetItemInIds(string[] ids)
        {
            // Loads the items whose keys are in ids, passing null as the second argument of
            // ListIn.
            return Session.ListIn<Item>(ids, null);
        }

        public virtual DataTable GetListItembyParam(string param, string paramValue)
        {
            return Get<ItemDao>().GetListItembyParam(param, paramValue);
        }

        /// <summary>
        /// 根据ids批量修改商品的线电单标识
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="value"></param>
        public virtual void UpdateItemEVTATIXFlagByIds(string ids, string value)
        {
            Get<ItemDao>().UpdateItemEVTATIXFlagByIds(ids, value);
        }
        /// <summary>
        /// 批量修改线电单标识及大店分店库存底线
        /// </summary>
        /// <param name="list"></param>
        public virtual void UpdateItemEVTATIXFlagAndEVTATIXLimitStockQtyById(List<Item> list)
        {
            Get<ItemDao>().UpdateItemEVTATIXFlagAndEVTATIXLimitStockQtyById(list);
        }
        /// <summary>
        ///  查询流通量=中央库库存+分店库存
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual double GetItemStockQtyTotal(string ItemId, string BranchIds)
        {
            return Get<ItemDao>().GetItemStockQtyTotal(ItemId, BranchIds);
        }

        /// <summary>
        /// 商品批次管理数据初始化
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="ItemId"></param>
        /// <param name="OperId"></param>
        public virtual void BatchManagementStock(string Type, string ItemId,string OperId)
        {
            // Fills the procedure with the type, item and operator and runs it with no result read
            // back.
            Bi_Pr_Init_BatchManagementStock bma = new Bi_Pr_Init_BatchManagementStock();
            bma.Type = Type;
            bma.ItemId = ItemId;
            bma.OperId = OperId;

            Session.ExecProc(bma);
        }

        /// <summary>
        /// 获取商品批次
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="BranchId"></param>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual string GeBatchId(string Type,string BranchId="",string ItemId="")
        {
            Sys_Pr_Get_BatchId BatchId = new Sys_Pr_Get_BatchId();
            BatchId.Type = Type;
            BatchId.BranchId = BranchId;
            BatchId.ItemId = ItemId;

            Session.ExecProc(BatchId);

            // The batch id is read from the procedure's output after execution.
            return Convert.ToString(BatchId.BatchId);
        }
        /// <summary>
        /// 判断批次号是否存在
        /// </summary>
        /// <param name="BatchId"></param>
        /// <returns></returns>
        public virtual bool CheckBatchId(string BatchId, string BranchId)
        {
            return Get<ItemDao>().CheckBatchId(BatchId, BranchId);
        }

        public virtual DataTable GetItemListTable(string OutSideItemList)
        {
            return Get<ItemDao>().GetItemListTable(OutSideItemList);
        }

        /// <summary>
        /// 根据商品ID查询商品是否是平均法
        /// </summary>
        /// <returns></returns>
        public virtual string GetItemValuationFlag(string ItemId)
        {
            return Get<ItemDao>().GetItemValuationFlag(ItemId);
        }

        //生鲜推荐调拨商品
        public virtual bool IsFreshCutItem(string itemid, string Type = "0")
        {
            return Get<ItemDao>().IsFreshCutItem(itemid, Type);
        }

        /// <summary>
        /// 检测商品编码是不是稀奇古怪，要不是把条码填到商品级去了
        /// </summary>
        public virtual bool IsItemBarcodeUnit(string itemid)
        {
            return Get<ItemDao>().IsItemBarcodeUnit(itemid);
        }

        /// <summary>
        /// 根据Id或Name取得单位
        /// </summary>
        /// <param name="unitIdName"></param>
        /// <returns></returns>
        public virtual DataTable GetUnitsByIdOrName(string unitIdName)
        {
            return DbUtil.ConvertTable(
                Get<ItemDao>().GetUnitsByIdOrName(unitIdName));
        }

        public virtual DataTable GetItemDtByBarcode(List<string> dic)
        {
            DataTable dt = new DataTable();
            IDataReader reader = Get<ItemDao>().GetItemDtByBarcode(dic);
            // A null reader gives an empty DataTable without columns instead of a converted
            // result.
            if (reader == null) return dt;
            return DbUtil.ConvertTable(reader);
        }

        /// <summary>
        /// 取得所有商品信息
        /// </summary>
        /// <returns></returns>
        public virtual List<Item> ListAll()
        {
            return Session.ListAll<Item>();
        }

        /// <summary>
        /// 获已存在商品单位页面显示的格式。
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="SalesUnitflag"></param>
        /// <param name="PurchaseUnitflag"></param>
        /// <param name="ItemBarcodeflag"></param>
        /// <returns></returns>
        public virtual DataTable GetItemUnits(string ItemId, bool SalesUnitflag = true, bool PurchaseUnitflag = true, bool ItemBarcodeflag = true, bool DeliveryUnitflag = false)
        {
            return Get<ItemDao>().GetItemUnits(ItemId, SalesUnitflag, PurchaseUnitflag, ItemBarcodeflag, DeliveryUnitflag);
        }

        public virtual DataTable GetItemUnitsData(string ItemId)
        {
            return Get<ItemDao>().GetItemUnitsData(ItemId);
        }

        public virtual DataTable GetItemPurchaseUnits(string itemId)
        {
            return Get<ItemDao>().GetItemPurchaseUnits(itemId);
        }

        #region 选择单位显示价格信息

        /// <summary>
        /// 选择单位显示价格信息
        /// </summary>
        /// <param name="OperId"></param>
        /// <param name="OperBranchId"></param>
        /// <param name="Request_SheetType"></param>
        /// <param name="Request_BranchId"></param>
        /// <param name="Request_CustomerId"></param>
        /// <param name="Request_SupplierId"></param>
        /// <param name="Request_DCBranchId"></param>
        /// <param name="itemid"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public virtual ItemProc SelectItemUnit(string OperId, string OperBranchId, string Request_SheetType,
            string Request_BranchId, string Request_CustomerId, string Request_SupplierId, string Request_DCBranchId, string itemid, string unitId)
        {
            // barcodeUnitModel stays null unless the selected unit has a barcode-unit price
            // record. When it is set, its id, barcode, unit and prices replace the item-level
            // values below.
            ItemBarcodeUnit barcodeUnitModel = null;
            //自动采购单  采购时调单据类型改为 PF(采购申请)加入对应的自动采购单单据类型
            if (Request_SheetType == SheetTypeEnum.PO && DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AutoPurchase_Self", "0") == "1")
            {
                // With Purchase_AutoPurchase_Self set to "1", a PO request is handled as PF from
                // here on, including all type lists below.
                Request_SheetType = SheetTypeEnum.PF;
            }
            if (Request_SheetType == SheetTypeEnum.PI && DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AutoPurchase_Self", "0") == "1")
            {
                Request_SheetType = SheetTypeEnum.PE;
            }
            // PZ is rewritten after the two auto-purchase checks, so a PZ request ends as PO, not
            // PF, even when that setting is "1".
            if (Request_SheetType == SheetTypeEnum.PZ)
            {
                Request_SheetType = SheetTypeEnum.PO;
            }
            // Looks up the barcode tied to this item and unit. An empty result means no
            // barcode-unit price lookup is made for the types listed below.
            string Barcode = UnitBiz.Proxy.GetBarcodeByUnitId(itemid, unitId);

            #region 取商品多单位信息
            string[] types = new string[] { 
                SheetTypeEnum.PO, SheetTypeEnum.PI, SheetTypeEnum.GI, SheetTypeEnum.PY,//采购单 ,采购单退货 ,组拆单, 采购委外单
                SheetTypeEnum.RO, SheetTypeEnum.PZ, SheetTypeEnum.IO, SheetTypeEnum.SI,//调拨单 ,采购直通单 ,盘点单, 销售单
                SheetTypeEnum.PA, SheetTypeEnum.RI, SheetTypeEnum.SO, SheetTypeEnum.SR,//组合促销单 ,调拨退库单 ,销售出库单, 销售退库单
                SheetTypeEnum.PF, SheetTypeEnum.PE, SheetTypeEnum.BJ, SheetTypeEnum.XJ,//采购申请 ,采购直通 ,比价单, 询价单
                SheetTypeEnum.ZC, SheetTypeEnum.ZP, SheetTypeEnum.PQ, SheetTypeEnum.PJ,//直调单 ,直通单 ,采购预留, 采购报价
                SheetTypeEnum.VD, SheetTypeEnum.SA,                                    //积分调整单、销售换单
                SheetTypeEnum.DS,SheetTypeEnum.DI,SheetTypeEnum.DQ,SheetTypeEnum.DP,   //门店配送出库
                SheetTypeEnum.IU,                                                      //报损单
            };
            // For the listed sheet types, the price comes from the request branch.
            if (!string.IsNullOrEmpty(Barcode) && types.Contains(Request_SheetType))
            {
                barcodeUnitModel = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(Request_SheetType, Barcode, Request_BranchId, Request_SupplierId, Request_CustomerId);
            }
            else
            {
                // DR, TA and TB use the distribution branch instead. This else branch is also
                // reached when Barcode is empty.
                if (new[] { SheetTypeEnum.DR, SheetTypeEnum.TA, SheetTypeEnum.TB }.Contains(Request_SheetType))
                {
                    barcodeUnitModel = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(Request_SheetType, Barcode, Request_DCBranchId, Request_SupplierId, Request_CustomerId);
                }
            }
            #endregion

            // A barcode unit fixes the item id. Otherwise the input is resolved through GetItemId
            // and trimmed.
            string matchedItemId = barcodeUnitModel == null ? ItemBiz.Proxy.GetItemId(itemid).Trim() : barcodeUnitModel.ItemId;
            if (string.IsNullOrEmpty(matchedItemId))
            {
                return null;
            }
            string Message;
            SysSetting ss = SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", "");
            // The supplier restriction is off ("0") when the Purchase_Manage_ItemSup setting is
            // absent.
            string Value = "0";
            if (ss != null)
            {
                Value = ss.Value;
            }

            // The supplier id is passed only when that setting is "1", so by default the item
            // lookup ignores the supplier.
            ItemProc itemProc = ItemBiz.Proxy.SelectItemByProc(Request_SheetType, OperId, OperBranchId, Request_BranchId, Request_DCBranchId, Value == "1" ? Request_SupplierId : "",
            Request_CustomerId, matchedItemId, null, 0, "", out Message);
            // For PO, PI, RO, GI, PY and XJ a lookup message, such as the pre-obsolete refusal,
            // does not stop processing. Every other type returns null on any message.
            if (!string.IsNullOrEmpty(Message) && Message != "" && !new[] { SheetTypeEnum.PO, SheetTypeEnum.PI, SheetTypeEnum.RO, SheetTypeEnum.GI, SheetTypeEnum.PY, SheetTypeEnum.XJ }.Contains(Request_SheetType))
            {
                return null;
            }

            ItemProc itemproc = null;

            if (Request_SheetType == SheetTypeEnum.DS || Request_SheetType == SheetTypeEnum.DR || Request_SheetType == SheetTypeEnum.DQ)
            {
                // For DS, DR and DQ the distribution branch is passed as BranchId and the request
                // branch as DestBranchId. The id comes from the earlier lookup result.
                itemproc = ItemBiz.Proxy.ItemByProc(Request_SheetType, OperId, OperBranchId, Request_DCBranchId, Request_BranchId, Request_SupplierId, Request_CustomerId,
                itemProc.Id, null, 0, out Message);
                if (!string.IsNullOrEmpty(Message) && Message != "") { return null; }
                itemproc.UnitBarcodeFlag = "0";


                if (barcodeUnitModel != null)
                {
                    itemproc.Barcode = barcodeUnitModel.Barcode;
                    // Name rule: a null BarcodeName keeps the item name, and an empty BarcodeName
                    // appends the unit. For example, "Cola" with unit "Box" becomes "Cola(Box)".
                    // Any other BarcodeName replaces the name.
                    itemproc.Name = barcodeUnitModel.BarcodeName == null ? itemproc.Name : barcodeUnitModel.BarcodeName == "" ? itemproc.Name + "(" + barcodeUnitModel.UnitName + ")" : barcodeUnitModel.BarcodeName;
                    itemproc.PurchasePrice = BaseUtil.VarToFloat(barcodeUnitModel.PurchasePrice);
                    itemproc.UnitId = barcodeUnitModel.UnitId;
                    itemproc.UnitName = barcodeUnitModel.UnitName;
                    itemproc.UnitFactor = BaseUtil.VarToFloat(barcodeUnitModel.UnitFactor);
                    itemproc.UnitBarcodeFlag = "1";
                    itemproc.RetailPrice = barcodeUnitModel.RetailPrice;
                    // Prices scale by the unit factor, and a factor of 0 or less counts as 1. For
                    // example, ActualPrice 2.5 with factor 24 becomes 60.
                    itemproc.ActualPrice = itemproc.ActualPrice * (BaseUtil.VarToFloat(barcodeUnitModel.UnitFactor) <= 0 ? 1 : BaseUtil.VarToFloat(barcodeUnitModel.UnitFactor));
                    itemproc.DeliveryPrice = itemproc.DeliveryPrice * (BaseUtil.VarToFloat(barcodeUnitModel.UnitFactor) <= 0 ? 1 : BaseUtil.VarToFloat(barcodeUnitModel.UnitFactor));
                }
            }
            else
            {
                // For purchase-type sheets the lookup uses OptionId "0" and no destination branch
                // or customer.
                if (new[] { SheetTypeEnum.PO, SheetTypeEnum.PI, SheetTypeEnum.PF, SheetTypeEnum.PE, SheetTypeEnum.RO, SheetTypeEnum.GI, SheetTypeEnum.PY, SheetTypeEnum.XJ, SheetTypeEnum.VD }.Contains(Request_SheetType))
                {
                    Message = string.Empty;
                    itemproc = ItemBiz.Proxy.ItemByProc(Request_SheetType, OperId, OperBranchId, Request_BranchId, null, Request_SupplierId, null,
                 matchedItemId, "0", 0, out Message);
                    if (!string.IsNullOrEmpty(Message) && Message != "") { return null; }
                    itemproc.UnitBarcodeFlag = "0";
                    if (barcodeUnitModel != null)
                    {

                        itemproc.Barcode = barcodeUnitModel.Barcode;
                        itemproc.Name = barcodeUnitModel.BarcodeName == null ? itemproc.Name : barcodeUnitModel.BarcodeName == "" ? itemproc.Name + "(" + barcodeUnitModel.UnitName + ")" : barcodeUnitModel.BarcodeName;
                        itemproc.PurchasePrice = BaseUtil.VarToFloat(barcodeUnitModel.PurchasePrice);
                        itemproc.UnitId = barcodeUnitModel.UnitId;
                        itemproc.UnitName = barcodeUnitModel.UnitName;
                        itemproc.UnitFactor = BaseUtil.VarToFloat(barcodeUnitModel.UnitFactor);
                        itemproc.RetailPrice = BaseUtil.VarToFloat(barcodeUnitModel.RetailPrice);
                        itemproc.UnitBarcodeFlag = "1";
                        // RetailPrice is assigned twice, and this raw assignment is the one that
                        // remains.
                        itemproc.RetailPrice = barcodeUnitModel.RetailPrice;

                        if (Request_SheetType == SheetTypeEnum.VD)
                        {

                            //获取对应的积分值
                            itemproc.Integral = BaseUtil.VarToStr(itemproc.Integral);
                        }
                    }
                    else
                    {
                        // Without a barcode unit, PI, PE, GI and RO take the requested unit with
                        // its purchase unit factor.
                        if (new[] { SheetTypeEnum.PI, SheetTypeEnum.PE, SheetTypeEnum.GI, SheetTypeEnum.RO }.Contains(Request_SheetType))
                        {
                            itemproc.UnitId = unitId;
                            itemproc.UnitFactor = UnitBiz.Proxy.GetPurchaseUnitFactor(itemid, unitId);
                        }
                    }
                    // The purchase path returns here, so the unit correction at the end of the
                    // method never applies to it.
                    return itemproc;
                }
                else
                {
                    // All remaining sheet types use the full request context, including the
                    // distribution branch as DestBranchId.
                    itemproc = ItemBiz.Proxy.ItemByProc(Request_SheetType, OperId, OperBranchId, Request_BranchId, Request_DCBranchId, Request_SupplierId, Request_CustomerId,
                     matchedItemId, null, 0, out Message);
                    if (!string.IsNullOrEmpty(Message) && Message != "") { return null; }
                    itemproc.UnitBarcodeFlag = "0";
                    if (barcodeUnitModel != null)
                    {

                        itemproc.Barcode = barcodeUnitModel.Barcode;
                        // The fallback name comes from itemProc, the earlier SelectItemByProc
                        // result, not from the itemproc just loaded.
                        itemproc.Name = barcodeUnitModel.BarcodeName == null ? itemProc.Name : barcodeUnitModel.BarcodeName == "" ? itemProc.Name + "(" + barcodeUnitModel.UnitName + ")" : barcodeUnitModel.BarcodeName;
                        itemproc.PurchasePrice = BaseUtil.VarToFloat(barcodeUnitModel.PurchasePrice);
                        itemproc.UnitId = barcodeUnitModel.UnitId;
                        itemproc.UnitName = barcodeUnitModel.UnitName;
                        itemproc.UnitFactor = BaseUtil.VarToFloat(barcodeUnitModel.UnitFactor);
                        itemproc.RetailPrice = BaseUtil.VarToFloat(barcodeUnitModel.RetailPrice);
                        itemproc.UnitBarcodeFlag = "1";

                        itemproc.PurchasePrice = BaseUtil.VarToFloat(barcodeUnitModel.PurchasePrice);
                        itemproc.RetailPrice = BaseUtil.VarToFloat(barcodeUnitModel.RetailPrice);
                        itemproc.JZPrice = BaseUtil.VarToFloat(barcodeUnitModel.JZPrice);
                        itemproc.SalesPrice = BaseUtil.VarToFloat(barcodeUnitModel.SalesPrice);
                       
                        // DeliveryPrice is multiplied by the raw factor here, with no substitute
                        // for a factor of 0 or less.
                        itemproc.DeliveryPrice = BaseUtil.VarToFloat(itemproc.DeliveryPrice) * barcodeUnitModel.UnitFactor;

                        itemproc.VipPrice = BaseUtil.VarToFloat(barcodeUnitModel.VipPrice);
                        itemproc.VipPrice2 = BaseUtil.VarToFloat(barcodeUnitModel.VipPrice2);
                        itemproc.VipPrice3 = BaseUtil.VarToFloat(barcodeUnitModel.VipPrice3);
                        itemproc.VipPrice4 = BaseUtil.VarToFloat(barcodeUnitModel.VipPrice4);
                        itemproc.VipPrice5 = BaseUtil.VarToFloat(barcodeUnitModel.VipPrice5);
                        // ActualPrice is scaled only for IO, TB, TR, DP and DI, with a factor of 0
                        // or less counted as 1.
                        if (Request_SheetType == SheetTypeEnum.IO || Request_SheetType == SheetTypeEnum.TB || Request_SheetType == SheetTypeEnum.TR || Request_SheetType == SheetTypeEnum.DP || Request_SheetType == SheetTypeEnum.DI)
                        {
                            itemproc.ActualPrice = itemproc.ActualPrice * (barcodeUnitModel.UnitFactor <= 0 ? 1 : barcodeUnitModel.UnitFactor);
                        }
                        // Cost starts from the barcode unit's purchase price.
                        itemproc.CostPrice = itemproc.PurchasePrice;
                        if (new[] { SheetTypeEnum.SO, SheetTypeEnum.SI, SheetTypeEnum.SR, SheetTypeEnum.RI }.Contains(Request_SheetType))
                        {
                            Stock stock = StockBiz.Proxy.LoadByItemBranch(itemid, Request_BranchId);
                            // For sales-type sheets the branch stock cost times the unit factor
                            // replaces it, unless stock is missing or stock.CostPrice.Dequal(0, 4)
                            // holds. For example, cost 1.2 with factor 10 gives 12.
                            itemproc.CostPrice = (stock != null && !(stock.CostPrice.Dequal(0, 4))) ? (stock.CostPrice * barcodeUnitModel.UnitFactor) : itemproc.CostPrice;
                        }
                    }
                    else
                    {
                        if (new[] { SheetTypeEnum.SO, SheetTypeEnum.SI, SheetTypeEnum.SR, SheetTypeEnum.RI }.Contains(Request_SheetType))
                        {
                            // Without a barcode unit, sales-type sheets take the requested unit
                            // and its sales unit factor.
                            itemproc.UnitId = unitId;
                            itemproc.UnitFactor = UnitBiz.Proxy.GetSalesUnitFactor(itemid, unitId);
                            Stock stock = StockBiz.Proxy.LoadByItemBranch(itemid, Request_BranchId);
                            // The stock cost is used unscaled here, and the purchase price is the
                            // fallback.
                            itemproc.CostPrice = (stock != null && !(stock.CostPrice.Dequal(0, 4))) ? stock.CostPrice : BaseUtil.VarToFloat(itemproc.PurchasePrice);
                        }
                    }
                }
            }
            //为了解决单位传值不对进来
            if (new[] { SheetTypeEnum.DS, SheetTypeEnum.DI, SheetTypeEnum.DQ, SheetTypeEnum.DR, SheetTypeEnum.DP, SheetTypeEnum.TA, SheetTypeEnum.TB }.Contains(Request_SheetType) && unitId == itemproc.StockUnitId)
            {
                // For distribution and transfer types, choosing the stock unit resets the factor
                // to 1, overriding any factor taken from a barcode unit.
                itemproc.UnitId = unitId;
                itemproc.UnitFactor = 1;
            }


            return itemproc;
        }

        /// <summary>
        /// 更新商品的条码
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="Barcode"></param>
        /// <param name="NewBarcode"></param>
        [Transaction]
        public virtual void UpdateBarcodeInfo(string itemId, string Barcode, string NewBarcode)
        {
            UpdateBarcode sp = new UpdateBarcode();
            sp.ItemId = itemId;
            sp.Barcode = Barcode;
            sp.NewBarcode = NewBarcode;

            Session.ExecProc(sp);
        }
        #endregion

        /// <summary>
        /// 单据明细商品信息
        /// </summary>
        /// <returns></returns>
	    public virtual List<ItemProc> ItemByProcNew(out string Message, string SheetType = "", string OperId = "", string OperBranchId = "", string BranchId = "", string DestBranchId = "", string SupplierId = "",
            string CustomerId = "", string ItemId = "", string OptionId = "", double ActualQty = 0, string SheetId = null, string IsPrizeItem = "", string Mode = "", string VipClsId = "")
        {
            // Fills GetItem as ItemByProc does, plus VipClsId and without InPutStr.
            GetItem proc = new GetItem();
            proc.SheetType = SheetType;
            proc.OperId = OperId;
            proc.OperBranchId = OperBranchId;
            proc.BranchId = BranchId;
            proc.DestBranchId = DestBranchId;
            proc.SupplierId = SupplierId;
            proc.CustomerId = CustomerId;
            proc.ItemId = ItemId;
            proc.OptionId = OptionId;
            proc.ActualQty = ActualQty;
            proc.Mode = Mode;
            proc.VipClsId = VipClsId;

            DataTable dt = Session.GetProcDataTable(proc);
            Message = proc.Message;

            // Every row is returned even when Message is set, so callers must inspect Message
            // themselves.
            return Session.ListFromTable<ItemProc>(dt);
        }


        /// <summary>
        /// 取得成本价
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public virtual double GetItemStockCostPrice(string itemId, string barcode, string branchId)
        {
            return Get<ItemDao>().GetItemStockCostPrice(itemId, barcode, branchId);
        }

        /// <summary>
        /// 取得条码
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public virtual string GetBarcodeByItemId(string itemId)
        {
            return Get<ItemDao>().GetBarcodeByItemId(itemId);
        }

        /// <summary>
        /// 获取所有的条码
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetAllBarcodes()
        {
            List<string> allBarcodes = new List<string>();
            DataTable dt = DbUtil.ConvertTable(Get<ItemDao>().GetAllBarcodes());
            foreach (DataRow row in dt.Rows)
            {
                // Each value is trimmed before it is added to the list.
                allBarcodes.Add(row[0]==null?null:row[0].ToString().Trim());
            }
            return allBarcodes;
        }

        /// <summary>
        /// 通过条码查询生鲜商品
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public virtual DataTable GetFrashItemByBarcode(string barcode)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().GetFrashItemByBarcode(barcode));
        }

        /// <summary>
        /// 根据商品ID值判断是否是生鲜商品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsFreshItemId(string id)
        {
            return Get<ItemDao>().IsFreshItemId(id);
        }

        /// <summary>
        /// 根据商品ID得到商品管理范围IDs
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual string GetItemScopeIds(string ItemId)
        {
            return Get<ItemDao>().GetItemScopeIds(ItemId);
        }

        /// <summary>
        /// 根据条件查询商品信息
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public virtual DataTable GetItemInfobyCondi(string where)
        {
            return Get<ItemDao>().GetItemInfobyCondi(where);
        }

        /// <summary>
        /// 门店商品是否存在负库存
        /// </summary>
        /// <returns></returns>
        public virtual bool ItemHasNegativeStock(string ItemId)
        {
            return Get<ItemDao>().ItemHasNegativeStock(ItemId);
        }

        /// <summary>
        /// 获取Plu中所有要传输的商品
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetItemPlu(string BranchId,string ItemClsId,string BarCode)
        {
            return Get<ItemDao>().GetItemPlu(BranchId, ItemClsId, BarCode);
        }

        /// <summary>
        /// 根据商品编号和条码查询商品
        /// 积分兑换流程中使用
        /// </summary>
        /// <param name="itemid"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public virtual Item GetItemInfoByItemIdAndBarcode(string itemid, string barcode)
        {
            DataTable dt = Get<ItemDao>().GetItemInfoByItemIdAndBarcode(itemid, barcode);
            Item item = new Item();
            // With no match an empty Item is returned, not null, so callers must test its Id.
            if (dt.Rows.Count > 0)
            {
                item.Id = dt.Rows[0]["ItemId"].ToString();
                item.Barcode = dt.Rows[0]["Barcode"].ToString();
                item.UnitId = dt.Rows[0]["UnitId"].ToString();
                item.UnitName = dt.Rows[0]["UnitName"].ToString();
                // The row's UnitFactor is carried in PurchaseUnitFactor.
                item.PurchaseUnitFactor = BaseUtil.VarToFloat(dt.Rows[0]["UnitFactor"]);
            }
            return item;
        }

        /// <summary>
        /// 获取某商品在一段时间的销售量
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="timeSpaceTuple">时间段【Item1：开始时间，Item2：结束时间】</param>
        /// <param name="branchId">门店Id</param>
        /// <returns></returns>
        public virtual DataTable GetSaleQtyByTimeSpace(string itemID, Tuple<DateTime, DateTime> timeSpaceTuple, string branchId)
        {
            return Get<ItemDao>().GetSaleQtyByTimeSpace(itemID, timeSpaceTuple, branchId);
        }

        public virtual int GetItemCount(List<string> itemid)
        {
            return Get<ItemDao>().GetItemCount(itemid);
        }


        public virtual string RemoveItemList(List<Item> iList, string sheetType)
        {
            string nameList = "";
            string branchId = "1";

            // The three sheet-type lists decide whether "1" or "2" is sent to the DAO. typeOne
            // holds only the empty string.
            string[] typeOne = {""};
            string[] typeTwo = { "BO", "CO", "MS", "VP", "VD", "LC", "QP", "SO", "SI", "SX", "SH", "SC", "YH" ,"DS","DI","TA","TB","TR","IO","JG"};
            string[] typeThree = { "PJ", "FO", "PI", "GI", "ZC", "ZP", "SG", "PO", "ZX", "PF","SQ" };

           

            // Trace: an empty sheetType gives "2", "SO" gives "1" and "PO" gives "2". Any type
            // missing from all three lists keeps the default "1".
            if (typeOne.Count(a => a == sheetType) > 0)
            {
                branchId = "2";
            }
            if (typeTwo.Count(a => a == sheetType) > 0)
            {
                branchId = "1";
            }
            if (typeThree.Count(a => a == sheetType) >0)
            {
                branchId = "2";
            }



            DataTable dt = Get<ItemDao>().GetAllRemoveItemList(branchId);
            // Keeps only the DAO rows whose trimmed Id matches a trimmed Id in iList.
            List<Item> list = Session.ListFromTable<Item>(dt).Where(a => iList.Exists(t => a.Id.TrimEnd() == t.Id.TrimEnd())).ToList();
            if (list.Any())
            {
                foreach (Item item in list)
                {
                    // Each match adds name[id], a status label and the status name, then a comma.
                    // The final comma is removed. No match returns "".
                    nameList = nameList + item.Name + "[" + item.Id + "]状态:" + item.ItemStatusName + ",";
                }
                nameList = nameList.TrimEnd(',');
            }
            return nameList;
        }

        /// <summary>
        /// 门店商品退市
        /// </summary>
        /// <param name="itemStatus"></param>
        public virtual void UpdateItemStatusOutByZero(string itemStatus)
        {
            Get<ItemDao>().UpdateItemStatusOutByZero(itemStatus);
        }



        /// <summary>
        /// 通过IdOrBarcdoe查询ItemId
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="barcode"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public virtual DataTable GetItemIdByBarcodeOrItemName(string itemId, string barcode, string itemName)
        {
            return Get<ItemDao>().GetItemIdByBarcodeOrItemName(itemId, barcode, itemName);
        }


        /// <summary>
        /// Only price increases are checked. A lower or equal ActualPrice, a FreshFlag other than
        /// "0" or "1", or a cleared permission flag all return "".
        /// </summary>
        public virtual string ValidatePriceAdjust(ItemPriceAdjustModel model)
        {
            //1、生鲜商品有权调价，标品不行
            //2、标品有权调价，生鲜商品不行
            //3、二者都没有权限
            //4、二者都有权限但是额度不一致
            //5、二者都有权限但是额度一致
            string msg = "";
            //生鲜商品
            if (model.FreshFlag == "1" && model.FreshPurchasePriceRaiseRateFlag && model.ActualPrice > model.OrgActualPrice)
            {
                // A rate that Dequal(0, 4) treats as zero means no right to raise the price.
                if (model.FreshPurchasePriceRaiseRate.Dequal(0, 4))
                {
                    msg = "您没有调高生鲜商品进价的权限，商品" + model.ItemId + "原进货价是" + model.OrgActualPrice.ToString("f3") + "。";
                }
                else if(model.ActualPrice > ((model.FreshPurchasePriceRaiseRate/100.0 + 1) *model.OrgActualPrice))
                {
                    msg = "您已经超出生鲜商品调价权限范围，商品" + model.ItemId + "原进货价是" + model.OrgActualPrice.ToString("f3") + "。";
                }
            }
            //标品
            else if (model.FreshFlag == "0" && model.PurchasePriceRaiseRateFlag && model.ActualPrice > model.OrgActualPrice)
            {
                // Non-fresh items use PurchasePriceRaiseRate with the same zero and limit rules as
                // the fresh branch.
                if (model.PurchasePriceRaiseRate.Dequal(0, 4))
                {
                    msg = "您没有调标品高进价的权限，商品" + model.ItemId + "原进货价是" + model.OrgActualPrice.ToString("f3") + "。";
                }
                else if (model.ActualPrice > ((model.PurchasePriceRaiseRate /100.0 + 1) * model.OrgActualPrice))
                {
                    msg = "您已经超出标品调价权限范围，商品" + model.ItemId + "原进货价是" + model.OrgActualPrice.ToString("f3") + "。";
                }
            }
            // An empty string means the price change is allowed.
            return msg;
        }

        /// <summary>
        /// 判断该商品是否已存在可用组合商品、生成对比成本调整单时使用
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual bool CheckComboItem(string ItemId)
        {
            return Get<ItemDao>().CheckComboItem(ItemId);
        }

        public virtual DataTable SelectEVTATIXItem(string maxFlowId)
        {
            return DbUtil.ConvertTable(Get<ItemDao>().SelectEVTATIXItem(maxFlowId));
        }
    }

    
}
