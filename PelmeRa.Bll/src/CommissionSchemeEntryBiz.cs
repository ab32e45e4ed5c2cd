/*
 * Manages the detail rows of a channel commission scheme. AddEntry replaces a scheme's rows: it
 * deletes the rows stored under the first entry's SchemeModelId, then builds one SQL text of
 * INSERT statements, with each value passed through ToSqlText, and sends it to the DAO in a single
 * call. The four Get…ListBiz methods pass a model id to the matching DAO query and return the
 * DataTable it produces. Every method rethrows any exception raised inside it.
 */
using System.Collections.Generic;
using System;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Dal.Retail;
using System.Data;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 渠道提成方案明细相关
    /// </summary>
    public class CommissionSchemeEntryBiz : EntityBiz<CommissionSchemeEntryBiz, CommissionSchemeEntryM>
    {
        #region 明细相关处理

        /// <summary>
        /// 插入商品明细
        /// </summary>

        [LanteTec.Bll.Transaction]
        public virtual bool AddEntry(List<CommissionSchemeEntryM> obj)
        {
            int Result = 0;
            try
            {
                // An empty list returns false before anything is deleted, so existing rows stay as
                // they are; a null list throws here and the exception is rethrown.
                if (obj.Count == 0)
                {
                    return false;
                }

                string sqlFilter = string.Empty;

                // For three entries this builds one string holding three INSERT statements, each
                // ending in ';', which reach the database through a single DAO call.
                for (int i = 0; i < obj.Count; i++)
                {
                    // The delete runs once, before the first INSERT is built, and only for
                    // obj[0].SchemeModelId. Entries carrying a different SchemeModelId are
                    // inserted without their old rows being removed.
                    if (i == 0)
                    {

                        this.Get<CommissionSchemeEntryDao>().DeleteEntry(obj[0].SchemeModelId);
                    }
                    // Every value, including the numeric fields, is written as a quoted string
                    // literal, leaving the conversion to the column type to the database.
                    sqlFilter += string.Format(@"Insert into CommissionSchemeEntry ( 
                                                            SchemeModelId
                                                            ,CommissionWay
                                                            ,CommissionFlag
                                                            ,DefaultRate
                                                            ,SaleCommissionWay
                                                            ,ItemStrId
                                                            ,ShresholdAmt
                                                            ,CommissionRate
                                                            ,CommissionAmt
                                                       )
                                                           values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}');",
                                                         ToSqlText(obj[i].SchemeModelId),
                                                         ToSqlText(obj[i].CommissionWay),
                                                         ToSqlText(obj[i].CommissionFlag),
                                                         ToSqlText(obj[i].DefaultRate),
                                                         ToSqlText(obj[i].SaleCommissionWay),
                                                         ToSqlText(obj[i].ItemStrId),
                                                         ToSqlText(obj[i].ShresholdAmt),
                                                         ToSqlText(obj[i].CommissionRate),
                                                         ToSqlText(obj[i].CommissionAmt));
                }
                // The deleted rows are replaced only if this call succeeds. The method is marked
                // with the Transaction attribute, which groups the delete and this insert.
                Result = this.Get<CommissionSchemeEntryDao>().AddEntry(sqlFilter);
            }
            catch (Exception ex)
            {

                throw ex;
            }

            // Returns true only when the DAO reports a value above zero.
            return Result>0;
        }

        /// <summary>
        /// 转为SQL文本值，单引号转义
        /// </summary>
        private static string ToSqlText(object value)
        {
            // A null becomes an empty string, so the column receives ''. Each single quote is
            // doubled, so a value of O'Brien is written as 'O''Brien'.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }


        /// <summary>
        /// 获取商品明细
        /// </summary>
        public virtual System.Data.DataTable GetItemListBiz(string ModelId)
        {
            // This empty table is replaced by the DAO result. If the DAO throws, the exception
            // propagates, so the empty table is never returned on failure.
            System.Data.DataTable obj=new DataTable();
            try
            {
                obj = this.Get<CommissionSchemeEntryDao>().GetItemListDao(ModelId);
            }
            catch (Exception ex)
            {

                throw ex;
            }

            return obj;
        }

        /// <summary>
        /// 获取品牌明细
        /// </summary>
        public virtual System.Data.DataTable GetBrandListBiz(string ModelId)
        {
            System.Data.DataTable obj = new DataTable();
            try
            {
                // Same pattern as GetItemListBiz, using the brand query for the given model id.
                obj = this.Get<CommissionSchemeEntryDao>().GetBrandListDao(ModelId);
            }
            catch (Exception ex)
            {

                throw ex;
            }

            return obj;
        }

        /// <summary>
        /// 获取商品类别明细
        /// </summary>
        public virtual System.Data.DataTable GetItemClsListBiz(string ModelId)
        {
            System.Data.DataTable obj = new DataTable();
            try
            {
                // Same pattern, using the item category query.
                obj = this.Get<CommissionSchemeEntryDao>().GetItemClsListDao(ModelId);
            }
            catch (Exception ex)
            {

                throw ex;
            }

            return obj;
        }

        /// <summary>
        /// 获取金额段
        /// </summary>
        public virtual System.Data.DataTable GetAmtListBiz(string ModelId)
        {
            System.Data.DataTable obj = new DataTable();
            try
            {
                // Same pattern, using the amount bracket query.
                obj = this.Get<CommissionSchemeEntryDao>().GetAmtListDao(ModelId);
            }
            catch (Exception ex)
            {

                throw ex;
            }

            return obj;
        }
        #endregion

    }
}
