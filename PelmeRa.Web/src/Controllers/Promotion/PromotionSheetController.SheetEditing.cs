/*
 * Prepares, validates and saves promotion sheets, and approves, copies and deletes them. New
 * sheets get their defaults from the Set helpers, which read the first row of a DataTable and fall
 * back to fixed values. SavePromotion runs CheckData first. It then turns the form's ';'-separated
 * branch and VIP class lists into a stored ',x,y,' form, normalizes dates, times, flags and gift
 * windows, numbers the detail lines, and inserts or updates the sheet with its outside items,
 * class grants and month days. SetBranchId, SetVipClsId, SetBeginTime and SetWeekDayChecks reverse
 * those conversions, so stored and form formats must change together.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Hosting;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Promotion
{
    public partial class PromotionSheetController : SheetPageController<PromotionM>
    {
        /// <summary>
        /// 添加时发生
        /// </summary>
        protected override void OnNewEntity(PromotionM mod)
        {
            // Dt is created empty and never filled, so every Set helper below takes its no-row
            // path. Id and Memo come back empty, OperName is the current user's name, the dates
            // run from today to one month ahead, all seven weekdays are on, and the times are
            // 00:00 to 23:59.
            DataTable Dt = new DataTable();
            mod.Id = SetSheedId(Dt);
            mod.OperName = SetOperName(Dt);

            mod.BranchId = SetBranchId(Dt);
            mod.BranchName = BaseUtil.VarToStr(mod.BranchName);
            mod.VipClsId = SetVipClsId(Dt);
            // With VipClsId empty, Trim(';').Split(';') yields a single empty element, and that is
            // what GetPickNamesByIds3 receives.
            mod.VipClsName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("VipCls", "Name", mod.VipClsId.Trim(';').Split(';'));
            mod.BeginDate = Convert.ToDateTime(SetBeginDate(Dt));
            mod.EndDate = Convert.ToDateTime(SetEndDate(Dt));
            // Formatting as yyyy-MM-dd and parsing back drops any time of day and leaves midnight
            // of the same day; SavePromotion repeats this step.
            mod.BeginDate = Convert.ToDateTime(mod.BeginDate.ToString("yyyy-MM-dd"));
            mod.EndDate = Convert.ToDateTime(mod.EndDate.ToString("yyyy-MM-dd"));
            mod.WeekdayStr = SetWeekDayChecks(Dt);
            mod.BeginTime = SetBeginTime(Dt);
            mod.EndTime = SetEndTime(Dt);
            mod.OperDate = DateTime.Now;
            mod.Memo = SetMemo(Dt);
            //店内会员打折
            mod.VipDiscountFlag = SetVipDiscountFlag(Dt);
            // SetPromotionMode and SetPromotionFun index Rows[0] without checking the row count.
            // On this empty table the exception is swallowed, so both fields become empty strings.
            mod.PromotionModel = SetPromotionMode(Dt);
            mod.PromotionFun = SetPromotionFun(Dt);
            // With no row, setApproveDate returns default(DateTime), so the approve date becomes
            // the DateTime minimum after the same date-only round trip.
            mod.ApproveDate = Convert.ToDateTime(setApproveDate(Dt).ToString("yyyy-MM-dd"));
            mod.ApproveOperName = setApproveOperName(Dt);
            //活动名称
            mod.ActivityName = SetActivityName(Dt);
            //初始化"全部机构"标记
            mod.BranchFlag = "1";
            //若为空 初始化为0
            if (string.IsNullOrEmpty(mod.BranchId))
            {
                // SetBranchId returns an empty string when there are no rows, so on this empty
                // table this branch runs on every call and the flag ends as "0". SavePromotion
                // sets it back to "1" once branches are chosen.
                mod.BranchFlag = "0";
            }

            //默认否历史会员生效
            if (Dt.Rows.Count > 0)
            {
                // Only a loaded row supplies PromotionFlag. A new sheet starts at "0", which
                // SavePromotion turns into a single "*" VIP class grant.
                mod.PromotionFlag = Dt.Rows[0]["PromotionFlag"].ToString();
            }
            else
            {
                mod.PromotionFlag = "0";
            }

            //默认有会员等级，则指定等级适用
            if (!string.IsNullOrEmpty(mod.VipClsId))
            {
                // Any VIP class list overrides the flag to "1". That is the mode in which
                // SavePromotion writes one grant row per listed class.
                mod.PromotionFlag = "1";
            }
            mod.ApproveFlag = false;
            mod.FoldedFlag = "0";

            mod.PromotionAmtFlag = "0";
            mod.MultiplicateFlag = "0";
            mod.PresentFlag = "0";
            // GetPromotionFlagList runs after every flag above is set, so it sees these defaults.
            GetPromotionFlagList(mod);

            //默认是所有会员
            mod.VipBirthdayFlag = "0";
            // Only when the user changes this to "2" while VipBirthdayFlag is "1" does
            // SavePromotion store the combined value "2".
            mod.VipBirthdayFlag1 = "1";
        }

        //判断商品参与促销
        public string IsExistPromotionItem(PromotionM mod)
        {
            // Builds a warning that lists, for each detail item, the promotions that already
            // contain it. It does not block saving: SavePromotion returns it as Msg.
            var DetailList = mod.Details;
            //检测是否存在已有优惠促销的
            var pmMsg = "";

            var branchId = mod.BranchId;
            if (!string.IsNullOrEmpty(branchId))
            {
                // Converts the form list to the comma form the query takes, e.g. "B01;B02" becomes
                // ",B01,B02". Leading ';' characters are dropped first, so the result starts with
                // a single comma.
                branchId = "," + branchId.TrimStart(';').Replace(';', ',');
            }
            else
            {
                branchId = "";
            }
            foreach (var pmItem in DetailList)
            {
                // One query runs per detail line, with the item id and the branch list, or an
                // empty string when no branch is chosen.
                DataTable dtHasPromInfo = PromotionMBiz.Proxy.GetPromotionInfoByItemId(BaseUtil.VarToStr(pmItem.ItemId), branchId);
                if (dtHasPromInfo != null && dtHasPromInfo.Rows.Count > 0)
                {
                    var pmDetail = "";
                    var tmpItemID = "";
                    var tmpPromID = "";
                    // Promotion ids are joined with commas, while tmpItemID keeps only the last
                    // row's ItemId. Rows with Id P1 and P2 give "P1,P2,", which the trim below
                    // turns into "P1,P2".
                    for (var i = 0; i < dtHasPromInfo.Rows.Count; i++)
                    {
                        tmpItemID = BaseUtil.VarToStr(dtHasPromInfo.Rows[i]["ItemId"]);
                        tmpPromID = tmpPromID + BaseUtil.VarToStr(dtHasPromInfo.Rows[i]["Id"]) + ",";
                    }
                    if (tmpPromID.Length > 0)
                    {
                        tmpPromID = tmpPromID.Substring(0, tmpPromID.Length - 1);
                    }
                    pmDetail = "商品" + tmpItemID + "已存在促销：" + tmpPromID + "。";

                    // Messages for different items are joined with no separator beyond each
                    // message's closing full stop.
                    pmMsg = pmMsg + pmDetail;
                }
            }

            return pmMsg;
        }

        /// <summary>
        /// 保存时检查商品是否允许促销(AllowPromotionFlag)
        /// </summary>
        /// <param name="mod"></param>
        /// <returns></returns>
        public string IsExistAllowPromotionFlag(PromotionM mod)
        {
            // Collects every detail item whose loaded record has AllowPromotionFlag false. Lines
            // with an empty ItemId, or whose item does not load, are skipped rather than reported.
            // CheckData and OnApprove both treat an empty return as a pass.
            var detailList = mod.Details;
            var pmMsg = "";
            foreach (var pmItem in detailList)
            {
                if (!string.IsNullOrEmpty(pmItem.ItemId))
                {
                    var item = ItemBiz.Proxy.Load(pmItem.ItemId);
                    if (item != null)
                    {
                        if (!item.AllowPromotionFlag)
                        {
                            var msg = "";
                            msg = "商品" + pmItem.ItemId + "，";
                            pmMsg += msg;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(pmMsg))
            {
                // The closing advice is added only when at least one item was listed, so a sheet
                // that passes still yields an empty string.
                pmMsg += "请先在档案中启用允许参与促销。";
            }
            return pmMsg;
        }

        [HttpPost]
        public object IsExistPromotion(PromotionM mod)
        {
            return "";
        }

        //判断是否存在相同的促销活动名称
        public bool IsExistPromotionName(PromotionM mod)
        {
            var b = false;
            // Searches for another sheet with the same trimmed ActivityName. The filter excludes
            // the sheet's own Id (an empty Id for a new sheet) and doubles single quotes so that
            // each value stays inside its SQL string literal.
            var bs = PromotionMBiz.Proxy;
            EntityParams ep = new EntityParams();
            ep.SqlFilter = " a.Id<>'" + (mod.Id ?? "").Replace("'", "''") + "' and ActivityName='" + mod.ActivityName.Trim().Replace("'", "''") + "' ";
            var l = bs.SearchByParams(ep);
            if (l != null)
            {
                // The name counts as taken when SearchByParams returns a non-null result.
                b = true;
            }
            return b;
        }

        /// <summary>
        /// Runs the blocking save checks in this order: branch list length, items allowed in
        /// promotions, activity name length, memo length. It returns at the first failure with
        /// Status 0 and that failure's message. If all pass, Status becomes 1 and Msg stays empty,
        /// because the passing item check returned an empty string.
        /// </summary>
        ObjResult CheckData(PromotionM entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            // A BranchId longer than 4000 characters fails unless BranchFlag is "0". OnApprove
            // repeats this test on the stored sheet.
            if (entity.BranchFlag != "0" && !string.IsNullOrEmpty(entity.BranchId) && entity.BranchId.Length > 4000)
            {
                result.Msg = "选择的机构较多，请重新选择";
                return result;
            }

            result.Msg = IsExistAllowPromotionFlag(entity);
            if (!string.IsNullOrEmpty(result.Msg))
            {
                result.Msg = "保存失败：" + result.Msg;
                return result;
            }

            //长度30个汉字
            if (!WebUI.LenValidate(entity.ActivityName, 60))
            {
                result.Msg = "活动名称不能超过30个汉字";
                return result;
            }
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注不能超过50个汉字";
                return result;
            }

            result.Status = 1;
            return result;
        }
        //保存促销
        public ObjResult SavePromotion(PromotionM entity)
        {
            // CheckData's result replaces this value at once. On success Status stays 1 unless the
            // catch below sets it to 0.
            ObjResult result = new ObjResult() { Status = 1, Msg = "" };

            result = CheckData(entity);
            if (result.Status == 0)
            {
                return result;
            }
            // The existing-promotion warning is computed before saving but does not stop the save;
            // it becomes the returned Msg.
            var msg = IsExistPromotionItem(entity);
            string pid = string.Empty;
            try
            {
                var branchId = entity.BranchId;
                var vipclsId = entity.VipClsId;
                // Example: "B01;B02" becomes "B01;B02;", and ";B01;B02;" is searched for ";ALL;".
                // Wrapping the list in semicolons makes ALL match only as a whole entry. On a
                // match, branchId and entity.BranchId are cleared, so the branch block below is
                // skipped and BranchId is stored empty.
                if (branchId.Length > 0)
                {
                    if (!branchId.EndsWith(";"))
                    {
                        branchId += ";";
                    }
                    if ((";" + branchId).Contains(";ALL;"))
                    {
                        branchId = "";
                        entity.BranchId = branchId;
                    }
                }
                // VIP class ids get the same trailing ';', so "V1;V2" is later stored as
                // ",V1,V2,". SetVipClsId reverses this.
                if (vipclsId.Length > 0 && !vipclsId.EndsWith(";"))
                {
                    vipclsId += ";";
                }

                var claimGifts = entity.PromotionWayStr;
                if (claimGifts != null)
                {
                    // Spaces and newlines are removed before ';' is changed to ','. For example,
                    // "a; b" is stored as ",a,b", with a leading comma only.
                    claimGifts = claimGifts.Replace(" ", "").Replace("\n", "");
                }

                string sheetid = entity.Id;
                entity.Type = "PX"; //单据类型

                // A sheet without an Id is new and gets a fresh PX number for the user's organ.
                // sheetid keeps the incoming value, so the insert-or-update choice below still
                // knows the sheet was new.
                entity.Id = string.IsNullOrEmpty(sheetid) ? DataBiz<MiscBiz>.Proxy.GetSheetNo(entity.Type, Sess.User.OrganNo) : sheetid;    //流水号
                if (!string.IsNullOrEmpty(branchId))
                {
                    // The stored form has commas at both ends: "B01;B02;" becomes ",B01,B02,", and
                    // SetBranchId reverses it. BranchName is rebuilt from the same ids with the
                    // outer commas trimmed.
                    entity.BranchId = "," + branchId.TrimStart(';').Replace(';', ',');
                    entity.BranchFlag = "1";
                    entity.BranchName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name", entity.BranchId.Trim(',').Split(','));
                }
                if (!string.IsNullOrEmpty(vipclsId))
                {
                    entity.VipClsId = "," + vipclsId.TrimStart(';').Replace(';', ',');
                }
                if (!string.IsNullOrEmpty(claimGifts))
                {
                    entity.PromotionWayStr = "," + claimGifts.Replace(';', ',');
                }

                entity.PromotionWay = BaseUtil.VarToStr(entity.PromotionWay, "0");    //领取方式             

                //若上面全置为0，则“按周选择日期”必须选择
                if (entity.WeekdayStr == "0000000")
                {
                    // SetWeekDayChecks shows "0000000" when WeekdayFlag is "1". Here an
                    // all-unchecked week is stored as every day with WeekdayFlag set, so the two
                    // methods round-trip.
                    entity.WeekdayStr = "1111111";
                    entity.WeekdayFlag = true;
                }

                if (new string[] { "57", "60", "61", "62" }.Contains(entity.PromotionFun))
                {
                    // DiffItemNotCumuFlag is kept, defaulting to "0", only for function codes 57,
                    // 60, 61 and 62; every other code forces "0".
                    entity.DiffItemNotCumuFlag = BaseUtil.VarToStr(entity.DiffItemNotCumuFlag, "0");
                }
                else
                {
                    entity.DiffItemNotCumuFlag = "0";
                }

                if (entity.PresentFlag == "2")
                {
                    // This test runs before PresentFlag is defaulted further down, so only an
                    // explicitly posted "2" gives PresentChooseNum its default of "1".
                    entity.PresentChooseNum = BaseUtil.VarToStr(entity.PresentChooseNum, "1");
                }
                // Dates lose their time part and times lose their colon, e.g. "08:30" is stored as
                // "0830". SetBeginTime and SetEndTime put the colon back at index 2.
                entity.BeginDate = Convert.ToDateTime(entity.BeginDate.ToString("yyyy-MM-dd"));
                entity.EndDate = Convert.ToDateTime(entity.EndDate.ToString("yyyy-MM-dd"));
                entity.BeginTime = entity.BeginTime.Replace(":", "");
                entity.EndTime = entity.EndTime.Replace(":", "");

                entity.OperDate = DateTime.Now;
                
                entity.ShresholdAmt = BaseUtil.VarToFloat(entity.ShresholdAmt);
                entity.Discount = BaseUtil.VarToFloat(entity.Discount);
                entity.ProfitAmt = BaseUtil.VarToFloat(entity.ProfitAmt);
                // Each save leaves the sheet unapproved. SetDetails later copies this flag onto
                // every detail line, so it must be set before that call.
                entity.EffectFlag = false; //未审核

                entity.OperId = Sess.User.ID;
                entity.OperBranchId = Sess.User.OperBranchId;

                //是否整单促销，这个弃用了，影响已审核的促销导入下载不能修改
                entity.WholeFlag = "1";//默认选中

                entity.PromotionAmtFlag = BaseUtil.VarToStr(entity.PromotionAmtFlag, "0");    //折扣、固定价促销 按购买金额促销
                entity.MultiplicateFlag = BaseUtil.VarToStr(entity.MultiplicateFlag, "0");    //多重促销
                entity.PresentFlag = BaseUtil.VarToStr(entity.PresentFlag, "0");    //赠送方式
                entity.VipBirthdayFlag = BaseUtil.VarToStr(entity.VipBirthdayFlag, "0");    //会员生日促销

                // Birthday mode "1" together with the second choice "2" is stored as the single
                // value "2". Any other combination keeps VipBirthdayFlag as posted, or "0" when it
                // is empty.
                if (entity.VipBirthdayFlag == "1" && entity.VipBirthdayFlag1 == "2")    //生日促销，会员生日当天促销
                {
                    entity.VipBirthdayFlag = "2";
                }
                //商品领取券，赠送券
                if (new string[] { "22", "43", "44", "45", "46", "47", "48", "49", "58", "59" }.Contains(entity.PromotionFun))
                {                                                                                                                                                                                          
                    // For gift and coupon function codes, each gift's validity window is set
                    // according to GiftValidPeriodFlag. Gifts with any other flag value keep their
                    // posted dates.
                    List<PromotionGifts> lst = new List<PromotionGifts>();
                    lst = entity.Gifts;
                    if (lst != null && lst.Count > 0)
                    {
                        foreach (PromotionGifts t in lst)
                        {
                            if (t.GiftValidPeriodFlag == "0")
                            {
                                // Flag "0" gets the fixed window written here, not an open-ended
                                // range.
                                t.GiftBeginDate = Convert.ToDateTime("2000-01-01");
                                t.GiftEndDate = Convert.ToDateTime("2050-12-31");
                            }
                            else if (t.GiftValidPeriodFlag == "1")
                            {
                                // Flag "1" keeps the chosen dates and reduces the end to its date
                                // part.
                                t.GiftBeginDate = BaseUtil.VarToDate(t.GiftBeginDate);
                                t.GiftEndDate = BaseUtil.VarToDate(t.GiftEndDate.ToString("yyyy-MM-dd"));
                            }
                            else if (t.GiftValidPeriodFlag == "2")
                            {
                                t.GiftValidDays = BaseUtil.VarToInt(t.GiftValidDays);
                                t.GiftBeginValidDays = BaseUtil.VarToInt(t.GiftBeginValidDays);
                                // Flag "2" counts from today, with day 1 being today.
                                // GiftBeginValidDays 1 and GiftValidDays 7 give today through
                                // today plus 6, which is seven days inclusive. GiftBeginValidDays
                                // 3 moves both ends two days later.
                                t.GiftBeginDate = DateTime.Parse(System.DateTime.Now.Date.AddDays(t.GiftBeginValidDays - 1).ToString("yyyy-MM-dd"));
                                t.GiftEndDate = DateTime.Parse(System.DateTime.Now.AddDays(t.GiftBeginValidDays + t.GiftValidDays - 2).ToString("yyyy-MM-dd"));
                            }
                        }
                    }
                }

                //不精准
                entity.PeriodFlag = false;

                entity.LimitedTimes = BaseUtil.VarToStr(entity.LimitedTimes, "");

                // SetDetails must run after entity.Id is final and EffectFlag is set, because it
                // stamps both onto each detail line. It also numbers details and rule lines in one
                // shared sequence.
                SetDetails(entity.Id, entity.BeginDate, entity.EndDate, entity, entity.Details, entity.RuleDetails);

                //阶梯促销，设置规则明细的SheetId、Sequence
                if (new string[] { "51", "52", "53", "54", "55", "57", "58", "59", "60", "61", "62", "63", "64" }.Contains(entity.PromotionFun))
                {
                    var lstRangeWhys = entity.RuleDetails;
                    if (lstRangeWhys != null && lstRangeWhys.Count > 0)
                    {
                        for (int i = 0; i < lstRangeWhys.Count; i++)
                        {
                            lstRangeWhys[i].SheetId = entity.Id;
                            lstRangeWhys[i].Sequence = i;
                        }
                    }
                }

                List<SheetVipClsGrant> vipclslist = new List<SheetVipClsGrant>();
                // PromotionFlag "0" or "3" writes one grant with VipClsId "*". Flag "1" or "4"
                // writes one grant per id in the comma form built above and skips the empty pieces
                // from the outer commas, so ",V1,V2," gives V1 and V2. Any other flag writes no
                // grant.
                if (entity.PromotionFlag == "0" || entity.PromotionFlag == "3")
                {
                    var t = new SheetVipClsGrant();
                    t.SheetId = entity.Id;
                    t.SheetType = "PX";
                    t.VipClsId = "*";
                    entity.VipClsDetails.Add(t);
                }
                else
                {
                    if (entity.PromotionFlag == "1" || entity.PromotionFlag == "4") //按指定等级、剔除指定等级
                    {
                        var arr = entity.VipClsId.Split(',');
                        for (var i = 0; i < arr.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(arr[i]))
                            {
                                var t = new SheetVipClsGrant();
                                t.SheetId = entity.Id;
                                t.SheetType = "PX";
                                t.VipClsId = arr[i];
                                entity.VipClsDetails.Add(t);
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(entity.PresentChooseNum))
                {
                    // An empty choose count is stored as null, not as an empty string.
                    entity.PresentChooseNum = null;       //任选件数
                }
                // The outside-item text holds "ItemId,Barcode" pairs separated by ';';
                // InsertOutsideItemsToPromtion parses it.
                var bd = entity.PromotionOutsideItem;
                //同时插入字段,分批插入,插入促销单商品档
                if (string.IsNullOrEmpty(sheetid))
                {
                    // A new sheet is inserted first. Its outside items are added only when the
                    // trimmed text is longer than one character.
                    PromotionMBiz.Proxy.Insert(entity);
                    //按明细插入商品。

                    if (bd.Trim().Length > 1)
                    {
                        //按明细插入商品档
                        InsertOutsideItemsToPromtion(entity.Id, bd);
                    }
                }
                else
                {
                    // An existing sheet's outside items are replaced: the old rows are deleted,
                    // and new ones are inserted only if DeleteOutSideItems returns zero or more.
                    // With empty text the old rows are just deleted.
                    PromotionMBiz.Proxy.Update(entity);

                    //做特殊处理旧的直接删除，添加新的
                    if (bd.Trim().Length > 0)
                    {
                        int result1 = PromotionMBiz.Proxy.DeleteOutSideItems(entity.Id);
                        if (result1 >= 0)
                        {
                            //按明细插入商品档
                            InsertOutsideItemsToPromtion(entity.Id, bd);
                        }
                    }
                    else
                    {
                        PromotionMBiz.Proxy.DeleteOutSideItems(entity.Id);
                    }
                }

                var classifyDetailList = entity.Details;

                var pd = new List<PromotionDay>(); //指定月份

                // Day-of-month mode clears the weekday mask on the entity and turns MonthDays into
                // PromotionDay rows. "1,15," gives days "1" and "15", and empty pieces are
                // skipped. In any other mode pd stays empty.
                if (entity.PromotionDayFlag == "1")
                {
                    entity.WeekdayStr = "0000000";
                    var tmpmonthdays = entity.MonthDays;
                    if (tmpmonthdays.Length > 0)
                    {
                        var monthdays = tmpmonthdays.Split(',');
                        foreach (var o in monthdays)
                        {
                            if (!string.IsNullOrEmpty(o))
                            {
                                var t = new PromotionDay();
                                t.SheetId = entity.Id;
                                t.Day = o;
                                pd.Add(t);
                            }
                        }
                    }
                }

                // AddEntry receives the detail lines together with the month-day rows, keyed by
                // the final sheet Id.
                PromotionMBiz.Proxy.AddEntry(classifyDetailList, pd, entity.Id);

                pid = entity.Id;
            }
            catch (Exception e)
            {
                // Any failure inside the try is only logged: Data becomes "0" and Status 0. The
                // log line and Msg below are still produced.
                SysUtil.ExecLog("保存促销单据", e.Message);
                pid = "0";
                result.Status = 0;
            }

            // These lines run on success and on a caught failure alike. In both cases Msg is the
            // existing-promotion warning, which is empty when no item clashes.
            Share.Log("促销单", "保存促销单：" + entity.Id);
            result.Data = pid;
            result.Msg = msg;
            return result;

        }
        //按明细插入商品档
        private void InsertOutsideItemsToPromtion(string sheetId, string OutsideInfo)
        {
            try
            {
                // Example: "I1,B1;I2,B2;" yields two rows with sequence numbers 1 and 2, and empty
                // pieces do not advance the counter. A non-empty piece without a comma makes
                // Split(',')[1] throw, and the rethrow reaches SavePromotion's catch.
                if (OutsideInfo.Trim().Length > 1)
                {
                    string[] SplitInfo = OutsideInfo.Split(';');
                    int SequenceNum = 0;
                    foreach (var Item in SplitInfo)
                    {
                        if (Item.Trim().Length > 0)
                        {
                            SequenceNum++;
                            string ItemId = Item.Split(',')[0].ToString().Trim();
                            string BarCode = Item.Split(',')[1].ToString().Trim();
                            PromotionMBiz.Proxy.InsertPromotionOutsideItems(sheetId, ItemId, BarCode, SequenceNum);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Stamps the sheet Id and a running sequence onto each detail line, then continues the
        /// same counter over the rule lines. PromotionModel "1" forces every line's PromotionFlag
        /// to "1" and "2" forces "0"; any other model keeps the line's own flag, defaulting to "1".
        /// Flag defaults to "1", and a null Barcode becomes an empty string.
        /// </summary>
        public void SetDetails(string SheetId, DateTime beginDate, DateTime EndDate, PromotionM entity, List<PromotionEntry> Details, List<PromotionRulesEntry> RuleDetails)
        {
            int n = 0;
            foreach (var item in Details)
            {
                item.SheetId = SheetId;
                item.Sequence = n++;
                if (entity.PromotionModel == "1")
                {
                    item.PromotionFlag = "1";
                }
                else if (entity.PromotionModel == "2")
                {
                    item.PromotionFlag = "0";
                }
                else
                {
                    item.PromotionFlag = BaseUtil.VarToStr(item.PromotionFlag, "1");
                }
                item.Flag = BaseUtil.VarToStr(item.Flag, "1");
                item.Barcode = item.Barcode == null ? "" : item.Barcode;
                item.EffectFlag = entity.EffectFlag;
            }

            if (RuleDetails.Count > 0)
            {
                foreach (var item in RuleDetails)
                {
                    item.SheetId = SheetId;
                    item.Sequence = n++;
                }
            }
        }

        /// <summary>
        /// Reloads the stored sheet through PromotionBiz and repeats CheckData's branch-length and
        /// allowed-item checks, with a different message prefix. It then approves under the current
        /// user's ID. Name and memo lengths are not checked again.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            var model = PromotionBiz.Proxy.Load(id);
            if (model.BranchFlag != "0" && !string.IsNullOrEmpty(model.BranchId) && model.BranchId.Length > 4000)
            {
                result.Msg = "选择的机构较多，请重新选择";
                return result;
            }

            result.Msg = IsExistAllowPromotionFlag(model);
            if (!string.IsNullOrEmpty(result.Msg))
            {
                result.Msg = "审核失败：" + result.Msg;
                return result;
            }

            //4.1更新操作人信息
            PromotionBiz.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;
            return result;
        }

        #region 复制促销 删除促销
        /// <summary>
        /// Copies the sheet under the current user's organ, ID and operating branch. Returns "1"
        /// when the copy has an Id; returns an empty string when it has none or the copy throws,
        /// logging the error in that case.
        /// </summary>
        [System.Web.Http.HttpGet]
        public string CopyPromotion(string Id)
        {
            string flag = string.Empty;
            try
            {
                var pmm = PromotionMBiz.Proxy.Copy(Id, Sess.User.OrganNo, Sess.User.ID, Sess.User.OperBranchId);
                if (!string.IsNullOrEmpty(pmm.Id))
                {
                    flag = "1";
                    SysUtil.ExecLog("促销单", "[" + Sess.User.ID + "]" + Sess.User.Name + "复制促销单" + Id + "为新促销单" + pmm.Id);
                }
            }
            catch (Exception e)
            {
                SysUtil.ExecLog("促销单-复制数据", e.Message);
            }
            return flag;
        }

        /// <summary>
        /// Returns "1" when Delete does not throw; otherwise it logs the message and returns an
        /// empty string.
        /// </summary>
        [System.Web.Http.HttpGet]
        public string DelPromotion(string Id)
        {
            string flag = string.Empty;
            try
            {
                PromotionMBiz.Proxy.Delete(Id);
                flag = "1";
            }
            catch (Exception e)
            {
                SysUtil.ExecLog("促销单-删除促销", e.Message);
            }
            return flag;
        }
        #endregion

        #region 为新建单据提供默认值

        /// <summary>
        /// Each helper in this region reads row 0 of the given table and falls back to a default
        /// when there are no rows. Exceptions, such as a missing column, are swallowed, and the
        /// helper returns whatever result held at that point.
        /// </summary>
        private string SetSheedId(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["Id"].ToString().Trim();
                }
            }
            catch
            {
            }
            return result;
        }

        private void SetButton(DataTable model, string key)
        {
        }

        /// <summary>
        /// Starts from the logged-in user's name, which a loaded row's OperName replaces.
        /// </summary>
        private string SetOperName(DataTable model)
        {
            string result = string.Empty;
            try
            {
                result = Sess.User.Name;
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["OperName"].ToString().Trim();
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Reverses SavePromotion's stored form: ",B01,B02," loses its first character and becomes
        /// "B01;B02;". SetVipClsId does the same for VIP class ids.
        /// </summary>
        private string SetBranchId(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(model.Rows[0]["BranchId"].ToString()))
                    {
                        result = model.Rows[0]["BranchId"].ToString().Remove(0, 1).Replace(',', ';');
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetVipClsId(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(model.Rows[0]["VipClsId"].ToString()))
                    {
                        result = model.Rows[0]["VipClsId"].ToString().Remove(0, 1).Replace(',', ';');
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetPromotionDayType(DataTable model)
        {
            string result = string.Empty;
            try
            {
                // Returns the stored PromotionDayType, or "0" when there is no row or the value is
                // empty.
                if (model.Rows.Count > 0 && !string.IsNullOrEmpty(model.Rows[0]["PromotionDayType"].ToString()))
                {
                    result = model.Rows[0]["PromotionDayType"].ToString();
                }
                else
                {
                    result = "0";
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetPromotionDayStr(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(model.Rows[0]["PromotionDayStr"].ToString()))
                    {
                        result = model.Rows[0]["PromotionDayStr"].ToString();
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetBeginDate(DataTable model)
        {
            // Dates come back as the row's text, or today as yyyy-MM-dd; OnNewEntity parses them
            // with Convert.ToDateTime.
            string result = DateTime.Today.ToString("yyyy-MM-dd");
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["BeginDate"].ToString();
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetEndDate(DataTable model)
        {
            // The default end is one calendar month after today.
            string result = DateTime.Today.AddMonths(1).ToString("yyyy-MM-dd");
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["EndDate"].ToString();
                }
            }
            catch
            {
            }
            return result;
        }


        private string SetWeekDayChecks(DataTable model)
        {
            // Returns the stored mask or "1111111". A row with WeekdayFlag "1" shows "0000000"
            // instead, the inverse of SavePromotion's handling.
            string result = "1111111";
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["WeekdayStr"].ToString();
                    if (model.Rows[0]["WeekdayFlag"].ToString() == "1")
                    {
                        result = "0000000";
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetBeginTime(DataTable model)
        {
            string result = "00:00";
            try
            {
                if (model.Rows.Count > 0)
                {
                    // A stored "0830" becomes "08:30". A value shorter than two characters makes
                    // Insert throw inside the try, so the default "00:00" is kept.
                    result = model.Rows[0]["BeginTime"].ToString().Insert(2, ":");
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetEndTime(DataTable model)
        {
            string result = "23:59";
            try
            {
                if (model.Rows.Count > 0)
                {
                    // Same conversion as SetBeginTime, with "23:59" as the default.
                    result = model.Rows[0]["EndTime"].ToString().Insert(2, ":");
                }
            }
            catch
            {
            }
            return result;
        }

        private DateTime SetOperDate(DataTable model)
        {
            string result = DateTime.Today.ToString("yyyy-MM-dd");
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["OperDate"].ToString();
                }
            }
            catch
            {
            }
            // Unlike the string helpers, the conversion is outside the try, so text that
            // Convert.ToDateTime cannot parse throws to the caller.
            return Convert.ToDateTime(result);
        }

        private string SetPromotionMode(DataTable model)
        {
            string result = string.Empty;
            try
            {
                // Rows[0] is indexed without a count check, so an empty table raises an exception
                // that is swallowed, and an empty string is returned; SetPromotionFun works the
                // same way.
                result = model.Rows[0]["PromotionModel"].ToString();
            }
            catch
            {
            }
            return result;
        }

        private string SetPromotionFun(DataTable model)
        {
            string result = string.Empty;
            try
            {
                result = model.Rows[0]["PromotionFun"].ToString();
            }
            catch
            {
            }
            return result;
        }

        private string SetMemo(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["Memo"].ToString().Trim();
                }
            }
            catch
            {
            }
            return result;
        }

        private bool SetVipDiscountFlag(DataTable model)
        {
            bool result = false;
            try
            {
                if (model.Rows.Count > 0)
                {
                    // True only when the trimmed stored value is exactly "1".
                    result = model.Rows[0]["VipDiscountFlag"].ToString().Trim() == "1";
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetFoldedFlag(DataTable model)
        {
            bool result = false;
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["FoldedFlag"].ToString().Trim() == "1";
                }
            }
            catch
            {
            }
            // The bool is returned as "1" or "0"; a missing row or column gives "0".
            if (!result)
            {
                return "0";
            }
            return "1";
        }

        private DateTime setApproveDate(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["ApproveDate"].ToString().Trim();
                }
            }
            catch { }
            // An empty or missing ApproveDate gives default(DateTime). A non-empty value that
            // Convert.ToDateTime cannot parse throws, since the conversion sits outside the try.
            if (!string.IsNullOrEmpty(result))
                return Convert.ToDateTime(result);
            else
                return default(DateTime);
        }

        private string setApproveOperName(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["ApproveOperName"].ToString().Trim();
                }
            }
            catch
            {
            }
            return result;
        }

        private string SetActivityName(DataTable model)
        {
            string result = string.Empty;
            try
            {
                if (model.Rows.Count > 0)
                {
                    result = model.Rows[0]["ActivityName"].ToString().Trim();
                }
            }
            catch
            {
            }
            return result;
        }

        private DataTable GetMonthDays(ref string monthDayStrs, string id, string promotionDayFlag)
        {
            // monthDayStrs is reset first, so it is empty unless PromotionDayFlag is "1" and the
            // query returns a table. Days 1 and 15 give a one-column Id table with two rows and
            // the string "1,15".
            monthDayStrs = string.Empty;

            DataTable dt_temp = new DataTable();
            dt_temp.Columns.Add("Id");//日期
            if ("1" == promotionDayFlag)//指定月份
            {
                PromotionMBiz svd = PromotionMBiz.Proxy;
                DataTable dt = svd.GetPromotionDaysById(id);
                if (dt != null)
                {
                    List<string> lst = new List<string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        DataRow row = dt_temp.NewRow();
                        var day = dr["Day"].ToString();
                        row["Id"] = day;
                        dt_temp.Rows.Add(row);
                        lst.Add(day);
                    }
                    monthDayStrs = string.Join(",", lst);
                }
            }
            return dt_temp;
        }
        #endregion

        /// <summary>
        /// 检查价签是否有权限。
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string CheckPermissions()
        {
            // Calls CreatePriceTagServicesNote for the site root. Returns "1" only if
            // IsExistsPriceConfig then reports true for the same service name and .svc file, and
            // an empty string otherwise.
            string realPath = HostingEnvironment.MapPath("~/");
            UpgradeWebConfing.CreatePriceTagServicesNote(realPath, "MireLio.Realize.PrintPriceTag.PrintPriceTagService", "PrintPriceTagService.svc");
            if (UpgradeWebConfing.IsExistsPriceConfig(realPath, "MireLio.Realize.PrintPriceTag.PrintPriceTagService", "PrintPriceTagService.svc"))
            {
                return "1";
            }
            return "";
        }
    }
}
