using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// 订金业务
    /// </summary>
    public class DepositBM
    {
        /// <summary>
        /// 业务的唯一性标识，为了之后使用
        /// </summary>
        public string UniquenessStr { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        public string BranchId { get; set; }

        /// <summary>
        /// VIP卡号
        /// </summary>
        public string VipId { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public double Amount { get; set; }
         
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId { get; set; }

        /// <summary>
        /// 时间（年月日，时分秒）
        /// </summary>
        public string Operdate { get; set; }
        /// <summary>
        /// VoucherId and TransFlag are strings with no format enforced here.
        /// </summary>
        public string VoucherId { get; set; }

        public string TransFlag { get; set; }

        /// <summary>
        /// 订金业务明细
        /// </summary>
        public List<DepositEntryBM> DepositEntryList { get; set; }
    }
}
