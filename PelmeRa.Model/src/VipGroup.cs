/*
 * Describes one member group. Its member count comes from a grouped subquery over VipGroupRelation
 * that counts only members whose Vip.Status is '2'.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 会员群体 
    /// </summary>
    [Table("VipGroup"), Desc("会员群体")]
    [JoinTables(@" left join (select t.VipGroupId,COUNT(t.VipId) as VipNum from VipGroupRelation t
                              left join Vip v on t.VipId=v.Id where v.Status='2'
                              group by t.VipGroupId) d on a.Id=d.VipGroupId")]
    public class VipGroup : Entity
    {
        #region property

        [PK]
        [Desc("群体编码")]
        public string Id { get; set; }

        [Desc("群体名称")]
        public string Name { get; set; }

        [Desc("群体描述")]
        public string Remark { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("系统推荐群体")]
        [CharBool]
        public bool RecommendFlag { get; set; }

        /// <summary>
        /// RecommendFlag '1' shows as system default (系统默认); any other value shows as custom (自定义).
        /// </summary>
        [Desc("群体性质")]
        [Derive("case when RecommendFlag='1'  then '系统默认' else '自定义'  end")]
        public string RecommendProperty { get; set; }

        /// <summary>
        /// The WHERE on v.Status also drops relations whose Vip row is missing, and ISNULL turns
        /// groups with no such row into 0. For example, three relations with two members at Status
        /// '2' give 2.
        /// </summary>
        [Desc("群组人数")]
        [Derive("ISNULL(d.VipNum,0)")]
        public string GroupVipNum { get; set; }

        [Desc("日期")]
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// Comes from a constant SQL literal rather than a column.
        /// </summary>
        [Desc("群体设置条件")]
        [Derive(" '' ")]
        public string ConditionData { get; set; }
        #endregion
    }
}
