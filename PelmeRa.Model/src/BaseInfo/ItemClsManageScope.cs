using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 商品类别多门店授权
    /// </summary>   
    [Desc("商品类别")]
    [Table("ItemClsManageScope")]
    public class ItemClsManageScope : Entity
    {
        /// <summary>
        /// 自增列
        /// </summary>
        [PK]
        [Desc("自增列")]
        public int FlowId { get; set; }

        /// <summary>
        /// 分店经营范围Id
        /// </summary>
        [Desc("分店经营范围Id")]
        public string ScopeId { get; set; }

        /// <summary>
        /// 商品类别Id
        /// </summary>
        [Desc("商品类别Id")]
        public string ItemClsId { get; set; }
    }
}
