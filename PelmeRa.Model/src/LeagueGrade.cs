using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 加盟等级信息
    /// </summary>
    [Desc("加盟级别")]
    [Table("LeagueGrade")]
    public class LeagueGrade : Entity
    {
        /// <summary>
        /// 等级编码
        /// </summary>
        [PK]
        [Desc("等级编码")]
        public string Id { get; set; }

        /// <summary>
        /// 等级名称
        /// </summary>
        [Desc("等级名称")]
        public string Name { get; set; }

        /// <summary>
        /// 价格浮动比例
        /// </summary>
        [Desc("价格浮动比例")]
        [Precision(4)]
        public double Discount { get; set; }
    }
}
