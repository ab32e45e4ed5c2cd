/*
 * Header row of an automatic price-adjustment rule sheet, read from the AutoPriceAdjust table and
 * listed newest first by OperDate. The join clause resolves three operator names by Id: b for the
 * maker, e for the approver and g for the canceller. It also left-joins a multi-level approval
 * subquery. That subquery matches on StageId, sheet Type and a branch, where the operator's branch
 * is replaced by its ParentId when its Property is '9', and only templates with StatusFlag '1'
 * count. StageName then shows '已审核' once ApproveFlag is 1, and otherwise the matched stage name,
 * which is NULL when nothing matches. StatusName is worked out in memory from the loaded fields,
 * and Details loads the entry rows whose SheetId equals this Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 自动调价规则单主表
    /// </summary>
    [Desc("自动调价规则单主表")]
    [Table("AutoPriceAdjust")]
    [OrderBy(" a.OperDate desc ")]
    [JoinTables(
                " left outer join Operator b on b.Id = a.OperId" +
                "\r\n                   left outer join Operator e on e.Id = a.ApproveOper" +
                "\r\n                   left join Operator g on g.Id = a.CancelOper" +
                "\r\n                   left join (" +
                "\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag " +
                "\r\n                                  from MultipleApproveFlow mf " +
                "\r\n                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID" +
                "\r\n                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID " +
                "\r\n                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( " +
                "\r\n                                                                                                                            select case when Property = '9' then ParentId else Id end " +
                "\r\n                                                                                                                              from Branch " +
                "\r\n                                                                                                                             where Id = a.OperBranchId " +
                "\r\n                                                                                                                            )"
                )]
    public class AutoPriceAdjust : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        /// <summary>
        /// 单据类型 A：自动调价规则单
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }


        /// <summary>
        /// 机构列表
        /// </summary>
        [Desc("机构列表")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Calc]
        public string BranchName { get; set; }

        /// <summary>
        /// 多门店使用范围
        /// </summary>
        [Desc("机构使用范围")]
        public string SuperBranchGrantFlag { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("b.Name")]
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
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("e.Name")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        [Desc("起始日期")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        [Desc("结束日期")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { get; set; }
        /// <summary>
        /// 终止人
        /// </summary>
        [Derive("g.Name")]
        [Desc("终止人")]
        public string CancelOperName { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        [Desc("终止时间")]
        public DateTime CancelDate { get; set; }

        /// <summary>
        /// 终止
        /// </summary>
        [Desc("终止原因")]
        public string CancelReason { get; set; }


        /// <summary>
        /// 计算单据状态
        /// </summary>
        [Calc]
        [Desc("单据状态")]
        public string StatusName
        {
            // Priority order: a canceller wins over everything, and EffectFlag decides the rest.
            // An unapproved, uncancelled sheet (EffectFlag false) stays "未生效" whatever its dates
            // are. DateTime.Now is local time and is read separately in each comparison.
            get
            {
                // This default is the result when the sheet is neither cancelled nor effective.
                string retValue = "未生效";
                // Any CancelOper that BaseUtil.IsEmpty does not treat as empty marks the sheet
                // terminated, even if EffectFlag is set or the dates are current.
                if (!ZalvoRa.Core.BaseUtil.IsEmpty(CancelOper))
                    retValue = "已终止";
                else if (EffectFlag)
                {
                    // Example with StartDate on the 1st at 00:00 and EndDate on the 10th at 00:00.
                    // On the 10th at 15:00, now is not later than the 11th at 00:00, so the result
                    // is "已生效". On the 11th at 00:01 it is "已过期". AddDays(1) keeps the whole end
                    // day active.
                    if (DateTime.Now < StartDate)
                        retValue = "未生效";
                    else if (DateTime.Now > EndDate.AddDays(1))
                        retValue = "已过期";
                    else
                        retValue = "已生效";
                }

                // The result is a display string only; as a [Calc] property it is not read from
                // the table.
                return retValue;
            }
        }

        /// <summary>
        /// 明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<AutoPriceAdjustEntry> Details
        {
            // Details is read-only and has no backing field here. The OneToMany("SheetId")
            // attribute ties the child rows to this sheet through their SheetId.
            get
            {
                // The string passed must match this property's name, which the base Entity uses to
                // look up the relation. Renaming the property without changing this string would
                // break the lookup.
                return GetChildren<AutoPriceAdjustEntry>("Details");
            }
        }
    }
}
