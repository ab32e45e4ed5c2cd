using System;
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 银行
    /// </summary>
    [Desc("银行账号")]
    [Table("Bank")]
    [OrderBy(" a.OperDate desc ")]
    public class Bank : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("银行账号")]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Desc("开户银行")]
        public string Name { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        [Desc("创建日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }



        /// <summary>
        /// 可用机构
        /// </summary>
        [Calc]
        [Desc("可用门店")]
        public string BranchIds { get; set; }
    }
}
