/*
 * Maps a grant of an item class to a member class. ItemClsName comes from ItemCls joined on
 * ItemClsId and is NULL when nothing matches. Only VipClsId carries PK.
 */
namespace PelmeRa.Model.Vip
{
    using LanteTec.Model;
    
    
    [Table("VipClsItemClsGrant")]
    [JoinTables("  left join ItemCls b on b.Id = a.ItemClsId")]
    public class VipClsItemClsGrant : Entity
    {
        
        [PK()]
        [Desc("会员类别编码")]
        public string VipClsId
        {
            get;
            set;
        }
        
        [Desc("商品类别编码")]
        public string ItemClsId
        {
            get;
            set;
        }
        
        [Desc("商品类别名称")]
        [Derive("b.Name")]
        public string ItemClsName
        {
            get;
            set;
        }
    }
}
