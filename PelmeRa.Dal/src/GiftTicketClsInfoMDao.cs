/*
 * Serves a gift-ticket class. It issues the next class Id, reads the products, brands and
 * categories linked to a class, and reports whether the class is referenced elsewhere. Products
 * are read two ways: from GiftTicketClsItem rows joined to Item and ItemBarcodeUnit, or from the
 * packed ItemIds column of GiftTicketCls. The brand and category readers split a ';'-separated Id
 * column and look up the names for those Ids. Each list reader returns an empty DataTable when its
 * query throws, so an error looks the same as having no data.
 */
using System;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data;
using System.Data.SqlClient;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Dal
{
    public class GiftTicketClsInfoMDao : BaseDao
    {
        /// <summary>
        /// 生成提货券类别编号
        /// </summary>
        /// <returns></returns>
        public string GetGiftTicketClsId()
        {
            string sql = "SELECT MAX(Id) FROM dbo.GiftTicketCls";
            string maxId = BaseUtil.VarToStr(Context.GetScalar(sql));
            if (string.IsNullOrEmpty(maxId))
            {
                return "000001";
            }
            else
            {
                // The next Id is the largest existing one plus one, zero-padded to the same width:
                // "000123" gives "000124". PadLeft never shortens, so "999999" gives the
                // seven-character "1000000". An empty table gives "000001".
                return (BaseUtil.VarToInt(maxId) + 1).ToString().PadLeft(maxId.Length, '0');
            }
        }

        /// <summary>
        /// 获得定额商品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetItemsTicketList(string id)
        {
            DataTable result = new DataTable();

            try
            {
                // When an ItemBarcodeUnit row matches on both item and barcode, it supplies the
                // name and retail price; otherwise the Item values are used.
                string sql = @"SELECT a.ItemId,a.Barcode,ISNULL(c.BarcodeName,b.Name) as ItemName,ISNULL(c.RetailPrice,b.RetailPrice) as RetailPrice FROM dbo.GiftTicketClsItem a left join item b on a.itemId = b.Id 
                                        left join ItemBarcodeUnit c on a.ItemId = c.ItemId and  a.Barcode = c.Barcode WHERE GiftTicketClsId=@Id";
                result = DbUtil.ConvertTable(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") }));
            }
            catch
            {
                result = new DataTable();
            }

            return result;
        }

        /// <summary>
        /// 获得定额商品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetItemsTicketDataList(string id)
        {
            DataTable result = new DataTable();

            try
            {
                // Same query as GetItemsTicketList, with the columns renamed to Id and Name.
                string sql = @"SELECT a.ItemId as Id,a.Barcode,ISNULL(c.BarcodeName,b.Name) as Name,ISNULL(c.RetailPrice,b.RetailPrice) as RetailPrice FROM dbo.GiftTicketClsItem a left join item b on a.itemId = b.Id 
                                        left join ItemBarcodeUnit c on a.ItemId = c.ItemId and  a.Barcode = c.Barcode WHERE GiftTicketClsId=@Id";
                result = DbUtil.ConvertTable(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") }));
            }
            catch
            {
                result = new DataTable();
            }

            return result;
        }

        /// <summary>
        /// 获得定额商品
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetItemList(string id)
        {
            DataTable result = new DataTable();

            try
            {
                string sql = @"SELECT ItemIds FROM dbo.GiftTicketCls WHERE Id=@Id";
                DataTable dt = DbUtil.ConvertTable(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") }));
                if (dt != null && dt.Rows.Count > 0)
                {
                    // ItemIds holds two ';'-separated lists joined by '|', item Ids first and
                    // barcodes second. For example, "A1;A2|111;222" gives itemIds [A1, A2] and
                    // barcodes [111, 222]. A value with no '|' makes the second Split index fail,
                    // and the catch then returns an empty table.
                    string[] itemIds = dt.Rows[0][0].ToString().Split(new char[] { '|' })[0].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] barcodes = dt.Rows[0][0].ToString().Split(new char[] { '|' })[1].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    // With no barcodes, items are read from Item by Id alone. Single quotes inside
                    // each Id are doubled before the Ids are joined into the IN list.
                    if (barcodes.Length == 0 || barcodes[0].Trim().Length == 0)
                    {
                        result = DbUtil.ConvertTable(Context.GetRecordReader(string.Format(@"SELECT Id ,Barcode Barcode, Name FROM Item WHERE Id IN {0}", "('" + string.Join("','", itemIds.Select(s => s.Replace("'", "''")).ToArray()) + "')")));
                    }
                    else
                    {
                        // Item rows and barcode-unit rows are merged by UNION, which drops exact
                        // duplicates. The Id list and the barcode list are then applied
                        // separately: a row passes when its Id is in the first list and its
                        // Barcode is in the second.
                        result = DbUtil.ConvertTable(Context.GetRecordReader(string.Format(@"SELECT * FROM ( SELECT id Id,  Barcode Barcode, Name Name FROM item   UNION
                                                                                        SELECT itemid Id,  Barcode Barcode, BarcodeName Name FROM dbo.ItemBarcodeUnit ) a WHERE a.Id IN {0} AND a.Barcode IN {1}"
                           , "('" + string.Join("','", itemIds.Select(s => s.Replace("'", "''")).ToArray()) + "')", "('" + string.Join("','", barcodes.Select(s => s.Replace("'", "''")).ToArray()) + "')")));
                    }
                }
            }
            catch
            {
                result = new DataTable();
            }

            return result;
        }

        /// <summary>
        /// 获得定额商品品牌
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetItemBrandList(string id)
        {
            DataTable result = new DataTable();

            try
            {
                string sql = @"SELECT ItemBrandIds FROM dbo.GiftTicketCls WHERE Id=@Id";
                DataTable dt = DbUtil.ConvertTable(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") }));
                if (dt != null && dt.Rows.Count > 0)
                {
                    // ItemBrandIds is a single ';'-separated list. Empty entries are dropped and
                    // quotes are doubled before the names are read from ItemBrand.
                    string[] itemIds = dt.Rows[0][0].ToString().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    result = DbUtil.ConvertTable(Context.GetRecordReader(string.Format(@"SELECT Id ,Name FROM ItemBrand WHERE Id IN {0}", "('" + string.Join("','", itemIds.Select(s => s.Replace("'", "''")).ToArray()) + "')")));
                }
            }
            catch
            {
                result = new DataTable();
            }

            return result;
        }
        /// <summary>
        /// 获得定额商品分类
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetItemClsList(string id)
        {
            DataTable result = new DataTable();

            try
            {
                string sql = @"SELECT ItemClsIds FROM dbo.GiftTicketCls WHERE Id=@Id";
                DataTable dt = DbUtil.ConvertTable(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? "") }));
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Same handling as GetItemBrandList, but reading ItemClsIds and taking the
                    // names from ItemCls.
                    string[] itemIds = dt.Rows[0][0].ToString().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    result = DbUtil.ConvertTable(Context.GetRecordReader(string.Format(@"SELECT Id ,Name FROM ItemCls WHERE Id IN {0}", "('" + string.Join("','", itemIds.Select(s => s.Replace("'", "''")).ToArray()) + "')")));
                }
            }
            catch
            {
                result = new DataTable();
            }

            return result;
        }


        /// <summary>
        /// 是否已被使用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsUsed(string id)
        {
            // UNION ALL keeps every reference row, so the count is the total number of GiftTicket,
            // Promotion and GiftTicketActivity rows that name this class. Any one of them makes
            // the class count as used.
            string sql = string.Format(@"SELECT COUNT(1) FROM 
            (
                SELECT GiftTicketClsId FROM GiftTicket WHERE GiftTicketClsId = {0}
                UNION ALL
                SELECT GiftTicketClsId FROM Promotion WHERE GiftTicketClsId = {0}
                UNION ALL
                SELECT GiftTicketClsId FROM GiftTicketActivity WHERE GiftTicketClsId = {0}
            ) t", SqlUtil.GetSQLValue(id));
            return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;
        }

        /// <summary>
        /// 是否已发放
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsSendGift(string id)
        {
            // True once any activity for this class has at least one entry row; an activity with
            // no entries does not count.
            string sql = string.Format(@"SELECT COUNT(1) FROM dbo.GiftTicketActivity a
            INNER JOIN dbo.GiftTicketActivityEntry b ON b.SheetId = a.Id 
            WHERE a.GiftTicketClsId = {0}", SqlUtil.GetSQLValue(id));
            return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;
        }
    }
}
