using System;
using System.Collections.Generic;
using System.Linq;
using PelmeRa.Bll;
using System.Data;
using ZalvoRa.Core;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// Builds the messages shown when an uploaded sheet lacks template columns. Only the presence
    /// of headers is checked, not cell contents.
    /// </summary>
    public class ImportValidator
    {
        /// <summary>
        /// 判断是否缺少必填项
        /// </summary>
        /// <param name="needColumnList">必须列</param>
        /// <param name="dtResult">导入文件</param>
        /// <param name="tableName">导入文件名()</param>
        /// <returns></returns>
        public static string ValidateNeedColumnInfo(List<string> needColumnList, DataTable dtResult, string tableName)
        {
            // A null list or null table means there is nothing to check. It returns an empty
            // string, the same result as a complete sheet.
            if (dtResult == null || needColumnList == null)
            {
                return "";
            }
            string result = "";
            for (int i = 0; i < needColumnList.Count; i++)
            {
                string colName = needColumnList[i].ToString();
                if (!dtResult.Columns.Contains(colName))
                {
                    result += colName + ",";
                }
            }
            // Drops the trailing comma. With 供应商编码 and 供应商名称 missing, the list becomes
            // "供应商编码,供应商名称".
            result = result.Trim(',');
            if (result != "")
            {
                return "用户导入的模板中，缺少必填项列：" + result + ",请下载最新模板。";
            }
            return result;
        }
        /// <summary>
        /// 判断是否缺少非必填项
        /// </summary>
        /// <param name="notNeedColumnList">非必须列</param>
        /// <param name="dtResult">导入文件</param>
        /// <param name="tableName">导入文件名</param>
        /// <param name="mess">缺少的列</param>
        /// <returns></returns>
        public static string ValidateNotNeedColumnInfo(List<string> notNeedColumnList, DataTable dtResult, string tableName, out string mess)
        {
            // Returns the bare comma-separated list of missing optional headers, while mess
            // carries the user-facing text. Both are empty when nothing is missing. msg is a
            // local, so each check starts with its own empty list.
            string msg = "";
            mess = "";
            if (dtResult == null || notNeedColumnList == null)
            {
                mess = "";
                return mess;
            }

            for (int i = 0; i < notNeedColumnList.Count; i++)
            {
                string colName = notNeedColumnList[i].ToString();
                if (!dtResult.Columns.Contains(colName))
                {
                    msg += colName + ",";
                }
            }
            msg = msg.Trim(',');
            if (msg != "")
            {
                mess = "模板中缺少非必填项,系统将为您添加默认值！非必填项有："+msg+"\n，请下载最新模板。";
            }
            return msg;
        }
    }
}
