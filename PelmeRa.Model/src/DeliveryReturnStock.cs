/*
 * Maps a returned-goods sheet, DeliveryReturnStock, and its DeliveryReturnStockEntry lines, linked
 * by SheetId. The header carries the same sheet-type, branch, operator and multi-level approval
 * joins as the return request, and derives StageName in the same way. The entries resolve item
 * name, unit, size, tax rate and pick-up type from item, barcode-unit and dictionary tables.
 * Amounts, prices and quantities are stored columns, and no value is computed in code.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    // The m join picks the active approval stage whose SeqNum equals StageId for this Type. It
    // uses the parent branch's flow when the header branch has Property '9'.
    [Desc("返货单")]
    [Table("DeliveryReturnStock")]
    [UserFilter("a.BranchId;a.DCBranchId:a.ApproveFlag='1'")]
    [JoinTables(" left join SysSheetTemplate b on b.SheetType = a.Type\r\n                   left join Branch c on c.Id = a.BranchId \r\n                   left join Branch d on d.Id = a.DCBranchId \r\n                   left join Operator f on f.Id = a.OperId \r\n                   left join Branch g on g.Id = a.OperBranchId \r\n                   left join Operator h on h.Id = a.ApproveOper\r\n                   left join (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                                  from MultipleApproveFlow mf \r\n                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( \r\n                                                                                                                            select case when Property = '9' then ParentId else Id end \r\n                                                                                                                              from Branch \r\n                                                                                                                             where Id = a.BranchId \r\n                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class DeliveryReturnStock : Entity
    {
        [PK]
        [Desc("单据编码")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("单据类型")]
        [Derive("b.SheetName")]
        public string TypeName { get; set; }

        [Desc("配送中心编码")]
        public string DCBranchId { get; set; }

        [Desc("配送中心")]
        [Derive("d.Name")]
        public string DCBranchName { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("机构")]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        [Desc("零售单号")]
        public string VoucherId { get; set; }

        [Desc("单据金额")]
        public double Amount { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("f.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("制单机构")]
        [Derive("g.Name")]
        public string OperBranchName { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("h.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool()]
        public bool ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        // Shows '已审核' (approved) once ApproveFlag is 1, otherwise the matched stage name, and null
        // when no stage matches.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        // Only a getter is declared, so the child list cannot be replaced through this property.
        // Children are read under the key "Details".
        [OneToMany("SheetId")]
        public List<DeliveryReturnStockEntry> Details
        {
            get { return GetChildren<DeliveryReturnStockEntry>("Details"); }
        }
    }

    /// <summary>
    /// c is the item's base unit, found through b.UnitId, and f is the unit of the barcode-unit row
    /// e.
    /// </summary>
    [Desc("返货单子表")]
    [Table("DeliveryReturnStockEntry")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = b.UnitId\r\n                   left join Dict:PickUpType type on type.Id = a.PickUpType\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode\r\n                   left join Unit f on f.Id=e.UnitId ")]
    public class DeliveryReturnStockEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// With no barcode-unit row or a null name, the display name is the item name. A blank name
        /// appends the item's base unit in brackets, for example 'Soap(Piece)'. Otherwise the
        /// barcode's own name is used.
        /// </summary>
        [Desc("商品名称")]
        [Derive("case when rtrim(e.BarcodeName) is null then b.Name\r\n\t\t\t\t\t    else case when rtrim(e.BarcodeName) = ''\r\n\t\t\t\t\t\t\t    then b.Name + '('+c.Name+')'\r\n\t\t\t\t\t\t\t    else e.BarcodeName\r\n\t\t\t\t\t\t    end\r\n\t\t\t\t    end")]
        public string ItemName { get; set; }

        [Desc("单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// With no barcode-unit row, the unit name and size come from the item. With such a row,
        /// the barcode's unit name is used and Size is the line's UnitFactor as text, so 6 becomes
        /// '6'. The stored UnitId takes no part in either expression.
        /// </summary>
        [Desc("单位")]
        [Derive("case when e.Barcode is null then  c.Name else f.Name end")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("case when e.Barcode is null then  b.Size else convert(varchar(50),a.UnitFactor) end")]
        public string Size { get; set; }

        [Desc("配退数量")]
        public double ReturnQty { get; set; }

        [Desc("单价")]
        public double ActualPrice { get; set; }

        [Desc("金额")]
        public double SubAmt { get; set; }

        /// <summary>
        /// Read from the item's sales tax rate rather than stored on the line.
        /// </summary>
        [Desc("税率")]
        [Derive("b.SalesTaxRate")]
        public double TaxRate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("零售价")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// Holds the stored pick-up type code, whose name comes from the PickUpType dictionary
        /// joined as type.
        /// </summary>
        [Desc("提货方式")]
        public string PickUpType { get; set; }

        [Desc("提货方式")]
        [Derive("type.Name")]
        public string PickUpTypeName { get; set; }
    }
}
