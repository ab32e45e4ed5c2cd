/*
 * Backs the web page for recharge schemes: it builds the list filter, prepares lookup tables and
 * grouped detail lists for the edit page, checks a scheme before it is stored, derives flags,
 * prices and gift dates on save, and offers actions to stop a scheme and to turn item ids into
 * detail rows. The overridden hooks are called by SheetPageController. VipClsCardFlag steers most
 * branches: "0" allows gift items, counted and time-limited entries and gift tickets, while "1"
 * and "2" need details and have cash and points zeroed on save. Details are grouped by
 * RechargeType, and amount limits by KeyType, in loading, checking and saving alike.
 */
using System;
using System.Data;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

using GalvaVio.Web;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using PelmeRa.Model.Promotion;
using PelmeRa.Bll.Promotion;

namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// Page controller for RechargeScheme sheets; every result the page sees comes back as an
    /// ObjResult whose Status is 1 on success and 0 on refusal or failure.
    /// </summary>
    public class RechargeSchemeController : SheetPageController<RechargeScheme>
    {
        /// <summary>
        /// Function id the base page controller uses for this page.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0624";
        }

        /// <summary>
        /// Builds the WHERE text for the list query from the page's filter object, starting from "
        /// 1=1 " so every added condition can begin with "and". A null filter leaves " 1=1 ", which
        /// matches every row. Keys other than the four handled here are ignored.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sql = " 1=1 ";
            if (obj != null)
            {
                foreach (var one in (JObject)obj)
                {
                    // Id and Name each add one condition through SqlUtil; the key is matched
                    // exactly, so other casing is ignored.
                    if (one.Key == "Id")
                        SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(one.Value));
                    else if (one.Key == "Name")
                        SqlUtil.AndQDoubleLike(ref sql, "a.Name", BaseUtil.VarToStr(one.Value));
                    // The VipClsId value is passed through BaseUtil.DecodeKeyAsStr before being
                    // matched exactly against a.VipClsId.
                    if (one.Key == "VipClsId")
                        SqlUtil.AndQSame(ref sql, "a.VipClsId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(one.Value)));
                    // Filter value "1" selects statuses "0" and "1" together, "2" selects only
                    // status "2" (the value StopScheme writes), and any other value adds no status
                    // condition.
                    if (one.Key == "SchemeStatus")
                    {
                        string isStop = BaseUtil.VarToStr(one.Value);
                        if (isStop == "1")
                            sql += " and (a.SchemeStatus = '0' or a.SchemeStatus = '1')";
                        else if (isStop == "2")
                            SqlUtil.AndQSame(ref sql, "a.SchemeStatus", "2");
                    }
                }
            }
            return sql;
        }

        /// <summary>
        /// Gathers everything the edit page needs besides the entity itself: two dictionary tables
        /// and the scheme's details and amount limits split into typed lists. The detailConf1 to
        /// detailConf10 slots of the returned object carry them in a fixed order, so renumbering a
        /// slot changes what the page receives.
        /// </summary>
        protected override object OnLoadPage(RechargeScheme entity)
        {
            #region 背景数据处理
            //付款方式项目
            System.Data.DataTable priceTypes = DictTableBiz.Proxy.GetDict("PriceType", "1=1");
            //退卡类型项目
            System.Data.DataTable returnCardFlags = DictTableBiz.Proxy.GetDict("ReturnCardFlag", "1=1");

            // All five lists start empty so that a slot is an empty list, never null, when the
            // scheme has no details or the card flag does not match.
            var giftGoodsEntries = new List<RechargeSchemeEntry>();
            var countedEntries = new List<RechargeSchemeEntry>();
            var timeLimitedEntries = new List<RechargeSchemeEntry>();

            var cardTimeLimitedEntries = new List<RechargeSchemeEntry>();
            var cardCountedEntries = new List<RechargeSchemeEntry>();

            // For card flag "0", details are split by RechargeType: "0" gift goods, "2" counted
            // entries, "1" time-limited entries.
            if (entity.Details != null && entity.Details.Count > 0 && entity.VipClsCardFlag == "0")
            {
                giftGoodsEntries = entity.Details.Where(t => t.RechargeType == "0").ToList();
                countedEntries = entity.Details.Where(t => t.RechargeType == "2").ToList();
                timeLimitedEntries = entity.Details.Where(t => t.RechargeType == "1").ToList();

                // The counted entries share one Validate value, so the first entry's value is
                // copied onto the entity as ValidateJC for display; with no counted entries
                // ValidateJC is left as loaded.
                if (countedEntries != null && countedEntries.Count > 0)
                {
                    string s = countedEntries[0].Validate.ToString();
                    entity.ValidateJC = BaseUtil.VarToInt(s);
                }
                // Likewise the first time-limited entry's Validate fills ValidateXQ.
                if (timeLimitedEntries != null && timeLimitedEntries.Count > 0)
                {
                    string s = timeLimitedEntries[0].Validate.ToString();
                    entity.ValidateXQ = BaseUtil.VarToInt(s);
                }
            }
            // For any other card flag only types "1" and "2" are split out; type "0" rows, if any,
            // appear in no list.
            if (entity.Details != null && entity.Details.Count > 0 && entity.VipClsCardFlag != "0")
            {
                cardTimeLimitedEntries = entity.Details.Where(t => t.RechargeType == "1").ToList();
                cardCountedEntries = entity.Details.Where(t => t.RechargeType == "2").ToList();
            }
            

            var itemLimits = new List<RechargeAmountLimit>();
            var brandLimits = new List<RechargeAmountLimit>();
            var clsLimits = new List<RechargeAmountLimit>();
            // Amount limits are grouped by KeyType "1", "2" and "3"; OnSaveEntity later fills
            // barcodes only for KeyType "1".
            if (entity.PresentAmtLimits != null && entity.PresentAmtLimits.Count > 0)
            {
                itemLimits = entity.PresentAmtLimits.Where(t => t.KeyType == "1").ToList();
                brandLimits = entity.PresentAmtLimits.Where(t => t.KeyType == "2").ToList();
                clsLimits = entity.PresentAmtLimits.Where(t => t.KeyType == "3").ToList();
            }
            return new
                       {
                           detailConf1 = priceTypes,
                           detailConf2 = returnCardFlags,
                           detailConf3 = giftGoodsEntries,
                           detailConf4 = countedEntries,
                           detailConf5 = timeLimitedEntries,
                           detailConf6 = cardTimeLimitedEntries,
                           detailConf7 = cardCountedEntries,
                           detailConf8 = itemLimits,
                           detailConf9 = brandLimits,
                           detailConf10 = clsLimits
                       };
            #endregion


        }

        /// <summary>
        /// Checks a scheme before it is stored and returns the first failing rule as Status 0 with
        /// its message; only when every check passes does it return Status 1 with an empty message.
        /// Order matters because later checks assume earlier ones passed.
        /// </summary>
        protected override ObjResult OnValidate(RechargeScheme entity)
        {
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                return new ObjResult()
                {
                    Msg = "备注长度不能超过100位字符（50个汉字）！",
                    Status = 0
                };
            }

            // The name must be unique; the scheme's own Id is passed along so the lookup can tell
            // its own row apart.
            if (RechargeSchemeBiz.Proxy.IsExistName(entity.Id, BaseUtil.VarToStr(entity.Name)) == true)
            {
                return new ObjResult()
                           {
                               Msg = "充值套餐名称已经存在！",
                               Status = 0
                           };
            }
            // Existing schemes that are referenced elsewhere are locked: a reference that is not
            // approved blocks saving, and an approved reference blocks only when
            // IsSchemeReferredEffect also reports true. Approved references with no effect leave
            // the scheme editable.
            if (!entity.IsNewEntity)
            {
                if (RechargeSchemeBiz.Proxy.IsSchemeReferred(entity.Id) == true)
                {
                    if (RechargeSchemeBiz.Proxy.IsSchemeReferredAppoved(entity.Id) == true)
                    {
                        if (RechargeSchemeBiz.Proxy.IsSchemeReferredEffect(entity.Id) == true)
                        {
                            return new ObjResult()
                            {
                                Msg = "套餐已被引用，无法保存",
                                Status = 0
                            };
                        }
                    }
                    else
                    {
                        return new ObjResult()
                        {
                            Msg = "套餐已被引用，无法保存",
                            Status = 0
                        };
                    }
                }
            }

            // Card flag "0" details are checked row by row; gift goods (type "0") and counted
            // entries (type "2") have limits, while type "1" rows pass unchecked.
            if (entity.VipClsCardFlag == "0")
            {
                if (entity.Details != null && entity.Details.Count > 0)
                {
                    foreach (RechargeSchemeEntry one in entity.Details)
                    {
                        if (one.RechargeType == "0")
                        {
                            // UseCounter must be non-empty, match an optional sign followed by
                            // digits, and convert to 1..999. Example: "12" passes, "0" and "1000"
                            // fail the range, "abc" fails the pattern.
                            if (one.UseCounter == "" || !Regex.IsMatch(one.UseCounter.ToString(), @"^[+-]?\d*$") ||
                                BaseUtil.VarToInt(one.UseCounter.ToString()) <= 0 ||
                                BaseUtil.VarToInt(one.UseCounter.ToString()) > 999)
                            {
                                return new ObjResult()
                                {
                                    Msg = "勾选了赠送商品时，赠送数量必须1-999之间的整数。",
                                    Status = 0
                                };
                            }

                            // LimitQuantity is optional; when given it must be an integer in
                            // 1..99999.
                            if (!string.IsNullOrEmpty(one.LimitQuantity))
                            {
                                if (!Regex.IsMatch(one.LimitQuantity.ToString(), @"^[+-]?\d*$") ||
                                BaseUtil.VarToInt(one.LimitQuantity.ToString()) <= 0 ||
                                BaseUtil.VarToInt(one.LimitQuantity.ToString()) > 99999)
                                {
                                    return new ObjResult()
                                    {
                                        Msg = "全场限送数量必须1-99999之间的整数。",
                                        Status = 0
                                    };
                                }
                            }

                        }
                        if (one.RechargeType == "2")
                        {
                            if (one.UseCounter == "" || !Regex.IsMatch(one.UseCounter.ToString(), @"^[+-]?\d*$") ||
                                BaseUtil.VarToInt(one.UseCounter.ToString()) <= 0 ||
                                BaseUtil.VarToInt(one.UseCounter.ToString()) > 999)
                            {
                                return new ObjResult()
                                {
                                    Msg = "勾选了赠送计次商品时，赠送次数必须1-999之间的整数。",
                                    Status = 0
                                };
                            }
                        }
                    }

                }
            }
            // Card flag "1" needs at least one detail and an entity-level Validate above zero.
            if (entity.VipClsCardFlag == "1")
            {
                if ((entity.Details == null || entity.Details.Count == 0))
                {
                    return new ObjResult()
                    {
                        Msg = "充值类型为限期时充值套餐单必须有单据明细!",
                        Status = 0
                    };
                }
                if (BaseUtil.VarToInt(entity.Validate) <= 0)
                {
                    return new ObjResult()
                    {
                        Msg = "限期套餐限?内使用必须为大于0的整数。",
                        Status = 0
                    };
                }
            }
            // Card flag "2" needs at least one detail; OnSaveEntity relies on this when it spreads
            // RechargeAmt over the details.
            if (entity.VipClsCardFlag == "2")
            {
                if ((entity.Details == null || entity.Details.Count == 0) )
                {
                    return new ObjResult()
                    {
                        Msg = "充值类型为计次时充值套餐单必须有单据明细!",
                        Status = 0
                    };
                }
            }

            // When SendWay is "0" the SMS setting Sms_AllowSend_Flag is read; values "0" and "2"
            // block saving with their own messages, and any other value lets the check pass.
            if (entity.SendWay == "0")
            {
                string returnKey = BaseUtil.VarToStr(SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag").Value, "0");
                if (returnKey == "0")
                {
                    return new ObjResult()
                    {
                        Msg = "未开通短信服务，不能发送短信。",
                        Status = 0
                    };
                }
                else if (returnKey == "2")
                {
                    return new ObjResult()
                    {
                        Msg = "短信余额不足，不能发送短信。",
                        Status = 0
                    };
                }
            }

            // Gift tickets are checked only for card flag "0" with GiftTicketFlag set: a message
            // template is required and the gift list must be non-empty.
            if (entity.VipClsCardFlag == "0" && entity.GiftTicketFlag)
            {
                if (string.IsNullOrWhiteSpace(entity.MessageTemplate))
                {
                    return new ObjResult()
                    {
                        Msg = "请填写消息模版。",
                        Status = 0
                    };
                }
                var giftArray = entity.Gifts;
                if (giftArray != null && giftArray.Count > 0)
                {
                    var itemIds = "";
                    // Each gift needs a ticket class id and a GiftNumber above zero, checked in
                    // that order, so a missing class id is reported before a bad count.
                    for (int i = 0; i < giftArray.Count; i++)
                    {
                        var giftDic = new RechargeSchemeGift();
                        giftDic = giftArray.ElementAt(i);
                        itemIds = itemIds + giftDic.GiftTicketClsId + ";";

                        if (string.IsNullOrEmpty(giftDic.GiftTicketClsId))
                        {
                            return new ObjResult()
                            {
                                Msg = "礼券类别不能为空，请重新检查！",
                                Status = 0
                            };
                        }
                        else
                        {
                            if (BaseUtil.VarToInt(giftDic.GiftNumber) <= 0)
                            {
                                return new ObjResult()
                                {
                                    Msg = "张数必须为大于0的整数。",
                                    Status = 0
                                };
                            }
                        }
                        // Period flag "2" needs positive begin and valid day counts; flag "1"
                        // needs both dates, checked next; any other flag adds no date check.
                        if (giftDic.GiftValidPeriodFlag != "1")
                        {
                            if (giftDic.GiftValidPeriodFlag == "2")
                            {
                                if (BaseUtil.VarToInt(giftDic.GiftBeginValidDays.ToString()) <= 0)
                                {
                                    return new ObjResult()
                                    {
                                        Msg = "礼券发放开始有效天数无效，请填写大于0的整数。",
                                        Status = 0
                                    };
                                }
                                if (BaseUtil.VarToInt(giftDic.GiftValidDays.ToString()) <= 0)
                                {
                                    return new ObjResult()
                                    {
                                        Msg = "礼券发放结束有效天数无效，请填写大于0的整数。",
                                        Status = 0
                                    };
                                }
                            }
                        }
                        else
                        {
                            // A begin or end date whose text contains "1999-1-1" is rejected with
                            // the same message, whichever of the two it is.
                            if (giftDic.GiftBeginDate.ToString().IndexOf("1999-1-1") == -1)
                            {
                                if (giftDic.GiftEndDate.ToString().IndexOf("1999-1-1") == -1)
                                {
                                }
                                else
                                {
                                    return new ObjResult()
                                    {
                                        Msg = "请填写正确的起始时间段的时间。",
                                        Status = 0
                                    };
                                }
                            }
                            else
                            {
                                return new ObjResult()
                                {
                                    Msg = "请填写正确的起始时间段的时间。",
                                    Status = 0
                                };
                            }
                        }
                    }
                }
                else
                {
                    return new ObjResult()
                    {
                        Msg = "请添加礼券信息。",
                        Status = 0
                    };
                }
            }
            // Reaching here means no rule failed.
            return new ObjResult()
                       {
                           Msg = "",
                           Status = 1
                       };
        }

        /// <summary>
        /// Seeds a new scheme with the current user as operator and default values: card flag "0",
        /// SchemeStatus "0", no send way, no limits, zero amounts, Staging 1, and a message
        /// template whose bracketed placeholders are left as written.
        /// </summary>
        protected override void OnNewEntity(RechargeScheme entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;

            entity.PresentType = "0";// 赠送 类型
            entity.VipClsId = "";//会员类别Id
            entity.VipClsCardFlag = "0";// 充值类型
            entity.SendWay = null;// 领赠方式

            entity.ItemFlag = "0";//有无送券
            entity.IsStaging = false;
            entity.Islimit = false;
            entity.ItemLimitFlag = 0;
            entity.ItemBrandLimitFlag = 0;
            entity.ItemClsLimitFlag = 0;

            entity.IntegralType = "0";

            entity.Memo = "";
            entity.LimitTimes = 0;

            entity.MessageTemplate = "尊敬的会员，恭喜您获得[公司名称][门店名称][活动名称]，赠券[赠券张数]张，券号为[券号]，有效期为[有效期]，适用门店为[适用门店]。详情到店了解或咨询店面电话[店面电话]";
            entity.SchemeStatus = "0";// 套餐状态默认为正常

            entity.RechargeAmt = 0;
            entity.PresentAmt = 0;
            entity.Staging = 1;
            entity.PresentIntegral = 0;
            entity.IntegralType = "0";
        }

        /// <summary>
        /// Hook for entity loading; nothing is changed here for either new or existing schemes.
        /// </summary>
        protected override void OnLoadEntity(RechargeScheme entity)
        {
            if (!entity.IsNewEntity)
            {

            }
        }

        /// <summary>
        /// Prepares the scheme for storage and then stores it: assigns a sheet number to new
        /// schemes, derives flags and amounts from the details, rebuilds gift rows, calls the base
        /// save, and finally inserts or updates a GiftTicketActivityM record sharing the scheme's
        /// Id.
        /// </summary>
        protected override void OnSaveEntity(RechargeScheme entity)
        {
            // New schemes get their Id from MiscBiz.GetSheetNo with code "PT" and the user's organ
            // number, and the same code is stored in Type; the gift rows and the activity record
            // below depend on this Id.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PT", Sess.User.OrganNo);
                entity.Type = "PT";
            }
            // An empty card flag is treated as "0" for every later branch.
            if (string.IsNullOrEmpty(entity.VipClsCardFlag))
                entity.VipClsCardFlag = "0";
            entity.PresentIntegral = BaseUtil.VarToFloat(entity.PresentIntegral);

            // IsGeneralSendJCorXq is reset on each save and becomes true only for card flag "0"
            // with at least one type "1" or type "2" detail.
            entity.IsGeneralSendJCorXq = false;

            if (entity.VipClsCardFlag == "0" && entity.Details != null && entity.Details.Count > 0)
            {
                var details2 = entity.Details.Where(t => t.RechargeType == "2").ToList();
                var details1 = entity.Details.Where(t => t.RechargeType == "1").ToList();

                if ((details2 != null && details2.Count > 0) || (details1 != null && details1.Count > 0))
                {
                    entity.IsGeneralSendJCorXq = true;
                }
            }

            // Card flags "1" and "2" carry no cash or point gift, so both are zeroed before
            // CashFlag and IntegralFlag are derived below.
            if (entity.VipClsCardFlag == "1" || entity.VipClsCardFlag == "2")
            {
                entity.PresentAmt = 0 ;
                entity.PresentIntegral = 0;
                // For card flag "2" RechargeAmt is split across details in proportion to reference
                // price times UseCounter. Example: amount 100, details 10 x 3 and 20 x 1 give a
                // sum of 50 and shares 0.6 and 0.4, so SubAmt becomes 60 and 40 and ActualPrice
                // 60/3 = 20 and 40/1 = 40.
                if (entity.VipClsCardFlag == "2")
                {
                    var rechargeamt = BaseUtil.VarToFloat(entity.RechargeAmt);
                    double sumreferreatailprice = 0;
                    foreach (var one in entity.Details)
                    {
                        sumreferreatailprice = sumreferreatailprice + one.ReferReatailPrice * BaseUtil.VarToFloat(one.UseCounter);
                    }
                    // When the weighted sum is zero to four decimals no shares are computed, and
                    // ActualPrice and SubAmt keep their incoming values.
                    if (!BaseUtil.Dequal(sumreferreatailprice, 0, 4))
                    {
                        foreach (var one in entity.Details)
                        {
                            var aa = one.ReferReatailPrice * BaseUtil.VarToFloat(one.UseCounter) / sumreferreatailprice;
                            // A zero UseCounter keeps the row's ActualPrice but still sets SubAmt,
                            // which is then 0 because the row's share is 0.
                            if (BaseUtil.VarToFloat(one.UseCounter) != 0)
                                one.ActualPrice = BaseUtil.VarToFloat(rechargeamt * aa / BaseUtil.VarToFloat(one.UseCounter));
                            one.SubAmt = BaseUtil.VarToFloat(rechargeamt * aa);
                        }
                    }
                }
            }
            

            // CashFlag, IntegralFlag and ItemFlag are derived from the final amounts and detail
            // count, so they always match what is stored.
            if (BaseUtil.VarToFloat(entity.PresentAmt) > 0)
                entity.CashFlag = true;
            else
                entity.CashFlag = false;

            if (BaseUtil.VarToFloat(entity.PresentIntegral) > 0)
                entity.IntegralFlag = true;
            else
                entity.IntegralFlag = false;

            if (entity.Details != null && entity.Details.Count > 0)
                entity.ItemFlag = "1";
            else
                entity.ItemFlag = "0";

            // Item limits (KeyType "1") get the barcode of the item named by KeyValue; a KeyValue
            // that loads no item keeps its old barcode.
            if (entity.PresentAmtLimits != null && entity.PresentAmtLimits.Count > 0)
            {
                var itemLimits = entity.PresentAmtLimits.Where(t => t.KeyType == "1").ToList();
                if (itemLimits != null && itemLimits.Count > 0)
                {
                    foreach (var one in itemLimits)
                    {
                        string keyvalue = BaseUtil.VarToStr(one.KeyValue);

                        Item returnitem = ItemBiz.Proxy.Load(keyvalue);
                        if (returnitem != null)
                            one.KeyValueBarcode = returnitem.Barcode;
                    }
                }
            }

            // Card flag "0" schemes are saved with status "0" and PresentType "1", and Islimit is
            // cleared when no item, brand or class limit flag is set.
            if (entity.VipClsCardFlag == "0")
            {
                entity.SchemeStatus = "0";// 套餐状态默认为正常
                entity.PresentType = "1";
                if (entity.ItemClsLimitFlag == 0 && entity.ItemLimitFlag == 0 && entity.ItemBrandLimitFlag == 0)
                {
                    entity.Islimit = false;
                }

                // The gifts are copied first because the list is cleared below, and iterating a
                // cleared list would yield nothing to rebuild from.
                var returngifts = new List<RechargeSchemeGift>();
                foreach (var one in entity.Gifts)
                {
                    returngifts.Add(one);
                }
                if (returngifts != null && returngifts.Count > 0)
                {
                    // Stored gift rows for this scheme are deleted and fresh RechargeSchemeGift
                    // objects carrying SchemeId are added, so the saved set matches the page
                    // exactly.
                    entity.Gifts.Clear();
                    RechargeSchemeGiftsBiz.Proxy.DeleteEntry(entity.Id);
                    for (int i = 0; i < returngifts.Count; i++)
                    {
                        RechargeSchemeGift detail = new RechargeSchemeGift();
                        detail.SchemeId = entity.Id;
                        detail.GiftTicketClsId = returngifts.ElementAt(i).GiftTicketClsId;
                        detail.GiftNumber = returngifts.ElementAt(i).GiftNumber;
                        detail.GiftValidPeriodFlag = returngifts.ElementAt(i).GiftValidPeriodFlag;
                        detail.GiftBeginDate = returngifts.ElementAt(i).GiftBeginDate;
                        detail.GiftEndDate = returngifts.ElementAt(i).GiftEndDate;
                        detail.GiftBeginValidDays = returngifts.ElementAt(i).GiftBeginValidDays;
                        detail.GiftValidDays = returngifts.ElementAt(i).GiftValidDays;
                        // Period flag "2" turns day counts into dates from today: begin is today
                        // plus BeginValidDays - 1, end is today plus BeginValidDays + ValidDays -
                        // 2. Example: begin 3, valid 10 gives today+2 to today+11, ten days
                        // inclusive; begin 1 starts today.
                        if (detail.GiftValidPeriodFlag == "2")
                        {
                            var nowdate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                            detail.GiftBeginDate = DateTime.Parse(nowdate.AddDays((BaseUtil.VarToInt(detail.GiftBeginValidDays) - 1)).ToString("yyyy-MM-dd"));
                            detail.GiftEndDate = DateTime.Parse(nowdate.AddDays((BaseUtil.VarToInt(detail.GiftBeginValidDays) + BaseUtil.VarToInt(detail.GiftValidDays) - 2)).ToString("yyyy-MM-dd"));
                        }
                        // Period flag "1" keeps the chosen dates but moves the end to 23:59:59 so
                        // the whole last day counts.
                        if (detail.GiftValidPeriodFlag == "1")
                        {
                            detail.GiftEndDate = BaseUtil.VarToDate(BaseUtil.VarToStr(detail.GiftEndDate.ToString("yyyy-MM-dd")).Trim() + " 23:59:59");
                        }
                        entity.Gifts.Add(detail);
                    }
                }
            }

            // The activity record is written after the base save; its begin and end dates, class
            // id and valid days are fixed placeholders, while name and message template follow the
            // scheme.
            base.OnSaveEntity(entity);
            var rechargeTicket = new GiftTicketActivityM();
            rechargeTicket.Id = entity.Id;
            rechargeTicket.Name = entity.Name;
            rechargeTicket.ActivityType = "0";
            rechargeTicket.ActivityStatus = "0";
            rechargeTicket.ActivityBeginDate = System.Convert.ToDateTime("1999-01-01");
            rechargeTicket.ActivityEndDate = System.Convert.ToDateTime("1999-01-01");
            rechargeTicket.GiftTicketClsId = "";
            rechargeTicket.GiftValidDays = 0;
            rechargeTicket.GiftValidPeriodFlag = "0";
            rechargeTicket.MessageTemplate = entity.MessageTemplate;
            rechargeTicket.OperId = Sess.User.ID;
            rechargeTicket.OperDate = System.DateTime.Now;
            rechargeTicket.OperBranchId = Sess.User.OperBranchId;

            if (entity.IsNewEntity)
            {
                GiftTicketActivityMBiz.Proxy.Insert(rechargeTicket);
            }
            else
            {
                // Existing schemes may have no activity record yet, so its presence decides
                // between Update and Insert.
                if (GiftTicketActivityMBiz.Proxy.IsExistId(entity.Id))
                {
                    GiftTicketActivityMBiz.Proxy.Update(rechargeTicket);
                }
                else
                {
                    GiftTicketActivityMBiz.Proxy.Insert(rechargeTicket);
                }
            }
        }

        /// <summary>
        /// Deletion is refused with Status 0 whenever RechargeSchemeBiz.ValiteDelete returns a
        /// non-empty message, which is passed through as the reason.
        /// </summary>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult ret = new ObjResult();
            ret.Msg = RechargeSchemeBiz.Proxy.ValiteDelete(id);
            if (!string.IsNullOrEmpty(ret.Msg))
            {
                ret.Status = 0;
                return ret;
            }
            ret.Status = 1;
            return ret;
        }

        /// <summary>
        /// Sets a scheme's status to "2"; refused only when the scheme has effective references and
        /// its current status is "1". Otherwise the result reports whether UpdateSchemeStatus
        /// succeeded.
        /// </summary>
        [HttpPost]
        public ObjResult StopScheme(RechargeScheme entity)
        {
            ObjResult ret = new ObjResult { Status = 0, Msg = "" };
            if (RechargeSchemeBiz.Proxy.IsSchemeReferredEffect(entity.Id) == true)
            {
                if (RechargeSchemeBiz.Proxy.GetSchemeStatus(entity.Id) == "1")
                {
                    ret.Status = 0;
                    ret.Msg = "该套餐正在被使用,无法终止";
                    return ret;
                }
            }
            if (RechargeSchemeBiz.Proxy.UpdateSchemeStatus(entity.Id, "2") == true)
            {
                ret.Status = 1;
                ret.Msg = "终止成功";
                return ret;
            }
            ret.Status = 0;
            ret.Msg = "终止失败";
            return ret;
        }

        /// <summary>
        /// Reads the ';'-separated item ids from queryParam and the detail type and card flag from
        /// param, then fills an empty table built by GetTable with one row per item found.
        /// </summary>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // 得到数据
            string Ids = queryParam.Id;
            string sType = param.SType;
            string VipClsCardFlag = param.VipClsCardFlag;


            System.Data.DataTable ret = GetTable();

            return GetItemBySheetTypeTb(ret, Ids, sType, VipClsCardFlag);
        }

        /// <summary>
        /// Table-based twin of GetItemBySheetType: each id is looked up and found items become rows
        /// in dt; lookup messages are concatenated with no separator into Msg. Unlike
        /// GetItemBySheetType, empty segments such as the one after a trailing ';' are also sent to
        /// the lookup and no Sequence is written.
        /// </summary>
        protected ObjResult GetItemBySheetTypeTb(System.Data.DataTable dt, string Ids, string sType, string VipClsCardFlag)
        {
            StringBuilder errorsb = new StringBuilder();
            string[] returnarray = Ids.Split(';');
            foreach (string one in returnarray)
            {
                string returnmsg = "";
                // Detail type "0" looks items up with sort "0"; every other type uses "1".
                string aSort = sType.Equals("0") ? "0" : "1";// 如果是赠送商品 查询的是商品 否则是计次商品或者现金
                ItemProc oneItem = ItemBiz.Proxy.ItemByProc("PT", Sess.User.ID, Sess.User.OperBranchId,
                    Sess.User.OperBranchId, null, null, "", one, aSort, 0, out returnmsg);
                if (!string.IsNullOrEmpty(returnmsg) && returnmsg != "")
                {
                    errorsb.Append(returnmsg);
                    continue;
                }
                DataRow returnnew = dt.NewRow();
                returnnew["ItemId"] = oneItem.Id;
                returnnew["ItemId"] = oneItem.Id;
                returnnew["Barcode"] = oneItem.Barcode;
                returnnew["ItemName"] = oneItem.Name;
                returnnew["UnitId"] = oneItem.UnitId;
                returnnew["UnitName"] = oneItem.UnitName;
                returnnew["Size"] = oneItem.Size;

                // The reference retail price comes from the barcode unit when one exists, else
                // from the item record; if neither loads, the column stays unset.
                ItemBarcodeUnit Aitem = ItemBarcodeUnitBiz.Proxy.LoadByBarCode(oneItem.Barcode);
                if (Aitem != null)
                {
                    returnnew["ReferReatailPrice"] = Aitem.RetailPrice;
                }
                else
                {
                    var aItem = ItemBiz.Proxy.Load(oneItem.Id);
                    if (aItem != null)
                    {
                        returnnew["ReferReatailPrice"] = aItem.RetailPrice;
                    }
                }

                // Counted rows start with UseCounter "0" and gift rows with "1", matching the type
                // codes OnValidate checks; type "1" rows leave UseCounter unset.
                if (sType == "2")//如果是计次
                {
                    returnnew["UseCounter"] = "0";
                    returnnew["RechargeType"] = "2";
                }
                else if (sType == "1")//如果是代金卷
                {
                    returnnew["RechargeType"] = "1";
                }
                else if (sType == "0")//如果是赠送商品
                {
                    returnnew["UseCounter"] = "1";
                    returnnew["RechargeType"] = "0";
                }
                // ActualPrice is copied only for card flags other than "0"; card flag "2" saves
                // later recompute it from RechargeAmt.
                if (VipClsCardFlag != "0")
                {
                    returnnew["ActualPrice"] = oneItem.ActualPrice;
                }
                dt.Rows.Add(returnnew);
            }
            return new ObjResult
            {
                Msg = errorsb.ToString(),
                Data = dt
            };
        }

        /// <summary>
        /// Page action that turns ';'-separated item ids into new detail entries; Status is 1 when
        /// at least one item was found, else Status 0 with the not-found message. Lookup messages
        /// from individual ids are not returned.
        /// </summary>
        [HttpPost]
        public ObjResult GetDataFromIds(GridCondi con)
        {
            ObjResult ret = new ObjResult { Status = 0, Msg = "" };
            var returnDetails = new List<RechargeSchemeEntry>();
            string errorinfo = "";

            returnDetails = GetItemBySheetType(con.Ids, con.Type, con.VipClsCardFlag, errorinfo);

            if (returnDetails != null && returnDetails.Count > 0)
            {
                ret.Status = 1;
                ret.Data = returnDetails;
            }
            else
            {
                ret.Msg = "此商品不存在";
            }
            return ret;
        }

        /// <summary>
        /// Builds one RechargeSchemeEntry per non-empty id, with fields, price source and type
        /// defaults as in GetItemBySheetTypeTb, and numbers entries through Sequence.
        /// </summary>
        protected List<RechargeSchemeEntry> GetItemBySheetType(string Ids, string sType, string VipClsCardFlag, string errormsgs = "")
        {
            List<RechargeSchemeEntry> details = new List<RechargeSchemeEntry>();
            string[] items = Ids.Split(';');
            if (items == null || items.Length == 0)
                return details;
            int i = 0;
            StringBuilder errorsb = new StringBuilder();
            var returnarray = new RechargeSchemeEntry();
            foreach (string s in items)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    // The counter advances before the lookup, so failed ids still consume a
                    // number. Example: ids "A;B;C" with B failing give Sequence "1" and "3".
                    i++;
                    string returnmsg = "";
                    string aSort = sType.Equals("0") ? "0" : "1";// 如果是赠送商品 查询的是商品 否则是计次商品或者现金

                    ItemProc oneItem = ItemBiz.Proxy.ItemByProc("PT", Sess.User.ID, Sess.User.OperBranchId,
                            Sess.User.OperBranchId, null, null, "", s, aSort, 0, out returnmsg);
                    if (!string.IsNullOrEmpty(returnmsg) && returnmsg != "")
                    {
                        errorsb.Append(returnmsg);
                        continue;
                    }
                    // A new entry is created per item so each list element is a separate object.
                    returnarray = new RechargeSchemeEntry();
                    returnarray.ItemId = oneItem.Id;
                    returnarray.Barcode = oneItem.Barcode;
                    returnarray.ItemName = oneItem.Name;
                    returnarray.UnitName = oneItem.UnitName;
                    returnarray.Size = oneItem.Size;
                    // 得到价格
                    ItemBarcodeUnit Aitem = ItemBarcodeUnitBiz.Proxy.LoadByBarCode(oneItem.Barcode);
                    if (Aitem != null)
                    {
                        returnarray.ReferReatailPrice = Aitem.RetailPrice;
                    }
                    else
                    {
                        var aItem = ItemBiz.Proxy.Load(oneItem.Id);
                        if (aItem != null)
                        {
                            returnarray.ReferReatailPrice = aItem.RetailPrice;
                        }
                    }
                    returnarray.Sequence = i.ToString();

                    if (sType == "2")//如果是计次
                    {
                        returnarray.UseCounter = "0";
                        returnarray.RechargeType = "2";
                    }
                    else if (sType == "1")//如果是代金卷
                    {
                        returnarray.RechargeType = "1";
                    }
                    else if (sType == "0")//如果是赠送商品
                    {
                        returnarray.UseCounter = "1";
                        returnarray.RechargeType = "0";
                    }
                    if (VipClsCardFlag != "0")
                    {
                        returnarray.ActualPrice = oneItem.ActualPrice;
                    }
                    details.Add(returnarray);
                }
            }
            return details;
        }

        /// <summary>
        /// Creates the untyped table GetItemBySheetTypeTb fills; columns added by name alone are
        /// string columns, so assigned values are stored as text, and the names must match the keys
        /// used there.
        /// </summary>
        private System.Data.DataTable GetTable()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("ItemId");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("RechargeType");
            dt.Columns.Add("Sequence");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("SubAmt");
            dt.Columns.Add("ActualPrice");
            dt.Columns.Add("ReferReatailPrice");
            dt.Columns.Add("UseCounter");
            return dt;
        }
    }
}
