/*
 * Maps the header of a fresh-produce purchase and distribution sheet in table FreshPurAndDist.
 * Rows are filtered per user on the DC branch and newest first. JoinString adds the maker and
 * approver names, the branch name and the current multi-level approval stage. Detail lines, price
 * lines and vouchers hang off the header as child lists keyed by SheetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("FreshPurAndDist")]
    [UserFilter("a.DCBranchId")]
    [JoinTables(JoinString)]
    [OrderBy(" a.OperDate desc ")]
    [Desc("生鲜采购分货单")]
    public class FreshPurAndDist : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("机构")]
        public string DCBranchId { get; set; }

        [Derive("d.Name")]
        [Desc("机构名称")]
        public string DCBranchName { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Derive("b.Name")]
        [Desc("制单人")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Derive("c.Name")]
        [Desc("审核人")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// CharBool marks a bool stored as a character column.
        /// </summary>
        [CharBool]
        [Desc("审核状态")]
        public bool ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("多级审批")]
        public string StageId { get; set; }

        /// <summary>
        /// An approved sheet shows a fixed "approved" label in place of the stage name; otherwise
        /// it shows the name found by subquery m, or null if none matched.
        /// </summary>
        [Derive("case when(a.ApproveFlag=1) then '已审批' else m.StageName end")]
        [Desc("多级审批")]
        public string StageName { get; set; }
       
        [OneToMany("SheetId")]
        public List<FreshPurAndDistEntry> Details
        {
            // The string key passed to GetChildren must match the one passed to SetChildren, or
            // the setter and getter would use different lists.
            get { return this.GetChildren<FreshPurAndDistEntry>("Details"); }
            set { this.SetChildren("Details", value); }
        }

        [OneToMany("SheetId")]
        public List<FreshPurAndDistPrice> Prices
        {
            get { return this.GetChildren<FreshPurAndDistPrice>("Prices"); }
            set { this.SetChildren("Prices", value); }
        }

        /// <summary>
        /// Unlike Details and Prices, Vouchers has a getter only, so it cannot be assigned through
        /// this property.
        /// </summary>
        [OneToMany("SheetId")]
        public List<DeliveryVoucher> Vouchers { get { return this.GetChildren<DeliveryVoucher>("Vouchers"); } }


        [Desc("打印次数")]
        public int PrintCount { get; set; }


        /// <summary>
        /// This must be a const because it is passed to the JoinTables attribute. The approval
        /// template is matched on an active flag, stage number and sheet type, and on a branch
        /// chosen from the DC branch. If that branch's Property is '9', its ParentId is used,
        /// otherwise its own Id. So a DC branch with Property '9' under parent P uses P's template.
        /// </summary>
        public const string JoinString = @" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.DCBranchId 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.DCBranchId 
                                                                                                                            )";
    }
}
