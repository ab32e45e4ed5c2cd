using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 订货单
    /// </summary>
    [Desc("订货单")]
    [Table("RetailIndent")]
    [UserFilter("a.BranchId")]
    [JoinTables(@"  left join Branch b on b.Id = a.BranchId
                    left join Branch c on c.Id = a.POSStorageId
                    left join Branch e on e.Id = a.OperBranchId
                    left join Operator d on d.Id=a.OperId")]
    [OrderBy(" a.OperDate desc ")]
    public class RetailIndent : Entity
    {

        /// <summary>
        /// 单据编码
        /// </summary>
        [PK]
        [Desc("单据编码")]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Derive("b.Name")]
        [Desc("机构名称")]
        public string BranchName { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        [Desc("仓库编码")]
        public string POSStorageId { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [Derive("c.Name")]
        [Desc("仓库名称")]
        public string POSStorageName { get; set; }
        /// <summary>
        /// 销售单号
        /// </summary>
        [Desc("销售单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Desc("会员卡号")]
        public string VipId { get; set; }
        /// <summary>
        /// 订货状态
        /// </summary>
        [Desc("订货状态")]
        public string State { get; set; }
        /// <summary>
        /// 订金
        /// </summary>
        [Desc("订金")]
        public double OrderAmt { get; set; }
        /// <summary>
        /// 待收金额
        /// </summary>
        [Desc("待收金额")]
        public double ReceivalAmt { get; set; }
        /// <summary>
        /// 提货日期
        /// </summary>
        [Desc("提货日期")]
        public DateTime PickUpDate { get; set; }
        /// <summary>
        /// 制单人编码
        /// </summary>
        [Desc("制单人编码")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Derive("d.Name")]
        [Desc("制单人")]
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
        /// 制单机构
        /// </summary>
        [Derive("e.Name")]
        [Desc("制单机构")]
        public string OperBranchName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }


        #region 订货单明细子表
        /// <summary>
        /// 订货单明细子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<RetailIndentEntry> Details
        {
            // The child rows are fetched through the base class under the key "Details", and the
            // OneToMany attribute links them by RetailIndentEntry.SheetId back to this sheet's Id.
            // The key string must match the property name; renaming the property without changing
            // the string breaks the lookup. Each read of Details goes through GetChildren, so
            // whether the list is cached or reloaded is decided by the base class, not here.
            // Callers should treat the result as the sheet's lines in whatever order the base
            // class gives, and sort by Sequence themselves if order matters.
            get { return GetChildren<RetailIndentEntry>("Details"); }
        }
        #endregion
    }
}
