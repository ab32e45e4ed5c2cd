using System;
using System.Runtime.Serialization;
namespace ElleRio.Sheet
{
	/// <summary>
	/// CCrmBrsubbranchrelationEntry:实体类(属性说明自动提取数据库字段的描述信息)
	/// </summary>
    [DataContract]
	public class BranchManageScopeEntryEntity
	{

		/// <summary>
		/// 流水ID
		/// </summary>
        [DataMember]
		public string FlowId { get; set; }

		/// <summary>
		/// 父ID
		/// </summary>
        [DataMember]
		public string ScopeId { get; set; }

		/// <summary>
		/// 关键字
		/// </summary>
        [DataMember]
		public string ItemId { get; set; }

        /// <summary>
        /// Func is carried as a string, like the header's Func.
        /// </summary>
        [DataMember]
		public string Func { get; set; }

        /// <summary>
        /// TracingFlowId is an int and arrives as zero when not sent.
        /// </summary>
        [DataMember]
		public int TracingFlowId { get; set; }
	}
}
