/*
 * Maps the promotion margin sheet. PromotionMargin is the header, with supplier, branch list, date
 * range, amount, and settlement, reconciliation and approval state. Each PromotionMarginEntry is
 * one item line with quantity, old and promotion purchase prices, difference and amount.
 * BranchName joins Branch on BranchId with its commas removed, so '001,' resolves to branch 001.
 * StageName reads 已审核 (approved) once ApproveFlag is 1; otherwise it takes the stage whose SeqNum
 * equals StageId, for the sheet's Type, in a template with StatusFlag '1'. That template must
 * belong to the operating branch, or to its ParentId when that branch's Property is '9'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// 促销补差单 model
    /// </summary>
    [Table("PromotionMargin"), JoinTables(" left join Operator b on b.Id = a.OperId\r\n                   left join Operator c on c.Id = a.ApproveOper\r\n                   left join Branch d on d.Id = a.OperBranchId \r\n                   left join Supplier e on e.id=a.SupplierId\r\n                   left join Branch br on  REPLACE(a.BranchId,',','') =br.Id \r\n                   left join Dict:ReconciliationFlag k on k.Id = a.ReconciliationFlag \r\n                   left join (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                                  from MultipleApproveFlow mf \r\n                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( \r\n                                                                                                                            select case when Property = '9' then ParentId else Id end \r\n                                                                                                                              from Branch \r\n                                                                                                                             where Id = a.OperBranchId \r\n                                                                                                                        )"), OrderBy(" a.OperDate desc ")]
    [Desc("促销补差单")]
    public class PromotionMargin : Entity
    {
        #region 基本属性
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), PK]
        public string Id { get; set; }

        /// <summary>
        /// 单据标识
        /// </summary>
        [Desc("单据标识")]
        public string Type { get; set; }

        /// <summary>
        /// 补差模式
        /// </summary>
        [Desc("补差模式")]
        public string MarginTyle { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商"), Derive("e.Name")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 机构列表
        /// </summary>
        [Desc("机构列表")]
        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称"), Derive("br.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        [Desc("开始日期")]
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [Desc("结束日期")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 原始单据
        /// </summary>
        [Desc("原始单据")]
        public string VoucherId { get; set; }

        /// <summary>
        /// 补差金额
        /// </summary>
        [Desc("补差金额")]
        public double Amount { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        [Desc("结算状态")]
        public string AccountStatus { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        [Desc("结算状态"), Derive("case a.AccountStatus when '0' then '未结算' when '1' then '部分结算' when '2' then '已结算' else '未结算' end")]
        public string AccountStatusName { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        [Desc("对账状态")]
        public string ReconciliationFlag { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        [Desc("对账状态"), Derive("k.Name")]
        public string ReconciliationFlagName { get; set; }

        /// <summary>
        /// 制单人编码
        /// </summary>
        [Desc("制单人编码")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人"), Derive("b.Name")]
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
        /// 制单机构
        /// </summary>
        [Desc("制单机构"), Derive("d.Name")]
        public string OperBranchName { get; set; }

        /// <summary>
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人"), Derive("c.Name")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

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
        public string StageId { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 供应商电话/地址
        /// </summary>
        [Desc("供应商电话/地址"), Calc]
        public string SupplierAddr { get; set; }
        #endregion

        #region 关联出来的表
        // Entries are linked through their SheetId, which PromotionMarginEntry derives as
        // a.SheetId. An entry's ItemName, UnitId and UnitName prefer the ItemBarcodeUnit row for
        // its barcode. With no such row, or a null BarcodeName, they take the item's name and base
        // unit. With a blank BarcodeName the name becomes the item name plus the base unit in
        // brackets, such as 'Milk(box)', while the unit comes from the barcode row. Otherwise the
        // barcode's own name and unit are used. AccountStatusName in the header treats any unknown
        // code as 未结算 (unsettled).
        [OneToMany("SheetId")]
        public List<PromotionMarginEntry> Details
        {
            // The key passed is the property's own name, Details; since there is no setter,
            // callers reach the entries only through GetChildren.
            get { return base.GetChildren<PromotionMarginEntry>("Details"); }
        }
        #endregion
    }

    /// <summary>
    /// 促销补差单子项
    /// </summary>
    [Table("PromotionMarginEntry"), JoinTables(" left join Item b on b.Id = a.ItemId\r\n                   left join Unit c on c.Id = b.UnitId\r\n                   left join ItemBarcodeUnit g on g.ItemId=a.ItemId and g.Barcode=a.Barcode \r\n                   left join Unit h on h.Id = g.UnitId  ")]
    public class PromotionMarginEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), Derive("a.SheetId")]
        public string SheetId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(g.BarcodeName) is null then b.Name
					    else case when rtrim(g.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else g.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位"), Derive(@"case when rtrim(g.BarcodeName) is null then c.Id
					     else h.Id
				    end")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位"), Derive(@"case when rtrim(g.BarcodeName) is null then c.Name
					     else h.Name
				    end")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// 补差数量
        /// </summary>
        [Desc("补差数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// 原销进价
        /// </summary>
        [Desc("原销进价")]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 促销进价
        /// </summary>
        [Desc("促销进价")]
        public double NewPurchasePrice { get; set; }

        /// <summary>
        /// 差额
        /// </summary>
        [Desc("差额")]
        public double Difference { get; set; }

        /// <summary>
        /// 补差金额
        /// </summary>
        [Desc("补差金额")]
        public double SubAmt { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
