/*
 * Maps a grant of a branch to a single member card VipId. BranchName comes from Branch joined on
 * BranchId and is NULL when nothing matches. Only VipId carries PK.
 */
namespace PelmeRa.Model.Vip
{
    using LanteTec.Model;
    
    
    [Table("VipCreditBranchGrant")]
    [JoinTables("  left join Branch b on b.Id = a.BranchId")]
    public class VipCreditBranchGrant : Entity
    {
        
        [PK()]
        [Desc("会员卡号")]
        public string VipId
        {
            get;
            set;
        }
        
        [Desc("机构编码")]
        public string BranchId
        {
            get;
            set;
        }
        
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName
        {
            get;
            set;
        }
    }
}
