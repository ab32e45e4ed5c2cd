/*
 * Page controller actions for related sheets. GenPertinentSheet passes the sheet id to the
 * business proxy and wraps the returned data and status in an ObjResult. GetShowSheetPageScript
 * derives a two-character sheet type from the id and hands both to GetShowSheetPageScriptByType.
 * GetSheetTypeCanInsert decides from a type code alone by rewriting it through a chain of string
 * replacements.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Models;
using PelmeRa.Bll;
using PelmeRa.Model;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// 相关单据
    /// </summary>
    public class PertinentSheetController : BasePageController
    {
        #region 生成相关订单

        /// <summary>
        /// 生成相关订单
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public ObjResult GenPertinentSheet(string sheetId)
        {
            int status;
            // The status comes back through the out parameter and is passed to the caller
            // unchanged, next to the data.
            var d = SysSheetTemplateBiz.Proxy.ListBranchByProc(sheetId, out status);
            return new ObjResult() { Data = d, Status = status };
        }
        #endregion
        /// <summary>
        /// 根据单据类型获取对应的 移动端单据报表显示脚本
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public string GetShowSheetPageScript(string sheetId) {
            // Ids of two characters or fewer are used whole as the type, so "SO1234" gives "SO"
            // and "SO" gives "SO"; a null id throws here.
            string sheetType = sheetId.Length > 2 ? sheetId.Substring(0, 2) : sheetId;
            return GetShowSheetPageScriptByType(sheetType, sheetId);
        }
        public string GetShowSheetPageScriptByType(string sheetType, string sheetId)
        {
            return "".Replace("showPicker(", "showNewPicker(");
        }


        public bool IsReusable
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// 判断当前单据类型是否可以依据主单生成 相关下游单据（排除基础单据类型） 。 
        /// 如 销售单的相关 单据有 发货 采购预估  ， 而供应商对帐单的 相关单据仅有 一种 采购入库, 商品调价 则无相关单据 
        /// 
        /// </summary>
        /// <returns></returns>
        public virtual bool GetSheetTypeCanInsert(string SheetType)
        {
            // Each listed two-letter code becomes four digits, so a lone code such as "PO" becomes
            // "0204" and returns false. An unlisted code like "XX" keeps length 2 and returns
            // true. A four-character input with no match also returns false. The replacements run
            // over the whole string, so "POSO" becomes "02040505" and returns true.
            if (SheetType.Replace("PO","0204").Replace("PI", "0205").Replace("PY", "0207").Replace("RO", "0208").Replace("PZ", "0214").Replace("PP","0308").Replace("PX","0311").Replace("RT","0401").Replace("SO","0505").Replace("SI","0506")
                .Replace("SR","0507").Replace("RI","0508")
                .Replace("PN","0625")
                .Replace("PR","0626")
                .Replace("YH","0701")
                .Replace("DS","0702")
                .Replace("DI","0703")
                .Replace("DQ", "0704")
                .Replace("DR", "0705")
                .Replace("DP", "0706")
                .Replace("TA", "0707")
                .Replace("TB", "0708")
                .Replace("DA", "0710")
                .Replace("TR", "0712")
                .Replace("DB", "0714")
                .Replace("DF", "0720")
                .Replace("SD", "0905")
                
                .Length==4)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 相关单据html类
        /// </summary>
        public class PertinentSheetTableHTML 
        {
            public string Status { get; set; }

            public string TableHTML { get; set; }
        }
    }
}
