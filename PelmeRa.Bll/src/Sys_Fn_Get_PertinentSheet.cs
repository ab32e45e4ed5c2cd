using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// Status starts at 0, which the summary lists as a code of its own, so an unwritten status
    /// looks like code 0.
    /// </summary>
    [Proc("Sys_Fn_Get_PertinentSheet")]
    public class Sys_Fn_Get_PertinentSheet : StoredProc
    {
        /// <summary>
        /// //条码编号
        /// </summary>
        public string SheetId;
        /// <summary>
        /// 用来记录该条码是否在系统中出现过
        ///0 并且系统中已经存在
        ///1 已生效 指定条码
        ///2 热敏价签LCD价签 条码出现不一致
        ///3 条码必须导入
        /// </summary>
        public int Status;
    }
}
