using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商关联机构表
    /// </summary>
    [DescAttribute("供应商关联机构表")]
    [TableAttribute("SupplierBranchRelation")]
    [JoinAttribute("Branch", "b", "b.Id=a.BranchId")]
    [JoinAttribute("Supplier", "s", "s.Id=a.SupplierId")]
    public class SupplierBranchRelation : LanteTec.Model.Entity
    {
        #region 流水号 [FlowId]
        /// <summary>
        /// 流水号
        /// </summary>
        [PKAttribute]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }
        #endregion

        #region 供应商编码
        /// <summary>
        /// 供应商编码 
        /// </summary>
        [DescAttribute("供应商编码")]
        public string SupplierId { get; set; }
        #endregion

        #region 供应商名称
        /// <summary>
        /// 供应商名称
        /// </summary>
        [DeriveAttribute("s.Name")]
        [DescAttribute("供应商名称")]
        public string SupplierName { get; set; }
        #endregion

        #region 机构编码
        /// <summary>
        /// 机构编码
        /// </summary>
        [DescAttribute("机构编码")]
        public string BranchId { get; set; }
        #endregion

        #region 机构名称
        /// <summary>
        /// 机构名称
        /// </summary>
        [DeriveAttribute("b.Name")]
        [DescAttribute("机构名称")]
        public string BranchName { get; set; }
        #endregion
    }
}
