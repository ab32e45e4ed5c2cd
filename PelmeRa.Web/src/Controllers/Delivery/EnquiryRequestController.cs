/*
 * Serves the web page for enquiry (要货) sheets. It builds the SQL filter for the sheet list and
 * sends page flags read from system settings. It also fills in new sheets and sets display names
 * on loaded ones, validates and prepares sheets before saving, and handles the approve, stop,
 * copy, print and item-lookup actions. OnValidate runs its checks in a fixed order and returns on
 * the first failure; GetMustPay calls it before deciding whether prepayment is needed. Detail-grid
 * rows are all built by GetItemBySheetType into the column layout from GetTable.
 * SelectEnquiryRequestTemp stores template entries in _eteList, and GetItemBySheetType reads that
 * list for per-item quantity ranges within the same controller instance.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;
using PelmeRa.Model.Delivery;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.Delivery;
using PelmeRa.Bll.Purchase;

namespace PelmeRa.Web.Controllers.Delivery
{
    using Stock = PelmeRa.Model.Stock;
    /// <summary>
    /// 要货单
    /// </summary>
    public class EnquiryRequestController : SheetPageController<EnquiryRequest>
    {
        /// <summary>
        /// Retail_OpenYs（人力开启收银开通预售的控制）；只有此打开启用预售时可以收预订金
        /// </summary>
        public bool Retail_OpenYs = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_OpenYs", "").Value == "1" ? true : false;

        // 要货模板商品列表
        private List<EnquiryTemplateEntry> _eteList  = new List<EnquiryTemplateEntry>();

        #region Override
        /// <summary>
        /// Fixed function code handed to the base sheet controller; the value is used exactly as
        /// written.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0701";    
        }

        #endregion

        #region 页面事件

        #region 单据列表
        /// <summary>
        /// Sends the user's version type and default query day range so the list page can set its
        /// initial filter.
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                MultiVersion_Type = Sess.User.MultiVersion_Type,

                SheetQueryDaysBegin = Sess.User.SheetQueryDaysBegin,
                SheetQueryDaysEnd = Sess.User.SheetQueryDaysEnd
            };
        }
        /// <summary>
        /// 过滤查询的SQL
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {

            string Id = obj.Id;
            string BranchId =obj.BranchId;
            // The distribution-center filter comes from the request's DCBranchName field and is
            // decoded below as a key, like the branch and operator fields.
            string DCBranchId = obj.DCBranchName;
            string OperId = obj.OperId;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;

            // Starts with an always-true clause so every helper below can append "and ..." without
            // special-casing the first condition.
            string like = "1 = 1";
            SqlUtil.AndQDoubleLike(ref like, "a.Id", BaseUtil.VarToStr(Id));
            // Branch, DC and operator values arrive as encoded key/value text; only the key part
            // is compared, and AndQSame is given the decoded key.
            SqlUtil.AndQSame(ref like, "a.BranchId", BaseUtil.DecodeKeyAsStr(BranchId));
            SqlUtil.AndQSame(ref like, "a.DCBranchId", BaseUtil.DecodeKeyAsStr(DCBranchId));
            SqlUtil.AndQSame(ref like, "a.OperId", BaseUtil.DecodeKeyAsStr(OperId));

            // An empty start date falls back to a fixed early date and an empty end date to ten
            // years from today, so the date filter always has two bounds.
            DateTime txtSDate = (String.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom));
            DateTime txtEDate = (String.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo));

            // Both bounds are formatted as dates only, so any time part sent by the client is
            // dropped before the range is added.
            SqlUtil.AndQSmallDate(ref like, "a.operDate", txtSDate.ToString("yyyy-MM-dd"), txtEDate.ToString("yyyy-MM-dd"));

            SqlUtil.AndQSame(ref like, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));

            // Collects the checked receive-status boxes into a comma list; for example,
            // NotReceiving and Finish checked gives "1,3", which is split into {"1","3"} for an IN
            // clause.
            StringBuilder receiveStatuses = new StringBuilder();
            if (!BaseUtil.IsEmpty(obj.NotDelivery) && BaseUtil.VarToBool(obj.NotDelivery.Value))
            {
                receiveStatuses.Append("0");
            }
            if (!BaseUtil.IsEmpty(obj.NotReceiving) && BaseUtil.VarToBool(obj.NotReceiving.Value))
            {
                receiveStatuses.Append((receiveStatuses.Length == 0 ? "1" : ",1"));
            }
            if (!BaseUtil.IsEmpty(obj.PartReceiving) && BaseUtil.VarToBool(obj.PartReceiving.Value))
            {
                receiveStatuses.Append((receiveStatuses.Length == 0 ? "2" : ",2"));
            }
            if (!BaseUtil.IsEmpty(obj.Finish) && BaseUtil.VarToBool(obj.Finish.Value))
            {
                receiveStatuses.Append((receiveStatuses.Length == 0 ? "3" : ",3"));
            }
            // With no status box checked, no ReceiveStatus condition is added and sheets of every
            // status match.
            if (receiveStatuses.Length > 0)
            {
                SqlUtil.AndIn(ref like, "a.ReceiveStatus", receiveStatuses.ToString().Split(','));
            }

            // Stop selects sheets that have a cancel operator while their effect flag is still
            // '1'.
            if (!BaseUtil.IsEmpty(obj.Stop) && BaseUtil.VarToBool(obj.Stop.Value))
            {
                like += " and a.CancelOper is not null and a.EffectFlag = '1' ";
            }
            // EffectFlag "0" selects sheets that are not cancelled and are either past their
            // validity date or flagged '0'; the date is inserted with the default DateTime text
            // format.
            if (BaseUtil.VarToStr(obj.EffectFlag) == "0")
            {
                like += string.Format(" and IsNull(a.CancelOper,'') = '' and(a.ValidityDate<'{0}' or a.EffectFlag like '{1}')", DateTime.Now.Date, BaseUtil.VarToStr(obj.EffectFlag));
            }
            // EffectFlag "2" matches what OnLoadEntity shows as terminated: a cancel operator and
            // cancel date are set and the effect flag is '0'.
            if (BaseUtil.VarToStr(obj.EffectFlag) == "2")
            {
                like += " and a.CancelOper is not null and a.CancelDate is not null and a.EffectFlag = '0'";
            }
            // EffectFlag "1" needs the flag set and a validity date of today or later, so expired
            // sheets are left out.
            if (BaseUtil.VarToStr(obj.EffectFlag) == "1")
            {
                SqlUtil.AndQSame(ref like, "a.EffectFlag", BaseUtil.VarToStr(obj.EffectFlag));
                like += string.Format(" and a.ValidityDate>='{0}'", DateTime.Now.Date);
            }

            // When the operator has delivery branch grants, the list is limited to those branch
            // ids; otherwise the limit is built as a subquery on OperatorBranchGrant for the
            // operator.
            DataTable dtOperBranch = EntityBiz<OperatorBiz, Operator>.Proxy.GetDeliveryBranchGrant(Sess.User.ID);
            if (dtOperBranch.Rows.Count > 0)
            {
                StringBuilder strWhere = new StringBuilder();
                foreach (DataRow dr in dtOperBranch.Rows)
                {
                    // A comma goes before every id except the first, so branches B1 and B2 become
                    // 'B1','B2'.
                    if (strWhere.ToString().Length > 0)
                    {
                        strWhere.Append(",");
                    }
                    strWhere.Append("'" + dr["BranchId"]?.ToString() + "'");
                }

                string sqlBranch = " and a.BranchId in (" + strWhere.ToString() + ") ";
                like = like + sqlBranch;
            }
            else
            {
                like = like + " AND A.BranchId in (select BranchId from dbo.OperatorBranchGrant {where} OperId ='" + Sess.User.ID + "') ";
            }

            // The multi-stage approval clause for this entity type and user is appended last,
            // after all the other conditions.
            like += EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>.Proxy.GetOrderMultiSQL(this.EntityType, Sess.User.ID);

            return like;

        }
        #endregion

        #region  页面基础事件
        protected override object OnLoadPage(EnquiryRequest entity)
        {
            // Every setting here counts as on only when its stored value is exactly "1"; the
            // default "0" is used when the setting is absent.
            int isMustRV = DataBiz<MiscBiz>.Proxy.GetSystemValue("EnquiryNotAllowed_When_QtyNotEnough_OnCenter", "0") == "1" ? 1 : 0;
            bool alterCores = (DataBiz<MiscBiz>.Proxy.GetSystemValue("EnquiryRequest_AlterCores", "0") == "1" ? 1 : 0) != 0;
            // 加盟店要货时必须收款
            bool joinPay = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_JMEnquiryRequest_MustPay", "0") == "1" ? 1 : 0) != 0;
            // 考虑分子单位限制
            bool unitFactorLimit = (DataBiz<MiscBiz>.Proxy.GetSystemValue("DeliveryUnitFactor_Integral_Multiple", "0") == "1" ? 1 : 0) != 0;
            // 要货明细显示仓库库存 默认不显示
            var stockQtys = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_EnquiryRequest_ShowCrtStockQty", "0") == "1" ? 1 : 0) != 0;
            // 显示期末库存、在途库存 默认不显示
            var isShowStockQtys = (DataBiz<MiscBiz>.Proxy.GetSystemValue("SetDelivery_IsShowStockQtys", "0") == "1" ? 1 : 0) != 0;
            // These flags tell the page which columns and rules to show; the same settings are
            // enforced again on the server in OnValidate and GetMustPay.
            return new
            {
                isMustRV = isMustRV == 1,
                templateFlag = user.Delivery_EnquiryTemplate_Flag,
                MultiVersion_Type = user.System_MultiVersion_Type,
                alterCores = alterCores,
                joinPay = joinPay,
                unitFactorLimit = unitFactorLimit,
                stockQtys = stockQtys,
                IsShowStockQtys = isShowStockQtys,
                hideActualPrice = user.HideActualPriceFlag
            };
        }


        /// <summary>
        /// Fills a new sheet with the session operator and the current time, then sets the starting
        /// receive and effect states shown before the first save.
        /// </summary>
        protected override void OnNewEntity(EnquiryRequest entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            // 初始化
            entity.ReceiveStatus = "0";
            entity.ReceiveStatusName = "未发货";
            entity.EffectFlag = false;
            entity.EffectFlagName = "未生效";

            // DefaultBranch holds an encoded key/value pair: the key becomes BranchId and the
            // value the branch name. The branch record then gives the distribution center, shown
            // as "[id]name".
            if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                string strings = Sess.User.DefaultBranch;
                entity.BranchId = BaseUtil.DecodeKeyAsStr(strings);
                entity.BranchName = BaseUtil.DecodeValueAsStr(strings);

                var branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(BaseUtil.DecodeKeyAsStr(entity.BranchId));
                // 配送中心
                entity.DCBranchId = branch.DeliveryBranchId;
                entity.DCBranchName = "["+branch.DeliveryBranchId+"]" +branch.DeliveryBranchName;
            }
            // 有效期限天数
            string validDays = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_EnquiryRequest_ValidDays", null);
            // When the validity-days setting is missing or empty, ValidityDate is left unset. A
            // value of "7" gives now plus 7 days, which OnSaveEntity later moves to the end of
            // that day.
            if (!string.IsNullOrEmpty(validDays))
            {
                entity.ValidityDate = DateTime.Now.AddDays(BaseUtil.VarToInt(validDays));
            }
        }

        /// <summary>
        /// 加载单据后事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(EnquiryRequest entity)
        {
            // Display names are worked out from the stored flags on every load. An unapproved
            // sheet always shows 未发货 and 未生效, whatever status is stored.
            string effectFlagName = "未生效";
            string receiveStatusName = "未发货";

            // For an approved sheet, receive codes "0"–"3" map to their names; any other code
            // keeps the 未发货 default.
            if (entity.ApproveFlag)
            {
                // 已审核
                if (entity.ReceiveStatus == "3") receiveStatusName = "已收货";
                else if (entity.ReceiveStatus == "0") receiveStatusName = "未发货";
                else if (entity.ReceiveStatus == "1") receiveStatusName = "已发未收";
                else if (entity.ReceiveStatus == "2") receiveStatusName = "部分收货";
            }
            else
            {
                receiveStatusName = "未发货";
            }

            if (entity.ApproveFlag)
            {
                // 已审核
                if (!string.IsNullOrEmpty(entity.CancelOper) && !entity.EffectFlag)
                {
                    effectFlagName = "已终止";
                }
                else
                {
                    // Saved validity dates end at 23:59:59. A date of yesterday 23:59:59 is before
                    // today's midnight and shows as expired; today 23:59:59 shows as effective.
                    effectFlagName = entity.ValidityDate < DateTime.Today ? "已过期" : "已生效";
                }
            }
            else
            {
                effectFlagName = "未生效";
            }

            entity.EffectFlagName = effectFlagName;
            entity.ReceiveStatusName = receiveStatusName;
        }


        /// <summary>
        /// Runs the save checks in order and returns at the first failure with Status 0 and a
        /// message; Status becomes 1 only at the end. It can also change the entity: zero-quantity
        /// lines are dropped, and when editing, refreshed MaxEnquiryQty values may be written
        /// through Update.
        /// </summary>
        protected override ObjResult OnValidate(EnquiryRequest entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            // The limit is 4000 in LenValidate's units; the message counts it as 2000 Chinese
            // characters, i.e. two units each.
            if (!WebUI.LenValidate(entity.Memo, 4000))
            {
                result.Msg = "备注长度不能超过4000位字符（2000个汉字）。";
                return result;
            }
            // Compares against today's midnight, so any validity time falling on today passes.
            if (entity.ValidityDate < DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                result.Msg = "有效期限不能小于今天之前。";
                return result;
            }
            // 考虑多版
            if (Sess.User.MultiVersion_Type == "E" && user.Delivery_EnquiryTemplate_Flag)
            {
                // In version "E" with templates turned on, a sheet must name its template.
                if (string.IsNullOrEmpty(entity.TemplateId) || entity.TemplateId == "")
                {
                    result.Msg = "要货模板不能为空。";
                    return result;
                }
            }

            // Rejects the sheet when no line has a nonzero EnquiryQty. The next statement then
            // keeps only the nonzero lines for every later check.
            if (entity.Details.Where(t => !BaseUtil.Dequal(t.EnquiryQty, 0D)).ToList().Count == 0)
            {
                result.Msg = "要货数量不能都为0。";
                return result;
            }
            // 商品明际表中，可能有要货数量为0的商品
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.EnquiryQty, 0D)).ToList();

            // 判断是否是自采商品
            foreach (EnquiryRequestEntry erParam in entity.Details)
            {
                // Each line is checked against the self-purchase list for the sheet's branch; the
                // first match stops validation with that item named.
                if (EntityBiz<DeliveryItemZCBiz, DeliveryItemZC>.Proxy.CheckBranchItemIdByZC(BaseUtil.DecodeKeyAsStr(entity.BranchId), BaseUtil.VarToStr(erParam.ItemId)))
                {
                    result.Msg += "商品[" + BaseUtil.VarToStr(erParam.ItemId) + "] " + BaseUtil.VarToStr(erParam.ItemName) + "是自采商品不能要货。";
                    return result;
                }
            }


            // 要货数量受仓库库存控制
            if (DataBiz<MiscBiz>.Proxy.GetSystemValue("EnquiryRequest_NotAllowed_WhenReachStockLimit", "0") == "1")
            {
                foreach (EnquiryRequestEntry erParam in entity.Details)
                {
                    // With the stock-limit setting on, a line is refused when the branch's stock
                    // of that item is already over its maximum; the maximum is shown in the
                    // message.
                    if (EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.CheckIsOverStockMaxQty(BaseUtil.DecodeKeyAsStr(entity.BranchId), BaseUtil.VarToStr(erParam.ItemId)))
                    {

                        double maxQty = EntityBiz<StockBiz, Stock>.Proxy.GetItemStockLimitMaxQty(BaseUtil.VarToStr(erParam.ItemId), BaseUtil.DecodeKeyAsStr(entity.BranchId));
                        result.Msg += "商品[" + BaseUtil.VarToStr(erParam.ItemId) + "] " + BaseUtil.VarToStr(erParam.ItemName) + "库存已超过库存上限" + maxQty + "，不允许要货。";
                        return result;
                    }
                }
            }


            // The credit-line check only runs when the league credit setting, read for the user's
            // organization, is "1".
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("ssLeague_Branch_CreditLine_Manage", Sess.User.OrganNo).Value == "1")
            {
                string branchId = entity.BranchId;
                // Without a branch id, the method returns here with Status still 0 and an empty
                // message, and the later checks are skipped.
                if (string.IsNullOrEmpty(branchId))
                    return result;

                Branch branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId);


                // Only branches with property code 6 or 8 are held to a credit line.
                if (branch.Property == "6" || branch.Property == "8")
                {
                    // 总部战略合作信用额度
                    double creditLine = 0;
                    bool creditCheck = true;
                    // A property-8 branch with no credit line of its own uses its parent's credit
                    // line and id when the parent has property 6. The check is turned off entirely
                    // when that parent is the sheet's distribution center.
                    if (branch.LeagueCreditLine <= 0 && branch.Property == "8")
                    {
                        // 加盟商 可用信用额度新拿的加盟商总部的信用额度
                        Branch parnetBranch = EntityBiz<BranchBiz, Branch>.Proxy.Load(branch.ParentId);
                        if (parnetBranch.Property == "6")
                        {
                            if (parnetBranch.Id == entity.DCBranchId)
                            {
                                creditCheck = false;
                            }
                            branch = parnetBranch;
                        }
                    }
                    creditLine = branch.LeagueCreditLine;
                    // 本次开单金额
                    double thisOrderAmt = entity.Details.Sum(i => i.SubAmt);
                    // 本次可用信用额度
                    double PrepayBalanceAmt = 0;
                    // 未完成总额度（已审核，未完成 - 已收款）
                    double unFinishedOrderAmt = 0;
                    // Outstanding amount is the sum of SheetAmt minus PaidAmt over the returned
                    // sheets; rows (1000, 400) and (500, 500) give 600.
                    DataTable allCustomerSale = EntityBiz<AlliedShopSheetStatusBiz, AlliedShopSheetStatus>.Proxy.ListByAlliedShopId(branch.Id, Sess.User.ID);
                    foreach (DataRow dr in allCustomerSale.Rows)
                    {
                        unFinishedOrderAmt = unFinishedOrderAmt + BaseUtil.VarToFloat(dr["SheetAmt"])
                            - BaseUtil.VarToFloat(dr["PaidAmt"]);
                    }

                    // 加盟商已审核未完成单据(金额)
                    double alreadyAmt = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.GetSumVARAmtInfo(branchId);
                    // Available credit is the credit line minus outstanding minus already-approved
                    // amounts; alreadyAmt is looked up by the sheet's own branch id even when the
                    // parent's line is applied. For example, 10000 − 600 − 3000 = 6400, so a 7000
                    // order fails.
                    PrepayBalanceAmt = creditLine - unFinishedOrderAmt - alreadyAmt;

                    //本次开单超出本次可用信用额度
                    if (creditCheck && PrepayBalanceAmt < thisOrderAmt)
                    {
                        result.Msg = "该加盟商可用信用额度不足!";
                        return result;
                    }
                }
            }


            // Set when any line's stored DC maximum is out of date; the refreshed values are saved
            // only if every later check passes.
            bool maxQtyChanged = false;
            // 新增单据，不需要处理 编辑单据才需要判断
            if (!entity.IsNewEntity)
            {
                // For edits, the stored copy is reloaded so a sheet approved elsewhere can no
                // longer be saved.
                if (EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.Load(entity.Id).ApproveFlag)
                {
                    result.Msg = "单据已审核,无法保存。";
                    return result;
                }
                // 受配送中心库存影响
                if (DataBiz<MiscBiz>.Proxy.GetSystemValue("EnquiryNotAllowed_When_QtyNotEnough_OnCenter", "0") == "1")
                {
                    // Only stock-managed items are limited. The DC's orderable quantity is
                    // compared with the line's MaxEnquiryQty at three decimals, and the line is
                    // refreshed when the two differ.
                    for (int i = 0; i < entity.Details.Count; i++)
                    {
                        string itemId = entity.Details[i].ItemId;
                        var item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);
                        if (item.StockFlag == true)
                        {
                            string maxQty = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.GetStockQtyByBranchIdAndItemId(entity.DCBranchId, itemId);
                            // 如果配送中心只有足够库存了,那么返回配送中心库存
                            if (!BaseUtil.Dequal(BaseUtil.VarToFloat(maxQty, 3), BaseUtil.VarToFloat(entity.Details[i].MaxEnquiryQty, 3), 4))
                            {
                                entity.Details[i].MaxEnquiryQty = BaseUtil.VarToFloat(maxQty, 3);
                                maxQtyChanged = true;
                            }
                            // Actual quantities of every line with the same item are added
                            // together, so two lines of one item with 6 and 5 against a maximum of
                            // 10 give 11 and are refused.
                            var totalActual = BaseUtil.VarToFloat(entity.Details.Where(a => a.ItemId == itemId).Sum(a => a.ActualQty), 3);

                            if (totalActual > BaseUtil.VarToFloat(maxQty, 3))
                            {
                                result.Msg = "商品[" + itemId.Trim() + "]" +entity.Details[i].ItemName + "要货数量不能大于配送中心可订货数量" + BaseUtil.VarToFloat(maxQty, 3) + "。";
                                return result;
                            }
                        }
                    }
                }




            }

            // Writes the refreshed maximum quantities through the business layer before returning
            // success.
            if (maxQtyChanged)
            {
                EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.Update(entity);
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 保存单据前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(EnquiryRequest entity)
        {
            // The sheet amount is recalculated from the line SubAmt values on every save instead
            // of being taken from the client.
            entity.Amount = entity.Details.Sum(i => i.SubAmt);

            if (entity.IsNewEntity)
            {
                // A new sheet gets a "YH" sheet number from the number generator for its branch
                // and is reset to not effective, with the current operator.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("YH",entity.BranchId);

                entity.Type = "YH";
                // 初始化
                entity.EffectFlag = false;
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
   
            }

            // Moves the validity date to 23:59:59 of the same day so the sheet counts as valid for
            // all of its last day in the list filter and in OnLoadEntity.
            entity.ValidityDate = DateTime.Parse(entity.ValidityDate.ToString("yyyy-MM-dd") + " 23:59:59 ");

            // 移除要货数量为0的商品
            entity.Details.RemoveAll(x => BaseUtil.Dequal(x.EnquiryQty, 0D));

            // 保存单据时候
            entity.IsPosCreate = "0";

        }
        #endregion

        #region 附加事件
        /// <summary>
        /// 复制单据打开前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnCopyBefore(ref EnquiryRequest entity)
        {
            // 根据ID重新取数据
            EnquiryRequest pNew = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.Load(entity.Id);
            // 设置单据初始信息
            pNew.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("YH", entity.BranchId);


            // The copy starts from the stored sheet with a new number and takes the current
            // operator. Approval, cancel, receive status, print count, stage and delivery date are
            // cleared so it behaves as a fresh unapproved draft; DateTime.MinValue stands in for
            // no date.
            pNew.OperId = Sess.User.ID;
            pNew.OperDate = DateTime.Now;
            pNew.OperBranchId = Sess.User.OrganNo;

            pNew.ApproveFlag = false;
            pNew.ApproveOper = null;
            pNew.ApproveDate = DateTime.MinValue;
            pNew.EffectFlag = false;

            pNew.CancelOper = null;
            pNew.CancelDate = DateTime.MinValue;
            pNew.CancelReason = null;
            pNew.ReceiveStatus = "0";
            pNew.PrintCount = 0;
            pNew.IsAuto = null;
            pNew.StageId = null;
            pNew.DeliveryDate = DateTime.MinValue;

            // Each line is re-linked to the new sheet number with FlowId 0. With the DC stock
            // setting on, its MaxEnquiryQty is reloaded from the distribution center's current
            // stock at three decimals.
            foreach (var entry in pNew.Details)
            {
                entry.FlowId = 0D;
                entry.SheetId = pNew.Id;

                // 受配送中心库存影响
                if (DataBiz<MiscBiz>.Proxy.GetSystemValue("EnquiryNotAllowed_When_QtyNotEnough_OnCenter", "0") == "1")
                {
                    string strQty = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.GetStockQtyByBranchIdAndItemId(entity.DCBranchId, entry.ItemId);

                    entry.MaxEnquiryQty = BaseUtil.VarToFloat(strQty, 3);

                }
            }

            // Replaces the caller's reference so the page opens the prepared copy instead of the
            // original.
            entity = pNew;

        }
        /// <summary>
        /// 选择机构事件
        /// </summary>
        [HttpPost]
        public object SelectBranch(dynamic obj)
        {
            // Returns Status 0 without the branch when its DeliveryBranchFlag is "0". Otherwise it
            // first recalculates the branch's in-transfer quantities, then returns the branch with
            // Status 1.
            ObjResult op = new ObjResult();
            op.Status = 0;

            string branchId = obj.BranchId;
            Branch branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId);
            if (branch.DeliveryBranchFlag == "0")
            {
                op.Status = 0;
                return new { op };
            }

            EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.UpdateInTransferQtyAuto(branchId);

            op.Status = 1;
            return new { op, branch };
        }
        /// <summary>
        /// 根据商品，提供商品所有计量单位
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            // Passes the item id with fixed option flags to the item business layer and returns
            // its unit table unchanged.
            string itemId = obj.ItemId;
            return EntityBiz<ItemBiz, Item>.Proxy.GetItemUnits(itemId, true, false, true, false);
        }

        /// <summary>
        /// 通过商品，单位变换， 变化商品信息，包括价格，库存数量
        /// </summary>
        /// <param name="SheetType"></param>
        /// <param name="BranchId"></param>
        /// <param name="CustomerId"></param>
        /// <param name="ItemId"></param>
        /// <param name="UnitId"></param>
        [HttpGet]
        public object SelectItemUnit(string SheetType, string BranchId, string CustomerId, string ItemId, string UnitId)
        {
            // Repackages the query-string values with the session operator and empty sale-mode and
            // item-type values for the item business layer's SelectItemUnit.
            string OperId = Sess.User.ID;
            string OperBranchId = Sess.User.OperBranchId;
            string Type = SheetType;
            string Branch = BranchId;
            string Customer = CustomerId;
            string SaleMode = "";
            string ItemType = "";
            string itemId = ItemId;
            string unitId = UnitId;

            return EntityBiz<ItemBiz, Item>.Proxy.SelectItemUnit(OperId, OperBranchId, Type, Branch, Customer, SaleMode, ItemType, itemId, unitId);
        }
        /// <summary>
        /// 审核单据
        /// </summary>
        protected override ObjResult OnEvtatixApprove(string id,bool IsEvtatixApprove)
        {
            // Loads the sheet's branch to check its request time window. The times are stored as
            // digits and get a colon after the second character, so "0830" becomes "08:30".
            // Outside the window, approval is refused with Code "666".
            ObjResult op = new ObjResult() { Status = 0, Msg = "" };
            //判断要货机构是否在有效范围内
            Branch branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.Load(id).BranchId);
            if (!BaseUtil.IsEmpty(branch.RequestBeginTime) && !BaseUtil.IsEmpty(branch.RequestEndTime))
            {
                var BranchBeginTime = branch.RequestBeginTime.Insert(2, ":");
                var BranchEndTime = branch.RequestEndTime.Insert(2, ":");
                if (!IsSheetOperaTime(BranchBeginTime, BranchEndTime))
                {
                    op.Status = 0;
                    op.Code = "666";
                    op.Msg = "当前要货机构只能在"+BranchBeginTime+"到"+ BranchEndTime+"时段内审核要货单";
                    return op;
                }
            }
            EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.Approve(id, true, Sess.User.ID, IsEvtatixApprove);
            op.Status = 1;
            return op;
        }
        //判断是否在单据操作时间
        protected bool IsSheetOperaTime(string timeBegin,string timeEnd)
        {
            // Only the time of day is compared. The end is pushed one minute later so the whole
            // end minute counts; a window of 08:30 to 17:00 allows approval until 17:00:59.
            DateTime timeBegin2 = DateTime.Parse(timeBegin);
            TimeSpan ts1 = timeBegin2.TimeOfDay; //弄成24小时制   
            DateTime timeEnd2 = DateTime.Parse(timeEnd);
            TimeSpan ts2 = timeEnd2.TimeOfDay.Add(TimeSpan.FromMinutes(1)); //弄成24小时制  
            TimeSpan ts3  = DateTime.Now.TimeOfDay;
            if (ts3>= ts1 && ts3 < ts2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 加盟店要货需要预先收款
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object GetMustPay(EnquiryRequest entity)
        {
            // Runs the full OnValidate first, so the entity may be trimmed and updated maximums
            // may be saved before the payment decision is made.
            ObjResult op = new ObjResult();
            op.Status = 0;
            var valid = OnValidate(entity);
            if (valid.Status != 1)
            {
                op.Status = 0;
                op.Msg = valid.Msg;
                return op;
            }

            // 判断配置参数
            bool isJoinPay = (DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_JMEnquiryRequest_MustPay", "0") == "1" ? 1 : 0) != 0;

            // 判断机构类型
            Branch branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(entity.BranchId);
            // A branch that fails to load is treated as having no property, and so as not a join
            // branch.
            string branchProp = branch == null? "" :branch.Property;
            bool isJoinBranch = false;
            if (branchProp == "6" || branchProp == "8") // 6（加盟）8（加盟商自营）
            {
                isJoinBranch = true;
            }

            // 默认返回值
            string accountId = "";
            string accountName = "";
            string type = "";
            bool status = false;


            // Payment is needed only when presale is off, the sheet is unapproved, the must-pay
            // setting is on, the posted Amount is positive and the branch is a join branch.
            if (!Retail_OpenYs && !entity.ApproveFlag && isJoinPay && entity.Amount > 0
                && isJoinBranch)
            {
                // 需要先收预付金
                accountId = DataBiz<MiscBiz>.Proxy.GetSystemValue("Account_Evtatix_CustBranchId", "");
                accountName = DataBiz<MiscBiz>.Proxy.GetSystemValue("Account_Evtatix_CustKey", "");

                // 默认类型  常规（收预付金）    需要预付款的机构，只能开常规单据
                type = DataBiz<MiscBiz>.Proxy.GetSystemValue("Account_Evtatix_DefaultType", "0");  //  预订单类型
                // The configured default type is remapped: "0" becomes "1", "2" becomes "0", and
                // any other value is returned as read.
                if (type == "0") // 常规单据, 需要增加收预付款
                {
                    type = "1";
                }
                if (type == "2")
                {
                    type = "0";
                }

                status = true;
            }
            else
            {
                status = false;
            }

            // 使用对象，返回当前事件必须多个数据
            op.Data = new { status = status, amount = entity.Amount, accountId = accountId, accountName = accountName, type = type };
            // Status 1 here only means the check ran; whether payment is needed is given by status
            // inside Data.
            op.Status = 1;
            return op;
        }

        protected override DataTable CombineTable(DataTable dt)
        {
            // Rebuilds rows in the GetTable layout, copying only its columns, so every source row
            // must contain all of them. Rows are then merged on ItemId, Barcode and UnitId, with
            // the listed quantity columns named as the merge fields.
            DataTable newDt = GetTable();
            foreach (DataRow row in dt.Rows)
            {
                DataRow reNewRow = newDt.NewRow();
                foreach (DataColumn colum in newDt.Columns)
                {
                    reNewRow[colum.ColumnName] = row[colum.ColumnName];
                }
                DbUtil.MergeRows(newDt, reNewRow, "ItemId,Barcode,UnitId", "TransferQty,ActualQty");
            }
            return newDt;
        }

        protected override ObjResult OnStop(string id, string cancelReason)
        {
            // Stops the sheet through the business layer; any text in the error output turns the
            // result into a failure carrying that text.
            ObjResult op = new ObjResult() { Status = 0, Msg = "" };
            EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.OrderStop(id, Sess.User.ID, cancelReason, out string error);
            if (!string.IsNullOrEmpty(error))
            {
                op.Msg = error;
                return op;
            }
            op.Status = 1;
            return op;
        }

        /// <summary>
        /// 增加打印次数
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            // Always reports success once the business layer has been asked to raise the print
            // count.
            ObjResult op = new ObjResult();
            op.Status = 1;
            EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.AddPrintCount(Id);

            return op;
        }

        /// <summary>
        /// 选择要货列表模板出的商品数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public object SelectEnquiryRequestTemp(dynamic obj)
        {
            // Loads the template's entries into _eteList and joins their item ids with ";", so A,
            // B and C give "A;B;C". With no "$qty" suffix, every row starts with EnquiryQty 0.
            DataTable dt = GetTable();
            ObjResult bc = new ObjResult();
            ObjResult op = new ObjResult();
            op.Status = 0;
            string tempId = obj.tempId;
            // Without a template id, op keeps Status 0 and the returned data is empty.
            if (!string.IsNullOrEmpty(tempId))
            {
                _eteList = EntityBiz<EnquiryTemplateBiz, EnquiryTemplate>.Proxy.Load(tempId).Details;
                StringBuilder itemIds = new StringBuilder();
                // 判断是否有指定要货的商品
                if (_eteList.Any())
                {
                    for (int i = 0; i < _eteList.Count; i++)
                    {
                        itemIds.Append(_eteList[i].ItemId);
                        if (i != _eteList.Count - 1)// 最后一个不用加分号
                        {
                            itemIds.Append(";");
                        }
                    }
                }
                op.Status = 1;
                bc = this.GetItemBySheetType(dt,"YH",itemIds.ToString(),obj);
            }
            return new { op,bc.Data };
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // 考虑多版：C版、E版
            if (Sess.User.MultiVersion_Type == "E" && user.Delivery_EnquiryTemplate_Flag)
            {
                ObjResult ob = new ObjResult();
                ob.Status = 0;
                ob.Msg = "";
                ob.Msg = "只能通过要货模板要货。";
                return ob;
            }
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            ObjResult bc = new ObjResult();
            bc = this.GetItemBySheetType(dt, sheetType, id,param);

            return bc;
        }

        /// <summary>
        /// id holds ";"-separated entries, each optionally "itemId$qty", where the quantity follows
        /// the last '$'. For example, "1001$5;1002" gives item 1001 with quantity 5 and item 1002
        /// with quantity 0.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            StringBuilder stb = new StringBuilder();
            string BranchId = param.BranchId;
            string DCBranchId = param.DCBranchId;
            string[] items = id.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                string itemId = items[i] == null ? null : items[i].Trim();
                if (itemId != null && itemId.LastIndexOf('$') > 0) itemId = itemId.Substring(0, itemId.LastIndexOf('$')).Trim();
                double qty = BaseUtil.VarToFloat(items[i].LastIndexOf('$') > 0 ? items[i].Substring(items[i].LastIndexOf('$') + 1) : "0");
                ItemProc it = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("YH", Sess.User.ID, Sess.User.OperBranchId, DCBranchId, BranchId, null, null, itemId, "0", 0, out string error);
                // An item the lookup rejects adds its error text to the message and gets no row;
                // the other items are still processed.
                if (!string.IsNullOrEmpty(error) && error != "")
                {
                    stb.Append(error);
                    continue;
                }
                DataRow dr = dt.NewRow();
                dr["ItemId"] = it.Id;
                dr["Barcode"] = it.Barcode;
                dr["ItemName"] = it.Name;
                dr["ProductPlace"] = it.ProductPlace;
                dr["UnitId"] = it.UnitId;
                dr["UnitName"] = it.UnitName;
                dr["Size"] = it.Size;
                dr["EnquiryQty"] = qty;
                dr["InTransferQty"] = it.InTransferQty;
                dr["InDeliveryQty"] = it.InDeliveryQty;
                dr["UnitFactor"] = it.UnitFactor;
                dr["ActualPrice"] = it.ActualPrice;
                dr["RetailPrice"] = it.RetailPrice;
                dr["VipPrice"] = it.VipPrice;

                var profit = "0";
                // Reference margin is (retail − actual) / retail shown as a percentage with two
                // decimals; retail 10 and actual 8 give about 20.00%.
                if (it.RetailPrice >= 0 && !BaseUtil.Dequal(Convert.ToDouble(it.ActualPrice), 0D))
                {
                    profit = ((it.RetailPrice - Convert.ToDouble(it.ActualPrice)) / it.RetailPrice).ToString("p2");
                }
                else
                {
                    profit = "0";
                }
                dr["ReferenceProfit"] = profit;

                dr["Memo"] = it.Memo;
                dr["ReceivedQty"] = 0;
                dr["EnquiryStockQty"] = it.EnquiryStockQty;// 预订库存
                dr["StockQty"] = it.StockQty;// 仓库库存
                // 要货数量可以设置范围
                if (Sess.User.MultiVersion_Type == "E" && user.Delivery_EnquiryTemplate_Flag && _eteList != null && _eteList.Count > 0)
                {
                    // In template mode each row takes its allowed quantity range from the template
                    // entry for the same item.
                    dr["MinActualQty"] = _eteList.Where(a => a.ItemId == it.Id).FirstOrDefault().MinActualQty;
                    dr["MaxActualQty"] = _eteList.Where(a => a.ItemId == it.Id).FirstOrDefault().MaxActualQty;
                }
                if (DataBiz<MiscBiz>.Proxy.GetSystemValue("EnquiryNotAllowed_When_QtyNotEnough_OnCenter", "0") == "1")
                {
                    dr["MaxEnquiryQty"] = it.MaxEnquiryQty;
                }
                // 分销
                dr["DMS"] = it.DMS;

                dr["PieceQty"] = 0;
                dr["PiecePrice"] = 0;

                // Columns are created untyped and hold strings, so values are converted back to
                // numbers. Quantity 5 with factor 12 and price 2 gives ActualQty 60 and SubAmt
                // 120.
                dr["ActualQty"] = BaseUtil.VarToFloat(dr["EnquiryQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]);
                dr["SubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);

                dt.Rows.Add(dr);
            }
            return new ObjResult { Msg = BaseUtil.VarToStr(stb), Data = dt };
        }
        #endregion

        #endregion

        #region 编辑器
        /// <summary>
        /// 创建商品选择器数据源
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // An empty SelectItemParams XML is decoded into the parameter object, which is then
            // filled from the session and the request; the query asks for the first page with a
            // page size of 1.
            string sqlFilter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParams = new EntityParams();
            entityParams.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            entityParams.SqlFilter = sqlFilter;

            SelectItemParams aParams = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;

           
            aParams.SheetType = "YH";
            aParams.OperId = Sess.User.ID;
            aParams.OperBranchId = Sess.User.OperBranchId;
            aParams.BranchId = obj.Param.BranchId;
            // The distribution-center id from the request is stored in the DCBranchName field of
            // the parameters.
            aParams.DCBranchName = obj.Param.DCBranchId;
            string queryParam = obj.QueryParam.FieldValue;
            DataTable table = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(queryParam, false);
            // When the typed text matches exactly one item row, the search is narrowed to that
            // row's barcode; otherwise Share.GetValueToSql builds the condition from the text with
            // the "cb" tag.
            if (table.Rows.Count == 1)
                aParams.SQL = string.Format(" and Item.Barcode = '{0}'", table.Rows[0]["Barcode"]);
            else
                aParams.SQL = Share.GetValueToSql(queryParam, "cb");

            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, aParams);

        }
        #endregion

        #region 附加函数

        private DataTable GetTable()
        {
            // Column layout shared by GetItemBySheetType, SelectEnquiryRequestTemp and
            // CombineTable. Columns added by name alone have the string type, so callers must
            // convert numeric values themselves.
            DataTable dt = new DataTable()
            {
                Columns = {
            {"FlowId"},
            {"ItemId"},  // 商品编码
            {"Barcode"}, // 条形码
            {"ItemName"},// 商品名称
            {"ProductPlace"},// 产地
            {"UnitId"},      // 计量单位
            {"UnitName"},    // 计量单位名称
            {"Size"},        // 规格
            {"EnquiryQty"},  // 要货数量
            {"ActualQty"},   // 配送数量
            {"InTransferQty"},// 要货在途数量
            {"InDeliveryQty"},// 配送单在途数量
            {"UnitFactor"},  // 换算系数
            {"ActualPrice"}, // 配送价
            {"RetailPrice"}, // 零售价
            {"VipPrice"},    // 会员价
            {"ReferenceProfit"},    // 参考毛利率
            {"Memo"},        // 备注
            {"ReceivedQty"}, // 已收货数量
            {"SubAmt"},      // 金额
            {"EnquiryStockQty"},// 预订库存
            {"StockQty"},    // 原：订货库存 改为库存
            {"MinActualQty"},// 最小
            {"MaxActualQty"},// 最大
            {"DMS"},         // 原： 考核库存，改为显示分销级别
            {"PieceQty"},    // 整件数量
            {"PiecePrice"},  // 整件价
                    {"MaxEnquiryQty"}, //允许最大配送数量(配送中心可要的数量)
                }
            };
            return dt;
        }
        #endregion
    }
}
