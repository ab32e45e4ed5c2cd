/*
 * Data contract for a branch management scope header. It carries the id and name, the operator,
 * date and branch, a memo and a Func text field, all as strings.
 */
using System;
using System.Runtime.Serialization;
namespace ElleRio.Sheet
{
	/// <summary>
	/// CCrmBranchrelation:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
    [DataContract]
	public class BranchManageScopeEntity
	{

        [DataMember]
		public string Id { get; set; }

        [DataMember]
		public string Name { get; set; }

        [DataMember]
		public string OperId { get; set; }

        [DataMember]
		public string OperDate { get; set; }

        [DataMember]
		public string OperBranchId { get; set; }

        [DataMember]
		public string Memo { get; set; }

        [DataMember]
		public string Func { get; set; }
	}
}
