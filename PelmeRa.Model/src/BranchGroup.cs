using System.Collections.Generic;
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构组
    /// </summary>
    [Desc("机构组表")]
    [Table("BranchGroup")]
    public class BranchGroup : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("机构组编码")]
        public string Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [Desc("机构组名称")]
        public string Name { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        [OneToMany("BranchGrpId")]
        public List<BranchGroupSetting> Details { get { return GetChildren<BranchGroupSetting>("Details"); } }
    }
}
