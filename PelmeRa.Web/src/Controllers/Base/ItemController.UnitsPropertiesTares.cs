/*
 * Serves an item's units over HTTP POST, and builds an item's custom property values and tare
 * list, giving blank or empty data when the item is new or has no stored info.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using System.Collections.Generic;
using System.Data;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Base
{
    public partial class ItemController : BaseItemController<PelmeRa.Model.Item>
    {
        [HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            // The body is dynamic, so ItemId is bound at runtime and converted to string on
            // assignment.
            string itemId = obj.ItemId;
            return ItemBiz.Proxy.GetItemUnitsData(itemId);
        }

        private List<CustomProperty> GetCustomerProInfo(string id, bool isNew)
        {
            List<CustomProperty> customerPros = CustomPropertyBiz.Proxy.GetTableInfo2("ItemProInfo");
            if (!isNew)
            {
                DataTable itemInfoTable = CustomPropertyBiz.Proxy.GetItemInfo(id);

                int rowCount = itemInfoTable.Rows.Count;
                // An existing item with no info row gets one inserted, and every property is then
                // set to an empty string instead of being read.
                if (rowCount == 0)
                {
                    CustomPropertyBiz.Proxy.InsertItemInfo(id);
                }
                foreach (CustomProperty ie in customerPros)
                {
                    if (rowCount > 0)
                    {
                        // Each property's Id is used as the column name in the item's first info
                        // row.
                        string stringColumName = ie.Id;
                        string value = itemInfoTable.Rows[0][stringColumName].ToString();
                        ie.Value = value;
                    }
                    else
                    {
                        ie.Value = "";
                    }
                }
            }
            return customerPros;
        }

        private List<ItemTare> GetItemTareInfo(string itemId, bool isNew)
        {
            // New items get an empty list without a lookup.
            List<ItemTare> listitemTares = new List<ItemTare>();
            if (!isNew)
            {
                listitemTares = ItemTareBiz.Proxy.GetAllItemTareFromItemId(itemId);
            }

            return listitemTares;
        }
    }
}
