/*
 * Backs a batch-edit screen for member records. GetListData turns optional query fields into a SQL
 * WHERE fragment, narrows it by two system settings and the operator's branch, then returns one
 * page of VipM rows with a total count. DoSave checks the chosen property and its value, writes
 * that one column for every listed member id in a single update call, and on success inserts an
 * operation log row. OnLoadPage supplies the status and card-flag option lists. No state is kept
 * between calls; each call reads branch and log data from the session user.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using PelmeRa.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Vip
{
    public class BatchModifyVipController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
        /// Overrides the base page controller's function id for this screen; the value is kept as
        /// given.
        /// </summary>
        protected override string GetFuncId() { return "0648"; }


        /// <summary>
        /// 获取会员档案数据
        /// </summary>
        /// <param name="model"></param>
        [HttpPost]
        public PagedList<VipM> GetListData(QueryRequestModel model)
        {
            var qp = model.QueryParam;
            // Starting with " 1=1 " lets each later filter be appended as " and ..." without
            // checking whether it is the first one; with no filters set, every row matches.
            var where = new StringBuilder(" 1=1 ");

            // Key-like fields go through DecodeKeyAsStr before CheckSQLStr. Id and IntroduceCard
            // are wrapped in % for a contains match, so "123" becomes %123%.
            if (!string.IsNullOrEmpty(qp.Id))
            {
                where.AppendFormat(" and a.Id like {0} ", ("%" + qp.Id.DecodeKeyAsStr() + "%").CheckSQLStr());

            }

            if (!string.IsNullOrEmpty(qp.VipClsId))
            {
                where.AppendFormat(" and a.VipClsId = {0} ", qp.VipClsId.DecodeKeyAsStr().CheckSQLStr());
            }



            // BranchName carries a key, not a name: after decoding it is compared with a.BranchId.
            // TradeName, TradeName2 and TradeName3 below work the same way against the TradeId
            // columns.
            if (!string.IsNullOrEmpty(qp.BranchName))
            {
                where.AppendFormat(" and a.BranchId = {0} ", qp.BranchName.DecodeKeyAsStr().CheckSQLStr());
            }

            // CardFlag and Status are not decoded; VarToStr passes them through as plain values.
            if (!string.IsNullOrEmpty(qp.CardFlag))
            {
                where.AppendFormat(" and a.CardFlag = {0}", qp.CardFlag.VarToStr().CheckSQLStr());
            }

            if (!string.IsNullOrEmpty(qp.Status))
            {
                where.AppendFormat(" and a.Status = {0}", qp.Status.VarToStr().CheckSQLStr());
            }

            if (!string.IsNullOrEmpty(qp.IntroduceCard))
            {
                where.AppendFormat(" and a.IntroduceCard like {0}", ("%" + qp.IntroduceCard.VarToStr() + "%").CheckSQLStr());
            }

            if (!string.IsNullOrEmpty(qp.TradeName))
            {
                where.AppendFormat(" and a.TradeId = {0}", qp.TradeName.DecodeKeyAsStr().CheckSQLStr());
            }

            if (!string.IsNullOrEmpty(qp.TradeName2))
            {
                where.AppendFormat(" and a.TradeId2 = {0}", qp.TradeName2.DecodeKeyAsStr().CheckSQLStr());
            }

            if (!string.IsNullOrEmpty(qp.TradeName3))
            {
                where.AppendFormat(" and a.TradeId3 = {0}", qp.TradeName3.DecodeKeyAsStr().CheckSQLStr());
            }

            // With both ends set, BETWEEN is used and the end date gets " 23:59:00" appended, so a
            // To of D covers D up to 23:59:00. With only one end set, the comparison is strict (>
            // From or < To 23:59:00), unlike the inclusive BETWEEN.
            if (!string.IsNullOrEmpty(qp.SendDateFrom) && !string.IsNullOrEmpty(qp.SendDateTo))
            {
                where.AppendFormat(" and a.SendDate between {0} and {1} ", qp.SendDateFrom.CheckSQLStr(), (qp.SendDateTo + " 23:59:00").CheckSQLStr());
            }
            else if (!string.IsNullOrEmpty(qp.SendDateFrom))
            {
                where.AppendFormat(" and a.SendDate > {0}", qp.SendDateFrom.CheckSQLStr());
            }
            else if (!string.IsNullOrEmpty(qp.SendDateTo))
            {
                where.AppendFormat(" and a.SendDate < {0}", (qp.SendDateTo + " 23:59:00").CheckSQLStr());
            }

            // Same three-way pattern as the join-date filter, applied to LastConsumeDate.
            if (!string.IsNullOrEmpty(qp.LastConsumeDateFrom) && !string.IsNullOrEmpty(qp.LastConsumeDateTo))
            {
                where.AppendFormat(" and a.LastConsumeDate between {0} and {1} ", qp.LastConsumeDateFrom.CheckSQLStr(), (qp.LastConsumeDateTo + " 23:59:00").CheckSQLStr());
            }
            else if (!string.IsNullOrEmpty(qp.LastConsumeDateFrom))
            {
                where.AppendFormat(" and a.LastConsumeDate > {0}", qp.LastConsumeDateFrom.CheckSQLStr());
            }
            else if (!string.IsNullOrEmpty(qp.LastConsumeDateTo))
            {
                where.AppendFormat(" and a.LastConsumeDate < {0}", (qp.LastConsumeDateTo + " 23:59:00").CheckSQLStr());
            }

            // Same pattern again, applied to EndDate.
            if (!string.IsNullOrEmpty(qp.EndDateFrom) && !string.IsNullOrEmpty(qp.EndDateTo))
            {
                where.AppendFormat(" and a.EndDate between {0} and {1} ", qp.EndDateFrom.CheckSQLStr(), (qp.EndDateTo + " 23:59:00").CheckSQLStr());
            }
            else if (!string.IsNullOrEmpty(qp.EndDateFrom))
            {
                where.AppendFormat(" and a.EndDate > {0}", qp.EndDateFrom.CheckSQLStr());
            }
            else if (!string.IsNullOrEmpty(qp.EndDateTo))
            {
                where.AppendFormat(" and a.EndDate < {0}", (qp.EndDateTo + " 23:59:00").CheckSQLStr());
            }

            // B_ fields are lower bounds and E_ fields upper bounds, both inclusive. Each value is
            // converted by VarToFloat, then written inside quotes.
            if (!string.IsNullOrEmpty(qp.B_TotalConsTimes))
            {
                where.AppendFormat(" and a.TotalConsTimes >= '{0}' ", qp.B_TotalConsTimes.VarToFloat());
            }
            if (!string.IsNullOrEmpty(qp.E_TotalConsTimes))
            {
                where.AppendFormat(" and a.TotalConsTimes <= '{0}' ", qp.E_TotalConsTimes.VarToFloat());
            }

            if (!string.IsNullOrEmpty(qp.B_TotalConsAmt))
            {
                where.AppendFormat(" and a.TotalConsAmt >= '{0}' ", qp.B_TotalConsAmt.VarToFloat());
            }
            if (!string.IsNullOrEmpty(qp.E_TotalConsAmt))
            {
                where.AppendFormat(" and a.TotalConsAmt <= '{0}' ", qp.E_TotalConsAmt.VarToFloat());
            }


            var filter = where.ToString();
            // Reads a system value, defaulting to "0". A value of "1" limits results to the
            // branches returned for the operator's branch.
            var currency = DataBiz<MiscBiz>.Proxy.GetSystemValue("Retail_Vip_BrowseVip_CurrentBranch", "0");
            // Loads the member-management mode for the user's organisation. Its Value selects the
            // branch scoping applied below.
            var CurrentVipSet = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_VipManageMode_Type", user.OrganNo);
            if (currency == ("1"))
            {
                filter += " and a.BranchId in (select BranchId as BranchId from dbo.Bi_Fn_Get_Branch('AllChildOrgan','" + Sess.User.OperBranchId + "'))";
            }
            // The new Branch() is replaced at once by the loaded operator branch; its Property
            // gates the scoping below.
            var operBranch = new Branch();
            operBranch = EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchId);
            // Scoping applies only when the mode is not "0" and the operator branch's Property is
            // not "0". Str starts with "1=2" so every clause after it is an OR alternative.
            // Members with a null or empty BranchId always stay visible.
            if (CurrentVipSet.Value != "0" && operBranch.Property != "0")
            {
                var Str = " 1=2 or ISNULL(a.BranchId,'')='' ";
                // Mode "1" adds only the operator's own branch.
                if (CurrentVipSet.Value == "1")
                {
                    Str += " or a.BranchId ='" + Sess.User.OperBranchId + "'";
                }
                // Mode "2" adds the operator's own branch, then more branches depending on
                // OperBranchProperty.
                if (CurrentVipSet.Value == "2")
                {
                    Str += " or a.BranchId ='" + Sess.User.OperBranchId + "'";

                    // For Property "8", the parent branch is loaded. Only if the parent's Property
                    // is "6" are the parent and every branch under that parent added.
                    if (Sess.User.OperBranchProperty == "8")
                    {
                        var parentBranch = new Branch();
                        parentBranch = EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchParentId);
                        if (parentBranch.Property == "6")
                        {
                            Str += " or c.ParentId='" + Sess.User.OperBranchParentId + "' or a.BranchId='" + Sess.User.OperBranchParentId + "'";
                        }

                    }
                    else if (Sess.User.OperBranchProperty == "6")
                    {
                        Str += " or c.ParentId = '" + Sess.User.OperBranchId + "'";
                    }
                    else
                    {
                        // For any other Property, every branch whose Property is neither "6" nor
                        // "8" is added.
                        Str += " or (c.Property !='6' and c.Property !='8')";
                    }
                }
                // Wrapping Str in parentheses keeps its ORs from escaping the ANDed filters before
                // it.
                filter += "and (" + Str + ")";
            }

            var p = new EntityParams()
            {
                PagerInfo = new PagerInfo()
                {
                    ActiveIndex = model.ActiveIndex - 1,
                    PageSize = model.PageSize
                },
                SqlFilter = filter
            };
            // Object initializers run in order, so ListByParams fills DataList before
            // GetRecordCount is read from the same PagerInfo.
            return new PagedList<VipM>()
            {
                DataList = EntityBiz<VipMBiz, VipM>.Proxy.ListByParams(p),
                TotalCount = p.PagerInfo.GetRecordCount()
            };
        }


        #region 执行保存

        /// <summary>
        /// Status stays 0 on every rejection or failed update, with Msg giving the reason; only a
        /// successful update sets Status to 1.
        /// </summary>
        [HttpPost]
        public ObjResult DoSave(SaveModel model)
        {

            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(model.VipProperty))
            {
                result.Msg = "请选择要修改的属性。";
                return result;
            }


            // A null or empty id list is rejected before any value is checked.
            if (model.VipList == null || model.VipList.Count == 0)
            {
                result.Msg = "请勾选要修改的会员。";
                return result;
            }


            // Every case that does not return assigns newValue, and the default returns, so
            // newValue is always set after the switch.
            object newValue;

            //根据Key找到对应的
            switch (model.VipProperty)
            {
                // Each of these cases reads only the field that matches VipProperty and rejects
                // null or whitespace-only input.
                case "SalesMan":
                    if (string.IsNullOrWhiteSpace(model.SalesMan))
                    {
                        result.Msg = "请选择营业员。";
                        return result;
                    }
                    newValue = model.SalesMan;
                    break;
                case "CreditAmt":
                    if (string.IsNullOrWhiteSpace(model.CreditAmt))
                    {
                        result.Msg = "请输入会员信用额度。";
                        return result;
                    }
                    newValue = model.CreditAmt;
                    break;
                case "IntroduceCard":
                    if (string.IsNullOrWhiteSpace(model.IntroduceCard))
                    {
                        result.Msg = "请输入介绍人卡号。";
                        return result;
                    }
                    newValue = model.IntroduceCard;
                    break;
                case "EndDate":
                    if (string.IsNullOrWhiteSpace(model.EndDate))
                    {
                        result.Msg = "请输入失效日期。";
                        return result;
                    }
                    newValue = model.EndDate;
                    break;
                case "TradeId":
                    if (string.IsNullOrWhiteSpace(model.TradeId))
                    {
                        result.Msg = "请选择会员特性1。";
                        return result;
                    }
                    newValue = model.TradeId;
                    break;
                case "TradeId2":
                    if (string.IsNullOrWhiteSpace(model.TradeId2))
                    {
                        result.Msg = "请选择会员特性2。";
                        return result;
                    }
                    newValue = model.TradeId2;
                    break;
                case "TradeId3":
                    if (string.IsNullOrWhiteSpace(model.TradeId3))
                    {
                        result.Msg = "请选择会员特性3。";
                        return result;
                    }
                    newValue = model.TradeId3;
                    break;
                // Password has no empty check of its own. VarToStr converts the input, which is
                // then encrypted with StreamUtil.Encrypt and a fixed key before storage.
                case "Password":
                    newValue = StreamUtil.Encrypt(model.Password.VarToStr(), "12345679");
                    break;

                default:
                    result.Msg = "无法识别的属性。";
                    return result;

            }

            // Every non-password value already failed on whitespace, so this check matters mainly
            // for the encrypted password output.
            if (newValue.ToString() == string.Empty)
            {
                result.Msg = "修改值不能为空。";
                return result;
            }




            //生成 where in 条件
            var vipwhere = "(" + string.Join(",", model.VipList.Select(SqlUtil.GetSQLValue)) + ")";
            //更新db
            bool ok = EntityBiz<VipMBiz, VipM>.Proxy.UpdatePropertyByIds(vipwhere, model.VipProperty, newValue);
            // The ids are each passed through SqlUtil.GetSQLValue and joined into "(v1,v2,...)".
            // That list, the column name and newValue go to UpdatePropertyByIds, whose result
            // decides success.
            if (ok)
            {
                // Above 50 members the save still succeeds, but the message asks for a manual
                // store sync. Exactly 50 gets the plain success message.
                if (model.VipList.Count > 50)
                {
                    result.Msg = "保存成功！由于修改会员数过多，请通知门店手动同步数据！";
                    result.Status = 1;
                }
                else
                {
                    result.Msg = "保存成功！";
                    result.Status = 1;
                }

                SysLog model2 = new SysLog();
                // Null session fields are stored as the literal text "null" rather than left
                // empty.
                model2.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
                model2.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
                model2.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
                model2.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
                // LogType "0" marks an operation log.
                model2.LogType = "0";  //操作日志
                model2.FuncName = "批量修改会员档案";
                model2.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                // The description lists the id list and property name. For Password the value is
                // masked as ******; other values are logged as written.
                var logDescription = "修改会员" + vipwhere + "，" + model.VipProperty + "改为" + (model.VipProperty == "Password" ? "******" : newValue.ToString());
                model2.Description = logDescription;
                EntityBiz<SysLogBiz, SysLog>.Proxy.Insert(model2);

            }
            else
            {
                result.Msg = "保存失败！";
            }

            return result;
            #endregion
        }

        /// <summary>
        /// Returns an anonymous object whose property names come from the variable names, so the
        /// client receives the keys DictTab and StatusList.
        /// </summary>
        [HttpPost]
        public Object OnLoadPage()
        {

            var StatusList = DataBiz<DictBiz>.Proxy.ListStatusByFlag();
            // Loads the CardFlag dictionary with an always-true "1=1" condition, so every option
            // is returned.
            var DictTab = EntityBiz<PelmeRa.Bll.DictTable.DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("CardFlag", "1=1");
            return new
            {
                DictTab,
                StatusList
            };
        }
    }
    /// <summary>
    /// Request body for DoSave. VipProperty picks which single value field is read; the other value
    /// fields are ignored for that call.
    /// </summary>
    public class SaveModel
    {
        /// <summary>
        /// 会员列表
        /// </summary>
        public List<string> VipList { get; set; }

        /// <summary>
        /// 修改的会员属性
        /// </summary>
        public string VipProperty { get; set; }

        /// <summary>
        /// 营业员编号
        /// </summary>
        public string SalesMan { get; set; }

        /// <summary>
        /// 信用额度
        /// </summary>
        public string CreditAmt { get; set; }

        /// <summary>
        /// 介绍人卡号
        /// </summary>
        public string IntroduceCard { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 贸易类型
        /// </summary>
        public string TradeId { get; set; }
        /// <summary>
        /// TradeId2 and TradeId3 are read only when VipProperty names them.
        /// </summary>
        public string TradeId2 { get; set; }
        public string TradeId3 { get; set; }
        /// <summary>
        /// 会员密码
        /// </summary>
        public string Password { get; set; }


        /// <summary>
        /// 是否全选
        /// </summary>
        public bool SelectAll { get; set; }

        public QueryRequestModel RequestModel { get; set; }
    }

    /// <summary>
    /// ActiveIndex is taken as 1-based, since GetListData subtracts one from it.
    /// </summary>
    public class QueryRequestModel
    {
        /// <summary>
        /// 当前页数
        /// </summary>
        public int ActiveIndex { get; set; }

        /// <summary>
        /// 每页数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 查询参数
        /// </summary>
        public QueryParamModel QueryParam { get; set; }

    }
    /// <summary>
    /// Every field is a string. A null or empty field switches its filter off in GetListData.
    /// </summary>
    public class QueryParamModel
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string Id { get; set; }


        /// <summary>
        /// 会员类别
        /// </summary>
        public string VipClsId { get; set; }

        /// <summary>
        /// 入会日期
        /// </summary>
        public string SendDateFrom { get; set; }

        /// <summary>
        /// 入会日期
        /// </summary>
        public string SendDateTo { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 会员登记门店
        /// </summary>
        public string BranchName { get; set; }

        /// <summary>
        /// 会员状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 卡片状态
        /// </summary>
        public string CardFlag { get; set; }

        /// <summary>
        /// 介绍人卡号
        /// </summary>
        public string IntroduceCard { get; set; }

        /// <summary>
        /// 贸易类型
        /// </summary>
        public string TradeName { get; set; }
        /// <summary>
        /// 贸易类型
        /// </summary>
        public string TradeName2 { get; set; }
        /// <summary>
        /// 贸易类型
        /// </summary>
        public string TradeName3 { get; set; }
        /// <summary>
        /// 累计消费次数
        /// </summary>
        public string B_TotalConsTimes { get; set; }

        /// <summary>
        /// 累计消费次数
        /// </summary>
        public string E_TotalConsTimes { get; set; }

        /// <summary>
        /// 累计消费金额
        /// </summary>
        public string B_TotalConsAmt { get; set; }

        /// <summary>
        /// 累计消费金额
        /// </summary>
        public string E_TotalConsAmt { get; set; }

        /// <summary>
        /// 最后消费日期
        /// </summary>
        public string LastConsumeDateFrom { get; set; }

        /// <summary>
        /// 最后消费日期
        /// </summary>
        public string LastConsumeDateTo { get; set; }

        /// <summary>
        /// 积分失效日期
        /// </summary>
        public string EndDateFrom { get; set; }

        /// <summary>
        /// 积分失效日期
        /// </summary>
        public string EndDateTo { get; set; }
    }

    /// <summary>
    /// A plain option id and name pair. It is separate from PelmeRa.Model.DictTable, which
    /// OnLoadPage names by its full path.
    /// </summary>
    public  class DictTable
    {
        public string OptionId { get; set; }

        public string OptionName { get; set; }
    }

}
