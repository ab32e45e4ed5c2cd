/*
 * Builds the query conditions a report page shows, turning each stored condition's type, format
 * text and default token into values ready to display. CreateQueryCondiPart loads the conditions
 * for a report id and creates them once if none exist. It then walks them in order and rewrites
 * each in place: date tokens become formatted dates or "begin;end" pairs, drop-down specs become
 * DataTables or option lists, and picker keys go through SetPickParam. SimpleListAdapter and
 * DictSimpleListAdapter turn paired ';'-separated text and value lists into option items.
 * SetPickParam maps a picker key to a picker name plus an anonymous parameter object, reading the
 * current user's id, organ number or branch where a key needs them.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;
using GalvaVio.Web;
using HtmlAgilityPack;
using System.Data;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
        /// <summary>
        /// Depends on user and funcId being set on the controller before the call. The returned
        /// list is the one ReportDataUtil handed back, with each item changed in place. An item
        /// whose ParamType matches no branch below is returned as loaded, except that IsShow is set
        /// to true.
        /// </summary>
        public List<ReportCondiItem> CreateQueryCondiPart(string sysReportId)
        {
            // Compared as text against "6" and "8" below; for any other value, every condition
            // stays visible.
            string operType = user.Property;

            List<ReportCondiItem> items = ReportDataUtil.GetCondiItems(sysReportId);
            if (items.Count == 0)//未初始化报表的查询条件参数，生成报表的查询条件参数
            {
                // The list is fetched again rather than reused, so the loop sees what
                // InitReportCondi stored. If that is still empty, the loop does nothing and an
                // empty list is returned.
                ReportDataUtil.InitReportCondi(sysReportId);
                items = ReportDataUtil.GetCondiItems(sysReportId);
            }
            foreach (ReportCondiItem condition in items)
            {
                // Every item is reset to visible first; the operType check below is the only place
                // that hides one.
                condition.IsShow = true;
                if (operType == "6" || operType == "8")
                {
                    if (funcId.StartsWith("08") && (condition.ParamName == "SuplierName" || condition.ParamName == "Suplier"))//采购类报表最左侧采购员下拉框不显示
                    {
                        condition.IsShow = false;
                        // continue skips all type handling, so a hidden supplier condition keeps
                        // its raw DefaultValue, ParamInfo and Param.
                        continue;
                    }
                }
                // For Date, ParamInfo serves as the .NET date format string for every default
                // computed in this branch.
                if (condition.ParamType == "Date")
                {
                    if (string.IsNullOrEmpty(condition.ParamInfo))//默认日期精确到天
                    {
                        condition.ParamInfo = "yyyy-MM-dd";
                    }
                    // Only the five exact tokens below are replaced; any other DefaultValue,
                    // including a literal date, passes through unchanged. SysBegin passes a fixed
                    // 30 here, whereas the span types' SysBeginEnd passes user.ReportQueryDays.
                    if (condition.DefaultValue == "SysBegin")
                    {
                        condition.DefaultValue = Common.GetBeginDate(30, condition.ParamInfo);
                    }
                    else if (condition.DefaultValue == "SysEnd")
                    {
                        condition.DefaultValue = Common.GetEndDate(condition.ParamInfo);
                    }
                    else if (condition.DefaultValue == "SysToday")
                    {
                        condition.DefaultValue = Common.GetToday(condition.ParamInfo);
                    }
                    else if (condition.DefaultValue == "SysYestodayB")
                    {
                        // Passes 2, the same argument the SysYestodayBE span tokens use further
                        // down, so single dates and spans agree.
                        condition.DefaultValue = Common.GetYestodayBeginDate(2, condition.ParamInfo);
                    }
                    else if (condition.DefaultValue == "SysYestodayE")
                    {
                        condition.DefaultValue = Common.GetYestodayEndDate(condition.ParamInfo);
                    }
                }
                else if (condition.ParamType == "Text")
                {
                    // The Text, RadioList, FilterNum, FilterStr and ValueScope branches make no
                    // changes; such items keep their stored values, the same as any ParamType not
                    // listed here.
                    ;
                }
                else if (condition.ParamType == "Check")
                {
                    // Only the empty string is replaced by "0"; a null DefaultValue is left as
                    // null.
                    if (condition.DefaultValue == "")
                    {
                        condition.DefaultValue = "0";
                    }
                }
                else if (condition.ParamType == "RadioList")
                {
                }
                else if (condition.ParamType == "DropDown")
                {
                    // An empty or null ParamInfo leaves Param as loaded. Otherwise the prefix
                    // chooses the source: Dict:, Auto:, Custom:, or, with no known prefix, an
                    // inline text=value list.
                    if (!string.IsNullOrEmpty(condition.ParamInfo))
                    {


                        if (condition.ParamInfo.StartsWith("Dict:"))//Dict:TableName$Scope   TableName: EntityLib
                        {
                            DictTableBiz bizStanBase = new DictTableBiz();
                            // Substring(5) drops "Dict:" and the rest is split on '$'. Example:
                            // "Dict:Unit$Kind='A'" gives prefix "Unit" and scope "Kind='A'". Only
                            // exactly two parts pass a scope; with no '$', or with more than one,
                            // the else branch passes "1=1" and any scope text is dropped.
                            string[] comArr = condition.ParamInfo.Substring(5).Split('$');
                            string prefix = comArr[0];
                            string scope = null;
                            if (comArr.Length == 2)
                            {
                                scope = comArr[1];
                                condition.Param = DictTableBiz.Proxy.GetDict(prefix, scope);
                            }
                            else
                            {
                                DataTable dt = DictTableBiz.Proxy.GetDict(prefix, "1=1");
                                condition.Param = dt;
                            }
                        }
                        else if (condition.ParamInfo.StartsWith("Auto:"))//Auto:ClassName:MethodName$Scope
                        {



                            // Same split as Dict:, but without exactly one '$' the scope passed on
                            // is null instead of "1=1". Example: "Auto:A:B$X" gives prefix "A:B"
                            // and scope "X"; "Auto:A:B" gives prefix "A:B" and scope null.
                            string[] comArr = condition.ParamInfo.Substring(5).Split('$');
                            string prefix = comArr[0];
                            string scope = null;
                            if (comArr.Length == 2)
                            {
                                scope = comArr[1];
                            }
                            condition.Param = DataBiz<CommonBiz>.Proxy.GetDataTable(prefix, scope);
                        }
                        else if (condition.ParamInfo.StartsWith("Custom:"))//Custom:Name
                        {
                            // Substring(7) drops "Custom:". Only "Payment" and "ItemClsLevel" are
                            // handled; any other name leaves Param as it was.
                            string customParam = condition.ParamInfo.Substring(7);
                            if (customParam == "Payment")
                            {
                                condition.Param = DataBiz<CommonBiz>.Proxy.GetDataTable(customParam, " 1=1");
                            }
                            else if (customParam == "ItemClsLevel")
                            {
                                // Builds a two-column Id/Name table with one row per level, where
                                // Id and Name both hold the level number. Example: a setting value
                                // of 3 yields rows (1,1), (2,2) and (3,3).
                                DataTable dtLevel = new DataTable();
                                dtLevel.Columns.Add("Id");
                                dtLevel.Columns.Add("Name");
                                SysSetting setting = SysSettingBiz.Proxy.Find("Base_ItemCls_Levels");

                                // A missing setting, or a value of zero or less, leaves the table
                                // with its columns but no rows. A non-numeric value makes
                                // Convert.ToInt32 throw, and the exception leaves
                                // CreateQueryCondiPart.
                                if (setting != null)
                                {
                                    int levels = Convert.ToInt32(setting.Value);
                                    for (int i = 1; i <= levels; i++)
                                    {
                                        DataRow dr = dtLevel.NewRow();
                                        dr["Id"] = i;
                                        dr["Name"] = i;
                                        dtLevel.Rows.Add(dr);
                                    }
                                }
                                condition.Param = dtLevel;
                            }

                        }
                        else
                        {
                            // Inline form "texts=values", each side ';'-separated, split with
                            // GetFirstWord and GetLastWord on '='. Example: "Open;Closed=1;0"
                            // gives options Id "1"/Name "Open" and Id "0"/Name "Closed". DropDown
                            // builds DictSimpleItem (Id/Name), while FieldIsNull and FieldCompare
                            // below build SimpleItem (ItemValue/ItemText).
                            condition.Param = DictSimpleListAdapter(Common.GetFirstWord(condition.ParamInfo, '='), Common.GetLastWord(condition.ParamInfo, '='));
                        }
                    }
                }
                else if (condition.ParamType == "PickBox")
                {
                    if (!string.IsNullOrEmpty(condition.ParamInfo))
                    {
                        // SetPickParam changes the item in place, so its return value is not
                        // needed. PickBox and MultiPickBox get the same treatment, and an empty
                        // ParamInfo leaves either one as loaded.
                        SetPickParam(condition);
                    }
                }
                else if (condition.ParamType == "MultiPickBox")
                {
                    if (!string.IsNullOrEmpty(condition.ParamInfo))
                    {
                        SetPickParam(condition);
                    }
                }
                else if (condition.ParamType == "CheckList")
                {
                    // An empty ParamInfo moves on to the next item. A non-empty one is also left
                    // as stored, since this branch makes no other change.
                    if (string.IsNullOrEmpty(condition.ParamInfo))
                    {
                        continue;
                    }
                }
                else if (condition.ParamType == "FilterNum")
                {
                    ;
                }
                else if (condition.ParamType == "FilterStr")
                {
                    ;
                }
                else if (condition.ParamType == "ValueScope")
                {
                    ;
                }
                else if (condition.ParamType == "TextDesc")
                {
                    // The text after '}' must be read before ParamInfo is overwritten two lines
                    // below. Width is the number between '{' and '}'; if that part is not numeric,
                    // Convert.ToInt32 throws and the list build stops. The text part replaces
                    // ParamInfo.
                    string paramText = Common.GetLastWord(condition.ParamInfo, '}');
                    // Example: "{120}Remark" sets Width to 120 and ParamInfo to "Remark".
                    condition.Width = Convert.ToInt32(Common.GetFirstWord(Common.GetLastWord(condition.ParamInfo, '{'), '}'));
                    condition.ParamInfo = paramText;
                }
                else if (condition.ParamType == "DateSpan")
                {
                    if (string.IsNullOrEmpty(condition.ParamInfo))//默认日期精确到天
                    {
                        condition.ParamInfo = "yyyy-MM-dd";
                    }
                    // An empty or null DefaultValue is kept, so the span starts blank. Any value
                    // that is not a known token and does not start with '+' or '-' also passes
                    // through unchanged. Every computed default is one string, begin and end
                    // joined by ';', each formatted with ParamInfo.
                    if (!string.IsNullOrEmpty(condition.DefaultValue))
                    {
                        if (condition.DefaultValue == "SysBeginEnd")
                        {
                            // The begin side depends on user.ReportQueryDays, so two users can get
                            // different default ranges for the same report.
                            condition.DefaultValue = Common.GetBeginDate(user.ReportQueryDays, condition.ParamInfo) + ";" + Common.GetEndDate(condition.ParamInfo);
                        }
                        else if (condition.DefaultValue == "SysYestodayBE")
                        {
                            condition.DefaultValue = Common.GetYestodayBeginDate(2, condition.ParamInfo) + ";" + Common.GetYestodayEndDate(condition.ParamInfo);
                        }
                        else if (condition.DefaultValue.StartsWith("+") || condition.DefaultValue.StartsWith("-"))//动态设置查询日期范围
                        {
                            // The first character gives the direction and the rest is the day
                            // count, either a number or a bracketed setting key. Example: "-7"
                            // gives span 7; "+[Key]" looks up setting "Key" for the user's organ
                            // number.
                            string days = condition.DefaultValue.Substring(1);
                            int span = 0;
                            if (days.StartsWith("[") && days.EndsWith("]"))
                            {
                                // Substring(1, Length - 2) strips the brackets, so "[Key]" becomes
                                // "Key". A missing setting reaches Convert.ToInt32(null), which
                                // returns 0, so both ends become today. A non-numeric setting
                                // value throws.
                                var setting = SysSettingBiz.Proxy.LoadByKey(days.Substring(1, days.Length - 2), user.OrganNo);
                                if (setting != null)
                                {
                                    span = Convert.ToInt32(setting.Value);
                                }
                                else
                                {
                                    span = Convert.ToInt32(null);
                                }
                            }
                            else
                            {
                                // A non-numeric count such as "-abc" makes Convert.ToInt32 throw,
                                // and the exception leaves CreateQueryCondiPart.
                                span = Convert.ToInt32(days);
                            }
                            string begin = null;
                            string end = null;
                            // Example with "-7" and "yyyy-MM-dd": begin is seven days before today
                            // and end is today, stored as "begin;end". DateTime.Now is read
                            // separately for each end.
                            if (condition.DefaultValue.StartsWith("+"))//未来n天
                            {
                                begin = DateTime.Now.ToString(condition.ParamInfo);
                                end = DateTime.Now.AddDays(span).ToString(condition.ParamInfo);
                            }
                            else//过去n天
                            {
                                begin = DateTime.Now.AddDays(-span).ToString(condition.ParamInfo);
                                end = DateTime.Now.ToString(condition.ParamInfo);
                            }
                            condition.DefaultValue = begin + ";" + end;
                        }
                    }

                }
                else if (condition.ParamType == "DateTimeSpan")
                {
                    // Same as DateSpan except that the default format carries the time of day. The
                    // token and '+'/'-' handling below repeats the DateSpan logic line for line,
                    // so a change to one needs the same change in the other.
                    if (string.IsNullOrEmpty(condition.ParamInfo))
                    {
                        condition.ParamInfo = "yyyy-MM-dd HH:mm:ss";
                    }
                    if (!string.IsNullOrEmpty(condition.DefaultValue))
                    {
                        if (condition.DefaultValue == "SysBeginEnd")
                        {
                            condition.DefaultValue = Common.GetBeginDate(user.ReportQueryDays, condition.ParamInfo) + ";" + Common.GetEndDate(condition.ParamInfo);
                        }
                        else if (condition.DefaultValue == "SysYestodayBE")
                        {
                            condition.DefaultValue = Common.GetYestodayBeginDate(2, condition.ParamInfo) + ";" + Common.GetYestodayEndDate(condition.ParamInfo);
                        }
                        else if (condition.DefaultValue.StartsWith("+") || condition.DefaultValue.StartsWith("-"))//动态设置查询日期范围
                        {
                            string days = condition.DefaultValue.Substring(1);
                            int span = 0;
                            if (days.StartsWith("[") && days.EndsWith("]"))
                            {
                                // As in DateSpan, a missing setting gives a span of 0, so begin
                                // and end are both the current moment.
                                var setting = SysSettingBiz.Proxy.LoadByKey(days.Substring(1, days.Length - 2), user.OrganNo);
                                if (setting != null)
                                {
                                    span = Convert.ToInt32(setting.Value);
                                }
                                else
                                {
                                    span = Convert.ToInt32(null);
                                }
                            }
                            else
                            {
                                span = Convert.ToInt32(days);
                            }

                            string begin = null;
                            string end = null;
                            // With a time format, both ends carry the current time of day rather
                            // than midnight. Example: "-1" with the default format gives this
                            // moment yesterday through this moment today, such as "...
                            // 14:30:00;... 14:30:00".
                            if (condition.DefaultValue.StartsWith("+"))//未来n天
                            {
                                begin = DateTime.Now.ToString(condition.ParamInfo);
                                end = DateTime.Now.AddDays(span).ToString(condition.ParamInfo);
                            }
                            else//过去n天
                            {
                                begin = DateTime.Now.AddDays(-span).ToString(condition.ParamInfo);
                                end = DateTime.Now.ToString(condition.ParamInfo);
                            }
                            condition.DefaultValue = begin + ";" + end;
                        }
                    }
                }
                else if (condition.ParamType == "FieldIsNull")
                {
                    // FieldIsNull and FieldCompare use the same text=value format as the inline
                    // DropDown list but build SimpleItem options. Unlike DropDown, ParamInfo is
                    // not checked for empty before it is split.
                    condition.Param = SimpleListAdapter(Common.GetFirstWord(condition.ParamInfo, '='), Common.GetLastWord(condition.ParamInfo, '='));
                }
                else if (condition.ParamType == "FieldCompare")
                {
                    condition.Param = SimpleListAdapter(Common.GetFirstWord(condition.ParamInfo, '='), Common.GetLastWord(condition.ParamInfo, '='));
                }
            }
            return items;
        }


        /// <summary>
        /// Pairs the i-th ';'-separated text with the i-th value. The count follows texts: extra
        /// values are ignored, and fewer values than texts throws IndexOutOfRangeException at the
        /// first missing index. Example: texts "Yes;No" and values "1;0" give (ItemValue "1",
        /// ItemText "Yes") and ("0", "No"). An empty texts string gives one option with empty text.
        /// </summary>
        public List<SimpleItem> SimpleListAdapter(string texts, string values)
        {
            List<SimpleItem> options = new List<SimpleItem>();
            string[] textArry = texts.Split(';');
            string[] valueArry = values.Split(';');
            int type = -1;
            foreach (string text in textArry)
            {
                // type starts at -1 and is incremented before use, so the first pass reads index
                // 0.
                type++;
                SimpleItem option = new SimpleItem();
                option.ItemValue = valueArry[type];
                option.ItemText = textArry[type];
                options.Add(option);
            }
            return options;
        }


        /// <summary>
        /// Same pairing as SimpleListAdapter, but fills DictSimpleItem's Id from the value and Name
        /// from the text. The same length rules and exceptions apply, and this is the form
        /// DropDown's inline list uses.
        /// </summary>
        public List<DictSimpleItem> DictSimpleListAdapter(string texts, string values)
        {
            List<DictSimpleItem> options = new List<DictSimpleItem>();
            string[] textArry = texts.Split(';');
            string[] valueArry = values.Split(';');
            int type = -1;
            foreach (string text in textArry)
            {
                type++;
                DictSimpleItem option = new DictSimpleItem();
                option.Id = valueArry[type];
                option.Name = textArry[type];
                options.Add(option);
            }
            return options;
        }





        /// <summary>
        /// Maps the picker key in ParamInfo to a picker name, stored back into ParamInfo, and an
        /// anonymous Param object carrying that picker's options. Matching is exact and
        /// case-sensitive; a key with no branch leaves ParamInfo as the raw key and Param
        /// unchanged. Branches fill Param with fixed text, with values read from user at call time,
        /// or with null, and a few set only ParamInfo. The item passed in is the one returned.
        /// </summary>
        ReportCondiItem SetPickParam(ReportCondiItem item)
        {
            string source = item.ParamInfo;
            // ItemCls sets Param to null, while ItemCls_YH passes a SelectType. The branches
            // differ in which properties their anonymous objects carry, so each branch's shape is
            // part of what the picker receives.
            if (source == "ItemCls")
            {
                item.ParamInfo = "ItemClsPick";
                item.Param = null;
            }
            else if (source == "ItemCls_YH")//优惠礼券类别
            {
                item.ParamInfo = "ItemClsPick";
                item.Param = new
                {
                    SelectType = "YH"
                };
            }
            else if (source == "Branch")
            {
                // Branch and Branch_RT_0 produce the same picker name and the same Param values.
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "RT",//全部
                    Choose = "0"
                };
            }
            else if (source == "Branch_YH")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "YH",//优惠分店
                    Choose = "0"
                };
            }
            else if (source == "Branch_DS")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "DS",
                    Choose = "0"
                };
            }
            else if (source == "Branch_9_OperatorGrant")
            {
                // Choose holds "OperatorGrant" here, not a digit like the neighbouring BranchPick
                // branches.
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "9",//数据权限
                    Choose = "OperatorGrant"
                };
            }
            else if (source == "Branch_Base_0")
            {
                item.ParamInfo = "BranchPick";//基础分店
                item.Param = new
                {
                    SelectType = "Base",
                    Choose = "0"
                };
            }
            else if (source == "Branch_Base_1")
            {
                item.ParamInfo = "BranchPick";//基础分店
                item.Param = new
                {
                    SelectType = "Base",
                    Choose = "1"
                };
            }
            else if (source == "Branch_Base_2")
            {
                item.ParamInfo = "BranchPick";//基础分店
                item.Param = new
                {
                    SelectType = "Base2",
                    Choose = "0"
                };
            }
            else if (source == "Branch_RT_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "RT",//全部
                    Choose = "0"
                };
            }
            else if (source == "Branch_PA_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "PA",//当前用户可用
                    Choose = "0"
                };
            }
            else if (source == "Branch_DI_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "DI",
                    Choose = "0"
                };

            }
            else if (source == "Branch_YH_0")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "YH",
                    Choose = "0"
                };
            }
            else if (source == "Branch_TB_1")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "TB",
                    Choose = "1"
                };
            }
            else if (source == "Branch_Base1_1")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "Base1",
                    Choose = "0"
                };
            }

            else if (source == "Branch_SZ")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "SZ",
                    Choose = "0"
                };
            }
            else if (source == "Branch_All_OrganNo")
            {
                // The four Branch_*_OrganNo keys switch to BranchLocalOrChildPick and pass the
                // current user's OrganNo, so the result varies with the user.
                item.ParamInfo = "BranchLocalOrChildPick";
                item.Param = new
                {
                    SelectType = "All",
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Branch_Branch_OrganNo")
            {
                item.ParamInfo = "BranchLocalOrChildPick";
                item.Param = new
                {
                    SelectType = "Branch",
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Branch_AllChildOrgan_OrganNo")
            {
                item.ParamInfo = "BranchLocalOrChildPick";
                item.Param = new
                {
                    SelectType = "AllChildOrgan",
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Branch_AllowIOStock_OrganNo")
            {
                item.ParamInfo = "BranchLocalOrChildPick";
                item.Param = new
                {
                    SelectType = "AllowIOStock",
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Branch_AlliedShop_0")
            {
                item.ParamInfo = "BranchPick";//联盟门店
                item.Param = new
                {
                    SelectType = "AlliedShop",
                    Choose = "0"
                };
            }
            else if (source == "Branch_AlliedShop_1")
            {
                // Unlike Branch_AlliedShop_0, this key adds a fixed OrganNo and ParType next to
                // Choose "1".
                item.ParamInfo = "BranchPick";//联盟门店
                item.Param = new
                {
                    SelectType = "AlliedShop",
                    OrganNo = "AS",
                    Choose = "1",
                    ParType = "report"
                };
            }
            else if (source == "BranchBase")
            {
                // BranchBase passes an object with only Choose, set to the empty string, and no
                // SelectType.
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    Choose = ""
                };
            }
            else if (source == "ItemCls_One")
            {
                item.ParamInfo = "ItemClsPick";
                item.Param = new
                {
                    Choose = "1"
                };
            }
            else if (source == "ItemCls_Bottom")
            {
                item.ParamInfo = "ItemClsPick";
                item.Param = new
                {
                    Choose = "item"
                };
            }
            else if (source == "Item_PO")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "PO"
                };
            }
            else if (source == "ItemBranch")
            {
                item.ParamInfo = "ItemBrandPick";
                item.Param = null;
            }
            else if (source == "Item")
            {
                // Item and Item_PS give identical results, as do ItemBranch and ItemBrand (both
                // ItemBrandPick with a null Param).
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "PS"
                };
            }
            else if (source == "Item_PS")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "PS"
                };
            }
            else if (source == "Item_YH")//优惠礼券
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "YH"
                };
            }
            else if (source == "Item_BP")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "BP"
                };
            }
            else if (source == "Item_DI")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "DI"
                };
            }
            else if (source == "Item_OO")//采购单/发货单/订货放货单
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "OO",
                    ParType = "Report"
                };
            }
            else if (source == "Item_SZ")
            {
                // Item_SZ maps to SelectType "IO", not "SZ", with ParType "1".
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "IO",
                    ParType = "1"
                };
            }
            else if (source == "Item_SO")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "SO"
                };
            }
            else if (source == "Item_PA")//当前用户适用商品
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "PA"
                };
            }
            else if (source == "Item_ALL")
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "ALL"
                };
            }
            else if (source == "Item_Allied")//联盟商品
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "ALL",
                    ParType = "B"
                };
            }
            else if (source == "ItemForCombinePick")
            {
                item.ParamInfo = "ItemForCombinePick";
                // PickType follows the condition's ParamName: "ParentItemId" gives "3",
                // "ChildrenItemId" gives "4", and any other name gives "1". SelectType and
                // IsStockCheck are the same in all three.
                if (item.ParamName == "ParentItemId")
                {
                    item.Param = new
                    {
                        SelectType = "ALL",
                        IsStockCheck = "0",
                        PickType = "3"
                    };
                }
                else if (item.ParamName == "ChildrenItemId")
                {
                    item.Param = new
                    {
                        SelectType = "ALL",
                        IsStockCheck = "0",
                        PickType = "4"
                    };
                }
                else
                {
                    item.Param = new
                    {
                        SelectType = "ALL",
                        IsStockCheck = "0",
                        PickType = "1"
                    };
                }

            }
            else if (source == "Item_ComboItem")//组合商品专用
            {
                item.ParamInfo = "ItemPick";
                item.Param = new
                {
                    SelectType = "ComboItem"
                };
            }
            else if (source == "ItemBrand")
            {
                item.ParamInfo = "ItemBrandPick";
                item.Param = null;
            }
            else if (source == "Oper")
            {
                // Oper sets only ParamInfo, so Param keeps whatever value the loaded condition
                // already had.
                item.ParamInfo = "OperatorPick";
            }
            else if (source == "Supervise")//主管
            {
                item.ParamInfo = "OperatorPick";
                item.Param = new
                {
                    SelectType = "Supervise"
                };
            }
            else if (source == "Cashier")//收银员
            {
                item.ParamInfo = "OperatorPick";
                item.Param = new
                {
                    SelectType = "Cashier"
                };
            }
            else if (source == "ProcessMan")//营业员
            {
                item.ParamInfo = "OperatorPick";
                item.Param = new
                {
                    SelectType = "ProcessMan"
                };
            }
            else if (source == "BranchRegion")
            {
                item.ParamInfo = "BranchRegionPick";
                item.Param = null;
            }
            else if (source == "BranchCls")
            {
                item.ParamInfo = "BranchClsPick";
                item.Param = null;
            }
            else if (source == "BranchCls_9")
            {
                item.ParamInfo = "BranchClsPick";
                item.Param = new
                {
                    SelectType = "9"
                };
            }
            else if (source == "Assistant")
            {
                // Assistant uses OperatorPick with an empty Sql property and SelectType
                // "Salesman", unlike the SalesmanPick keys further down.
                item.ParamInfo = "OperatorPick";
                item.Param = new
                {
                    Sql = "",
                    SelectType = "Salesman"
                };
            }
            else if (source == "DCBranchName_DS_Dest")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "DS_Dest",
                    Choose = "1"
                };
            }
            else if (source == "DS_Dest")
            {
                item.ParamInfo = "BranchPick";
                item.Param = new
                {
                    SelectType = "DS_Dest"
                };
            }
            else if (source == "Supplier_Base_ID_OrganNo")
            {
                // The Supplier_*_ID_OrganNo keys all pass the user's ID as SelectID and the user's
                // OrganNo, differing only in SelectType. Supplier_Base and Supplier_PO send
                // SelectType alone.
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "Base",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "SheetType_iOFlag")
            {
                item.ParamInfo = "SheetTypePick";
                item.Param = new
                {
                    SelectType = "iOFlag"
                };
            }
            else if (source == "Vip_0_2345")
            {
                // For VipPick, SelectID is a fixed parenthesised list of quoted codes passed as
                // text, not a user id as in other branches.
                item.ParamInfo = "VipPick";
                item.Param = new
                {
                    SelectType = "0",
                    SelectID = "('2','3','4','5')"
                };
            }
            else if (source == "Vip_0_01245")
            {
                item.ParamInfo = "VipPick";
                item.Param = new
                {
                    SelectType = "0",
                    SelectID = "('0','1','2','4','5')"
                };
            }
            else if (source == "Vip_0_2")
            {
                item.ParamInfo = "VipPick";
                item.Param = new
                {
                    SelectType = "0",
                    SelectID = "('2')"
                };
            }
            else if (source == "VipCls")
            {
                item.ParamInfo = "VipClsPick";
                item.Param = null;
            }
            else if (source == "VipCls_Id")
            {
                // VipCls_Id passes user.ID as SelectID, while plain VipCls passes null.
                item.ParamInfo = "VipClsPick";
                item.Param = new
                {
                    SelectID = user.ID
                };
            }
            else if (source == "RechargeScheme")
            {
                item.ParamInfo = "RechargeSchemePick";
                item.Param = new
                {
                    ConSql = ""
                };
            }
            else if (source == "Supplier_SY_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "SY",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Supplier_PS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "PS",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Supplier_NS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "NS",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Supplier_CS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "CS",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Supplier_SS_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "SS",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Supplier_PI_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "PI",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Supplier_PO_ID_OrganNo")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "PO",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Supplier_Base")
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "Base"
                };
            }
            else if (source == "Supplier_PO")//联盟门店下级供应商
            {
                item.ParamInfo = "SupplierPick";
                item.Param = new
                {
                    SelectType = "PO"
                };
            }
            else if (source == "SupplierRegion")
            {
                item.ParamInfo = "SupplierRegionPick";
                item.Param = null;
            }
            else if (source == "Customer_CY_ID_OrganNo")
            {
                // The customer keys follow the supplier pattern: SelectType varies, while SelectID
                // and OrganNo come from the current user.
                item.ParamInfo = "CustomerPick";
                item.Param = new
                {
                    SelectType = "CY",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Customer_CF_ID_OrganNo")
            {
                item.ParamInfo = "CustomerPick";
                item.Param = new
                {
                    SelectType = "CF",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Customer_CS_ID_OrganNo")
            {
                item.ParamInfo = "CustomerPick";
                item.Param = new
                {
                    SelectType = "CS",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "Customer_SO_ID_OrganNo")
            {
                item.ParamInfo = "CustomerPick";
                item.Param = new
                {
                    SelectType = "SO",
                    SelectID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "CustomerTrade")
            {
                // As with Oper, Param is not assigned here and keeps its loaded value.
                item.ParamInfo = "CustomerTradePick";
            }
            else if (source == "CustomerRegion")
            {
                item.ParamInfo = "CustomerRegionPick";
                item.Param = null;
            }
            else if (source == "DepositItem")
            {
                item.ParamInfo = "DepositItemPick";
                item.Param = null;
            }
            else if (source == "Salesman_OperBranchId")
            {
                // Reads user.OperBranchId at call time; this is the only branch that uses it.
                item.ParamInfo = "SalesmanPick";
                item.Param = new
                {
                    BranchId = user.OperBranchId
                };
            }
            else if (source == "Salesman")
            {
                item.ParamInfo = "SalesmanPick";
                item.Param = null;
            }
            else if (source == "Salesman_YH")
            {
                item.ParamInfo = "SalesmanPick";
                item.Param = new
                {
                    SelectType = "YH"
                };
            }
            else if (source == "BranchBase_DeliveryBranch_deliverynoteItemDetail")//联盟门店
            {
                // Both DeliveryBranch keys leave SelectType and Choose empty and put fixed text in
                // ParType and OrganNo, rather than the user's organ number.
                item.ParamInfo = "BranchPick";//基础分店
                item.Param = new
                {
                    SelectType = "",
                    Choose = "",
                    ParType = "DeliveryBranch",
                    OrganNo = "deliverynoteItemDetail"
                };
            }
            else if (source == "BranchBase_DeliveryBranch")
            {
                item.ParamInfo = "BranchPick";//基础分店
                item.Param = new
                {
                    SelectType = "",
                    Choose = "",
                    ParType = "YH_Dest",
                    OrganNo = "DeliveryBranch"
                };
            }
            else if (source == "GiftTicketClsInfo_ID")//优惠券种类
            {
                item.ParamInfo = "GiftTicketClsInfoPick";
                item.Param = new
                {
                    SelectType = "",
                    SelectID = user.ID
                };
            }
            else if (source == "GiftTicketActivity")
            {
                item.ParamInfo = "GiftTicketActivityPick";
                item.Param = null;
            }
            else if (source == "VipGroup")
            {
                item.ParamInfo = "VipGroupPick";
                item.Param = null;
            }
            else if (source == "VipVisitTheme")
            {
                item.ParamInfo = "VipVisitThemePick";
                item.Param = null;
            }
            else if (source == "Department")
            {
                item.ParamInfo = "DepartmentPick";
                item.Param = null;
            }
            else if (source == "VipRegion")
            {
                item.ParamInfo = "VipRegionPick";
                item.Param = null;
            }
            else if (source == "LetProfitType")
            {
                // LetProfitType and BulkItem send the user's id under the property name ID rather
                // than SelectID, together with the user's OrganNo.
                item.ParamInfo = "LetProfitTypePick";
                item.Param = new
                {
                    ID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "BulkItem")
            {
                item.ParamInfo = "BulkItemPick";
                item.Param = new
                {
                    ID = user.ID,
                    OrganNo = user.OrganNo
                };
            }
            else if (source == "PurchaseOrderPick")
            {
                item.ParamInfo = "PurchaseOrderPick";
                item.Param = new
                {
                    SelectType = "BranchPurchaseSum"
                };
            }
            else if (source == "Payment")
            {
                item.ParamInfo = "PayWayPick";
                item.Param = null;
            }
            else if (source == "Payment_VipRechargePay")
            {
                item.ParamInfo = "PayWayPick";
                item.Param = new
                {
                    SelectType = "VipRechargePay"
                };
            }
            else if (source == "BranchManageScope")
            {
                item.ParamInfo = "BranchManageScopePick";
                item.Param = null;
            }
            // The caller in CreateQueryCondiPart ignores this value, because the item has already
            // been changed in place.
            return item;
        }

    }
}
