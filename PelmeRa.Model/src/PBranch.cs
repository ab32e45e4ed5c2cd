/*
 * Branch entity: Id is the primary key, and Name, Property and BranchRegion are string columns,
 * each labelled through Desc.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构实体类
    /// </summary>
    [Desc("机构")]
    public class PBranch : Entity
    {
        [PK]
        [Desc("机构编码")]
        public string Id { get; set; }

        [Desc("机构名称")]
        public string Name { get; set; }

        [Desc("机构属性")]
        public string Property { get; set; }

        [Desc("机构区域")]
        public string BranchRegion { get; set; }
    }
}
