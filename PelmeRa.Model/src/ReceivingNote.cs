/*
 * Maps a receiving note header and its line entries onto the ReceivingNote and ReceivingNoteEntry
 * tables through attributes read by the LanteTec.Model layer. Each class joins other tables to its
 * main row, aliased "a", and fills Derive properties from those joined columns or from SQL CASE
 * expressions. Calc properties are computed in C# from values already loaded. The header reaches
 * its entries through the Details list, linked on SheetId. On the header, the approval-stage join
 * matches StageId to a flow step whose template is flagged '1' and shares the sheet type, using
 * the branch's ParentId when that branch's Property is '9'. SumReceiveQty comes from a grouped sum
 * of ReceiveQty over all entries of the sheet.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;


namespace PelmeRa.Model
{
    /// <summary>
    /// 验收入库单主表
    /// </summary>
    [Desc("验收入库单主表")]
    [Table("ReceivingNote")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Dict:SaleWay b on b.Id = a.SaleWay 
                    left join Operator f on f.Id = a.OperId 
                   left join Operator g on g.Id = a.SalesMan 
                   left join Supplier h on h.Id = a.SupplierId 
                   left join Branch i on i.Id = a.BranchId  
                   left join Operator j on j.Id = a.ApproveOper 
                   left join Dict:ReconciliationFlag k on k.Id = a.ReconciliationFlag 
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join SysSheetTemplate z on z.SheetType = a.Type
                   left join SupSheetStatus ss ON ss.SheetId = a.Id 
                   left join (SELECT SheetId,SUM(ReceiveQty) AS SumReceiveQty FROM dbo.ReceivingNoteEntry GROUP BY SheetId) c on a.Id = c.SheetId 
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
    public class ReceivingNote : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [PK, Desc("单据编号")]
        public String Id { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public String Type { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        [Desc("打印次数")]
        public int PrintCount { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型"), Derive("z.SheetName")]
        public String TypeName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public String BranchId { get; set; }

        /// <summary>
        /// 收货仓
        /// </summary>
        [Desc("收货仓"), Derive("i.Name")]
        public String BranchName { get; set; }

        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public String VoucherId { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public String SupplierId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商"), Derive("h.Name")]
        public String SupplierName { get; set; }

        /// <summary>
        /// 供应商地址
        /// </summary>
        [Desc("供应商地址"), Derive("h.Addr")]
        public String SupplierAddr { get; set; }

        /// <summary>
        /// 供应商电话
        /// </summary>
        [Desc("供应商电话"), Derive("h.Tel")]
        public String SupplierTel { get; set; }

        /// <summary>
        /// 供应商手机号码
        /// </summary>
        [Desc("供应商手机号码"), Derive("h.Mobile")]
        public String SupplierMobile { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public Double Amount { get; set; }

        /// <summary>
        /// 单据行费
        /// </summary>
        [Desc("单据行费")]
        public Double IndustryAmt { get; set; }

        /// <summary>
        /// 入库数量
        /// </summary>
        [Desc("入库数量"), Derive("c.SumReceiveQty")]
        public double SumReceiveQty { get; set; }

        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        public String SaleWay { get; set; }

        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式"), Derive("b.Name")]
        public String SaleWayName { get; set; }

        /// <summary>
        /// 税额	
        /// </summary>
        [Desc("税额	")]
        public Double TaxAmt { get; set; }

        /// <summary>
        /// 付款日期
        /// </summary>
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        public String SalesMan { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员"), Derive("g.Name")]
        public String SalesManName { get; set; }

        /// <summary>
        /// 制单人编码
        /// </summary>
        [Desc("制单人编码")]
        public String OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人"), Derive("f.Name")]
        public String OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public String OperBranchId { get; set; }

        /// <summary>
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public String ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人"), Derive("j.Name")]
        public String ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期	
        /// </summary>
        [Desc("审核日期	")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态"), CharBool()]
        public Boolean ApproveFlag { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        [Desc("对账状态")]
        public String ReconciliationFlag { get; set; }

        /// <summary>
        /// 对账状态
        /// </summary>
        [Desc("对账状态"), Derive("k.Name")]
        public String ReconciliationFlagName { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        [Desc("结算状态"), Derive("CASE ss.PayStatus WHEN 0 THEN '未结算' WHEN 1 THEN '部分结算' WHEN 2 THEN '完全结算' ELSE '未结算' END")]
        public String PayStatusName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public String Memo { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public String StageId { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public String StageName { get; set; }

        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [Desc("单据摘要编码")]
        public String DocumentSummaryId { get; set; }

        /// <summary>
        /// 单据摘要
        /// </summary>
        [Desc("单据摘要"), Derive("ds.Name")]
        public String DocumentSummaryName { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态")]
        public String RedState { get; set; }

        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态"), Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public String RedStateName { get; set; }

        /// <summary>
        /// 红冲单据
        /// </summary>
        [Desc("红冲单据")]
        public String RedSheetId { get; set; }


        /// <summary>
        /// 验收入库单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<ReceivingNoteEntry> Details
        {
            // Gets the entries through the base Entity child store under the key "Details", typed
            // as ReceivingNoteEntry. The OneToMany attribute ties each entry to this header by the
            // entry's SheetId.
            get
            {
                // The getter and the setter share the literal key "Details". Keep both identical
                // if either is renamed.
                return GetChildren<ReceivingNoteEntry>("Details");
            }
            set
            {
                // Hands the assigned list to the base Entity under the same "Details" key that the
                // getter reads.
                SetChildren("Details", value);
            }
        }

        /// <summary>
        /// 预付账款
        /// </summary>
        [Desc("预付账款")]
        public double PrepaidAmt { get; set; }

        /// <summary>
        /// 是否门店创建
        /// </summary>
        [Desc("是否门店创建")]
        public String IsPosCreate { get; set; }

        /// <summary>
        /// 18位重量单价码
        /// </summary>
        [Desc("18位重量单价码"), Calc()]
        public String TextItemNo { get; set; }
    }

    /// <summary>
    /// 验收入库单子表
    /// </summary>
    [Desc("验收入库单子表")]
    [Table("ReceivingNoteEntry")]
    [OrderBy("a.Sequence")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join ItemCls d on d.Id = b.ItemClsId
                   left join ItemBrand br on br.Id = b.ItemBrandId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode
                   left join Unit f on f.Id = e.UnitId
                   left join ReceivingNote g on g.Id=a.SheetId
                   left join Stock h on h.BranchId = g.BranchId and h.ItemId = a.ItemId")]
    public class ReceivingNoteEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public Double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public String SheetId { get; set; }

        /// <summary>
        /// 序号	
        /// </summary>
        [Desc("序号	")]
        public Int32 Sequence { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public String ItemId { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public String Barcode { get; set; }

        /// <summary>
        /// 录入码
        /// </summary>
        [Desc("录入码")]
        public String InputBarcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+f.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public String ItemName { get; set; }

        /// <summary>
        /// 商品简称
        /// </summary>
        [Desc("商品简称"), Derive("b.SubName")]
        public String ItemSubName { get; set; }

        /// <summary>
        /// 商品类别
        /// </summary>
        [Desc("商品类别"), Derive("d.Name")]
        public String ItemClsName { get; set; }

        /// <summary>
        /// 商品品牌
        /// </summary>
        [Desc("商品品牌"), Derive("br.Name")]
        public String ItemBrandName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public String UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位"), Derive("case when e.itemId is null then  c.Name else f.Name end")]
        public String UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public String Size { get; set; }

        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public Double UnitFactor { get; set; }

        /// <summary>
        /// 收货数量
        /// </summary>
        [Desc("收货数量")]
        public Double ReceiveQty { get; set; }

        /// <summary>
        /// 皮重
        /// </summary>
        [Desc("皮重")]
        public Double TareQty { get; set; }

        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public Double ActualQty { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        [Desc("件数")]
        public Double PieceQty { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        [Desc("原价")]
        public Double OriginalPrice { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public Double ActualPrice { get; set; }

        /// <summary>
        /// 上次进价
        /// </summary>
        [Desc("上次进价")]
        public Double LastPurchasePrice { get; set; }

        /// <summary>
        /// 档案价
        /// </summary>
        [Desc("档案价")]
        [Calc()]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public Double HidActualPrice { get; set; }

        /// <summary>
        /// 件价
        /// </summary>
        [Desc("件价")]
        public Double PiecePrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public Double SubAmt { get; set; }

        /// <summary>
        /// 行费
        /// </summary>
        [Desc("行费")]
        public double IndustryAmt { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        [Desc("合计"), Calc()]
        public Double TotalAmt { get { return SubAmt + IndustryAmt; } }

        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        public Double ItemDiscount { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public Double TaxRate { get; set; }

        /// <summary>
        /// 进项税率
        /// </summary>
        [Desc("进项税率")]
        public Double InTaxRate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        [Desc("库存数量"), Derive("h.StockQty")]
        public Double StockQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public String Memo { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }
        
        /// <summary>
        /// 保质期
        /// </summary>
        [Desc("保质期")]
        public DateTime ValidDate { get; set; }

        /// <summary>
        /// 新零售价
        /// </summary>
        [Desc("新零售价")]
        public double NewRetailPrice { get; set; }

        /// <summary>
        /// 新零售金额
        /// </summary>
        [Desc("新零售金额")]
        [Calc()]
        public double NewRetailAmt { get { return NewRetailPrice * ReceiveQty; } set { } }

        /// <summary>
        /// 新毛利率
        /// </summary>
        [Desc("新毛利率"), Calc()]
        public String NewRetailPriceRate
        {
            // Computes the margin of the new retail price over the purchase price, as a percentage
            // of the new retail price, and returns it as text. For example, NewRetailPrice 10 and
            // ActualPrice 8 give (10 - 8) / 10 * 100 = 20, returned as "20.00".
            get
            {
                string newrate = "";
                // NewRetailPrice is the divisor, so zero and negative prices are excluded before
                // dividing. BaseUtil.Dequal with a precision argument of 4 is a second test
                // against 0. It keeps a positive price that it counts as equal to zero from
                // reaching the division.
                if (NewRetailPrice > 0 && !ZalvoRa.Core.BaseUtil.Dequal(NewRetailPrice, 0, 4))
                {
                    // The result goes negative when the purchase price exceeds the new retail
                    // price. NewRetailPrice 10 with ActualPrice 12 gives "-20.00". The "f2" format
                    // follows the current culture's decimal separator, so the text can differ
                    // between machines.
                    newrate = (((NewRetailPrice - ActualPrice) / NewRetailPrice) * 100).ToString("f2");
                }
                else
                {
                    // In the fallback case the text is "0" with no decimals, while the computed
                    // case always carries two decimals. Code that compares or parses this string
                    // must accept both forms.
                    newrate = "0";
                }
                return newrate;
            }
            // Assigned values are discarded. Reading the property always recomputes it from
            // NewRetailPrice and ActualPrice.
            set { }
        }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价"), Derive(@" case  ActualQty when 0 then  b.RetailPrice
                                 else   case when e.itemId  is null    then    Convert(decimal(18,2),CRetailSubAmt /ActualQty)  else   Convert(decimal(18,2),(CRetailSubAmt* a.UnitFactor) /ActualQty)  end
                                 end ")]
        public double CRetailPrice { get; set; }

        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        public double CRetailSubAmt { get; set; }

        /// <summary>
        /// 未税单价
        /// </summary>
        [Desc("未税单价"), Calc()]
        public double UnTaxActualPrice
        {
            // Strips tax from the unit price, with TaxRate read as a fraction. ActualPrice 11.3
            // with TaxRate 0.13 gives 11.3 / 1.13 = 10. A TaxRate of -1 makes the divisor zero,
            // and double division then yields infinity or NaN rather than throwing.
            get { return ActualPrice / (1 + TaxRate); }
        }

        /// <summary>
        /// 未税金额
        /// </summary>
        [Desc("未税金额"), Calc()]
        public double UnTaxAmt
        {
            // Applies the same tax removal to the line amount. SubAmt 226 with TaxRate 0.13 gives
            // 226 / 1.13 = 200. The purchase TaxRate is used here, not InTaxRate.
            get { return SubAmt / (1 + TaxRate); }
        }

        /// <summary>
        /// 零售未税金额
        /// </summary>
        [Desc("零售未税金额"), Calc()]
        public double RetailUnTaxAmt
        {
            // Removes tax from the retail amount using the same TaxRate as the purchase side.
            // CRetailSubAmt 339 with TaxRate 0.13 gives 339 / 1.13 = 300.
            get { return CRetailSubAmt / (1 + TaxRate); }
        }

        /// <summary>
        /// 保质天数
        /// </summary>
        [Desc("保质天数"), Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }

        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式"), Derive("b.SellWay")]
        public String SellWay { get; set; }

        /// <summary>
        /// 货架编码
        /// </summary>
        [Desc("货架编码")]
        public String ItemShelfId { get; set; }
                
        /// <summary>
        /// 毛利率
        /// </summary>
        [Desc("毛利率"), Calc()]
        public String RetailPriceRate
        {
            // Computes the margin of the current retail price over the purchase price, as a
            // percentage of CRetailPrice. CRetailPrice is itself derived in SQL. When ActualQty is
            // 0 it is the item's RetailPrice. Otherwise it is CRetailSubAmt divided by ActualQty,
            // with CRetailSubAmt first multiplied by UnitFactor when a barcode-unit row matched.
            get
            {
                string newrate = "0";
                // The guard differs from the one in NewRetailPriceRate. CRetailPrice, the divisor,
                // is checked only by "> 0", and the Dequal test is applied to ActualPrice. So an
                // ActualPrice equal to zero yields "0" even when the retail price is positive,
                // although the division would have given 100.
                if (CRetailPrice > 0 && !ZalvoRa.Core.BaseUtil.Dequal(ActualPrice, 0, 4))
                {
                    // For example, CRetailPrice 5 and ActualPrice 4 give (5 - 4) / 5 * 100 = 20,
                    // returned as "20.00". The result is negative when the purchase price exceeds
                    // the retail price.
                    newrate = (((CRetailPrice - ActualPrice) / CRetailPrice) * 100).ToString("f2");
                }
                else
                {
                    // As in NewRetailPriceRate, the fallback text is "0" without decimals, while
                    // computed values carry two.
                    newrate = "0";
                }
                return newrate;
            }
            // Assignments are ignored. The value always comes from CRetailPrice and ActualPrice at
            // read time.
            set { }
        }

        /// <summary>
        /// 预设毛利率
        /// </summary>
        [Desc("预设毛利率")]
        public double DefaultRetailPriceRate { get; set; }


        /// <summary>
        /// Set to 1 when the entry's ItemId and Barcode matched a row in ItemBarcodeUnit (join e),
        /// and 0 otherwise. The SQL yields the number, which lands in a string property. The same
        /// match makes UnitName use the barcode unit f instead of c, and makes CRetailPrice scale
        /// CRetailSubAmt by UnitFactor.
        /// </summary>
        [Derive(@"case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }

        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Desc("批次管理标识"), Derive(@"b.BatchMGTFlag")]
        public String BatchMGTFlag { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        [Desc("计价方式"), Derive(@"b.ValuationFlag")]
        public String ValuationFlag { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public String BatchId { get; set; }

        /// <summary>
        /// 促销标识
        /// </summary>
        [Desc("促销标识")]
        public String PromotionFlag { get; set; }

        /// <summary>
        /// 储存条件
        /// </summary>
        [Desc("储存条件"), Derive("Case b.Storage when 0 then '常温' when 1 then '冷藏' when 2 then '冷冻' else '' end")]
        public String StorageName { get; set; }

        /// <summary>
        /// 注册备案号
        /// </summary>
        [Desc("注册备案号"), Derive("b.RegisterNo")]
        public String RegisterNo { get; set; }
    }
}
