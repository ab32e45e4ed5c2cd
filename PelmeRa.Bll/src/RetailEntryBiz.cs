/*
 * Retail sheet line logic: the quantity still returnable, a single line found by sheet and item,
 * and a price lookup that falls back through several price columns.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;

namespace PelmeRa.Bll {
	/// <summary>
	///零售单据详细数据操作类
	/// </summary>
	public class RetailEntryBiz: EntityBiz<RetailEntryBiz, RetailEntry> {
	

            /// <summary>
            /// 获取可退数量
            /// </summary>
            /// <param name="SheetId"></param>
            /// <param name="ItemId"></param>
            /// <returns></returns>
            public virtual double GetReturnNum(string SheetId,string ItemId)
            {
                return Get<RetailEntryDao>().GetReturnNumD(SheetId,ItemId);
            }

            /// <summary>
            /// Searches on the composite field list "SheetId;ItemId", with both values first
            /// normalised by VarToStr.
            /// </summary>
            public virtual RetailEntry LoadByItemBranch(string SheetId, string ItemId)
            {
                return Session.SearchBy<RetailEntry>("SheetId;ItemId", BaseUtil.VarToStr(SheetId), BaseUtil.VarToStr(ItemId));
            }

            /// <summary>
            /// 查询当前商品vip价，如果没有，则查该商品的零售价
            /// </summary>
            /// <param name="branchId"></param>
            /// <param name="itemId"></param>
            /// <returns></returns>
            public virtual double GetVipPriceWidthoutVip(string branchId, string itemId)
            {
                // Only the first row is read. The first of vipPrice, vipPrice1 to vipPrice5, then
                // retailPrice that is above zero wins; if none is, retailPrice1 is returned as it
                // stands, even if zero. E.g. vipPrice 0 and vipPrice1 8.5 give 8.5. With no rows
                // the result is 0.
                DataTable dt = DbUtil.ConvertTable(Get<RetailEntryDao>().GetVipPriceWidthoutVip(branchId, itemId));
                double money = 0;
                if (dt.Rows.Count > 0)
                {

                    if (BaseUtil.VarToFloat(dt.Rows[0]["vipPrice"]) > 0)
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["vipPrice"]);
                    }
                    else if (BaseUtil.VarToFloat(dt.Rows[0]["vipPrice1"]) > 0)
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["vipPrice1"]);
                    }
                    else if (BaseUtil.VarToFloat(dt.Rows[0]["vipPrice2"]) > 0)
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["vipPrice2"]);
                    }
                    else if (BaseUtil.VarToFloat(dt.Rows[0]["vipPrice3"]) > 0)
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["vipPrice3"]);
                    }
                    else if (BaseUtil.VarToFloat(dt.Rows[0]["vipPrice4"]) > 0)
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["vipPrice4"]);
                    }
                    else if (BaseUtil.VarToFloat(dt.Rows[0]["vipPrice5"]) > 0)
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["vipPrice5"]);
                    }
                    else if (BaseUtil.VarToFloat(dt.Rows[0]["retailPrice"]) > 0)
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["retailPrice"]);
                    }
                    else
                    {
                        money = BaseUtil.VarToFloat(dt.Rows[0]["retailPrice1"]);
                    }
                }
                return money;
            }

	}
}
