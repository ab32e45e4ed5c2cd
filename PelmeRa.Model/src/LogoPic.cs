using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 商品图片表
    /// </summary>
    [DescAttribute("商品图片表"), TableAttribute("LogoPic")]
    [OrderBy(" a.FlowId desc ")]
    public class LogoPic : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public Double FlowId { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        [DescAttribute("备注")]
        public string Memo { get; set; }
    }

}
