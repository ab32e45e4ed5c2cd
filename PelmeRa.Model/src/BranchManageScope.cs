using System;
using System.Collections.Generic;
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 经营范围
    /// </summary>
    [Desc("门店经营范围模板")]
    [Table("BranchManageScope")]
    [JoinTables(@" left join Operator oper on a.OperId=oper.Id ")]
    public class BranchManageScope : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("模板编码")]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Desc("模板名称")]
        public string Name { get; set; }

        /// <summary>
        /// 使用机构
        /// </summary>
        [Desc("使用机构")]
        [Derive("dbo.Bi_Fn_Get_BranchGroupByBranchManageScope(a.id)")]
        public string Branchs { get; set; }

        /// <summary>
        /// 制单人编号
        /// </summary>
        [Desc("制单人编码")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("rtrim(oper.Name)")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        [OneToMany("ScopeId")]
        public List<BranchManageScopeEntry> Details { get { return GetChildren<BranchManageScopeEntry>("Details"); } }
    }
}
