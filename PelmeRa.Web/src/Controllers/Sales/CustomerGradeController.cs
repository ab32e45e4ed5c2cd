/*
 * Drives the customer grade list page through ListPageController hooks. It supplies the price-type
 * choices, sets defaults on new grades, normalizes values on load and save, and validates saves
 * and deletes. A price type of "-1" stands for the added "同批发设置" option. It is stored as an empty
 * string, so OnLoadEntity maps empty to "-1" and OnSaveEntity maps "-1" back to empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// 客户等级定义控制器。
    /// </summary>
    public class CustomerGradeController : ListPageController<CustomerGrade>
    {
        protected override string GetFuncId() => "0560";

        protected override object OnLoadPage(CustomerGrade entity)
        {
            List<LeaguePriceType> priceTypes = PelmeRa.Bll.DataBiz<DictBiz>.Proxy.ListLeaguePriceType();
            // targetList is the same list as priceTypes, so the added "-1" entry also appears in
            // the returned list.
            List<LeaguePriceType> targetList = priceTypes;
            targetList.Add(new LeaguePriceType
            {
                Id = "-1",
                Name = "同批发设置"
            });
            // Removes the first entry with Id "9" from the choices; matched[0] needs at least one
            // such entry to exist.
            List<LeaguePriceType> matched = priceTypes.Where((LeaguePriceType t) => t.Id == "9").ToList();
            priceTypes.Remove(matched[0]);
            return new
            {
                priceAndLeaguePriceTypes = priceTypes
            };
        }

        protected override void OnNewEntity(CustomerGrade entity)
        {
            entity.PriceType = "-1";
            entity.Discount = 1.0;
        }

        protected override void OnLoadEntity(CustomerGrade entity)
        {
            if (entity.PriceType == "")
            {
                entity.PriceType = "-1";
            }
            // For saved grades, a discount that Dequal treats as equal to zero at precision 4 is
            // set to exactly 0.0.
            if (!entity.IsNewEntity && BaseUtil.Dequal(BaseUtil.VarToFloat(entity.Discount), BaseUtil.VarToFloat(0d), 4))
            {
                entity.Discount = 0.0;
            }
        }

        protected override void OnSaveEntity(CustomerGrade entity)
        {
            if (entity.PriceType == "-1")
            {
                entity.PriceType = "";
            }
            // Caps the discount at 9.9999 and rounds it to four decimals through the "f4" string;
            // for example, 12.5 becomes 9.9999 and 0.123456 becomes 0.1235.
            double maxDiscount = 9.9999;
            double discount = ((double)entity.Discount > maxDiscount) ? maxDiscount : entity.Discount;
            entity.Discount = BaseUtil.VarToFloat(discount.ToString("f4"));
        }

        protected override ObjResult OnValidate(CustomerGrade entity)
        {
            ObjResult objResult = new ObjResult
            {
                Status = 0
            };
            // The duplicate code check runs only for new grades; Status stays 0 and Msg holds the
            // reason whenever a check fails.
            if (entity.IsNewEntity && PelmeRa.Bll.EntityBiz<CustomerGradeBiz, CustomerGrade>.Proxy.IsExistId(entity.Id))
            {
                objResult.Msg = "等级编码已经存在！";
                return objResult;
            }
            // Rounding comes first, so a discount such as 0.00004 counts as 0 and is rejected.
            if (Math.Round(BaseUtil.VarToFloat(entity.Discount), 4) <= 0.0)
            {
                objResult.Msg = "价格浮动比例必须大于0";
                return objResult;
            }
            objResult.Status = 1;
            return objResult;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult objResult = new ObjResult
            {
                Status = 0,
                Msg = ""
            };
            if (!PelmeRa.Bll.EntityBiz<CustomerGradeBiz, CustomerGrade>.Proxy.CheckDelete(id, out var msg))
            {
                objResult.Msg = msg;
                return objResult;
            }
            objResult.Status = 1;
            return objResult;
        }
    }
}
