using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户特性
    /// </summary>
    [Desc("客户特性"), Table("CustomerTrade")]
    public class CustomerTrade: Entity
    {
        /// <summary>
        ///特性编码
        /// </summary>
        [PK, Desc("特性编码")]
        public string Id{get; set;}

        /// <summary>
        ///特性名称
        /// </summary>
        [Desc("特性名称")]
        public string Name{get; set;}

    }
}
