/*
 * Wraps the allied-shop sheet-status DAO query as a read-only DataTable, passing the shop,
 * operator and optional property flag and parent id straight through.
 */
using System.Data;

using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Bll;

namespace PelmeRa.Bll
{
    public class AlliedShopSheetStatusBiz : EntityBiz<AlliedShopSheetStatusBiz, AlliedShopSheetStatus>
    {
        public virtual DataTable ListByAlliedShopId(string alliedShopId, string operId,string PropertyFlag="",string ParentId="")
        {
            return DbUtil.ConvertTable(Get<AlliedShopSheetStatusDao>().ListByAlliedShopId(alliedShopId, operId,PropertyFlag,ParentId));
        }
    }
}
