/*
 * Generates automatic item codes from per-organization settings, fills in extra data after an item
 * is loaded, and checks an item before it is saved or deleted. AutoBuildItemId reads the numbering
 * settings and asks for the largest stored serial under a class-based code. It then tries
 * successive serials until neither barcode lookup finds the candidate. OnValidate adds error texts
 * to an ObjResult, returns early on a few checks, and reports success only when no text was added.
 * NextIdIfExistsBarcode uses NumberStringAddOne to step a zero-padded serial past known barcodes,
 * and DeleteItemCombineInfo deletes each distinct combine that references an item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using LanteTec.Model;
using ZalvoRa.Core;
using MireLio.BLL;
using MireLio.Common;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Base
{
    public partial class ItemController : BaseItemController<Item>
    {
        #region ".: 自动生成商品id :."

        /// <summary>
        /// 自动生成商品id
        /// </summary>
        /// <param name="clsid"></param>
        /// <returns></returns>
        private string AutoBuildItemId(string clsid)
        {
            // Stays empty, and is returned empty, when the Base_Item_AutoId setting is not "1".
            string itemId = string.Empty;

            // All numbering settings are read for the session user's organization: AutoId "1"
            // turns numbering on, AutId_Type picks the branch, AutId_Len is the class-part length,
            // AutoId_Length is the serial width and Id_Prefix is an optional leading text.
            var autoIdInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId", Sess.User.OrganNo);

            var autoIdTypeInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutId_Type", Sess.User.OrganNo);

            var autoIdLenInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutId_Len", Sess.User.OrganNo);

            var autoIdLength = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId_Length", Sess.User.OrganNo);

            var idPrefix = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Id_Prefix", Sess.User.OrganNo);

            // A missing prefix setting gives length 0 here and an empty prefix when the code is
            // composed.
            int prefixlen = idPrefix == null ? 0 : idPrefix.Value.Length;

            int idLenInBase = 0;
            if (autoIdInBase.Value == "1")
            {
                // Each pass proposes the next serial after the stored maximum, offset by the pass
                // index. The loop stops at the first candidate neither barcode check reports. If
                // all 1024 passes are taken, the last candidate is returned.
                for (int index = 0; index < 1024; index++)
                {
                    int n = 0;
                    string SelectItemNoByColorSize = string.Empty;
                    #region ".: 按商品类别编码 :."

                    if (autoIdTypeInBase.Value == "0")
                    {
                        // A blank AutId_Len setting falls back to the full length of the decoded
                        // class id, and that length is passed to CreateAutId.
                        if (!BaseUtil.IsEmpty(BaseUtil.VarToStr(autoIdLenInBase.Value)) && BaseUtil.VarToStr(autoIdLenInBase.Value) != "")
                        {
                            idLenInBase = BaseUtil.VarToInt(autoIdLenInBase.Value);
                        }
                        else
                        {
                            idLenInBase = BaseUtil.DecodeKeyAsStr(clsid).Length;
                        }
                        SelectItemNoByColorSize = EntityBiz<ItemBiz, Item>.Proxy.GetMaxItemNoByColorSize(CreateAutId(BaseUtil.DecodeKeyAsStr(clsid), idLenInBase), BaseUtil.VarToInt(autoIdLength.Value), prefixlen);
                        // Keeps only the trailing serial-width characters of the stored maximum.
                        // For example, with width 4 a returned "A010037" becomes "0037", which
                        // parses as 37.
                        if (SelectItemNoByColorSize.Length >= BaseUtil.VarToInt(autoIdLength.Value))
                        {
                            SelectItemNoByColorSize = SelectItemNoByColorSize.Substring(SelectItemNoByColorSize.Length - BaseUtil.VarToInt(autoIdLength.Value), BaseUtil.VarToInt(autoIdLength.Value));
                        }

                        // An empty result leaves n at 0, so the first candidate serial is 1. A
                        // tail that is not an integer aborts generation.
                        if (SelectItemNoByColorSize != "" && !int.TryParse(SelectItemNoByColorSize, out n))
                        {
                            throw new Exception("已存在的数据不符合自动生成编码的规则。");
                        }

                        // The serial is one more than the stored maximum n plus the attempt
                        // index. For example, with a maximum of 37 the first candidate is 38,
                        // then 39 on the next attempt.
                        n += index;
                        // Rejects a serial that needs more digits than the width. With width 4 and
                        // n at 9999, 10000 has five digits and this throws, and that can happen on
                        // a later pass too.
                        if ((n + 1).ToString().Length > BaseUtil.VarToInt(autoIdLength.Value))
                        {
                            throw new Exception("此商品类别已达到自动生成商品编码的最大值。");
                        }
                        // Prefix, class part and zero-padded serial are joined. If the prefix is
                        // "P", CreateAutId yields "0102" and the width is 4, serial 38 gives
                        // "P01020038".
                        itemId = (idPrefix == null ? "" : idPrefix.Value) + CreateAutId(BaseUtil.DecodeKeyAsStr(clsid), idLenInBase) + (n + 1).ToString().PadLeft(BaseUtil.VarToInt(autoIdLength.Value), '0');
                    }
                    #endregion
                    #region ".: 按供应商商品编码 :."

                    // Repeats the type "0" computation with the same clsid, settings and query;
                    // only the overflow message differs.
                    if (autoIdTypeInBase.Value == "1")
                    {
                        if (!BaseUtil.IsEmpty(BaseUtil.VarToStr(autoIdLenInBase.Value)) && BaseUtil.VarToStr(autoIdLenInBase.Value) != "")
                        {
                            idLenInBase = BaseUtil.VarToInt(autoIdLenInBase.Value);
                        }
                        else
                        {
                            idLenInBase = BaseUtil.DecodeKeyAsStr(clsid).Length;
                        }

                        SelectItemNoByColorSize = EntityBiz<ItemBiz, Item>.Proxy.GetMaxItemNoByColorSize(CreateAutId(BaseUtil.DecodeKeyAsStr(clsid), idLenInBase), BaseUtil.VarToInt(autoIdLength.Value), prefixlen);
                        if (SelectItemNoByColorSize.Length >= BaseUtil.VarToInt(autoIdLength.Value))
                        {
                            SelectItemNoByColorSize = SelectItemNoByColorSize.Substring(SelectItemNoByColorSize.Length - BaseUtil.VarToInt(autoIdLength.Value), BaseUtil.VarToInt(autoIdLength.Value));
                        }

                        if (SelectItemNoByColorSize != "" && !int.TryParse(SelectItemNoByColorSize, out n))
                        {
                            throw new Exception("已存在的数据不符合自动生成编码的规则。");
                        }

                        n += index;
                        if ((n + 1).ToString().Length > BaseUtil.VarToInt(autoIdLength.Value))
                        {
                            throw new Exception("此供应商商品已达到自动生成商品编码的最大值。");
                        }
                        itemId = (idPrefix == null ? "" : idPrefix.Value) + CreateAutId(BaseUtil.DecodeKeyAsStr(clsid), idLenInBase) + (n + 1).ToString().PadLeft(BaseUtil.VarToInt(autoIdLength.Value), '0');
                    }
                    #endregion

                    // Both lookups are converted with VarToInt. The candidate is accepted only
                    // when the first is not 1 and the second is 0.
                    int iii = BaseUtil.VarToInt(EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.SelectIsExistItemBarcode(itemId));
                    int i = BaseUtil.VarToInt(EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.IsExistAllBarcode(itemId));
                    if (iii != 1 && i == 0)
                    {
                        break;
                    }
                }
            }
            return itemId;
        }
        #endregion

        /// <summary>
        /// 对象加载后
        /// </summary>
        protected override void OnLoadEntity(Item entity)
        {

            //商品所属作业渠道
            entity.ScopeId =EntityBiz<ItemBiz, Item>.Proxy.GetItemScopeIds(entity.Id);
            // For users whose Property is franchise store or franchisee, the purchase price comes
            // from ItemByProc with mode "IT" and the operating branch, and the delivery price is
            // set to 0.
            if (user.Property == ((int)BranchPropety.加盟店).ToString() || user.Property == ((int)BranchPropety.加盟商).ToString())
            {
                #region " 通过批发协议进行取数  "
                var branchId = user.OperBranchId;
                string Code;
                ItemProc ip = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("IT", user.ID, user.OperBranchId, user.OperDCBranchId, branchId, null, null, entity.Id
                    , "0", 0,out Code,"","");
                entity.PurchasePrice = ip.ActualPrice;
                entity.DeliveryPrice = 0;
                #endregion
            }
            // Picture URLs are stored in one ';'-separated field.
            ItemPic itempic =  EntityBiz<ItemPicBiz, ItemPic>.Proxy.SearchById(entity.Id);

            if (itempic != null && !string.IsNullOrEmpty(itempic.HTMLPric))
            {
                // The trailing ';' is trimmed first, so "a.jpg;b.jpg;" gives two entries and no
                // empty last one.
                entity.PicUrls = itempic.HTMLPric.TrimEnd(';').Split(';').ToList();
            }

            entity.IsExistCloudBarcode = true;
            entity.CustomerProData = GetCustomerProInfo(entity.Id, entity.IsNewEntity);

            // A negative pool rate is shown as an empty string.
            entity.PoolRate = BaseUtil.VarToFloat(entity.PoolRate) < 0 ? "" : entity.PoolRate;

            entity.ItemTares = GetItemTareInfo(entity.Id, entity.IsNewEntity);
        }

        /// <summary>
        /// 对象添加或修改前验证
        /// </summary>
        protected override ObjResult OnValidate(Item entity)
        {
            #region  验证
            // Starts as Fail with an empty message. Most checks append text, and only the final
            // step can set Success.
            ObjResult result = new ObjResult() { Status = ObjResult.RetCode.Fail, Msg = "" };

            string BottomClsId = DataBiz<MiscBiz>.Proxy.GetSystemValue("Base_Item_BottomClsId", "0");
            var clsLevelInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_ItemCls_Levels");
            var clsLevelLenInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Base_ItemCls_LevelLength");
            var autoIdLengthInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId_Length", Sess.User.OrganNo);
            // Length of a leaf class code. For example, 3 levels of 2 characters give 6, so with
            // Base_Item_BottomClsId "1" only 6-character class ids pass.
            var groupsLength = BaseUtil.VarToInt(clsLevelInBase.Value) * BaseUtil.VarToInt(clsLevelLenInBase.Value);
            // Allows CJK ideographs, Latin letters, digits, underscore and the listed keyboard
            // symbols. The + needs at least one character, so a null or empty name fails.
            const string pattern = @"^[\u4e00-\u9fa5_a-zA-Z0-9π!@#%&-=<>（） ~`/:,;''""\^\$\?\|\*\+\.\(\)\{\}\[\]\\]+$";
            // This is the first check, so the early return carries only this message.
            if (!Regex.IsMatch(entity.Name ?? "", pattern))
            {
                result.Msg = "不能输入非键盘可见以及非英文输入状态下的符号";
                return result;
            }
            // A new item whose Id already exists is passed to the AutoBuildItemId overload that
            // takes the entity and the result when numbering is on. Otherwise a message is added.
            if (entity.IsNewEntity && DataBiz<MiscBiz>.Proxy.IsExistId("Item", "Id", entity.Id))
            {
                var autoIdInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId", Sess.User.OrganNo);
                if (autoIdInBase.Value == "1")
                {
                    AutoBuildItemId(entity, result);
                }
                else
                {
                    result.Msg += "商品编码已存在，请更换！";
                }
            }
            // Also handles a new Id that equals another item's Barcode. With numbering on, the
            // added message makes this save fail and asks the user to save again.
            if (entity.IsNewEntity && DataBiz<MiscBiz>.Proxy.IsExistId("Item", "Barcode", entity.Id))
            {
                var autoIdInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId", Sess.User.OrganNo);
                if (autoIdInBase.Value == "1")
                {
                    AutoBuildItemId(entity, result);
                    result.Msg += "商品编码与其它商品的国际条码相同，请继续点击保存。";
                }
                else
                {
                    result.Msg += "商品编码已存在，请更换！";
                }
            }
            // An empty serial-width setting blocks every save.
            if (BaseUtil.IsEmpty(autoIdLengthInBase.Value))
            {
                result.Msg += "请在档案设置中填写编码位数。";
            }
            if (BottomClsId == "1" && entity.ItemClsId.Length != groupsLength)
            {
                result.Msg += "商品类别必须选择末级类别编码。";
            }
            // Duplicate names are rejected only when Base_Item_NameDuplicated is "0".
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_NameDuplicated", Sess.User.OrganNo).Value == "0" && EntityBiz<ItemBiz, Item>.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg += "商品名称已经存在。";
            }

            SysSetting itembarcodeInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoBarcode", user.OrganNo);
            #endregion
            #region " 验证相应是否有用条码 "
            SysSetting Barcodeflag = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Barcode", user.OrganNo);
            // "1" only when the Base_Item_Barcode setting exists and is not "0".
            string isExistItemEAN = Barcodeflag == null || Barcodeflag.Value == "0" ? "0" : "1";
            #endregion
            #region " 商品信息判断 "
            // With automatic barcodes on, an empty Barcode takes the item Id. When isExistItemEAN
            // is "1" the duplicate check applies to every item, otherwise only to items with
            // ValuationFlag "0". A hit replaces any message gathered so far and returns.
            if (itembarcodeInBase != null && itembarcodeInBase.Value == "1" && string.IsNullOrEmpty(entity.Barcode))
            {
                entity.Barcode = entity.Id;
                if (isExistItemEAN == "1")
                {
                    if (EntityBiz<ItemBiz, Item>.Proxy.IsExistItemBarcode(entity.Id, entity.Barcode))
                    {
                        result.Msg = "已存在的国际条码，请重新输入。";
                        return result;
                    }
                }
                else
                {
                    if (entity.ValuationFlag.Trim() == "0" && EntityBiz<ItemBiz, Item>.Proxy.IsExistItemBarcode(entity.Id, entity.Barcode))
                    {
                        result.Msg = "计重商品国际条码重复，请重新输入。";
                        return result;
                    }
                }
            }
            // Blocks a new item whose barcode equals another item's Id.
            if (entity.IsNewEntity && DataBiz<MiscBiz>.Proxy.IsExistId("Item", "Id", entity.Barcode))
            {
                result.Msg += "国际条码与其它商品的商品编码相同，请重新输入。";
            }
            #endregion


            #region " 限制加盟商不能手工新建商品档案 "
            // Users whose operating branch is a franchisee or franchise store cannot create items.
            if (entity.IsNewEntity)
            {
                if (user.OperBranchProperty == ((int)BranchPropety.加盟商).ToString() || user.OperBranchProperty == ((int)BranchPropety.加盟店).ToString())
                {
                    result.Msg += "加盟商用户不能新建商品档案，请联系总部。";
                }
            }
            #endregion

            #region " 生产码与国内码不能冲突 "
            string id = entity.Id;
            string barcode = entity.Barcode;
            // The fresh-code mark defaults to "22" when the Fresh_BarCode_Mark setting is absent.
            SysSetting bookMarkInBase = Bll.EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Fresh_BarCode_Mark");
            string barcodeMark = "22";
            if (bookMarkInBase != null)
                barcodeMark = bookMarkInBase.Value;

            // Only 13- or 18-character values that start with the mark conflict. With the default,
            // "2212345678901" is rejected.
            if (id.Length == 13 || id.Length == 18)
            {
                if (id.IndexOf(barcodeMark) == 0)
                {
                    result.Msg += "编码与生鲜码格式冲突。";
                }
            }

            if (BaseUtil.VarToStr(barcode).Length == 13 || BaseUtil.VarToStr(barcode).Length == 18)
            {
                if (barcode.IndexOf(barcodeMark) == 0)
                {
                    result.Msg += "国际条码与生鲜码格式冲突。";
                }
            }
            // Multi-barcode conflicts are checked only when editing and isExistItemEAN is "0".
            if (!entity.IsNewEntity && isExistItemEAN == "0" && EntityBiz<ItemBiz, Item>.Proxy.IsExistsMutilBarCode(id, barcode))
            {
                result.Msg += "国际条码不能和一品多码内条码相同，请重新输入。";
            }

            #endregion

            // The barcode and the Id are both compared with unit (packaging) barcodes.
            if (EntityBiz<ItemBiz, Item>.Proxy.IsExistsBarCodeUnit(barcode, ""))
            {
                result.Msg += "国际条码不能与一品多包装码相同，保存失败。";
            }
            if (EntityBiz<ItemBiz, Item>.Proxy.IsExistsBarCodeUnit(id, ""))
            {
                result.Msg += "商品编码不能与一品多包装码相同，保存失败。";
            }
            #region " 淘汰判断 "
            // A discontinued item needs stock compared equal to 0 by BaseUtil.Dequal with
            // precision 4. It also must not be a type-2 entry in a bulk item composition.
            if (entity.ItemStatus == ((int)ItemStatus.淘汰).ToString())
            {
                if (!BaseUtil.Dequal(BaseUtil.VarToFloat(EntityBiz<ItemBiz, Item>.Proxy.ItemIdStockQtys(entity.Id)), 0, 4))
                {
                    result.Msg += "请将该商品库存处理完后，再进行淘汰。";
                }
                if (EntityBiz<BulkItemBiz, BulkItem>.Proxy.IsBulkItem(entity.Id, 2))
                {
                    result.Msg += "请先将此商品从散装商品成分单中删除，再淘汰。";
                }
            }
            #endregion
            #region " 生鲜判断 "
            // Applies to every valuation flag except per-piece: the barcode must be 5 to 16
            // characters and must not be "00000".
            if (entity.ValuationFlag != ((int)ValuationFlags.计个).ToString())
            {
                if (BaseUtil.VarToStr(entity.Barcode).Length < 5 || BaseUtil.VarToStr(entity.Barcode).Length > 16)
                {
                    result.Msg += "生鲜码的国际条码长度只能为5位到16位。";
                }
                if (BaseUtil.VarToStr(entity.Barcode) == "00000")
                {
                    result.Msg += "生鲜码的国际条码不能为00000";
                }
                //国际条码验证
                if (isExistItemEAN == "1" || (isExistItemEAN == "0" && BaseUtil.VarToStr(entity.Barcode).Length == 5))
                {
                    //添加时
                    if (entity.IsNewEntity)
                    {
                        if (EntityBiz<ItemBiz, Item>.Proxy.IsExistsBarCodeForFreshGoods(barcode))
                        {
                            result.Msg += "该生鲜商品国际条码已经存在，保存失败。";
                        }
                    }
                    //修改时
                    else
                    {
                        if (EntityBiz<ItemBiz, Item>.Proxy.IsExistsBarCodeForFreshGoodsByItemId(barcode, entity.Id))
                        {
                            result.Msg += "该生鲜商品国际条码已经存在，保存失败。";
                        }
                    }
                }
            }
            if (entity.ItemStatus == ((int)ItemStatus.淘汰).ToString())
            {
                // Each returned row adds its name followed by its Id on its own line, between the
                // opening and closing texts.
                DataTable dt = Bll.EntityBiz<ItemBiz, Item>.Proxy.IdInSheetExist(entity.Id);
                if (dt.Rows.Count > 0)
                {
                    StringBuilder strMsg = new StringBuilder();
                    strMsg.AppendLine("商品在");
                    foreach (DataRow dr in dt.Rows)
                    {
                        strMsg.AppendLine(dr["name"].ToString() + dr["Id"]);
                    }
                    strMsg.AppendLine("中存在，请将单据处理在进行淘汰");
                    result.Msg += strMsg.ToString();
                }
            }
            #endregion


            //加校验等级商品只能为称重或计价
            if (entity.GradeItemFlag && entity.ValuationFlag == ((int)ValuationFlags.计个).ToString())
            {
                // This and the next three checks return at once, keeping messages gathered so far
                // plus their own.
                result.Msg += "等级商品只能为称重商品或者计价商品，请先取消等级商品勾选状态。";
                return result;
            }
            //加校验不是散装商品不能继续保存
            if (!entity.BulkItemFlag && Bll.EntityBiz<BulkItemBiz, BulkItem>.Proxy.IsBulkItem(id, 1))
            {
                result.Msg += "此商品已经定义为散装商品，请先勾选散装商品的勾选状态或者删除散装商品成分单后再操作。";
                return result;
            }
            //加校验成分商品不能继续保存
            if (Bll.EntityBiz<BulkItemBiz, BulkItem>.Proxy.IsBulkItem(id, 2) && entity.BulkItemFlag)
            {
                result.Msg += "此商品已经定义为散装商品的成分，请先取消散装商品的勾选状态或者删除散装商品成分单后再操作。";
                return result;
            }
            if (entity.BatchMGTFlag && entity.BulkItemFlag)
            {
                result.Msg += "散装商品，不能启用批次管理。";
                return result;
            }
            // Retail price must be nonzero unless RetailSetPriceFlag is set. The next lines cap
            // the margin rate at 100 and each unit factor at 9999.99.
            if (!entity.RetailSetPriceFlag && BaseUtil.Dequal(BaseUtil.VarToFloat(entity.RetailPrice), 0, 4))
                result.Msg += "商品零售价不能为空或零";
            if (BaseUtil.VarToFloat(entity.DefaultRetailPriceRate) > 100)
                result.Msg += "预设毛利率不允许大于100%";
            if (BaseUtil.VarToFloat(entity.PurchaseUnitFactor, 2) > 9999.99)
                result.Msg += "采购规格不能大于9999.99";
            if (BaseUtil.VarToFloat(entity.DeliveryUnitFactor, 2) > 9999.99)
                result.Msg += "配送规格不能大于9999.99";
            if (BaseUtil.VarToFloat(entity.SalesUnitFactor, 2) > 9999.99)
                result.Msg += "批发规格不能大于9999.99";
            // Batch-managed items need a nonzero shelf life and must not be fresh-cut items.
            if (entity.BatchMGTFlag && BaseUtil.VarToInt(entity.ShelfLife) == 0)
            {
                result.Msg += "保质天数必须大于0。";
            }
            if (entity.BatchMGTFlag && EntityBiz<ItemBiz, Item>.Proxy.IsFreshCutItem(id, "1"))
            {
                result.Msg += "生鲜分割商品不能管理批次。";
            }
            // At most 10 tare rows are allowed. Name and weight must be both filled or both blank,
            // and whitespace counts as blank. Names may have up to 10 characters, and named rows
            // may weigh up to 99999.
            if (entity.ItemTares != null)
            {
                if (entity.ItemTares.Count > 10)
                {
                    result.Msg += "商品皮重最多增加10行数据。";
                }

                if (entity.ItemTares.Any(x => string.IsNullOrWhiteSpace(x.Name?.Trim()) && !string.IsNullOrWhiteSpace(x.Weight?.Trim())))
                {
                    result.Msg += "请填写商品皮重名称。";
                }

                if (entity.ItemTares.Any(x => !string.IsNullOrWhiteSpace(x.Name?.Trim()) && string.IsNullOrWhiteSpace(x.Weight?.Trim())))
                {
                    result.Msg += "请填写商品皮重重量。";
                }

                if (entity.ItemTares.Any(x => !string.IsNullOrWhiteSpace(x.Name) && x.Name.Length > 10))
                {
                    result.Msg += "商品皮重名称支持最大输入10个字符。";
                }

                if (entity.ItemTares.Any(x => !string.IsNullOrWhiteSpace(x.Name) && BaseUtil.VarToFloat(x.Weight, 2) > 99999))
                {
                    result.Msg += "商品皮重重量支持最大输入99999。";
                }
            }

            // Success only when no check appended text.
            if (result.Msg == "")
                result.Status = ObjResult.RetCode.Success;
            return result;
        }

        /// <summary>
        /// 对象删除前验证
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {

            ObjResult result = new ObjResult() { Status = ObjResult.RetCode.Fail, Msg = "" };
            string Msg;
            // The delete decision and its message come entirely from CheckDelete.
            if (!Bll.EntityBiz<Bll.ItemBiz, Model.Item>.Proxy.CheckDelete(id, out Msg))
            {
                result.Msg = Msg;
                return result;
            }
            result.Status = ObjResult.RetCode.Success;
            return result;
        }


        #region ".: 国际条码重复时,流水号取+1 :."

        /// <summary>
        /// 国际条码重复时,流水号取+1
        /// </summary>
        private string NextIdIfExistsBarcode(string itemId)
        {
            // Splits the Id into a fixed part and a serial. When 0 < serial width < Id length, the
            // fixed part is the rest, so "01020037" with width 4 gives "0102" and "0037".
            // Otherwise the AutId_Len setting is used, and any value out of range becomes 2.
            int idLenInBase = BaseUtil.VarToInt(Bll.EntityBiz<Bll.SysSettingBiz, Model.SysSetting>.Proxy.LoadByKey("Base_Item_AutId_Len", user.OrganNo).Value);

            var autoIdLength = BaseUtil.VarToInt(EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId_Length", user.OrganNo).Value);
            if (autoIdLength > 0 && autoIdLength < itemId.Length)
            {
                idLenInBase = itemId.Length - autoIdLength;
            }
            idLenInBase = (idLenInBase > 0 && idLenInBase < itemId.Length) ? idLenInBase : 2;

            string prefix = idLenInBase > 0 ? itemId.Substring(0, idLenInBase) : "";
            string i = itemId.Substring(prefix.Length);
            #region ".: 避免拼凑出来的条码和含有同样条码的id重复 :."
            // Removes one occurrence of the item's own barcode from the list so it cannot block
            // its own Id.
            List<string> barcodeList = Bll.EntityBiz<Bll.ItemBiz, Model.Item>.Proxy.GetAllBarcodes();
            string barcode = Bll.EntityBiz<Bll.ItemBiz, Model.Item>.Proxy.GetBarcodeByItemId(itemId);//原itemid的条码
            if (!string.IsNullOrEmpty(barcode) && barcodeList.Exists(x => x == barcode))
            {
                barcodeList.Remove(barcode);//条码存在就先清除原itemid的条码
            }
            // Tries at most 5000 increments. For example, "0037" becomes "0038", and "01020038" is
            // returned unless it is a known barcode, in which case "0039" is tried.
            int max = 5000;
            while (max > 0)//防止死循环
            {
                max--;
                string iNext = NumberStringAddOne(i);
                // Growth in length, such as "9999" to "10000", means the serial width is used up.
                if (iNext.Length > i.Length)
                {
                    throw new Exception("商品Id超出了最大流水长度");
                }
                string itemIdNext = prefix + iNext;

                if (!barcodeList.Contains(itemIdNext))
                {
                    return itemIdNext;
                }
                i = iNext;//0001-0002-0003等等直接递加
            } 
            #endregion
            throw new Exception("商品Id获取失败");
        }
        /// <summary>
        /// 给整数字符串递加1 
        /// 6153-6154 ,000815-000816,011110-011111,000099-000100,111999-112000
        /// </summary>
        /// <param name="original"></param>
        private string NumberStringAddOne(string original)
        {
            // Null, empty and non-digit input throw. Digits beyond the int range make int.Parse
            // throw OverflowException.
            if (string.IsNullOrEmpty(original))
            {
                throw new ArgumentNullException("original");
            }
            Regex regex = new Regex(@"^[0-9]*$");
            if (!regex.IsMatch(original))
            {
                throw new ArgumentException("格式错误");
            }
            // Index of the last leading zero. For "000815", 6 - 3 - 1 = 2, so "815" is incremented
            // to 816 and padded back to "000816".
            int idxZero = original.Length - original.TrimStart('0').Length - 1;//最后一个前导0的位置
            string prefix = original.Substring(idxZero + 1);//前导0后面的部分数字 这部分数字需要+1
            if (!string.IsNullOrEmpty(prefix))
            {
                // Padding keeps the original width, so "000099" gives "000100". "9999" gives
                // "10000", which is longer, and the caller checks for that.
                return (int.Parse(prefix) + 1).ToString().PadLeft(original.Length, '0');
            }

            // Reached only when every digit is zero, such as "0000", because nothing is left after
            // the leading zeros.
            return "";
        }
        #endregion
        private void DeleteItemCombineInfo(string itemId)
        {
            DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.IsInItemCombineExist(itemId);
            if (dt != null && dt.Rows.Count > 0)
            {
                DataView dv = new DataView(dt);
                // Keeps distinct CombineId values so each combine is deleted once, even when the
                // item appears in it on several rows.
                DataTable dtcombineId = dv.ToTable(true, "CombineId");
                if (dtcombineId != null && dtcombineId.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtcombineId.Rows)
                    {
                        EntityBiz<ItemCombineBiz, ItemCombine>.Proxy.Delete(Convert.ToString(dr["CombineId"]));
                    }
                }
            }
        }
    }
}
