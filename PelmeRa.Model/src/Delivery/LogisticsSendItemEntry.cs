using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    /// <summary>
    /// 物流发货单子表
    /// </summary>    
    [Desc("物流发货单子表")]
    [Table("LogisticsSendItemEntry")]
    [JoinTables(
		"  \r\n                " +
		"left join Delivery B on B.id = a.DSSheetID " +
		"\r\n                " +
		"left join branch c on c.id=b.BranchId" +
		"\r\n                " +
		"left join branch d on d.id=b.DCBranchId" +
		"\r\n                " +
		"left join Operator f on f.Id = b.OperId " +
		"\r\n                " +
		"left join LogisticsSendItem e on e.Id =a.SheetId "
		)]
    public class LogisticsSendItemEntry : Entity
    {
        #region 业务属性

		/// <summary>
		/// 流水号
		/// </summary>
		[PK]
		[Desc("流水号")]   
		public double FlowId { get; set; }	

		/// <summary>
		/// 单据编号
		/// </summary>
		[Desc("单据编号")]      
		[Derive("a.SheetId")]  
		public string SheetId { get; set; }
		
		/// <summary>
		/// 收货机构
		/// </summary>
		[Desc("收货机构ID")]      
		[Derive("b.BranchId")]  
		public string DSBranchId { get; set; }
		
		
		/// <summary>
		/// 收货机构
		/// </summary>
		[Desc("收货机构")]      
		[Derive("'['+rtrim(b.BranchId)+']'+rtrim(c.Name)")]  
		public string DSBranchName { get; set; }

		/// <summary>
		/// 配送中心
		/// </summary>
		[Desc("配送中心ID")]      
		[Derive("b.DCBranchId")]  
		public string DSDCBranchId { get; set; }
		
		
		/// <summary>
		/// 配送中心
		/// </summary>
		[Desc("出货仓")]      
		[Derive("'['+rtrim(b.DCBranchId)+']'+rtrim(d.Name)")]  
		public string DSDCBranchName { get; set; }

		/// <summary>
		/// 制单人
		/// </summary>
		[Desc("制单人ID")]      
		[Derive("b.OperId")]  
		public string DSOperId { get; set; }
		
		
		/// <summary>
		/// 制单人
		/// </summary>
		[Desc("制单人")]      
		[Derive("'['+rtrim(b.OperId)+']'+rtrim(f.Name)")]  
		public string DSOperName { get; set; }

		/// <summary>
		/// 制单日期
		/// </summary>
		[Desc("制单日期")]      
		[Derive("convert(char(10), b.OperDate, 120)")]  
		public string DSOperDate { get; set; }

		/// <summary>
		/// 加密配送单号
		/// </summary>
		[Desc("加密配送单号")]   
		[Calc] 
		public string EncryptDSSheetId { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		[Desc("配送单备注")]      
		[Derive("b.Memo")]  
		public string DSMemo { get; set; }

		/// <summary>
		/// 单据编号
		/// </summary>
		[Desc("配送单编号")]   
		public string DSSheetId { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		[Desc("备注")]   
		public string Memo { get; set; }

		/// <summary>
		/// 排序
		/// </summary>
		[Desc("排序")]   
		public int Sequence { get; set; }
		
        #endregion
     }
}
