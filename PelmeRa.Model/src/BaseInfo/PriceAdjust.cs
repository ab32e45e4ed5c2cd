/*
 * Models a price adjustment sheet header whose lines load through Details, linked by their
 * SheetId. Its query joins the creating and approving operators, the supplier, the price-range
 * dictionary and one branch for display. It also joins the multi-level approval subquery, keyed
 * here on the creating branch OperBranchId rather than on BranchId. Derived fields turn codes into
 * display names, and EffectFlag and ApproveFlag hold the sheet's state.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    [DescAttribute("调价单主表")]
    [Table("PriceAdjust")]
    [JoinTables(@" left outer join Operator b on b.Id = a.OperId 
                   left outer join Supplier c on c.Id = a.SupplierId 
                   left outer join Dict:PriceFlag d on d.Id=a.PriceFlag 
                   left outer join Operator e on e.Id = a.ApproveOper
                   left join Branch br on  REPLACE(a.BranchId,',','') =br.Id 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.OperBranchId 
                                                                                                                            )")]
    [OrderBy(@" a.OperDate desc ")]
    public class PriceAdjust : Entity
    {
        [PK]
        [DescAttribute("单据编号")]
        public string Id
        {
            get;
            set;
        }

        [DescAttribute("单据类型")]
        public string Type
        {
            get;
            set;
        }

        [DescAttribute("调价类型")]
        public string PriceType
        {
            get;
            set;
        }

        [DescAttribute("调价范围")]
        public string PriceFlag
        {
            get;
            set;
        }

        [DescAttribute("调价范围")]
        [Derive("d.Name")]
        public string PriceFlagName
        {
            get;
            set;
        }

        // Holds a comma-separated list of branch ids as text; nothing in the class splits it, and
        // BranchName reflects only what the comma-stripping join can match.
        [DescAttribute("机构列表")]
        public string BranchId
        {
            get;
            set;
        }

        [DescAttribute("机构名称")]
        [Derive("br.Name")]
        public string BranchName
        {
            get;
            set;
        }

        [DescAttribute("供应商编码")]
        public string SupplierId
        {
            get;
            set;
        }

        [DescAttribute("供应商名称")]
        [Derive("c.Name")]
        public string SupplierName
        {
            get;
            set;
        }

        [DescAttribute("生效方式")]
        public string EffectiveWay
        {
            get;
            set;
        }

        // A null EffectiveWay counts as '0' and shows '立即生效' (immediate), '1' shows '定时生效'
        // (scheduled), and any other value falls through the case, which has no else, giving null.
        [DescAttribute("生效方式")]
        [Derive(@"(case isNull(a.EffectiveWay,'0') 
                            when '0' then '立即生效'
                            when '1' then '定时生效' end)")]
        public string EffectiveWayName
        {
            get;
            set;
        }

        [DescAttribute("生效日期")]
        public DateTime EffectiveDate
        {
            get;
            set;
        }

        [DescAttribute("制单人")]
        public string OperId
        {
            get;
            set;
        }

        [DescAttribute("制单人")]
        [Derive("b.Name")]
        public string OperName
        {
            get;
            set;
        }

        [DescAttribute("制单日期")]
        public DateTime OperDate
        {
            get;
            set;
        }

        [DescAttribute("制单机构")]
        public string OperBranchId
        {
            get;
            set;
        }

        [DescAttribute("审核人")]
        public string ApproveOper
        {
            get;
            set;
        }

        [DescAttribute("审核人")]
        [Derive("e.Name")]
        public string ApproveOperName
        {
            get;
            set;
        }

        [DescAttribute("审核日期")]
        public DateTime ApproveDate
        {
            get;
            set;
        }

        [CharBool]
        public bool EffectFlag
        {
            get;
            set;
        }

        [CharBool()]
        [DescAttribute("审核状态")]
        public bool ApproveFlag
        {
            get;
            set;
        }

        // Approved sheets show the fixed label whatever their StageId. Otherwise this shows the
        // name of the approval step whose SeqNum equals StageId, or null when the subquery finds
        // no such step.
        [DescAttribute("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName
        {
            get;
            set;
        }

        [DescAttribute("多级审核")]
        public string StageId
        {
            get;
            set;
        }

        [DescAttribute("备注")]
        public string Memo
        {
            get;
            set;
        }

        [DescAttribute("是否门店创建")]
        public string IsPosCreate
        {
            get;
            set;
        }

        // Returns the PriceAdjustEntry rows whose SheetId holds this header's Id, fetched through
        // GetChildren under this property's own name.
        [OneToMany("SheetId")]
        public List<PriceAdjustEntry> Details
        {
            get
            {
                return base.GetChildren<PriceAdjustEntry>("Details");
            }
        }
    }
}
