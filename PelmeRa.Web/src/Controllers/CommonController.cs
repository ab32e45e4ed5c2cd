/*
 * Serves two Web API actions: a POST that returns dictionary rows for the type named in the posted
 * body, and a GET that checks a password against operator "9001".
 */
using System.Net.Http;
using System.Web.Http; 
using System.Data;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll;
using PelmeRa.Model.BaseInfo; 
using Quanerel.Core;
using EntityParams = ZalvoRa.Core.EntityParams;
using PelmeRa.Model;
using PelmeRa.Bll.SysManagement;
namespace PelmeRa.Web.Controllers
{
    public class CommonController : ApiController
    {
 
       /// <summary>
        /// 通过参数获取字典数据（Post）
        /// </summary>
        [AcceptVerbs("Post")]
        public DataTable GetListData(dynamic obj)
        {
            EntityParams ep = new EntityParams();
            // The posted body must carry a DictType member, and its Value selects the dictionary.
            return DictionaryBiz.Proxy.GetDictionary(obj.DictType.Value);

        }
        /// <summary>
        /// 验证9001密码
        /// </summary>
       [HttpGet]
        public bool Check9001Password(string password)
        {
            string psStr = EntityBiz<OperatorBiz, Operator>.Proxy.SearchByKey("9001").Password;
            // Both sides are encrypted text, so the input is encrypted before the equality check.
            return  (psStr == StreamUtil.Encrypt(password, "CHANGEME"));
        }

       

    }
}
