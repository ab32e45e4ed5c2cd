/*
 * Reads and writes the finance interface settings. They are kept as system values through
 * MiscBiz.Proxy, not in an entity table.
 */
namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 财务软件接口设置 业务逻辑(设置存在系统参数中)
    /// </summary>
    public partial class SubjectBiz : DataBiz<SubjectBiz>
    {
        /// <summary>
        /// 当前的财务软件接口类型(系统参数 Finance_Interface_Type)
        /// </summary>
        public virtual string GetInterfaceType()
        {
            return MiscBiz.Proxy.GetSystemValue("Finance_Interface_Type", "");
        }

        /// <summary>
        /// 保存财务软件接口类型与是否增量导出(Finance_Interface_IsAdd "1"/"0")
        /// </summary>
        public virtual bool IsProcessInterfaceType(string interfaceType, bool isAdd)
        {
            // The flag is stored as the text "1" or "0", and the method returns true after both
            // writes.
            MiscBiz.Proxy.SetSystemValue("Finance_Interface_Type", interfaceType);
            MiscBiz.Proxy.SetSystemValue("Finance_Interface_IsAdd", isAdd ? "1" : "0");
            return true;
        }
    }
}
