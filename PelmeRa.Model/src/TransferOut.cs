/*
 * Maps stock transfer-out sheets. TransferOut is the header of table TransferOut and
 * TransferOutEntry is one of its item lines in TransferOutEntry; QueryItemDaysumParams and
 * SystemInitParams are plain parameter classes with no mapping attributes. Display fields such as
 * branch names, the linked TransferIn sheet, a per-sheet retail total and the current multi-level
 * approval stage come from the SQL fragments in the JoinTables attributes, whose aliases the
 * Derive expressions name. Lines are tied to a header by SheetId and reached through Details. On
 * each line, RetailPrice prefers the stored price and otherwise falls back to a branch or item
 * master price; RetailSubAmt then picks the quantity according to whether a unit barcode row
 * matched. The header's UserFilter lists a.BranchId and a.DestBranchId, the latter paired with the
 * condition a.ApproveFlag='1'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;

using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 调拨出库单主表
    /// </summary>
	[Desc("调拨出库单主表")]
	[Table("TransferOut")]
	[UserFilter("a.BranchId;a.DestBranchId:a.ApproveFlag='1'")]
	[JoinTables(
		@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DestBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join TransferIn i on i.VoucherId = a.Id
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (SELECT a.SheetId, SUM(case when f.ItemId is null then  isnull(a.RetailPrice*a.ActualQty,0) else  isnull(a.RetailPrice*a.TransferOutQty,0)  end) as SumCRetailSubAmt  FROM TransferOutEntry a  LEFT join TransferOut d on d.id= a.SheetId
                                                left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                                           GROUP BY SheetId) t on t.SheetId = a.Id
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
    public class TransferOut : Entity
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        [PK()]
        [Desc("单据编码")]
        public string Id
        {
            // Primary key. Lines join back through TransferOutEntry.SheetId, the retail-total
            // subquery groups by it, and TransferIn rows link to it through their VoucherId.
            get;
            set;
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        [Desc("单据类型")]
        public string Type
        {
            get;
            set;
        }
        /// <summary>
        /// 业务类型
        /// </summary>
        [Desc("单据类型")]
        [Derive("b.SheetName")]
        public string TypeName
        {
            // SheetName of the SysSheetTemplate row whose SheetType equals a.Type; Type also
            // selects the approval flow in the m join.
            get;
            set;
        }

        /// <summary>
        /// 出入库标志
        /// </summary>
        [Desc("出入库标志")]
        public int IOFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 调出机构
        /// </summary>
        [Desc("调出机构编码")]
        public string BranchId
        {
            get;
            set;
        }
        /// <summary>
        /// 调出机构
        /// </summary>
        [Desc("调出机构")]
        [Derive("c.Name")]
        public string BranchName
        {
            get;
            set;
        }

        /// <summary>
        /// 调入机构
        /// </summary>
        [Desc("调入机构编码")]
        public string DestBranchId
        {
            get;
            set;
        }
        /// <summary>
        /// 调入机构
        /// </summary>
        [Desc("调入机构")]
        [Derive("d.Name")]
        public string DestBranchName
        {
            get;
            set;
        }

        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId
        {
            get;
            set;
        }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount
        {
            get;
            set;
        }

        /// <summary>
        /// 单据行费
        /// </summary>
        [Desc("单据行费")]
        public double IndustryAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Derive("t.SumCRetailSubAmt")]
        public double RetailSubAmt
        {
            // Comes from subquery t, which sums over this sheet's lines. A line adds a.RetailPrice
            // times ActualQty when no ItemBarcodeUnit row matches its item and barcode, and times
            // TransferOutQty when one does; a null product counts as 0. Example: price 2.5,
            // ActualQty 12 and TransferOutQty 1 add 30 without a unit barcode and 2.5 with one.
            // The sum uses the stored RetailPrice column, without the CRetailPrice fallback that
            // TransferOutEntry.RetailPrice applies.
            get;
            set;
        }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId
        {
            get;
            set;
        }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("f.Name")]
        public string OperName
        {
            get;
            set;
        }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate
        {
            get;
            set;
        }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId
        {
            get;
            set;
        }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        [Derive("g.Name")]
        public string OperBranchName
        {
            get;
            set;
        }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper
        {
            get;
            set;
        }
        /// <summary>
        /// 审核人名称
        /// </summary>
        [Desc("审核人")]
        [Derive("h.Name")]
        public string ApproveOperName
        {
            get;
            set;
        }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate
        {
            get;
            set;
        }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool()]
        public bool ApproveFlag
        {
            // Marked CharBool; the SQL in this class compares the column with 1 in StageName and
            // with '1' in the UserFilter condition.
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 多级审核节点号
        /// </summary>
        [Desc("多级审核")]
        public string StageId
        {
            // Compared with m.SeqNum to pick this sheet's stage row from the approval flow.
            get;
            set;
        }
        /// <summary>
        /// 多级审核节点名称
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName
        {
            // Once a.ApproveFlag=1 this shows '已审核'. Otherwise it is m.StageName, found by
            // matching flow rows with StatusFlag '1', SeqNum equal to StageId and SheetType equal
            // to Type. The template branch must equal the sending branch, or that branch's
            // ParentId when its Property is '9'. With no matching flow row the name is null.
            get;
            set;
        }

        /// <summary>
        /// 调拨入库单Id
        /// </summary>
        [Desc("调拨入库单")]
        [Derive("i.Id")]
        public string TransferInId
        {
            // Id of the TransferIn row whose VoucherId equals this sheet's Id; null when none
            // exists, and each such TransferIn row yields its own joined row.
            get;
            set;
        }
        /// <summary>
        /// 收货状态字段，反写入库审核状态
        /// </summary>
        [Desc("收货状态")]
        [Derive("case when(i.ApproveFlag=1) then '已收货' else '未收货' end")]
        public string ReceivingStatus
        {
            // Shows '已收货' only when the linked TransferIn has ApproveFlag=1; a missing TransferIn
            // or any other flag value falls to '未收货'.
            get;
            set;
        }
        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId
        {
            get;
            set;
        }
        /// <summary>
        /// 单据摘要名称
        /// </summary>
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName
        {
            get;
            set;
        }
        /// <summary>
        /// 红冲状态【0-未红冲、1-已红冲】
        /// </summary>
        [Desc("红冲状态")]
        public string RedState
        {
            // Free string; the documented values 0 and 1 are not checked here.
            get;
            set;
        }
        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态")]
        [Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName
        {
            // Maps '0' and '1' to their names; any other value, null included, shows '红冲'.
            get;
            set;
        }
        /// <summary>
        /// 红冲单据
        /// </summary>
        [Desc("红冲单据")]
        public string RedSheetId
        {
            get;
            set;
        }
        /// <summary>
        /// 是否门店创建
        /// </summary>
        [Desc("是否门店创建")]
        public string IsPosCreate
        {
            get;
            set;
        }
        /// <summary>
        /// 子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<TransferOutEntry> Details
        {
            get { return this.GetChildren<TransferOutEntry>("Details"); }
            // The setter hands the list to SetChildren under the same "Details" key the getter
            // reads, so both must keep that key.
            set { this.SetChildren("Details", value); }
        }
        //18位重量单价码
        [Desc("18位重量单价码")]
        [Calc]
        public String TextItemNo { get; set; }
    }
    
	/// <summary>
    /// 调出单、调入单子表
    /// </summary>
    [Desc("调货申请单子表")]
	[Table("TransferOutEntry")]
	[JoinTables(
		@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join TransferOut d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class TransferOutEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        /// <summary>
        /// 仓储单据号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId
        {
            // Derived as the entry's own a.SheetId, which the header's OneToMany("SheetId") uses
            // and which joins TransferOut d to reach the sending branch.
            get;
            set;
        }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence
        {
            get;
            set;
        }
        
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId
        {
            get;
            set;
        }
        
        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode
        {
            get;
            set;
        }
        
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					    else case when rtrim(f.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else f.BarcodeName
						    end
				    end")]
        public string ItemName
        {
            // Uses the ItemBarcodeUnit row f matched on item and barcode. When rtrim of its
            // BarcodeName is null, including when no f row exists, the item name b.Name is used.
            // When it is empty or only spaces, the result is the item name plus the unit name in
            // parentheses, so 'Cola' and 'Case' give 'Cola(Case)'. Otherwise BarcodeName itself is
            // used.
            get;
            set;
        }
                
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId
        {
            // Stored on the line, and Unit c is joined on this column, unlike HoldedRetailEntry
            // which takes the unit from the item.
            get;
            set;
        }
        
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName
        {
            get;
            set;
        }
                
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size
        {
            get;
            set;
        }
                
        /// <summary>
        /// 调拨出库数量
        /// </summary>
        [Desc("调拨出库数量")]
        public double TransferOutQty
        {
            get;
            set;
        }
        
        /// <summary>
        /// 配送规格
        /// </summary>
        [Desc("配送规格")]
        public double UnitFactor
        {
            get;
            set;
        }
        
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty
        {
            get;
            set;
        }
        
        /// <summary>
        /// 件数
        /// </summary>
        [Desc("件数")]
        public double PieceQty
        {
            get;
            set;
        }

        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice
        {
            get;
            set;
        }
        
        /// <summary>
        /// 件价
        /// </summary>
        [Desc("件价")]
        public double PiecePrice
        {
            get;
            set;
        }
        
        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt
        {
            get;
            set;
        }
        
        /// <summary>
        /// 行费
        /// </summary>
        [Desc("行费")]
        public double IndustryAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 合计
        /// </summary>
        [Desc("合计")]
        [Calc()]
        public double TotalAmt
        {
            // Read-only sum of two stored amounts, e.g. SubAmt 100 and IndustryAmt 3 give 103.
            get { return (SubAmt + IndustryAmt); }
        }
                        
        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public double TaxRate
        {
            get;
            set;
        }
        
        /// <summary>
        /// 进项税率
        /// </summary>
        [Desc("进项税率")]
        public double InTaxRate
        {
            get;
            set;
        }
        
        /// <summary>
        /// 调出机构库存数量
        /// </summary>
        [Desc("调出机构库存数量")]
        [Derive("s.StockQty")]
        public double StockQty
        {
            // From the Stock row s for this item at the header's sending branch d.BranchId; null
            // when no stock row exists.
            get;
            set;
        }
        
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }
        
        /// <summary>
        /// 生产日期
        /// </summary>
        [Desc("生产日期")]
        public DateTime ProductionDate
        {
            get;
            set;
        }
        
        /// <summary>
        /// 保质天数
        /// </summary>
        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife
        {
            get;
            set;
        }
        
        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public string BatchNo
        {
            get;
            set;
        }
        
        /// <summary>
        /// 保质期
        /// </summary>
        [Desc("保质期")]
        public DateTime ValidDate
        {
            get;
            set;
        }
        
        /// <summary>
        /// 零售价（商品主档）
        /// </summary>
        [Desc("零售价")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)")]
        public double CRetailPrice
        {
            // isnull prefers the ItemBranch price for the sending branch and falls back to the
            // item master price b.RetailPrice, e.g. a null branch price and a master price of 5.8
            // give 5.8.
            get;
            set;
        }
        
        /// <summary>
        /// 零售金额（商品主档）
        /// </summary>
        [Desc("零售金额")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)*ActualQty")]
        public double CRetailSubAmt
        {
            // Always multiplies by ActualQty, whereas RetailSubAmt may use TransferOutQty instead.
            get;
            set;
        }
        
        /// <summary>
        /// 临时零售价(数据保存用)
        /// </summary>
        [Column("RetailPrice")]
        public double TempRetailPrice
        {
            // Maps the RetailPrice column; the RetailPrice property below reads and writes through
            // it.
            get;
            set;
        }
                
        /// <summary>
        /// 零售价带优先级
        /// </summary>
        [Desc("零售价")]
        [Calc()]
        public double RetailPrice
        {
            get
            {
                // When BaseUtil.Dequal, called with 4 as its third argument, reports
                // TempRetailPrice equal to 0, the derived CRetailPrice is returned; otherwise the
                // stored price is. Example: stored 0 with CRetailPrice 5.8 gives 5.8, while stored
                // 6 gives 6.
                return BaseUtil.Dequal(this.TempRetailPrice, 0, 4) ? this.CRetailPrice : this.TempRetailPrice ;  
            }

            set
            {
                // Writes only the stored price, so setting 0 makes the getter fall back to
                // CRetailPrice again.
                this.TempRetailPrice = value;   
            }
            
        }

                
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Calc()]
        public double RetailSubAmt
        {
            get 
            {                
            	// Only the exact string "0" (no unit barcode row matched) uses ActualQty; "1",
            	// null or any other value uses TransferOutQty. Example: RetailPrice 2 with
            	// ActualQty 24 and TransferOutQty 2 gives 48 when the flag is "0" and 4 otherwise.
            	if (UnitBarcodeFlag == "0"){
					return RetailPrice * ActualQty;
				}else{
					return RetailPrice * TransferOutQty;
				}
            }
        }
        
        /// <summary>
        /// 未税金额
        /// </summary>
        [Desc("未税金额")]
        [Calc()]
        public double UnTaxAmt
        {
            // Backs tax out of SubAmt with TaxRate as a fraction, so 113 at 0.13 gives 100. A
            // TaxRate of -1 divides by zero, which for double yields infinity or NaN rather than
            // an exception.
            get { return this.SubAmt / (1 + this.TaxRate); }
        }

        /// <summary>
        /// 零售未税金额
        /// </summary>
        [Desc("零售未税金额")]
        [Calc()]
        public double RetailUnTaxAmt
        {
            // Same division applied to RetailSubAmt, still using TaxRate and not InTaxRate.
            get { return this.RetailSubAmt / (1 + this.TaxRate); }
        }
        

        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay
        {
            get;
            set;
        }
        
        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Desc("批次管理标识")] 
        [Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag
        {
            get;
            set;
        }
        
        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public string BatchId
        {
            get;
            set;
        }


        /// <summary>
        /// 单位条码标志
        /// </summary>
        [Derive(@"case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag
        {
            // Derived as 0 or 1 from whether an ItemBarcodeUnit row f matched the line's item and
            // barcode, but typed as string; RetailSubAmt compares it with "0".
            get;
            set;
        }
    }

    /// <summary>
    /// 异动流水查询--参数类
    /// </summary>
    public class QueryItemDaysumParams
    {
        /// <summary>
        /// 机构编码
        /// </summary>
        public string BranchId
        {
            // Plain carrier of query arguments; no member is validated or converted here.
            get;
            set;
        }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string BeginDate
        {
            // Dates travel as strings, and this class applies no format.
            get;
            set;
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 操作人编码
        /// </summary>
        public string OperId
        {
            get;
            set;
        }

        /// <summary>
        /// 操作机构
        /// </summary>
        public string OperBranchId
        {
            get;
            set;
        }

        /// <summary>
        /// 操作人拥有高级别权限
        /// </summary>
        public string OperSuperGrantFlag
        {
            // Kept as a string; its accepted values are not defined in this class.
            get;
            set;
        }
    }

    /// <summary>
    /// 系统初始化参数类
    /// </summary>
    public class SystemInitParams
    {
        /// <summary>
        /// 公司编号
        /// </summary>
        public string CompanyId
        {
            // Settings carrier where level counts and code lengths are strings while the three
            // auto-id switches are bool; nothing here checks that the strings hold numbers.
            get;
            set;
        }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName
        {
            get;
            set;
        }

        /// <summary>
        /// 机构地区级数
        /// </summary>
        public string BranchRegionLevels
        {
            get;
            set;
        }
        /// <summary>
        /// 机构地区编码长度
        /// </summary>
        public string BranchRegionLength
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商地区级数
        /// </summary>
        public string SupplierRegionLevels
        {
            get;
            set;
        }
        /// <summary>
        /// 供应商地区编码长度
        /// </summary>
        public string SupplierRegionLength
        {
            get;
            set;
        }

        /// <summary>
        /// 客户地区级数
        /// </summary>
        public string CustomerRegionLevels
        {
            get;
            set;
        }
        /// <summary>
        /// 客户地区编码长度
        /// </summary>
        public string CustomerRegionLength
        {
            get;
            set;
        }

        /// <summary>
        /// 会员地区级数
        /// </summary>
        public string VipRegionLevels
        {
            get;
            set;
        }
        /// <summary>
        /// 会员地区编码长度
        /// </summary>
        public string VipRegionLength
        {
            get;
            set;
        }

        /// <summary>
        /// 商品类别级数
        /// </summary>
        public string ItemClsLevels
        {
            get;
            set;
        }
        /// <summary>
        /// 商品类别编码长度
        /// </summary>
        public string ItemClsLength
        {
            get;
            set;
        }

        /// <summary>
        /// 会员卡号类型
        /// </summary>
        public string AutIdType
        {
            get;
            set;
        }

        /// <summary>
        /// 会员卡号长度
        /// </summary>
        public string AutIdLen
        {
            get;
            set;
        }

        /// <summary>
        /// 商品编码长度
        /// </summary>
        public string ItemAutoIdLength
        {
            get;
            set;
        }

        /// <summary>
        /// 自动生成商品编码
        /// </summary>
        public bool ItemAutoId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品编码前缀
        /// </summary>
        public string ItemPrefix
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商编码类型
        /// </summary>
        public string SupplierAutoIdType
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商编码长度
        /// </summary>
        public string SupplierAutoIdLength
        {
            get;
            set;
        }

        /// <summary>
        /// 自动生成供应商编码
        /// </summary>
        public bool SupplierAutoId
        {
            get;
            set;
        }

        /// <summary>
        /// 客户编码类型
        /// </summary>
        public string CustomerAutoIdType
        {
            get;
            set;
        }

        /// <summary>
        /// 客户编码长度
        /// </summary>
        public string CustomerAutoIdLength
        {
            get;
            set;
        }

        /// <summary>
        /// 自动生成客户编码
        /// </summary>
        public bool CustomerAutoId
        {
            get;
            set;
        }
    }
}
