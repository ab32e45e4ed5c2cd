/*
 * Maps one picking line of the PickBranchItem table. Each line records the sheet and sequence it
 * belongs to, the distributing and receiving branches, the item and box, the picker and reviewer
 * with their times, and the delivery quantity beside the picked quantity.
 */
using System;
using LanteTec.Model;
using PelmeRa.Model.FreshGood;

namespace PelmeRa.Model.Picking
{
    [Desc("拣货信息")]
    [Table("PickBranchItem")]
    public class PickBranchItem : Entity
    {
        [PK]
        [Desc("流水号")]
        public int Flow_id { get; set; }

        [Desc("单据号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("拣货状态")]
        public string Pick_Status { get; set; }

        [Desc("配送机构")]
        public string Ps_BranchId { get; set; }

        [Desc("门店机构")]
        public string BranchId { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("箱号")]
        public string Box_no { get; set; }

        [Desc("拣货人员")]
        public string Pick_Oper { get; set; }

        /// <summary>
        /// Pick_date and Review_date are non-nullable, so a line that has not been picked or
        /// reviewed still holds default(DateTime) until a value is assigned.
        /// </summary>
        [Desc("拣货时间")]
        public DateTime Pick_date { get; set; }

        [Desc("复核人员")]
        public string Review_Oper { get; set; }

        [Desc("复核时间")]
        public DateTime Review_date { get; set; }

        /// <summary>
        /// Both quantities are doubles, so fractional amounts can be stored.
        /// </summary>
        [Desc("配送数量")]
        public double Ps_qty { get; set; }

        [Desc("拣货数量")]
        public double Pick_qty { get; set; }

        [Desc("单据状态")]
        public string Flag { get; set; }

    }
}
