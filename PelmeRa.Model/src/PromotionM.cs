/*
 * Maps a promotion sheet header from the Promotion table (alias a), with the newest OperDate
 * first. Operator names, dictionary labels and the current multi-level approval stage come from
 * left joins, and the Derive properties either pull those joined values or compute SQL CASE
 * labels. Line items, gifts, rule rows and VIP-class grants hang off the sheet as four child
 * lists, fetched through the Entity base with GetChildren and linked by SheetId. A few getters add
 * local defaults or fixed labels on top of the stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    // In join m, a stage row matches only when StatusFlag is '1', SeqNum equals StageId, SheetType
    // equals Type, and its BranchId is the operator branch's ParentId when that branch has
    // Property '9', or the branch's own Id otherwise. For example, an operator branch with
    // Property '9' and parent P looks up P's approval flow.
    [Desc("促销单")]
    [Table("Promotion")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Dict:PromotionFlag d on d.Id = a.PromotionFlag
                   left join Dict:BranchFlag e on e.Id = a.BranchFlag 
                   left join Dict:FoldedFlag f on f.Id = a.FoldedFlag 
                   left join Dict:PromotionAmtFlag g on g.Id = a.PromotionAmtFlag 
                   left join Dict:MultiplicateFlag i on i.Id = a.MultiplicateFlag 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.OperBranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class PromotionM : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("促销计划进价单")]
        public string PurchasePriceSheet { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("机构范围状态")]
        public string BranchFlag { get; set; }

        [Desc("机构范围状态")]
        [Derive("e.Name")]
        public string BranchFlagName { get; set; }

        [Desc("机构")]
        public string BranchId { get; set; }

        // Computed in SQL by the database function dbo.Bi_Fn_Get_BranchGroupByIds from the raw
        // BranchId value.
        [Desc("机构名称")]
        [Derive("dbo.Bi_Fn_Get_BranchGroupByIds(a.BranchId)")]
        public string BranchName { get; set; }

        [Desc("促销范围状态")]
        public string PromotionFlag { get; set; }

        // PromotionFlagName, BranchFlagName, FoldedFlagName, PromotionAmtFlagName and
        // MultiplicateFlagName each read the Name of their Dict join (d, e, f, g, i) matched on
        // the raw flag column, so a code with no dictionary entry gives NULL.
        [Desc("促销范围状态")]
        [Derive("d.Name")]
        public string PromotionFlagName { get; set; }

        [Desc("会员类别")]
        public string VipClsId { get; set; }

        [Calc]
        [Desc("会员类别名称")]
        public string VipClsName { get; set; }

        [Desc("超量金额")]
        public double ShresholdAmt { get; set; }

        [Desc("附加金额")]
        public double AffixAmt { get; set; }

        [Desc("整单折扣")]
        public double Discount { get; set; }

        [Desc("返利金额")]
        public double ProfitAmt { get; set; }

        [Desc("返利类型")]
        [CharBool]
        public bool ProfitType { get; set; }

        [Desc("套餐价格")]
        public double SuitePrice { get; set; }

        [Desc("促销方式")]
        public string PromotionWay { get; set; }

        // Null is treated as '0': '0' means by category, '1' by brand, '2' single item and '3'
        // whole store, and any other value gives NULL.
        [Desc("促销方式")]
        
       
        [Derive(@"(case isNull(a.PromotionWay,'0')
                        when '0' then '按类别'
                        when '1' then '按品牌'
                        when '2' then '按单品' 
                        when '3' then '全场' end)")]
        public string PromotionWayName { get; set; }

        [Desc("促销方式范围")]
        public string PromotionWayStr { get; set; }

        [Desc("起始日期")]
        public DateTime BeginDate { get; set; }

        [Desc("结束日期")]
        public DateTime EndDate { get; set; }

        [Desc("工作日标识")]
        [CharBool]
        public bool WeekdayFlag { get; set; }

        // Never returns null or empty: an unset, null or empty backing value reads back as "0",
        // while any other value, such as "1", is returned unchanged.
        [Desc("促销日标识")]
        public string PromotionDayFlag { 
            get
            {
                if (!string.IsNullOrEmpty(_promotionDayFlag))
                {
                    return _promotionDayFlag;
                }
                else
                {
                    return "0";
                }
            }
            set
            {
                _promotionDayFlag = value;
            }
        }
        // Backing store for PromotionDayFlag; as an auto-property it keeps whatever was assigned,
        // including null.
        [Calc]
        private string _promotionDayFlag { get; set; }
        
        [Calc]
        [Desc("促销日(几号)")]
        public string PromotionDayStr { get; set; }

        [Desc("生效工作日")]
        public string WeekdayStr { get; set; }

        [Desc("会员生日标识")]
        public string VipBirthdayFlag { get; set; }

        [Desc("会员折上折标识")]
        [CharBool]
        public bool VipDiscountFlag { get; set; }
                
        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        // Once ApproveFlag is 1 the label is '已审核' whatever the stage; otherwise it is the stage
        // name from join m, which is NULL when no flow row matches.
        [Desc("多级审核")]
        [Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("整单标志")]
        public string WholeFlag { get; set; }

        [Desc("特价商品参与折扣标志")]
        public string FoldedFlag { get; set; }

        [Desc("特价商品参与折扣标志")]
        [Derive("f.Name")]
        public string FoldedFlagName { get; set; }

        [Desc("特价商品金额计算标志")]
        public string PromotionAmtFlag { get; set; }

        [Desc("特价商品金额计算标志")]
        [Derive("g.Name")]
        public string PromotionAmtFlagName { get; set; }

        [Desc("赠品赠送方式")]
        public string PresentFlag { get; set; }

        [Desc("赠品任选数量")]
        public string PresentChooseNum { get; set; }

        // Null counts as '0' ('任选其一'), '1' gives '全部赠送', and any other flag appends
        // PresentChooseNum cast to varchar(4), so flag '2' with PresentChooseNum '3' reads '任选其3'.
        [Desc("赠品赠送方式")]
        [Derive(@"(case isNull(a.PresentFlag,'0') when '0' then '任选其一' when '1' then '全部赠送' else ('任选其'+CAST(a.PresentChooseNum as varchar(4))) end )")]
        public string PresentFlagName { get; set; }

        [Desc("满金额特价倍增标志")]
        public string MultiplicateFlag { get; set; }

        [Desc("满金额特价倍增标志")]
        [Derive("i.Name")]
        public string MultiplicateFlagName { get; set; }

        [Desc("时间段标志")]
        [CharBool]
        public bool PeriodFlag { get; set; }

        [Desc("开始时间")]
        public string BeginTime { get; set; }
        [Desc("结束时间")]
        public string EndTime { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("促销模式")]
        public string PromotionModel { get; set; } 

        [Desc("促销方式")]
        public string PromotionFun { get; set; }


        [Desc("活动名称")]
        public string ActivityName { get; set; }

        [Calc]
        [Desc("是否所有机构权限")]
        public string SuperGrantFlag { get; set; }


        // Each of the four child-list getters passes its own property name as the key to
        // GetChildren, and each list is linked through the child's SheetId.
        [OneToMany("SheetId")]
        public List<PromotionGifts> Gifts 
        { 
            get
            {
                return base.GetChildren<PromotionGifts>("Gifts");
            }
        }
       
        [OneToMany("SheetId")]
        public List<PromotionEntry> Details 
        {
            get
            {
                return base.GetChildren<PromotionEntry>("Details");
            }
        }

        [OneToMany("SheetId")]
        public List<PromotionRulesEntry> RuleDetails
        {
            get
            {
                return base.GetChildren<PromotionRulesEntry>("RuleDetails");
            }
        }

        [Desc("不同商品不累计")]
        public string DiffItemNotCumuFlag { get; set; }

        [OneToMany("SheetId")]
        public List<SheetVipClsGrant> VipClsDetails
        {
            get
            {
                return base.GetChildren<SheetVipClsGrant>("VipClsDetails");
            }
        }

        // Derive("''") makes the query yield an empty string for this column, and the setter
        // discards any value, so the text always comes from the getter below.
        [Derive("''")]
        [Desc("促销方式")]
        public string PromotionWayText 
        {
            get 
            {
                // A null or empty result returns an empty string before any comparison is made.
                string PWType = BaseUtil.VarToStr(PromotionWay);
                if (String.IsNullOrEmpty(PWType))
                    return string.Empty;
                // Only "0" maps to '类别'; every other non-empty value, including "2" and "3",
                // returns '品牌', which differs from PromotionWayName.
                return (PWType == "0" ? "类别" : "品牌");
            }
            set { }
        }


        [Desc("积分规则")]
        public string PromotionIntegralFlag { get; set; }
        [Desc("特价商品积分设置")]
        public double PromotionIntegralSet { get; set; }
        // Model and Fun are selected as empty strings by their Derive expressions.
        [Derive("''")]
        public string Model { get; set; }
        [Derive("''")]
        public string Fun { get; set; }

        [Desc("会员限购")]
        public String LimitedTimes { get; set; }

        // Stop and Change have getters only and return the fixed labels '终止' and '变更', whatever
        // the sheet holds.
        [Desc("终止")]
        [Calc]
        public string Stop { get { return "终止"; } }

        [Desc("变更")]
        [Calc]
        public string Change { get { return "变更"; } }

        [Desc("会员生日标识")]
        [Calc]
        public string VipBirthdayFlag1 { get; set; }

        [Desc("每月天")]
        [Calc]
        public string MonthDays { get; set; }

        [Desc("排除商品")]
        [Calc]
        public string PromotionOutsideItem { get; set; }

        [Desc("促销机构选中项")]
        [Calc]
        public int BranchSelectQty { get; set; }
    }
}
