/*
 * Data contract for a stocktaking header: id, type, branch, creating operator and date, approval
 * operator, date and flag, stage, memo, voucher id and IsPosCreate. Every member is a string,
 * dates and flags included. Unlike BulkItemStocktakingEntity, it has no detail list.
 */
using System;
using System.Runtime.Serialization;
namespace ElleRio.Sheet
{
	/// <summary>
	/// CStTklst:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
    [DataContract]
	public class BriefStockTaking
	{

        [DataMember]
		public string Id { get; set; }

        [DataMember]
		public string Type { get; set; }

        [DataMember]
		public string BranchId { get; set; }

        [DataMember]
		public string OperId { get; set; }

        [DataMember]
		public string OperDate { get; set; }

        [DataMember]
		public string OperBranchId { get; set; }

        [DataMember]
		public string ApproveDate { get; set; }

        [DataMember]
		public string ApproveOper { get; set; }

        [DataMember]
		public string ApproveFlag { get; set; }

        [DataMember]
		public string StageId { get; set; }

        [DataMember]
		public string Memo { get; set; }

        [DataMember]
		public string VoucherId { get; set; }

        [DataMember]
		public string IsPosCreate { get; set; }
	}
}
