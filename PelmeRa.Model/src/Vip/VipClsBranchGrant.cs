/*
 * Maps a grant of a member class to a branch. BranchName is read from Branch joined on BranchId
 * and is NULL when no branch matches. Only VipClsId carries PK.
 */
namespace PelmeRa.Model.Vip
{
    using LanteTec.Model;
    
    
    [Table("VipClsBranchGrant")]
    [JoinTables("  left join Branch b on b.Id = a.BranchId")]
    public class VipClsBranchGrant : Entity
    {
        
        [PK()]
        [Desc("会员类别编码")]
        public string VipClsId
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
