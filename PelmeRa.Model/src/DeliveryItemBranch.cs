using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 直送商品和机构关联表
    /// </summary>
    [DescAttribute("直配商品和门店的关系表"), TableAttribute("DeliveryItemBranch")]
    [JoinTablesAttribute(
                    @" left join Branch b on b.Id= a.BranchId ")]
    public class DeliveryItemBranch : Entity
    {
        /// <summary>
        /// 直送商品Id
        /// </summary>
        [PK, DescAttribute("DeliveryItemId")]
        public Double DeliveryItemId { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [DescAttribute("机构ID")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [DescAttribute("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }
    }
}
