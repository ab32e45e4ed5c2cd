/*
 * Maps a member-class discount row that pairs VipClsId with ClsOrBrandId and a Discount value.
 * ClsBrandType decides whether ClsOrBrandId is shown as an item class or an item brand. For that
 * reason ClsOrBrandId is joined to both ItemCls b and ItemBrand c.
 */
namespace PelmeRa.Model.Vip
{
    using LanteTec.Model;
    
    
    [Desc("会员类别品牌折扣")]
    [Table("VipClsDiscount")]
    [JoinTables(" left join ItemCls b on a.ClsOrBrandId=b.Id\r\n" +
        "                   left join ItemBrand c on a.ClsOrBrandId=c.Id \r\n" +
        "                   left join VipCls d on a.VipClsId = d.Id")]
    public class VipClsDiscount : Entity
    {
        
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        [Desc("会员类别")]
        public string VipClsId
        {
            get;
            set;
        }
        
        [Desc("会员名称")]
        [Derive("d.Name ")]
        public string VipClsName
        {
            get;
            set;
        }
        
        [Desc("类别机构编码")]
        public string ClsOrBrandId
        {
            get;
            set;
        }
        
        /// <summary>
        /// ClsBrandType '2' takes the name from ItemBrand c, and any other value, including NULL,
        /// takes it from ItemCls b. For example, ClsOrBrandId X with type '2' shows brand X's name
        /// even if an item class X also exists.
        /// </summary>
        [Desc("类别机构名称")]
        [Derive("case when a.ClsBrandType=\'2\' then c.Name \r\n" +
            "                    else b.Name end ")]
        public string ClsOrBranName
        {
            get;
            set;
        }
        
        [Desc("折扣")]
        public double Discount
        {
            get;
            set;
        }
        
        [Desc("折扣类型")]
        public string ClsBrandType
        {
            get;
            set;
        }
    }
}
