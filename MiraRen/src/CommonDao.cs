/*
 * Provides two shared helpers on the SQLite helper it inherits. The first is a keyword search over
 * five small id/name tables, always ordered by Id. The second replaces the stored retail sheet
 * numbers with a new list. The search runs through the base-database helper without a transaction.
 * The save wraps its batch in the transaction from GetTransaction_Sale and ends it with commit or
 * rollback on the same helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelleVel;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;

namespace MiraRen
{
    /// <summary>
    /// 公共类
    /// </summary>
    public class CommonDao: SQLiteHelper
    {
        #region 获取基本信息

        /// <summary>
        /// 根据名称或每ID查找
        /// </summary>
        /// <param name="type">枚举的基本类型</param>
        /// <param name="filter">查找的内容</param>
        /// <param name="state">检索状态</param>
        /// <param name="where">过滤条件</param>
        /// <returns></returns>
        public DataTable GetBaseInfoByIdOrName(TableType type,string filter,string state,string where)
        {
            // Each supported type maps to a fixed select that renames Id and Name to type-specific
            // columns, e.g. Brand gives BrandId and BrandName. The trailing where 1=1 lets every
            // later condition begin with and.
            string strSql = string.Empty;
            List<SQLiteParameter> paramList = new List<SQLiteParameter>();
            switch (type)
            {
                case TableType.Cls:
                    strSql = " select Id as ClsId,Name as ClsName from ItemCls where 1=1 ";
                    break;
                case TableType.Brand:
                    strSql = " select Id as BrandId,Name as BrandName from ItemBrand where 1=1 ";
                    break;
                case TableType.Supplier:
                    strSql = "  select Id as SupplierId,Name as SupplierName from Supplier where 1=1";
                    break;
                case TableType.Unit:
                    strSql = "  select Id as UnitId,Name as UnitName from Unit where 1=1 ";
                    break;
                case TableType.VipCls:
                    strSql = "  select Id as VipClsId,Name as VipClsName from VipCls where 1=1";
                    break;
                default:
                    break;
            }
            if (!string.IsNullOrEmpty(filter))
            {
                // The appended % makes a prefix match: filter "01" finds "01" and "0105" but not
                // "101". state is read only when filter is non-empty: "0" searches Id or Name, "1"
                // searches Id only, and any other value searches Name only.
                paramList.Add(new SQLiteParameter("@Filter", filter + "%"));
                if (state.Equals("0"))
                {
                    strSql += " and (Id like @Filter or Name like @Filter)";
                }
                else if (state.Equals("1"))
                {
                    strSql += " and Id like @Filter ";
                }
                else
                {
                    strSql += " and Name like @Filter";
                }
            }

            if (!string.IsNullOrEmpty(where))
            {
                // The where text is inserted as written after and 1=1, so it must carry its own
                // connector, for example "and Id <> '0'".
                strSql += string.Format(" and 1=1 {0} ", where);
            }

            strSql += " order by Id";

            return ExecuteDataTable_Base(strSql, paramList.ToArray());
        }

        #endregion

        #region 批发小票打印单号储存

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="sheetNoList">单号列表</param>
        /// <returns></returns>
        public  bool InsertRetailSheetNo(List<string> sheetNoList)
        {
            // The transaction is opened before the empty check, so a null or empty list still
            // commits and leaves the existing rows untouched.
            SQLiteTransaction trans = GetTransaction_Sale();
            try
            {
                if (sheetNoList != null && sheetNoList.Count > 0)
                {
                    //生成sqlStr
                    string strSql = string.Empty;

                    // Deleting every row first means that after commit the table holds exactly the
                    // given list. The delete and all inserts are sent as one batch inside the
                    // transaction.
                    strSql += "delete from RetailSheetNo; ";

                    List<SQLiteParameter> paramList = new List<SQLiteParameter>();

                    for (int i = 0; i < sheetNoList.Count; i++)
                    {
                        // The index keeps parameter names unique within that single batch: three
                        // numbers become @SheetNo0, @SheetNo1 and @SheetNo2.
                        strSql += string.Format(@" insert into RetailSheetNo(SheetNo)
                                                          values(@SheetNo{0}); ", i);

                        paramList.Add(new SQLiteParameter(string.Format("@SheetNo{0}", i), BaseUtil.VarToStr(sheetNoList[i]).Trim()));
                    }


                    ExecuteNonQuery_Sale(strSql, trans, paramList.ToArray());

                }

                CommitTransaction_Sale();
            }
            catch (Exception ex)
            {
                //回滚事务
                RollbackTransaction_Sale();

                // Any failure rolls back the delete and the inserts together before the exception
                // is rethrown, so the method either returns true or throws and never returns
                // false.
                throw ex;
            }

            return true;
        }

        #endregion
        
    }
}
