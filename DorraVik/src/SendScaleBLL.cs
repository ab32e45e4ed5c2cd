/*
 * Loads scale-item rows from SendScaleDao and maps each row of such a table into an
 * ItemSendScaleModel. A null table gives an empty list, and the rows keep their original order.
 */
using System.Collections.Generic;
using System.Data;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class SendScaleBLL
    {
        public DataTable GetItemPlu(string BranchId,string ItemClsId,string BarCode)
        {
            SendScaleDao dao = new SendScaleDao();
            return dao.GetItemPlu(BranchId, ItemClsId, BarCode);
        }

       public List<ItemSendScaleModel> GetItemSendScaleListFromDatatable(DataTable dt)
        {
            List<ItemSendScaleModel> lsModel = new List<ItemSendScaleModel>();
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ItemSendScaleModel model = new ItemSendScaleModel();
                    // Each row must have every column read here, or the DataRow indexer throws
                    // ArgumentException.
                    model.ItemId = dt.Rows[i]["itemid"].ToString();
                    model.Barcode = dt.Rows[i]["Barcode"].ToString();
                    model.ClsId = dt.Rows[i]["itemclsId"].ToString();
                    model.ClsName = dt.Rows[i]["itemClsName"].ToString();
                    model.Name = dt.Rows[i]["Name"].ToString();
                    model.ScaleCode = dt.Rows[i]["itemScaleCode"].ToString();
                    double tempPrice = 0;
                    // TryParse leaves 0 when parsing fails, so an empty or non-numeric price, such
                    // as "" or "n/a", becomes 0 rather than an error.
                    double.TryParse(dt.Rows[i]["retailPrice"].ToString(), out tempPrice);
                    model.RetailPrice = tempPrice;
                    double tempPromotionPrice = 0;
                    double.TryParse(dt.Rows[i]["promotionPrice"].ToString(), out tempPromotionPrice);
                    model.PromotionPrice = tempPromotionPrice;
                    model.ValuationFlag = dt.Rows[i]["valuationFlag"].ToString();
                    lsModel.Add(model);
                }
            }

            return lsModel;
        }
    }
}
