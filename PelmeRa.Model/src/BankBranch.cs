using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 银行账号
    /// </summary>
    [Desc("机构银行信息")]
    [Table("BankBranch")]
    [JoinTables(@" join Bank b on b.Id = a.BankId 
                   left join Branch c on c.Id = a.BranchId")]
    [OrderBy(" b.OperDate desc ")]
    public class BankBranch : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        public int FlowId { get; set; }

        /// <summary>
        /// 银行账号
        /// </summary>
        [Desc("银行账号")]
        [Derive("a.BankId")]
        public string BankId { get; set; }

        /// <summary>
        /// 开户银行
        /// </summary>
        [Desc("开户银行")]
        [Derive("b.Name")]
        public string BankName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        [Derive("a.BranchId")]
        public string BranchId { get; set; }


        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        [Desc("创建日期")]
        [Derive("b.OperDate")]
        public string OperDate { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        [Desc("备注信息")]
        [Derive("b.Memo")]
        public string Memo { get; set; }
    }
}
