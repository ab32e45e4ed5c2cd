using LanteTec.Model;

namespace PelmeRa.Model
{
     /// <summary>
     /// Maps table NoneMatterCardBranchVip, which holds the default member class per branch for
     /// cards with no physical form. Rows are joined to VipCls and Branch for display names and
     /// ordered by FlowId.
     /// </summary>
     [Desc("非实物卡默认会员类别")]
     [Table("NoneMatterCardBranchVip")]
     [JoinTables(NoneMatterCardBranchVip.JoinString)]
     [OrderBy(" a.FlowId ")]
    public class NoneMatterCardBranchVip:Entity
    {
         [PK]
         [Desc("流水号")]
        public double FlowId { get; set; }
         [Desc("机构")]
        public string BranchId { get; set; }
           [Desc("会员类别")]
        public string VipClsId { get; set; }
           [Desc("类别名称")]
           [Derive("b.Name ")]
        public string VipClsName { get; set; }
           [Desc("机构名称")]
           [Derive("d.Name ")]
        public string BranchName { get; set; }

           /// <summary>
           /// Aliases b and d here feed the Derive expressions for VipClsName and BranchName.
           /// </summary>
           public const string JoinString = @" left join VipCls b on a.VipClsId=b.Id
                   left join Branch d on a.BranchId = d.Id";

    }
}
