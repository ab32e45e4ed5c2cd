using System;
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 提成方案模型
    /// </summary>
    [Desc("提成方案")]
    [Table("CommissionScheme")]
    [JoinTables(@"left join SchemeBranch b on a.Id = b.SchemeId 
                  left join Branch c on b.BranchId = c.Id
                 ")]
    public class CommissionSchemeM : Entity
    {
        /// <summary>
        /// 方案流水号
        /// </summary>
        [PK]
        [Desc("方案编码")]
        public string Id { get; set; }
        /// <summary>
        /// 方案名称
        /// </summary>
        [Desc("方案名称")]
        public string Name { get; set; }
        /// <summary>
        /// 方案类型
        /// </summary>
        [Desc("类型")]
        public string Type { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        [Desc("创建日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        [Desc("修改日期")]
        public DateTime ModifyDate { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构范围")]
        [Derive("c.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// 机构范围
        /// </summary>
        [Desc("机构范围")]
        [Derive("c.Name")]
        public string BranchScheme { get; set; }
    }
}
