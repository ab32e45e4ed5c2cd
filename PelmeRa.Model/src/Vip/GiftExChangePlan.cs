/*
 * Maps the header of an exchange plan sheet, which offers goods or gift vouchers to members for
 * points. Rows are listed with the newest OperDate first. Names for sheet type, branch scope,
 * promotion scope and operators come from left joins. The current approval stage comes from a
 * subquery over the multi-level approval tables. Its lines load as GiftExChangePlanEntry children
 * linked by SheetId. The plan also carries voucher validity settings and a send way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 兑换计划单主表
    /// </summary>
    [Table("GiftExChangePlan")]
    [JoinTables(@"  left join SysSheetTemplate z on z.SheetType = a.Type
                    left join Dict:BranchFlag e on e.Id = a.BranchFlag 
                    left join Operator b on b.Id = a.OperId 
                    left join Operator f on f.Id = a.ApproveOper 
                    left join Dict:PromotionFlag d on d.Id = a.PromotionFlag
                    left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class GiftExChangePlan : Entity
    {
        // Id is the sheet number, and child entries refer to it through their SheetId.
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }
        [Desc("机构范围")]
        public string BranchFlag { get; set; }
        [Desc("机构范围")]
        [Derive("e.Name")]
        public string BranchFlagName { get; set; }
        // BranchId has no joined name column here; it is used to pick the approval template in the
        // stage subquery.
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("促销范围状态")]
        public string PromotionFlag { get; set; }
        [Desc("促销范围状态")]
        [Derive("d.Name")]
        public string PromotionFlagName { get; set; }
        [Desc("会员类别")]
        public string VipClsId { get; set; }
        // BeginDate and EndDate bound the plan itself; the voucher validity fields further down
        // are separate.
        [Desc("起始日期")]
        public DateTime BeginDate { get; set; }
        [Desc("结束日期")]
        public DateTime EndDate { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        // ApproveFlag also drives StageName: once approved, the stage subquery result is ignored.
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }
        // StageId is matched against SeqNum in the approval flow, within the template whose
        // StatusFlag is '1' and whose sheet type equals Type.
        [Desc("多级审核")]
        public string StageId { get; set; }
        // Shows the fixed text '已审核' when ApproveFlag is 1; otherwise it shows the name of the
        // flow step at StageId. The template is looked up under the parent branch when the sheet's
        // branch has Property '9', and under the branch itself otherwise. With no matching step,
        // the column is null.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; } 
        [Desc("备注")]
        public string Memo { get; set; }
        // Details loads GiftExChangePlanEntry rows whose SheetId links them to this sheet. The
        // string passed to GetChildren must stay equal to the property name.
        [OneToMany("SheetId")]
        public List<GiftExChangePlanEntry> Details { get { return this.GetChildren<GiftExChangePlanEntry>("Details"); } }
        // PlanFlag uses '1' for gift vouchers and '0' for goods. The same codes appear in the
        // entry join, where GiftTicketCls rows get '1' and Item rows get '0'.
        [Desc("兑换类型")]
        public string PlanFlag { get; set; }
        /// <summary>
        /// 兑换类型
        /// </summary>
        [Desc("兑换类型")]
        [Calc]
        public string PlanFlagName
        {
            get 
            {
                // Only the exact string "1" maps to the voucher label. "0", null, empty or any
                // other value falls through to the goods label. For example, PlanFlag "1" gives
                // 兑换礼券 and PlanFlag "0" gives 兑换商品.
                if (PlanFlag == "1")
                {
                    return "兑换礼券";
                }
                return "兑换商品";
            }
        }
        // The voucher validity is stored both as a fixed date range (GiftBeginDate to GiftEndDate)
        // and as day counts (GiftBeginValidDays, GiftValidDays). GiftValidPeriodFlag sits
        // alongside them.
        [Desc("礼券有效期标识")]
        public string GiftValidPeriodFlag { get; set; }
        [Desc("礼券开始有效日期")]
        public DateTime GiftBeginDate { get; set; }
        [Desc("礼券结束有效日期")]
        public DateTime GiftEndDate { get; set; }
        // GiftBeginValidDays and GiftValidDays are plain ints, so zero is a legal stored value.
        [Desc("礼券有效期开始天数")]
        public int GiftBeginValidDays { get; set; }
        [Desc("礼券有效期天数")]
        public int GiftValidDays { get; set; }
        [Desc("发放方式")]
        public string SendWay { get; set; }
        [Desc("消息模版")]
        public string MessageTemplate { get; set; }
    }
}
