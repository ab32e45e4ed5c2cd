/*
 * Reads the item lines of one stock-up template for a branch from the base database, optionally
 * narrowed to the items of a management scope. Each line comes with its item name, delivery unit
 * factor and the price that applies at that branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    ///备货单Dao
    /// </summary>
    public class EnquiryTemplateDao : SQLiteHelper
    {
        public EnquiryTemplateDao()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// 通过备货单模板资料获取商品
        /// </summary>
        /// <param name="branchId">门店ID</param>
        /// <param name="Id">备货单模板资料ID</param>
        /// <param name="Managescope">经营范围</param>
        /// <returns>DataTable</returns>
        public DataTable GetList(string branchId, string Id,string Managescope)
        {
            DataTable dt = new DataTable();

            String sql2 = string.Empty;
            // Both null and empty Managescope skip the scope filter.
            if (Managescope != ""&&Managescope != null)
            {
                sql2 =" and a.ItemId IN ( SELECT ItemId FROM BranchManageScopeEntry WHERE  ScopeId=@ScopeId ) "; 
            }
                // The left joins keep template lines whose item or branch row is missing.
                // RetailPrice prefers the branch price from ItemBranch and falls back to the
                // item's own price, so a branch price of 8 wins over an item price of 10. Rows
                // come back without an explicit order.
                string strSql = string.Format(@"select a.Sequence
                                                ,a.ItemId
                                                ,a.MinActualQty 
                                                ,b.Name as ItemName
                                                ,b.DeliveryUnitFactor 
                                                ,IFNULL(c.RetailPrice,b.RetailPrice) AS RetailPrice
                                                ,a.MaxActualQty  
                                           from EnquiryTemplateEntry a 
                                      LEFT JOIN Item b on a.ItemId = b.Id 
                                      LEFT JOIN ItemBranch c ON b.Id=c.ItemId and c.BranchId=@BranchId
                                          where TemplateId =@TemplateId 
                                                {0} ", sql2);

                 List<SQLiteParameter> paramList = new List<SQLiteParameter>(){
                                                            new SQLiteParameter("@BranchId",branchId),
                                                            new SQLiteParameter("@TemplateId",Id)
                                                       };
                 // @ScopeId is added only when the scope clause was built, so the parameters
                 // always match the SQL text.
                 if (sql2 != string.Empty)
                 {
                     paramList.Add(new SQLiteParameter("@ScopeId", Managescope));
                 }
                 dt = SQLiteHelper.ExecuteDataTable_Base(strSql, paramList.ToArray());
            return dt;
        }

    }
}
