using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 包装单位表
    /// </summary>
    [DescAttribute("包装单位表")]
    [TableAttribute("Unit")]
    public class Unit : Entity
    {
        /// <summary>
        /// Referenced by item and barcode-unit joins in retail line queries.
        /// </summary>
        [PK]
        [DescAttribute("单位编码")]
        public string Id { get; set; }

        [DescAttribute("单位名称")]
        public string Name { get; set; }

        [DescAttribute("备注")] 
        public string Memo { get; set; }

    }
}
