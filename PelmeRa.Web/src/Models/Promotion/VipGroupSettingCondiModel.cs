/*
 * Moves one member group's filter conditions between stored rows and the flat string fields of a
 * form. SetBaseVipGroupEntry copies BaseVipGroupEntry values into the numbered fields and joins
 * each condition's BaseVipGroupSetting keys. Validate checks the posted fields and returns the
 * first error message. GetBaseVipGroupEntry turns the fields back into entry and setting rows for
 * a sheet id. Each method picks fields by comparing condition names as strings, so a condition's
 * branches in all three methods must agree on which field feeds which Value slot. ShowConditions
 * drives them all: loading fills it, and the other two do nothing when it is null or empty.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Promotion;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace PelmeRa.Web.Models.Promotion
{
    /// <summary>
    /// Form model for one member group's filter conditions. The numbered fields of each condition
    /// map to BaseVipGroupEntry.Value1 to Value5. For two-slot ranges, 1 and 2 are the start and
    /// end. For most three-slot ones, 3 holds a preset code or "custom", and 1 and 2 are used only
    /// with "custom". For five-slot ones, 1 and 2 are the numeric range, 3 is the period, and 4 and
    /// 5 are the custom dates. Only conditions named in ShowConditions are saved or validated.
    /// </summary>
    public class VipGroupSettingCondiModel
    {
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex1;
        /// <summary>
        /// 即将升级会员等级
        /// </summary>
        public string ToBeUpgradeVipLevel1;
        /// <summary>
        /// Names fields are filled on load only for display. Saving reads the matching id field and
        /// never these.
        /// </summary>
        public string ToBeUpgradeVipLevel1Names;
        /// <summary>
        /// 年龄范围
        /// </summary>
        public string Age1;
        /// <summary>
        /// Custom upper age. It is saved to Value2 only when Age3 is "custom", and then Validate
        /// requires it to be an integer that is not below Age1.
        /// </summary>
        public string Age2;
        /// <summary>
        /// Holds a preset code or "custom". Age1 and Age2 matter only with "custom".
        /// </summary>
        public string Age3;
        /// <summary>
        /// 生日范围
        /// </summary>
        public string Birthday1;
        /// <summary>
        /// End of the birthday range, copied to Value2 as posted. Validate requires this and
        /// Birthday1 to be non-empty whenever BirthdayRange is shown, but it never parses either
        /// one.
        /// </summary>
        public string Birthday2;
        /// <summary>
        /// Stored in Value3 unchanged, with no default when empty. Neither saving nor Validate
        /// compares it with "custom".
        /// </summary>
        public string Birthday3;
        /// <summary>
        /// 入会日期范围
        /// </summary>
        public string BeginDate1;
        /// <summary>
        /// End join date. When BeginDate3 is "custom", Validate parses it with DateTime.TryParse
        /// and refuses an end that is earlier than BeginDate1.
        /// </summary>
        public string BeginDate2;
        /// <summary>
        /// Preset code or "custom". An empty value is saved as "1w", and only "custom" carries
        /// BeginDate1 and BeginDate2 into the row.
        /// </summary>
        public string BeginDate3;
        /// <summary>
        /// 会员等级
        /// </summary>
        public string VipCls1;
        /// <summary>
        /// Set on load from VipClsBiz.Proxy.GetVipClsNames for the ids held in VipCls1.
        /// </summary>
        public string VipCls1Names;
        /// <summary>
        /// 入会门店
        /// </summary>
        public string BranchName1;
        /// <summary>
        /// Set on load from BranchBiz.Proxy.GetBranchNames for the ids held in BranchName1.
        /// </summary>
        public string BranchName1Names;
        /// <summary>
        /// 发放礼券范围
        /// </summary>
        public string SendGiftCertificate1;
        /// <summary>
        /// Upper bound of the certificate count. Validate requires both bounds to be integers, with
        /// the start not above this end.
        /// </summary>
        public string SendGiftCertificate2;
        /// <summary>
        /// 响应活动次数范围
        /// </summary>
        public string ResponseActivity1;
        /// <summary>
        /// Upper bound of the response count. It is checked the same way as SendGiftCertificate2:
        /// both bounds required, both integers, start not above end.
        /// </summary>
        public string ResponseActivity2;
        /// <summary>
        /// 参与活动
        /// </summary>
        public string ParticipatedActivities1;
        /// <summary>
        /// Name of the first gift-ticket activity whose Id equals the stored Value1. It is set on
        /// load only when such an activity is found.
        /// </summary>
        public string ParticipatedActivities1Names;
        /// <summary>
        /// 消费次数范围
        /// </summary>
        public string Consumptiontimes1;
        /// <summary>
        /// Upper bound of the consumption count. It is always saved to Value2 and validated as an
        /// integer no smaller than Consumptiontimes1.
        /// </summary>
        public string Consumptiontimes2;
        /// <summary>
        /// The period for this range. An empty value is saved as "1m".
        /// </summary>
        public string Consumptiontimes3;
        /// <summary>
        /// Custom period dates, checked as dates by Validate and saved only when Consumptiontimes3
        /// is "custom".
        /// </summary>
        public string Consumptiontimes4;
        /// <summary>
        /// Custom end date, written to Value5 only under a "custom" period. Validate refuses it
        /// when it parses to a moment earlier than Consumptiontimes4.
        /// </summary>
        public string Consumptiontimes5;
        /// <summary>
        /// 消费总金额范围
        /// </summary>
        public string TotalConsumptionAmount1;
        /// <summary>
        /// Upper total amount. Validate accepts decimals here through double.TryParse and compares
        /// the bounds after converting them with BaseUtil.VarToFloat.
        /// </summary>
        public string TotalConsumptionAmount2;
        /// <summary>
        /// Period code for Value3. An empty value is saved as "1m", and "custom" is the only value
        /// that brings the two dates along.
        /// </summary>
        public string TotalConsumptionAmount3;
        /// <summary>
        /// Custom start date, written to Value4 only under a "custom" period.
        /// </summary>
        public string TotalConsumptionAmount4;
        /// <summary>
        /// Custom end date for Value5. Under "custom", Validate requires both dates to parse and
        /// this one not to come before TotalConsumptionAmount4.
        /// </summary>
        public string TotalConsumptionAmount5;
        /// <summary>
        /// 平均消费金额范围
        /// </summary>
        public string AverageConsumptionAmount1;
        /// <summary>
        /// Upper average amount, validated as a decimal no smaller than AverageConsumptionAmount1.
        /// </summary>
        public string AverageConsumptionAmount2;
        /// <summary>
        /// Period code written to Value3. Validate checks the dates only when this is exactly
        /// "custom", with no trimming.
        /// </summary>
        public string AverageConsumptionAmount3;
        /// <summary>
        /// Custom start date, saved to Value4 only under "custom".
        /// </summary>
        public string AverageConsumptionAmount4;
        /// <summary>
        /// Custom end date, saved to Value5 only under "custom" and refused by Validate when it
        /// comes before the start date.
        /// </summary>
        public string AverageConsumptionAmount5;
        /// <summary>
        /// 累计储值金额范围
        /// </summary>
        public string AccumulatedAmountOfCreditCard1;
        /// <summary>
        /// Upper stored-value amount. It must parse as a double and must not be below
        /// AccumulatedAmountOfCreditCard1.
        /// </summary>
        public string AccumulatedAmountOfCreditCard2;
        /// <summary>
        /// Period code for Value3. The dates in slots 4 and 5 are saved and checked only for
        /// "custom".
        /// </summary>
        public string AccumulatedAmountOfCreditCard3;
        /// <summary>
        /// Custom start date, which must parse with DateTime.TryParse when the period is "custom".
        /// </summary>
        public string AccumulatedAmountOfCreditCard4;
        /// <summary>
        /// Custom end date, which must not precede AccumulatedAmountOfCreditCard4 when the period
        /// is "custom".
        /// </summary>
        public string AccumulatedAmountOfCreditCard5;
        /// <summary>
        /// 累计兑换积分范围
        /// </summary>
        public string CumulativeExchangeIntegral1;
        /// <summary>
        /// Upper bound of exchanged points. It is parsed with int.TryParse, so "10.5" is refused
        /// even though it is numeric.
        /// </summary>
        public string CumulativeExchangeIntegral2;
        /// <summary>
        /// Period code for Value3. Like the other five-slot ranges, only "custom" keeps the dates.
        /// </summary>
        public string CumulativeExchangeIntegral3;
        /// <summary>
        /// Custom start date for Value4.
        /// </summary>
        public string CumulativeExchangeIntegral4;
        /// <summary>
        /// Custom end date for Value5, checked against CumulativeExchangeIntegral4 under "custom".
        /// </summary>
        public string CumulativeExchangeIntegral5;

        /// <summary>
        /// 充值金额范围
        /// </summary>
        public string AmountOfCharge1;
        /// <summary>
        /// Upper charge amount. It accepts decimals and must not be below AmountOfCharge1.
        /// </summary>
        public string AmountOfCharge2;
        /// <summary>
        /// Period code, saved as "1m" when empty.
        /// </summary>
        public string AmountOfCharge3;
        /// <summary>
        /// Custom start date, kept only for a "custom" period.
        /// </summary>
        public string AmountOfCharge4;
        /// <summary>
        /// Custom end date, kept only for a "custom" period and refused by Validate when earlier
        /// than AmountOfCharge4.
        /// </summary>
        public string AmountOfCharge5;
        /// <summary>
        /// 充值次数范围
        /// </summary>
        public string RechargeTimes1;
        /// <summary>
        /// Upper recharge count, which must be an integer no smaller than RechargeTimes1.
        /// </summary>
        public string RechargeTimes2;
        /// <summary>
        /// Period code, saved as "1m" when empty.
        /// </summary>
        public string RechargeTimes3;
        /// <summary>
        /// Custom start date, kept only for a "custom" period.
        /// </summary>
        public string RechargeTimes4;
        /// <summary>
        /// Custom end date, kept only for a "custom" period.
        /// </summary>
        public string RechargeTimes5;

        /// <summary>
        /// 会员余额范围
        /// </summary>
        public string Balance1;
        /// <summary>
        /// Upper balance. This is the only range whose order check compares the doubles produced by
        /// TryParse rather than a BaseUtil conversion.
        /// </summary>
        public string Balance2;
        /// <summary>
        /// 可用积分范围
        /// </summary>
        public string AvailableIntegral1;
        /// <summary>
        /// Upper available points, which must be an integer no smaller than AvailableIntegral1.
        /// </summary>
        public string AvailableIntegral2;
        /// <summary>
        /// 累计积分范围
        /// </summary>
        public string CumulativeIntegral1;
        /// <summary>
        /// Upper cumulative points, which must be an integer no smaller than CumulativeIntegral1.
        /// </summary>
        public string CumulativeIntegral2;
        /// <summary>
        /// 宝宝月龄范围
        /// </summary>
        public string BabyMonthAge1;
        /// <summary>
        /// Custom upper month age, saved only when the period is "custom". Validate has no
        /// BabyMonthAge branch, so any text is saved as posted.
        /// </summary>
        public string BabyMonthAge2;
        /// <summary>
        /// Preset code or "custom", saved as "0-6" when empty.
        /// </summary>
        public string BabyMonthAge3;

        /// <summary>
        /// 达到日期范围(消费指定次数)
        /// </summary>
        public string CustomerFullNTimes1;
        /// <summary>
        /// 未消费月数
        /// </summary>
        public string NMonthsWithoutCustomers1;
        /// <summary>
        /// 发卡月龄
        /// </summary>
        public string LssuingNMonthsCustomers1;
        /// <summary>
        /// 会员未消费时长
        /// </summary>
        public string DaysRangeOfUnconsumed1;
        /// <summary>
        /// Upper day count. Both bounds are required integers, and the start may equal this value
        /// but not exceed it.
        /// </summary>
        public string DaysRangeOfUnconsumed2;
        /// <summary>
        /// 会员生日范围
        /// </summary>
        public string VipBirthday1;
        /// <summary>
        /// Custom end of the member birthday range. When VipBirthday3 is "custom", Validate
        /// requires it and compares the two bounds after BaseUtil.VarToDate.
        /// </summary>
        public string VipBirthday2;
        /// <summary>
        /// Period code, saved as "1d" when empty. Validate trims it before testing for "custom".
        /// </summary>
        public string VipBirthday3;
        /// <summary>
        /// 宝宝生日范围
        /// </summary>
        public string BabyBirthday1;
        /// <summary>
        /// End of the baby birthday range, saved whatever the period holds. No Validate branch
        /// reads the baby birthday fields.
        /// </summary>
        public string BabyBirthday2;
        /// <summary>
        /// Period code for the baby birthday range.
        /// </summary>
        public string BabyBirthday3;
        /// <summary>
        /// 未消费日期范围
        /// </summary>
        public string NonConsumerDate1;
        /// <summary>
        /// Custom end of the non-consumption date range. It is saved only under "custom", and it is
        /// required there by Validate.
        /// </summary>
        public string NonConsumerDate2;
        /// <summary>
        /// Period code, saved as "2w" when empty and trimmed by Validate before testing for
        /// "custom".
        /// </summary>
        public string NonConsumerDate3;
        /// <summary>
        /// 消费日期范围
        /// </summary>
        public string ConsumerDate1;
        /// <summary>
        /// Custom end of the consumption date range, handled exactly like NonConsumerDate2.
        /// </summary>
        public string ConsumerDate2;
        /// <summary>
        /// Period code, saved as "2w" when empty.
        /// </summary>
        public string ConsumerDate3;
        /// <summary>
        /// Period code for the consumed-item condition, saved as "2w" when empty.
        /// </summary>
        public string ConsumedItem3;
        /// <summary>
        /// Saved to Value1 as posted, whatever the period holds.
        /// </summary>
        public string ConsumedItem1;
        /// <summary>
        /// Saved to Value2 as posted, whatever the period holds.
        /// </summary>
        public string ConsumedItem2;
        /// <summary>
        /// The selected keys joined with ';', one setting row per key on save.
        /// </summary>
        public string ConsumedSelectItem;
        /// <summary>
        /// Period code for the consumed-class condition, saved as "2w" when empty.
        /// </summary>
        public string ConsumedItemCls3;
        /// <summary>
        /// Saved to Value1 unchanged.
        /// </summary>
        public string ConsumedItemCls1;
        /// <summary>
        /// Saved to Value2 unchanged.
        /// </summary>
        public string ConsumedItemCls2;
        /// <summary>
        /// Class keys joined with ';'. Each piece becomes a setting row with SettingType 1 under
        /// ConsumedItemCls.
        /// </summary>
        public string ConsumedSelectItemCls;
        /// <summary>
        /// Period code for the consumed-brand condition, saved as "2w" when empty.
        /// </summary>
        public string ConsumedItemBrand3;
        /// <summary>
        /// Saved to Value1 unchanged.
        /// </summary>
        public string ConsumedItemBrand1;
        /// <summary>
        /// Saved to Value2 unchanged.
        /// </summary>
        public string ConsumedItemBrand2;
        /// <summary>
        /// Brand keys joined with ';'. Each piece becomes a setting row with SettingType 2 under
        /// ConsumedItemBrand.
        /// </summary>
        public string ConsumedSelectItemBrd;
        /// <summary>
        /// Period code for the unconsumed-item condition, saved as "2w" when empty.
        /// </summary>
        public string UnConsumedItem3;
        /// <summary>
        /// Saved to Value1 unchanged.
        /// </summary>
        public string UnConsumedItem1;
        /// <summary>
        /// Saved to Value2 unchanged.
        /// </summary>
        public string UnConsumedItem2;
        /// <summary>
        /// Item keys joined with ';'. They are saved with SettingType 0 under UnConsumedItem, which
        /// keeps them apart from ConsumedItem rows.
        /// </summary>
        public string UnConsumedSelectItem;
        /// <summary>
        /// Period code for the unconsumed-class condition, saved as "2w" when empty.
        /// </summary>
        public string UnConsumedItemCls3;
        public string UnConsumedItemCls1;
        public string UnConsumedItemCls2;
        /// <summary>
        /// Class keys joined with ';', saved with SettingType 1 under UnConsumedItemCls.
        /// </summary>
        public string UnConsumedSelectItemCls;
        /// <summary>
        /// Period code for the unconsumed-brand condition, saved as "2w" when empty.
        /// </summary>
        public string UnConsumedItemBrand3;
        public string UnConsumedItemBrand1;
        public string UnConsumedItemBrand2;
        /// <summary>
        /// Brand keys joined with ';', saved with SettingType 2 under UnConsumedItemBrand.
        /// </summary>
        public string UnConsumedSelectItemBrd;


        /// <summary>
        /// 展示的条件项
        /// </summary>
        public List<string> ShowConditions;



        /// <summary>
        /// 将基础表数据结构化为可修改的业务表
        /// </summary>
        /// <param name="list">条件列表</param>
        /// <param name="settingList">条件具体信息列表</param>
        public void SetBaseVipGroupEntry(List<BaseVipGroupEntry> list, List<BaseVipGroupSetting> settingList)
        {
            // Loads saved rows into the form fields. ShowConditions keeps every loaded condition
            // in list order, including names no branch below handles. GetBaseVipGroupEntry later
            // walks this same list to decide which rows to write back.
            ShowConditions = list.Select(a => a.Condition).ToList();
            // Both arguments must be non-null, because list.Select above and settingList.Where
            // below throw ArgumentNullException on a null source.
            foreach (var entry in list)
            {
                // Fields of conditions that are absent from the list are never cleared, so loading
                // into a model that already holds values keeps those values.
                var itemCondition = entry.Condition;
                // This stays empty when no setting row matches, so the selection field becomes
                // empty and saving adds no detail rows for that condition.
                var settingValues = string.Empty;
                // The filter runs over the whole of settingList once for this test and again for
                // the join, so the work per entry grows with the number of setting rows.
                if (settingList.Where(s => s.Condition == itemCondition).Any())
                {
                    // This is the ';'-joined DetailKey list for the current condition, and only
                    // the item, class and brand branches use it. For example, keys "A" and "B"
                    // become "A;B" here and are split back on ';' when saving. A key that itself
                    // contains ';' would therefore come back as two keys.
                    settingValues = string.Join(";", settingList
                        .Where(s => s.Condition == itemCondition)
                        .Select(s => s.DetailKey).ToArray());
                }

                // If the list holds the same condition twice, the later entry overwrites the
                // fields set by the earlier one.
                if (itemCondition == "Sex")
                {
                    // Only the first slot is read for Sex. Value2 to Value5 of this row are
                    // ignored.
                    Sex1 = entry.Value1;
                }
                else if (itemCondition == "ToBeUpgradeVipLevel")
                {
                    ToBeUpgradeVipLevel1 = entry.Value1;
                    // One proxy lookup per ToBeUpgradeVipLevel row turns the stored ids into
                    // display names.
                    ToBeUpgradeVipLevel1Names = VipClsBiz.Proxy.GetVipClsNames(entry.Value1);
                }
                else if (itemCondition == "AgeRange")
                {
                    // The three slots load as stored even for a preset. Rows written by
                    // GetBaseVipGroupEntry hold bounds only under "custom", so Age1 and Age2
                    // receive whatever the row carries in those slots.
                    Age1 = entry.Value1;
                    Age2 = entry.Value2;
                    Age3 = entry.Value3;
                }
                else if (itemCondition == "BirthdayRange")
                {
                    // Saving writes these three fields back to the same slots with no defaults, so
                    // this condition returns unchanged on the next save.
                    Birthday1 = entry.Value1;
                    Birthday2 = entry.Value2;
                    Birthday3 = entry.Value3;
                }
                else if (itemCondition == "BabyMonthAge")
                {
                    // The period goes into BabyMonthAge3, and saving applies "0-6" if it comes
                    // back empty.
                    BabyMonthAge1 = entry.Value1;
                    BabyMonthAge2 = entry.Value2;
                    BabyMonthAge3 = entry.Value3;
                }
                else if (itemCondition == "BabyBirthday")
                {
                    // All three slots load. Saving keeps both bounds even when the period is not
                    // "custom".
                    BabyBirthday1 = entry.Value1;
                    BabyBirthday2 = entry.Value2;
                    BabyBirthday3 = entry.Value3;
                }
                else if (itemCondition == "VipBirthday")
                {
                    // Bounds load only as they were stored. Under a preset period the stored row
                    // has no bounds written by this model.
                    VipBirthday1 = entry.Value1;
                    VipBirthday2 = entry.Value2;
                    VipBirthday3 = entry.Value3;
                }
                else if (itemCondition == "NonConsumerDate")
                {
                    // Same three-slot load as ConsumerDate. Saving applies "2w" to an empty
                    // period.
                    NonConsumerDate1 = entry.Value1;
                    NonConsumerDate2 = entry.Value2;
                    NonConsumerDate3 = entry.Value3;
                }
                else if (itemCondition == "ConsumerDate")
                {
                    ConsumerDate1 = entry.Value1;
                    ConsumerDate2 = entry.Value2;
                    ConsumerDate3 = entry.Value3;
                }
                else if (itemCondition == "BeginDateRange")
                {
                    // The join-date period lands in BeginDate3, and saving falls back to "1w".
                    BeginDate1 = entry.Value1;
                    BeginDate2 = entry.Value2;
                    BeginDate3 = entry.Value3;
                }
                else if (itemCondition == "VipCls")
                {
                    VipCls1 = entry.Value1;
                    // The names come from VipClsBiz.Proxy, the same lookup used for
                    // ToBeUpgradeVipLevel.
                    VipCls1Names = VipClsBiz.Proxy.GetVipClsNames(entry.Value1);
                }
                else if (itemCondition == "BranchName"){
                    BranchName1 = entry.Value1;
                    // Store names are resolved through BranchBiz.Proxy from the ids in Value1.
                    BranchName1Names = BranchBiz.Proxy.GetBranchNames(entry.Value1);
                }
                else if (itemCondition == "SendGiftCertificateRange")
                {
                    // The two-slot ranges load Value1 and Value2 only, matching the two slots that
                    // saving writes.
                    SendGiftCertificate1 = entry.Value1;
                    SendGiftCertificate2 = entry.Value2;
                }
                else if (itemCondition == "ResponseActivityRange")
                {
                    ResponseActivity1 = entry.Value1;
                    ResponseActivity2 = entry.Value2;
                }
                else if (itemCondition == "ParticipatedActivities")
                {
                    // Only the first matching activity is used. If none matches the stored Id,
                    // both fields are left untouched and the form shows no activity.
                    List<GiftTicketActivityM> aList = GiftTicketActivityMBiz.Proxy.ListByParams(new EntityParams()
                    {
                        SqlFilter = " a.Id=" + SqlUtil.GetSQLValue(entry.Value1),
                    });
                    // An empty result leaves ParticipatedActivities1 at its previous value, which
                    // for a new model is its default.
                    if (aList.Count > 0)
                    {
                        // The id comes from the fetched row rather than from entry.Value1. On save
                        // it passes through BaseUtil.DecodeKeyAsStr before it returns to Value1.
                        var idValue = aList[0].Id;
                        var l = aList[0].Name;
                        ParticipatedActivities1 = idValue;
                        ParticipatedActivities1Names = l;
                    }
                }
                else if (itemCondition == "ConsumptiontimesRange")
                {
                    // All five slots load as stored. Value4 and Value5 were written only when the
                    // period was "custom" at save time.
                    Consumptiontimes1 = entry.Value1;
                    Consumptiontimes2 = entry.Value2;
                    Consumptiontimes3 = entry.Value3;
                    Consumptiontimes4 = entry.Value4;
                    Consumptiontimes5 = entry.Value5;
                }
                else if (itemCondition == "TotalConsumptionAmountRange")
                {
                    // Same five-slot mapping as ConsumptiontimesRange: range, period, then custom
                    // dates.
                    TotalConsumptionAmount1 = entry.Value1;
                    TotalConsumptionAmount2 = entry.Value2;
                    TotalConsumptionAmount3 = entry.Value3;
                    TotalConsumptionAmount4 = entry.Value4;
                    TotalConsumptionAmount5 = entry.Value5;
                }
                else if (itemCondition == "AverageConsumptionAmountRange")
                {
                    // Same five-slot mapping. Saving defaults this period to "2w".
                    AverageConsumptionAmount1 = entry.Value1;
                    AverageConsumptionAmount2 = entry.Value2;
                    AverageConsumptionAmount3 = entry.Value3;
                    AverageConsumptionAmount4 = entry.Value4;
                    AverageConsumptionAmount5 = entry.Value5;
                }
                else if (itemCondition == "AccumulatedAmountOfCreditCardRange")
                {
                    // Same five-slot mapping as the other amount ranges.
                    AccumulatedAmountOfCreditCard1 = entry.Value1;
                    AccumulatedAmountOfCreditCard2 = entry.Value2;
                    AccumulatedAmountOfCreditCard3 = entry.Value3;
                    AccumulatedAmountOfCreditCard4 = entry.Value4;
                    AccumulatedAmountOfCreditCard5 = entry.Value5;
                }
                else if (itemCondition == "CumulativeExchangeIntegralRange")
                {
                    // Same five-slot mapping. The points bounds are integers in Validate.
                    CumulativeExchangeIntegral1 = entry.Value1;
                    CumulativeExchangeIntegral2 = entry.Value2;
                    CumulativeExchangeIntegral3 = entry.Value3;
                    CumulativeExchangeIntegral4 = entry.Value4;
                    CumulativeExchangeIntegral5 = entry.Value5;
                }
                else if (itemCondition == "AmountOfChargeRange")
                {
                    // Same five-slot mapping, with "1m" as the saved default period.
                    AmountOfCharge1 = entry.Value1;
                    AmountOfCharge2 = entry.Value2;
                    AmountOfCharge3 = entry.Value3;
                    AmountOfCharge4 = entry.Value4;
                    AmountOfCharge5 = entry.Value5;
                }
                else if (itemCondition == "RechargeTimesRange")
                {
                    // Same five-slot mapping, with "1m" as the saved default period.
                    RechargeTimes1 = entry.Value1;
                    RechargeTimes2 = entry.Value2;
                    RechargeTimes3 = entry.Value3;
                    RechargeTimes4 = entry.Value4;
                    RechargeTimes5 = entry.Value5;
                }
                else if (itemCondition == "BalanceRange")
                {
                    // Balance has only its two bounds, and no period slot is read or written.
                    Balance1 = entry.Value1;
                    Balance2 = entry.Value2;
                }
                else if (itemCondition == "AvailableIntegralRange")
                {
                    AvailableIntegral1 = entry.Value1;
                    AvailableIntegral2 = entry.Value2;
                }
                else if (itemCondition == "CumulativeIntegralRange")
                {
                    CumulativeIntegral1 = entry.Value1;
                    CumulativeIntegral2 = entry.Value2;
                }
                else if (itemCondition == "NonConsumerCustomers")
                {
                }
                else if (itemCondition == "CustomerFullNTimes")
                {
                    // The count conditions use only the first slot. Their Validate branches allow
                    // it to be empty.
                    CustomerFullNTimes1 = entry.Value1;
                }
                else if (itemCondition == "NMonthsWithoutCustomers")
                {
                    NMonthsWithoutCustomers1 = entry.Value1;
                }
                else if (itemCondition == "LssuingNMonthsCustomers")
                {
                    LssuingNMonthsCustomers1 = entry.Value1;
                }
                else if (itemCondition == "DaysRangeOfUnconsumed")
                {
                    // Two-slot day range. Validate requires both values and their order.
                    DaysRangeOfUnconsumed1 = entry.Value1;
                    DaysRangeOfUnconsumed2 = entry.Value2;
                }
                else if (itemCondition == "ConsumedItem")
                {
                    // The item, class and brand branches pair the three Value slots with the
                    // joined keys from settingValues.
                    ConsumedItem1 = entry.Value1;
                    ConsumedItem2 = entry.Value2;
                    ConsumedItem3 = entry.Value3;
                    // This is empty when the condition has no setting rows, so
                    // GetBaseVipGroupEntry then writes the entry but no detail rows.
                    ConsumedSelectItem = settingValues;
                }
                else if (itemCondition == "ConsumedItemCls")
                {
                    ConsumedItemCls1 = entry.Value1;
                    ConsumedItemCls2 = entry.Value2;
                    ConsumedItemCls3 = entry.Value3;
                    // Class keys are gathered by Condition alone, whatever their SettingType.
                    ConsumedSelectItemCls = settingValues;
                }
                else if (itemCondition == "ConsumedItemBrand")
                {
                    ConsumedItemBrand1 = entry.Value1;
                    ConsumedItemBrand2 = entry.Value2;
                    ConsumedItemBrand3 = entry.Value3;
                    // Brand keys load the same way, by matching Condition only.
                    ConsumedSelectItemBrd = settingValues;
                }
                else if (itemCondition == "UnConsumedItem")
                {
                    UnConsumedItem1 = entry.Value1;
                    UnConsumedItem2 = entry.Value2;
                    UnConsumedItem3 = entry.Value3;
                    // The UnConsumed variants read only setting rows whose Condition names them,
                    // so their keys never mix with the Consumed ones.
                    UnConsumedSelectItem = settingValues;
                }
                else if (itemCondition == "UnConsumedItemCls")
                {
                    UnConsumedItemCls1 = entry.Value1;
                    UnConsumedItemCls2 = entry.Value2;
                    UnConsumedItemCls3 = entry.Value3;
                    UnConsumedSelectItemCls = settingValues;
                }
                else if (itemCondition == "UnConsumedItemBrand")
                {
                    UnConsumedItemBrand1 = entry.Value1;
                    UnConsumedItemBrand2 = entry.Value2;
                    UnConsumedItemBrand3 = entry.Value3;
                    // This is the last handled name. Any other condition stays in ShowConditions
                    // without filling a field.
                    UnConsumedSelectItemBrd = settingValues;
                }
            }
        }

        /// <summary>
        /// Builds condition rows, plus item, class and brand detail rows, for the given sheet from
        /// the form fields. It writes one row per name in ShowConditions, in that order. Rows are
        /// appended to what the lists already hold, so calling this twice with the same lists adds
        /// every row twice. A null list is replaced with a new one, and the caller gets it back
        /// through ref.
        /// </summary>
        public void GetBaseVipGroupEntry(string SheetId, ref List<BaseVipGroupEntry> listEntry, ref List<BaseVipGroupSetting> settingList)
        {
            if (listEntry == null)
            {
                listEntry = new List<BaseVipGroupEntry>();
            }
            if (settingList == null)
            {
                settingList = new List<BaseVipGroupSetting>();
            }

            // With no shown conditions nothing is added, and the lists come back as they were, or
            // newly created and empty.
            if (ShowConditions != null && ShowConditions.Count > 0)
            {
                // Rows are produced in ShowConditions order, and a name listed twice produces two
                // entries built from the same fields.
                foreach (var itemCondition in ShowConditions)
                {
                    // A fresh entry is made per condition, so every slot that the branch does not
                    // assign keeps the entry's default value.
                    BaseVipGroupEntry entry = new BaseVipGroupEntry();
                    // The setting rows below copy the same SheetId, so the entries and details
                    // from one call share it.
                    entry.SheetId = SheetId;
                    if (itemCondition == "Sex")
                    {
                        // Sex is saved as posted, with no default and no Validate branch.
                        entry.Value1 = Sex1;
                    }
                    else if (itemCondition == "ToBeUpgradeVipLevel")
                    {
                        // The id string goes through DelBracket before saving. The companion Names
                        // field is never read here.
                        entry.Value1 = ToBeUpgradeVipLevel1.DelBracket();
                    }
                    else if (itemCondition == "AgeRange")
                    {
                        // The default is "20-30" when no choice is posted. Value1 and Value2 are
                        // written only for "custom", so bounds typed earlier are dropped when a
                        // preset is chosen.
                        entry.Value3 = string.IsNullOrEmpty(Age3) ? "20-30" : Age3;
                        // Age3 is tested here rather than entry.Value3. Both agree, because
                        // "custom" is never replaced by the default.
                        if (Age3 == "custom")
                        {
                            entry.Value1 = Age1;
                            entry.Value2 = Age2;
                        }
                    }
                    else if (itemCondition == "BirthdayRange")
                    {
                        // All three slots are copied as posted, with no default period and no
                        // "custom" test.
                        entry.Value1 = Birthday1;
                        entry.Value2 = Birthday2;
                        entry.Value3 = Birthday3;
                    }
                    else if (itemCondition == "BabyMonthAge")
                    {
                        // Same pattern as AgeRange with default "0-6": the bounds are saved only
                        // for "custom".
                        entry.Value3 = string.IsNullOrEmpty(BabyMonthAge3) ? "0-6" : BabyMonthAge3;
                        // For example, an empty BabyMonthAge3 becomes "0-6", which is not
                        // "custom", so BabyMonthAge1 and BabyMonthAge2 stay out of the row.
                        if (entry.Value3 == "custom")
                        {
                            entry.Value1 = BabyMonthAge1;
                            entry.Value2 = BabyMonthAge2;
                        }
                    }
                    else if (itemCondition == "BeginDateRange")
                    {
                        // Same pattern with default "1w": the join-date bounds are saved only for
                        // "custom".
                        entry.Value3 = string.IsNullOrEmpty(BeginDate3) ? "1w" : BeginDate3;
                        // For example, "custom" with both dates filled saves all three slots,
                        // while "1w" saves only Value3.
                        if (entry.Value3 == "custom")
                        {
                            entry.Value1 = BeginDate1;
                            entry.Value2 = BeginDate2;
                        }
                    }
                    else if (itemCondition == "VipCls")
                    {
                        // VipCls1 is cleaned by DelBracket before it becomes Value1, just as the
                        // upgrade-level ids are.
                        entry.Value1 = (VipCls1.DelBracket());
                    }
                    else if (itemCondition == "BranchName")
                    {
                        // The store ids get the same DelBracket treatment before saving.
                        entry.Value1 = BranchName1.DelBracket();
                    }
                    else if (itemCondition == "SendGiftCertificateRange")
                    {
                        // Two-slot ranges get no default here. Their completeness and order are
                        // checked only in Validate.
                        entry.Value1 = SendGiftCertificate1;
                        entry.Value2 = SendGiftCertificate2;
                    }
                    else if (itemCondition == "ResponseActivityRange")
                    {
                        entry.Value1 = ResponseActivity1;
                        entry.Value2 = ResponseActivity2;
                    }
                    else if (itemCondition == "ParticipatedActivities")
                    {
                        // The posted activity value goes through BaseUtil.DecodeKeyAsStr before it
                        // is stored.
                        entry.Value1 = BaseUtil.DecodeKeyAsStr(ParticipatedActivities1);
                    }
                    else if (itemCondition == "ConsumptiontimesRange")
                    {
                        entry.Value1 = Consumptiontimes1;
                        entry.Value2 = Consumptiontimes2;
                        entry.Value3 = Consumptiontimes3;
                        // For the five-slot conditions, Value1 and Value2 hold the numeric range
                        // and are always saved. Value3 is the period and falls back to "1m" when
                        // empty. Value4 and Value5, the custom dates, are saved only when the
                        // period is "custom".
                        if (entry.Value3.IsEmpty())
                        {
                            // For example, an empty Consumptiontimes3 becomes "1m", which is not
                            // "custom", so Value4 and Value5 stay unset even if dates were posted.
                            entry.Value3 = "1m";
                        }
                        // The test is an exact, case-sensitive match with no trimming, which is
                        // the same comparison Validate uses for this condition.
                        if (entry.Value3 == "custom")
                        {
                            entry.Value4 = Consumptiontimes4;
                            entry.Value5 = Consumptiontimes5;
                        }
                    }
                    else if (itemCondition == "TotalConsumptionAmountRange")
                    {
                        entry.Value1 = TotalConsumptionAmount1;
                        entry.Value2 = TotalConsumptionAmount2;
                        entry.Value3 = TotalConsumptionAmount3;
                        // The total-amount period follows the same fallback as the count range.
                        if (entry.Value3.IsEmpty())
                        {
                            entry.Value3 = "1m";
                        }
                        if (entry.Value3 == "custom")
                        {
                            entry.Value4 = TotalConsumptionAmount4;
                            entry.Value5 = TotalConsumptionAmount5;
                        }
                    }
                    else if (itemCondition == "AverageConsumptionAmountRange")
                    {
                        entry.Value1 = AverageConsumptionAmount1;
                        entry.Value2 = AverageConsumptionAmount2;
                        entry.Value3 = AverageConsumptionAmount3;
                        if (entry.Value3.IsEmpty())
                        {
                            // The average, stored-value and exchanged-points ranges default their
                            // period to "2w", not "1m". Changing a default changes what an
                            // unchosen period is saved as.
                            entry.Value3 = "2w";
                        }
                        if (entry.Value3 == "custom")
                        {
                            entry.Value4 = AverageConsumptionAmount4;
                            entry.Value5 = AverageConsumptionAmount5;
                        }
                    }
                    else if (itemCondition == "AccumulatedAmountOfCreditCardRange")
                    {
                        entry.Value1 = AccumulatedAmountOfCreditCard1;
                        entry.Value2 = AccumulatedAmountOfCreditCard2;
                        entry.Value3 = AccumulatedAmountOfCreditCard3;
                        // The stored-value period falls back to "2w".
                        if (entry.Value3.IsEmpty())
                        {
                            entry.Value3 = "2w";
                        }
                        if (entry.Value3 == "custom")
                        {
                            entry.Value4 = AccumulatedAmountOfCreditCard4;
                            entry.Value5 = AccumulatedAmountOfCreditCard5;
                        }
                    }
                    else if (itemCondition == "CumulativeExchangeIntegralRange")
                    {
                        entry.Value1 = CumulativeExchangeIntegral1;
                        entry.Value2 = CumulativeExchangeIntegral2;
                        entry.Value3 = CumulativeExchangeIntegral3;
                        if (entry.Value3.IsEmpty())
                        {
                            entry.Value3 = "2w";
                        }
                        if (entry.Value3 == "custom")
                        {
                            entry.Value4 = CumulativeExchangeIntegral4;
                            entry.Value5 = CumulativeExchangeIntegral5;
                        }
                    }
                    else if (itemCondition == "AmountOfChargeRange")
                    {
                        entry.Value1 = AmountOfCharge1;
                        entry.Value2 = AmountOfCharge2;
                        entry.Value3 = AmountOfCharge3;
                        // The charge-amount period falls back to "1m", like the consumption count.
                        if (entry.Value3.IsEmpty())
                        {
                            entry.Value3 = "1m";
                        }
                        if (entry.Value3 == "custom")
                        {
                            entry.Value4 = AmountOfCharge4;
                            entry.Value5 = AmountOfCharge5;
                        }
                    }
                    else if (itemCondition == "RechargeTimesRange")
                    {
                        entry.Value1 = RechargeTimes1;
                        entry.Value2 = RechargeTimes2;
                        entry.Value3 = RechargeTimes3;
                        // The recharge-count period falls back to "1m".
                        if (entry.Value3.IsEmpty())
                        {
                            entry.Value3 = "1m";
                        }
                        if (entry.Value3 == "custom")
                        {
                            entry.Value4 = RechargeTimes4;
                            entry.Value5 = RechargeTimes5;
                        }
                    }
                    else if (itemCondition == "BalanceRange")
                    {
                        // Balance, available points and cumulative points have no period slot, so
                        // only their two bounds are stored.
                        entry.Value1 = Balance1;
                        entry.Value2 = Balance2;
                    }
                    else if (itemCondition == "AvailableIntegralRange")
                    {
                        entry.Value1 = AvailableIntegral1;
                        entry.Value2 = AvailableIntegral2;
                    }
                    else if (itemCondition == "CumulativeIntegralRange")
                    {
                        entry.Value1 = CumulativeIntegral1;
                        entry.Value2 = CumulativeIntegral2;
                    }
                    else if (itemCondition == "NonConsumerCustomers")
                    {
                        // This condition has no form field, so only its presence is saved, with
                        // Value1 fixed at "1". Loading reads nothing back from it.
                        entry.Value1 = "1";
                    }
                    else if (itemCondition == "CustomerFullNTimes")
                    {
                        // The count fields are stored as posted, including an empty value, which
                        // Validate lets through.
                        entry.Value1 = CustomerFullNTimes1;
                    }
                    else if (itemCondition == "NMonthsWithoutCustomers")
                    {
                        entry.Value1 = NMonthsWithoutCustomers1;
                    }
                    else if (itemCondition == "LssuingNMonthsCustomers")
                    {
                        entry.Value1 = LssuingNMonthsCustomers1;
                    }
                    else if (itemCondition == "DaysRangeOfUnconsumed")
                    {
                        // Both day bounds are stored. Validate has already required them to be
                        // integers in order.
                        entry.Value1 = DaysRangeOfUnconsumed1;
                        entry.Value2 = DaysRangeOfUnconsumed2;
                    }
                    else if (itemCondition == "BabyBirthday")
                    {
                        // Unlike VipBirthday, both bounds are saved whatever the period is, and
                        // the period defaults to "1d".
                        entry.Value1 = BabyBirthday1;
                        entry.Value2 = BabyBirthday2;
                        // For example, an empty period is saved as "1d", while a posted "custom"
                        // is kept as is, with the bounds already saved above.
                        entry.Value3 = string.IsNullOrEmpty(BabyBirthday3) ? "1d" : BabyBirthday3;
                    }
                    else if (itemCondition == "VipBirthday")
                    {
                        // The bounds are kept only for "custom", so a preset period saves with
                        // empty Value1 and Value2.
                        entry.Value3 = string.IsNullOrEmpty(VipBirthday3) ? "1d" : VipBirthday3;
                        if (entry.Value3 == "custom")
                        {
                            entry.Value1 = VipBirthday1;
                            entry.Value2 = VipBirthday2;
                        }
                    }
                    else if (itemCondition == "NonConsumerDate")
                    {
                        // The date bounds are saved only for "custom", and the period defaults to
                        // "2w". ConsumerDate below follows the same rule.
                        entry.Value3 = string.IsNullOrEmpty(NonConsumerDate3) ? "2w" : NonConsumerDate3;
                        // The non-consumption period falls back to "2w".
                        if (entry.Value3 == "custom")
                        {
                            entry.Value1 = NonConsumerDate1;
                            entry.Value2 = NonConsumerDate2;
                        }
                    }
                    else if (itemCondition == "ConsumerDate")
                    {
                        // The consumption period likewise falls back to "2w", and the bounds
                        // follow only "custom".
                        entry.Value3 = string.IsNullOrEmpty(ConsumerDate3) ? "2w" : ConsumerDate3;
                        if (entry.Value3 == "custom")
                        {
                            entry.Value1 = ConsumerDate1;
                            entry.Value2 = ConsumerDate2;
                        }
                    }
                    else if (itemCondition == "ConsumedItem")
                    {
                        // Item, class and brand conditions default their period to "2w". Each
                        // non-empty selection is split on ';' into one setting row per key.
                        // SettingType is 0 for items, 1 for classes and 2 for brands, and it is
                        // the same for the Consumed and UnConsumed variants. The Condition on each
                        // row is what tells those two apart.
                        entry.Value1 = ConsumedItem1;
                        entry.Value2 = ConsumedItem2;
                        entry.Value3 = string.IsNullOrEmpty(ConsumedItem3) ? "2w" : ConsumedItem3;
                        // A null or empty selection adds no setting rows, so the entry is still
                        // written but without detail keys.
                        if (!string.IsNullOrEmpty(ConsumedSelectItem))
                        {
                            // Split keeps empty pieces, so a leading, trailing or doubled ';'
                            // yields a setting row whose DetailKey is empty.
                            settingList
                            .AddRange(ConsumedSelectItem.Split(';')
                            .Select(s => new BaseVipGroupSetting()
                            {
                                SheetId = SheetId,
                                Condition = itemCondition,
                                SettingType = 0,
                                DetailKey = s
                            }));
                        }
                    }
                    else if (itemCondition == "ConsumedItemCls")
                    {
                        entry.Value1 = ConsumedItemCls1;
                        entry.Value2 = ConsumedItemCls2;
                        entry.Value3 = string.IsNullOrEmpty(ConsumedItemCls3) ? "2w" : ConsumedItemCls3;
                        // For example, "A;B" yields two setting rows with SettingType 1 and
                        // DetailKeys "A" and "B".
                        if (!string.IsNullOrEmpty(ConsumedSelectItemCls))
                        {
                            settingList
                            .AddRange(ConsumedSelectItemCls.Split(';')
                            .Select(s => new BaseVipGroupSetting()
                            {
                                SheetId = SheetId,
                                Condition = itemCondition,
                                SettingType = 1,
                                DetailKey = s
                            }));
                        }
                    }
                    else if (itemCondition == "ConsumedItemBrand")
                    {
                        entry.Value1 = ConsumedItemBrand1;
                        entry.Value2 = ConsumedItemBrand2;
                        entry.Value3 = string.IsNullOrEmpty(ConsumedItemBrand3) ? "2w" : ConsumedItemBrand3;
                        // Brand keys split the same way into rows with SettingType 2.
                        if (!string.IsNullOrEmpty(ConsumedSelectItemBrd))
                        {
                            settingList
                            .AddRange(ConsumedSelectItemBrd.Split(';')
                            .Select(s => new BaseVipGroupSetting()
                            {
                                SheetId = SheetId,
                                Condition = itemCondition,
                                SettingType = 2,
                                DetailKey = s
                            }));
                        }
                    }
                    else if (itemCondition == "UnConsumedItem")
                    {
                        entry.Value1 = UnConsumedItem1;
                        entry.Value2 = UnConsumedItem2;
                        entry.Value3 = string.IsNullOrEmpty(UnConsumedItem3) ? "2w" : UnConsumedItem3;
                        // Unconsumed item keys become SettingType 0 rows, with itemCondition
                        // "UnConsumedItem" as their Condition.
                        if (!string.IsNullOrEmpty(UnConsumedSelectItem))
                        {
                            settingList
                            .AddRange(UnConsumedSelectItem.Split(';')
                            .Select(s => new BaseVipGroupSetting()
                            {
                                SheetId = SheetId,
                                Condition = itemCondition,
                                SettingType = 0,
                                DetailKey = s
                            }));
                        }
                    }
                    else if (itemCondition == "UnConsumedItemCls")
                    {
                        entry.Value1 = UnConsumedItemCls1;
                        entry.Value2 = UnConsumedItemCls2;
                        entry.Value3 = string.IsNullOrEmpty(UnConsumedItemCls3) ? "2w" : UnConsumedItemCls3;
                        // Unconsumed class keys become SettingType 1 rows.
                        if (!string.IsNullOrEmpty(UnConsumedSelectItemCls))
                        {
                            settingList
                            .AddRange(UnConsumedSelectItemCls.Split(';')
                            .Select(s => new BaseVipGroupSetting()
                            {
                                SheetId = SheetId,
                                Condition = itemCondition,
                                SettingType = 1,
                                DetailKey = s
                            }));
                        }
                    }
                    else if (itemCondition == "UnConsumedItemBrand")
                    {
                        entry.Value1 = UnConsumedItemBrand1;
                        entry.Value2 = UnConsumedItemBrand2;
                        entry.Value3 = string.IsNullOrEmpty(UnConsumedItemBrand3) ? "2w" : UnConsumedItemBrand3;
                        // Unconsumed brand keys become SettingType 2 rows.
                        if (!string.IsNullOrEmpty(UnConsumedSelectItemBrd))
                        {
                            settingList
                            .AddRange(UnConsumedSelectItemBrd.Split(';')
                            .Select(s => new BaseVipGroupSetting()
                            {
                                SheetId = SheetId,
                                Condition = itemCondition,
                                SettingType = 2,
                                DetailKey = s
                            }));
                        }
                    }
                    else
                    {
                        // Condition names with no branch here produce no entry and are skipped.
                        // Loading puts every stored name into ShowConditions, so a name this
                        // method does not know is dropped on the next save.
                        continue;
                    }
                    // Condition is assigned only after a branch has matched, so skipped names
                    // never reach listEntry.
                    entry.Condition = itemCondition;
                    // Any setting rows for an item, class or brand condition are added to
                    // settingList before its entry reaches listEntry.
                    listEntry.Add(entry);
                }
            }
        }


        /// <summary>
        /// Checks the shown conditions in ShowConditions order and returns the message for the
        /// first failure, or "" when all pass. Conditions without a branch here pass with no
        /// checks, for example Sex, BabyMonthAge, BabyBirthday and the item, class and brand
        /// conditions. A field this method trims must be non-null whenever its condition is shown,
        /// because Trim on null throws NullReferenceException.
        /// </summary>
        public string Validate()
        {
            // A null or empty ShowConditions skips every check and returns "".
            if (ShowConditions != null && ShowConditions.Count > 0)
            {
                // The loop returns at the first failing check, so the conditions after it are not
                // examined.
                foreach (var itemCondition in ShowConditions)
                {
                    if (itemCondition == "AgeRange")
                    {
                        // Only a custom choice needs bounds, and the preset codes pass unchecked.
                        // The value is trimmed, so surrounding spaces still count as "custom"
                        // here.
                        if (Age3.Trim() == "custom")
                        {
                            string vAge1 = Age1.Trim();
                            string vAge2 = Age2.Trim();
                            // From here on both values are non-empty.
                            if (string.IsNullOrEmpty(vAge1) || string.IsNullOrEmpty(vAge2))
                            {
                                return "年龄范围填写不完整。";
                            }
                            // This repeats for each field the same TryParse-then-compare pattern
                            // that the count ranges below use.
                            int age1Int;
                            // int.TryParse refuses decimals such as "20.5" and values beyond the
                            // Int32 range. A leading sign is accepted, so "-5" passes.
                            if (vAge1 != "" && !int.TryParse(vAge1, out age1Int))
                            {
                                // The same message is used for either bound, so the user is not
                                // told which age failed.
                                return "年龄必须为整数。";
                            }
                            int age2Int;
                            if (vAge2 != "" && !int.TryParse(vAge2, out age2Int))
                            {
                                return "年龄必须为整数。";
                            }
                            // Equal bounds pass. For example, 30 to 25 fails, while 25 to 25 and
                            // 25 to 30 pass.
                            if (vAge1 != "" && vAge2 != ""
                                && BaseUtil.VarToInt(vAge1) > BaseUtil.VarToInt(vAge2))
                            {
                                return "年龄结束值不能小于开始值。";
                            }
                        }
                    }
                    else if (itemCondition == "ToBeUpgradeVipLevel")
                    {
                    }
                    else if (itemCondition == "NonConsumerDate")
                    {
                        // The period is trimmed before the comparison, as with AgeRange, and any
                        // preset code skips every check.
                        if (NonConsumerDate3.Trim() == "custom")
                        {
                            // Both dates are trimmed, so Trim throws if either is null while the
                            // period is "custom".
                            string nonConsumerDate1 = NonConsumerDate1.Trim();
                            string nonConsumerDate2 = NonConsumerDate2.Trim();
                            // An empty bound returns the incomplete message before any date is
                            // converted.
                            if (string.IsNullOrEmpty(nonConsumerDate1) || string.IsNullOrEmpty(nonConsumerDate2))
                            {
                                return "未消费日期范围填写不完整。";
                            }
                            else
                            {
                                // Equal dates pass, and only a start later than the end fails.
                                if (BaseUtil.VarToDate(nonConsumerDate1) > BaseUtil.VarToDate(nonConsumerDate2))
                                {
                                    return "未消费日期结束值不能小于开始值。";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "ConsumerDate")
                    {
                        // This check has the same shape as NonConsumerDate, with its own messages.
                        if (ConsumerDate3.Trim() == "custom")
                        {
                            string consumerDate1 = ConsumerDate1.Trim();
                            string consumerDate2 = ConsumerDate2.Trim();
                            if (string.IsNullOrEmpty(consumerDate1) || string.IsNullOrEmpty(consumerDate2))
                            {
                                return "消费日期范围填写不完整。";
                            }
                            else
                            {
                                // The dates are compared through BaseUtil.VarToDate, as in the
                                // non-consumption range.
                                if (BaseUtil.VarToDate(consumerDate1) > BaseUtil.VarToDate(consumerDate2))
                                {
                                    return "消费日期结束值不能小于开始值。";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "VipBirthday")
                    {
                        // The member birthday uses the trimmed-period pattern of the two date
                        // ranges above.
                        if (VipBirthday3.Trim() == "custom")
                        {
                            string vBirthday1 = VipBirthday1.Trim();
                            string vBirthday2 = VipBirthday2.Trim();
                            if (string.IsNullOrEmpty(vBirthday1) || string.IsNullOrEmpty(vBirthday2))
                            {
                                return "会员生日范围填写不完整。";
                            }
                            else
                            {
                                // Equal dates pass, and a start after the end fails.
                                if (BaseUtil.VarToDate(vBirthday1) > BaseUtil.VarToDate(vBirthday2))
                                {
                                    return "会员生日结束值不能小于开始值。";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "BirthdayRange")
                    {
                        // There is no Trim here and Birthday3 is not looked at. A value of spaces
                        // counts as filled, and both bounds are required whatever the period
                        // holds.
                        if (string.IsNullOrEmpty(Birthday1) || string.IsNullOrEmpty(Birthday2))
                        {
                            return "生日范围填写不完整。";
                        }
                    }
                    else if (itemCondition == "BeginDateRange")
                    {
                        // Compared without Trim, unlike the member-birthday and consumer-date
                        // checks above.
                        if (BeginDate3 == "custom")
                        {
                            // string.IsNullOrEmpty is used here without Trim, so a value of spaces
                            // passes this test and then fails the date parse below.
                            if (string.IsNullOrEmpty(BeginDate1) || string.IsNullOrEmpty(BeginDate2))
                            {
                                return "入会日期范围填写不完整。";
                            }
                            else
                            {
                                // Text that is not a date gets a returned message here, as in
                                // the custom date pairs below.
                                DateTime beginDateStart;
                                DateTime beginDateEnd;
                                // TryParse uses the current culture, so which date spellings pass
                                // depends on the server's culture settings.
                                if (!DateTime.TryParse(BeginDate1, out beginDateStart) || !DateTime.TryParse(BeginDate2, out beginDateEnd))
                                {
                                    return "入会日期格式不正确。";
                                }
                                // Equal start and end pass, and only an end strictly before the
                                // start fails.
                                if (beginDateEnd < beginDateStart)
                                {
                                    return "入会日期结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "VipCls" || itemCondition == "BranchName")
                    {
                    }
                    else if (itemCondition == "SendGiftCertificateRange")
                    {
                        // Both bounds are required. For example, "3" with an empty end fails with
                        // the incomplete message before any parse.
                        string v1 = SendGiftCertificate1.Trim();
                        string v2 = SendGiftCertificate2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "发放礼券次数范围填写不完整。";
                        }
                        int v1Int;
                        // int.TryParse with default styles allows surrounding whitespace, but
                        // these values are already trimmed.
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "发放礼券次数必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "发放礼券次数必须为整数。";
                        }
                        // For example, 5 to 2 fails, while 2 to 5 and 2 to 2 pass.
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "发放礼券次数结束值不能小于开始值。";
                        }
                    }
                    else if (itemCondition == "ResponseActivityRange")
                    {
                        // The response-count range uses the same required, integer and order
                        // checks.
                        string v1 = ResponseActivity1.Trim();
                        string v2 = ResponseActivity2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "响应活动次数范围填写不完整。";
                        }
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "响应活动次数必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "响应活动次数必须为整数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "响应活动次数结束值不能小于开始值。";
                        }
                    }
                    else if (itemCondition == "ParticipatedActivities")
                    {
                    }
                    else if (itemCondition == "ConsumptiontimesRange")
                    {
                        // The numeric bounds are checked before the dates, so a range problem is
                        // reported even when the custom dates are also wrong.
                        string v1 = Consumptiontimes1.Trim();
                        string v2 = Consumptiontimes2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "消费次数范围填写不完整。";
                        }
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "消费次数必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "消费次数必须为整数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "消费次数结束值不能小于开始值。";
                        }
                        // Custom dates are checked only when the period is exactly "custom". An
                        // empty period is saved as "1m", which needs no dates, so skipping the
                        // check for it matches what is stored.
                        if (Consumptiontimes3 == "custom")
                        {
                            // The dates are tested untrimmed, first with string.IsNullOrEmpty and
                            // then with DateTime.TryParse.
                            if (string.IsNullOrEmpty(Consumptiontimes4) || string.IsNullOrEmpty(Consumptiontimes5))
                            {
                                return "消费次数日期范围填写不完整。";
                            }
                            else
                            {
                                DateTime date;
                                // The single out variable is overwritten by the second parse. Only
                                // whether each parse succeeds matters here.
                                if (!DateTime.TryParse(Consumptiontimes4, out date) || !DateTime.TryParse(Consumptiontimes5, out date))
                                {
                                    return "消费次数日期格式不正确。";
                                }
                                // DateTime.Parse cannot fail at this point, because TryParse above
                                // accepted both strings under the same culture rules.
                                if (!string.IsNullOrEmpty(Consumptiontimes4) && !string.IsNullOrEmpty(Consumptiontimes5) && DateTime.Parse(Consumptiontimes5) < DateTime.Parse(Consumptiontimes4))
                                {
                                    return "消费次数日期结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "TotalConsumptionAmountRange")
                    {
                        string v1 = TotalConsumptionAmount1.Trim();
                        string v2 = TotalConsumptionAmount2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "消费总金额范围填写不完整。";
                        }
                        // double.TryParse follows the current culture and allows thousands
                        // separators. Under a culture using "," and ".", both "1,000" and "12.5"
                        // pass.
                        double v1Double;
                        // For example, "abc" fails here, while "0" and "99.5" pass.
                        if (v1 != "" && !double.TryParse(v1, out v1Double))
                        {
                            return "消费总金额必须为整数或者小数。";
                        }
                        double v2Double;
                        if (v2 != "" && !double.TryParse(v2, out v2Double))
                        {
                            return "消费总金额必须为整数或者小数。";
                        }
                        // VarToFloat converts the accepted strings for the order check. For
                        // example, 100 to 99.5 fails.
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToFloat(v1) > BaseUtil.VarToFloat(v2))
                        {
                            return "消费总金额结束值不能小于开始值。";
                        }
                        // Custom dates for the total amount get the same check as for the
                        // consumption count.
                        if (TotalConsumptionAmount3 == "custom")
                        {
                            if (string.IsNullOrEmpty(TotalConsumptionAmount4) || string.IsNullOrEmpty(TotalConsumptionAmount5))
                            {
                                return "消费总金额日期范围填写不完整。";
                            }
                            else
                            {
                                DateTime date;
                                if (!DateTime.TryParse(TotalConsumptionAmount4, out date) || !DateTime.TryParse(TotalConsumptionAmount5, out date))
                                {
                                    return "消费总金额日期格式不正确。";
                                }
                                if (!string.IsNullOrEmpty(TotalConsumptionAmount4) && !string.IsNullOrEmpty(TotalConsumptionAmount5) && DateTime.Parse(TotalConsumptionAmount5) < DateTime.Parse(TotalConsumptionAmount4))
                                {
                                    return "消费总金额日期结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "AverageConsumptionAmountRange")
                    {
                        // The average amount uses the decimal checks of the total-amount range.
                        string v1 = AverageConsumptionAmount1.Trim();
                        string v2 = AverageConsumptionAmount2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "平均消费金额范围填写不完整。";
                        }
                        double v1Double;
                        if (v1 != "" && !double.TryParse(v1, out v1Double))
                        {
                            return "平均消费金额必须为整数或者小数。";
                        }
                        double v2Double;
                        if (v2 != "" && !double.TryParse(v2, out v2Double))
                        {
                            return "平均消费金额必须为整数或者小数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToFloat(v1) > BaseUtil.VarToFloat(v2))
                        {
                            return "平均消费金额结束值不能小于开始值。";
                        }
                        // The date check runs only for an exact "custom" period.
                        if (AverageConsumptionAmount3 == "custom")
                        {
                            if (string.IsNullOrEmpty(AverageConsumptionAmount4) || string.IsNullOrEmpty(AverageConsumptionAmount5))
                            {
                                return "平均消费金额日期范围填写不完整。";
                            }
                            else
                            {
                                DateTime date;
                                if (!DateTime.TryParse(AverageConsumptionAmount4, out date) || !DateTime.TryParse(AverageConsumptionAmount5, out date))
                                {
                                    return "平均消费金额日期格式不正确。";
                                }
                                if (!string.IsNullOrEmpty(AverageConsumptionAmount4) && !string.IsNullOrEmpty(AverageConsumptionAmount5) && DateTime.Parse(AverageConsumptionAmount5) < DateTime.Parse(AverageConsumptionAmount4))
                                {
                                    return "平均消费金额日期结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "AccumulatedAmountOfCreditCardRange")
                    {
                        // The stored-value range also accepts decimals.
                        string v1 = AccumulatedAmountOfCreditCard1.Trim();
                        string v2 = AccumulatedAmountOfCreditCard2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "储值卡消费金额范围填写不完整。";
                        }
                        double v1Double;
                        if (v1 != "" && !double.TryParse(v1, out v1Double))
                        {
                            return "储值卡消费金额必须为整数或者小数。";
                        }
                        double v2Double;
                        if (v2 != "" && !double.TryParse(v2, out v2Double))
                        {
                            return "储值卡消费金额必须为整数或者小数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToFloat(v1) > BaseUtil.VarToFloat(v2))
                        {
                            return "储值卡消费金额结束值不能小于开始值。";
                        }
                        // Its custom dates are required, parsed and ordered, as in the other
                        // five-slot ranges.
                        if (AccumulatedAmountOfCreditCard3 == "custom")
                        {
                            if (string.IsNullOrEmpty(AccumulatedAmountOfCreditCard4) || string.IsNullOrEmpty(AccumulatedAmountOfCreditCard5))
                            {
                                return "储值卡消费金额日期范围填写不完整。";
                            }
                            else
                            {
                                DateTime date;
                                if (!DateTime.TryParse(AccumulatedAmountOfCreditCard4, out date) || !DateTime.TryParse(AccumulatedAmountOfCreditCard5, out date))
                                {
                                    return "储值卡消费金额日期格式不正确。";
                                }
                                if (!string.IsNullOrEmpty(AccumulatedAmountOfCreditCard4) && !string.IsNullOrEmpty(AccumulatedAmountOfCreditCard5) && DateTime.Parse(AccumulatedAmountOfCreditCard5) < DateTime.Parse(AccumulatedAmountOfCreditCard4))
                                {
                                    return "储值卡消费金额日期结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "CumulativeExchangeIntegralRange")
                    {
                        string v1 = CumulativeExchangeIntegral1.Trim();
                        string v2 = CumulativeExchangeIntegral2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "累计兑换积分范围填写不完整。";
                        }
                        // Exchanged points must be whole numbers, unlike the amount ranges, which
                        // accept decimals.
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "累计兑换积分必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "累计兑换积分必须为整数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "累计兑换积分结束值不能小于开始值。";
                        }
                        // The exchanged-points dates follow the same rule as the amount ranges.
                        if (CumulativeExchangeIntegral3 == "custom")
                        {
                            if (string.IsNullOrEmpty(CumulativeExchangeIntegral4) || string.IsNullOrEmpty(CumulativeExchangeIntegral5))
                            {
                                return "累计兑换积分日期范围填写不完整。";
                            }
                            else
                            {
                                DateTime date;
                                if (!DateTime.TryParse(CumulativeExchangeIntegral4, out date) || !DateTime.TryParse(CumulativeExchangeIntegral5, out date))
                                {
                                    return "累计兑换积分日期格式不正确。";
                                }
                                if (!string.IsNullOrEmpty(CumulativeExchangeIntegral4) && !string.IsNullOrEmpty(CumulativeExchangeIntegral5) && DateTime.Parse(CumulativeExchangeIntegral5) < DateTime.Parse(CumulativeExchangeIntegral4))
                                {
                                    return "累计兑换积分日期结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "AmountOfChargeRange")
                    {
                        // The charge amount accepts decimals, and its bounds are compared after
                        // VarToFloat.
                        string v1 = AmountOfCharge1.Trim();
                        string v2 = AmountOfCharge2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "充值金额范围填写不完整。";
                        }
                        double v1Double;
                        if (v1 != "" && !double.TryParse(v1, out v1Double))
                        {
                            return "充值金额必须为整数或者小数。";
                        }
                        double v2Double;
                        if (v2 != "" && !double.TryParse(v2, out v2Double))
                        {
                            return "充值金额必须为整数或者小数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToFloat(v1) > BaseUtil.VarToFloat(v2))
                        {
                            return "充值金额结束值不能小于开始值。";
                        }
                        // The custom dates for the charge amount are checked only under "custom".
                        if (AmountOfCharge3 == "custom")
                        {
                            if (string.IsNullOrEmpty(AmountOfCharge4) || string.IsNullOrEmpty(AmountOfCharge5))
                            {
                                return "充值金额日期范围填写不完整。";
                            }
                            else
                            {
                                DateTime date;
                                if (!DateTime.TryParse(AmountOfCharge4, out date) || !DateTime.TryParse(AmountOfCharge5, out date))
                                {
                                    return "充值金额日期格式不正确。";
                                }
                                if (!string.IsNullOrEmpty(AmountOfCharge4) && !string.IsNullOrEmpty(AmountOfCharge5) && DateTime.Parse(AmountOfCharge5) < DateTime.Parse(AmountOfCharge4))
                                {
                                    return "充值金额结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "RechargeTimesRange")
                    {
                        // The recharge count requires integers for both bounds.
                        string v1 = RechargeTimes1.Trim();
                        string v2 = RechargeTimes2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "充值次数范围填写不完整。";
                        }
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "充值次数必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "充值次数必须为整数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "充值次数结束值不能小于开始值。";
                        }
                        // This branch reads RechargeTimes4 and RechargeTimes5, the recharge
                        // count's own date fields.
                        if (RechargeTimes3 == "custom")
                        {
                            if (string.IsNullOrEmpty(RechargeTimes4) || string.IsNullOrEmpty(RechargeTimes5))
                            {
                                return "充值金额日期范围填写不完整。";
                            }
                            else
                            {
                                DateTime date;
                                if (!DateTime.TryParse(RechargeTimes4, out date) || !DateTime.TryParse(RechargeTimes5, out date))
                                {
                                    return "充值金额日期格式不正确。";
                                }
                                if (!string.IsNullOrEmpty(RechargeTimes4) && !string.IsNullOrEmpty(RechargeTimes5) && DateTime.Parse(RechargeTimes5) < DateTime.Parse(RechargeTimes4))
                                {
                                    return "充值金额结束日期不能小于起始日期！";
                                }
                            }
                        }
                    }
                    else if (itemCondition == "BalanceRange")
                    {
                        // The trim and required checks come first, as for every two-slot range.
                        string v1 = Balance1.Trim();
                        string v2 = Balance2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "余额范围填写不完整。";
                        }
                        double v1Double;
                        // Here an empty value and a non-number give the same message. Start and
                        // end get separate messages.
                        if (v1 == "" || !double.TryParse(v1, out v1Double))
                        {
                            // For example, "1e3" passes, because double.TryParse accepts exponents
                            // under its default styles.
                            return "余额开始值必须为整数或者小数。";
                        }
                        double v2Double;
                        if (v2 == "" || !double.TryParse(v2, out v2Double))
                        {
                            return "余额结束值必须为整数或者小数。";
                        }
                        // The parsed doubles feed the order check directly. For example, 100 to
                        // 50.5 fails, while 50.5 to 100 passes.
                        if (v1Double > v2Double)
                        {
                            return "余额结束值不能小于开始值。";
                        }
                    }
                    else if (itemCondition == "AvailableIntegralRange")
                    {
                        // Available points must be whole numbers, checked like
                        // CumulativeIntegralRange below.
                        string v1 = AvailableIntegral1.Trim();
                        string v2 = AvailableIntegral2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "可用积分范围填写不完整。";
                        }
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "可用积分必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "可用积分必须为整数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "可用积分结束值不能小于开始值。";
                        }
                    }
                    else if (itemCondition == "CumulativeIntegralRange")
                    {
                        // Cumulative points use the same integer and order checks.
                        string v1 = CumulativeIntegral1.Trim();
                        string v2 = CumulativeIntegral2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "累计积分范围填写不完整。";
                        }
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "累计积分必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "累计积分必须为整数。";
                        }
                        if (v1 != "" && v2 != ""
                            && BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "累计积分结束值不能小于开始值。";
                        }
                    }
                    else if (itemCondition == "NonConsumerCustomers")
                    {
                    }
                    else if (itemCondition == "CustomerFullNTimes")
                    {
                        // Single-value conditions may be left empty, and only text that is not an
                        // integer is refused. For example, "" and "3" pass, while "3.5" fails.
                        string v1 = CustomerFullNTimes1.Trim();
                        // The out value is discarded, so only the success of the parse decides the
                        // result.
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "消费次数必须为整数。";
                        }
                    }
                    else if (itemCondition == "NMonthsWithoutCustomers")
                    {
                        // The month count follows the same optional-integer rule.
                        string v1 = NMonthsWithoutCustomers1.Trim();
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "未消费月数必须为整数。";
                        }
                    }
                    else if (itemCondition == "LssuingNMonthsCustomers")
                    {
                        // This count also follows the optional-integer rule.
                        string v1 = LssuingNMonthsCustomers1.Trim();
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "发卡月数必须为整数。";
                        }
                    }
                    else if (itemCondition == "DaysRangeOfUnconsumed")
                    {
                        // Unlike the single-value counts, this range requires both bounds.
                        string v1 = DaysRangeOfUnconsumed1.Trim();
                        string v2 = DaysRangeOfUnconsumed2.Trim();
                        if (string.IsNullOrEmpty(v1) || string.IsNullOrEmpty(v2))
                        {
                            return "会员未消费时长填写不完整。";
                        }
                        // For example, "7" and "30" pass, "7.5" fails here, and "30" to "7" fails
                        // at the order check.
                        int v1Int;
                        if (v1 != "" && !int.TryParse(v1, out v1Int))
                        {
                            return "未消费时长必须为整数。";
                        }
                        int v2Int;
                        if (v2 != "" && !int.TryParse(v2, out v2Int))
                        {
                            return "未消费时长必须为整数。";
                        }
                        // Both values are already known to be non-empty integers here, so this
                        // comparison needs no extra guard.
                        if (BaseUtil.VarToInt(v1) > BaseUtil.VarToInt(v2))
                        {
                            return "会员未消费时长结束值不能小于开始值。";
                        }
                    }
                }
            }

            // An empty string tells the caller every shown condition passed.
            return "";
        }
    }
}
