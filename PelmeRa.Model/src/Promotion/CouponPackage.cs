/*
 * Maps a coupon package sheet and its lines onto database tables through attributes, so each
 * loaded row also carries names read from joined tables. CouponPackage holds the header and
 * reaches its CouponPackageEntry lines through Details, which are matched on SheetId. Each line
 * names a gift ticket class, and GiftTicketClsItem lists the items tied to a class together with
 * their prices. Properties marked Derive are not stored: they read SQL expressions over the
 * aliases set up in each JoinTables clause, where a is the mapped table itself.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// All four joins are left joins, so a header still loads when its branch or an operator is
    /// missing, and the matching name columns then come back null.
    /// </summary>
    [Desc("券包主表"),
     Table("CouponPackage"),
     JoinTables(@" left join Branch b on b.Id = a.OperBranchId 
                   left join Operator c on c.Id = a.OperId    
                   left join Operator d on d.Id = a.ApproveOper 
                   left join Operator e on e.Id = a.CancelOper           
")]
    public class CouponPackage : Entity
    {
        #region Fields
        [PK, Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("券包名称")]
        public string Name { get; set; }

        [Desc("券包售价")]
        public double RetailPrice { get; set; }

        [Desc("销售开始日期")]
        public DateTime BeginDate { get; set; }

        [Desc("销售结束日期")]
        public DateTime EndDate { get; set; }
        
        [Desc("消费群体标识")]
        public string VipClsFlag { get; set; }

        [Desc("消费群体")]
        public string VipClsId { get; set; }

        [Desc("单据状态")]
        public string Status { get; set; }

        /// <summary>
        /// Worked out in SQL against today's date as a yyyy-mm-dd string, and the first matching
        /// branch wins. Status '1' with an EndDate before today is expired. Status '0', or '1' with
        /// a BeginDate after today, is not yet effective. Any other '1' is in effect, and every
        /// other status is terminated. For example, a range spanning today with Status '1' is in
        /// effect, while the same range with Status '2' is terminated.
        /// </summary>
        [Desc("单据状态"), Derive("case when a.Status = '1' and a.EndDate < CONVERT(varchar(20), GETDATE(), 23) then '已过期' when (a.Status = '0' or (a.Status = '1' and a.BeginDate > CONVERT(varchar(20), GETDATE(), 23) )) then '未生效' when a.Status ='1' then '已生效' else '已终止' end ")]
        public string StatusName { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人"), Derive("c.Name")]
        public string OperName { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("制单机构"), Derive("b.Name")]
        public string OperBranchName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人"), Derive("d.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("终止人")]
        public string CancelOper { get; set; }

        [Desc("终止人"), Derive("e.Name")]
        public string CancelOperName { get; set; }

        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Lines whose SheetId equals this Id, returned by GetChildren under the Details key. There
        /// is no setter.
        /// </summary>
        [OneToMany("SheetId")]
        public List<CouponPackageEntry> Details { get { return GetChildren<CouponPackageEntry>("Details"); } }

        #endregion
    }

    /// <summary>
    /// The gift ticket class join is an inner join, so a line whose GiftTicketClsId matches no
    /// class drops out of the result. A missing ticket type only leaves GiftTicketTypeName null.
    /// </summary>
    [Desc("券包子表"),
     Table("CouponPackageEntry"),
     JoinTables(@" inner join GiftTicketCls g on g.Id = a.GiftTicketClsId 
                   left join Dict:GiftTicketType t on t.Id = g.GiftTicketType
    ")]
    public class CouponPackageEntry : Entity
    {
        #region Fields
        [PK, Desc("流水号")]
        public int FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("礼券类别编码")]
        public string GiftTicketClsId { get; set; }

        [Desc("类别名称"), Derive("g.Name")]
        public string GiftTicketClsName { get; set; }

        [Desc("礼券类型"), Derive("t.Name")]
        public string GiftTicketTypeName { get; set; }

        [Desc("礼券数量")]
        public int GiftNumber { get; set; }

        [Desc("礼券有效期标识")]
        public string GiftPeriodFlag { get; set; }

        [Desc("礼券开始有效日期")]
        public DateTime GiftBeginDate { get; set; }

        [Desc("礼券结束有效日期")]
        public DateTime GiftEndDate { get; set; }

        [Desc("礼券有效期开始天数")]
        public int GiftBeginValidDays { get; set; }

        [Desc("礼券有效期天数")]
        public int GiftValidDays { get; set; }
        #endregion
    }

    /// <summary>
    /// The item join matches on both ItemId and Barcode. If the stored barcode is not the one on
    /// the Item row, Name, Id and both prices come back null.
    /// </summary>
    [Desc("商品券"),
     Table("GiftTicketClsItem"),
     JoinTables(@" left join Item b on a.ItemId=b.Id and a.Barcode=b.Barcode")]
    public class GiftTicketClsItem : Entity
    {
        #region
        [PK, Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("礼券类别编码")]
        public string GiftTicketClsId { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        [Desc("商品名称"), Derive("b.Name")]
        public string Name { get; set; }

        /// <summary>
        /// Equals ItemId when the item/barcode join finds a row and is null otherwise.
        /// </summary>
        [Derive("b.Id")]
        public string Id { get; set; }

        [Derive("b.RetailPrice")]
        public double RetailPrice { get; set; }

        [Derive("b.PurchasePrice")]
        public double PurchasePrice { get; set; }
        #endregion
    }
}
