/*
 * Maps rows of the BranchGroupSetting table, each tying one branch to a branch group under a flag
 * code. BranchName comes from the Branch table joined as b on BranchId, and FlagName comes from
 * the BranchGroupFlag dictionary joined as c on Flag.
 */
namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Desc("机构组设置表")]
    [Model.Table("BranchGroupSetting")]
    [Model.Join("Branch", "b", "b.Id=a.BranchId")]
    [Model.Join("Dict:BranchGroupFlag", "c", "c.Id=a.Flag")]
    public class BranchGroupSetting : Model.Entity
    {
        [Model.PK]
        [Model.Desc("流水号")]
        public double FlowId { get; set; }


        [Model.Desc("机构组编码")]
        public string BranchGrpId { get; set; }

        [Model.Desc("机构编码")]
        public string BranchId { get; set; }

        [Model.Desc("机构名称")]
        [Model.Derive("b.Name")]
        public string BranchName { get; set; }

        [Model.Desc("标识")]
        public string Flag { get; set; }

        [Model.Desc("属性")]
        [Model.Derive("c.Name")]
        public string FlagName { get; set; }
    }
}
