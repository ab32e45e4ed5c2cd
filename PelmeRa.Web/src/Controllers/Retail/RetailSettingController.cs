/*
 * Reads and writes an organisation's retail checkout settings, which are stored as key/value rows,
 * through a Web API controller. GetBaseSysSetting is the single reader: it loads each key for
 * this.user.OrganNo, folds flag text into integers, and adds the QR-code and logo file names that
 * it finds by FileType. GetLoadData sends that model to the client together with two option lists,
 * the customer-display ad list and a permission item. DoSaveEntity first takes the same model as a
 * snapshot, then writes and logs only the keys whose value differs. Each changed key passes
 * through one shared SysSetting object, SaveSet and Share.InsertLog. The two file records are
 * saved last, and their errors are reported in the result message.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Retail;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Retail
{
    /// <summary>
    /// This Web API controller handles the organisation's retail checkout settings. GetLoadData
    /// returns the current values with their option lists. DoSaveEntity writes back only the values
    /// that changed and logs each change with its previous value. The double-screen members handle
    /// the QR code, the logo and the ad images.
    /// </summary>
    public class RetailSettingController : BasePageController
    {
        /// <summary>
        /// This is the function id of this settings page. GetLoadData looks up permissions with the
        /// same "0403" literal, so the two must change together.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0403";
        }
        /// <summary>
        /// Builds the page's whole initial payload in one GET call: stored settings, two dictionary
        /// option lists, the ad list and the permission item. The method takes no parameters. The
        /// organisation comes from this.user inside GetBaseSysSetting, and the ad owner comes from
        /// Sess.User inside DoubleScreenList, so the result depends entirely on who is signed in.
        /// </summary>
        [HttpGet]
        public object GetLoadData()
        {
            // The settings are read fresh on every call, with one LoadByKey per key plus two file
            // lookups by type, so the model reflects the rows as they stand at request time and
            // nothing is cached between requests.
            var viewRetailSetting = GetBaseSysSetting();

            // The rounding option list is passed through unchanged under valueRound. It is not
            // matched against the stored rounding values in the model, so selecting the current
            // option is left to the client.
            var ls = DataBiz<DictBiz>.Proxy.ListValueRoundFlag();

            // This option list is passed through unchanged as dateRange, next to the stored
            // Retail_POSQueryDateRange_Type text that the model carries as is.
            var queryDateRanges = DataBiz<DictBiz>.Proxy.ListPOSQueryDateRange();

            // This uses the same id as GetFuncId, and the result is returned to the client as the
            // power field.
            var power = GetPowerItemByFuncId("0403");

            // These are the same ads that GetDoubleScreenList returns, limited to the current
            // session user.
            var ds_ads = DoubleScreenList();

            // The property names of this anonymous object become the JSON field names of the
            // response: valueRound, dateRange, model, ds_ads and power.
            return new { valueRound = ls, dateRange = queryDateRanges, model = viewRetailSetting, ds_ads = ds_ads, power = power };
        }
        /// <summary>
        /// 获取零售设置
        /// </summary>
        /// <returns></returns>
        public ViewRetailSetting GetBaseSysSetting()
        {
            // Keys with no stored row skip their block below, so the property keeps whatever
            // default ViewRetailSetting gives it.
            var retailSetting = new ViewRetailSetting();
            //获取零售设置
            SysSetting Retail_PayAmt_DefaultValue = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PayAmt_DefaultValue", this.user.OrganNo);
            // A null result means LoadByKey found no row for this key in the organisation, and
            // that is the only case in which the default stays in place. A row whose Value is
            // empty is still read, and for a flag it becomes 0.
            if (Retail_PayAmt_DefaultValue != null)
            {
                // Flags are normalised here: only the exact text "1" becomes 1, and "0", "" or any
                // other text becomes 0. Because the save side writes only "1" or "0" for these
                // keys, a stored value outside that pair is reported as 0 until it is next
                // written.
                retailSetting.Retail_PayAmt_DefaultValue = Retail_PayAmt_DefaultValue.Value == "1" ? 1 : 0;
            }

            // Every block below has the same shape: load one key for this.user.OrganNo, then copy
            // or fold its Value only if a row came back. Each block writes a different property,
            // so no block overwrites another's result.
            SysSetting Retail_EVTATIXChangeAmt_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_EVTATIXChangeAmt_Flag", this.user.OrganNo);
            if (Retail_EVTATIXChangeAmt_Flag != null)
            {
                // A worked case: a stored "1" gives 1, while "true", " 1" or "01" all give 0,
                // because the test is exact string equality with "1".
                retailSetting.Retail_EVTATIXChangeAmt_Flag = Retail_EVTATIXChangeAmt_Flag.Value == "1" ? 1 : 0;
            }

            // With this mapping, a missing row and a row holding "0" look the same to the client
            // whenever the view model's default for the property is 0.
            SysSetting Retail_Item_MnemonicCode_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Item_MnemonicCode_Flag", this.user.OrganNo);
            if (Retail_Item_MnemonicCode_Flag != null)
            {
                retailSetting.Retail_Item_MnemonicCode_Flag = Retail_Item_MnemonicCode_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_ShowAssistantForm_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ShowAssistantForm_Flag", this.user.OrganNo);
            if (Retail_ShowAssistantForm_Flag != null)
            {
                retailSetting.Retail_ShowAssistantForm_Flag = Retail_ShowAssistantForm_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_ShowVipInfo_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ShowVipInfo_Flag", this.user.OrganNo);
            if (Retail_ShowVipInfo_Flag != null)
            {
                retailSetting.Retail_ShowVipInfo_Flag = Retail_ShowVipInfo_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Default_VipPayFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Default_VipPayFlag", this.user.OrganNo);
            if (Retail_Default_VipPayFlag != null)
            {
                retailSetting.Retail_Default_VipPayFlag = Retail_Default_VipPayFlag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_RetailByVipCostRemind = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailByVipCostRemind", this.user.OrganNo);
            if (Retail_RetailByVipCostRemind != null)
            {
                retailSetting.Retail_RetailByVipCostRemind = Retail_RetailByVipCostRemind.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_OpenBox_NeedPwd = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_OpenBox_NeedPwd", this.user.OrganNo);
            if (Retail_OpenBox_NeedPwd != null)
            {
                retailSetting.Retail_OpenBox_NeedPwd = Retail_OpenBox_NeedPwd.Value == "1" ? 1 : 0;
            }

            // This key has no Retail_ prefix. LoadByKey takes the literal string, and the save
            // side writes "Print_RetailCancel" as well, so renaming one side alone would make the
            // saved value unreadable here.
            SysSetting Print_RetailCancel = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Print_RetailCancel", this.user.OrganNo);
            if (Print_RetailCancel != null)
            {
                retailSetting.Print_RetailCancel = Print_RetailCancel.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_PosVipOpenOrDesposit = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PosVipOpenOrDesposit", this.user.OrganNo);
            if (Retail_PosVipOpenOrDesposit != null)
            {
                retailSetting.Retail_PosVipOpenOrDesposit = Retail_PosVipOpenOrDesposit.Value == "1" ? 1 : 0;
            }

            // Unlike the flags around it, this value is kept as text. Whatever string the row
            // holds, empty included, reaches the client unchanged. On save, the submitted text is
            // compared against the raw stored text, so the client must send back exactly one of
            // the strings it expects to be stored.
            SysSetting Retail_POSQueryDateRange_Type = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_POSQueryDateRange_Type", this.user.OrganNo);
            if (Retail_POSQueryDateRange_Type != null)
            {
                retailSetting.Retail_POSQueryDateRange_Type = Retail_POSQueryDateRange_Type.Value;
            }

            SysSetting Retail_RetailItem_UnderPurchasePrice = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailItem_UnderPurchasePrice", this.user.OrganNo);
            if (Retail_RetailItem_UnderPurchasePrice != null)
            {
                retailSetting.Retail_RetailItem_UnderPurchasePrice = Retail_RetailItem_UnderPurchasePrice.Value == "1" ? 1 : 0;
            }

            // This key is read as a two-state flag, and a stored value other than "1" comes back
            // as 0. On save it is one of the blocks that compare raw stored text. A stored "2",
            // for example, is shown as 0, and on the next save it is overwritten with "0" or "1",
            // because "2" never equals either.
            SysSetting Retail_RetailItem_UnderPriceType = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailItem_UnderPriceType", this.user.OrganNo);
            if (Retail_RetailItem_UnderPriceType != null)
            {
                retailSetting.Retail_RetailItem_UnderPriceType = Retail_RetailItem_UnderPriceType.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_DiscountItem_DiscountByOper = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_DiscountItem_DiscountByOper", this.user.OrganNo);
            if (Retail_DiscountItem_DiscountByOper != null)
            {
                retailSetting.Retail_DiscountItem_DiscountByOper = Retail_DiscountItem_DiscountByOper.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_ForbidDiscount_DiscountByOper = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ForbidDiscount_DiscountByOper", this.user.OrganNo);
            if (Retail_ForbidDiscount_DiscountByOper != null)
            {
                retailSetting.Retail_ForbidDiscount_DiscountByOper = Retail_ForbidDiscount_DiscountByOper.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_handcraft_Discount = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_handcraft_Discount", this.user.OrganNo);
            if (Retail_handcraft_Discount != null)
            {
                retailSetting.Retail_handcraft_Discount = Retail_handcraft_Discount.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_handcraft_SheetDiscount = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_handcraft_SheetDiscount", this.user.OrganNo);
            if (Retail_handcraft_SheetDiscount != null)
            {
                retailSetting.Retail_handcraft_SheetDiscount = Retail_handcraft_SheetDiscount.Value == "1" ? 1 : 0;
            }

            // This normalised 0 or 1 is what DoSaveEntity later compares with the submitted flag
            // to decide whether to rewrite the round flag on payments. A stored value outside
            // "1"/"0" reads as 0 here, so submitting 0 for it leaves payments untouched.
            SysSetting Retail_ReceivableAmt_NotRound = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ReceivableAmt_NotRound", this.user.OrganNo);
            if (Retail_ReceivableAmt_NotRound != null)
            {
                retailSetting.Retail_ReceivableAmt_NotRound = Retail_ReceivableAmt_NotRound.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Row_ReceivableAmt_ValueRound = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Row_ReceivableAmt_ValueRound", this.user.OrganNo);
            if (Retail_Row_ReceivableAmt_ValueRound != null)
            {
                // Rounding modes and other free-form values are copied without normalisation, so
                // the stored text reaches the client as is and is compared as text on save.
                retailSetting.Retail_Row_ReceivableAmt_ValueRound = Retail_Row_ReceivableAmt_ValueRound.Value;
            }

            // This is read as text like the row-level rounding value above. The three rounding
            // keys in this run keep whatever string is stored, with no mapping.
            SysSetting Retail_ReceivableAmt_ValueRound = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ReceivableAmt_ValueRound", this.user.OrganNo);
            if (Retail_ReceivableAmt_ValueRound != null)
            {
                retailSetting.Retail_ReceivableAmt_ValueRound = Retail_ReceivableAmt_ValueRound.Value;
            }

            // This is copied as text too. A missing row leaves the view model's default, which the
            // save side then treats as the old value in its string comparison.
            SysSetting Retail_ReceivableAmt_JiaoRound = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ReceivableAmt_JiaoRound", this.user.OrganNo);
            if (Retail_ReceivableAmt_JiaoRound != null)
            {
                retailSetting.Retail_ReceivableAmt_JiaoRound = Retail_ReceivableAmt_JiaoRound.Value;
            }

            SysSetting Retail_RetailByVipBalance_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailByVipBalance_Flag", this.user.OrganNo);
            if (Retail_RetailByVipBalance_Flag != null)
            {
                retailSetting.Retail_RetailByVipBalance_Flag = Retail_RetailByVipBalance_Flag.Value == "1" ? 1 : 0;
            }

            // This is read as a plain flag. Nothing here relates it to Retail_Retail_IdRandom read
            // further down, so both can come back as 1 at the same time.
            SysSetting Retail_Retail_IdReset = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Retail_IdReset", this.user.OrganNo);
            if (Retail_Retail_IdReset != null)
            {
                retailSetting.Retail_Retail_IdReset = Retail_Retail_IdReset.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Sales_Deduction_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Sales_Deduction_Flag", this.user.OrganNo);
            if (Retail_Sales_Deduction_Flag != null)
            {
                retailSetting.Retail_Sales_Deduction_Flag = Retail_Sales_Deduction_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Retail_IdRandom = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Retail_IdRandom", this.user.OrganNo);
            if (Retail_Retail_IdRandom != null)
            {
                retailSetting.Retail_Retail_IdRandom = Retail_Retail_IdRandom.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_RetailItem_AssistantCheck = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailItem_AssistantCheck", this.user.OrganNo);
            if (Retail_RetailItem_AssistantCheck != null)
            {
                retailSetting.Retail_RetailItem_AssistantCheck = Retail_RetailItem_AssistantCheck.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_ShowBranchItem_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ShowBranchItem_Flag", this.user.OrganNo);
            if (Retail_ShowBranchItem_Flag != null)
            {
                retailSetting.Retail_ShowBranchItem_Flag = Retail_ShowBranchItem_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_PrintEvtatixTakeOut_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PrintEvtatixTakeOut_Flag", this.user.OrganNo);
            if (Retail_PrintEvtatixTakeOut_Flag != null)
            {
                retailSetting.Retail_PrintEvtatixTakeOut_Flag = Retail_PrintEvtatixTakeOut_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_QuerySheet_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_QuerySheet_Flag", this.user.OrganNo);
            if (Retail_QuerySheet_Flag != null)
            {
                retailSetting.Retail_QuerySheet_Flag = Retail_QuerySheet_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_BranchGet_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_BranchGet_Flag", this.user.OrganNo);
            if (Retail_BranchGet_Flag != null)
            {
                retailSetting.Retail_BranchGet_Flag = Retail_BranchGet_Flag.Value == "1" ? 1 : 0;
            }

            // This key uses a Pos_ prefix rather than Retail_. The save side writes the identical
            // literal, and the two must match exactly.
            SysSetting Pos_Deposit_PrintVipName = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Pos_Deposit_PrintVipName", this.user.OrganNo);
            if (Pos_Deposit_PrintVipName != null)
            {
                retailSetting.Pos_Deposit_PrintVipName = Pos_Deposit_PrintVipName.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_ReturnItem_ByRetailId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ReturnItem_ByRetailId", this.user.OrganNo);
            if (Retail_ReturnItem_ByRetailId != null)
            {
                retailSetting.Retail_ReturnItem_ByRetailId = Retail_ReturnItem_ByRetailId.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_BranchDeposit_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_BranchDeposit_Flag", this.user.OrganNo);
            if (Retail_BranchDeposit_Flag != null)
            {
                retailSetting.Retail_BranchDeposit_Flag = Retail_BranchDeposit_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Vip_ReaderSelectFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Vip_ReaderSelectFlag", this.user.OrganNo);
            if (Retail_Vip_ReaderSelectFlag != null)
            {
                // This is a three-state setting. Only the exact texts "2" and "1" keep their
                // value; any other text reads as 0.
                if (Retail_Vip_ReaderSelectFlag.Value == "2")
                {
                    retailSetting.Retail_Vip_ReaderSelectFlag = 2;
                }
                else
                {
                    retailSetting.Retail_Vip_ReaderSelectFlag = Retail_Vip_ReaderSelectFlag.Value == "1" ? 1 : 0;
                }
            }

            // Together with Retail_Vip_ReaderSelectFlag, Retail_Vip_ReaderCardFlag and
            // ShowVipCard, this is one of four keys read as three-state values. DoSaveEntity
            // writes all four through VarToStr instead of the "1"/"0" fold.
            SysSetting Vip_IntegralExchangeReadCard = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_IntegralExchangeReadCard", this.user.OrganNo);
            if (Vip_IntegralExchangeReadCard != null)
            {
                if (Vip_IntegralExchangeReadCard.Value == "2")
                {
                    retailSetting.Vip_IntegralExchangeReadCard = 2;
                }
                else
                {
                    retailSetting.Vip_IntegralExchangeReadCard = Vip_IntegralExchangeReadCard.Value == "1" ? 1 : 0;
                }
            }

            SysSetting Retail_Vip_ReaderCardFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Vip_ReaderCardFlag", this.user.OrganNo);
            if (Retail_Vip_ReaderCardFlag != null)
            {
                if (Retail_Vip_ReaderCardFlag.Value == "2")
                {
                    retailSetting.Retail_Vip_ReaderCardFlag = 2;
                }
                else
                {
                    retailSetting.Retail_Vip_ReaderCardFlag = Retail_Vip_ReaderCardFlag.Value == "1" ? 1 : 0;
                }
            }

            SysSetting Vip_ICBalance_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_ICBalance_Flag", this.user.OrganNo);
            if (Vip_ICBalance_Flag != null)
            {
                retailSetting.Vip_ICBalance_Flag = Vip_ICBalance_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_VipNotPrintGiftTicket = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_VipNotPrintGiftTicket", this.user.OrganNo);
            if (Retail_VipNotPrintGiftTicket != null)
            {
                retailSetting.Retail_VipNotPrintGiftTicket = Retail_VipNotPrintGiftTicket.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_UseOne_VipCls = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_UseOne_VipCls", this.user.OrganNo);
            if (Retail_UseOne_VipCls != null)
            {
                retailSetting.Retail_UseOne_VipCls = Retail_UseOne_VipCls.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Balance_NoDiscount = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Balance_NoDiscount", this.user.OrganNo);
            if (Retail_Balance_NoDiscount != null)
            {
                retailSetting.Retail_Balance_NoDiscount = Retail_Balance_NoDiscount.Value == "1" ? 1 : 0;
            }

            // This key carries no prefix at all. It is read as a three-state value, so a stored
            // "2" gives 2, "1" gives 1, and anything else, such as "3", gives 0.
            SysSetting ShowVipCard = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("ShowVipCard", this.user.OrganNo);
            if (ShowVipCard != null)
            {
                if (ShowVipCard.Value == "2")
                {
                    retailSetting.ShowVipCard = 2;
                }
                else
                {
                    retailSetting.ShowVipCard = ShowVipCard.Value == "1" ? 1 : 0;
                }
            }

            // The storage key is "PosEvtatixFastPay", not the local variable's name. The save side
            // uses the same key, and the two strings must stay identical for a saved value to be
            // read back.
            SysSetting Retail_EVTATIXFastPay = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("PosEvtatixFastPay", this.user.OrganNo);
            if (Retail_EVTATIXFastPay != null)
            {
                retailSetting.PosEvtatixFastPay = Retail_EVTATIXFastPay.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_NotSale_Show = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_NotSale_Show", this.user.OrganNo);
            if (Retail_NotSale_Show != null)
            {
                retailSetting.Retail_NotSale_Show = Retail_NotSale_Show.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Vip_SmallChangeFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Vip_SmallChangeFlag", this.user.OrganNo);
            if (Retail_Vip_SmallChangeFlag != null)
            {
                retailSetting.Retail_Vip_SmallChangeFlag = Retail_Vip_SmallChangeFlag.Value == "1" ? 1 : 0;
            }

            // The amount is kept as text, and no numeric parsing happens here or on save. "5" and
            // "5.00" are therefore different values to the save comparison, and sending one in
            // place of the other writes a new row and a log entry.
            SysSetting Retail_Vip_SmallChangeAmt = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Vip_SmallChangeAmt", this.user.OrganNo);
            if (Retail_Vip_SmallChangeAmt != null)
            {
                retailSetting.Retail_Vip_SmallChangeAmt = Retail_Vip_SmallChangeAmt.Value;
            }

            // The key has no "Retail_" prefix even though the local variable has one. The save
            // side writes "IsUnitDiscountAmtShare" as well.
            SysSetting Retail_IsUnitDiscountAmtShare = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("IsUnitDiscountAmtShare", this.user.OrganNo);
            if (Retail_IsUnitDiscountAmtShare != null)
            {
                retailSetting.IsUnitDiscountAmtShare = Retail_IsUnitDiscountAmtShare.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Return_CookPrint = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Return_CookPrint", this.user.OrganNo);
            if (Retail_Return_CookPrint != null)
            {
                retailSetting.Retail_Return_CookPrint = Retail_Return_CookPrint.Value == "1" ? 1 : 0;
            }

            // The key is "SaleItem_AutoGenerate_JGsheet" without the "Retail_" prefix of the local
            // variable, matching the key written in DoSaveEntity.
            SysSetting Retail_SaleItem_AutoGenerate_JGsheet = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("SaleItem_AutoGenerate_JGsheet", this.user.OrganNo);
            if (Retail_SaleItem_AutoGenerate_JGsheet != null)
            {
                retailSetting.SaleItem_AutoGenerate_JGsheet = Retail_SaleItem_AutoGenerate_JGsheet.Value == "1" ? 1 : 0;
            }

            // The automatic and manual tare flags are read independently, and nothing in this
            // method stops both from being 1.
            SysSetting Retail_Auto_ItemTare = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Auto_ItemTare", this.user.OrganNo);
            if (Retail_Auto_ItemTare != null)
            {
                retailSetting.Retail_Auto_ItemTare = Retail_Auto_ItemTare.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Manual_ItemTare = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Manual_ItemTare", this.user.OrganNo);
            if (Retail_Manual_ItemTare != null)
            {
                retailSetting.Retail_Manual_ItemTare = Retail_Manual_ItemTare.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Sale_SmallUnitBarcodeItem = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Sale_SmallUnitBarcodeItem", this.user.OrganNo);
            if (Retail_Sale_SmallUnitBarcodeItem != null)
            {
                retailSetting.Retail_Sale_SmallUnitBarcodeItem = Retail_Sale_SmallUnitBarcodeItem.Value == "1" ? 1 : 0;
            }

            // This key has an Item_ prefix instead of Retail_. The save side uses the same literal
            // string.
            SysSetting Item_AttendPromotion_WhenExchange = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Item_AttendPromotion_WhenExchange", this.user.OrganNo);
            if (Item_AttendPromotion_WhenExchange != null)
            {
                retailSetting.Item_AttendPromotion_WhenExchange = Item_AttendPromotion_WhenExchange.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_PayAccount_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PayAccount_Flag", this.user.OrganNo);
            if (Retail_PayAccount_Flag != null)
            {
                retailSetting.Retail_PayAccount_Flag = Retail_PayAccount_Flag.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_Pay_MoreWxTicket = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Pay_MoreWxTicket", this.user.OrganNo);
            if (Retail_Pay_MoreWxTicket != null)
            {
                retailSetting.Retail_Pay_MoreWxTicket = Retail_Pay_MoreWxTicket.Value == "1" ? 1 : 0;
            }

            SysSetting Retail_UnionPay_PrintFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_UnionPay_PrintFlag", this.user.OrganNo);
            if (Retail_UnionPay_PrintFlag != null)
            {
                retailSetting.Retail_UnionPay_PrintFlag = Retail_UnionPay_PrintFlag.Value == "1" ? 1 : 0;
            }

            // The three DoubleScreen_ flags read here are stored as ordinary setting rows per
            // organisation. The QR code and logo further down come from a separate file store
            // instead.
            SysSetting DoubleScreen_ShowBalanceAndIntegral = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("DoubleScreen_ShowBalanceAndIntegral", this.user.OrganNo);
            if (DoubleScreen_ShowBalanceAndIntegral != null)
            {
                retailSetting.DoubleScreen_ShowBalanceAndIntegral = DoubleScreen_ShowBalanceAndIntegral.Value == "1" ? 1 : 0;
            }

            SysSetting DoubleScreen_ShowItemPic = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("DoubleScreen_ShowItemPic", this.user.OrganNo);
            if (DoubleScreen_ShowItemPic != null)
            {
                retailSetting.DoubleScreen_ShowItemPic = DoubleScreen_ShowItemPic.Value == "1" ? 1 : 0;
            }

            SysSetting DoubleScreen_Unified = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("DoubleScreen_Unified", this.user.OrganNo);
            if (DoubleScreen_Unified != null)
            {
                retailSetting.DoubleScreen_Unified = DoubleScreen_Unified.Value == "1" ? 1 : 0;
            }

            // This is read as raw text. On save, the submitted value goes through VarToStr before
            // being stored, while the change test compares the raw strings against this snapshot
            // value.
            SysSetting DoubleScreen_Times = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("DoubleScreen_Times", this.user.OrganNo);
            if (DoubleScreen_Times != null)
            {
                retailSetting.DoubleScreen_Times = DoubleScreen_Times.Value;
            }

            // Double-screen files are told apart by FileType: "0" is read as the QR code, "1" as
            // the logo, and DoubleScreenList reads "2" as the ads. DoSaveEntity creates records
            // with the same codes, so both sides must change together.
            DoubleScreenFile ds_QRCode = EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>.Proxy.LoadDoubleScreenByFileType("0");
            // LoadDoubleScreenByFileType takes no organisation argument, unlike the setting
            // lookups above. Only the FileName of the returned record is copied into the model;
            // the record itself is not kept.
            if (ds_QRCode != null)
            {
                retailSetting.DoubleScreen_QRCode = ds_QRCode.FileName;
            }
            // When no logo record exists, DoubleScreen_Logo keeps its default. DoSaveEntity then
            // treats that default as the old name when it decides whether a submitted logo name is
            // new.
            DoubleScreenFile ds_Logo = EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>.Proxy.LoadDoubleScreenByFileType("1");
            if (ds_Logo != null)
            {
                retailSetting.DoubleScreen_Logo = ds_Logo.FileName;
            }

            SysSetting Retail_OpenYs = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_OpenYs", this.user.OrganNo);
            if (Retail_OpenYs != null)
            {
                retailSetting.Retail_OpenYs = Retail_OpenYs.Value == "1" ? 1 : 0;
            }
            // The brand number and the customer key are copied as stored text. Like every other
            // field, they go back to the client in the model, and on save they are compared and
            // logged as plain text.
            SysSetting Retail_YS_BrandNo = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_YS_BrandNo", this.user.OrganNo);
            if (Retail_YS_BrandNo != null)
            {
                retailSetting.Retail_YS_BrandNo = Retail_YS_BrandNo.Value;
            }
            SysSetting Retail_YS_CustKey = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_YS_CustKey", this.user.OrganNo);
            if (Retail_YS_CustKey != null)
            {
                retailSetting.Retail_YS_CustKey = Retail_YS_CustKey.Value;
            }

            // This reads with user.OrganNo, the same field as this.user.OrganNo used everywhere
            // else, so it stays within the same organisation.
            SysSetting YsPrint = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_YS_Print", user.OrganNo);
            if (YsPrint != null)
            {
                retailSetting.Retail_YS_Print = YsPrint.Value == "1" ? 1 : 0;
            }

            // The six shiftsSettle_print keys that follow are plain two-state flags. They are read
            // with the "1"-only mapping and saved with the matching "1"/"0" fold.
            SysSetting shiftsSettle_print_PosSummary = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("shiftsSettle_print_PosSummary", this.user.OrganNo);
            if (shiftsSettle_print_PosSummary != null)
            {
                retailSetting.shiftsSettle_print_PosSummary = shiftsSettle_print_PosSummary.Value == "1" ? 1 : 0;
            }
            SysSetting shiftsSettle_print_VipRecharge = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("shiftsSettle_print_VipRecharge", this.user.OrganNo);
            if (shiftsSettle_print_VipRecharge != null)
            {
                retailSetting.shiftsSettle_print_VipRecharge = shiftsSettle_print_VipRecharge.Value == "1" ? 1 : 0;
            }
            SysSetting shiftsSettle_print_Nonbusiness = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("shiftsSettle_print_Nonbusiness", this.user.OrganNo);
            if (shiftsSettle_print_Nonbusiness != null)
            {
                retailSetting.shiftsSettle_print_Nonbusiness = shiftsSettle_print_Nonbusiness.Value == "1" ? 1 : 0;
            }
            SysSetting shiftsSettle_print_Operatelog = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("shiftsSettle_print_Operatelog", this.user.OrganNo);
            if (shiftsSettle_print_Operatelog != null)
            {
                retailSetting.shiftsSettle_print_Operatelog = shiftsSettle_print_Operatelog.Value == "1" ? 1 : 0;
            }
            SysSetting shiftsSettle_print_itemclsSale = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("shiftsSettle_print_itemclsSale", this.user.OrganNo);
            if (shiftsSettle_print_itemclsSale != null)
            {
                retailSetting.shiftsSettle_print_itemclsSale = shiftsSettle_print_itemclsSale.Value == "1" ? 1 : 0;
            }
            SysSetting shiftsSettle_print_WaimaiSale = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("shiftsSettle_print_WaimaiSale", this.user.OrganNo);
            if (shiftsSettle_print_WaimaiSale != null)
            {
                retailSetting.shiftsSettle_print_WaimaiSale = shiftsSettle_print_WaimaiSale.Value == "1" ? 1 : 0;
            }

            // The model holds the stored value for every key that had a row and the view model's
            // defaults for the rest. GetLoadData sends it to the client, and DoSaveEntity keeps it
            // unchanged as its pre-write snapshot.
            return retailSetting;
        }
        /// <summary>
        /// 验证零售设置
        /// </summary>
        /// <returns></returns>
        protected ObjResult OnValidate(ViewRetailSetting entity)
        {
            // The entity is never read here. The result is built and returned with Status 1 in
            // every case, so the early return in DoSaveEntity is not taken with this body.
            ObjResult or = new ObjResult();
            or.Status = 0;

            // Only this last assignment reaches the caller, because the 0 set just above is
            // overwritten before the return.
            or.Status = 1;
            return or;
        }
        /// <summary>
        /// 保存零售设置
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult DoSaveEntity(ViewRetailSetting entity)
        {
            // The method returns early only when validation reports a Status other than 1.
            // Otherwise Status is set to 1 below before any setting is written.
            ObjResult or = OnValidate(entity);
            if (or.Status != 1)
            {
                // OnValidate hands back its own ObjResult, so this early return would pass any
                // Status or Msg it set straight to the client without writing a single setting.
                return or;
            }
            or.Status = 0;
            // This module name is passed to every InsertLog call in this method.
            string mdname = "零售设置";
            // Status is set to 0 and then to 1 with nothing in between. Nothing later in the
            // method lowers it, so a caller sees 1 unless an exception escapes.
            or.Status = 1;
            // This snapshot of the stored values is taken before any write below. Every later
            // comparison and every "old value" handed to the log comes from it, so it has to stay
            // ahead of the first SaveSet.
            ViewRetailSetting oldEntity = GetBaseSysSetting();
            //保存零售设置
            SysSetting setModel = new SysSetting();
            // One SysSetting instance is reused for every key below. Each block overwrites Id,
            // Name and Value before its SaveSet, so any new block must set all three first, or it
            // would carry over the previous key's fields into the save and the log.
            setModel.Id = "Retail_PayAmt_DefaultValue";
            // Name travels with setModel into SaveSet and InsertLog. It takes no part in any
            // change test, so editing a label alone never causes a write.
            setModel.Name = "付款时，付款金额显示为零";
            // The submitted integer is folded to text before the comparison, so the raw-text test
            // below compares "1" or "0" against whatever the row holds.
            setModel.Value = entity.Retail_PayAmt_DefaultValue == 1 ? "1" : "0";
            // The first eleven settings detect a change by re-reading the raw stored string and
            // comparing it with the new "1"/"0" text. The later ones compare the normalised values
            // in oldEntity and entity. The two styles disagree when the stored text is neither "1"
            // nor "0": a stored "" with a new "0" is written here, but would count as unchanged in
            // the later style.
            var s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PayAmt_DefaultValue", this.user.OrganNo);
            // A worked case: if the row holds "1" and the client submits 1, the strings match and
            // neither SaveSet nor InsertLog runs. If the client submits 0, then "1" != "0", so the
            // row is saved and one log entry records "1" as the old value.
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                // The log receives the previous value from the snapshot, normalised to "1" or "0",
                // while the new value travels in setModel.
                Share.InsertLog(setModel, oldEntity.Retail_PayAmt_DefaultValue == 1 ? "1" : "0", mdname);
            }

            // Each following block repeats the pattern of the first: build setModel, re-read the
            // row by key into s, and save and log only when the stored text differs.
            setModel.Id = "Retail_EVTATIXChangeAmt_Flag";
            setModel.Name = "享钱支付可以修改金额";
            setModel.Value = entity.Retail_EVTATIXChangeAmt_Flag == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_EVTATIXChangeAmt_Flag", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_EVTATIXChangeAmt_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Item_MnemonicCode_Flag";
            setModel.Name = "前台启用助记码检索商品";
            setModel.Value = entity.Retail_Item_MnemonicCode_Flag == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Item_MnemonicCode_Flag", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Item_MnemonicCode_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_ShowAssistantForm_Flag";
            setModel.Name = "销售商品时自动弹出营业员录入窗";
            setModel.Value = entity.Retail_ShowAssistantForm_Flag == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ShowAssistantForm_Flag", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_ShowAssistantForm_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_ShowVipInfo_Flag";
            setModel.Name = "每笔交易完成后自动弹出会员刷卡界面";
            setModel.Value = entity.Retail_ShowVipInfo_Flag == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ShowVipInfo_Flag", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_ShowVipInfo_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Default_VipPayFlag";
            setModel.Name = "前台消费刷有储值功能的会员卡时，默认会员卡付款";
            setModel.Value = entity.Retail_Default_VipPayFlag == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Default_VipPayFlag", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Default_VipPayFlag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_RetailByVipCostRemind";
            setModel.Name = "前台销售会员储值卡余额不足时，提醒充值";
            setModel.Value = entity.Retail_RetailByVipCostRemind == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailByVipCostRemind", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_RetailByVipCostRemind == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_OpenBox_NeedPwd";
            setModel.Name = "开启钱箱必须输入密码";
            setModel.Value = entity.Retail_OpenBox_NeedPwd == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_OpenBox_NeedPwd", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_OpenBox_NeedPwd == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Print_RetailCancel";
            setModel.Name = "前台整单取消时打印小票";
            setModel.Value = entity.Print_RetailCancel == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Print_RetailCancel", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Print_RetailCancel == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_PosVipOpenOrDesposit";
            setModel.Name = "收银时开卡、充值的会员，自动带入收银区";
            setModel.Value = entity.Retail_PosVipOpenOrDesposit == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PosVipOpenOrDesposit", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_PosVipOpenOrDesposit == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_POSQueryDateRange_Type";
            setModel.Name = "前台日结班结可以查看数据的时间范围";
            // This value is stored as sent, without normalisation. Whatever text the client
            // submits, empty included, is compared against the stored text and written if it
            // differs.
            setModel.Value = entity.Retail_POSQueryDateRange_Type;
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_POSQueryDateRange_Type", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                // The old value logged here is the snapshot's raw text rather than a "1"/"0" fold,
                // so the log shows exactly what was stored before the change.
                Share.InsertLog(setModel, oldEntity.Retail_POSQueryDateRange_Type, mdname);
            }

            setModel.Id = "Retail_RetailItem_UnderPurchasePrice";
            setModel.Name = "前台允许低于进价销售";
            setModel.Value = entity.Retail_RetailItem_UnderPurchasePrice == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailItem_UnderPurchasePrice", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_RetailItem_UnderPurchasePrice == 1 ? "1" : "0", mdname);
            }

            // This flag is saved with the same "1"/"0" fold and raw-text test as its neighbours.
            // Any stored value other than "1" or "0" is therefore replaced on the next save,
            // whatever the user chose.
            setModel.Id = "Retail_RetailItem_UnderPriceType";
            setModel.Name = "前台低于进价或成本价销售控制";
            setModel.Value = entity.Retail_RetailItem_UnderPriceType == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_RetailItem_UnderPriceType", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_RetailItem_UnderPriceType == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_DiscountItem_DiscountByOper";
            setModel.Name = "特价商品参与单品、整笔折扣";
            setModel.Value = entity.Retail_DiscountItem_DiscountByOper == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_DiscountItem_DiscountByOper", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_DiscountItem_DiscountByOper == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_ForbidDiscount_DiscountByOper";
            setModel.Name = "不允许折扣的商品，可单品、整笔折扣";
            setModel.Value = entity.Retail_ForbidDiscount_DiscountByOper == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_ForbidDiscount_DiscountByOper", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_ForbidDiscount_DiscountByOper == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_handcraft_Discount";
            setModel.Name = "单品折扣规则";
            setModel.Value = entity.Retail_handcraft_Discount == 1 ? "1" : "0";
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_handcraft_Discount", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_handcraft_Discount == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_handcraft_SheetDiscount";
            setModel.Name = "整单折扣规则";
            setModel.Value = entity.Retail_handcraft_SheetDiscount == 1 ? "1" : "0";
            // This is the last block that re-reads the row and compares raw text. From the next
            // key on, every change is judged against the oldEntity snapshot alone, without another
            // LoadByKey.
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_handcraft_SheetDiscount", this.user.OrganNo);
            if (s.Value != setModel.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_handcraft_SheetDiscount == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_ReceivableAmt_NotRound";
            setModel.Name = "使用银行卡、储值卡、享钱支付时不处理零头";
            setModel.Value = entity.Retail_ReceivableAmt_NotRound == 1 ? "1" : "0";
            // Unlike its neighbours, this block also rewrites the round flag on payments. It runs
            // only when the normalised flag in the snapshot differs from the submitted one, so
            // submitting the same value never touches payments.
            if (oldEntity.Retail_ReceivableAmt_NotRound != entity.Retail_ReceivableAmt_NotRound)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                // The payment round flag stores the opposite sense of this setting. Turning "not
                // round" on ("1") writes round flag "0" to payments, and turning it off ("0")
                // writes "1".
                string roundFlag = setModel.Value == "1" ? "0" : "1";
                // This runs after SaveSet and before the log entry. If it throws, the setting row
                // is already written but no log entry is made for it.
                EntityBiz<PaymentBiz, Payment>.Proxy.UpdateRoundFlag(roundFlag);
                // The log entry is written only after both the setting row and the payment round
                // flags have been updated, so a logged change implies that both steps completed.
                Share.InsertLog(setModel, oldEntity.Retail_ReceivableAmt_NotRound == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_ReceivableAmt_ValueRound";
            setModel.Name = "小票结算总金额零头处理方式";
            setModel.Value = entity.Retail_ReceivableAmt_ValueRound;
            // String settings are compared with ordinary string inequality, which is case- and
            // character-exact. A value that differs only in letter case or spacing counts as a
            // change and is saved and logged.
            if (oldEntity.Retail_ReceivableAmt_ValueRound != entity.Retail_ReceivableAmt_ValueRound)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_ReceivableAmt_ValueRound, mdname);
            }

            setModel.Id = "Retail_ReceivableAmt_JiaoRound";
            setModel.Name = "小票结算总金额零头";
            setModel.Value = entity.Retail_ReceivableAmt_JiaoRound;
            // This uses the same text comparison as the rounding mode above. A null snapshot value
            // against an empty submitted string counts as a change, because null != "" in C#, so
            // the row is written and logged.
            if (oldEntity.Retail_ReceivableAmt_JiaoRound != entity.Retail_ReceivableAmt_JiaoRound)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_ReceivableAmt_JiaoRound, mdname);
            }

            setModel.Id = "Retail_Row_ReceivableAmt_ValueRound";
            setModel.Name = "单行零头处理方式";
            setModel.Value = entity.Retail_Row_ReceivableAmt_ValueRound;
            // This key is saved after the two total-level rounding keys even though it was read
            // before them. Each decision reads only its own snapshot field, so reordering these
            // blocks does not change which ones are written.
            if (oldEntity.Retail_Row_ReceivableAmt_ValueRound != entity.Retail_Row_ReceivableAmt_ValueRound)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Row_ReceivableAmt_ValueRound, mdname);
            }

            setModel.Id = "Retail_RetailByVipBalance_Flag";
            setModel.Name = "储值余额为0时，允许刷卡消费";
            setModel.Value = entity.Retail_RetailByVipBalance_Flag == 1 ? "1" : "0";
            // From here on, a change is decided against the snapshot alone, without re-reading the
            // row. A key with no stored row is treated as holding the view model's default, and it
            // is written only if the submitted value differs from that default.
            if (oldEntity.Retail_RetailByVipBalance_Flag != entity.Retail_RetailByVipBalance_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_RetailByVipBalance_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Retail_IdReset";
            setModel.Name = "前台小票号按天归零重计";
            setModel.Value = entity.Retail_Retail_IdReset == 1 ? "1" : "0";
            // A worked case: if no Retail_Retail_IdReset row exists and the view model's default
            // is 0, submitting 0 writes nothing and no row is created. Only submitting 1 reaches
            // SaveSet, and the log then records "0" as the old value.
            if (oldEntity.Retail_Retail_IdReset != entity.Retail_Retail_IdReset)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Retail_IdReset == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Sales_Deduction_Flag";
            setModel.Name = "促销参与提成";
            setModel.Value = entity.Retail_Sales_Deduction_Flag == 1 ? "1" : "0";
            if (oldEntity.Retail_Sales_Deduction_Flag != entity.Retail_Sales_Deduction_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Sales_Deduction_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Retail_IdRandom";
            setModel.Name = "前台小票号随机生成";
            setModel.Value = entity.Retail_Retail_IdRandom == 1 ? "1" : "0";
            if (oldEntity.Retail_Retail_IdRandom != entity.Retail_Retail_IdRandom)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Retail_IdRandom == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_RetailItem_AssistantCheck";
            setModel.Name = "前台销售录入必须输入营业员";
            setModel.Value = entity.Retail_RetailItem_AssistantCheck == 1 ? "1" : "0";
            if (oldEntity.Retail_RetailItem_AssistantCheck != entity.Retail_RetailItem_AssistantCheck)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_RetailItem_AssistantCheck == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_ShowBranchItem_Flag";
            setModel.Name = "没有门店价的商品，前台可以显示";
            setModel.Value = entity.Retail_ShowBranchItem_Flag == 1 ? "1" : "0";
            if (oldEntity.Retail_ShowBranchItem_Flag != entity.Retail_ShowBranchItem_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_ShowBranchItem_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_PrintEvtatixTakeOut_Flag";
            setModel.Name = "外卖小票和门店小票分开模版打印";
            setModel.Value = entity.Retail_PrintEvtatixTakeOut_Flag == 1 ? "1" : "0";
            if (oldEntity.Retail_PrintEvtatixTakeOut_Flag != entity.Retail_PrintEvtatixTakeOut_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_PrintEvtatixTakeOut_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_QuerySheet_Flag";
            setModel.Name = "前台重打印时，只能查看最新5张单的金额";
            setModel.Value = entity.Retail_QuerySheet_Flag == 1 ? "1" : "0";
            if (oldEntity.Retail_QuerySheet_Flag != entity.Retail_QuerySheet_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_QuerySheet_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_BranchGet_Flag";
            setModel.Name = "只允许寄存门店领取商品";
            setModel.Value = entity.Retail_BranchGet_Flag == 1 ? "1" : "0";
            if (oldEntity.Retail_BranchGet_Flag != entity.Retail_BranchGet_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_BranchGet_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Pos_Deposit_PrintVipName";
            setModel.Name = "寄存领取小票打印会员姓名";
            setModel.Value = entity.Pos_Deposit_PrintVipName == 1 ? "1" : "0";
            if (oldEntity.Pos_Deposit_PrintVipName != entity.Pos_Deposit_PrintVipName)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Pos_Deposit_PrintVipName == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_ReturnItem_ByRetailId";
            setModel.Name = "前台必须按小票退换货";
            setModel.Value = entity.Retail_ReturnItem_ByRetailId == 1 ? "1" : "0";
            if (oldEntity.Retail_ReturnItem_ByRetailId != entity.Retail_ReturnItem_ByRetailId)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_ReturnItem_ByRetailId == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_BranchDeposit_Flag";
            setModel.Name = "只允许直营店跨店领取商品";
            setModel.Value = entity.Retail_BranchDeposit_Flag == 1 ? "1" : "0";
            if (oldEntity.Retail_BranchDeposit_Flag != entity.Retail_BranchDeposit_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_BranchDeposit_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Vip_ReaderSelectFlag";
            setModel.Name = "前台会员识别模式";
            // Three-state settings (0, 1, 2) are written with VarToStr of the integer, so 2
            // round-trips as "2", which GetBaseSysSetting maps back to 2. The "== 1 ? "1" : "0""
            // form used for plain flags would fold 2 into "0".
            setModel.Value = BaseUtil.VarToStr(entity.Retail_Vip_ReaderSelectFlag);
            // A worked case: with a stored "2", the snapshot holds 2. Submitting 2 skips the
            // block, while submitting 1 saves VarToStr(1) and logs VarToStr of the snapshot's 2 as
            // the old value.
            if (oldEntity.Retail_Vip_ReaderSelectFlag != entity.Retail_Vip_ReaderSelectFlag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, BaseUtil.VarToStr(oldEntity.Retail_Vip_ReaderSelectFlag), mdname);
            }

            setModel.Id = "Vip_IntegralExchangeReadCard";
            setModel.Name = "积分兑换会员识别模式";
            // This follows the same VarToStr path as the reader-select flag above, so the
            // three-state value 2 is written as its own text instead of being folded.
            setModel.Value = BaseUtil.VarToStr(entity.Vip_IntegralExchangeReadCard);
            if (oldEntity.Vip_IntegralExchangeReadCard != entity.Vip_IntegralExchangeReadCard)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, BaseUtil.VarToStr(oldEntity.Vip_IntegralExchangeReadCard), mdname);
            }

            setModel.Id = "Retail_Vip_ReaderCardFlag";
            setModel.Name = "会员卡付款时只能刷卡或扫描卡";
            setModel.Value = BaseUtil.VarToStr(entity.Retail_Vip_ReaderCardFlag);
            if (oldEntity.Retail_Vip_ReaderCardFlag != entity.Retail_Vip_ReaderCardFlag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, BaseUtil.VarToStr(oldEntity.Retail_Vip_ReaderCardFlag), mdname);
            }

            setModel.Id = "Vip_ICBalance_Flag";
            setModel.Name = "IC卡会员余额以数据库余额为准";
            setModel.Value = entity.Vip_ICBalance_Flag == 1 ? "1" : "0";
            if (oldEntity.Vip_ICBalance_Flag != entity.Vip_ICBalance_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Vip_ICBalance_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_VipNotPrintGiftTicket";
            setModel.Name = "会员不打印赠券";
            setModel.Value = entity.Retail_VipNotPrintGiftTicket == 1 ? "1" : "0";
            if (oldEntity.Retail_VipNotPrintGiftTicket != entity.Retail_VipNotPrintGiftTicket)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_VipNotPrintGiftTicket == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_UseOne_VipCls";
            setModel.Name = "一张单只能使用一种类别的会员卡（如：折扣类和储值类不能同时使用）";
            setModel.Value = entity.Retail_UseOne_VipCls == 1 ? "1" : "0";
            if (oldEntity.Retail_UseOne_VipCls != entity.Retail_UseOne_VipCls)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_UseOne_VipCls == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Balance_NoDiscount";
            setModel.Name = "会员卡余额不足时，不享受会员折扣（会员卡支付可以享受积分）";
            setModel.Value = entity.Retail_Balance_NoDiscount == 1 ? "1" : "0";
            if (oldEntity.Retail_Balance_NoDiscount != entity.Retail_Balance_NoDiscount)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Balance_NoDiscount == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "ShowVipCard";
            setModel.Name = "会员卡号打印规则";
            // ShowVipCard is written with VarToStr like the other three-state keys, so a submitted
            // 2 is stored as 2's text and read back as 2.
            setModel.Value = BaseUtil.VarToStr(entity.ShowVipCard);
            if (oldEntity.ShowVipCard != entity.ShowVipCard)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, BaseUtil.VarToStr(entity.ShowVipCard), mdname);
            }

            setModel.Id = "PosEvtatixFastPay";
            setModel.Name = "开启享钱快速付款";
            setModel.Value = entity.PosEvtatixFastPay == 1 ? "1" : "0";
            if (oldEntity.PosEvtatixFastPay != entity.PosEvtatixFastPay)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.PosEvtatixFastPay == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_NotSale_Show";
            setModel.Name = "不销售的商品在POS业务单据中要显示";
            setModel.Value = entity.Retail_NotSale_Show == 1 ? "1" : "0";
            if (oldEntity.Retail_NotSale_Show != entity.Retail_NotSale_Show)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_NotSale_Show == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Vip_SmallChangeFlag";
            setModel.Name = "启用电子零钱";
            // The flag is saved independently of the amount below. Turning it off leaves the
            // stored amount unchanged unless a different amount is also submitted.
            setModel.Value = entity.Retail_Vip_SmallChangeFlag == 1 ? "1" : "0";
            if (oldEntity.Retail_Vip_SmallChangeFlag != entity.Retail_Vip_SmallChangeFlag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Vip_SmallChangeFlag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Vip_SmallChangeAmt";
            setModel.Name = "找零小于多少元时可以存入电子零钱";
            setModel.Value = entity.Retail_Vip_SmallChangeAmt;
            // The submitted text is stored exactly as sent, with no parsing or range check in this
            // method. The change test is exact string inequality against the snapshot text.
            if (oldEntity.Retail_Vip_SmallChangeAmt != entity.Retail_Vip_SmallChangeAmt)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Vip_SmallChangeAmt, mdname);
            }

            setModel.Id = "IsUnitDiscountAmtShare";
            setModel.Name = "整单折让金额分摊到商品";
            setModel.Value = entity.IsUnitDiscountAmtShare == 1 ? "1" : "0";
            if (oldEntity.IsUnitDiscountAmtShare != entity.IsUnitDiscountAmtShare)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.IsUnitDiscountAmtShare == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Return_CookPrint";
            setModel.Name = "退货打印厨打";
            setModel.Value = entity.Retail_Return_CookPrint == 1 ? "1" : "0";
            if (oldEntity.Retail_Return_CookPrint != entity.Retail_Return_CookPrint)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Return_CookPrint == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "SaleItem_AutoGenerate_JGsheet";
            setModel.Name = "前台销售成品自动生成加工单";
            setModel.Value = entity.SaleItem_AutoGenerate_JGsheet == 1 ? "1" : "0";
            if (oldEntity.SaleItem_AutoGenerate_JGsheet != entity.SaleItem_AutoGenerate_JGsheet)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.SaleItem_AutoGenerate_JGsheet == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Auto_ItemTare";
            setModel.Name = "商品设置皮重后自动去皮";
            setModel.Value = entity.Retail_Auto_ItemTare == 1 ? "1" : "0";
            if (oldEntity.Retail_Auto_ItemTare != entity.Retail_Auto_ItemTare)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Auto_ItemTare == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Manual_ItemTare";
            setModel.Name = "称重商品启用手动去皮";
            setModel.Value = entity.Retail_Manual_ItemTare == 1 ? "1" : "0";
            if (oldEntity.Retail_Manual_ItemTare != entity.Retail_Manual_ItemTare)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Manual_ItemTare == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Sale_SmallUnitBarcodeItem";
            setModel.Name = "一品多包装销售自动选择最小包装";
            setModel.Value = entity.Retail_Sale_SmallUnitBarcodeItem == 1 ? "1" : "0";
            if (oldEntity.Retail_Sale_SmallUnitBarcodeItem != entity.Retail_Sale_SmallUnitBarcodeItem)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Sale_SmallUnitBarcodeItem == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Item_AttendPromotion_WhenExchange";
            setModel.Name = "前台换货时，商品参与促销";
            setModel.Value = entity.Item_AttendPromotion_WhenExchange == 1 ? "1" : "0";
            if (oldEntity.Item_AttendPromotion_WhenExchange != entity.Item_AttendPromotion_WhenExchange)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Item_AttendPromotion_WhenExchange == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_PayAccount_Flag";
            setModel.Name = "收银员按上次交款时段交款";
            setModel.Value = entity.Retail_PayAccount_Flag == 1 ? "1" : "0";
            if (oldEntity.Retail_PayAccount_Flag != entity.Retail_PayAccount_Flag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_PayAccount_Flag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_Pay_MoreWxTicket";
            setModel.Name = "前台零售单支持多次核销微信现金券";
            setModel.Value = entity.Retail_Pay_MoreWxTicket == 1 ? "1" : "0";
            if (oldEntity.Retail_Pay_MoreWxTicket != entity.Retail_Pay_MoreWxTicket)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_Pay_MoreWxTicket == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "Retail_UnionPay_PrintFlag";
            setModel.Name = "银联支付打印签购单";
            setModel.Value = entity.Retail_UnionPay_PrintFlag == 1 ? "1" : "0";
            if (oldEntity.Retail_UnionPay_PrintFlag != entity.Retail_UnionPay_PrintFlag)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_UnionPay_PrintFlag == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "DoubleScreen_Unified";
            setModel.Name = "总部统一管理双屏播放及广告列表";
            // Plain flags are always written as "1" or "0", whatever integer the client sends. Any
            // value other than 1 is stored as "0", even though the change test compares the raw
            // integers.
            setModel.Value = entity.DoubleScreen_Unified == 1 ? "1" : "0";
            if (oldEntity.DoubleScreen_Unified != entity.DoubleScreen_Unified)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.DoubleScreen_Unified == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "DoubleScreen_ShowItemPic";
            setModel.Name = "销售商品时，显示商品图片";
            setModel.Value = entity.DoubleScreen_ShowItemPic == 1 ? "1" : "0";
            if (oldEntity.DoubleScreen_ShowItemPic != entity.DoubleScreen_ShowItemPic)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.DoubleScreen_ShowItemPic == 1 ? "1" : "0", mdname);
            }

            // The three double-screen flags are saved in the reverse order of their reads in
            // GetBaseSysSetting. Each decision uses only its own field, so the order has no effect
            // on which rows change.
            setModel.Id = "DoubleScreen_ShowBalanceAndIntegral";
            setModel.Name = "会员显示余额和积分";
            setModel.Value = entity.DoubleScreen_ShowBalanceAndIntegral == 1 ? "1" : "0";
            if (oldEntity.DoubleScreen_ShowBalanceAndIntegral != entity.DoubleScreen_ShowBalanceAndIntegral)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.DoubleScreen_ShowBalanceAndIntegral == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "DoubleScreen_Times";
            setModel.Name = "播放图片停留时间";
            setModel.Value = BaseUtil.VarToStr(entity.DoubleScreen_Times);
            // The comparison is made on the raw strings, so "5" and "05" count as different and
            // the row is rewritten.
            if (oldEntity.DoubleScreen_Times != entity.DoubleScreen_Times)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, BaseUtil.VarToStr(entity.DoubleScreen_Times), mdname);
            }

            setModel.Id = "Retail_OpenYs";
            setModel.Name = "开启有数中台";
            setModel.Value = entity.Retail_OpenYs == 1 ? "1" : "0";
            if (oldEntity.Retail_OpenYs != entity.Retail_OpenYs)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_OpenYs == 1 ? "1" : "0", mdname);
            }
            // The brand number and customer key are both stored and logged as the submitted text.
            // An unchanged value writes nothing, and that includes null on both sides, since null
            // == null in C#.
            setModel.Id = "Retail_YS_BrandNo";
            setModel.Name = "有数品牌编码";
            setModel.Value = entity.Retail_YS_BrandNo;
            if (oldEntity.Retail_YS_BrandNo != entity.Retail_YS_BrandNo)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_YS_BrandNo, mdname);
            }
            setModel.Id = "Retail_YS_CustKey";
            setModel.Name = "有数商户秘钥";
            setModel.Value = entity.Retail_YS_CustKey;
            if (oldEntity.Retail_YS_CustKey != entity.Retail_YS_CustKey)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_YS_CustKey, mdname);
            }

            setModel.Id = "Retail_YS_Print";
            setModel.Name = "有数外卖打印";
            setModel.Value = entity.Retail_YS_Print == 1 ? "1" : "0";
            if (oldEntity.Retail_YS_Print != entity.Retail_YS_Print)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.Retail_YS_Print == 1 ? "1" : "0", mdname);
            }

            // The six shift-settlement print flags all use the snapshot comparison and the "1"/"0"
            // fold, so none of them creates a row when the submitted value equals the model's
            // default.
            setModel.Id = "shiftsSettle_print_PosSummary";
            setModel.Name = "前台交班打印时打印POS销售";
            setModel.Value = entity.shiftsSettle_print_PosSummary == 1 ? "1" : "0";
            if (oldEntity.shiftsSettle_print_PosSummary != entity.shiftsSettle_print_PosSummary)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.shiftsSettle_print_PosSummary == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "shiftsSettle_print_VipRecharge";
            setModel.Name = "前台交班打印时打印会员充值";
            setModel.Value = entity.shiftsSettle_print_VipRecharge == 1 ? "1" : "0";
            if (oldEntity.shiftsSettle_print_VipRecharge != entity.shiftsSettle_print_VipRecharge)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.shiftsSettle_print_VipRecharge == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "shiftsSettle_print_Nonbusiness";
            setModel.Name = "前台交班打印时打印非营业收支";
            setModel.Value = entity.shiftsSettle_print_Nonbusiness == 1 ? "1" : "0";
            if (oldEntity.shiftsSettle_print_Nonbusiness != entity.shiftsSettle_print_Nonbusiness)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.shiftsSettle_print_Nonbusiness == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "shiftsSettle_print_Operatelog";
            setModel.Name = "前台交班打印时打印收银日志";
            setModel.Value = entity.shiftsSettle_print_Operatelog == 1 ? "1" : "0";
            if (oldEntity.shiftsSettle_print_Operatelog != entity.shiftsSettle_print_Operatelog)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.shiftsSettle_print_Operatelog == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "shiftsSettle_print_itemclsSale";
            setModel.Name = "前台交班打印时打印类别销售";
            setModel.Value = entity.shiftsSettle_print_itemclsSale == 1 ? "1" : "0";
            if (oldEntity.shiftsSettle_print_itemclsSale != entity.shiftsSettle_print_itemclsSale)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.shiftsSettle_print_itemclsSale == 1 ? "1" : "0", mdname);
            }

            setModel.Id = "shiftsSettle_print_WaimaiSale";
            setModel.Name = "前台交班打印时打印外卖数据";
            setModel.Value = entity.shiftsSettle_print_WaimaiSale == 1 ? "1" : "0";
            if (oldEntity.shiftsSettle_print_WaimaiSale != entity.shiftsSettle_print_WaimaiSale)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(setModel);
                Share.InsertLog(setModel, oldEntity.shiftsSettle_print_WaimaiSale == 1 ? "1" : "0", mdname);
            }

            // Both strings start empty, and only a non-empty value left by a file save produces a
            // message.
            string errQrCode = "", errLogo = "";
            // The QR code is saved only when a non-empty name is submitted and it differs from the
            // stored FileName. Submitting an empty name leaves the existing record as it is, so
            // this path can replace the QR code but never clear it.
            if (!BaseUtil.IsEmpty(entity.DoubleScreen_QRCode) && oldEntity.DoubleScreen_QRCode != entity.DoubleScreen_QRCode)
            {
                // The current QR record is re-read by type because the snapshot holds only its
                // file name, not the record needed for saving.
                DoubleScreenFile ds_QRCode = EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>.Proxy.LoadDoubleScreenByFileType("0");
                if (ds_QRCode == null)
                {
                    // When there is no QR record yet, a new one is created, stamped with the
                    // session user and the current time. It gets FileType "0" so that
                    // LoadDoubleScreenByFileType("0") finds it on the next load.
                    ds_QRCode = new DoubleScreenFile()
                    {
                        IsNewEntity = true,
                        OperDate = DateTime.Now,
                        OperId = Sess.User.ID,
                        FileType = "0"
                    };
                }
                // SaveFileName carries the submitted name into SaveDoubleScreenFile, while the
                // load path reads FileName. The next GetBaseSysSetting shows the new name only if
                // the save sets FileName on the stored record.
                ds_QRCode.SaveFileName = entity.DoubleScreen_QRCode;
                // Failures come back through errQrCode rather than as an exception. The settings
                // saved above stay saved whatever happens here.
                EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>.Proxy.SaveDoubleScreenFile(ds_QRCode, ref errQrCode);
                // This log call runs whether or not SaveDoubleScreenFile filled errQrCode, and its
                // value argument is the submitted file name.
                Share.InsertLog(setModel, BaseUtil.VarToStr(entity.DoubleScreen_QRCode), mdname);
            }

            // The same rule applies as for the QR code: only a non-empty name that differs from
            // the stored logo name is saved, and an empty name never clears the logo.
            if (!BaseUtil.IsEmpty(entity.DoubleScreen_Logo) && oldEntity.DoubleScreen_Logo != entity.DoubleScreen_Logo)
            {
                // The logo record is looked up by FileType "1" at save time, the same code
                // GetBaseSysSetting uses, so a record created here is the one the next load finds.
                DoubleScreenFile ds_Logo = EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>.Proxy.LoadDoubleScreenByFileType("1");
                if (ds_Logo == null)
                {
                    // When there is no logo record yet, a new one is created with FileType "1" so
                    // that the load path finds it by that type.
                    ds_Logo = new DoubleScreenFile()
                    {
                        IsNewEntity = true,
                        OperDate = DateTime.Now,
                        OperId = Sess.User.ID,
                        FileType = "1"
                    };
                }
                else
                {
                    // A logo record that already exists is flagged as not new before saving, so it
                    // is passed on as the existing row.
                    ds_Logo.IsNewEntity = false;
                }
                ds_Logo.SaveFileName = entity.DoubleScreen_Logo;
                // errLogo is kept separate from errQrCode, so a QR-code failure does not stop the
                // logo save from being attempted.
                EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>.Proxy.SaveDoubleScreenFile(ds_Logo, ref errLogo);
                Share.InsertLog(setModel, BaseUtil.VarToStr(entity.DoubleScreen_Logo), mdname);
            }

            // File errors do not change Status, which stays 1; they appear only in Msg. When both
            // file saves fail, the logo message is set last and replaces the QR-code message.
            if (!BaseUtil.IsEmpty(errQrCode))
            {
                or.Msg = "保存二维码失败:" + errQrCode;
            }
            if (!BaseUtil.IsEmpty(errLogo))
            {
                or.Msg = "保存Logo失败:" + errLogo;
            }
            // This returns the submitted entity as received, not a fresh read of the stored
            // settings.
            or.Data = entity;
            // Data is the request body itself. Any field the client left out comes back with its
            // default value, not the stored setting.
            return or;
        }

        /// <summary>
        ///  双屏管理广告图片
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object GetDoubleScreenList()
        {
            // Here the list is wrapped under a "rows" property, whereas GetLoadData returns the
            // same list bare as ds_ads.
            return new { rows = DoubleScreenList() };
        }

        /// <summary>
        /// This lists the ads for the customer display (FileType "2") that were stored under the
        /// current session user. GetLoadData and GetDoubleScreenList both call it, so the two
        /// endpoints return the same list.
        /// </summary>
        private List<DoubleScreenFile> DoubleScreenList()
        {
            // EntityParams carries only a SQL filter here, with no ordering or paging set, so the
            // list comes back in whatever order ListByParams produces.
            var oq = new EntityParams();
            // The type code is a literal in the filter text, while the user ID is added through
            // SqlUtil.AndQSame rather than joined into the string here.
            var sql = " FileType = '2' ";
            // The query adds a condition on a.OperId with the session user's ID, so each user
            // lists only the ads stored under their own ID.
            SqlUtil.AndQSame(ref sql, "a.OperId", Sess.User.ID);
            oq.SqlFilter = sql;
            // Whatever ListByParams returns is passed straight to both callers, without copying or
            // further filtering.
            return EntityBiz<DoubleScreenFileBiz, DoubleScreenFile>.Proxy.ListByParams(oq);
        }
    }
}
