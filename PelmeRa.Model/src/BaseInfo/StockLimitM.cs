/*
 * Models a stock limit sheet header from the StockLimit table, with its item lines in Details,
 * linked by StockLimitEntry.SheetId. Names for the creator, approver, branch scope and sheet type
 * come from left joins. A subquery finds the current multi-level approval stage so that StageName
 * can show it. Sheets are listed newest OperDate first.
 */
using System;
using System.Collections.Generic;

namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Desc("库存指标单")]

    [Model.Table("StockLimit")]
    [Model.JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Dict:BranchFlag e on e.Id = a.BranchFlag
                   left join SysSheetTemplate f on f.SheetType = a.Type 
                   left join  (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                            left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                            left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag=1 and m.SeqNum=a.StageId and  m.SheetType=a.Type and   m.BranchId=(
                                                                                                                        select case when Property='9' then ParentId else Id end 
                                                                                                                          from Branch 
                                                                                                                         where Id=(SELECT branch.id 
                                                                                                                                     from branch 
                                                                                                                                    inner join operator on operator.id=a.operid and operator.branchid=branch.id
                                                                                                                                   )
                                                                                                                     )")]
    [Model.OrderBy(" a.OperDate desc ")]
    public class StockLimitM : Model.Entity
    {
        [Model.PK]
        [Model.Desc("单据编号")]
        public string Id { get; set; }

        [Model.Desc("机构范围状态")]
        public string BranchFlag { get; set; }
        [Model.Desc("机构范围状态")]
        [Model.Derive("e.Name")]
        public string BranchFlagName { get; set; }

        [Model.Desc("机构")]
        public string BranchId { get; set; }

        [Model.Desc("制单人")]
        public string OperId { get; set; }
        [Model.Desc("制单人")]
        [Model.Derive("b.Name")]
        public string OperName { get; set; }

        // The approval branch in the join is looked up from the creator's operator row, not from
        // this column.
        [Model.Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Model.Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Model.Desc("单据类型")]
        public String Type { get; set; }
        [Model.Desc("单据类型")]
        [Model.Derive("f.SheetName")]
        public string TypeName { get; set; }

        [Model.Desc("审核人")]
        public string ApproveOper { get; set; }
        [Model.Desc("审核人")]
        [Model.Derive("c.Name")]
        public string ApproveOperName { get; set; }

        [Model.Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Model.Desc("审核状态")]
        [Model.CharBool]
        public Boolean ApproveFlag { get; set; }

        [Model.Desc("多级审核")]
        public string StageId { get; set; }
        // An approved sheet shows 已审核 (approved) whatever its stage; otherwise it shows the
        // matched stage name, which is null when no stage matched.
        [Model.Desc("多级审核")]
        [Model.Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Model.Desc("备注")]
        public string Memo { get; set; }


        // Both accessors pass the key "Details", the property's own name, and OneToMany names
        // SheetId, the column in StockLimitEntry that holds this sheet's Id.
        [Model.OneToMany("SheetId")]
        public List<StockLimitEntry> Details
        {
            get { return GetChildren<StockLimitEntry>("Details"); }
            set { this.SetChildren("Details", value); }
        }

        
    }
}
