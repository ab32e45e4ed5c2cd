/*
 * Manages new-item application sheets: it builds list filters, assembles the data the edit form
 * needs, sets defaults for new sheets, validates and normalises sheets before saving, and approves
 * a sheet by copying it into a new Item record. Most of the work runs in hooks overridden from
 * BaseItemController<NewItemApply>. The remaining public actions serve wizard steps, barcode,
 * price and supplier lookups, branch manage-scope links, and batch approve or modify. Many rules
 * depend on organisation settings read through SysSettingBiz. For example, Base_Item_AutoId
 * decides whether approval generates the item code through AutoBuildItemId or requires a typed
 * code that does not exist yet. Batch approval reuses the single-sheet path: OnLoadEntity, then
 * OnValidate, then DoApprove for each id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System.Data;
using System.Text;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// The Id of a NewItemApply can be empty until approval: OnSaveEntity stores an empty string
    /// for a new sheet without a code, and DoApprove later writes the final item code into the
    /// stored sheet.
    /// </summary>
    public class NewItemApplyController : BaseItemController<NewItemApply>
    {

        /// <summary>
        /// Backing field for ssAutIdType. A null or empty value means the setting has not been read
        /// yet.
        /// </summary>
        private String _ssAutIdType;

        /// <summary>
        /// Hands the base controller the fixed function id of this page.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0136";
        }

        /// <summary>
        /// Builds the SQL condition text for the list query from the posted search object. Aliases
        /// a and g must match the query that receives this fragment.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string itemId = obj.Id;
            string barcode = obj.Barcode;
            string name = obj.Name;
            string itemClsId = obj.ItemClsId;
            string itemBrandId = obj.ItemBrandId;
            string supplierId = obj.SupplierId;
            string approveFlag = obj.ApproveFlag;
            string branchId = obj.BranchId;
            // The filter starts with " 1=1" so every later condition can be appended with a
            // leading "and", whichever of the filters are present.
            var sqlFilter = " 1=1";
            SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", itemId);
            // A barcode search matches either the sheet's main barcode or any extra barcode of the
            // same item in ItemBarcode. Quotes are doubled first, so a search for O'K is written
            // as O''K inside the literal.
            if (!string.IsNullOrEmpty(barcode))
            {
                // The subquery writes the {WHERE} token where the condition keyword goes, the same
                // way as the other subqueries in this method, so new subqueries here should use
                // the same form.
                sqlFilter += " and (a.Barcode like '%" + EscapeSqlValue(barcode) + "%' or a.Id in (select ItemId from ItemBarcode " +
                             "{WHERE}" + " Barcode like '%" + EscapeSqlValue(barcode) + "%'))";
            }
            SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Name", name);

            // Keys posted by the client are passed through BaseUtil.DecodeKeyAsStr before use. The
            // class id uses a like match, while brand and branch require equality.
            SqlUtil.AndQLike(ref sqlFilter, "a.ItemClsId", BaseUtil.DecodeKeyAsStr(itemClsId));
            SqlUtil.AndQSame(ref sqlFilter, "a.ItemBrandId", BaseUtil.DecodeKeyAsStr(itemBrandId));
            SqlUtil.AndQSame(ref sqlFilter, "g.BranchId", BaseUtil.DecodeKeyAsStr(branchId));
            // A supplier search matches either the main SupplierId or any supplier linked to the
            // item in ItemSup.
            var SupplierId = BaseUtil.DecodeKeyAsStr(supplierId);
            if (!string.IsNullOrEmpty(SupplierId))
            {
                sqlFilter += " and (a.SupplierId = '" + EscapeSqlValue(SupplierId) + "' OR a.Id IN ( SELECT ItemId FROM ItemSup " +
                              "{WHERE}" + " SupplierId = '" + EscapeSqlValue(SupplierId) + "')) ";
            }

            // ApproveFlag is compared as plain text after VarToStr, with no key decoding.
            SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(approveFlag));
            // Users whose Property is "8" or "6" only see sheets from three branch sets joined by
            // UNION: the around-branches configured for the operator's branch, branches whose
            // ParentId is the operator's branch, and the operator's own branch.
            if (user.Property == "8" || user.Property == "6")
            {
                sqlFilter += " AND g.BranchId in (SELECT AroundBranchId FROM AroundBranchSetting " + "{WHERE}" +
                             " BranchId = (SELECT BranchId FROM dbo.Operator " + "{WHERE}" + " id = '" +
                             Sess.User.ID + "')   " +
                             "UNION SELECT Id FROM dbo.Branch " + "{WHERE}" + " ParentId = (SELECT BranchId FROM dbo.Operator " +
                             "{WHERE}" + " id = '" + Sess.User.ID + "')  " +
                             "UNION SELECT BranchId FROM dbo.Operator " + "{WHERE}" + " id = '" + Sess.User.ID + "' ) ";
            }
            return sqlFilter;
        }

        /// <summary>
        /// Cost price is hidden on the list page unless the user's Property is "8" or "6". The
        /// user's own HideCostPriceFlag and the Property of the operator's branch are passed along
        /// separately for the page to combine.
        /// </summary>
        protected override object OnLoadListPage()
        {
            var isHideCostPriceFlag = true;
            if (user.Property == "8" || user.Property == "6")
            {
                isHideCostPriceFlag = false;
            }
            return new
            {
                HideCostPriceFlag = user.HideCostPriceFlag,
                Property = BranchBiz.Proxy.Load(Sess.User.OperBranchId).Property,
                IsHideCostPriceFlag = isHideCostPriceFlag
            };
        }


        /// <summary>
        /// Collects every related list and UI flag the edit form shows. For a new sheet most lists
        /// stay empty, because they are only queried when the entity already exists.
        /// </summary>
        protected override object OnLoadPage(NewItemApply entity)
        {
            #region 条码

            // Any value of Base_Item_AutoId other than "0", including an empty value, counts as
            // automatic coding being on.
            bool ssZdLrspm = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", user.OrganNo).Value != "0";

            //变量-通用条码是否可自动生成
            bool ssTytm = false;
            if (entity.IsNewEntity)
            {
                // Automatic barcode generation is only reported for new sheets; for existing ones
                // ssTytm stays false.
                ssTytm = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoBarcode", user.OrganNo).Value != "0";
            }

            //变量-条码
            var barcodeList = new List<ItemBarcode>();
            if (!entity.IsNewEntity)
            {
                var entParams = new EntityParams();
                // The Id is trimmed and its quotes doubled before it goes into the ItemId filter.
                // The same pattern is used for the package-unit lookup below.
                entParams.SqlFilter = "ItemId='" + EscapeSqlValue(entity.Id.Trim()) + "'";
                barcodeList = ItemBarcodeBiz.Proxy.ListByParams(entParams);
            }

            #endregion

            #region 第二行： 包装单位

            //变量-包装单位
            var ItemBarcodeUnitInfo = new List<ItemBarcodeUnit>();
            if (!entity.IsNewEntity)
            {
                var entParams = new EntityParams();
                entParams.SqlFilter = "ItemId='" + EscapeSqlValue(entity.Id.Trim()) + "'";
                ItemBarcodeUnitInfo = ItemBarcodeUnitBiz.Proxy.ListByParams(entParams);
            }

            #endregion

            #region 第三行：等级商品

            //变量-等级商品列表
            var ItemGradeInfo = new List<Item>();
            // Grade items are items whose ParentId equals this sheet's Id. The extra empty-Id
            // guard skips the query for a saved sheet that has no code yet.
            if (!entity.IsNewEntity && !string.IsNullOrEmpty(entity.Id))
            {
                var entParams = new EntityParams();
                entParams.SqlFilter = "a.ParentId='" + EscapeSqlValue(entity.Id.Trim()) + "'";
                ItemGradeInfo = ItemBiz.Proxy.ListByParams(entParams);
            }

            #endregion
            #region 第四行: 门店价格

            //变量-门店价格列表

            var BranchPriceList = new List<BranchItem>();
            if (!entity.IsNewEntity)
            {
                BranchPriceList = GetBranchPrice(entity.Id);
            }

            #endregion

            #region 第五行: 供应商列表

            //变量-供应商列表
            var ItemSupplierList = new List<ItemSup>();
            if (!entity.IsNewEntity)
            {
                ItemSupplierList = GetItemSuppliers(entity.Id);
            }

            #endregion

            #region  第六行: 分布门店

            //变量-排配门店列表
            var ManageScopeList = new List<BranchManageScope>();
            if (!entity.IsNewEntity)
            {
                // For an existing sheet, manage scope comes from the item's own links. For a new
                // sheet it is derived from the chosen class if one is set; otherwise the list
                // stays empty.
                ManageScopeList = BranchManageScopeBiz.Proxy.SelectBranchManageScopeByItemId(entity.Id.Trim());
            }
            //变量-通过类别编码获取经营的门店信息

            else if (entity.ItemClsId != null && entity.ItemClsId.Trim() != "")
            {
                ManageScopeList = BranchManageScopeBiz.Proxy.SelectBranchManageScopeByItemCls(entity.ItemClsId.Trim());
            }

            #endregion



            // The four price rates stay 0 when no class is chosen or the class lookup returns no
            // rows. Otherwise GetPriceRote takes, for each column, the first positive value found
            // in the returned rows.
            var salesPriceRate = 0.00M;
            var retailPriceRate = 0.00M;
            var deliveryPriceRate = 0.00M;
            var vipPriceRate = 0.00M;
            if (!string.IsNullOrEmpty(entity.ItemClsId))
            {
                var dtcls = ItemClsBiz.Proxy.GetItemClsId(entity.ItemClsId);
                if (dtcls.Rows.Count > 0)
                {
                    salesPriceRate = GetPriceRote("SalesPriceRate", dtcls);
                    retailPriceRate = GetPriceRote("RetailPriceRate", dtcls);
                    deliveryPriceRate = GetPriceRote("DeliveryPriceRate", dtcls);
                    vipPriceRate = GetPriceRote("VipPriceRate", dtcls);
                }
            }
            // This follows the same Property rule as the list page: only Property "8" or "6" users
            // see cost price by default.
            var isHideCostPriceFlag = true;
            if (user.Property == "8" || user.Property == "6")
            {
                isHideCostPriceFlag = false;
            }
            var isEditItemPriceFlag = false;
            var isEditItemCostPriceFlag = false;
            // Price editing is enabled only for existing sheets, and only when
            // Base_Item_PriceAdjust reads "1" after VarToStr.
            if (!entity.IsNewEntity && SysSettingBiz.Proxy.LoadByKey("Base_Item_PriceAdjust", user.OrganNo).Value.VarToStr() == "1")
            {
                isEditItemPriceFlag = true;
            }
            // Cost price becomes editable for an existing sheet that already has grade items,
            // which were loaded above.
            if (!entity.IsNewEntity && ItemGradeInfo.Count > 0)
            {
                isEditItemCostPriceFlag = true;
            }
            var isHideCostPriceFlag2 = user.HideCostPriceFlag;
            var isHideSalesPriceFlag = user.HideSalesPriceFlag;
            var isHidePoolRateFlag = user.HideDeliveryPriceFlag;
            // For existing sheets viewed by Property "8" or "6" users, the branch of the operator
            // who created the item is compared with the session OrganNo. When they differ, price
            // editing is forced on and cost price is hidden again, overriding the earlier false.
            if (!entity.IsNewEntity)
            {
                // Only the first matching item is used; a null or empty result leaves every flag
                // as computed above.
                var itemList = ItemBiz.Proxy.SearchById(entity.Id, "");
                if (itemList != null && itemList.Count > 0)
                {
                    if (user.Property == "8" || user.Property == "6")
                    {
                        var operId = itemList[0].OperId;
                        var operBranchId = OperatorBiz.Proxy.SearchByKey(operId).BranchId;
                        if (Sess.User.OrganNo != operBranchId)
                        {
                            isEditItemPriceFlag = true;
                            isHideCostPriceFlag = true;
                        }
                        // For these users the entity's PurchasePrice is overwritten with
                        // DeliveryPrice, whether or not the branches matched. Code that reads the
                        // entity after this hook sees the replaced value.
                        entity.PurchasePrice = entity.DeliveryPrice;
                    }
                }
            }

            // Pickup types are taken from the codes '1' and '2' returned by ItemBiz. Only when
            // that query yields nothing does the full dictionary list from DictBiz fill the
            // drop-down.
            var pickupTypeData = ItemBiz.Proxy.LoadPickUpType("'1','2'");
            List<DictTable> pickupTypeList;
            if (pickupTypeData != null && pickupTypeData.Rows.Count > 0)
            {
                pickupTypeList = pickupTypeData.AsEnumerable().Select(a => new DictTable()
                {
                    OptionId = a.Field<string>("PickUpType"),
                    OptionName = a.Field<string>("Name"),
                }).ToList();
            }
            else
            {
                pickupTypeList = DataBiz<DictBiz>.Proxy.ListPickUpType().Select(a => new DictTable()
                {
                    OptionId = a.Id,
                    OptionName = a.Name
                }).ToList();
            }

            var itemStateList = DataBiz<DictBiz>.Proxy.ListItemState();

            // Only an exact "1" turns ShowSupplierBranchRelation on. IsShowSupplierBranchRelation
            // below is always true, and the two recommended-price flags are always false.
            var ssShowSupplierBranchRelation = SysSettingBiz.Proxy.LoadByKey("ShowSupplierBranchRelation", user.OrganNo).Value == "1";
            return new
            {
                Property = BranchBiz.Proxy.Load(Sess.User.OperBranchId).Property,
                BarcodeList = barcodeList,  //条码列表
                ItemBarcodeUnitList = ItemBarcodeUnitInfo, //包装单位信息
                ItemGradeList = ItemGradeInfo, //等级商品信息
                BranchPriceList = BranchPriceList,  // 门店价格
                ItemSupplierList = ItemSupplierList, //供应商列表
                ManageScopeList = ManageScopeList, //经营门店列表
                ssZdLrspm,
                ssTytm,
                ratePrice = new { salesPriceRate, retailPriceRate, deliveryPriceRate, vipPriceRate },
               entity.ValuationFlag,
               IsHideCostPriceFlag = isHideCostPriceFlag,
               IsEditItemPriceFlag = isEditItemPriceFlag,
               IsEditItemCostPriceFlag = isEditItemCostPriceFlag,
               HideCostPriceFlag = isHideCostPriceFlag2,
               Power.CanInsert,
               IsShowRecomPrice = false,
               IsShowRecomTransPrice = false,
               HideSalesPriceFlag = isHideSalesPriceFlag,
               HidePoolRateFlag = isHidePoolRateFlag,
               PickupTypeList = pickupTypeList,
               ItemStateList = itemStateList,
               IsShowSupplierBranchRelation = true,
               ShowSupplierBranchRelation = ssShowSupplierBranchRelation
            };
        }

        /// <summary>
        /// Fills default values for a freshly created sheet before the form shows it.
        /// </summary>
        protected override void OnNewEntity(NewItemApply entity)
        {
            var ssShenChengBM = DataBiz<MiscBiz>.Proxy.GetSystemValue("Base_Item_BottomClsId", "0");


            var ss_leixingjibie = SysSettingBiz.Proxy.Load("Base_ItemCls_Levels");
            var ssZdLrspm = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", user.OrganNo).Value;
            var ss_jibiegewei = SysSettingBiz.Proxy.Load("Base_ItemCls_LevelLength");
            var ssAutoidlength = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId_Length", user.OrganNo);

            #region 设置默认值

            // Tax rates come from Load without an organisation number, unlike most other settings
            // here, which are read per OrganNo through LoadByKey.
            var ssTaxRate = SysSettingBiz.Proxy.Load("Base_Item_Purchase_TaxRate");
            var ssSalesTaxRate = SysSettingBiz.Proxy.Load("Base_Item_Sales_TaxRate");

            entity.PurchaseTaxRate = ssTaxRate.Value.VarToFloat();
            entity.SalesTaxRate = ssSalesTaxRate.Value.VarToFloat();
            var getRet = ItemBiz.Proxy.LoadPickUpType("'2'");
            // The pickup type for code '2' is used only when exactly one row comes back. Zero rows
            // or several rows both fall back to "0".
            if (getRet.Rows.Count == 1)
            {
                entity.PickUpType = getRet.Rows[0]["PickUpType"].ToString();
            }
            else
            {
                entity.PickUpType = "0";
            }
            #endregion

            #region 同步品牌
            // When ItemInfoConsent_Brand is "1" and a brand with id "00" exists, the new sheet
            // starts with that brand's id and name. Otherwise the brand stays unset.
            var ssBrandconsent = SysSettingBiz.Proxy.LoadByKey("ItemInfoConsent_Brand", user.OrganNo);
            if (ssBrandconsent != null && ssBrandconsent.Value == "1")
            {
                var brandid = "00";
                var brandlist = ItemBrandBiz.Proxy.SearchById(brandid);
                if (brandlist.Count > 0)
                {
                    entity.ItemBrandId = brandlist[0].Id.VarToStr();
                    entity.BrandName = brandlist[0].Name.VarToStr();
                }
            }
            #endregion

            // By default new sheets allow branch price adjustment, POS discount, bargaining,
            // presents, swaps and points. They also start with zero prices, status "0",
            // ValuationFlag "0" and an empty barcode.
            entity.BranchPriceAdjustFlag = true;
            entity.POSDiscountFlag = true;
            entity.POSBargainingFlag = true;
            entity.POSPresentFlag = true;
            entity.POSSwapFlag = true;
            entity.IntegralFlag = true;
            entity.AssistantCommissionFlag = "1";
            entity.PurchasePrice = 0;
            entity.SalesPrice = 0;
            entity.MinRetailPrice = 0;
            entity.DeliveryPrice = 0;
            entity.ItemStatus = "0";
            entity.ValuationFlag = "0";
            entity.Barcode = string.Empty;
            
        }

       

        /// <summary>
        /// Collects every problem into one message so the user sees them together, and sets Status
        /// 1 only when no message was added. The barcode-existence checks inside the empty-barcode
        /// branch are the only ones that return early.
        /// </summary>
        protected override ObjResult OnValidate(NewItemApply entity)
        {
            var re = new ObjResult { Status = 0, Msg = "" };
            //判断商品必须是末级类别
            var ssShenChengBM = DataBiz<MiscBiz>.Proxy.GetSystemValue("Base_Item_BottomClsId", "0");

            var ssTiaoma = SysSettingBiz.Proxy.LoadByKey("Base_Item_Barcode", "").Value;

            //2.获取类别的级次
            var ss_leixingjibie = SysSettingBiz.Proxy.Load("Base_ItemCls_Levels");
            var ss_jibiegewei = SysSettingBiz.Proxy.Load("Base_ItemCls_LevelLength");

            // An empty Base_Item_AutoId_Length setting blocks saving for the organisation.
            if (SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId_Length", Sess.User.OrganNo).Value.IsEmpty())
            {
                re.Msg += "请在档案设置中填写编码位数。";
            }
            // The required class id length is levels times digits per level. For example, 3 levels
            // of 2 digits give 6, so with Base_Item_BottomClsId "1" a decoded class id of "0102"
            // is rejected and "010203" passes.
            var lens = BaseUtil.VarToInt(ss_leixingjibie.Value) * BaseUtil.VarToInt(ss_jibiegewei.Value);
            if (ssShenChengBM == "1" && BaseUtil.DecodeKeyAsStr(entity.ItemClsId).Length != lens)
            {
                re.Msg += "商品类别必须选择末级类别编码。";
            }
            if (entity.IsNewEntity && ItemBiz.Proxy.IsExistId(entity.Id))
            {
                re.Msg += "商品编码已经存在。";
            }
            // The name uniqueness check only runs when Base_Item_NameDuplicated is "0". The
            // sheet's Id is passed along with the name.
            if (SysSettingBiz.Proxy.LoadByKey("Base_Item_NameDuplicated", Sess.User.OrganNo).Value == "0" && ItemBiz.Proxy.IsExistName(entity.Id, entity.Name.VarToStr()))
            {
                re.Msg += "商品名称已经存在。";
            }
            // A zero retail price is rejected unless RetailSetPriceFlag is set. Dequal is used for
            // the zero comparison instead of ==.
            if (!entity.RetailSetPriceFlag && BaseUtil.Dequal(entity.RetailPrice, 0))
            {
                re.Msg += "零售价不能为空。";
            }

            //判断国际条码
            if (BaseUtil.IsEmpty(entity.Barcode))
            {
                entity.Barcode = entity.Id;
                // With Base_Item_Barcode "0" the derived barcode must be unused. With any other
                // setting the check only applies when ValuationFlag is "0".
                if (ssTiaoma == "0")
                {
                    if (ItemBiz.Proxy.IsExistItemBarcode((entity.Id ?? string.Empty).Trim(), entity.Barcode))
                    {
                        re.Msg += "已存在的国际条码，请重新输入。";
                        return re;
                    }
                }
                else if (entity.ValuationFlag.Trim() == "0")
                {
                    if (ItemBiz.Proxy.IsExistItemBarcode((entity.Id ?? string.Empty).Trim(), entity.Barcode))
                    {
                        re.Msg += "计重商品国际条码重复，请重新输入。";
                        return re;
                    }

                }
                
            }
            string itemId = entity.Id;
            string barcode = entity.Barcode;
            var baeaset = new EntityParams();
            // Looks for other sheets (a.Id differs) that already carry the same barcode. The
            // result only counts when Base_Item_Barcode is "0".
            string sFilter = " 1=1 and a.Id<>'" + EscapeSqlValue(itemId) + "' and a.Barcode=" + SqlUtil.GetSQLValue(barcode) + "";
            baeaset.SqlFilter = sFilter;
            List<NewItemApply> listunity = NewItemApplyBiz.Proxy.ListByParams(baeaset);
            if (ssTiaoma == "0")
            {
                if (ItemBiz.Proxy.IsExistsBarCode(barcode, itemId) ||
                    (ssTiaoma == "0" && listunity.Count > 0))
                {

                    re.Msg += "已存在的国际条码，请重新输入。";
                }
            }

            // With setting "1", a barcode that collides with the item's extra barcodes in the
            // multi-barcode table is reported.
            if (ssTiaoma == "1")
            {
                if (ItemBiz.Proxy.IsExistsMutilBarCode(itemId, barcode))
                {
                    re.Msg += "国际条码在一品多码内条码相同。";
                }
            }
            // For existing sheets with setting "0", the same multi-barcode collision is reported
            // with a stricter message.
            if (!entity.IsNewEntity)
            {
                if (ssTiaoma == "0")
                {
                    if (ItemBiz.Proxy.IsExistsMutilBarCode(itemId, barcode))
                    {
                        re.Msg += "国际条码不能和一品多码内条码相同，请重新输入。";
                    }
                }
            }
            // Neither the barcode nor the item code may equal a package-unit barcode. An empty
            // second argument is passed to both checks.
            if(ItemBiz.Proxy.IsExistsBarCodeUnit(entity.Barcode, ""))
            {
                re.Msg += "国际条码不能与一品多包装码相同，保存失败。";
            }
            if (ItemBiz.Proxy.IsExistsBarCodeUnit(entity.Id, ""))
            {
                re.Msg += "商品编码不能与一品多包装码相同，保存失败。";
            }
            //生鲜商品国际条码判断不能重复
            if (entity.ValuationFlag.ToString() != "0")
            {
                if (entity.Barcode.VarToStr().Length < 5 || entity.Barcode.VarToStr().Length > 16)
                {
                    re.Msg += "生鲜码的国际条码长度只能为5位到16位。";
                }

                if (entity.IsNewEntity)
                {
                    if (ItemBiz.Proxy.IsExistsBarCodeForFreshGoods(barcode))
                    {
                        re.Msg += "该生鲜商品国际条码已经存在，保存失败。";
                    }
                }
                else
                {
                    if (ItemBiz.Proxy.IsExistsBarCodeForFreshGoodsByItemId(barcode, entity.Id))
                    {
                        re.Msg += "该生鲜商品国际条码已经存在，保存失败。";
                    }
                }
            }

            if (re.Msg == "")
            {
                re.Status = 1;
            }
            return re;
        }

        /// <summary>
        /// Normalises the sheet just before it is stored; it only adjusts fields and does not
        /// reject anything.
        /// </summary>
        protected override void OnSaveEntity(NewItemApply entity)
        {
            #region 设置默认值
            if (BaseUtil.IsEmpty(entity.Barcode) && !BaseUtil.IsEmpty(entity.Id))
            {
                entity.Barcode = entity.Id;
            }
            // Tax rates are rounded to two decimals through string formatting. For example, 13.456
            // becomes "13.46" and is parsed back as 13.46.
            entity.PurchaseTaxRate = BaseUtil.VarToFloat(entity.PurchaseTaxRate.ToString("f2"));
            entity.SalesTaxRate = BaseUtil.VarToFloat(entity.SalesTaxRate.ToString("f2"));
            // Non-service items sold with a SellWay other than "B" are stock managed, and service
            // items with a SellWay other than "B" are not. With SellWay "B" the posted StockFlag
            // is left as it is.
            if (!entity.ServesItemFlag && entity.SellWay != "B")
            {
                entity.StockFlag = true;
            }
            else if (entity.SellWay != "B")
            {
                entity.StockFlag = false;
            }

            // An empty mnemonic code is built from the spelling of the name and cut to at most 10
            // characters.
            if (BaseUtil.VarToStr(entity.MnemonicCode) == "")
            {
                var mart = ChineseConvertor.GetChineseSpell(BaseUtil.VarToStr(entity.Name));
                if (mart.Length > 10)
                {
                    mart = mart.Substring(0, 10);
                }
                entity.MnemonicCode = mart;
            }
            if (entity.IsNewEntity)
            {
                // New sheets get their FlowId from NewItemApplyBiz and are stamped with the
                // current operator and time. A null Id is stored as an empty string.
                entity.FlowId = NewItemApplyBiz.Proxy.GetFlowId();
                if (entity.Id == null)
                {
                    entity.Id = string.Empty;
                }
                entity.OperId = Sess.User.ID;
                entity.OperDate = DateTime.Now;
            }
            // The stock rule is repeated with the decoded SellWay. StockFlag ends up true whenever
            // the item is not a service and the decoded value is not "B".
            if (!entity.ServesItemFlag && BaseUtil.DecodeKeyAsStr(entity.SellWay) != "B")
            {
                entity.StockFlag = true;
            }
            #endregion
        }

        /// <summary>
        /// Before a sheet is deleted, its item-barcode pair and all its package-unit barcode pairs
        /// are removed.
        /// </summary>
        protected override void OnDeleteBefore(string id)
        {
            var model = NewItemApplyBiz.Proxy.Load(id);
            // Pairs are written as "ItemId,Barcode", and several pairs are joined with ";". For
            // example, "A1,B1;A1,B2" stands for two units of item A1. With no units the second
            // call receives an empty string.
            string itemBarcodePair = model.Id + "," + model.Barcode;
            DeleteItemBarcode(itemBarcodePair);

            var entParams = new EntityParams();
            entParams.SqlFilter = "ItemId='" + EscapeSqlValue(model.Id) + "'";
            var bulist = ItemBarcodeUnitBiz.Proxy.ListByParams(entParams);

            string objc = string.Join(";", bulist.Select(a => a.ItemId + "," + a.Barcode).ToList());
            DeleteItemBarcodeUnit(objc);
        }
        /// <summary>
        /// 保存归属分类后，下一步
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public object ItemClsNext(NewItemApply entity)
        {
            // Wizard step after the class is chosen. It returns the class price rates for the form
            // to prefill prices and an always empty ManageScopeList.
            var re = new ObjResult { Status = 1, Msg = "" };
            var retailPriceRote = 0.00M;
            var deliveryPriceRote = 0.00M;
            var salesPriceRote = 0.00M;
            var vipPriceRote = 0.00M;
            if (entity.ItemClsId != null && entity.ItemClsId != "")
            {
                var dtcls = ItemClsBiz.Proxy.GetItemClsId(entity.ItemClsId);
                if (dtcls.Rows.Count > 0)
                {
                    salesPriceRote = GetPriceRote("SalesPriceRate", dtcls);
                    retailPriceRote = GetPriceRote("RetailPriceRate", dtcls);
                    deliveryPriceRote = GetPriceRote("DeliveryPriceRate", dtcls);
                    vipPriceRote = GetPriceRote("VipPriceRate", dtcls);
                }
            }
            re = AutoBuildItemId(entity, re);
            var retailPriceInfo = new List<BranchManageScope>();
            return new
            {
                ItemInfo = entity,
                Reobj = re,
                RatePrice = new
                {
                    salesPriceRote,
                    retailPriceRote,
                    deliveryPriceRote,
                    vipPriceRote
                },
                ManageScopeList = retailPriceInfo,
            };
        }
        private ObjResult AutoBuildItemId(NewItemApply entity, ObjResult re)
        {
            return re;
        }


        /// <summary>
        /// Scans the rows in order and returns the first value of the named column that is greater
        /// than 0. For example, rows holding 0, 1.2 and 1.5 give 1.2. A null or empty table, or no
        /// positive value, gives 0.
        /// </summary>
        private decimal GetPriceRote(string Columns, DataTable dtcls)
        {
            var newRetailPriceRote = 0.00M;
            if (dtcls == null || dtcls.Rows.Count <= 0)
            {
                return decimal.Zero;
            }

            if (dtcls.Rows.Count > 0)
            {
                for (var i = 0; i < dtcls.Rows.Count; i++)
                {
                    // The comparison parses the value as a float, but the returned value is
                    // converted separately with VarToDecimal.
                    if (BaseUtil.VarToFloat(dtcls.Rows[i][Columns].ToString()) > 0)
                    {
                        newRetailPriceRote = BaseUtil.VarToDecimal(dtcls.Rows[i][Columns]);
                        break;
                    }
                }
            }
            return newRetailPriceRote;
        }

        /// <summary>
        /// 获取商品编码或上级商品编码
        /// </summary>
        /// <returns></returns>
        public object GetItemIdOrParentId(string Itemid)
        {
            // Only normalises the value through VarToStr and echoes it back.
            Itemid = BaseUtil.VarToStr(Itemid);
            return new { Itemid = Itemid };
        }

        /// <summary>
        /// 截断编码
        /// </summary>
        /// <returns></returns>
        private string CreateAutId(string clsId, int maxLen)
        {
            // Keeps at most maxLen leading characters and trims the result. For example,
            // ("010203", 4) gives "0102", and a shorter id is returned whole but trimmed.
            if (clsId.Length <= maxLen)
            {
                return clsId.Trim();
            }
            return clsId.Substring(0, maxLen).Trim();
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL literal. Null stays null,
        /// which string concatenation writes as nothing, so "ItemId='" + null + "'" becomes
        /// ItemId=''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 自动生成商品编码
        /// </summary>
        /// <returns></returns>
        private string AutoBuildItemId(NewItemApply model)
        {
            var reItemId = "";
            //获取设置信息
            var ssAutoid = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", Sess.User.OrganNo);
            var ssAutoidType = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutId_Type", Sess.User.OrganNo);
            var ssAutoidcodelong = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutId_Len", Sess.User.OrganNo);
            var ssAutoidlength = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId_Length", Sess.User.OrganNo);
            var ssAutoidmaxlen = 0;
            if (ssAutoid.Value == "1")
            {
                // Tries up to 1024 candidates and stops at the first one that
                // SelectIsExistItemBarcode does not report as 1.
                for (var i = 0; i < 1024; i++)
                {
                    var maxid = 0;
                    var enditemclsnum = string.Empty;
                    if (ssAutoidType.Value == "0")
                    {
                        if (!string.IsNullOrEmpty(BaseUtil.VarToStr(ssAutoidcodelong.Value)) && BaseUtil.VarToStr(ssAutoidcodelong.Value) != "")
                        {
                            ssAutoidmaxlen = BaseUtil.VarToInt(ssAutoidcodelong.Value);
                        }
                        else
                        {
                            ssAutoidmaxlen = BaseUtil.DecodeKeyAsStr(model.ItemClsId).Length;
                        }

                        // GetMaxItemNo returns the highest existing code for the prefix. Only its
                        // last N characters are kept, N being the configured digit count, and they
                        // must parse as an int or the method throws. An empty result leaves the
                        // maximum at 0.
                        enditemclsnum = ItemBiz.Proxy.GetMaxItemNo(CreateAutId(BaseUtil.DecodeKeyAsStr(model.ItemClsId), ssAutoidmaxlen), BaseUtil.VarToInt(ssAutoidlength.Value));

                        if (enditemclsnum.Length >= BaseUtil.VarToInt(ssAutoidlength.Value))
                        {
                            enditemclsnum = enditemclsnum.Substring(enditemclsnum.Length - BaseUtil.VarToInt(ssAutoidlength.Value), BaseUtil.VarToInt(ssAutoidlength.Value));
                        }
                        if (enditemclsnum != "" && !int.TryParse(enditemclsnum, out maxid))
                        {
                            throw new Exception("已存在的数据不符合自动生成编码的规则。");
                        }
                        // The method throws when the next number needs more than N digits. For
                        // example, with N = 2 a maximum of 99 cannot be followed.
                        if ((maxid + 1).ToString().Length > BaseUtil.VarToInt(ssAutoidlength.Value))
                        {
                            throw new Exception("此商品类别已达到自动生成商品编码的最大值。");
                        }
                        // The number used is the larger of the attempt index and the stored
                        // maximum, plus one. With prefix "0102", N = 4 and a stored maximum of 7,
                        // attempts 0 to 7 all produce "01020008" and attempt 8 produces
                        // "01020009".
                        if (i > maxid)
                        {
                            maxid = i;
                        }
                        reItemId = CreateAutId(BaseUtil.DecodeKeyAsStr(model.ItemClsId), ssAutoidmaxlen) + (maxid + 1).ToString().PadLeft(BaseUtil.VarToInt(ssAutoidlength.Value), '0');
                    }
                    // The supplier-based branch repeats the class-based steps, with the decoded
                    // SupplierId as the prefix source.
                    if (ssAutoidType.Value == "1")
                    {
                        if (!string.IsNullOrEmpty(BaseUtil.VarToStr(ssAutoidcodelong.Value)) && BaseUtil.VarToStr(ssAutoidcodelong.Value) != "")
                        {
                            ssAutoidmaxlen = BaseUtil.VarToInt(ssAutoidcodelong.Value);
                        }
                        else
                        {
                            ssAutoidmaxlen = BaseUtil.DecodeKeyAsStr(model.SupplierId).Length;
                        }

                        enditemclsnum = ItemBiz.Proxy.GetMaxItemNo(CreateAutId(BaseUtil.DecodeKeyAsStr(model.SupplierId), ssAutoidmaxlen), BaseUtil.VarToInt(ssAutoidlength.Value));

                        if (enditemclsnum.Length >= BaseUtil.VarToInt(ssAutoidlength.Value))
                        {
                            enditemclsnum = enditemclsnum.Substring(enditemclsnum.Length - BaseUtil.VarToInt(ssAutoidlength.Value), BaseUtil.VarToInt(ssAutoidlength.Value));
                        }
                        if (enditemclsnum != "" && !int.TryParse(enditemclsnum, out maxid))
                        {
                            throw new Exception("已存在的数据不符合自动生成编码的规则。");
                        }
                        if ((maxid + 1).ToString().Length > BaseUtil.VarToInt(ssAutoidlength.Value))
                        {
                            throw new Exception("此供应商商品已达到自动生成商品编码的最大值。");
                        }
                        if (i > maxid)
                        {
                            maxid = i;
                        }
                        reItemId = CreateAutId(BaseUtil.DecodeKeyAsStr(model.SupplierId), ssAutoidmaxlen) + (maxid + 1).ToString().PadLeft(BaseUtil.VarToInt(ssAutoidlength.Value), '0');
                    }

                    if (BaseUtil.VarToInt(ItemBarcodeBiz.Proxy.SelectIsExistItemBarcode(reItemId)) != 1)
                    {
                        break;
                    }

                }
            }
            return reItemId;
        }




        /// <summary>
        /// 审核商品资料申请单
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult DoApprove(NewItemApply model)
        {
            var re = new ObjResult { Status = 0, Msg = "" };
            if (string.IsNullOrWhiteSpace(model.SupplierId.DecodeKeyAsStr()))
            {
                re.Msg = "请选择主供应商";
                return re;
            }


            // Loading by FlowId and checking ApproveFlag stops a sheet from being approved twice.
            var para = NewItemApplyBiz.Proxy.Load(model.FlowId);
            if (para.ApproveFlag)
            {
                re.Msg = "该申请单已审核，不能重复审核。";
                return re;
            }


            string itemId = string.Empty;
            // With automatic coding, any typed Id is ignored in favour of a generated code.
            // Otherwise the typed Id must be present and must not already exist as an item.
            if (SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", Sess.User.OrganNo).Value == "1")
            {
                itemId = AutoBuildItemId(model);
            }
            else
            {
                if (string.IsNullOrEmpty(model.Id))
                {
                    re.Msg = "请输入商品编码。";
                    return re;
                }
                if (ItemBiz.Proxy.IsExistId(model.Id))
                {
                    re.Msg = "此商品编码已存在。";
                    return re;
                }
                itemId = model.Id;
            }

            if (itemId == null || itemId == "")
            {
                re.Msg = "商品编码无效。";
                return re;
            }
            //如果国际条码为空，标识符自动为商品编码
            if (BaseUtil.IsEmpty(model.Barcode) && !BaseUtil.IsEmpty(itemId))
            {
                model.Barcode = itemId;
            }

            //是否允许条码不唯一
            if (SysSettingBiz.Proxy.LoadByKey("Base_Item_Barcode", Sess.User.OrganNo).Value == "0")
            {
                if (ItemBiz.Proxy.IsExistItemBarcode(itemId, model.Barcode))
                {
                    re.Msg = string.Format("国际条码【{0}】已存在，审核失败。", model.Barcode);
                    return re;
                }
            }
            if(ItemBiz.Proxy.IsExistsBarCodeUnit(model.Barcode, ""))
            {
                re.Msg = "国际条码不能与一品多包装码相同，请确认。";
                return re;
            }
            if (ItemBiz.Proxy.IsExistsBarCodeUnit(model.Id, ""))
            {
                re.Msg = "商品编码不能与一品多包装码相同，请确认。";
                return re;
            }
            para.Id = itemId;
            para.ApproveFlag = true;
            para.ApproveId = Sess.User.ID;
            para.ApproveDate = DateTime.Now;
            // A supplier or sell way already stored on the sheet is kept; the posted, decoded
            // values only fill in blanks.
            para.SupplierId = !string.IsNullOrWhiteSpace(para.SupplierId) ? para.SupplierId : model.SupplierId.DecodeKeyAsStr();
            para.SellWay = !string.IsNullOrWhiteSpace(para.SellWay) ? para.SellWay : model.SellWay.DecodeKeyAsStr();
            para.PurchasePrice = model.PurchasePrice.VarToFloat();
            para.SalesPrice = model.SalesPrice.VarToFloat();
            para.RetailPrice = model.RetailPrice.VarToFloat();
            para.MinRetailPrice = model.MinRetailPrice.VarToFloat();
            para.DeliveryPrice = model.DeliveryPrice.VarToFloat();
            para.VipPrice2 = model.VipPrice2.VarToFloat();
            para.VipPrice3 = model.VipPrice3.VarToFloat();
            para.VipPrice4 = model.VipPrice4.VarToFloat();
            para.VipPrice5 = model.VipPrice5.VarToFloat();
            para.Barcode = model.Barcode;
            para.Name = model.Name;
            // The sheet is saved as approved before the Item is built. The Item is then filled
            // from the stored sheet, so posted fields not copied above do not reach it.
            NewItemApplyBiz.Proxy.Update(para);
            Item item = new Item();
            item.Id = para.Id;  //商品编码
            item.Barcode = para.Barcode; //国际条码
            item.ThirdPartyID = para.ThirdPartyID;  //第三方编码
            item.SellWay = para.SellWay; //经营方式
            item.Name = para.Name;       //商品名称
            item.MnemonicCode = para.MnemonicCode; //助记码
            item.SubName = para.SubName;//子名称
            item.Size = para.Size;//规格
            item.ProductPlace = para.ProductPlace;//产地
            item.UnitId = para.UnitId;//计量单位
            item.ItemClsId = para.ItemClsId;//所属类别
            item.ItemBrandId = para.ItemBrandId;//商品牌号
            item.SupplierId = para.SupplierId;//供应商编码
            item.StockFlag = para.StockFlag;//进销存管理
            item.ItemStatus = para.ItemStatus;//状态
            item.PurchasePrice = para.PurchasePrice;
            item.SalesPrice = para.SalesPrice;
            item.RetailPrice = para.RetailPrice;
            item.MinRetailPrice = para.MinRetailPrice;
            item.DeliveryPrice = para.DeliveryPrice;
            item.VipPrice = para.VipPrice;
            item.VipPrice2 = para.VipPrice2;
            item.VipPrice3 = para.VipPrice3;
            item.VipPrice4 = para.VipPrice4;
            item.VipPrice5 = para.VipPrice5;

            item.PurchaseUnit = para.PurchaseUnit;
            item.PurchaseUnitFactor = para.PurchaseUnitFactor;
            item.SalesUnit = para.SalesUnit;
            item.SalesUnitFactor = para.SalesUnitFactor;
            item.DeliveryUnit = para.DeliveryUnit;
            item.DeliveryUnitFactor = para.DeliveryUnitFactor;
            item.PurchaseTaxRate = para.PurchaseTaxRate;
            item.SalesTaxRate = para.SalesTaxRate;
            item.ShelfLife = para.ShelfLife;

            item.BranchPriceAdjustFlag = para.BranchPriceAdjustFlag;
            item.POSDiscountFlag = para.POSDiscountFlag;
            item.POSBargainingFlag = para.POSBargainingFlag;
            item.POSPresentFlag = para.POSPresentFlag;
            item.POSSwapFlag = para.POSSwapFlag;
            item.POSSwapDays = para.POSSwapDays; //换货天数
            item.PoolRate = para.PoolRate.VarToStr();
            item.IntegralFlag = para.IntegralFlag;
            item.IntegralScore = para.IntegralScore;
            item.AssistantCommissionFlag = para.AssistantCommissionFlag;
            item.AssistantCommissionRate = para.AssistantCommissionRate;
            item.AssistantCommissionAmt = para.AssistantCommissionAmt;
            item.OperId = para.OperId;
            item.OperDate = para.OperDate;
            item.PickUpType = para.PickUpType;
            item.ServesItemFlag = para.ServesItemFlag;
            item.ValuationFlag = para.ValuationFlag;
            item.RetailSetPriceFlag = para.RetailSetPriceFlag;
            item.GradeItemFlag = para.GradeItemFlag;
            item.Memo = para.Memo;
            item.DisplayObsoleteFlag = para.DisplayObsoleteFlag;
            item.DisPreDays = para.DisPreDays;
            // Every approved item is created with card payment allowed and Storage "0", whatever
            // the sheet holds.
            item.CardPaymentFlag = true;
            item.Storage = "0";
            ItemBiz.Proxy.Insert(item);

            // If the sheet's branch has a ManageScope, the new item is linked to it right away.
            var branch = BranchBiz.Proxy.Load(para.BranchId);
            if (!string.IsNullOrEmpty(branch.ManageScope))
            {
                BranchManageScopeBiz.Proxy.InsertManageScope(para.Id, branch.ManageScope);
            }

            re.Msg = "审核成功";
            re.Status = 1;
            return re;
        }


        /// <summary>
        /// 批量审核
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Get", "Post")]
        public ObjResult DoBatchApprove(dynamic obj)
        {
            var re = new ObjResult();

            string msg = obj.PageName != null ? obj.PageName.Value : "";
            Share.LogAction(msg, string.Format("批量审核{0}：{1}", msg, obj.approveingSheetIds.ToString()));

            //批量替换项
            List<string> ids = JsonConvert.DeserializeObject<List<string>>(obj.approveingSheetIds.ToString());
            var hasSuccess = false;
            StringBuilder sb = new StringBuilder();

            foreach (var id in ids)
            {
                var model = LoadEntity(id);
                if (model != null)
                {
                    OnLoadEntity(model);
                    re = OnValidate(model);

                    // A sheet that fails validation or approval adds a line
                    // "新品申请【Id】Name：message</br>", and the loop moves on to the next id.
                    if (re.Status == 0)
                    {
                        sb.AppendFormat("新品申请【{0}】{1}：{2}</br>", model.Id, model.Name, re.Msg);
                        continue;
                    }
                    re = DoApprove(model);
                    if (re.Status == 1)
                    {
                        hasSuccess = true;
                        string logInfo = string.Format("审核{0}【{1}】{2}成功", msg, model.Id, model.Name);
                        Share.LogAction(msg, logInfo, "", "");
                    }
                    else
                    {

                        sb.AppendFormat("新品申请【{0}】{1}：{2}</br>", model.Id, model.Name, re.Msg);
                    }
                }
            }
            // Status is set to 1 when at least one sheet was approved. Msg is then replaced by the
            // collected failure lines, so with no failures it is empty.
            if (hasSuccess)
            {
                re.Status = 1;
            }
            re.Msg = sb.ToString();

            return re;
        }

        /// <summary>
        /// 下一步供应商信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object SupplierNext(NewItemApply entity)
        {
            var re = new ObjResult { Status = 1, Msg = "" };
            // The SupplierId is used as posted, without DecodeKeyAsStr.
            var supplier = SupplierBiz.Proxy.Load(entity.SupplierId);
            if (supplier == null)
            {
                re.Status = 0;
                re.Msg = "供应商不存在。";
                return new { ItemInfo = entity, Reobj = re };
            }
            entity.SellWay = supplier.SellWay;
            entity.Sell_Way = supplier.SaleWayName;
            entity.StockFlag = (entity.SellWay != "B");
            return new
            {
                ItemInfo = entity,
                Reobj = re,
            };
        }


        /// <summary>
        /// 创建新 产品编码
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public object AfterNewGenId(NewItemApply entity)
        {
            // Clears any code, then continues with the class step when the coding type is "0" or
            // the supplier step when it is "1". Any other type returns AutId "-1" and no data.
            entity.Id = "";
            if (ssAutIdType == "0")
            {
                return new { AutId = "1", NewDataInfo = ItemClsNext(entity) };
            }
            if (ssAutIdType == "1")
            {
                return new { AutId = "1", NewDataInfo = SupplierNext(entity) };
            }
            return new { AutId = "-1" };
        }

 






        /// <summary>
        /// 获取商品编码条码列表
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object GetItemBarcodeList(string Itemid)
        {
            // Exact match on ItemId, with quotes doubled; the package-unit and grade lists below
            // follow the same pattern.
            var entParams = new EntityParams();
            entParams.SqlFilter = "ItemId='" + EscapeSqlValue(Itemid) + "'";
            return new { BarcodeList = ItemBarcodeBiz.Proxy.ListByParams(entParams) };
        }

        /// <summary>
        /// 获取商品编码包装单位列表
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object GetItemBarcodeUnitList(string Itemid)
        {
            var entParams = new EntityParams();
            entParams.SqlFilter = "ItemId='" + EscapeSqlValue(Itemid) + "'";

            return new { ItemBarcodeUnitInfo = ItemBarcodeUnitBiz.Proxy.ListByParams(entParams) };
        }

        /// <summary>
        /// 获取商品编码等级商品列表
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object GetGradeItemList(string Itemid)
        {
            var entParams = new EntityParams();
            entParams.SqlFilter = "a.ParentId='" + EscapeSqlValue(Itemid) + "'";
            return new { GradeItemInfo = ItemBiz.Proxy.ListByParams(entParams) };
        }

        /// <summary>
        /// Merges the branch prices of the item with the prices of its package units, limited to
        /// the branches that Sys_Fn_Select_OperatorBranch returns for the current user. Each row is
        /// copied into a new BranchItem holding only the fields the page shows.
        /// </summary>
        private List<BranchItem> GetBranchPrice(string ItemId)
        {
            ItemId = ItemId.Trim();
            var itemInfo = new List<BranchItem>();
            //当前品目与门店价格表

            var entParams = new EntityParams();
            // Branch prices are only listed when a NewItemApply with this exact Id exists.
            var sqlFilter = " 1=1 and a.ItemId in (select Id from NewItemApply where Id=" + SqlUtil.GetSQLValue(ItemId) + ") " +
             "and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "') )";

            entParams.SqlFilter = sqlFilter;
            var itemlist = BranchItemBiz.Proxy.ListByParams(entParams);
            for (var i = 0; i < itemlist.Count; i++)
            {
                var itemx = new BranchItem();
                itemx.FlowId = itemlist[i].FlowId;
                itemx.BranchId = itemlist[i].BranchId;
                itemx.BranchName = itemlist[i].BranchName;
                itemx.ItemId = itemlist[i].ItemId;
                itemx.ItemName = itemlist[i].ItemName;
                itemx.Barcode = itemlist[i].Barcode;
                itemx.SalesPrice = itemlist[i].SalesPrice;
                itemx.RetailPrice = itemlist[i].RetailPrice;
                itemx.VipPrice = itemlist[i].VipPrice;
                itemx.VipPrice2 = itemlist[i].VipPrice2;
                itemx.VipPrice3 = itemlist[i].VipPrice3;

                itemInfo.Add(itemx);
            }

            //判断是否有多包装码的价格 
            var entParams1 = new EntityParams();
            entParams1.SqlFilter = " 1=1 and a.ItemId in (select ItemId from ItemBarcodeUnit where ItemId=" + SqlUtil.GetSQLValue(ItemId) + ") " +
                                             "and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "') )";
            var itemlist1 = ItemBarcodeUnitBranchBiz.Proxy.ListByParams(entParams1);
            for (var j = 0; j < itemlist1.Count; j++)
            {
                var branckItmeInfo = new BranchItem();
                // Rows taken from package-unit prices are given FlowId 0.
                branckItmeInfo.FlowId = 0;
                branckItmeInfo.BranchId = itemlist1[j].BranchId;
                branckItmeInfo.BranchName = itemlist1[j].BranchName;
                branckItmeInfo.ItemId = itemlist1[j].ItemId;
                branckItmeInfo.ItemName = itemlist1[j].ItemName;
                branckItmeInfo.Barcode = itemlist1[j].Barcode;
                branckItmeInfo.SalesPrice = itemlist1[j].SalesPrice;
                branckItmeInfo.RetailPrice = itemlist1[j].RetailPrice;
                branckItmeInfo.VipPrice = itemlist1[j].VipPrice;
                branckItmeInfo.VipPrice2 = itemlist1[j].VipPrice2;
                branckItmeInfo.VipPrice3 = itemlist1[j].VipPrice3;
                itemInfo.Add(branckItmeInfo);
            }
            // The result is sorted by branch, then item, then barcode, so each unit's price sits
            // next to the main price of the same branch.
            itemInfo = itemInfo.OrderBy(i => i.BranchId)
                     .ThenBy(i => i.ItemId)
                     .ThenBy(i => i.Barcode).ToList();
            return itemInfo;
        }

        /// <summary>
        /// 获取品目标价格表
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object GetItemBranchList(string Itemid)
        {
            return new { BranchPrice = GetBranchPrice(Itemid) };
        }

        /// <summary>
        /// 获取商品编码供应商信息
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object GetItemSup(dynamic obj)
        {
            // Returns drop-down options of the suppliers whose row barcode equals the posted
            // barcode exactly, after VarToStr. This separates the suppliers of the main barcode
            // from those of each package unit.
            string itemid = BaseUtil.VarToStr(obj.ItemId);
            var detailList = GetItemSuppliers(itemid);

            string barcode = BaseUtil.VarToStr(obj.Barcode);

            var supplierOptions = detailList.Where(o => BaseUtil.VarToStr(o.Barcode) == barcode).Select(a => new { text = a.SupplierName, value = a.SupplierId }).ToList();

            return supplierOptions;

        }

        /// <summary>
        /// Merges ItemSup rows with package-unit supplier rows for the trimmed item id. Unit rows
        /// are always marked as not master, and the list is sorted by supplier, item and barcode.
        /// </summary>
        private List<ItemSup> GetItemSuppliers(string ItemId)
        {
            ItemId = ItemId.Trim();
            var itemList = new List<ItemSup>();

            var entParams = new EntityParams();
            var sqlFilter = " 1=1 and a.ItemId=" + SqlUtil.GetSQLValue(ItemId) + "";

            entParams.SqlFilter = sqlFilter;
            var itemlist = ItemSupBiz.Proxy.ListByParams(entParams);
            for (var i = 0; i < itemlist.Count; i++)
            {
                var itemSupplier = new ItemSup();
                itemSupplier.FlowId = itemlist[i].FlowId;
                itemSupplier.SupplierId = itemlist[i].SupplierId;
                itemSupplier.SupplierName = itemlist[i].SupplierName;
                itemSupplier.ItemId = itemlist[i].ItemId;
                itemSupplier.Barcode = itemlist[i].Barcode;
                itemSupplier.MasterFlag = itemlist[i].MasterFlag;
                itemSupplier.PurchasePrice = itemlist[i].PurchasePrice;
                itemSupplier.LastPurchasePrice = itemlist[i].LastPurchasePrice;
                itemSupplier.LastPurchaseDate = itemlist[i].LastPurchaseDate;
                itemList.Add(itemSupplier);
            }

            //查询供应商与单品数量关系
            var entParams1 = new EntityParams();
            entParams1.SqlFilter = " 1=1 and a.ItemId=" + SqlUtil.GetSQLValue(ItemId) + "";
            var itemlist1 = ItemBarcodeUnitSupBiz.Proxy.ListByParams(entParams1);

            for (var j = 0; j < itemlist1.Count; j++)
            {
                var barcodeUtit = new ItemSup();
                barcodeUtit.FlowId = itemlist1[j].FlowId;
                barcodeUtit.SupplierId = itemlist1[j].SupplierId;
                barcodeUtit.SupplierName = itemlist1[j].SupplierName;
                barcodeUtit.ItemId = itemlist1[j].ItemId;
                barcodeUtit.Barcode = itemlist1[j].Barcode;
                barcodeUtit.MasterFlag = false;
                barcodeUtit.PurchasePrice = itemlist1[j].PurchasePrice;
                barcodeUtit.LastPurchasePrice = itemlist1[j].LastPurchasePrice;
                barcodeUtit.LastPurchaseDate = itemlist1[j].LastPurchaseDate;
                itemList.Add(barcodeUtit);
            }
            itemList = itemList.OrderBy(i => i.SupplierId)
                     .ThenBy(i => i.ItemId)
                     .ThenBy(i => i.Barcode).ToList();
            return itemList;
        }

        /// <summary>
        /// 获取品目供应商表
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object GetItemSupList(string Itemid)
        {
            return new { ItemSupplierList = GetItemSuppliers(Itemid) };
        }

        /// <summary>
        /// Reads Base_Item_AutId_Type for the user's organisation on first use and keeps it for the
        /// rest of this controller instance. An empty value is read again on every access.
        /// </summary>
        public string ssAutIdType
        {
            get
            {
                if (_ssAutIdType == null || _ssAutIdType == "")
                {
                    _ssAutIdType = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutId_Type", user.OrganNo).Value;
                }
                return _ssAutIdType;
            }
        }

        /// <summary>
        /// 新品重复验证
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult ValidateNewItemRepeat(NewItemApply model)
        {
            var re = new ObjResult { Status = 1, Msg = "" };

            if (string.IsNullOrWhiteSpace(model.BranchId))
            {
                model.BranchId = Sess.User.OrganNo;
            }
            var branch = BranchBiz.Proxy.Load(model.BranchId);
            if (branch == null || string.IsNullOrWhiteSpace(branch.ManageScope))
            {
                re.Msg = "门店没有指定经营范围。";
                re.Code = "warning";
                return re;
            }
            var ssTiaoma = SysSettingBiz.Proxy.LoadByKey("Base_Item_Barcode", "").Value;

            if (ItemBiz.Proxy.IsExistId(model.Id))
            {
                re.Msg += "商品编码已经存在。";
            }
            // Unlike OnValidate, the name check here always runs, whatever
            // Base_Item_NameDuplicated says.
            if (ItemBiz.Proxy.IsExistName(model.Id, model.Name.VarToStr()))
            {
                re.Msg += "商品名称已经存在。";
            }
            // An empty barcode is replaced by the Id on the posted model before the barcode
            // checks.
            if (BaseUtil.IsEmpty(model.Barcode))
            {
                model.Barcode = model.Id;
            }
            if (ItemBiz.Proxy.IsExistsBarCodeUnit(model.Barcode, ""))
            {
                re.Msg += "国际条码不能与一品多包装码相同，请确认。";
            }
            if (ItemBiz.Proxy.IsExistsBarCodeUnit(model.Id, ""))
            {
                re.Msg += "商品编码不能与一品多包装码相同，请确认。";
            }
            if (ItemBiz.Proxy.IsExistItemBarcode(model.Id.Trim(), model.Barcode))
            {
                re.Msg += "国际条码已存在。";
            }

            if (!string.IsNullOrWhiteSpace(re.Msg))
            {
                re.Status = 0;
            }
            return re;
        }

        /// <summary>
        /// 自动创建商品-经营关系
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult AutoRelationBranchManageScope(NewItemApply model)
        {
            var re = new ObjResult { Status = 0, Msg = "" };
            // A typed code is only required when Base_Item_AutoId is not "1".
            if (SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", Sess.User.OrganNo).Value != "1" && string.IsNullOrEmpty(model.Id))
            {
                re.Msg = "请输入商品编码。";
                re.Code = "warning";
                return re;
            }
            if (string.IsNullOrEmpty(model.Name))
            {
                re.Msg = "请输入商品名称。";
                re.Code = "warning";
                return re;
            }

            if (string.IsNullOrWhiteSpace(model.BranchId))
            {
                model.BranchId = Sess.User.OrganNo;
            }
            var branch = BranchBiz.Proxy.Load(model.BranchId);
            if (branch == null || string.IsNullOrWhiteSpace(branch.ManageScope))
            {
                re.Msg = "门店没有指定经营范围。";
                re.Code = "warning";
                return re;
            }
            // The branch's ManageScope must exist as a scope id, not just be non-empty.
            if (!BranchManageScopeBiz.Proxy.IsExistId(branch.ManageScope))
            {
                re.Msg = "门店指定经营范围无效。";
                re.Code = "warning";
                return re;
            }

            var dt = ItemBiz.Proxy.GetItemIdByBarcodeOrItemName(model.Id, model.Barcode, model.Name);
            if (dt == null || dt.Rows == null || dt.Rows.Count <= 0)
            {
                re.Msg = "商品不存在，请确认。";
                re.Code = "warning";
                return re;
            }
            if (ItemBiz.Proxy.IsExistsBarCodeUnit(model.Barcode, ""))
            {
                re.Msg += "国际条码不能与一品多包装码相同，请确认。";
                re.Code = "warning";
                return re;
            }
            if (ItemBiz.Proxy.IsExistsBarCodeUnit(model.Id, ""))
            {
                re.Msg += "商品编码不能与一品多包装码相同，请确认。";
                re.Code = "warning";
                return re;
            }
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    var itemId = BaseUtil.VarToStr(row["Id"]);
                    // model.Id takes each found item's id in turn. Because the barcode is only
                    // filled while it is empty, it keeps the value from the first row.
                    model.Id = itemId;
                    if (BaseUtil.IsEmpty(model.Barcode) && !BaseUtil.IsEmpty(model.Id))
                    {
                        model.Barcode = model.Id;
                    }
                    if (!BranchManageScopeBiz.Proxy.IsExistItemAndScopeId(model.Id, branch.ManageScope))
                    {
                        BranchManageScopeBiz.Proxy.InsertManageScope(model.Id, branch.ManageScope);
                    }
                }
            }
            catch (Exception ex)
            {
                re.Msg = "执行异常:" + ex.Message;
                re.Code = "error";
                return re;
            }
            re.Msg = "添加成功";
            re.Status = 1;
            return re;

        }
        /// <summary>
        /// 条码添加经营范围
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult BarcodeAddBranchManageScope(NewItemApply model)
        {
            var re = new ObjResult { Status = 0, Msg = "" };
            var branch = BranchBiz.Proxy.Load(Sess.User.OrganNo);
            if (branch == null || string.IsNullOrWhiteSpace(branch.ManageScope))
            {
                re.Msg = "门店没有指定经营范围。";
                re.Code = "warning";
                return re;
            }
            if (!BranchManageScopeBiz.Proxy.IsExistId(branch.ManageScope))
            {
                re.Msg = "门店指定经营范围无效。";
                re.Code = "warning";
                return re;
            }
            var dt = ItemBiz.Proxy.GetItemIdByBarcodeOrItemName("", model.Barcode, "");
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    var itemId = BaseUtil.VarToStr(row["Id"]);
                    BranchManageScopeBiz.Proxy.InsertManageScope(itemId, branch.ManageScope);
                }
            }
            catch (Exception ex)
            {
                re.Msg = "执行异常:" + ex.Message;
                re.Code = "error";
                return re;
            }
            re.Msg = "添加成功";
            re.Status = 1;
            return re;
        }

        /// <summary>
        ///供应商弹框
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object SupplierNextM(supplierModel obj)
        {
            var re = new ObjResult { Status = 1, Msg = "" };
            var supplier = SupplierBiz.Proxy.Load(BaseUtil.VarToStr(obj.SupplierId));
            if (supplier == null)
            {
                re.Status = 0;
                re.Msg = "供应商不存在。";
                return new { ItemInfo = obj, Reobj = re };
            }
            supplierModel supplierob = new supplierModel();
            supplierob.SupplierId = BaseUtil.VarToStr(obj.SupplierId);
            supplierob.SellWay = supplier.SellWay;
            supplierob.Sell_Way = supplier.SaleWayName;
            if (supplier.SellWay != "B")
            {
                supplierob.StockFlag = "1";
            }
            else
            {
                supplierob.StockFlag = "0";
                supplierob.PoolRate = supplier.PoolRate.ToString();
            }

            return new
            {
                ItemInfo = supplierob,
                Reobj = re,
            };
        }


        /// <summary>
        /// 批量修改
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Get", "Post")]
        public ObjResult DoBatchModify(dynamic obj)
        {
            var re = new ObjResult();

            string msg = obj.PageName != null ? obj.PageName.Value : "";
            Share.LogAction(msg, string.Format("批量修改{0}：{1}", msg, obj.approveingSheetIds.ToString()));

            //批量替换项
            List<string> ids = JsonConvert.DeserializeObject<List<string>>(obj.approveingSheetIds.ToString());
            supplierModel zb = JsonConvert.DeserializeObject<supplierModel>(obj.NewModiModel.ToString());
            if (string.IsNullOrEmpty(BaseUtil.VarToStr(zb.ItemClsId)) && string.IsNullOrEmpty(BaseUtil.VarToStr(zb.ItemBrandId)) && string.IsNullOrEmpty(BaseUtil.VarToStr(zb.UnitId)) && string.IsNullOrEmpty(BaseUtil.VarToStr(zb.SupplierId)) && string.IsNullOrEmpty(BaseUtil.VarToStr(zb.PurchaseUnit)) && string.IsNullOrEmpty(BaseUtil.VarToStr(zb.SalesUnit)) && string.IsNullOrEmpty(BaseUtil.VarToStr(zb.DeliveryUnit)))
            {
                re.Status = 0;
                re.Msg = "您还没有输入要批量修改的项";
                return re;
            }
            StringBuilder sb = new StringBuilder();
            foreach (var id in ids)
            {
                var model = LoadEntity(id);
                if (model != null)
                {
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(zb.ItemClsId)))
                    {
                        model.ItemClsId = BaseUtil.VarToStr(zb.ItemClsId);
                    }
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(zb.ItemBrandId)))
                    {
                        model.ItemBrandId = BaseUtil.VarToStr(zb.ItemBrandId);
                    }
                    // A supplier change also overwrites SellWay and StockFlag ("1" means true),
                    // and PoolRate for sell way "B", with the posted values. The caller has to
                    // send them together, in the shape SupplierNextM returns.
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(zb.SupplierId)))
                    {
                        model.SupplierId = BaseUtil.VarToStr(zb.SupplierId);
                        model.SellWay = BaseUtil.VarToStr(zb.SellWay);
                        model.StockFlag = BaseUtil.VarToStr(zb.StockFlag) == "1" ? true : false;
                        if (model.SellWay == "B")
                        {
                            model.PoolRate = BaseUtil.VarToFloat(zb.PoolRate);
                        }
                    }
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(zb.UnitId)))
                    {
                        model.UnitId = BaseUtil.VarToStr(zb.UnitId);
                    }
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(zb.PurchaseUnit)))
                    {
                        model.PurchaseUnit = BaseUtil.VarToStr(zb.PurchaseUnit);
                    }
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(zb.SalesUnit)))
                    {
                        model.SalesUnit = BaseUtil.VarToStr(zb.SalesUnit);
                    }
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(zb.DeliveryUnit)))
                    {
                        model.DeliveryUnit = BaseUtil.VarToStr(zb.DeliveryUnit);
                    }

                    // Each changed sheet is saved and logged on its own. Ids that do not load are
                    // skipped silently.
                    NewItemApplyBiz.Proxy.Update(model);
                    {
                        string logInfo = string.Format("修改{0}【{1}】{2}成功", msg, model.Id, model.Name);
                        Share.LogAction(msg, logInfo, "", "");
                    }
                }

            }
            re.Status = 1;
            return re;
        }
    }
}
