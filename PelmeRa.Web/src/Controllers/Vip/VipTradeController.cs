/*
 * Page controller for VipTrade records that plugs entity checks into the ListPageController base.
 * OnValidate rejects a new record whose Id is already taken and any record whose Name clashes.
 * OnDeleteValidate turns the message from ValiteDelete into a pass or a fail. Both return an
 * ObjResult whose Status is 1 on success, or 0 with Msg set on failure.
 */
using System;
using System.Web.Http;
using System.Web.Mvc;

    using PelmeRa.Web.Models;
    using ZalvoRa.Core;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Model;
    using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipTradeController : ListPageController<VipTrade>
    {
        #region OnLoad
        
        protected override string GetFuncId()
        {
            return "0604";
        }
        #endregion

        #region OnValidate/OnDeleteValidate

        protected override ObjResult OnValidate(VipTrade entity)
        {
            ObjResult result = new ObjResult();
            // Status starts at 0, so each early return reports failure and only the final step
            // sets 1.
            result.Status = 0;

            // Only new records are checked for a taken Id; edits go straight to the name check.
            if (entity.IsNewEntity)
            {
                // 会员特性编码已经存在
                if (VipTradeBiz.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "会员特性编码已存在，请更换！";
                    return result;
                }
            }

            // 特性名称已经存在
            if (VipTradeBiz.Proxy.IsExistName(entity.Id, entity.Name))
            {
                result.Msg = "特性名称已经存在！";
                return result;
            }
           
            result.Status = 1;
            return result;
        }
		protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult();
            // An empty or null message means the delete may proceed; any text is returned as the
            // failure reason.
            result.Msg = VipTradeBiz.Proxy.ValiteDelete(id);
            if (!String.IsNullOrEmpty(result.Msg))
            {
                result.Status = 0;
                return result;
            }
            result.Status = 1;
            return result;
        }
        #endregion
    }
}
