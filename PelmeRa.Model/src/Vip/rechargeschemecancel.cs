/*
 * Models a recharge-scheme cancel sheet: a header (RechargeSchemeCancel) plus entries
 * (RechargeSchemeCancelEntry) that each name one recharge scheme. The header joins supply display
 * names: the sheet type from SysSheetTemplate, the branch scope from the BranchFlag dictionary,
 * the branch, the maker and approver from Operator, and the scheme from RechargeScheme. The join
 * aliased m picks the approval stage whose SeqNum equals a.StageId, for this sheet type, from an
 * active template ('1'). That template must be bound to the making branch, or to the branch's
 * ParentId when its Property is '9'. For example, a sheet made at a Property '9' branch under
 * parent P uses P's templates.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 充值方案Model表头
    /// </summary>
    [Table("RechargeSchemeCancel")]
    [JoinTables(@"  left join SysSheetTemplate z on z.SheetType = a.Type
                    left join Dict:BranchFlag e on e.Id = a.BranchFlag 
                    left join Branch d on d.Id = a.BranchId 
                    left join Operator b on b.Id = a.OperId 
                    left join Operator f on f.Id = a.ApproveOper 
                    left join RechargeScheme g on g.Id=a.SchemeId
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
    [OrderBy(@" a.OperDate desc ")]
    public class RechargeSchemeCancel : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        /// <summary>
        /// 单据类型3=取消
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }

        /// <summary>
        /// 单据类型名称
        /// </summary>
        [Desc("单据类型")]
        [Derive(@"z.SheetName")]
        public string TypeName { get; set; }

        /// <summary>
        /// 充值方案计划单
        /// </summary>
        [Desc("充值方案计划单编码")]
        public string RechargeSchemePlanId { get; set; }

        /// <summary>
        /// 充值套餐编码
        /// </summary>
        [Desc("套餐编码")]
        public string SchemeId { get; set; }

        /// <summary>
        /// 充值套餐名称
        /// </summary>
        [Desc("套餐名称")]
        [Derive(@"g.Name")]
        public string SchemeName { get; set; }

        /// <summary>
        /// 机构范围
        /// </summary>
        [Desc("机构范围")]
        public string BranchFlag { get; set; }

        /// <summary>
        /// 机构范围名称
        /// </summary>
        [Desc("机构范围")]
        [Derive(@"e.Name")]
        public string BranchFlagName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive(@"d.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 参与会员范围
        /// </summary>
        [Desc("会员范围")]
        public string PromotionFlag { get; set; }

        /// <summary>
        /// 会员类别编码
        /// </summary>
        [Desc("会员编码")]
        public string VipClsId { get; set; }

        /// <summary>
        /// 制单人编码
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        [Desc("制单人")]
        [Derive(@"b.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 审核人编码
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        [Desc("审核人")]
        [Derive(@"f.Name")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审批
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 备注说明
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        // Entries are the RechargeSchemeCancelEntry rows whose SheetId equals this header's Id.
        // Each entry holds its own Sequence and RechargeSchemeId. The entry's scheme name is
        // derived from RechargeScheme through that id, so one cancel sheet can list several
        // schemes besides the header's SchemeId.
        [OneToMany("SheetId")]
        public List<RechargeSchemeCancelEntry> Details
        {
            // The string passed to GetChildren is the property's own name, "Details", the same
            // pattern the scheme model uses for its child lists. Keep the two in step if the
            // property is renamed.
            get { return GetChildren<RechargeSchemeCancelEntry>("Details"); }
        }
    }

    /// <summary>
    /// 充值方案 - 详情
    /// </summary>
    [Table("RechargeSchemeCancelEntry")]
    [JoinTables(@"   left join RechargeScheme g on g.Id=a.RechargeSchemeId
                 ")]
    public class RechargeSchemeCancelEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编码")]
        public string SheetId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// 充值套餐编码
        /// </summary>
        [Desc("套餐编码")]
        public string RechargeSchemeId { get; set; }

        /// <summary>
        /// 充值套餐名称
        /// </summary>
        [Desc("套餐名称")]
        [Derive(@"g.Name")]
        public string RechargeSchemeName { get; set; }
    }
}
