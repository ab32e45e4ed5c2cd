/*
 * Business logic for league branch item prices. The paged listing asks the DAO for a total count,
 * stores it on the pager, and then reads the page rows using the same five filters. Insert and
 * update hand single price records to the DAO, and a check call reports duplicates. The two tree
 * listings pass a DAO reader to ConvertTableFromReader, which copies its schema and rows into a
 * detached DataTable. Each reader sits in a using block, so it is disposed once the table is
 * built.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class LeagueBranchItemPriceBiz : EntityBiz<LeagueBranchItemPriceBiz, LeagueBranchItemPrice>
    {
        /// <summary>
        /// 获取联营门店商品价格表信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="BrandId"></param>
        /// <param name="BrandIdName"></param>
        /// <param name="ItemId"></param>
        /// <param name="Barcode"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        public virtual DataTable ListAllByItemPrice(ZalvoRa.Core.IPagerInfo info, string BrandId, string BrandIdName, string ItemId, string Barcode ,string operId)
        {
            // The count uses exactly the same filter arguments as the row query below, so the
            // total on the pager matches the set of rows being paged through.
            int ret = Get<LeagueBranchItemPriceDao>().GetLeagueItemCount(BrandId, BrandIdName, ItemId, Barcode, operId);
            // 1、设置总数量
            info.SetRecordCount(ret);

            IDataReader reader = Get<LeagueBranchItemPriceDao>().GetLeagueBranchItem(info, BrandId, BrandIdName, ItemId, Barcode, operId);
            return DbUtil.ConvertTable(reader);
        }

        /// <summary>
        /// 修改联营门店商品价格
        /// </summary>
        /// <param name="Price"></param>
        public virtual void UpdatePrice(LeagueBranchItemPrice Price)
        {
            // Only BranchId, ItemId, PriceFlag, Discount and PreferentialPrice reach the DAO; any
            // other field of the entity has no effect on the update, and InsertPrice passes the
            // same five.
            Get<LeagueBranchItemPriceDao>().UpdatePrice(Price.BranchId, Price.ItemId, Price.PriceFlag, Price.Discount, Price.PreferentialPrice);
        }

        /// <summary>
        /// 新增联营门店商品价格
        /// </summary>
        /// <param name="Price"></param>
        public virtual void InsertPrice(LeagueBranchItemPrice Price)
        {
            Get<LeagueBranchItemPriceDao>().InsertPrice(Price.BranchId, Price.ItemId, Price.PriceFlag, Price.Discount, Price.PreferentialPrice);
        }

        /// <summary>
        /// 取得全部数据列表
        /// </summary>
        /// <returns></returns>
        public virtual List<LeagueBranchItemPrice> ListAll()
        {
            return Session.ListAll<LeagueBranchItemPrice>();
        }

        /// <summary>
        /// 树型列表
        /// </summary>
        /// <returns></returns>
        public virtual DataTable ListForTree()
        {
            using (IDataReader reader = Get<LeagueBranchItemPriceDao>().ListForTree())
            {
                return ConvertTableFromReader(reader);
            }
        }

        public virtual DataTable ListForTree2()
        {
            using (IDataReader reader = Get<LeagueBranchItemPriceDao>().ListForTree2())
            {
                return ConvertTableFromReader(reader);
            }
        }

        /// <summary>
        /// Copies a reader into a DataTable. Columns take the name and .NET type of each schema
        /// row, and every Read produces one row filled by ordinal, so table column i receives
        /// reader field i. When GetSchemaTable returns null, the table instead gets one untyped
        /// RowsAffected column with a single row.
        /// </summary>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            DataTable schemeTable = new DataTable();

            schemeTable.Columns.Clear();
            DataTable dt = reader.GetSchemaTable();

            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow drow = dt.Rows[i];
                    // The schema table has one row per result column, so a result with two columns
                    // of the same name makes Columns.Add throw a DuplicateNameException.
                    DataColumn dcol = new DataColumn((string)drow["ColumnName"], (Type)drow["DataType"]);
                    schemeTable.Columns.Add(dcol);
                }
                while (reader.Read())
                {
                    DataRow drow = schemeTable.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // SQL nulls come back from GetValue as DBNull.Value, which any column type
                        // accepts, so nulls carry over unchanged.
                        drow[i] = reader.GetValue(i);
                    }
                    schemeTable.Rows.Add(drow);
                }
            }
            else
            {
                //无结果集时用DataTable返回所影响的行数
                DataColumn dcol = new DataColumn("RowsAffected");
                schemeTable.Columns.Add(dcol);
                DataRow drow = schemeTable.NewRow();
                drow[0] = reader.RecordsAffected;
                schemeTable.Rows.Add(drow);
            }

            // Rows added by NewRow/Add start in the Added state; AcceptChanges marks them
            // Unchanged so the loaded data does not show up as pending edits.
            schemeTable.AcceptChanges();

            return schemeTable;
        }


        /// <summary>
        /// 检查是否重复
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual int CheckId(string key, string value)
        {
            // The integer is the DAO's answer for the given key and value, passed back as is.
            return Get<LeagueBranchItemPriceDao>().Check(key, value);
        }
    }
}
