/*
 * Handles graded item records, which are child items derived from a base item: it prepares page
 * flags, fills a new record from its parent, validates before saving and announces changes.
 * OnNewEntity loads the parent named by the request's ItemId and copies every matching field and
 * property into the new entity through Copy. It then clears the Id and, when the Base_Item_AutoId
 * setting is "1", fills it from AutoBuildItemId. The two setting properties at the end cache their
 * values per controller instance and are read by OnLoadPage, OnNewEntity and the id builder. After
 * a save or delete, a "GetItem" message goes out through FleckServer.SendMsgToAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelmeRa.Model;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using System.Web.Http;
using HttpDelete = System.Web.Http.HttpDeleteAttribute;
using HttpGet = System.Web.Http.HttpGetAttribute;
using HttpPost = System.Web.Http.HttpPostAttribute;
using System.Data;
using System.Net.Http;
using System.Reflection;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 档位商品资料
    /// </summary>
    public class GradeItemController : ListPageController<Item>
    {
        /// <summary>
        /// The barcode controllers below return the same function id.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0109";
        }

        protected override object OnLoadPage(Item entity)
        {
            // Price editing is enabled only when the organisation's Base_Item_PriceAdjust setting
            // is exactly "1".
            bool allowEditPrice = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_PriceAdjust", this.user.OrganNo).Value == "1";
            // Existing items are always editable; a new one is editable unless the auto-id setting
            // is "0".
            bool itemEditAble = entity.IsNewEntity == false || ssitemAutoIdNew != "0";
            List<ItemState> listItemState = DataBiz<DictBiz>.Proxy.ListItemState();
            return new { AllowEditPriceFlag = allowEditPrice, ItemEditAble = itemEditAble, ItemStateList = listItemState };
        }

        protected override ObjResult OnValidate(Item entity)
        {
            // Status starts at 0 and becomes 1 only after every check passes; each failing check
            // returns at once with its own message, so the caller sees one problem at a time.
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            //商品编码是否已经存在
            bool existCode = EntityBiz<ItemBiz, Item>.Proxy.IsExistId(entity.Id);
            if (entity.IsNewEntity)
            {
                if (existCode)
                {
                    re.Msg = "此商品编码已存在。";
                    return re;
                }
            }

            //国际条码是否已经存在
            bool existBarCode = EntityBiz<ItemBiz, Item>.Proxy.IsExistBarcode(entity.Id, entity.Barcode);
            if (entity.IsNewEntity)
            {
                if (existBarCode)
                {
                    re.Msg = "此国际条码已存在。";
                    return re;
                }
            }

            //是否允许商品名称重复
            bool allowSame = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_NameDuplicated", user.OrganNo).Value == "0";
            if (allowSame && EntityBiz<ItemBiz, Item>.Proxy.IsExistName(entity.Id, BaseUtil.VarToStr(entity.Name)))
            {
                re.Msg = "商品名称已经存在。";
                return re;
            }

            if (BaseUtil.IsEmpty(entity.ValuationFlag))
            {
                re.Msg = "计价方式不能为空。";
                return re;
            }

            re.Status = 1;
            return re;
        }

        protected override void OnNewEntity(Item entity)
        {

            //将基本商商（上级）的信息拷贝到商品明细（档位）中，除ID外。
            dynamic request = ExtSessions.Request(this);

            // The parent item id and an optional replacement barcode come from the request, not
            // from the posted entity.
            String itemId = request.ItemId;
            String barCode = request.Barcode;

            Item itemBas = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);

            // Copy overwrites every public field and property of Item that matches by name and
            // type, Id included, which is why the identifying values are reset below.
            Copy(entity, itemBas, typeof(Item));
            entity.IsNewEntity = true;
            //名称截取
            if (itemBas.Name.Length > 25)
            {
                // Names over 25 characters give a 25-character SubName; shorter names keep the
                // SubName copied from the parent.
                entity.SubName = itemBas.Name.Substring(0, 25);
            }

            entity.ItemStatus = itemBas.ItemStatus;
            // ParentId links the graded item back to its base item; Id stays blank unless
            // auto-numbering fills it.
            entity.ParentId = itemBas.Id;
            entity.Id = "";

            //自动生成商品编码
            if (ssitemAutoIdNew == "1")
            {
                ObjResult returnValue = new ObjResult { Status = 1, Msg = "" };
                returnValue = AutoBuildItemId(entity, returnValue);

                // A failed id build becomes an exception carrying the builder's message, so the
                // new entity is not created.
                if (!String.IsNullOrEmpty(returnValue.Msg))
                {
                    throw new Exception(returnValue.Msg);
                }
            }

            if (barCode != "")
            {
                // A non-empty request barcode replaces the parent's barcode in the loaded object,
                // making it the source for the graded barcode below.
                itemBas.Barcode = barCode;
            }


            // Only a source barcode ending in the digit 0 gets a derived barcode from
            // GetGradeItemBarcode; a barcode ending in 5, or no barcode at all, leaves the graded
            // item's barcode empty.
            if (!String.IsNullOrEmpty(itemBas.Barcode) && itemBas.Barcode.Substring(itemBas.Barcode.Length - 1) == "0")
            {
                entity.Barcode = EntityBiz<ItemBiz,Item>.Proxy.GetGradeItemBarcode("GetEntityBarcode", itemBas.Barcode);
            }
            else 
            {
                entity.Barcode = "";
            }
        }

        /// <summary>
        /// 根据字段属性拷贝引用对象（仅拷贝值）
        /// </summary>
        /// <param name="destination">目标对象</param>
        /// <param name="source">源对象</param>
        /// <param name="type">拷贝的类型</param>
        /// <param name="excludeName">排除的属性或字段名</param>
        /// <returns></returns>
        public int Copy(object destination, object source, Type type, IEnumerable<string> excludeName = null)
        {
            // Null on either side copies nothing and returns 0; a null exclusion list is treated
            // as empty.
            if (destination == null || source == null)
                return 0;
            if (excludeName == null)
            {
                excludeName = new List<string>();
            }
            // The counter holds the number of members actually copied and is returned; e.g. 20
            // matching properties, 3 of them read-only on the destination, give 17 if nothing else
            // is skipped.
            int continued = 0;
            Type destinationType = destination.GetType();
            // Members are listed from the given type, while lookups use the destination's runtime
            // type, so a value moves only when both expose the same public name with the exact
            // same type.
            foreach (FieldInfo fieldInfo in type.GetFields())
            {
                if (excludeName.Contains(fieldInfo.Name))
                    continue;
                // Any exception during lookup or assignment is swallowed, and that member is
                // simply not counted.
                try
                {
                    FieldInfo destinationInfo = destinationType.GetField(fieldInfo.Name);
                    if (destinationInfo == null)
                        continue;
                    if (destinationInfo.FieldType != fieldInfo.FieldType)
                        continue;
                    destinationInfo.SetValue(destination, fieldInfo.GetValue(source));
                    continued++;
                }
                catch
                {
                }
            }
            foreach (PropertyInfo propertyInfo in type.GetProperties())
            {
                if (excludeName.Contains(propertyInfo.Name))
                    continue;
                try
                {
                    PropertyInfo destinationInfo = destinationType.GetProperty(propertyInfo.Name);
                    if (destinationInfo == null)
                        continue;
                    if (destinationInfo.PropertyType != propertyInfo.PropertyType)
                        continue;
                    if (!destinationInfo.CanWrite)
                        continue;
                    if (!propertyInfo.CanRead)
                        continue;
                    destinationInfo.SetValue(destination, propertyInfo.GetValue(source, null), null);
                    continued++;
                }
                catch
                {
                }
            }
            return continued;
        }

        protected override void OnSaveAfter(Item entity)
        {
            FleckServer.SendMsgToAll("GetItem");
        }

        protected override void OnDeleteAfter(string id)
        {
            FleckServer.SendMsgToAll("GetItem");
        }

        /// <summary>
        /// Builds a new item code as a prefix plus a zero-padded sequence and writes it to
        /// entity.Id, reporting failures through re's Status and Msg rather than throwing.
        /// </summary>
        private ObjResult AutoBuildItemId(Item entity, ObjResult re) 
        {
            var autoItemId = entity.Id;
            if (!entity.IsNewEntity)
            {
                return re;
            }
            int leng = 0;
            if (ssitemAutoIdNew == "1")
            {
                // Base_Item_AutId_Len caps the prefix length; Base_Item_AutoId_Length gives the
                // width of the numeric suffix.
                SysSetting ssitemAutoIdLength = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutId_Len", user.OrganNo);
                SysSetting tatemAutoId_Length = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId_Length", user.OrganNo);
                // Up to 1024 candidates are tried, and the loop ends at the first one that
                // SelectIsExistItemBarcode does not report.
                for (int i = 0; i < 1024; i++)
                {
                    int value = 0;
                    string maxID = string.Empty;

                    // Type "0" uses the item class id as prefix and type "1" the supplier id; the
                    // two branches otherwise do the same steps.
                    if (ssAutIdType == "0")
                    {
                        if (!String.IsNullOrEmpty(BaseUtil.VarToStr(ssitemAutoIdLength.Value)) && BaseUtil.VarToStr(ssitemAutoIdLength.Value) != "")
                        {
                            // An empty length setting falls back to the class id's full length, so
                            // the prefix is the whole trimmed id.
                            leng = BaseUtil.VarToInt(ssitemAutoIdLength.Value);
                        }
                        else
                        {
                            leng = entity.ItemClsId.Length;
                        }

                        maxID = EntityBiz<ItemBiz, Item>.Proxy.GetMaxItemNo(CreateAutId(entity.ItemClsId, leng), BaseUtil.VarToInt(tatemAutoId_Length.Value));

                        // Only the last width characters are parsed; e.g. width 4 and stored
                        // maximum "010005" give "0005", value 5.
                        if (maxID.Length >= BaseUtil.VarToInt(tatemAutoId_Length.Value))
                        {
                            maxID = maxID.Substring(maxID.Length - BaseUtil.VarToInt(tatemAutoId_Length.Value), BaseUtil.VarToInt(tatemAutoId_Length.Value));
                        }

                        // An empty maximum means no existing code, so value stays 0 and the first
                        // code ends in 0001 for width 4.
                        if (maxID != "" && !int.TryParse(maxID, out value))
                        {
                            re.Status = 0;
                            re.Msg = "已存在的数据不符合自动生成编码的规则。";
                            return re;
                        }

                        // The next number must still fit the width; with width 4, a maximum of
                        // 9999 would need five digits and is rejected.
                        if ((value + 1).ToString().Length > BaseUtil.VarToInt(tatemAutoId_Length.Value))
                        {
                            re.Status = 0;
                            re.Msg = "此商品类别已达到自动生成商品编码的最大值。";
                            return re;
                        }

                        // The attempt index raises the base only once it passes the stored
                        // maximum: with maximum 5, attempts 0 to 5 give suffix 0006 and attempt 6
                        // gives 0007.
                        if (i > value)
                        {
                            value = i;
                        }

                        // E.g. prefix "01", value 5 and width 4 yield "010006".
                        autoItemId = CreateAutId(entity.ItemClsId, leng) + (value + 1).ToString().PadLeft(BaseUtil.VarToInt(tatemAutoId_Length.Value), '0');

                    }

                    if (ssAutIdType == "1")
                    {
                        if (!String.IsNullOrEmpty(BaseUtil.VarToStr(ssitemAutoIdLength.Value)) && BaseUtil.VarToStr(ssitemAutoIdLength.Value) != "")
                        {
                            leng = BaseUtil.VarToInt(ssitemAutoIdLength.Value);
                        }
                        else
                        {
                            leng = entity.SupplierId.Length;
                        }

                        maxID = EntityBiz<ItemBiz, Item>.Proxy.GetMaxItemNo(CreateAutId(entity.SupplierId, leng), BaseUtil.VarToInt(tatemAutoId_Length.Value));

                        if (maxID.Length >= BaseUtil.VarToInt(tatemAutoId_Length.Value))
                        {
                            maxID = maxID.Substring(maxID.Length - BaseUtil.VarToInt(tatemAutoId_Length.Value), BaseUtil.VarToInt(tatemAutoId_Length.Value));
                        }

                        if (maxID != "" && !int.TryParse(maxID, out value))
                        {
                            re.Status = 0;
                            re.Msg = "已存在的数据不符合自动生成编码的规则。";
                            return re;
                        }

                        if ((value + 1).ToString().Length > BaseUtil.VarToInt(tatemAutoId_Length.Value))
                        {
                            re.Status = 0;
                            re.Msg = "此供应商商品已达到自动生成商品编码的最大值。";
                            return re;
                        }

                        if (i > value)
                        {
                            value = i;
                        }

                        autoItemId = CreateAutId(entity.SupplierId, leng) + (value + 1).ToString().PadLeft(BaseUtil.VarToInt(tatemAutoId_Length.Value), '0');
                    }


                    if (BaseUtil.VarToInt(EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.SelectIsExistItemBarcode(autoItemId)) != 1)
                    {
                        //没有重复
                        entity.Id = autoItemId;

                        return re;
                    }
                }
            }

            // Reached when auto-numbering is off or every attempt collided; re keeps Status 1 and
            // entity.Id is left as it was.
            return re;
        }

        private string CreateAutId(string clsId, int maxLen)
        {
            // Longer ids are cut to their first maxLen characters, e.g. "A1234" with maxLen 3
            // gives "A12"; trimming comes after the cut, so the result can be shorter than maxLen.
            if (clsId.Length <= maxLen)
                return clsId.Trim();
            else
                return clsId.Substring(0, maxLen).Trim();
        }

        private string _itemAutoIdNew;
        public string ssitemAutoIdNew
        {
            get
            {

                // A null or empty cache is reloaded on every read, so only a non-empty setting is
                // held for the instance's lifetime.
                if (_itemAutoIdNew == null || _itemAutoIdNew == "")
                {
                    _itemAutoIdNew = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId", user.OrganNo).Value;
                }

                return _itemAutoIdNew;

            }
        }

        private string _ssAutIdType;
        public string ssAutIdType
        {   
            get
            {
                // Same lazy load for Base_Item_AutId_Type, which picks the prefix source in
                // AutoBuildItemId.
                if (_ssAutIdType == null || _ssAutIdType == "")
                {
                    _ssAutIdType = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutId_Type", user.OrganNo).Value;
                }

                return _ssAutIdType;
            }
        }
    }
}
