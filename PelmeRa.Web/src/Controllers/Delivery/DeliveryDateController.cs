/*
 * Backs the page that lists and edits per-branch delivery schedules. A schedule applies either to
 * every branch or to a semicolon-separated list of branch ids, and it delivers either on weekdays,
 * held as a 7-character mask, or on listed days of the month. OnSqlFilter limits the list by
 * branch. OnGetData fills display fields. OnLoadEntity and OnSaveEntity convert BranchId and
 * EndTime between their stored form and the form the page edits, and OnValidate checks an entity
 * before it is saved.
 */
namespace PelmeRa.Web.Controllers.Delivery
{
    #region Refs

    using PelmeRa.Bll;
    using PelmeRa.Bll.Delivery;
    using PelmeRa.Model;
    using PelmeRa.Model.Delivery;
    using PelmeRa.Web.Models;
    using PelmeRa.Web.Controllers.Page;
    using ZalvoRa.Core;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using System.Data;

    #endregion

    public class DeliveryDateController : SheetPageController<DeliveryDate>
    {
        #region Override Property

        protected override string GetFuncId()
        {
            return "0716"; //机构配送周期设置Id：0716
        }

        protected override string OnSqlFilter(object obj)
        {
            // The always-true start lets each added condition begin with " and ".
            string sWhere = " 1=1   ";
            if (obj != null)
            {
                foreach (var filterField in (JObject)obj)
                {
                    if (filterField.Key == "BranchId")
                    {
                        // Rows with BranchFlag '0' match any branch; otherwise a leading ';' is
                        // added so every stored id is wrapped in semicolons, e.g. "01;02;" becomes
                        // ";01;02;" and matches like '%;02;%' but not '%;2;%'. Single quotes in
                        // the value are doubled before it is put into the SQL text.
                        sWhere += string.Format(" and (a.BranchFlag = '0' or (';' + a.BranchId) like ('%;'+'{0}'+';%')) ", (Quanerel.Core.BaseUtil.VarToStr(filterField.Value) ?? "").Replace("'", "''"));
                    }
                }
            }
            return sWhere;
        }

