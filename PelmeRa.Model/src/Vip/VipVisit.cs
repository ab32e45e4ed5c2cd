/*
 * Models member follow-up visits. VipVisit is one visit with its theme, member, operator, branch
 * and status, and VipVisitEntry holds one key-point result. VipVisitKeyPoint configures the points
 * under a theme, and VipVisitTheme groups them. Display names come from joined tables or from SQL
 * case expressions in Derive attributes. A theme reaches its key points through the OneToMany link
 * on VisitThemeId.
 */
using System;
using System.Collections.Generic;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    [Desc("回访表")]
    [Table("VipVisit")]
    [JoinTables(@" left join Vip b on b.Id = a.VipId
                   left join VipVisitTheme c on c.Id = a.VisitThemeId
                   left join Branch d on d.Id = a.OperBranchId
                   left join Operator e on e.Id = a.OperId
                   ")]
    public class VipVisit : Entity
    {
        [PK, Desc("流水号")]
        public int FlowId { get; set; }

        [Desc("回访主题编码")]
        public string VisitThemeId { get; set; }
        [Desc("回访主题")]
        [Derive("c.Name")]
        public string VisitThemeName { get; set; }

        [Desc("会员卡号")]
        public string VipId { get; set; }
        [Desc("会员姓名")]
        [Derive("b.Name")]
        public string VipName { get; set; }
        [Desc("手机号")]
        [Derive("b.Mobile")]
        public string Mobile { get; set; }

        [Desc("回访状态")]
        public string VisitStatus { get; set; }  // 0-未回访 1-回访成功 2-回访失败
        /// <summary>
        /// isnull treats a null status as '0', so it shows the not-visited label. Any code other
        /// than 0, 1 or 2 matches no branch of the case and yields NULL.
        /// </summary>
        [Derive(@"(case isnull(a.VisitStatus,'0') 
                  when '0' then '未回访'
                  when '1' then '回访成功'
                  when '2' then '回访失败' end)")]
        [Desc("回访状态")]
        public string VisitStatusName { get; set; }

        [Desc("操作人")]
        public string OperId { get; set; }
        [Desc("操作人")]
        [Derive("e.Name")]
        public string OperName { get; set; }

        [Desc("回访日期")]
        public DateTime OperDate { get; set; }
        [Desc("回访门店")]
        public string OperBranchId { get; set; }
        [Desc("回访门店")]
        [Derive("d.Name")]
        public string OperBranchName { get; set; }

        [Desc("备注")]
        public string Memo { set; get; }

        [Desc("特色属性")]
        [Calc]
        public List<CustomProperty> PropertyListInfo { get; set; }
        /// <summary>
        /// Selected as a constant SQL literal, not a stored column, so the query itself supplies no
        /// key-point text.
        /// </summary>
        [Desc("回访要点")]
        [Derive(@" '' ")]
        public string VipVisitKeyPointListInfo { get; set; }


    }

    [Desc("回访明细表")]
    [Table("VipVisitEntry")]
    public class VipVisitEntry : Entity
    {
        [PK, Desc("流水号")]
        public int FlowId { get; set; }
        [Desc("回访要点编码")]
        public string KeyPointId { get; set; }
        [Desc("回访要点结果")]
        public string KeyPointResult { get; set; }
        /// <summary>
        /// isnull treats a null result as '2', which shows the middle label. Codes 1 to 4 run from
        /// poor to very satisfied, and any other code yields NULL.
        /// </summary>
        [Derive(@"(case isnull(a.KeyPointResult,'2') 
                  when '1' then '差'
                  when '2' then '一般'
                  when '3' then '满意'
                  when '4' then '很满意' end)")]
        [Desc("回访要点结果")]
        public string KeyPointResultName { get; set; }
    }

    /// <summary>
    /// 会员回访设置（回访要点配置）
    /// </summary>
    [Desc("回访要点")]
    [Table("VipVisitKeyPoint")]
    public class VipVisitKeyPoint : Entity
    {
        [PK, Desc("回访要点编码")]
        public string Id { get; set; }
        [Desc("回访要点名称")]
        public string Name { get; set; }
        [Desc("回访主题编码")]
        public string VisitThemeId { get; set; }
        /// <summary>
        /// Selected as a constant SQL literal, so loaded rows carry no stored value here.
        /// </summary>
        [Desc("值")]
        [Derive(" '' ")]
        public string Value { get; set; }

    }
    [Desc("回访主题")]
    [Table("VipVisitTheme")]
    [JoinTables(@" left join Dict:VisitType v on v.Id=a.VisitType
                   ")]
    public class VipVisitTheme : Entity
    {
        [PK, Desc("回访主题编码")]
        public string Id { get; set; }
        [Desc("回访主题")]
        public string Name { get; set; }
        [Desc("回访类型")]
        public string VisitType { get; set; }
        [Desc("回访类型")]
        [Derive("v.Name")]
        public string VisitTypeName { get; set; }
        /// <summary>
        /// Also a constant literal rather than a stored column.
        /// </summary>
        [Desc("旧回访类型")]
        [Derive(@" '' ")]
        public string VisitTypeOld { get; set; }
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Has no setter; the getter calls GetChildren with the property name. OneToMany ties the
        /// children through their VisitThemeId, which matches this theme's Id.
        /// </summary>
        [OneToMany("VisitThemeId")]
        public List<VipVisitKeyPoint> VipVisitKeyPoints { get { return GetChildren<VipVisitKeyPoint>("VipVisitKeyPoints"); } }
    }
}
