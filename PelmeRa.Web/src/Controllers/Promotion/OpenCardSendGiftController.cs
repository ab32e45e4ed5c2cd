/*
 * Backs the settings page for the open-card gift promotion, which grants gift tickets when a
 * member card is opened. GetInitData reads the on/off switch, the stored gift rows and the stored
 * send way, and returns them with a fixed message template. SaveData validates the posted gifts
 * and batch-saves them under scheme id OC00000001, then upserts the activity record with that id.
 * It saves the switch setting on every call. The send way is stored as a one-character code but
 * exchanged with the page as a two-character code, and GetSendMessageWay and SaveData convert
 * between the two.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.Promotion;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Models;
using PelmeRa.Web.Models.Promotion;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary>
    /// Page controller for this promotion, typed to the gift-ticket activity model; both actions
    /// read the current user from Sess.
    /// </summary>
    public class OpenCardSendGiftController : SheetPageController<PelmeRa.Model.Promotion.GiftTicketActivityM>
    {
        /// <summary>
        /// 功能菜单号
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0366";
        }

        /// <summary>
        /// 获取初始化数据
        /// </summary>
        /// <returns>返回权限属性集合，消息模板。对象结构PowerItem</returns>
        [HttpGet]
        public object GetInitData(string schemeid)
        {
            var id = schemeid;
            // Power is loaded first so the returned object carries the current user's permissions.
            Power = this.GetLoadPower();
            string messageTemplate = "尊敬的会员，恭喜您获得[公司名称][门店名称][活动名称]，赠券1张，券号为[券号]，有效期为[有效期]，适用门店为[适用门店]。详情到店了解或咨询店面电话[店面电话]"; //消息模板
            string sendMessageWay = "0";//发送方式
            DataTable dtGifts = new DataTable();//开卡赠送赠券
            bool isEnable = true;//是否启用

            // If the setting is missing for the user's organisation, isEnable keeps its default of
            // true.
            SysSetting item = SysSettingBiz.Proxy.LoadByKey("IsEnable_OpenCardSendGift", Sess.User.OrganNo);
            if (item != null)
            {
                isEnable = item.Value == "1";
            }

            // The switch decides which id is used: enabled reads the fixed scheme OC00000001,
            // disabled uses the marker NewMode.
            if (isEnable)
            {
                id = "OC00000001";
            }
            else
            {
                id = "NewMode";
            }

            //获取开卡赠送赠券
            if (!string.IsNullOrEmpty(id) && id != "NewMode")
            {
                // When disabled, the gifts are requested with an empty scheme id instead of a real
                // one.
                dtGifts = RechargeSchemeBiz.Proxy.GetRechargeSchemeGiftsBySchemeId(id);
            }
            else
            {
                dtGifts = RechargeSchemeBiz.Proxy.GetRechargeSchemeGiftsBySchemeId("");
            }

            //获取原本设置的发送方式
            if (GiftTicketActivityMBiz.Proxy.IsExistId("OC00000001"))
            {
                // Only the send way is read from the stored activity; if no activity exists the
                // page gets "0".
                var entity = GiftTicketActivityMBiz.Proxy.Load("OC00000001");
                sendMessageWay = GetSendMessageWay(entity.SendWay);
            }

            // The page receives an anonymous object: permissions, template, two-character send
            // way, gift rows and switch state.
            return new
            {
                Power = Power,
                MessageTemplate = messageTemplate,
                SendMessageWay = sendMessageWay,
                Gifts = dtGifts,
                IsEnable = isEnable
            };
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns>保存结果</returns>
        [AcceptVerbs("Post")]
        public ObjResult SaveData(PMOpenCardSendGift entity)
        {
            // Status stays 0 on every early return and is set to 1 only at the end, after both
            // saves.
            var result = new ObjResult() { Status = 0 };
            // When the promotion is disabled, validation, the gift save and the activity save are
            // all skipped, and only the switch below is written.
            if (entity.IsEnable)
            {

                if (string.IsNullOrWhiteSpace(entity.MessageTemplate))
                {
                    result.Msg = "请填写消息模版。";
                    return result;
                }

                // A send way starting with "1" ("10" or "11") needs the SMS flag checked: "0"
                // rejects as not opened, "2" rejects as no balance, and any other value passes.
                if (BaseUtil.VarToStr(entity.SendMessageWay, "0").StartsWith("1"))
                {
                    string value = BaseUtil.VarToStr(SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value, "0");
                    if (value == "0")
                    {
                        result.Msg = "未开通短信服务，不能发送短信。";
                        return result;
                    }
                    else if (value == "2")
                    {
                        result.Msg = "短信余额不足，不能发送短信。";
                        return result;
                    }
                }

                var gifts = entity.Gifts;

                try
                {
                    List<RechargeSchemeGift> itemJfs = new List<RechargeSchemeGift>();

                    if (gifts != null && gifts.Count > 0)
                    {
                        // Rows are grouped by scheme, ticket class and all validity fields. Fewer
                        // groups than rows means two identical tickets, which must be merged by
                        // raising the count. For example, 3 rows with 2 distinct keys are
                        // rejected.
                        var commands = gifts.GroupBy(a => new { a.SchemeId, a.GiftTicketClsId, a.GiftValidPeriodFlag, a.GiftBeginDate, a.GiftEndDate, a.GiftBeginValidDays, a.GiftValidDays });
                        if (gifts.Count > 1 && commands.Count() < gifts.Count)
                        {
                            result.Msg = "相同礼券，不能重复新增，请累加张数";
                            return result;
                        }

                        for (int item1 = 0; item1 < gifts.Count; item1++)
                        {
                            var rechargeScheme = new RechargeSchemeGift();
                            rechargeScheme = gifts.ElementAt(item1);
                            // FlowId is reset to 0 on every row before it goes into the batch
                            // insert.
                            rechargeScheme.FlowId = 0;

                            if (string.IsNullOrEmpty(rechargeScheme.GiftTicketClsId))
                            {
                                result.Msg = "礼券类别不能为空，请重新检查！";
                                return result;
                            }

                            // The count must be a signed-digit string that converts to more than
                            // 0, so 0 and negative numbers are rejected.
                            if (rechargeScheme.GiftNumber.ToString() == "" || !Regex.IsMatch(rechargeScheme.GiftNumber.ToString(), @"^[+-]?\d*$") || BaseUtil.VarToInt(rechargeScheme.GiftNumber.ToString()) <= 0)
                            {
                                result.Msg = "张数必须为大于0的整数。";
                                return result;
                            }

                            // Flag "1" uses fixed dates, and a start or end whose text contains
                            // "1999-1-1" is rejected. Flag "2" uses day offsets, and both offsets
                            // must be positive integers.
                            if (rechargeScheme.GiftValidPeriodFlag == "1")
                            {
                                if (rechargeScheme.GiftBeginDate.ToString().IndexOf("1999-1-1") != -1 || rechargeScheme.GiftEndDate.ToString().IndexOf("1999-1-1") != -1)
                                {
                                    result.Msg = "请填写正确的起始时间段的时间。";
                                    return result;
                                }
                            }
                            else if (rechargeScheme.GiftValidPeriodFlag == "2")
                            {
                                if (rechargeScheme.GiftBeginValidDays.ToString() == "" || !Regex.IsMatch(rechargeScheme.GiftBeginValidDays.ToString(), @"^[+-]?\d*$") || BaseUtil.VarToInt(rechargeScheme.GiftBeginValidDays.ToString()) <= 0)
                                {
                                    result.Msg = "礼券发放开始有效天数无效，请填写大于0的整数。";
                                    return result;
                                }
                                if (rechargeScheme.GiftValidDays.ToString() == "" || !Regex.IsMatch(rechargeScheme.GiftValidDays.ToString(), @"^[+-]?\d*$") || BaseUtil.VarToInt(rechargeScheme.GiftValidDays.ToString()) <= 0)
                                {
                                    result.Msg = "礼券发放结束有效天数无效，请填写大于0的整数。";
                                    return result;
                                }
                            }

                            // Every row is forced onto the fixed scheme id, whatever SchemeId the
                            // page sent.
                            rechargeScheme.SchemeId = "OC00000001";

                            if (rechargeScheme.GiftValidPeriodFlag == "2")
                            {
                                // Parsing the formatted date drops the time of day, so the offsets
                                // count whole days from midnight today.
                                DateTime today = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                                // The start is today plus the begin days minus 1, and the end adds
                                // the valid days minus 2. For example, with begin days 1 and valid
                                // days 30, the ticket is valid from today to today+29, which is 30
                                // days inclusive.
                                rechargeScheme.GiftBeginDate = DateTime.Parse(today.AddDays(BaseUtil.VarToInt(rechargeScheme.GiftBeginValidDays) - 1).ToString("yyyy-MM-dd"));
                                rechargeScheme.GiftEndDate = DateTime.Parse(today.AddDays(BaseUtil.VarToInt(rechargeScheme.GiftBeginValidDays) + BaseUtil.VarToInt(rechargeScheme.GiftValidDays) - 2).ToString("yyyy-MM-dd"));
                            }
                            // All rows are collected before any write, so a validation failure
                            // returns before anything is inserted.
                            itemJfs.Add(rechargeScheme);
                        }

                        //执行批量保存
                        RechargeSchemeGiftsBiz.Proxy.Insert2(itemJfs);
                    }
                    else
                    {
                        result.Msg = "请添加礼券信息。";
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the checks or from the batch insert end here, and the
                    // activity record and switch are not saved.
                    result.Msg = "保存失败：" + ex.Message;
                    return result;
                }

                // The activity uses fixed values for id, name, type, status and date range. The
                // send way is mapped "10"→"0", "01"→"1", "11"→"2", and any other value becomes an
                // empty string.
                var entityGift = new GiftTicketActivityM()
                {
                    Id = "OC00000001",
                    Name = "开卡赠券",
                    Remark = "开卡赠券",
                    ActivityType = "3",
                    ActivityStatus = "0",
                    ActivityBeginDate = BaseUtil.VarToDate("2000-01-01"),
                    ActivityEndDate = BaseUtil.VarToDate("2050-12-31"),
                    GiftTicketClsId = "",
                    GiftValidDays = 0,
                    GiftValidPeriodFlag = "0",
                    SendWay = entity.SendMessageWay == "10" ? "0" : entity.SendMessageWay == "01" ? "1" : entity.SendMessageWay == "11" ? "2" : "",
                    OperId = Sess.User.ID,
                    OperDate = DateTime.Now,
                    OperBranchId = Sess.User.OperBranchId,
                    MessageTemplate = entity.MessageTemplate
                };


                // Upsert keyed on the fixed id, so repeated saves overwrite the same activity
                // record.
                if (GiftTicketActivityMBiz.Proxy.IsExistId(entityGift.Id))
                {
                    GiftTicketActivityMBiz.Proxy.Update(entityGift);
                }
                else
                {
                    GiftTicketActivityMBiz.Proxy.Insert(entityGift);
                }
            }

            #region 保存开关状态

            // The switch is written as "1" or "0", which is the value GetInitData compares against
            // "1".
            var setting = new SysSetting()
            {
                Id = "IsEnable_OpenCardSendGift",
                Name = "是否启用开卡赠券",
                Value = entity.IsEnable ? "1" : "0"
            };

            SysSettingBiz.Proxy.SaveSet(setting);

            #endregion


            result.Msg = "保存成功。";
            result.Status = 1;

            return result;
        }

        private string GetSendMessageWay(string sendWay)
        {
            // Reverse of the mapping in SaveData: "0"→"10", "1"→"01", "2"→"11". Any other stored
            // value, including an empty string, gives "00".
            string result = "00";
            if (sendWay == "0")
            {
                result = "10";
            }
            else if (sendWay == "1")
            {
                result = "01";
            }
            else if (sendWay == "2")
            {
                result = "11";
            }

            return result;
        }
        
    }
}
