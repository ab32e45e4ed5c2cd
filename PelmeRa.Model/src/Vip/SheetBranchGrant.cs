/*
 * Maps a sheet-to-branch grant of SheetId, SheetType and BranchId, with only SheetId marked PK.
 * Unlike the other grant classes, it declares no Table or JoinTables attribute.
 */
namespace PelmeRa.Model.Vip
{
    using LanteTec.Model;
    
    
    public class SheetBranchGrant : Entity
    {
        
        [PK()]
        [Desc("单据编码")]
        public string SheetId
        {
            get;
            set;
        }
        
        [Desc("单据类型")]
        public string SheetType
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
    }
}