        protected override object OnGetData(EntityParams ps)
        {
            List<DeliveryDate> deliveryDates = DeliveryDateBiz.Proxy.ListByParams(ps);
            foreach (DeliveryDate date in deliveryDates)
            {
                //获取机构名称
                if (string.IsNullOrEmpty(date.BranchId))
                {
                    // Schedules without branch ids get a fixed label in BranchIds, which holds
                    // display text here rather than ids.
                    date.BranchIds = "全部";
                }
                else
                {
                    string branchName = DeliveryDateBiz.Proxy.GetBranchNameByBranchId(date.BranchId);
                    date.BranchIds = branchName;
                }
                //处理配送日期
                string day = "";
                // DayFlag "0" means WeekDays is a mask whose position 0 is Sunday; e.g. "0100010"
                // gives "周一,周五". Characters past the seventh are ignored because only i == j is
                // taken.
                if (date.DayFlag == "0")
                {
                    List<string> dayList = new List<string>();
                    char[] dayChar = date.WeekDays.ToCharArray();
                    List<string> weekDay = new List<string> { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
                    for (int i = 0; i < weekDay.Count; i++)
                    {
                        for (int j = 0; j < dayChar.Length; j++)
                        {
                            if (i == j && dayChar[j] == '1')
                            {
                                dayList.Add(weekDay[i]);
                            }
                        }
                    }
                    day = String.Join(",", dayList);
                    date.DeliveryDay = day;
                }
                else
                {
                    // Any other DayFlag shows MonthDays as stored, after a fixed prefix.
                    day = "每月：" + date.MonthDays;
                    date.DeliveryDay = day;
                }
            }
            return deliveryDates;
        }

        protected override void OnNewEntity(DeliveryDate entity)
        {
            // New schedules default to specific branches and weekday mode.
            entity.BranchFlag = "1";
            entity.DayFlag = "0";
            entity.EndTimeFlag = "0";
        }

        protected override void OnLoadEntity(DeliveryDate entity)
        {
            string tmpBranch = entity.BranchId;

            if (string.IsNullOrEmpty(tmpBranch))
            {
                entity.BranchName = "";
            }
            else
            {
                // Empty segments are dropped, so the trailing ';' added on save does not produce a
                // blank branch.
                List<string> listBranch = tmpBranch.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                string strBranchId = "";
                string strBranchName = "";
                foreach (string branchId in listBranch)
                {
                    strBranchId += ";" + branchId.Trim();
                    // Each id costs one branch load to build the parallel name list.
                    Branch entityBranch = BranchBiz.Proxy.Load(branchId.Trim());
                    strBranchName += ";" + entityBranch.Name;
                }
                // Substring(1) strips the leading ';' added in the loop, e.g. "01;02;" becomes
                // BranchId "01;02" with BranchName "A;B".
                entity.BranchId = strBranchId.Substring(1, strBranchId.Length - 1);
                entity.BranchName = strBranchName.Substring(1, strBranchName.Length - 1);
            }
            entity.EndTime = entity.EndTime.Replace(':', ' ');//加载时要换成特殊符号显示在页面
        }

        /// <summary>
        /// 编辑保存时使用
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(DeliveryDate entity)
        {
            string temp = entity.EndTime;
            if (!string.IsNullOrEmpty(temp))
            {
                // Spaces are removed only to test the length; the original string is what gets
                // converted.
                temp = temp.Trim().Replace(" ", "");//要先去掉中间的空格
                // Only a four-digit time such as "17 30" is turned back into "17:30"; other
                // lengths are saved unchanged.
                if (temp.Length == 4)
                {
                    entity.EndTime = entity.EndTime.Replace(' ', ':');
                }
               
               
            }
            //这个确保保存的机构ID尾端带分号
            if (!string.IsNullOrEmpty(entity.BranchId) && entity.BranchId.Substring(entity.BranchId.Length - 1, 1) != ";")
            {
                entity.BranchId = entity.BranchId + ";";
            }
        }

        /// <summary>
        /// 将输入的日期字符串分割放到DataTable中，用于保存日期
        /// </summary>
        /// <param name="monthDayStrs">月配送日期字符串</param>
        /// <returns>将月日期放到DataTable表中</returns>
        private DataTable GetMonthDays(string monthDayStrs)
        {
            // Builds a one-column "Id" table with one row per comma-separated value; empty entries
            // are skipped, so "1,,15" gives rows "1" and "15".
            DataTable monthDaysDt = new DataTable();
            monthDaysDt.Columns.Add("Id");
            var listMonthDays = monthDayStrs.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (string i in listMonthDays)
            {
                DataRow dr = monthDaysDt.NewRow();
                dr["Id"] = i;
                monthDaysDt.Rows.Add(dr);
            }
            return monthDaysDt;
        }

        /// <summary>
        /// Validate新增配送周期、编辑保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(DeliveryDate entity)
        {
            // The first failing check is returned with Status 0. "0000000" is a weekday mask with
            // no day selected.
            if (entity.DayFlag == "0" && entity.WeekDays == "0000000")
            {
                return new ObjResult { Msg = "配送周期不能为空！", Status = 0 };
            }
            if (entity.DayFlag == "1" && string.IsNullOrEmpty(entity.MonthDays))
            {
                return new ObjResult { Msg = "配送周期不能为空！", Status = 0 };
            }
            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                return new ObjResult { Msg = "指定机构不能为空！", Status = 0 };
            }
            if (string.IsNullOrEmpty(entity.EndTime))
            {
                return new ObjResult { Msg = "要货截至时间不能为空！", Status = 0 };
            }
            // The branch-overlap check gets the entity Id, BranchId and BranchFlag together.
            if (DeliveryDateBiz.Proxy.IsExistBranchId(entity.Id, entity.BranchId, entity.BranchFlag))
            {
                return new ObjResult { Msg = "选择的机构已存在！", Status = 0 };
            }

            // Status 1 with an empty message signals success.
            return new ObjResult { Msg = "", Status = 1 };
        }

        #endregion
    }
}
