///<summary>
///财务软件接口选择
///</summary>
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.DictTable;
using System.Data;
using PelmeRa.Model.Account;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// Page for choosing the finance software interface type. Load returns the dictionary options
    /// and the current setting, and Save stores a new choice through SubjectBiz.
    /// </summary>
    public class FinanceSoftVersionSetController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0980";
        }

        /// <summary>
        /// 加载财务软件方式列表和当前设置的财务软件方式
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object Load()
        {
            // The "1=1" condition asks for every entry of this dictionary.
            DataTable dict = DictTableBiz.Proxy.GetDict("InterfaceType", "1=1");//财务软件方式的数据字典项

            DataTable dictTable = dict.Clone();
            var orderDt = dict.Rows.Cast<DataRow>().OrderBy(o => o["Name"]);//按照Name升序排序

            // CopyToDataTable throws when the sequence has no rows. So an empty dictionary makes
            // Load fail instead of returning an empty table.
            dictTable = orderDt.CopyToDataTable<DataRow>();

            var currentInterface = SubjectBiz.Proxy.GetInterfaceType();//配置表中配置的财务软件接口类型
            // The client reads these two property names, dictTable and currentInterface, from the
            // returned object.
            return new { dictTable, currentInterface };
        }

        /// <summary>
        /// 保存财务软件选择方式
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult Save(dynamic param)
        {
            // Status stays 0 unless the business call reports success.
            ObjResult result = new ObjResult { Status = 0 };

            string interfaceType = param.interfaceType;//拿到val

            if (string.IsNullOrEmpty(interfaceType))
            {
                result.Msg = "请您选择财务软件接口类型。";
                return result;
            }

            //是否是增量导出
            bool isAdd = param.IsAdd;

            // The business call does the saving, using both the type and the incremental flag. Its
            // boolean result alone decides the message and status.
            if (SubjectBiz.Proxy.IsProcessInterfaceType(interfaceType, isAdd))
            {//处理save业务
                result.Msg = "保存成功。";
                result.Status = 1;
            }
            else
            {
                result.Msg = "保存失败。";
            }

            return result;
        }
    }
}
