/*
 * Reads and deletes the rows of a commission scheme. Its detail rows are in AssCommSchemeEntry,
 * keyed by AssCommSchemeId. Three readers split those rows by CommissionWay ('0', '1', '2') and
 * join StrId to Item, ItemBrand or ItemCls to get a name, keeping only rows whose ShresholdAmt is
 * 0. GetAmtListDao instead takes the rows that have no StrId. The readers bind the scheme id as a
 * parameter and return a DataTable built by DbUtil.ConvertTable. DeleteModel removes the grant
 * rows, then the entries, then the scheme row itself.
 */
using System;
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
    public class AssCommSchemeDao : BaseDao
    {
        /// <summary>
        /// 查询提成方案明细-商品
        /// </summary>
        /// <param name="CommissionId"></param>
        /// <returns></returns>
        public virtual DataTable GetItemListDao(string CommissionId)
        {
            DataTable dt = null;
            try
            {
                // Rows with CommissionWay '0' are matched to Item by StrId. The left join keeps an
                // entry whose item no longer exists, with a null ItemName. The two CASE columns
                // are opposites: CommissionFlag '0' gives flagRate 'none' and flagAmt 'inline',
                // '1' gives the reverse, and any other value gives 'inline' for both.
                string strSql = @"SELECT 
                                                a.StrId as ItemId
                                                ,b.Name as ItemName
                                                ,a.CommissionWay
                                                ,CommissionFlag
                                                ,a.CommissionAmt
                                                ,a.CommissionRate 
                                                ,case a.CommissionFlag WHEN '0' THEN 'none' ELSE 'inline' end  AS flagRate
                                                ,case a.CommissionFlag WHEN '1' THEN 'none' ELSE 'inline' end  AS flagAmt
                                                FROM AssCommSchemeEntry a LEFT JOIN dbo.Item b ON a.StrId=b.Id where AssCommSchemeId=@SchemeId and CommissionWay='0' and ShresholdAmt=0";
                // A null id is bound as an empty string, so the query still runs rather than
                // binding DBNull.
                dt = DbUtil.ConvertTable(Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@SchemeId", CommissionId ?? "") }));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// 查询提成方案明细-商品品牌
        /// </summary>
        /// <param name="ModelId"></param>
        /// <returns></returns>
        public virtual DataTable GetBrandListDao(string ModelId)
        {
            DataTable dt = null;
            try
            {
                // Brand entries use CommissionWay '1' and take names from ItemBrand. DefaultRate
                // is a constant 0 in every row, and the entry's CommissionRate comes back as
                // BrandRate.
                string strSql = @"SELECT 
                                                a.StrId as Brand_Id
                                                ,b.Name as Brand_Name
                                                ,0 as DefaultRate
                                                ,a.CommissionRate as BrandRate
                                                FROM AssCommSchemeEntry a LEFT JOIN dbo.ItemBrand b ON a.StrId=b.Id where AssCommSchemeId=@SchemeId and CommissionWay='1' and ShresholdAmt=0";
                dt = DbUtil.ConvertTable(Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@SchemeId", ModelId ?? "") }));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// 查询提成方案明细-商品分类
        /// </summary>
        /// <param name="ModelId"></param>
        /// <returns></returns>
        public virtual DataTable GetItemClsListDao(string ModelId)
        {
            DataTable dt = null;
            try
            {
                // Same shape as the brand query, but with CommissionWay '2', names from ItemCls,
                // and the rate returned as CategoryRate.
                string strSql = @"SELECT 
                                                a.StrId as Cls_Id
                                                ,b.Name as Cls_Name
                                                ,0 as DefaultRate
                                                ,a.CommissionRate as CategoryRate
                                                FROM AssCommSchemeEntry a LEFT JOIN dbo.ItemCls b ON a.StrId=b.Id where AssCommSchemeId=@SchemeId and CommissionWay='2' and ShresholdAmt=0";
                dt = DbUtil.ConvertTable(Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@SchemeId", ModelId ?? "") }));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// 查询提成方案明细-门限额
        /// </summary>
        /// <param name="ModelId"></param>
        /// <returns></returns>
        public virtual DataTable GetAmtListDao(string ModelId)
        {
            DataTable dt = null;
            try
            {
                // Threshold rows are the entries whose StrId is null or empty, whatever their
                // CommissionWay; isnull makes a null StrId compare equal to ''. Each row carries
                // its ShresholdAmt, its CommissionRate as ShresholdRate, and a constant
                // SaleCommissionWay of 0.
                string strSql = @"SELECT 0 AS SaleCommissionWay, a.ShresholdAmt, a.CommissionRate as ShresholdRate FROM AssCommSchemeEntry a where AssCommSchemeId=@SchemeId and isnull(StrId,'')=''";
                dt = DbUtil.ConvertTable(Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@SchemeId", ModelId ?? "") }));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// 获取提成方案参与范围-未实现提成分组和提成共享
        /// </summary>
        /// <param name="sqlFilter"></param>
        /// <returns></returns>
        public virtual DataTable GetRoleByCommTypeDao(string sqlFilter)
        {
            DataTable dt = null;
            try
            {
                // sqlFilter is appended as raw text after the join condition, so it must be empty
                // or start with a connective such as ' and '. Each result row pairs a scheme Id
                // with one RoleId granted on it in SheetRoleGrant.
                string strSql = string.Format(@"select a.Id,b.RoleId from AssCommScheme a,SheetRoleGrant b where a.Id=b.SheetId {0}", sqlFilter);
                dt = DbUtil.ConvertTable(Context.GetRecordReader(strSql));
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// 删除方案以及所属数据
        /// </summary>
        /// <param name="SchemeId"></param>
        public virtual void DeleteModel(string SchemeId)
        {
            // The four deletes run as separate Execute calls in this order: role grants, branch
            // grants, scheme entries, and finally the scheme row.
            string deleteSql1 = "delete SheetRoleGrant where SheetId = @SchemeId";
            Context.Execute(deleteSql1, new SqlParameter[] { new SqlParameter("@SchemeId", SchemeId ?? "") });
            string deleteSql2 = "delete SheetBranchGrant where SheetId = @SchemeId";
            Context.Execute(deleteSql2, new SqlParameter[] { new SqlParameter("@SchemeId", SchemeId ?? "") });
            string deleteSql3 = "delete AssCommSchemeEntry where AssCommSchemeId = @SchemeId";
            Context.Execute(deleteSql3, new SqlParameter[] { new SqlParameter("@SchemeId", SchemeId ?? "") });
            string deleteSql4 = "delete AssCommScheme where Id = @SchemeId";
            Context.Execute(deleteSql4, new SqlParameter[] { new SqlParameter("@SchemeId", SchemeId ?? "") });
        }
    }
}
