/*
 * Carries one item row of a quick stocktaking sheet: identity, unit and its factor, counted,
 * actual, system and balance quantities, cost price and memo. No Table or Derive attribute is set,
 * so every value is a plain property filled by whoever builds the row.
 */
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    [Desc("快速盘点单商品")]
    public class ItemBriefStocktaking : LanteTec.Model.Entity
    {
        /// <summary>
        /// Only ItemId is marked PK, so two rows for the same item in different units share one
        /// key.
        /// </summary>
        [PK]
        public string ItemId
        {
            get;
            set;
        }

        public string Barcode
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        public string UnitId
        {
            get;
            set;
        }

        public string UnitName
        {
            get;
            set;
        }
        /// <summary>
        /// 盘点数量
        /// </summary>
        public double StocktakingQty
        {
            get;
            set;
        }

        public double UnitFactor
        {
            get;
            set;
        }
        /// <summary>
        /// 实盘数量
        /// </summary>
        public double ActualQty
        {
            get;
            set;
        }
        /// <summary>
        /// 系统数量
        /// </summary>
        public double SystemQty
        {
            get;
            set;
        }
        /// <summary>
        /// 盈亏数量
        /// </summary>
        public double BalanceQty
        {
            // Stored as given; no property here computes it from ActualQty and SystemQty.
            get;
            set;
        }

        public double CostPrice
        {
            get;
            set;
        }

        public string Memo
        {
            get;
            set;
        }
    }
}
