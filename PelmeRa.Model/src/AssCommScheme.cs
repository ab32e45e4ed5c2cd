/*
 * Maps a commission scheme header from table AssCommScheme and exposes its entry lines, role
 * grants and branch grants as child lists. Display text is filled in by SQL in Derive attributes.
 * A CASE turns the CommissionType code into a label, and the branch and role name lists come from
 * two table-valued functions joined on the scheme Id. Child lists are fetched through the base
 * Entity's GetChildren, using each list's property name.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("提成方案")]
    [Table("AssCommScheme")]
	[JoinTables(@" left join dbo.Bi_Fn_Get_SheetBranchGroupBySheetType('RB') b on b.SheetId = a.Id
                   left join dbo.Bi_Fn_Get_SheetRoleGroupBySheetType('RB') c on c.SheetId=a.Id ")]
	public class AssCommScheme : Entity
    {
		[Desc("方案编码"),PK]
		public string Id { get; set; }
        
		[Desc("方案名称")]
		public string Name { get; set; }
        
		[Desc("提成类型")]
		public string CommissionType { get; set; }
		
		/// <summary>
		/// Example: CommissionType '3' yields '会员消费提成-按商品'; any code outside '1' to '8', including
		/// null, falls through to '未定义'.
		/// </summary>
		[Desc("提成类型"), Derive(@"case CommissionType when '1' then '零售提成-按商品'
                                      when '2' then '零售提成-按销售额'  
                                      when '3' then '会员消费提成-按商品'
                                      when '4' then '会员消费提成-按消费额'  
                                      when '5' then '店长提成-按全店消费额' 
                                      when '6' then '批发提成-按销售额'
                                      when '7' then '店长提成-按全店销售额' 
                                      when '8' then '批发提成-按商品'  
                                      else '未定义'
                    end  

            ")]
        public string CommissionTypeStr { get; set; }
        
		[Desc("创建日期")]
		public DateTime OperDate { get; set; }
        
		[Desc("修改日期")]
		public DateTime ModifyDate { get; set; }

		[Desc("机构范围"), Derive("b.BranchNames")]
        public string BranchNames { get; set; }

		[Desc("角色"), Derive("c.RoleNames")]
		public string RoleNames { get; set; }

		[Desc("提成规则")]
		public string CalculateType { get; set; }



		/// <summary>
		/// Details link through AssCommSchemeEntry.AssCommSchemeId, while RoleList and BranchList
		/// link through SheetId on the shared grant tables.
		/// </summary>
		[OneToMany("AssCommSchemeId")]
        public List<AssCommSchemeEntry> Details { get { return GetChildren<AssCommSchemeEntry>("Details"); } }
		[OneToMany("SheetId")]
        public List<AssCommSchemeRole> RoleList { get { return GetChildren<AssCommSchemeRole>("RoleList"); } }
		[OneToMany("SheetId")]
        public List<AssCommSchemeBranch> BranchList { get { return GetChildren<AssCommSchemeBranch>("BranchList"); } }
    }
}
