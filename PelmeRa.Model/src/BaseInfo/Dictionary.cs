/*
 * Maps DictTable rows, where each row is one option (OptionId, OptionName) under a DictType. The
 * type's name comes from the SysDictionary dictionary joined on a.DictType, and rows are returned
 * ordered by FlowId ascending.
 */
namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Desc("系统字典")]
    [Model.Table("DictTable")]
    [Model.JoinTables(" left join Dict:SysDictionary b on b.Id=a.DictType ")]
    [Model.OrderBy(" a.FlowId ")]
    public class Dictionary : Model.Entity
    {
        [Model.PK]
        [Model.Desc("流水号")]
        public double FlowId { get; set; }

        [Model.Desc("类型")]
        public string DictType { get; set; }

        [Model.Desc("类型")]
        [Model.Derive("b.Name")]
        public string DictTypeName { get; set; }

        [Model.Desc("编码")]
        public string OptionId { get; set; }

        [Model.Desc("名称")]
        [Model.Title]
        public string OptionName { get; set; }
    }
}
