/*
 * Reads rows of DictTable as plain Id and Name pairs: the Derive attributes take Id from the
 * OptionId column and Name from OptionName, with Id as the key.
 */
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    [Table("DictTable")]
    public class DictVipFlowType : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("编码")]
        [Derive("a.OptionId")]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Desc("名称")]
        [Derive("a.OptionName")]
        public string Name { get; set; }
    }
}
