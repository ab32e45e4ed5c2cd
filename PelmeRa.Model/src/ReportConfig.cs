using System;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 动态报表
    /// </summary>
    [Table("ReportConfig")]
    [Desc("动态报表")]
    [Join("SysModule", "m", "m.id = a.ModuleId")]
    [Join("SysFuncGroup", "g", "g.id = a.FuncGroupId")]
    [OrderBy(" a.id desc ")]
    public class ReportConfig : Entity
    {
        /// <summary>
        /// Id
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }
        /// <summary>
        /// 报表名称
        /// </summary>
        [Desc("报表名称")]
        public string Name { get; set; }
        /// <summary>
        /// 功能点Id
        /// </summary>
        [Desc("功能点Id")]
        public string FuncId { get; set; }
        /// <summary>
        /// 功能组Id
        /// </summary>
        [Desc("功能组Id")]
        public string FuncGroupId { get; set; }
        /// <summary>
        /// 所属功能组
        /// </summary>
        [Desc("所属功能组")]
        [Derive("g.Name")]
        public string FuncGroupName { get; set; }
        /// <summary>
        /// 功能模块Id
        /// </summary>
        [Desc("功能模块Id")]
        public string ModuleId { get; set; }
        /// <summary>
        /// 所属功能模块
        /// </summary>
        [Desc("所属功能模块")]
        [Derive("m.Name")]
        public string ModuleName { get; set; }
        /// <summary>
        /// 存储过程名称
        /// </summary>
        [Desc("存储过程名称")]
        public string ProcName { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [Desc("描述")]
        public string Remark { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Desc("创建时间")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 是否有效
        /// </summary>
        [CharBool]
        [Desc("是否有效")]
        public string IsValid { get; set; }
    }
}
