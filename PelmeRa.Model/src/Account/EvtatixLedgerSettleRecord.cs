/*
 * Stores one EvtatixLedgerSettleRecord row, keyed by FlowId and linked to a settlement sheet
 * through SheetId. Each row carries two stages, apply and confirm. Each stage has its own request
 * fields, integer status, message, echoed ids and amount, and a raw JSON text column. The two Calc
 * properties turn the stage status codes into display text.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 分账结算记录表
    /// </summary>
    [Desc("分账结算记录表")]
    [Table("EvtatixLedgerSettleRecord")]
    public class EvtatixLedgerSettleRecord : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("单据编号")]
        public string SheetId { get; set; }
        public string apply_partner_id { get; set; }
        public double apply_amount { get; set; }
        public string apply_out_trade_no { get; set; }
        public string apply_out_biz_trade_no { get; set; }
        public string apply_shop_id { get; set; }
        public string apply_option_user_id { get; set; }
        public string apply_option_user_name { get; set; }
        public int apply_status { get; set; }
        /// <summary>
        /// Status 0 reads 失败 and 1 reads 成功. Any other value gives an empty string rather than an
        /// error.
        /// </summary>
        [Calc]
        public string apply_statusName {
            get {
                string statusName = "";
                if (this.apply_status == 0)
                {
                    statusName = "失败";
                }
                else if (this.apply_status == 1) { 
                   statusName = "成功";
                }

                return statusName;
            }
        }

        public string apply_message { get; set; }
        public string apply_respons_apply_id { get; set; }
        public string apply_respons_out_trade_no { get; set; }
        public string apply_respons_out_biz_trade_no { get; set; }
        public double apply_respons_amount { get; set; }
        /// <summary>
        /// The full apply response is kept as text beside the individual apply_respons_ columns.
        /// </summary>
        public string apply_respons_json { get; set; }
        public string confirm_partner_id { get; set; }
        public string confirm_apply_id { get; set; }
        public string confirm_out_trade_no { get; set; }
        public string confirm_out_biz_trade_no { get; set; }
        public int confirm_status { get; set; }

        /// <summary>
        /// 0 reads 转账失败, 1 reads 转账中 and 2 reads 转账成功; anything else gives an empty string. Code 1
        /// means success in the apply stage but in progress here, so the two codes cannot be
        /// compared directly.
        /// </summary>
        [Calc]
        public string confirm_statusName
        {
            get
            {
                string statusName = "";
                if (this.confirm_status == 0)
                {
                    statusName = "转账失败";
                }
                else if (this.confirm_status == 1)
                {
                    statusName = "转账中";
                }
                else if (this.confirm_status == 2)
                {
                    statusName = "转账成功";
                }

                return statusName;
            }
        }
        public string confirm_message { get; set; }
        public string confirm_respons_apply_id { get; set; }
        public string confirm_respons_out_trade_no { get; set; }
        public string confirm_respons_out_biz_trade_no { get; set; }
        public double confirm_respons_amount { get; set; }
        /// <summary>
        /// The full confirm response is kept as text beside the individual confirm_respons_
        /// columns.
        /// </summary>
        public string confirm_respons_json { get; set; }
        public DateTime OperDate { get; set; }
        public string OperId { get; set; }
        public string OperBranchId { get; set; }
        public string Memo { get; set; }

    }
}
