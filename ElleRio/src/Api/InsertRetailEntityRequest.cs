using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ElleRio.Api
{
    /// <summary>
    /// 导入销售信息-入参
    /// </summary>
    public class InsertRetailEntityRequest
    {
        /// <summary>
        /// 重新下单面单是否已用预收款方式付款（下线时需加入）
        /// </summary>
        public Boolean IsRetailOpenYs { get; set; }
        /// <summary>
        /// 分店Id|销售日期|单据ID|商品Id|数量|卖店|卖员|营业时间|支付方式|收银台|操作员|实销价|实销金额|促销方式|流水帐号|退货标志|摘要|优惠券ID
        /// </summary>
        public List<Sheet.RetailEntity> List { get; set; }

        /// <summary>
        /// Key is sent together with the retail rows.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 返金总额
        /// </summary>
        public double RebateAmt { get; set; }
        /// <summary>
        /// 返积分总额
        /// </summary>
        public double RebateIntegral { get; set; }
        /// <summary>
        /// 支付总额
        /// </summary>
        public double FinalAmt { get; set; }
        /// <summary>
        /// 支付积分总额
        /// </summary>
        public double FinalIntegral { get; set; }

        /// <summary>
        /// DefaultValue only affects serializers and designers. The property itself still starts
        /// false unless it is set.
        /// </summary>
        [DefaultValue(true)]
        public Boolean IsPos
        {
            get;
            set;
        }

    }
}
