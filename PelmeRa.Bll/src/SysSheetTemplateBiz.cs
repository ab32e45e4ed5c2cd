/*
 * Sheet template queries: template lists, module menus and type ids come from SysSheetTemplateDao,
 * related sheets from a stored procedure, and GetRedState turns a sheet's RedState code into a
 * display label.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public class SysSheetTemplateBiz : EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>
    {
        /// <summary>
        ///  获取数据集
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetSysSheetTemplate(int searchType, string sqlWhere)
        {
            // searchType and sqlWhere are passed to the DAO unchanged; the reader it returns is
            // converted to a DataTable.
            return DbUtil.ConvertTableFromReader(base.Get<SysSheetTemplateDao>().GetSysSheetTemplate(searchType, sqlWhere));
        }
        /// <summary>
        ///  获取数据集
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetSysSheetTemplatePrint()
        {
            return DbUtil.ConvertTableFromReader(base.Get<SysSheetTemplateDao>().GetSysSheetTemplatePrint());
        }

        /// <summary>
        /// 过程
        /// </summary>
        /// <param name="SheetId">单据Id</param>
        /// <param name="ResultStatus">返回标记</param>
        /// <returns></returns>
        public virtual DataTable ListBranchByProc(string SheetId, out int ResultStatus)
        {
            // Runs Sys_Fn_Get_PertinentSheet and returns only the last table of its result set;
            // Status is read from the key after the call and handed back as ResultStatus.
            Sys_Fn_Get_PertinentSheet Key = new Sys_Fn_Get_PertinentSheet();
            Key.SheetId = SheetId;
            DataSet ds = Session.GetProcDataSet(Key);
            DataTable dt = ds.Tables[ds.Tables.Count - 1];
            ResultStatus = Key.Status;
            return dt;
        }

        /// <summary>
        /// 验证下单据是否有单据
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <returns></returns>
        public virtual bool IsSheetPage(string sheetType)
        {
            return base.Get<SysSheetTemplateDao>().IsSheetPage(sheetType);
        }

        /// <summary>
        /// 设置树
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public virtual DataTable ListForTree(string where = "")
        {
            // The default empty where is passed to the DAO like any other value.
            return DbUtil.ConvertTable(base.Get<SysSheetTemplateDao>().ListForTree(where));
        }

        /// <summary>
        /// 在单据上方的菜单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual DataTable ListModule(string Id)
        {
            return DbUtil.ConvertTable(base.Get<SysSheetTemplateDao>().ListModule(Id));
        }
        /// <summary>
        ///  单据详细表中根据Id获取TypeId
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual string ListTypeId(string Id)
        {
            return base.Get<SysSheetTemplateDao>().ListTypeId(Id);
        }
        /// <summary>
        /// 返回信息标记
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public virtual string GetRedState(string tableName, string sheetId)
        {
            // Only the first row's RedState is read: "1" maps to 已红冲 and "2" to 红冲单, while "0",
            // any other value or no rows leave the empty string.
            string strFlag = string.Empty;
            DataTable dt = DbUtil.ConvertTableFromReader(base.Get<SysSheetTemplateDao>().GetRedState(tableName, sheetId));
            if (dt.Rows.Count > 0)
            {
                switch (dt.Rows[0]["RedState"].ToString())
                {
                    case "0":
                        strFlag = "";
                        break;
                    case "1":
                        strFlag = "已红冲";
                        break;
                    case "2":
                        strFlag = "红冲单";
                        break;
                }
            }
            return strFlag;
        }
        /// <summary>
        /// 关联单据
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetSysPertinentSheetList()
        {
            return DbUtil.ConvertTable(base.Get<SysSheetTemplateDao>().GetSysPertinentSheetList());
        }
    }
}
