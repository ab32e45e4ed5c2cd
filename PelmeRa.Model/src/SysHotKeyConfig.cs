/*
 * One POS hotkey binding keyed on FuncId, which pairs a function's name and description with the
 * code and name of its key.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
	/// POS快捷键配置
    /// </summary>
    [Table("SysHotKeyConfig")]
    [Desc("POS快捷键配置")]
	public class SysHotKeyConfig : Entity 
    {
        [PK,Desc("功能编码")]
        public int FuncId { get; set; }
        
		[Desc("功能名称")]
		public string FuncName { get; set; }
        
		[Desc("按键编码")]
		public int KeyCode { get; set; }
        
		[Desc("按键名称")]
		public string KeyName { get; set; }
        
		[Desc("功能描述")]
		public string FuncDesc { get; set; }
    }
}
