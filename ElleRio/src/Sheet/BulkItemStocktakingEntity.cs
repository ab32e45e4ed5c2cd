/*
 * Data contract for a bulk item stocktaking sheet: header fields plus a Details list of
 * BulkItemStocktakingEntryEntity rows. OperDate and ApproveDate are non-nullable DateTime values,
 * so a sheet serialized without ApproveDate reads back as DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace ElleRio.Sheet
{
	/// <summary>
	/// CStSilst:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
    [DataContract]
	public class BulkItemStocktakingEntity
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
		public DateTime OperDate { get; set; }

        [DataMember]
		public string OperBranchId { get; set; }

        [DataMember]
		public string ApproveOper { get; set; }

        [DataMember]
        public string ApproveOperName { get; set; }

        [DataMember]
		public DateTime ApproveDate { get; set; }

        [DataMember]
		public string ApproveFlag { get; set; }

        [DataMember]
		public string Memo { get; set; }

        [DataMember]
		public string StageId { get; set; }

        /// <summary>
        /// An int, so it starts at 0 when not supplied.
        /// </summary>
        [DataMember]
      public int PrintCount { get; set; }

      /// <summary>
      /// Null until assigned. Check it before iterating.
      /// </summary>
      [DataMember]
      public List<BulkItemStocktakingEntryEntity> Details { get; set; }
	}
}
