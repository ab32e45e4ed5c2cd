using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 存款项目
    /// </summary>
    [Desc("存款项目表")]
    [Table("DepositItem")]
    public class DepositItem : Entity
    {
        /// <summary>
        /// 项目编码
        /// </summary>
        [PK]
        [Desc("项目编码")]
        public string Id { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        [Desc("项目名称")]
        public string Name { get; set; }
    }
}
