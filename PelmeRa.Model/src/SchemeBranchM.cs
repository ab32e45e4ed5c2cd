using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 提成范围模型
    /// </summary>
    [Desc("提成范围")]
    [Table("SchemeBranch")]
    [JoinTables(@"left join CommissionScheme b on a.SchemeId = b.Id 
                  left join Branch c on a.BranchId = c.Id
                  left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Property') d ON c.Property = d.Id
                 ")]
    public class SchemeBranchM : Entity
    {
        /// <summary>
        /// 流水
        /// </summary>
        [PK]
        [Desc("FlowId")]
        public int FlowId { get; set; }
        /// <summary>
        /// 方案编码
        /// </summary>
        [Desc("方案编码")]
        public string SchemeId { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("c.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// 机构属性
        /// </summary>
        [Desc("属性")]
        [Derive("d.Name")]
        public string PropertyName { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [Desc("地址")]
        [Derive("c.Addr")]
        public string Addr { get; set; }
    }
}
