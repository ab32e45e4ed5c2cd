/*
 * Maps a PaidVipRebateSet row, which gives a rate to one member category for either an item
 * category or a brand. When the joined VipCls has RebateScopeType '0', ClsOrBrandId is read as an
 * ItemCls id; otherwise it is read as an ItemBrand id.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 会员类别 按类别、品牌返利
    /// </summary>
    [Desc("会员类别按类别/品牌返利")]
    [Table("PaidVipRebateSet")]
    [JoinTables(@" left join ItemCls b on a.ClsOrBrandId=b.Id
                   left join ItemBrand c on a.ClsOrBrandId=c.Id
                   left join VipCls d on a.VipClsId=d.Id")]
    public class PaidVipRebateSet : Entity
    {

        /// <summary>
        /// Primary key held as a double rather than a string code.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }



        /// <summary>
        /// 会员类别编码
        /// </summary>
        [Desc("会员类别")]
        public string VipClsId { get; set; }

        /// <summary>
        /// 类别编码
        /// </summary>
        [Desc("类别机构编码")]
        public string ClsOrBrandId { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("类别机构名称")]
        [Derive(@"case when d.RebateScopeType='0' then b.Name 
                    else c.Name end ")]
        public string ClsOrBranName { get; set; }


        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        public double Rate { get; set; }
    }
}
