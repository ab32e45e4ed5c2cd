using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// POS机信息表
    /// </summary>
    [Desc("POS机信息表")]
    [Table("POS")]
    [JoinTables(" left join Branch b on b.Id = a.BranchId")]
    public class Pos : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public int FlowId { get; set; }
        /// <summary>
        /// 机构编号
        /// </summary>
        [Desc("机构编号")]
        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// POS机号
        /// </summary>
        [Desc("POS机号")]
        public string POSId { get; set; }
        /// <summary>
        /// 机器名称
        /// </summary>
        [Desc("机器名称")]
        public string MachineName { get; set; }
        /// <summary>
        /// 硬件标识
        /// </summary>
        [Desc("硬件标识")]
        public string LoginIP { get; set; }
        /// <summary>
        /// POS版本号
        /// </summary>
        [Desc("POS版本号")]
        public string PosVersion { get; set; }
        /// <summary>
        /// 是否启用慧眼AI
        /// </summary>
        [Desc("是否启用慧眼AI")]
        [CharBool]
        public bool AI20Flag { get; set; }
    }
}
