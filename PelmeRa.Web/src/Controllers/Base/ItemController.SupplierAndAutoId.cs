/*
 * Serves item endpoints for supplier lookups, checks on changing an item's supplier, default price
 * rates and automatic item codes. GetItemSuppliers merges direct supplier rows with barcode-unit
 * supplier rows into one sorted list, which GetItemSup and GetItemSupList expose. SupplierNext and
 * ItemClsNext fill defaults on an Item posted by the client. Depending on the cached ssAutIdType
 * setting, they may then call AutoBuildItemId. That method builds a prefix, a truncated class or
 * supplier code and a zero-padded sequence, and retries until the barcode check reports the
 * candidate unused. AfterNewGenId clears the id and chooses between the two paths by the same
 * setting.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Base;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 商品基本资料
    /// </summary>
    public partial class ItemController : BaseItemController<Item>
    {
        /// <summary>
        /// 获取供货供应商-仅限指定商品供应商
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public object GetItemSup(dynamic obj)
        {
            string ItemId = BaseUtil.VarToStr(obj.ItemId);
            string BranchID = BaseUtil.VarToStr(obj.BranchId);
            // Projects each merged supplier row to a name/value pair; the result is an empty list
            // whenever GetItemSuppliers skips the lookup.
            return GetItemSuppliers(ItemId).Select(a => new { name = a.SupplierName, value = a.SupplierId }).ToList();
        }

        /// <summary>
        /// 获取供应商商品信息
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        private List<ItemSup> GetItemSuppliers(string ItemId)
        {
            // Stays empty and is returned as is when the guard below fails, so callers never
            // receive null.
            List<ItemSup> itemSuppliers = new List<ItemSup>();
            // Supplier rows are loaded only when cost price is not hidden for the user and
            // user.Property is neither "6" nor "8".
            if (user.HideCostPriceFlag == false && !(new string[] { "6", "8" }).Contains(user.Property))//当用户代码不为配送员、公共帮送才查供应商
            {

                // Direct supplier rows are copied field by field into new ItemSup objects, keeping
                // their own FlowId and MasterFlag.
                List<ItemSup> ss2 = BindData2(ItemId);
                double flowId = 0;
                for (int i = 0; i < ss2.Count; i++)
                {
                    ItemSup ss3 = new ItemSup();
                    ss3.FlowId = ss2[i].FlowId;
                    ss3.SupplierId = ss2[i].SupplierId;
                    ss3.SupplierName = ss2[i].SupplierName;
                    ss3.ItemId = ss2[i].ItemId;
                    ss3.Barcode = ss2[i].Barcode;
                    ss3.MasterFlag = ss2[i].MasterFlag;
                    ss3.PurchasePrice = ss2[i].PurchasePrice;
                    ss3.LastPurchasePrice = ss2[i].LastPurchasePrice;
                    ss3.LastPurchaseDate = ss2[i].LastPurchaseDate;
                    itemSuppliers.Add(ss3);
                }
                // Barcode-unit rows are numbered on from the largest direct-row FlowId: with
                // direct FlowIds 3 and 7, the unit rows get 8, 9 and so on. With no direct rows,
                // numbering starts at 1.
                flowId = itemSuppliers.Count == 0 ? 0 : itemSuppliers.Max(m => m.FlowId);
                List<ItemBarcodeUnitSup> ss = BindData4(ItemId);
                for (int i = 0; i < ss.Count; i++)
                {
                    ItemSup ss4 = new ItemSup();
                    flowId = flowId + 1;
                    ss4.FlowId = flowId;
                    ss4.SupplierId = ss[i].SupplierId;
                    ss4.SupplierName = ss[i].SupplierName;
                    ss4.ItemId = ss[i].ItemId;
                    ss4.Barcode = ss[i].Barcode;
                    // Rows from the barcode-unit source are never flagged as master, whatever the
                    // source table holds.
                    ss4.MasterFlag = false;
                    ss4.PurchasePrice = ss[i].PurchasePrice;
                    ss4.LastPurchasePrice = ss[i].LastPurchasePrice;
                    ss4.LastPurchaseDate = ss[i].LastPurchaseDate;
                    itemSuppliers.Add(ss4);
                }
                // Sorting mixes both sources, so every row of one supplier sits together, ordered
                // by item and then by barcode.
                itemSuppliers = itemSuppliers.OrderBy(o => o.SupplierId).ThenBy(o => o.ItemId).ThenBy(o => o.Barcode).ToList();
            }
            return itemSuppliers;
        }

        #region 方法
        /// <summary>
        /// 绑定供应商商品
        /// </summary>
        private List<ItemSup> BindData2(string keyAsStr)
        {
            EntityParams eparams = new EntityParams();
            // The key is passed through SqlUtil.GetSQLValue before being appended to the filter
            // fragment that ListByParams applies.
            string sql = " 1=1 and a.ItemId=" + SqlUtil.GetSQLValue(keyAsStr);
            eparams.SqlFilter = sql;
            return ItemSupBiz.Proxy.ListByParams(eparams);
        }

        /// <summary>
        /// 绑定供应商商品条码单位
        /// </summary>
        private List<ItemBarcodeUnitSup> BindData4(string keyAsStr)
        {
            EntityParams eparams = new EntityParams();
            // Same filter as BindData2, applied to the barcode-unit supplier list.
            string sql = " 1=1 and a.ItemId=" + SqlUtil.GetSQLValue(keyAsStr);
            eparams.SqlFilter = sql;
            return ItemBarcodeUnitSupBiz.Proxy.ListByParams(eparams);
        }

        #endregion

        /// <summary>
        /// 获取所有的供货方
        /// </summary>
        /// <param name="Itemid"></param>
        /// <returns></returns>
        [HttpGet]
        public object GetItemSupList(string Itemid)
        {
            // Returns the same merged list as GetItemSup, with full ItemSup fields, wrapped in a
            // Data property.
            return new { Data = GetItemSuppliers(Itemid) };
        }

        /// <summary>
        /// Returns the parent item id when the loaded item has a non-empty ParentId. Otherwise it
        /// returns the converted input, which also happens when no item is found.
        /// </summary>
        [HttpGet]
        public object GetItemIdOrParentId(string Itemid)
        {
            Itemid = BaseUtil.VarToStr(Itemid);
            var item = ItemBiz.Proxy.Load(Itemid);
            if (item != null && item.ParentId != null && item.ParentId != "")
            {
                Itemid = item.ParentId;
            }
            return new { Itemid };
        }

        /// <summary>
        /// 根据供应商自动生成商品
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object SupplierNext(Item entity)
        {
            // Status 1 means the posted item was accepted and Status 0 means it was rejected with
            // Msg. The entity is returned in both cases.
            ObjResult re = new ObjResult() { Status = 1, Msg = "" };
            Supplier supplier = SupplierBiz.Proxy.Load(entity.SupplierId);
            if (supplier == null)
            {
                re.Status = 0;
                re.Msg = "供应商不存在。";
                // An unknown supplier returns the entity unchanged, with no sale-way or code
                // handling.
                return new { entity, re };
            }

            // New items take the supplier's sale way without any stock or history checks.
            if (entity.IsNewEntity)
            {
                entity.SellWay = supplier.SellWay;
                entity.Sell_Way = supplier.SaleWayName;
            }
            else
            {
                // The stored item is compared with the posted one, and the sale-way rules below
                // apply only when the supplier differs.
                var member = ItemBiz.Proxy.Load(entity.Id);
                if (entity.SupplierId != member.SupplierId)
                {
                    // When the stored sale way is C or B, or the new supplier's is B, a change is
                    // refused once the item has stock-flow records. On refusal the entity keeps
                    // the SellWay it was posted with.
                    if (member.SellWay.DecodeKeyAsStr() == "C" || member.SellWay.DecodeKeyAsStr() == "B" || supplier.SellWay.VarToStr() == "B")
                    {
                        if (ItemBiz.Proxy.IsExistItemIdInStockFlow(entity.Id))
                        {
                            var temp = SupplierBiz.Proxy.Load(entity.SupplierId);
                            re.Status = 0;
                            re.Msg = "商品已经产生过出入库业务，不允许切换供应商。";
                        }
                        else
                        {
                            entity.SellWay = supplier.SellWay;
                            entity.Sell_Way = supplier.SaleWayName;
                        }
                    }
                    else if (member.SellWay.DecodeKeyAsStr() == "A")
                    {
                        if (supplier.SellWay.VarToStr() == "C")
                        {
                            double StockQty = 0;
                            DataTable dtBranchStockQty = ItemBiz.Proxy.GetItemStockQty(string.Format(" AND Item.Id = {0} ", SqlUtil.GetSQLValue(entity.Id)));
                            if (dtBranchStockQty != null && dtBranchStockQty.Rows.Count > 0)
                            {
                                // StockQty is summed over every returned row, so rows of 2 and -2
                                // total 0 and do not block the change.
                                StockQty = dtBranchStockQty.AsEnumerable().Sum(dr => dr["StockQty"].VarToFloat());
                            }
                            if (!StockQty.Dequal(0))
                            {
                                var temp = SupplierBiz.Proxy.Load(entity.SupplierId);
                                re.Status = 0;
                                // The blocking stock is shown with three decimals, for example
                                // 12.500.
                                re.Msg = "商品库存为" + StockQty.ToString("f3") + "，不允许切换供应商。";
                            }
                            else if (ItemSupBiz.Proxy.IsExistItemSupplierNotMaster(entity.Id.VarToStr()) && supplier.SellWay.VarToStr() == "C")
                            {
                                // 是：多供应商商品
                                var temp = SupplierBiz.Proxy.Load(entity.SupplierId);
                                re.Status = 0;
                                re.Msg = "商品是多供应商商品，不允许切换为代销供应商。";
                            }
                            else
                            {
                                entity.SellWay = supplier.SellWay;
                                entity.Sell_Way = supplier.SaleWayName;
                            }
                        }
                        else
                        {
                            entity.SellWay = supplier.SellWay;
                            entity.Sell_Way = supplier.SaleWayName;
                        }
                    }
                }
                else
                {
                    // With the same supplier, the sale way is simply refreshed from the current
                    // supplier record.
                    entity.SellWay = supplier.SellWay;
                    entity.Sell_Way = supplier.SaleWayName;
                }

            }

            // StockFlag is false only for sale way "B" and true for every other value, including
            // empty.
            entity.StockFlag = entity.SellWay != "B";
            // Under setting "1" the code is built from the supplier; AutoBuildItemId itself
            // returns early for items that are not new.
            if (ssAutIdType == "1")
            {
                re = AutoBuildItemId(entity, re);
            }
            return new { entity, re };
        }

        /// <summary>
        /// Caches Base_Item_AutId_Type for the lifetime of this controller instance.
        /// </summary>
        private string _ssAutIdType;
        public string ssAutIdType
        {
            get
            {
                // A null or empty cached value triggers another load, so a setting stored as empty
                // is fetched on every access.
                if (this._ssAutIdType == null || this._ssAutIdType == "")
                {
                    SysSetting ss1 = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutId_Type", this.user.OrganNo);
                    this._ssAutIdType = ss1.Value;
                }
                return this._ssAutIdType;
            }
        }
        /// <summary>
        /// 根据商品类型自动生成商品货号及各辅助业务默认值
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public object ItemClsNext(Item entity)
        {
            ObjResult re = new ObjResult() { Status = 1, Msg = "" };

            // All four rates stay 0 when the item has no class or the class table returns no rows.
            decimal SalesPriceRate, RetailPriceRate, DeliveryPriceRate, VipPriceRate;
            SalesPriceRate = 0M;
            RetailPriceRate = 0M;
            DeliveryPriceRate = 0M;
            VipPriceRate = 0M;
            //如果当前商品类别有对应的进项扣率，则默认采用原来的扣率
            if (!(entity.ItemClsId == null || entity.ItemClsId == ""))
            {
                // Each rate below is the first positive value found in this table's matching
                // column.
                DataTable dt = ItemClsBiz.Proxy.GetItemClsId(entity.ItemClsId);

                if (dt.Rows.Count > 0)
                {
                    SalesPriceRate = GetPriceRote("SalesPriceRate", dt);
                    RetailPriceRate = GetPriceRote("RetailPriceRate", dt);
                    DeliveryPriceRate = GetPriceRote("DeliveryPriceRate", dt);
                    VipPriceRate = GetPriceRote("VipPriceRate", dt);
                }
            }
            List<BranchManageScope> ManageScopes = new List<BranchManageScope>();
            if (entity.IsNewEntity)
            {
                if (!string.IsNullOrWhiteSpace(entity.ItemClsId))
                {
                    #region 默认门店经营范围
                    // Scope ids are trimmed and joined with ';', and the trailing separator is
                    // dropped: ids "01" and "02" give "01;02". With no scopes, ScopeId is left
                    // untouched.
                    ManageScopes = BranchManageScopeBiz.Proxy.SelectBranchManageScopeByItemCls(entity.ItemClsId.Trim());
                    StringBuilder sb = new StringBuilder();
                    foreach (var scope in ManageScopes)
                    {
                        sb.Append(scope.Id.Trim() + ";");
                    }
                    if (sb.Length > 0)
                    {
                        entity.ScopeId = sb.ToString().Substring(0, sb.Length - 1);
                    }
                    #endregion
                }
                //----------------------------------------------如果是新增,则自动生成商品货号---
                if (ssAutIdType == "0")
                {
                    // Class-based codes are generated only for new items, and only when the
                    // setting is "0".
                    re = AutoBuildItemId(entity, re);
                }
            }
            // ManageScopes is returned alongside ScopeId, so the client receives both the joined
            // ids and the scope records.
            return new { entity, re, PriceRate = new { SalesPriceRate = SalesPriceRate, RetailPriceRate = RetailPriceRate, DeliveryPriceRate = DeliveryPriceRate, VipPriceRate = VipPriceRate }, ManageScopes };
        }

        /// <summary>
        /// 根据商品品牌自动生成商品扣率
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public object ItemBrandNext(Item entity)
        {
            // Each call loads the brand again and possibly the class table, so four rates mean up
            // to four loads of each.
            var SalesPriceRate = GetPriceRote("SalesPriceRate", entity);
            var RetailPriceRate = GetPriceRote("RetailPriceRate", entity);
            var DeliveryPriceRate = GetPriceRote("DeliveryPriceRate", entity);
            var VipPriceRate = GetPriceRote("VipPriceRate", entity);
            return new { PriceRate = new { SalesPriceRate = SalesPriceRate, RetailPriceRate = RetailPriceRate, DeliveryPriceRate = DeliveryPriceRate, VipPriceRate = VipPriceRate } };
        }

        /// <summary>
        /// 获取扣率
        /// </summary>
        /// <param name="Columns"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private string GetPriceRote(string Columns, Item entity)
        {
            // The brand's value is read as a string. Only an empty string or exactly "0" makes it
            // fall back to the first positive value in the item class table.
            var ItemBrandId = entity.ItemBrandId;
            string priceRate = string.Empty;
            ItemBrand itb = new ItemBrand();
            itb = ItemBrandBiz.Proxy.Load(ItemBrandId);
            switch (Columns)
            {
                case "SalesPriceRate": priceRate = itb.SalesPriceRate.VarToStr(); break;
                case "RetailPriceRate": priceRate = itb.RetailPriceRate.VarToStr(); break;
                case "DeliveryPriceRate": priceRate = itb.DeliveryPriceRate.VarToStr(); break;
                case "VipPriceRate": priceRate = itb.VipPriceRate.VarToStr(); break;
                // An unrecognised column name leaves priceRate empty and reaches the fallback,
                // which indexes the class table by that same name.
                default: break;
            }

            if (string.IsNullOrEmpty(priceRate) || priceRate == "0")
            {
                var dtcls = ItemClsBiz.Proxy.GetItemClsId(entity.ItemClsId);
                if (dtcls.Rows.Count > 0)
                {
                    for (int i = 0; i < dtcls.Rows.Count; i++)
                    {
                        if (dtcls.Rows[i][Columns].ToString().VarToFloat() > 0)
                        {
                            priceRate = dtcls.Rows[i][Columns].ToString();
                            break;
                        }
                    }
                }
            }
            // The result may still be empty when neither the brand nor the class has a positive
            // value.
            return priceRate;
        }

        public object AfterNewGenId(Item entity)
        {
            // The id is cleared so AutoBuildItemId sees a blank entity id. Status "-1" is returned
            // when the setting is neither "0" nor "1".
            entity.Id = "";
            if (ssAutIdType == "0")
            {
                return new { Status = "1", Data = ItemClsNext(entity) };
            }
            else if (ssAutIdType == "1")
            {
                return new { Status = "1", Data = SupplierNext(entity) };
            }
            else
            {
                return new { Status = "-1" };
            }
        }

        /// <summary>
        /// 查询扣率
        /// </summary>
        /// <param name="Columns"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private decimal GetPriceRote(string Columns, DataTable dtcls)
        {
            // Returns 0 for a null or empty table, or when no row holds a positive value. Rows are
            // scanned in order: values 0, 5.5 and 3 yield 5.5.
            decimal priceRate = 0;
            if (dtcls == null || dtcls.Rows.Count <= 0)
            {
                return 0;
            }
            if (dtcls.Rows.Count > 0)
            {
                for (int i = 0; i < dtcls.Rows.Count; i++)
                {
                    if (dtcls.Rows[i][Columns].ToString().VarToFloat() > 0)
                    {
                        priceRate = dtcls.Rows[i][Columns].VarToDecimal();
                        break;
                    }
                }
            }
            return priceRate;
        }

        /// <summary>
        /// 自动生成商品编码
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="re"></param>
        /// <returns></returns>
        private ObjResult AutoBuildItemId(Item entity, ObjResult re)
        {
            string candidateId = entity.Id;

            // Existing items keep their id; only new entities get a generated code.
            if (!entity.IsNewEntity)
            {
                return re;
            }
            //情况2: 如果当前基础自动生成商品编码为“自动生成”
            string ssAutoId = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", user.OrganNo).Value;
            int AutIdTypelen = 0;
            // Generation runs only when Base_Item_AutoId is "1". Otherwise entity.Id is left as it
            // came in.
            if (ssAutoId == "1")
            {
                // The setting in ss1 limits how many leading characters of the class or supplier
                // code are used, ss2 gives the sequence width, and ss3 supplies an optional prefix
                // whose length is passed on as f.
                SysSetting ss1 = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutId_Len", user.OrganNo); //长度
                SysSetting ss2 = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId_Length", user.OrganNo); //位数
                SysSetting ss3 = SysSettingBiz.Proxy.LoadByKey("Base_Item_Id_Prefix", Sess.User.OrganNo); //前缀字符
                int f = ss3 == null ? 0 : ss3.Value.Length;
                // Up to 1024 attempts are made, each re-reading the current maximum. If every
                // candidate is taken, the method returns without setting entity.Id.
                for (int repeat = 0; repeat < 1024; repeat++)
                {
                    int lastSequence = 0;
                    string strMax = "";
                    if (ssAutIdType == "0")
                    {
                        if (!(ss1.Value.VarToStr() == "" || ss1.Value.VarToStr().IsEmpty()))
                        {
                            AutIdTypelen = ss1.Value.VarToInt();
                        }
                        else
                        {
                            // With no length setting, the whole decoded class code is used as the
                            // middle part.
                            AutIdTypelen = entity.ItemClsId.DecodeKeyAsStr().Length;
                        }
                        // The maximum existing code is looked up by the truncated class code, the
                        // sequence width and the prefix length.
                        strMax = ItemBiz.Proxy.GetMaxItemNoByColorSize(CreateAutId(entity.ItemClsId.DecodeKeyAsStr(), AutIdTypelen), ss2.Value.VarToInt(), f);
                        if (strMax.Length >= ss2.Value.VarToInt())
                        {
                            // Only the last width characters are kept: with width 4, "P010012"
                            // becomes "0012".
                            strMax = strMax.Substring(strMax.Length - ss2.Value.VarToInt(), ss2.Value.VarToInt());
                        }
                        // An empty maximum leaves lastSequence at 0, so the first code ends in 1. A
                        // non-numeric suffix aborts generation.
                        if (strMax != "" && !int.TryParse(strMax, out lastSequence))
                        {
                            throw new Exception("已存在的数据不符合自动生成编码的规则。");
                        }
                        // Width 3 with lastSequence 999 gives 1000, which has 4 digits, so generation stops
                        // with an exception instead of widening the code.
                        if ((lastSequence + 1).ToString().Length > ss2.Value.VarToInt())
                        {
                            throw new Exception("此商品类别已达到自动生成商品编码的最大值。");
                        }
                        // Once repeat exceeds the stored maximum, the sequence follows repeat.
                        // With nothing stored, the attempts try 1, 2, 3 and so on.
                        if (repeat > lastSequence)
                        {
                            lastSequence = repeat;
                        }
                        // With prefix "P", class "0102", length 2, width 4 and sequence 13, the
                        // candidate is "P010013".
                        candidateId = (ss3 == null ? "" : ss3.Value) + CreateAutId(entity.ItemClsId.DecodeKeyAsStr(), AutIdTypelen) + (lastSequence + 1).ToString().PadLeft(ss2.Value.VarToInt(), '0');
                    }
                    // The supplier path mirrors the class path, using the decoded supplier id as
                    // the middle part.
                    if (ssAutIdType == "1")
                    {
                        if (!(ss1.Value.VarToStr() == "" || ss1.Value.VarToStr().IsEmpty()))
                        {
                            AutIdTypelen = ss1.Value.VarToInt();
                        }
                        else
                        {
                            // With no length setting, the whole decoded supplier id is used.
                            AutIdTypelen = entity.SupplierId.DecodeKeyAsStr().Length;
                        }
                        strMax = ItemBiz.Proxy.GetMaxItemNoByColorSize(CreateAutId(entity.SupplierId.DecodeKeyAsStr(), AutIdTypelen), ss2.Value.VarToInt(), f);
                        if (strMax.Length >= ss2.Value.VarToInt())
                        {
                            strMax = strMax.Substring(strMax.Length - ss2.Value.VarToInt(), ss2.Value.VarToInt());
                        }
                        if (strMax != "" && !int.TryParse(strMax, out lastSequence))
                        {
                            throw new Exception("已存在的数据不符合自动生成编码的规则。");
                        }
                        // A next sequence wider than the configured width stops generation with an
                        // exception instead of widening the code.
                        if ((lastSequence + 1).ToString().Length > ss2.Value.VarToInt())
                        {
                            throw new Exception("此供应商商品已达到自动生成商品编码的最大值。");
                        }
                        if (repeat > lastSequence)
                        {
                            lastSequence = repeat;
                        }
                        candidateId = (ss3 == null ? "" : ss3.Value) + CreateAutId(entity.SupplierId.DecodeKeyAsStr(), AutIdTypelen) + (lastSequence + 1).ToString().PadLeft(ss2.Value.VarToInt(), '0');
                    }

                    // A candidate is accepted when the barcode existence check returns anything
                    // other than 1.
                    if (ItemBarcodeBiz.Proxy.SelectIsExistItemBarcode(candidateId).VarToInt() != 1)
                    {
                        entity.Id = candidateId;
                        return re;
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Keeps at most maxLen leading characters and trims the result. "0102" with maxLen 2 gives
        /// "01", while a code no longer than maxLen is returned whole after trimming.
        /// </summary>
        private string CreateAutId(string clsId, int maxLen)
        {
            //如果当前商品类功能：商品编码长度中输入的位数大于或等于该商品类编码的长度，则该方法没有效果。
            if (clsId.Length <= maxLen)
            {
                return clsId.Trim();
            }
            else
            {
                return clsId.Substring(0, maxLen).Trim();
            }
        }

        public IEnumerable<string> Get()
        {
            return null;
        }

        public Item Get(string id)
        {
            // Delegates the lookup of one item by id to ItemBiz.Proxy.Find.
            return ItemBiz.Proxy.Find(id);
        }
        /// <summary>
        /// 查询出父商品与子商品
        /// </summary>
        /// <param name="Item">需要查询的商品ID</param>
        public List<Item> GetAllItem(string id)
        {
            // Splits the input on ';' and passes each id through SqlUtil.GetSQLValue, then joins
            // them with commas to build the IN list of the filter.
            id = string.Join(",", id.Split(';').Select(s => SqlUtil.GetSQLValue(s)));
            EntityParams param = new EntityParams();
            param.SqlFilter = string.Format("a.id in ({0})", id);
            return ItemBiz.Proxy.ListByParams(param);
        }
    }
}
