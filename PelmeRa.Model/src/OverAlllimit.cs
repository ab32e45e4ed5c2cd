/*
 * Records, for each item, branch and sheet, the store-wide purchase limit alongside the quantity
 * actually sold. Unlike the other entities here, it has no Table, Desc or join attribute at class
 * level, and none of its fields is derived.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 超出总量记录档
    /// </summary>
    public class OverAlllimit: Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId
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
        /// 机构
        /// </summary>
        [Desc("机构")]
        public string BranchId
        {
            get;
            set;
        }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId
        {
            get;
            set;
        }
        /// <summary>
        /// 全场限购数量
        /// </summary>
        [Desc("全场限购数量")]
        public double OverAlllimitQty
        {
            get;
            set;
        }
        /// <summary>
        /// 实际销售数量
        /// </summary>
        [Desc("实际销售数量")]
        public double ActualQty
        {
            // Compare it with OverAlllimitQty to see how far sales went past the limit; for
            // example, 12 sold against 10 allowed is 2 over.
            get;
            set;
        }
    }
}
