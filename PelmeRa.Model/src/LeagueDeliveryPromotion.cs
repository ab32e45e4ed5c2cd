/*
 * Models a league delivery promotion sheet and its line entries as mapped entities. The sheet's
 * join string links two Operator rows as aliases b (creator) and c (approver) and a
 * DocumentSummary dictionary as ds, and the Derive properties read names from those aliases.
 * Status is worked out on each read from the approval flag and the begin and end dates against
 * today. Details loads LeagueDeliveryPromotionEntry rows whose SheetId matches, and each entry
 * takes its item and promotion type names from its own joins b and c. Sheets list newest OperDate
 * first.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 加盟配送促销表
    /// </summary>
    [DescAttribute("加盟配送促销单"), TableAttribute("LeagueDeliveryPromotion")]
    [JoinTablesAttribute(
                    @" left join Operator b on b.Id = a.OperId 
                    left join Operator c on c.Id = a.ApproveOper 
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                    ")]
    [OrderBy(" a.OperDate desc ")]
    public class LeagueDeliveryPromotion : Entity
    {
        #region 字段
        /// <summary>
        /// 编号
        /// </summary>
        [PK]
        [DescAttribute("单据编号")]
        public string Id { get; set; }


        /// <summary>
        /// 类型
        /// </summary>
        [DescAttribute("类型")]
        public string Type { get; set; }
        /// <summary>
        /// 机构控制数据范围
        /// </summary>
        [DescAttribute("机构范围状态")]
        public string BranchFlag { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [DescAttribute("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [CalcAttribute]
        [DescAttribute("机构名称")]
        public string BranchName { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        [DescAttribute("开始日期")]
        public DateTime BeginDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DescAttribute("结束日期")]
        public DateTime EndDate { get; set; }
        /// <summary>
        /// 业务状态
        /// </summary>
        [DescAttribute("单据状态")]
        [CharBool]
        public bool EffectFlag { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [DescAttribute("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Derive("b.Name")]
        [DescAttribute("制单人")]
        public string OperName { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        [DescAttribute("操作日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [DescAttribute("操作人所属机构")]
        public string OperBranchId { get; set; }


        /// <summary>
        /// 审核人
        /// </summary>
        [DescAttribute("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Derive("c.Name")]
        [DescAttribute("审核人")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [DescAttribute("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [DescAttribute("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>  
        [DescAttribute("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// Free remark text for the sheet, kept as given with no derived or computed mapping on it.
        /// </summary>
        [DescAttribute("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [DescAttribute("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        /// <summary>
        /// 单据摘要名称
        /// </summary>
        [Derive("ds.Name")]
        [DescAttribute("单据摘要")]
        public string DocumentSummaryName { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [CalcAttribute]
        [DescAttribute("生效状态")]
        public string Status
        {
            // Recomputed on every read from ApproveFlag, BeginDate and EndDate against the current
            // date, so a saved sheet moves from 未生效 to 已生效 to 已过期 as days pass without being
            // written again.
            get
            {
                // Fallback for every path that sets no other value, so a sheet that is not
                // approved reports 未生效 whatever its dates are.
                string _returnValue = "未生效";

                // Only an approved sheet can reach 已生效 or 已过期; the flag goes through
                // BaseUtil.VarToBool before it is tested.
                if (BaseUtil.VarToBool(this.ApproveFlag))
                {
                    if (ApproveDate != null)
                    {
                        // DateTime.Now.Date is today at midnight, so a begin date later than that
                        // keeps an approved sheet at 未生效. Example: today is the 10th and BeginDate
                        // is the 12th, so the result is 未生效.
                        if (BaseUtil.VarToDate(BeginDate) > DateTime.Now.Date)
                        {
                            _returnValue = "未生效";
                        }
                        else
                        {
                            if (ApproveDate != null)
                            {
                                // Reached only after the sheet has started; an end date earlier
                                // than today's midnight means the range is over. Example: today
                                // the 10th, BeginDate the 1st, EndDate the 9th gives 已过期.
                                if (BaseUtil.VarToDate(EndDate) < DateTime.Now.Date)
                                {
                                    _returnValue = "已过期";
                                }
                                else
                                {
                                    // Approved, begun no later than today and ending no earlier
                                    // than today's midnight. Example: today the 10th, BeginDate
                                    // the 1st, EndDate the 20th.
                                    _returnValue = "已生效";
                                }
                            }

                        }
                    }
                }
                // The result is always one of three texts: 未生效, 已过期 or 已生效. The property has no
                // setter, so a status cannot be stored back through it.
                return _returnValue;
            }
        }


        /// <summary>
        /// 单据详情
        /// </summary>
        [OneToMany("SheetId")]
        public List<LeagueDeliveryPromotionEntry> Details
        {
            // Entries come from base.GetChildren under the key "Details", and OneToMany names
            // SheetId on the entry as the link to this sheet's Id. There is no setter, unlike
            // PurchasePaln.Details, so callers cannot replace the whole list through this
            // property.
            get { return base.GetChildren<LeagueDeliveryPromotionEntry>("Details"); }
        }
        #endregion

    }
    /// <summary>
    /// 加盟配送促销明细
    /// </summary>
    [DescAttribute("加盟配送促销子表"), TableAttribute("LeagueDeliveryPromotionEntry")]
    [JoinTablesAttribute(
                    @" left join Item b on b.Id = a.ItemId 
                   left join Dict:PromotionType c on c.Id = a.PromotionFlag
    ")]
    public class LeagueDeliveryPromotionEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [DescAttribute("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [DescAttribute("序号")]
        public Int32 Sequence { get; set; }


        /// <summary>
        /// 商品编码
        /// </summary>
        [DescAttribute("商品编码")]
        public string ItemId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [DescAttribute("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }
        /// <summary>
        /// 促销方式
        /// </summary>
        [DescAttribute("促销方式")]
        public string PromotionFlag { get; set; }
        /// <summary>
        /// 促销方式
        /// </summary>
        [DescAttribute("促销方式")]
        [Derive("c.Name")]
        public string PromotionFlagName { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        [DescAttribute("折扣")]
        public double Discount { get; set; }

        /// <summary>
        /// 特价
        /// </summary>
        [DescAttribute("特价")]
        public double PromotionPrice { get; set; }

    }
}
