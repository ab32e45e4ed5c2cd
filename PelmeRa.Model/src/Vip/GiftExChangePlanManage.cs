/*
 * Maps plan-management rows that record per branch and per item the points, quantities, dates and
 * effect state of an exchange plan. Branch and item names come from left joins. The branch join
 * adds a pseudo-branch '*' named 所有机构. The item join unions goods and voucher classes and tells
 * them apart by PlanFlag, as the plan entries do.
 */
using System;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    [Desc("兑换计划管理")]
    [Table("GiftExChangePlanManage")]
    [JoinTables(@"  left join GiftExChangePlan b on a.SheetId = b.Id 
                    left join  (select '*' as Id ,'所有机构' as Name union all select Id,Name from Branch) Branch on a.BranchId = Branch.Id 
                    left join  (select Id, Name, '0' PlanFlag FROM Item union all select Id, Name, '1' PlanFlag FROM GiftTicketCls) Item on a.ItemId=Item.Id and a.PlanFlag=Item.PlanFlag ")]
    public class GiftExChangePlanManage : Entity
    {
        /// <summary>
        /// FlowId is a string in this entity, while the plan and exchange entries use a double
        /// FlowId.
        /// </summary>
        [PK]
        [Desc("流水号")]
        [Derive("FlowId")]
        public string FlowId { get; set; }
        /// <summary>
        /// BranchId may hold '*', which the branch join resolves to the name 所有机构 instead of a real
        /// Branch row.
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("Branch.Name")]
        public string BranchName { get; set; }
        [Desc("单据编码")]
        public string SheetId { get; set; }
        [Desc("会员类别")]
        public string VipClsId { get; set; }
        [Desc("开始日期")]
        public DateTime BeginDate { get; set; }
        [Desc("结束日期")]
        public DateTime EndDate { get; set; }
        /// <summary>
        /// ItemId names a goods item when PlanFlag is '0' and a gift voucher class when it is '1';
        /// ItemName depends on both.
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("商品名称")]
        [Derive("Item.Name")]
        public string ItemName { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        [Desc("兑换所需积分")]
        public int Integral { get; set; }
        [Desc("兑换数量")]
        public double ItemQty { get; set; }
        [Desc("兑换上限数量")]
        public double LimitQty { get; set; }
        /// <summary>
        /// EffectFlag is a plain string here, not a bool marked CharBool as on the plan entries.
        /// </summary>
        [Desc("生效状态")]
        public string EffectFlag { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("兑换类型")]
        public string PlanFlag { get; set; }
        /// <summary>
        /// Applies the same mapping in SQL as GiftExChangePlan.PlanFlagName in C#: '1' gives 兑换礼券,
        /// and any other value, including null, gives 兑换商品.
        /// </summary>
        [Desc("兑换类型")]
        [Derive("case a.PlanFlag when '1' then '兑换礼券' else '兑换商品' end")]
        public string PlanFlagName { get; set; }
    }
}
