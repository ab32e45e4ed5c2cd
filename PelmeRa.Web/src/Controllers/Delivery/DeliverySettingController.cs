/*
 * Serves a delivery settings page by reading a fixed set of organization-scoped system settings
 * into one ViewDeliverySetting, and writing back only the ones whose submitted value differs from
 * what is stored. GetLoadData returns that snapshot along with the System_MultiVersion_Type value
 * and the league price type list from DictBiz. DoSaveEntity first calls GetBaseSysSetting to get
 * the stored values as a baseline. For each of the same keys it compares the submitted value with
 * that baseline, and only when they differ does it call SysSettingBiz.Proxy.SaveSet and then
 * Share.InsertLog with the old value. After all keys it refreshes the session user and returns it
 * in an ObjResult with Status 1.
 */
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Global;
using SessionRedis;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Delivery;
using ZalvoRa.Core;
namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// Web API controller built on BasePageController. It uses inherited members it does not
    /// declare (user, Sess and SessionExt) to scope settings to the caller's organization and to
    /// refresh the session after saving.
    /// </summary>
    public class DeliverySettingController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
        /// Override that returns the fixed function id "0711" to the base page controller; the
        /// value does not depend on the request.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0711";
        }
        /// <summary>
        /// GET endpoint for the first load of the page. It returns the current settings snapshot,
        /// the System_MultiVersion_Type value and the league price type list together in one
        /// anonymous object.
        /// </summary>
        [HttpGet]
        public object GetLoadData()
        {
            // Built by the same method that DoSaveEntity uses for its baseline, so the page shows
            // exactly the values a later save will compare against.
            ViewDeliverySetting model = this.GetBaseSysSetting();
            // Scoped by Sess.User.OrganNo, whereas GetBaseSysSetting uses user.OrganNo. Value is
            // read directly from the LoadByKey result, without the null check that
            // GetBaseSysSetting applies to each key.
            var retailMultiVersionType = SysSettingBiz.Proxy.LoadByKey("System_MultiVersion_Type", Sess.User.OrganNo).Value;
            var LeaguePriceTypeList = DictBiz.Proxy.ListLeaguePriceType();//加盟商价格类型

            // Returned as an anonymous object, so the serialized property names model,
            // LeaguePriceTypeList and multiVersionType are what the client reads, subject to the
            // serializer's naming settings.
            return new { model = model, LeaguePriceTypeList = LeaguePriceTypeList, multiVersionType = retailMultiVersionType };
        }
        /// <summary>
        /// Reads each delivery setting key for user.OrganNo and copies the stored Value into the
        /// property of the same name. A key with no stored row leaves its property at whatever new
        /// ViewDeliverySetting() set, so a missing key is not an error and the returned model is
        /// never null. GetLoadData uses the result for display, and DoSaveEntity uses it as the
        /// before-image for change detection and logging.
        /// </summary>
        public ViewDeliverySetting GetBaseSysSetting()
        {
            var model = new ViewDeliverySetting();

            // Each key is a separate LoadByKey call, so every call to this method makes one lookup
            // per setting; both endpoints pay that cost on each request.
            SysSetting sysOn = SysSettingBiz.Proxy.LoadByKey("Delivery_EnquiryRequest_ValidDays", user.OrganNo);
            if (sysOn != null)
            {
                // The three ValidDays keys (enquiry, return, transfer) are converted with
                // BaseUtil.VarToInt, and every other key keeps its raw string. For example, a
                // stored "7" becomes 7 here and is turned back into "7" by ToString() in
                // DoSaveEntity before the comparison.
                model.Delivery_EnquiryRequest_ValidDays = BaseUtil.VarToInt(sysOn.Value);
            }
            SysSetting sys1 = SysSettingBiz.Proxy.LoadByKey("Direct_Price_Type", user.OrganNo);
            if (sys1 != null)
            {
                // Copied as text with no checking or normalizing, so the page and the later save
                // comparison both see exactly the stored string.
                model.Direct_Price_Type = sys1.Value;
            }
            SysSetting sys2 = SysSettingBiz.Proxy.LoadByKey("Enquiry_Discount_EnquringOrDelivering", user.OrganNo);
            if (sys2 != null)
            {
                model.Enquiry_Discount_EnquringOrDelivering = sys2.Value;
            }
            SysSetting sys3 = SysSettingBiz.Proxy.LoadByKey("SetDelivery_IsShowStockQtys", user.OrganNo);
            if (sys3 != null)
            {
                model.SetDelivery_IsShowStockQtys = sys3.Value;
            }
            SysSetting sys4 = SysSettingBiz.Proxy.LoadByKey("Delivery_EnquiryTemplate_Flag", user.OrganNo);
            if (sys4 != null)
            {
                model.Delivery_EnquiryTemplate_Flag = sys4.Value;
            }
            SysSetting sys5 = SysSettingBiz.Proxy.LoadByKey("EnquiryRequest_AlterCores", user.OrganNo);
            if (sys5 != null)
            {
                model.EnquiryRequest_AlterCores = sys5.Value;
            }
            SysSetting sys6 = SysSettingBiz.Proxy.LoadByKey("Delivery_JMEnquiryRequest_MustPay", user.OrganNo);
            if (sys6 != null)
            {
                model.Delivery_JMEnquiryRequest_MustPay = sys6.Value;
            }
            SysSetting sys7 = SysSettingBiz.Proxy.LoadByKey("EnquiryRequest_NotAllowed_WhenReachStockLimit", user.OrganNo);
            if (sys7 != null)
            {
                model.EnquiryRequest_NotAllowed_WhenReachStockLimit = sys7.Value;
            }
            SysSetting sys8 = SysSettingBiz.Proxy.LoadByKey("Delivery_EnquiryRequest_ShowCrtStockQty", user.OrganNo);
            if (sys8 != null)
            {
                model.Delivery_EnquiryRequest_ShowCrtStockQty = sys8.Value;
            }
            SysSetting sys9 = SysSettingBiz.Proxy.LoadByKey("Delivery_Delivery_CheckOrder", user.OrganNo);
            if (sys9 != null)
            {
                model.Delivery_Delivery_CheckOrder = sys9.Value;
            }
            SysSetting sys10 = SysSettingBiz.Proxy.LoadByKey("Delivery_DeliveryReceiving_QtyFlag", user.OrganNo);
            if (sys10 != null)
            {
                model.Delivery_DeliveryReceiving_QtyFlag = sys10.Value;
            }
            SysSetting sys11 = SysSettingBiz.Proxy.LoadByKey("Delivery_Delivery_CheckOrderQty", user.OrganNo);
            if (sys11 != null)
            {
                model.Delivery_Delivery_CheckOrderQty = sys11.Value;
            }
            SysSetting sys12 = SysSettingBiz.Proxy.LoadByKey("Delivery_UseOldOrder_FreshNumber", user.OrganNo);
            if (sys12 != null)
            {
                model.Delivery_UseOldOrder_FreshNumber = sys12.Value;
            }
            // UseOldOrder_FreshNumber, Delivery_UseOldOrder_FreshNumber and
            // UseOldOrder_FreshNumberOrALL are three separate keys, each with its own property;
            // keep each key string paired with its property when editing.
            SysSetting sys13 = SysSettingBiz.Proxy.LoadByKey("UseOldOrder_FreshNumber", user.OrganNo);
            if (sys13 != null)
            {
                model.UseOldOrder_FreshNumber = sys13.Value;
            }
            SysSetting sys14 = SysSettingBiz.Proxy.LoadByKey("UseOldOrder_FreshNumberOrALL", user.OrganNo);
            if (sys14 != null)
            {
                model.UseOldOrder_FreshNumberOrALL = sys14.Value;
            }
            SysSetting sys15 = SysSettingBiz.Proxy.LoadByKey("Delivery_Change_ActualPriceSubAmt", user.OrganNo);
            if (sys15 != null)
            {
                model.Delivery_Change_ActualPriceSubAmt = sys15.Value;
            }
            SysSetting sys16 = SysSettingBiz.Proxy.LoadByKey("Delivery_DeliveryReceiving_CheckOrderQty", user.OrganNo);
            if (sys16 != null)
            {
                model.Delivery_DeliveryReceiving_CheckOrderQty = sys16.Value;
            }
            SysSetting sys17 = SysSettingBiz.Proxy.LoadByKey("Delivery_Delivery_CheckAmountOrderQty", user.OrganNo);
            if (sys17 != null)
            {
                model.Delivery_Delivery_CheckAmountOrderQty = sys17.Value;
            }
            SysSetting sys18 = SysSettingBiz.Proxy.LoadByKey("Delivery_EnquiryRequest_Pre_elimination", user.OrganNo);
            if (sys18 != null)
            {
                model.Delivery_EnquiryRequest_Pre_elimination = sys18.Value;
            }
            SysSetting sys19 = SysSettingBiz.Proxy.LoadByKey("EnquiryNotAllowed_When_QtyNotEnough_OnCenter", user.OrganNo);
            if (sys19 != null)
            {
                model.EnquiryNotAllowed_When_QtyNotEnough_OnCenter = sys19.Value;
            }
            SysSetting sys20 = SysSettingBiz.Proxy.LoadByKey("Delivery_ReturnRequest_ValidDays", user.OrganNo);
            if (sys20 != null)
            {
                model.Delivery_ReturnRequest_ValidDays = BaseUtil.VarToInt(sys20.Value);
            }
            SysSetting sys21 = SysSettingBiz.Proxy.LoadByKey("Delivery_Returning_CheckOrder", user.OrganNo);
            if (sys21 != null)
            {
                model.Delivery_Returning_CheckOrder = sys21.Value;
            }
            SysSetting sys22 = SysSettingBiz.Proxy.LoadByKey("Delivery_Returning_CheckOrderQty", user.OrganNo);
            if (sys22 != null)
            {
                model.Delivery_Returning_CheckOrderQty = sys22.Value;
            }
            SysSetting sys23 = SysSettingBiz.Proxy.LoadByKey("Delivery_Returning_Receiving_CheckOrderQty", user.OrganNo);
            if (sys23 != null)
            {
                model.Delivery_Returning_Receiving_CheckOrderQty = sys23.Value;
            }
            SysSetting sys24 = SysSettingBiz.Proxy.LoadByKey("Delivery_Returning_CheckAmountOrderQty", user.OrganNo);
            if (sys24 != null)
            {
                model.Delivery_Returning_CheckAmountOrderQty = sys24.Value;
            }
            SysSetting sys25 = SysSettingBiz.Proxy.LoadByKey("Delivery_TransferRequest_ValidDays", user.OrganNo);
            if (sys25 != null)
            {
                model.Delivery_TransferRequest_ValidDays = BaseUtil.VarToInt(sys25.Value);
            }
            SysSetting sys26 = SysSettingBiz.Proxy.LoadByKey("Delivery_TransferOut_CheckOrder", user.OrganNo);
            if (sys26 != null)
            {
                model.Delivery_TransferOut_CheckOrder = sys26.Value;
            }
            SysSetting sys27 = SysSettingBiz.Proxy.LoadByKey("Delivery_TransferOut_CheckOrderQty", user.OrganNo);
            if (sys27 != null)
            {
                model.Delivery_TransferOut_CheckOrderQty = sys27.Value;
            }
            SysSetting sys28 = SysSettingBiz.Proxy.LoadByKey("Delivery_TransferInOut_LeagueFlag", user.OrganNo);
            if (sys28 != null)
            {
                model.Delivery_TransferInOut_LeagueFlag = sys28.Value;
            }
            SysSetting sys29 = SysSettingBiz.Proxy.LoadByKey("Delivery_TransferInOut_AccountFlag", user.OrganNo);
            if (sys29 != null)
            {
                model.Delivery_TransferInOut_AccountFlag = sys29.Value;
            }
            SysSetting sys30 = SysSettingBiz.Proxy.LoadByKey("Delivery_Summary_QuantityEqual_Switch", user.OrganNo);
            if (sys30 != null)
            {
                model.Delivery_Summary_QuantityEqual_Switch = sys30.Value;
            }
            SysSetting sys31 = SysSettingBiz.Proxy.LoadByKey("Delivery_Summary_QuantityEqual", user.OrganNo);
            if (sys31 != null)
            {
                model.Delivery_Summary_QuantityEqual = sys31.Value;
            }
            SysSetting sys32 = SysSettingBiz.Proxy.LoadByKey("Delivery_Summary_Exclude_HasDeliveryEnquiryRequest", user.OrganNo);
            if (sys32 != null)
            {
                model.Delivery_Summary_Exclude_HasDeliveryEnquiryRequest = sys32.Value;
            }
            SysSetting sys33 = SysSettingBiz.Proxy.LoadByKey("Delivery_EnquiryRequest_ItemStore", user.OrganNo);
            if (sys33 != null)
            {
                model.Delivery_EnquiryRequest_ItemStore = sys33.Value;
            }

            // Last key read. DoSaveEntity handles exactly this set of keys, so a key added in one
            // method needs a matching block in the other. Otherwise it would either be shown but
            // never saved, or be compared against the ViewDeliverySetting default instead of its
            // stored value.
            SysSetting sys35 = SysSettingBiz.Proxy.LoadByKey("Delivery_Distribution_Type", user.OrganNo);
            if (sys35 != null)
            {
                model.Delivery_Distribution_Type = sys35.Value;
            }

            return model;
        }
        /// <summary>
        /// POST endpoint that saves the submitted settings. Only keys whose submitted value differs
        /// from the stored one are written and logged, so resubmitting an unchanged form makes no
        /// SaveSet or InsertLog calls.
        /// </summary>
        [HttpPost]
        public ObjResult DoSaveEntity(ViewDeliverySetting entity)
        {
            // OnValidate always returns Status 1, and its result is not checked here. This same
            // ObjResult instance is filled in and returned at the end.
            ObjResult result = OnValidate(entity);
            // Module label passed to every InsertLog call in this method.
            string moduleName1 = "配送设置";
            // Before-image read fresh from storage at save time rather than taken from the client.
            // Every comparison below uses it, and its values are what InsertLog receives as the
            // old value.
            ViewDeliverySetting editor = GetBaseSysSetting();
            // One SysSetting instance is reused for every key. Each block overwrites Id, Name and
            // Value before comparing, so all three assignments must stay ahead of SaveSet, or the
            // previous key's data would be written under the wrong Id.
            SysSetting setting = new SysSetting();
            setting.Id = "Delivery_EnquiryRequest_ValidDays";
            setting.Name = "要货申请单有效期缺省天数";
            setting.Value = entity.Delivery_EnquiryRequest_ValidDays.ToString();
            // Integer keys are compared as strings. For example, stored 7 and submitted 7 give "7"
            // == "7", so nothing is written; submitted 10 gives "10" != "7", so "10" is saved and
            // "7" is logged as the old value.
            if (editor.Delivery_EnquiryRequest_ValidDays.ToString() != setting.Value)
            {
                // SaveSet receives the Id, the Name label and the new Value, and InsertLog then
                // records the same setting with the old value and the module label. There is no
                // try/catch, so an exception from either call ends the request with every earlier
                // key already written.
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_EnquiryRequest_ValidDays.ToString(), moduleName1);
            }
            setting.Id = "Direct_Price_Type";
            setting.Name = "直营店配送基准价";
            setting.Value = entity.Direct_Price_Type;
            // String keys use C# string equality, which compares content and treats null and empty
            // as different. If a key has no stored row and its default is null, submitting an
            // empty string still counts as a change and is saved.
            if (editor.Direct_Price_Type != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Direct_Price_Type, moduleName1);
            }
            setting.Id = "Enquiry_Discount_EnquringOrDelivering";
            setting.Name = "智能要货，扣减在途数量时，扣减要货在途/配送在途";
            setting.Value = entity.Enquiry_Discount_EnquringOrDelivering;
            if (editor.Enquiry_Discount_EnquringOrDelivering != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Enquiry_Discount_EnquringOrDelivering, moduleName1);
            }
            setting.Id = "SetDelivery_IsShowStockQtys";
            setting.Name = "要货申请单中显示配送中心当前库存";
            setting.Value = entity.SetDelivery_IsShowStockQtys;
            if (editor.SetDelivery_IsShowStockQtys != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.SetDelivery_IsShowStockQtys, moduleName1);
            }
            setting.Id = "Delivery_EnquiryTemplate_Flag";
            setting.Name = "必须按要货模板要货";
            setting.Value = entity.Delivery_EnquiryTemplate_Flag;
            if (editor.Delivery_EnquiryTemplate_Flag != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_EnquiryTemplate_Flag, moduleName1);
            }
            // The save order differs slightly from the load order: this key and
            // EnquiryRequest_AlterCores are swapped, and so are the two UseOldOrder_FreshNumber
            // keys. Each key is compared and saved on its own, so the order only decides which
            // keys are already written when a later one fails.
            setting.Id = "EnquiryRequest_NotAllowed_WhenReachStockLimit";
            setting.Name = "达到库存上限后不允许手动要货";
            setting.Value = entity.EnquiryRequest_NotAllowed_WhenReachStockLimit;
            if (editor.EnquiryRequest_NotAllowed_WhenReachStockLimit != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.EnquiryRequest_NotAllowed_WhenReachStockLimit, moduleName1);
            }
            setting.Id = "EnquiryRequest_AlterCores";
            setting.Name = "允许要货申请单修改配送中心";
            setting.Value = entity.EnquiryRequest_AlterCores;
            if (editor.EnquiryRequest_AlterCores != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.EnquiryRequest_AlterCores, moduleName1);
            }
            setting.Id = "Delivery_JMEnquiryRequest_MustPay";
            setting.Name = "加盟商要货时必须先支付才能提交订单";
            setting.Value = entity.Delivery_JMEnquiryRequest_MustPay;
            if (editor.Delivery_JMEnquiryRequest_MustPay != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_JMEnquiryRequest_MustPay, moduleName1);
            }
            setting.Id = "Delivery_EnquiryRequest_ShowCrtStockQty";
            setting.Name = "允许要货申请单中显示要货机构当前库存";
            setting.Value = entity.Delivery_EnquiryRequest_ShowCrtStockQty;
            if (editor.Delivery_EnquiryRequest_ShowCrtStockQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_EnquiryRequest_ShowCrtStockQty, moduleName1);
            }
            setting.Id = "Delivery_Delivery_CheckOrder";
            setting.Name = "配送单必选原单";
            setting.Value = entity.Delivery_Delivery_CheckOrder;
            if (editor.Delivery_Delivery_CheckOrder != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Delivery_CheckOrder, moduleName1);
            }
            setting.Id = "Delivery_Delivery_CheckOrderQty";
            setting.Name = "配送单数量不允许大于要货数量";
            setting.Value = entity.Delivery_Delivery_CheckOrderQty;

            // Like every block, this saves only on a difference, so the quantity keys change
            // independently of the CheckOrder flag saved just before.
            if (editor.Delivery_Delivery_CheckOrderQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Delivery_CheckOrderQty, moduleName1);
            }
            setting.Id = "Delivery_DeliveryReceiving_QtyFlag";
            setting.Name = "配送收货数量允许为0";
            setting.Value = entity.Delivery_DeliveryReceiving_QtyFlag;
            if (editor.Delivery_DeliveryReceiving_QtyFlag != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_DeliveryReceiving_QtyFlag, moduleName1);
            }
            setting.Id = "Delivery_UseOldOrder_FreshNumber";
            setting.Name = "配送单引用原单时，生鲜商品数量默认为0";
            setting.Value = entity.Delivery_UseOldOrder_FreshNumber;
            if (editor.Delivery_UseOldOrder_FreshNumber != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_UseOldOrder_FreshNumber, moduleName1);
            }
            // UseOldOrder_FreshNumberOrALL and UseOldOrder_FreshNumber are separate keys, compared
            // and saved separately, so one request may change either, both or neither.
            setting.Id = "UseOldOrder_FreshNumberOrALL";
            setting.Name = "配送收货单、配退单、配退收货单引用原单时，生鲜商品/全部商品数量默认为0";
            setting.Value = entity.UseOldOrder_FreshNumberOrALL;
            if (editor.UseOldOrder_FreshNumberOrALL != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.UseOldOrder_FreshNumberOrALL, moduleName1);
            }

            setting.Id = "UseOldOrder_FreshNumber";
            setting.Name = "配送收货单、配退单、配退收货单引用原单时，生鲜商品数量默认为0";
            setting.Value = entity.UseOldOrder_FreshNumber;
            if (editor.UseOldOrder_FreshNumber != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.UseOldOrder_FreshNumber, moduleName1);
            }
            setting.Id = "Delivery_Change_ActualPriceSubAmt";
            setting.Name = "配送类单据允许修改单价和金额";
            setting.Value = entity.Delivery_Change_ActualPriceSubAmt;
            if (editor.Delivery_Change_ActualPriceSubAmt != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Change_ActualPriceSubAmt, moduleName1);
            }
            setting.Id = "Delivery_DeliveryReceiving_CheckOrderQty";
            setting.Name = "配送收货数量不允许大于配送数量";
            setting.Value = entity.Delivery_DeliveryReceiving_CheckOrderQty;
            if (editor.Delivery_DeliveryReceiving_CheckOrderQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_DeliveryReceiving_CheckOrderQty, moduleName1);
            }
            setting.Id = "Delivery_Delivery_CheckAmountOrderQty";
            setting.Name = "配送收货单数量必须等于配送单数量";
            setting.Value = entity.Delivery_Delivery_CheckAmountOrderQty;

            if (editor.Delivery_Delivery_CheckAmountOrderQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Delivery_CheckAmountOrderQty, moduleName1);
            }
            setting.Id = "Delivery_EnquiryRequest_Pre_elimination";
            setting.Name = "预淘汰商品可以做要货申请";
            setting.Value = entity.Delivery_EnquiryRequest_Pre_elimination;
            if (editor.Delivery_EnquiryRequest_Pre_elimination != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_EnquiryRequest_Pre_elimination, moduleName1);
            }
            setting.Id = "EnquiryNotAllowed_When_QtyNotEnough_OnCenter";
            setting.Name = "配送中心可订货数量不足时，不允许门店要货(可订货数量=配送中心库存数量-已订货数量)";
            setting.Value = entity.EnquiryNotAllowed_When_QtyNotEnough_OnCenter;
            if (editor.EnquiryNotAllowed_When_QtyNotEnough_OnCenter != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.EnquiryNotAllowed_When_QtyNotEnough_OnCenter, moduleName1);
            }
            // Second integer key, handled with the same ToString comparison as the first; a
            // submitted 0 is saved as "0" whenever the stored value differs.
            setting.Id = "Delivery_ReturnRequest_ValidDays";
            setting.Name = "配退申请单有效期缺省天数";
            setting.Value = entity.Delivery_ReturnRequest_ValidDays.ToString();
            if (editor.Delivery_ReturnRequest_ValidDays.ToString() != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_ReturnRequest_ValidDays.ToString(), moduleName1);
            }
            setting.Id = "Delivery_Returning_CheckOrder";
            setting.Name = "配退单必选原单";
            setting.Value = entity.Delivery_Returning_CheckOrder;
            if (editor.Delivery_Returning_CheckOrder != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Returning_CheckOrder, moduleName1);
            }
            setting.Id = "Delivery_Returning_CheckOrderQty";
            setting.Name = "配退单数量必须等于原单数量";
            setting.Value = entity.Delivery_Returning_CheckOrderQty;
            if (editor.Delivery_Returning_CheckOrderQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Returning_CheckOrderQty, moduleName1);
            }
            setting.Id = "Delivery_Returning_Receiving_CheckOrderQty";
            setting.Name = "配退收货数量不允许大于配退数量";
            setting.Value = entity.Delivery_Returning_Receiving_CheckOrderQty;
            if (editor.Delivery_Returning_Receiving_CheckOrderQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Returning_Receiving_CheckOrderQty, moduleName1);
            }
            setting.Id = "Delivery_Returning_CheckAmountOrderQty";
            setting.Name = "配退收货单数量必须等于配退单数量";
            setting.Value = entity.Delivery_Returning_CheckAmountOrderQty;
            if (editor.Delivery_Returning_CheckAmountOrderQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Returning_CheckAmountOrderQty, moduleName1);
            }
            // Third and last integer key, handled the same way as the other two ValidDays keys.
            setting.Id = "Delivery_TransferRequest_ValidDays";
            setting.Name = "调拨申请单有效期缺省天数";
            setting.Value = entity.Delivery_TransferRequest_ValidDays.ToString();
            if (editor.Delivery_TransferRequest_ValidDays.ToString() != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_TransferRequest_ValidDays.ToString(), moduleName1);
            }
            setting.Id = "Delivery_TransferOut_CheckOrder";
            setting.Name = "调拨出库单必选原单";
            setting.Value = entity.Delivery_TransferOut_CheckOrder;
            if (editor.Delivery_TransferOut_CheckOrder != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_TransferOut_CheckOrder, moduleName1);
            }
            setting.Id = "Delivery_TransferOut_CheckOrderQty";
            setting.Name = "调拨出库数量必须等于原单数量";
            setting.Value = entity.Delivery_TransferOut_CheckOrderQty;
            if (editor.Delivery_TransferOut_CheckOrderQty != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_TransferOut_CheckOrderQty, moduleName1);
            }
            setting.Id = "Delivery_TransferInOut_LeagueFlag";
            setting.Name = "允许直营店和加盟店/商调拨";
            setting.Value = entity.Delivery_TransferInOut_LeagueFlag;
            if (editor.Delivery_TransferInOut_LeagueFlag != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_TransferInOut_LeagueFlag, moduleName1);
            }
            setting.Id = "Delivery_TransferInOut_AccountFlag";
            setting.Name = "加盟店调拨不产生账款";
            setting.Value = entity.Delivery_TransferInOut_AccountFlag;
            if (editor.Delivery_TransferInOut_AccountFlag != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_TransferInOut_AccountFlag, moduleName1);
            }
            setting.Id = "Delivery_Summary_QuantityEqual_Switch";
            setting.Name = "配送汇总时，默认配送数量";
            setting.Value = entity.Delivery_Summary_QuantityEqual_Switch;
            if (editor.Delivery_Summary_QuantityEqual_Switch != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Summary_QuantityEqual_Switch, moduleName1);
            }
            setting.Id = "Delivery_Summary_QuantityEqual";
            setting.Name = "配送汇总时，配送数量默认=库存数量/要货数量";
            setting.Value = entity.Delivery_Summary_QuantityEqual;
            if (editor.Delivery_Summary_QuantityEqual != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Summary_QuantityEqual, moduleName1);
            }
            setting.Id = "Delivery_Summary_Exclude_HasDeliveryEnquiryRequest";
            setting.Name = "已生成过配送单的要货单（未审核）不允许参与配送汇总";
            setting.Value = entity.Delivery_Summary_Exclude_HasDeliveryEnquiryRequest;
            if (editor.Delivery_Summary_Exclude_HasDeliveryEnquiryRequest != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Summary_Exclude_HasDeliveryEnquiryRequest, moduleName1);
            }
            setting.Id = "Delivery_EnquiryRequest_ItemStore";
            setting.Name = "配送汇总时，启用自动分仓功能";
            setting.Value = entity.Delivery_EnquiryRequest_ItemStore;
            if (editor.Delivery_EnquiryRequest_ItemStore != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_EnquiryRequest_ItemStore, moduleName1);
            }

            setting.Id = "Delivery_Distribution_Type";
            setting.Name = "配送分货审核后生成";
            setting.Value = entity.Delivery_Distribution_Type;
            if (editor.Delivery_Distribution_Type != setting.Value)
            {
                SysSettingBiz.Proxy.SaveSet(setting);
                Share.InsertLog(setting, editor.Delivery_Distribution_Type, moduleName1);
            }

            // After all writes, the response carries a LoginResult rather than the saved settings.
            LoginResult model = new LoginResult();
            SessionRedis.Session session = this.SessionExt();
            // Share.UpdateSession receives the current user id and the session returned by the
            // inherited SessionExt(), and its return value becomes SessUser in the response. It
            // runs only after every SaveSet above has completed.
            model.SessUser = Share.UpdateSession(user.ID, session);
            // OpenYs is true only when GetSystemValue returns exactly "1" for Retail_OpenYs; any
            // other returned value gives false.
            model.OpenYs = MiscBiz.Proxy.GetSystemValue("Retail_OpenYs", "") == "1";

            result.Data = model;
            // Status is set to 1 unconditionally. A failure inside the save blocks surfaces as an
            // exception, not as a different Status.
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// Returns a new ObjResult with Status 1 and checks nothing about entity. DoSaveEntity
        /// keeps this object as its result and later overwrites its Data and Status.
        /// </summary>
        protected ObjResult OnValidate(ViewDeliverySetting entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            return result;
        }
    }
}
