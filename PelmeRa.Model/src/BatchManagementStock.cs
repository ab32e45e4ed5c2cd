using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 批次库存表
    /// </summary>
    [Desc("批次库存表"), Table("BatchManagementStock")]
    public class BatchManagementStock:Entity
    {

        /// <summary>
        /// FlowId is the key of a batch stock row. BatchId, BranchId and ItemId are plain columns,
        /// and this class declares no uniqueness between them. StockQty is a double, so quantities
        /// may be fractional. CreateDate, ValidityDate and ProductionDate are non-nullable DateTime
        /// values. A row read with a database null in any of them will not round-trip as null.
        /// </summary>
        [PK]
        public int FlowId { get; set; }

        /// <summary>
        ///批次号
        /// </summary>
        [Desc("批次号")]
        public string BatchId { get; set; }


        /// <summary>
        ///机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        ///商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }


        /// <summary>
        ///库存数量
        /// </summary>
        [Desc("库存数量")]
        public double StockQty { get; set; }

        /// <summary>
        ///创建日期
        /// </summary>
        [Desc("创建日期")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        ///有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }

        /// <summary>
        ///生产日期
        /// </summary>
        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }

    }


    /// <summary>
    /// 批次库存流水表
    /// </summary>
    [Desc("批次库存流水表"), Table("BatchManagementStockFlow")]
    public class BatchManagementStockFlow : Entity
    {
        /// <summary>
        /// The flow table records only its key and the sheet number SheetId here. Linking a flow
        /// row back to a batch stock row depends on columns this class does not map.
        /// </summary>
        [PK]
        public int FlowId { get; set; }


        /// <summary>
        ///单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId { get; set; }
    }
}
