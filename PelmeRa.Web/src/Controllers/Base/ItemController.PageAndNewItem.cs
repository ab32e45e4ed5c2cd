/*
 * Builds the data behind the item edit page and the defaults for a new item, for a partial
 * controller over `Item`. `OnLoadPage` works in two modes keyed on `entity.IsNewEntity`. For an
 * existing item it loads its barcodes, unit barcodes, child spec items, branch prices, suppliers
 * and manage scope. For a new item it only reads the auto-numbering settings and the class scope.
 * Both modes then combine price rates, permission flags and lookup lists into one anonymous object
 * for the page. `OnNewEntity` fills a fresh `Item` from request values and system settings, and
 * `OnLoadPage` later reads fields it set, such as `ItemClsId`, `ItemBrandId` and `ValuationFlag`.
 */
namespace PelmeRa.Web.Controllers.Base {
	using System;
	using System.Collections.Generic;
	using System.Data;
    using System.Linq;
	using System.Linq.Expressions;
	using PelmeRa.Model;
	using LanteTec.Model;
	using ZalvoRa.Core;
	using PelmeRa.Bll;
	
	public partial class ItemController : BaseItemController<Item> {
		
		/// <summary>
		/// Returns an anonymous object whose property names are what the page reads, so renaming
		/// any of them changes the page contract. Each list starts empty and is only filled when
		/// the entity already exists, so a new item gets empty lists rather than nulls.
		/// </summary>
		protected override object OnLoadPage(Item entity) {
            // 是否生成自动编号
            bool autoNo = false;
            bool autoBarcode = false;

            // 新增状态下
            if (entity.IsNewEntity) {
                // Auto numbering counts as on for any setting value other than exactly "0", read
                // per organisation from `user.OrganNo`; the auto barcode flag below follows the
                // same rule.
                autoNo = (SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", user.OrganNo).Value != "0");

                autoBarcode = (SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoBarcode", user.OrganNo).Value != "0");
            }

            // 查询商品条码列表
            List<ItemBarcode> itemBarcodeList = new List<ItemBarcode>();
            if (!entity.IsNewEntity) {
                EntityParams eParams = new EntityParams();
                // The id is trimmed and each single quote doubled before being placed inside the
                // quoted SQL filter, so an id like O'K becomes 'O''K'. The same pattern is
                // repeated for the unit barcode and child item queries.
                eParams.SqlFilter = "ItemId='" + entity.Id.Trim().Replace("'", "''") + "'";
                itemBarcodeList = ItemBarcodeBiz.Proxy.ListByParams(eParams);
            }

            // 查询商品多单位条码列表
            List<PelmeRa.Model.BaseInfo.ItemBarcodeUnit> itemunitBarcodeList = new List<PelmeRa.Model.BaseInfo.ItemBarcodeUnit>();
            if (!entity.IsNewEntity) {
                EntityParams eParams = new EntityParams();
                eParams.SqlFilter = "ItemId='" + entity.Id.Trim().Replace("'", "''") + "'";
                // Unit barcodes come from the generic `EntityBiz` proxy over `ItemBarcodeUnitBiz`,
                // filtered by the same ItemId condition as the plain barcode list.
                itemunitBarcodeList = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.ItemBarcodeUnitBiz, PelmeRa.Model.BaseInfo.ItemBarcodeUnit>.Proxy.ListByParams(eParams);
                //进销存会话ID
                if (Sess.User.Property == "8" || Sess.User.Property == "6") {
               
                    //操作人所在组织机构
                    string priceOrgNo = Sess.User.OperBranchId;
                    // `outFlag` is only there to satisfy the out parameter of `ItemByProc`; its
                    // value is never read afterwards.
                    string outFlag;
                    foreach (PelmeRa.Model.BaseInfo.ItemBarcodeUnit itemBarcode in itemunitBarcodeList) {
                        // The item key passed to the procedure is the item id and barcode joined
                        // by "#", so each unit barcode gets its own price lookup using the
                        // operator's branch as the price organisation.
                        PelmeRa.Model.ItemProc curItemProc = ItemBiz.Proxy.ItemByProc("IT", Sess.User.ID, Sess.User.OperBranchId, Sess.User.OperDCBranchId, priceOrgNo, null, null, itemBarcode.ItemId + "#" + itemBarcode.Barcode, "0", 0, out outFlag, "", "");
                        // When the procedure returns no row, the unit barcode's purchase price is
                        // set to 0 rather than left unchanged.
                        itemBarcode.PurchasePrice = curItemProc == null ? 0 : curItemProc.ActualPrice;
                    }
                }
            }

            // 查询子档商品列表
            List<PelmeRa.Model.Item> childItemList = new List<PelmeRa.Model.Item>();      // 20131217 规格子商品
            if (!entity.IsNewEntity && !string.IsNullOrEmpty(entity.Id)) {      // 20131217 规格子商品 动态查询子档规格商品
                EntityParams eParams = new EntityParams();      // 20131217 规格子商品
                // Child spec items are those whose `a.ParentId` equals this item's id; the `a.`
                // alias is part of the filter text the item list query expects.
                eParams.SqlFilter = "a.ParentId='" + entity.Id.Trim().Replace("'", "''") + "'";        // 20131217 规格子商品
                childItemList = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.ItemBiz, PelmeRa.Model.Item>.Proxy.ListByParams(eParams);       // 20131217 规格子商品
            }

            // 查询商品价格列表
            List<PelmeRa.Model.BranchItem> branchItemList = new List<PelmeRa.Model.BranchItem>();
            if (!entity.IsNewEntity) {
                branchItemList = GetBranchPrice(entity.Id);
            }

            // 查询商品供应商列表
            List<PelmeRa.Model.ItemSup> itemSuppliersList = new List<PelmeRa.Model.ItemSup>();
            if (!entity.IsNewEntity) {
                itemSuppliersList = GetItemSuppliers(entity.Id);
            }

            // 查询组织机构管理范围
            List<BranchManageScope> branchManageScopeList = new List<BranchManageScope>();
            // An existing item uses its own manage scope. A new item uses its class's scope only
            // when a non-blank `ItemClsId` was chosen, and otherwise keeps the empty list.
            if (!entity.IsNewEntity) {
                // 编辑状态
                branchManageScopeList = BranchManageScopeBiz.Proxy.SelectBranchManageScopeByItemId(entity.Id.Trim());
            }
            else {
                // 新增状态
                if (entity.ItemClsId != null && entity.ItemClsId.Trim() != "") {
                    // 如果选择了商品类别, 以商品类别的管理范围为准
                    branchManageScopeList = BranchManageScopeBiz.Proxy.SelectBranchManageScopeByItemCls(entity.ItemClsId.Trim());
                }
            }
            // 带入价格差率
            decimal SalesPriceRate = GetPriceRoteNew(entity, "SalesPriceRate");        // 批发差率
            // Each of the four rates is resolved separately by `GetPriceRoteNew`, so the brand and
            // class lookups run once per rate name.
            decimal RetailPriceRate = GetPriceRoteNew(entity, "RetailPriceRate");            // 零售差率
            decimal DeliveryPriceRate = GetPriceRoteNew(entity, "DeliveryPriceRate");      // 配送差率
            decimal VipPriceRate = GetPriceRoteNew(entity, "VipPriceRate");      // 会员差率

            //---------------------------------------------------------------------
            //pos、全局成本价，判断是否有修改权限；
            //作用于：isEditPurchasePrice
            bool is_newpage = true;
            // For users whose `Property` is "8" or "6", `is_NewPage` is false.
            if (user.Property == "8" || user.Property == "6") { // 如果是进销存则 都不能进行新增修改
                is_newpage = false;
            }

            bool isEditPurchasePrice = false;
            bool pricing_mode = false;
            // Both flags stay false for a new entity. For an existing one, `isEditPurchasePrice`
            // becomes true only when `Base_Item_PriceAdjust` is "1", and `pricing_mode` becomes
            // true when any child spec item was found above.
            if (!entity.IsNewEntity) {
                // 是否单独价格管理模式
                    string PricingMode_Flag = SysSettingBiz.Proxy.LoadByKey("Base_Item_PriceAdjust", user.OrganNo).Value;
                    if (BaseUtil.VarToStr(PricingMode_Flag) == "1") {
                        isEditPurchasePrice = true;
                    }

                // 是否有子档
                if (childItemList.Count > 0) {
                    pricing_mode = true;
                }
            }

            // 全局隐藏成本价标记
            bool softHiddenCostPriceFlag = user.HideCostPriceFlag;
            // 全局隐藏售价标记
            bool softHiddenSalesPriceFlag = user.HideSalesPriceFlag;
            // 全局隐藏配送价标记
            bool softHiddenDeliveryPriceFlag = user.HideDeliveryPriceFlag;
            //---------------------------------------------------------------------
            
            //pos、 非总部商品设置，只读状态
            bool pos_read = false;
            if (!entity.IsNewEntity) {
                // Only the first search result is used; its `OperId` is looked up as an operator,
                // and that operator's `BranchId` is compared with the session's organisation.
                List<PelmeRa.Model.Item> pItem = ItemBiz.Proxy.SearchById(entity.Id, "", null);
                if (pItem.Count > 0) {
                    if (user.Property == "8" || user.Property == "6") {
                        string otherBranchId = pItem[0].OperId;
                        Operator ot = PelmeRa.Bll.SysManagement.OperatorBiz.Proxy.SearchByKey(otherBranchId);
                        string pBranchId = ot.BranchId;

                        // When the item belongs to a different organisation than the session user,
                        // the page becomes read-only and `isEditPurchasePrice` is forced to true,
                        // overriding the setting read earlier.
                        if (Sess.User.OrganNo != pBranchId) {
                            pos_read = true;
                            isEditPurchasePrice = true;
                        }
                    }
                }
            }

            //---------------------------------------------------
            // 查询集采方式
            System.Data.DataTable dt = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.ItemBiz, PelmeRa.Model.Item>.Proxy.LoadPickUpType("'1','2'");

            List<DictTable> PickUpTypeList;
            // Pick-up types filtered to codes '1' and '2' are preferred. Only when that query
            // returns null or no rows does the full dictionary list supply the options.
            if (dt != null && dt.Rows.Count > 0) {
                PickUpTypeList = (from a in dt.AsEnumerable()
                                  select new DictTable {
                                      OptionId = a.Field<string>("PickUpType"),
                                      OptionName = a.Field<string>("Name"),
                                  }).ToList();
            }
            // 取全部
            else {
                PickUpTypeList = (from a in DictBiz.Proxy.ListPickUpType()
                                  select new DictTable {
                                      OptionId = a.Id,
                                      OptionName = a.Name,
                                  }).ToList();
            }

            // 查询商品状态
            List<ItemState> ItemStateList = DictBiz.Proxy.ListItemState();
            // The state with Id "3" is moved to the second position of the list, index 1, while
            // all other states keep their relative order.
            ItemState a1 = ItemStateList.Find(a => a.Id == "3");
            ItemStateList.Remove(a1);
            ItemStateList.Insert(1, a1);

            //--------------------
            // 20140226 该商品是否被包含于组合商品中
            bool isIncluded = false;
            // `isIncluded` is true when the combine lookup returns at least one row for this id.
            System.Data.DataTable combItem = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.ItemBiz, PelmeRa.Model.Item>.Proxy.IsInItemCombineExist(entity.Id);
            if (combItem != null && combItem.Rows.Count > 0) {
                isIncluded = true;
            }
            // `Q_read` always mirrors `pos_read`, and `isReadOnly` is always false here. The
            // colour and size lists hold one option only when both the id and name on the entity
            // are non-blank; otherwise they are empty.
            return new {
                branchBarcode = "", //初始企划商品，保存企划商品条码
                barcodeList = itemBarcodeList,
                unitBarcodeList = itemunitBarcodeList,
                childItemList = childItemList,  // 规格子商品
                branchItemList = branchItemList,
                itemSuppliersList = itemSuppliersList,
                branchManageScopeList = branchManageScopeList,
                autoNo = autoNo,                        // 是否启用自动编号
                autoBarcode = autoBarcode,              // 是否启用自动条码
                priceRate = new {      // 按商品品牌默认差率
                    SalesPriceRate = SalesPriceRate,
                    RetailPriceRate = RetailPriceRate,
                    DeliveryPriceRate = DeliveryPriceRate,
                    VipPriceRate = VipPriceRate
                },
                ValuationFlag = entity.ValuationFlag,

                //pos、2015-03-24、--------------------
                //addrole权限
                is_NewPage = is_newpage,
                //pagerole，全局成本价调整
                isEditPurchasePrice = isEditPurchasePrice,
                //是否有子档
                pricing_mode = pricing_mode,
                //全局是否隐藏成本价
                softHiddenCostPriceFlag = softHiddenCostPriceFlag,
                // 是否有新增权限
                canInsert = Power.CanInsert,
                // 是否POS只读状态 两种
                pos_read = pos_read,
                // 是否进销存只读状态
                Q_read = pos_read,
                //useroption  是否隐藏零售价权限
                softHiddenSalesPriceFlag = softHiddenSalesPriceFlag,
                //useroption  是否隐藏配送价权限
                softHiddenDeliveryPriceFlag = softHiddenDeliveryPriceFlag,
                //--------------------

                PickUpTypeList = PickUpTypeList,
                ItemStateList = ItemStateList,

                isReadOnly = false,

                isIncluded = isIncluded,

                // 规格
                MultiColourList = (!string.IsNullOrWhiteSpace(entity.ColourOptionId) && !string.IsNullOrWhiteSpace(entity.ColourOptionName)) ? new List<DictTable> { new DictTable { OptionId = entity.ColourOptionId, OptionName = entity.ColourOptionName } } : new List<DictTable>(),
                MultiSizeList = (!string.IsNullOrWhiteSpace(entity.SizeOptionId) && !string.IsNullOrWhiteSpace(entity.SizeOptionName)) ? new List<DictTable> { new DictTable { OptionId = entity.SizeOptionId, OptionName = entity.SizeOptionName } } : new List<DictTable>()

            };
		}

        #region 获取'差率'设置信息
        //根据'Key'获取'差率'信息；
        private decimal GetPriceRoteNew(Item entity, string Columns) {
            //根据商品品牌，查找'差率'；
            decimal rate = 0;
            // The brand is tried first; its id is decoded with `DecodeKeyAsStr` before loading,
            // and the `Columns` name picks which of the four brand rates is read. An unknown name
            // leaves the rate at 0.
            if (!string.IsNullOrEmpty(entity.ItemBrandId)) {
                ItemBrand newItemBOR = new ItemBrand();
                newItemBOR = ItemBrandBiz.Proxy.Load(BaseUtil.DecodeKeyAsStr(entity.ItemBrandId));
                switch (Columns) {
                    case "SalesPriceRate":
                        rate = BaseUtil.VarToDecimal(newItemBOR.SalesPriceRate);
                        break;
                    case "RetailPriceRate":
                        rate = BaseUtil.VarToDecimal(newItemBOR.RetailPriceRate);
                        break;
                    case "DeliveryPriceRate":
                        rate = BaseUtil.VarToDecimal(newItemBOR.DeliveryPriceRate);
                        break;
                    case "VipPriceRate":
                        rate = BaseUtil.VarToDecimal(newItemBOR.VipPriceRate);
                        break;
                }
            }

            // A zero rate, from no brand, a zero brand value or an unmatched column name, falls
            // back to the class table. The first row whose value in that column is above zero
            // wins. For example, with rows holding 0 and 1.05, the rate becomes 1.05; if every row
            // holds 0, the method returns 0.
            if (rate == 0) {
                //根据商品类别，查找'差率'；
                DataTable dt = EntityBiz<PelmeRa.Bll.BaseInfo.ItemClsBiz, PelmeRa.Model.BaseInfo.ItemCls>.Proxy.GetItemClsId(entity.ItemClsId);
                if (dt.Rows.Count > 0) {
                    for (int i = 0; i < dt.Rows.Count; i++) {
                        if (BaseUtil.VarToFloat(dt.Rows[i][Columns].ToString()) > 0) {
                            rate = BaseUtil.VarToDecimal(dt.Rows[i][Columns].ToString());
                            break;
                        }
                    }
                }
            }
            return rate;
        }
        #endregion

        /// <summary>
        /// Fills a new `Item` in place; nothing is returned. Request values for class, brand,
        /// supplier and module are taken only when present, and each one that was given overrides
        /// the default the settings would produce.
        /// </summary>
        protected override void OnNewEntity(Item entity) {
            string ItemClsId = null;
            string ItemBrandId = null;
            string SupplierId = null;
            string moduleId = null;

            dynamic requestData = PelmeRa.Web.Global.ExtSessions.Request(this);
            if (requestData != null) {
                if (requestData.ItemClsId != null) { ItemClsId = requestData.ItemClsId; }
                if (requestData.moduleId != null) { moduleId = requestData.moduleId; }
                if (requestData.ItemBrandId != null) { ItemBrandId = requestData.ItemBrandId; }
                if (requestData.SupplierId != null) { SupplierId = requestData.SupplierId; }
            }
            
            MiscBiz.Proxy.GetSystemValue("Base_Item_BottomClsId", "0");

            // 查询系统参数
            SysSettingBiz.Proxy.Load("Base_ItemCls_Levels"); // 获取类级数
            // Of these settings, `autoId`, `autoIdLength` and the two tax rates are used below;
            // the tax rates are converted with `VarToFloat` and stored on the entity.
            SysSetting autoId = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", user.OrganNo);  // 获取商品编号自动生成
            SysSettingBiz.Proxy.Load("Base_ItemCls_LevelLength"); // 获取类级长度
            SysSetting autoIdLength = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId_Length", user.OrganNo); // 获取商品编号长度
            SysSetting purchaseTaxRate = SysSettingBiz.Proxy.Load("Base_Item_Purchase_TaxRate");   // 采购进项税
            SysSetting salesTaxRate = SysSettingBiz.Proxy.Load("Base_Item_Sales_TaxRate");         // 销售销项税
            
            entity.PurchaseTaxRate = BaseUtil.VarToFloat(purchaseTaxRate.Value);
            entity.SalesTaxRate = BaseUtil.VarToFloat(salesTaxRate.Value);
            //----------------------------------
            // 商品分类
            if (ItemClsId != null && ItemClsId != "") {
                // The class id is trimmed of spaces only, not other whitespace. An automatic id is
                // built from it only when `Base_Item_AutoId` is exactly "1" and a length setting
                // exists.
                entity.ItemClsId = ItemClsId.Trim(' ');
                // 检查是否保存自动编码
                if (BaseUtil.VarToStr(autoId.Value) == "1" && autoIdLength != null) {
                    // 编号自动生成，此时编号命名为：大、中、小类别+三位数字
                    entity.Id = AutoBuildItemId(ItemClsId.Trim(' '));
                }
                // 查询选择的类别
                PelmeRa.Model.BaseInfo.ItemCls itemClsSingle = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.BaseInfo.ItemClsBiz, PelmeRa.Model.BaseInfo.ItemCls>.Proxy.Load(ItemClsId);
                if (itemClsSingle != null) {
                    entity.ClsName = itemClsSingle.Name;
                    // `ScopeId` is filled only when the class loads. An unknown class id leaves
                    // `ClsName` and `ScopeId` unchanged but keeps the trimmed `ItemClsId`.
                    entity.ScopeId = BranchManageScopeBiz.Proxy.SelectBranchManageScopeIdsByItemCls(entity.ItemClsId.Trim());
                }
            }
            else {
                entity.ItemClsId = "";
            }
            // 采购方式
            System.Data.DataTable dt1 = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.ItemBiz, PelmeRa.Model.Item>.Proxy.LoadPickUpType("'2'");
            // The purchase mode is taken from the lookup only when exactly one row of type '2'
            // comes back; zero or several rows give "0".
            if (dt1.Rows.Count == 1) {
                entity.PickUpType = dt1.Rows[0]["PickUpType"].ToString();
            }
            // 取默认采购
            else {
                entity.PickUpType = "0";
            }
            // 商品品牌
            SysSetting setting = SysSettingBiz.Proxy.LoadByKey("ItemInfoConsent_Brand", user.OrganNo);
            // When the `ItemInfoConsent_Brand` setting is "1", the brand found by searching id
            // "00" becomes the default. A brand id passed in the request is applied afterwards and
            // replaces it.
            if (setting != null && setting.Value == "1") {
                // 默认取未知
                string defBrand = "00"; // 有且只有未知品牌
                List<PelmeRa.Model.ItemBrand> brands = ItemBrandBiz.Proxy.SearchById(defBrand);
                if (brands.Count > 0) {
                    entity.ItemBrandId = BaseUtil.VarToStr(brands[0].Id);
                    entity.BrandName = BaseUtil.VarToStr(brands[0].Name);
                }
            }
            if (!string.IsNullOrEmpty(ItemBrandId)) {
                entity.ItemBrandId = ItemBrandId;
                entity.BrandName = EntityBiz<ItemBrandBiz, ItemBrand>.Proxy.Load(ItemBrandId).Name;
            }

            // 供应商
            if (!string.IsNullOrEmpty(SupplierId)) {
                entity.SupplierId = SupplierId;
                PelmeRa.Model.Supplier sp = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(SupplierId);
                if (sp != null) {
                    entity.SupplierName = sp.Name;
                    entity.SellWay = sp.SellWay;
                    entity.Sell_Way = sp.SaleWayName;
                    // `StockFlag` is false only when the supplier's `SellWay` is "B"; any other
                    // value, including null, gives true. Nothing is copied when the supplier does
                    // not load, though `SupplierId` is still set.
                    entity.StockFlag = sp.SellWay == "B" ? false : true;
                }
            }

            entity.BranchPriceAdjustFlag = true;
            entity.POSDiscountFlag = true;
            entity.POSBargainingFlag = true;
            entity.POSPresentFlag = true;
            entity.POSSwapFlag = true;
            entity.IntegralFlag = true;
            entity.CardPaymentFlag = true;
            entity.AllowPromotionFlag = true;
            entity.SerialNumberFlag = false;
            entity.BatchMGTFlag = false;
            entity.AssistantCommissionFlag = "1";   // 员工提点标志
            entity.PurchasePrice = 0;
            entity.SalesPrice = 0;
            entity.MinRetailPrice = 0;
            entity.DeliveryPrice = 0;               // 新添加，配送价默认绑定商品为0
            entity.ItemStatus = "0";        // 状态默认为：全部通用
            // `ValuationFlag` is "1` when a `moduleId` came with the request and "0" otherwise,
            // and `OnLoadPage` passes it straight back to the page.
            entity.ValuationFlag = string.IsNullOrEmpty(moduleId) ? "0" : "1";   // 商品类型：普通商品
            entity.Barcode = string.Empty;
            entity.BulkItemFlag = false;
            entity.IsExistCloudBarcode = true;
            // Both loaders receive the id, which may already be an auto-built one, together with
            // `IsNewEntity`, so they can tell a new item from an existing one.
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);     // 加载供应商专柜数据
            entity.ItemTares = GetItemTareInfo(entity.Id, entity.IsNewEntity);     //加载商品皮重维护数据
            entity.Storage = "0";   //默认保质期为0
        }
        
	}
}
