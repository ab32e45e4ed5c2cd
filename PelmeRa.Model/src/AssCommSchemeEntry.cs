/*
 * One detail row of a commission scheme, where StrId points at an item, a brand or an item class
 * depending on CommissionWay; the three left joins on StrId let StrName pick the matching name.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("提成方案子表")]
    [Table("AssCommSchemeEntry")]
	[JoinTables(@" left join Item i on a.StrId = i.Id
                   left join ItemBrand b on a.StrId = b.Id
                   left join ItemCls c on a.StrId = c.Id")]
	
	public class AssCommSchemeEntry : Entity
    {
		[Desc("流水号"),PK]
		public double FlowId { get; set; }
        
		[Desc("方案编号")]
		public string AssCommSchemeId { get; set; }
        
		[Desc("提成方式")]
		public string CommissionWay { get; set; }
        
		[Desc("Id")]
		public string StrId { get; set; }
        
		/// <summary>
		/// Example: CommissionWay '1' with StrId set returns the brand name from alias b; an empty
		/// or null StrId returns '' whatever the CommissionWay.
		/// </summary>
		[Desc("名称"), Derive(@"case when Isnull(a.StrId,'')='' 
                    then ''
			        else 
                        case a.CommissionWay when '0' then i.Name
							when '1' then b.Name
							when '2' then c.Name
                            else ''
						end
				    end")]
		public string StrName { get; set; }
        
		[Desc("按指定商品提成提成方式")]
		public string CommissionFlag { get; set; }

		/// <summary>
		/// CommissionFlag '0' reads as commission by amount and '1' as commission by ratio; any
		/// other value, null included, gives ''.
		/// </summary>
		[Desc("提成方式名称"), Derive(@"case a.CommissionFlag when '0' then '按金额提成'
					when '1' then '按比例提成'
                    else ''
				end")]
		public string CommissionFlagName { get; set; }
        
		[Desc("按销售额提成销售金额")]
		public double ShresholdAmt { get; set; }
        
		[Desc("按商品提成提成金额")]
		public double CommissionAmt { get; set; }
        
		[Desc("提成比例")]
		public double CommissionRate { get; set; }
    }
}
