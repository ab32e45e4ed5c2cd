/*
 * Answers a by-id data request for the item shelf page: it starts from the table returned by
 * GetTable, reads section, layer and shelf counts only when importing, and hands them with the
 * sheet type to GetItemBySheetType.
 */
using System.Web.Mvc;
using PelmeRa.Model;
using PelmeRa.Bll;
using System.Text.RegularExpressions;
using ZalvoRa.Core;  
using System.Data;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Stock
{
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {
        protected object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            DataTable list = GetTable();

            int layerQty = 0;
            int sectionQty = 0;
            double shelfQty = 0;

            // Outside an import, all three counts stay zero.
            if (param.IsImport != null && param.IsImport.Value)
            {
                string sectionQty_ = queryParam.sectionQty;
                string layerQty_ = queryParam.layerQty;
                string shelfQty_ = queryParam.shelfQty;

                // Only unsigned digit strings such as "12" or "007" match, while "1.5" or "-3"
                // leave a count at zero, so shelfQty, though parsed as a float, only receives
                // whole numbers.
                Regex reg = new Regex(@"^[0-9]\d*$");
                if (reg.IsMatch(sectionQty_))
                {
                    sectionQty = BaseUtil.VarToInt(sectionQty_);
                }
                if (reg.IsMatch(layerQty_))
                {
                    layerQty = BaseUtil.VarToInt(layerQty_);
                }
                if (shelfQty_ != null && reg.IsMatch(shelfQty_))
                {
                    shelfQty = BaseUtil.VarToFloat(shelfQty_);
                }
            }

            list = GetItemBySheetType(list, sheetType, sectionQty, layerQty, shelfQty, id, param);

            return list;
        }

    }
}
