/*
 * Describes a file played on a second screen; its branch assignments live in DoubleScreenBranch
 * rows whose SheetId equals this Id. BranchId, FileData, BranchList and SaveFileName carry the
 * Calc attribute instead of a description.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
    /// 双屏播放文件
    /// </summary>
    [Table("DoubleScreenFile")]
    [Desc("双屏播放文件")]
    public class DoubleScreenFile : Entity
    {
		[PK,Desc("流水号")]
	 	public double Id { get; set; }
	 	
		[Calc]    
		public string BranchId{ get; set; }
		
		/// <summary>
		/// FOR XML PATH joins every assigned branch name, each prefixed with '、', and STUFF removes
		/// the first character; branches A and B give '、A、B', then 'A、B'.
		/// </summary>
		[Desc("供应商编码"), Derive(@"(select STUFF((SELECT '、' + Name FROM dbo.Branch b inner join DoubleScreenBranch c on b.Id = c.BranchId where c.SheetId=a.Id FOR XML PATH('')),1,1,''))")]  
		public string BranchName{ get; set; }
		
		
		[Desc("播放文件名")]  
		public string FileName{ get; set; }
		
		[Desc("播放文件对应的类型")]  
		public string FileType{ get; set; }
	 	
		[Desc("OperId")]  
		public string OperId{ get; set; }
		
	 	[Desc("OperDate")]  
		public DateTime OperDate{ get; set; }
		
		
		[Calc]  
		public byte[] FileData{ get; set; }
		
		[Calc]  
		public List<string> BranchList{ get; set; }
		
		[Calc]  
		public string SaveFileName{ get; set; }
    }
}
