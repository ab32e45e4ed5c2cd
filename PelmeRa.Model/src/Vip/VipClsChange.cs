/*
 * Maps a member-class change sheet: a VipClsChange header with VipClsChangeEntry lines, each
 * recording an old and a new class for one member VipId. The header stores codes, and its names
 * come from left joins. StageId records the multi-level approval step, which StageName turns into
 * display text. Entry rows link back by SheetId and are reached through Details. Header queries
 * list the newest OperDate first.
 */
namespace PelmeRa.Model.Vip
{
    using System;
    using System.Collections.Generic;
    using LanteTec.Model;
    
    
    // Alias m keeps approval flow steps from templates with StatusFlag '1', where SeqNum equals
    // StageId and SheetType equals Type. It is limited to the OperBranchId branch, or to that
    // branch's ParentId when its Property is '9'. For example, StageId '2' with OperBranchId B01
    // (Property '9', ParentId H00) yields step 2's SeqName from a template bound to H00. No match
    // leaves m's columns NULL, and several matches repeat the header row.
    [Table("VipClsChange")]
    [JoinTables("  left join SysSheetTemplate z on z.SheetType = a.Type\r\n" +
        "                    left join Dict:BranchFlag e on e.Id = a.BranchFlag \r\n" +
        "                    left join Operator b on b.Id = a.OperId \r\n" +
        "                    left join Operator f on f.Id = a.ApproveOper \r\n" +
        "                    left join (\r\n" +
        "                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag" +
        " \r\n" +
        "                                  from MultipleApproveFlow mf \r\n" +
        "                       left outer join MultipleApproveTemplate mt on mf.TemplateI" +
        "d = mt.ID\r\n" +
        "                       left outer join MultipleApproveBranch mb on mb.TemplateId" +
        " = mt.ID \r\n" +
        "                              ) m on m.StatusFlag = \'1\' and m.SeqNum = a.StageId and m.SheetType = a.Type and m" +
        ".BranchId = ( \r\n" +
        "                                                                            " +
        "                                                select case when Property = \'9\' then ParentId else Id end \r\n" +
        "                                    " +
        "                                                                                          from Branch \r\n" +
        "                                               " +
        "                                                                              where Id = a.OperBranchId \r\n" +
        "                                      " +
        "                                                                                      )")]
    [OrderBy(" a.OperDate desc ")]
    public class VipClsChange : Entity
    {
        
        [PK()]
        [Desc("单据编号")]
        public string Id
        {
            get;
            set;
        }
        
        [Desc("单据类型")]
        public string Type
        {
            get;
            set;
        }
        
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName
        {
            get;
            set;
        }
        
        [Desc("机构范围")]
        public string BranchFlag
        {
            get;
            set;
        }
        
        [Desc("机构范围")]
        [Derive("e.Name")]
        public string BranchFlagName
        {
            get;
            set;
        }
        
        [Desc("制单人")]
        public string OperId
        {
            get;
            set;
        }
        
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName
        {
            get;
            set;
        }
        
        [Desc("制单日期")]
        public System.DateTime OperDate
        {
            get;
            set;
        }
        
        [Desc("制单机构")]
        public string OperBranchId
        {
            get;
            set;
        }
        
        [Desc("审核人")]
        public string ApproveOper
        {
            get;
            set;
        }
        
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName
        {
            get;
            set;
        }
        
        [Desc("审核日期")]
        public System.DateTime ApproveDate
        {
            get;
            set;
        }
        
        [CharBool()]
        [Desc("审核状态")]
        public bool ApproveFlag
        {
            get;
            set;
        }
        
        [Desc("多级审核")]
        public string StageId
        {
            get;
            set;
        }
        
        // When ApproveFlag = 1 the text is 已审核 (approved), whatever the stage. Otherwise it is the
        // step name from m, or NULL when no approval step matched.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then \'已审核\' else m.StageName end")]
        public string StageName
        {
            get;
            set;
        }
        
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }
        
        // This property has a getter only. Children are loaded by GetChildren under the name
        // "Details" and are linked through each entry's SheetId.
        [OneToMany("SheetId")]
        public List<VipClsChangeEntry> Details
        {
            get
            {
                return this.GetChildren<VipClsChangeEntry>("Details");
            }
        }
    }
    
    /// <summary>
    /// VipCls is joined twice, as c on OldVipClsId and as d on NewVipClsId, so one row carries both
    /// class names. Vip b supplies the member's name.
    /// </summary>
    [Table("VipClsChangeEntry")]
    [JoinTables(" left join Vip b on b.Id = a.VipId\r\n" +
        "                   left join VipCls c on a.OldVipClsId=c.Id\r\n" +
        "                   left join VipCls d on a.NewVipClsId=d.Id")]
    public class VipClsChangeEntry : Entity
    {
        
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        [Desc("单据编码")]
        public string SheetId
        {
            get;
            set;
        }
        
        [Desc("序号")]
        public int Sequence
        {
            get;
            set;
        }
        
        [Desc("会员卡号")]
        public string VipId
        {
            get;
            set;
        }
        
        [Desc("会员姓名")]
        [Derive("b.Name")]
        public string VipName
        {
            get;
            set;
        }
        
        [Desc("旧会员类别")]
        public string OldVipClsId
        {
            get;
            set;
        }
        
        [Desc("旧会员类别名称")]
        [Derive("c.Name")]
        public string OldVipClsName
        {
            get;
            set;
        }
        
        [Desc("新会员类别名称")]
        public string NewVipClsId
        {
            get;
            set;
        }
        
        [Desc("新会员类别名称")]
        [Derive("d.Name")]
        public string NewVipClsName
        {
            get;
            set;
        }
    }
}
