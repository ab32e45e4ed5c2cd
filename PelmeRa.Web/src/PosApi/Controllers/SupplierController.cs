/*
 * Offers one POST action that looks up suppliers by id and name through BaseInfoServ and returns
 * the matching rows as a DataTable.
 */
using System.Data;
using System.Web.Http;
using ElleRio.Api;
using MireLio.BLL.Shop;


namespace PelmeRa.Web.PosApi.Controllers
{
    public class SupplierController : BaseApiController
    {
        /// <summary>
        /// WCF获取供应商
        /// </summary>
        [HttpPost]
        public DataTable GetSupplier(GetSupplierResponse request)
        {
            return BaseInfoServ.GetSupplier(request.selectSupplierId, request.selectSupplierName);
        }
    }
}
