/*
 * Answers questions about documents stored in tables named by the caller: whether a voucher is
 * referenced by rows of a table, whether a document's RedState is set, and which documents match a
 * typed id fragment for an operator. The search builds and runs dynamic SQL on the server. It
 * picks the master table from the first two characters of the key and from the functions granted
 * to the operator's roles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class SheetDao : BaseDao
    {
        /// <summary>
        /// 检查不为单据使用返回True，否则返回False
        /// </summary>
        /// <param name="VoucherId">单据ID</param>
        /// <returns>单据统计数量结果</returns>
        public bool Check_VoucherSheetUseFlag(string tableName, string VoucherId, bool IsRedSheet)
        {
            string strSql = "select isnull(COUNT(*),0) from " + tableName + " where VoucherId =@VoucherId"
                + (IsRedSheet ? " and RedState='0'" : "");
            if (BaseUtil.VarToInt(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@VoucherId", VoucherId ?? "") })) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 检查单据是否已做过红冲
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="VoucherId"></param>
        /// <returns></returns>
        public bool Check_VoucherRedStateFlag(string tableName, string VoucherId)
        {
            // An empty table name returns false without a query. Otherwise a row with this Id and
            // a RedState other than '0' makes select 1 return 1 and the method true.
            if (string.IsNullOrEmpty(tableName)) { return false; }
            string strSql = "select 1 from " + tableName + " where Id =@VoucherId and RedState<>'0'";
            if (BaseUtil.VarToInt(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@VoucherId", VoucherId ?? "") })) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 根据输入的单据前缀展示相应单据
        /// </summary>
        /// <param name="strKey">输入的单据前缀</param>
        /// <param name="operId">操作员ID</param>
        /// <returns></returns>
        public IDataReader GetSearchSheets(string strKey, string operId)
        {
            // This text is not the start of the batch: the next statement prepends the DECLAREs,
            // so these SETs run only after the variables exist and copy the two parameters into
            // them.
            string strSQL = @" SET @key = @KeyValue  SET @OperId = @OperIdValue ";
            strSQL = @"  
                     DECLARE @key VARCHAR(100)
                     DECLARE @SheetType VARCHAR(5)
                     DECLARE @SheetName VARCHAR(100)
                     DECLARE @SheetURL VARCHAR(100)
                     DECLARE @MasterTableName VARCHAR(100)
                     DECLARE @StrSQL VARCHAR(500)
                     DECLARE @OperId VARCHAR(100)" + strSQL;

            // The first two key characters select the sheet type. The lookup keeps functions
            // granted, with FuncGrant starting '1', to a role of the operator and joins them by
            // name to a sheet template of that type; one template name is relabelled to match its
            // function. The URL's List part becomes Info and its first character is dropped, then
            // the master table is searched for ids containing the key, with quotes doubled first.
            // Example: key 'CG12' uses type 'CG' and returns ids containing 'CG12'.
            strSQL = strSQL + @"SET @SheetType = SUBSTRING(@key, 1, 2)

                     SELECT @SheetName = sf.Name ,
                            @MasterTableName = MasterTableName ,
                            @SheetURL = sf.FuncUrl
                     FROM   SysFunc sf
                            LEFT JOIN ( SELECT  sst.SheetType ,
                                                ( CASE sst.SheetName
                                                    WHEN '盘点批次' THEN '盘点审批单'
                                                    ELSE sst.SheetName
                                                  END ) AS SheetName ,
                                                sst.MasterTableName
                                        FROM    SysSheetTemplate sst
                                      ) tt ON sf.Name = tt.SheetName
                     WHERE  sf.id IN (
                            SELECT DISTINCT
                                    ( sf0.Id ) FuncId
                            FROM    RoleFuncGrant rfg0 ,
                                    SysFunc sf0
                            WHERE   rfg0.RoleId IN ( SELECT RoleId
                                                     FROM   RoleOperRelation
                                                     WHERE  OperId = LTRIM(( @OperId )) )
                                    AND rfg0.FuncId = sf0.Id
                                    AND SUBSTRING(rfg0.FuncGrant, 1, 1) = '1' )
                            AND tt.SheetType IS NOT  NULL
                            AND tt.MasterTableName IS NOT  NULL
                            AND tt.SheetType = @SheetType

                      SET @SheetURL=REPLACE(@SheetURL,'List','Info')--列表页面替换为Info页面
                      SET @SheetURL=SUBSTRING(@SheetURL,2,LEN(@SheetURL))--路径剔除一下
                      SET @StrSQL = ' SELECT id as SheetId, '''
                            + @SheetName + ''' as SheetName ,''' + @SheetURL
                            + ''' as SheetURL FROM  ' + @MasterTableName
                            + ' WHERE id LIKE ''%' + REPLACE(@key, '''', '''''') + '%'' ' 
                      EXEC(@StrSQL) ";
            // Key and operator id reach the batch as parameters copied into @key and @OperId; null
            // values are sent as empty strings.
            return Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@KeyValue", strKey ?? ""), new SqlParameter("@OperIdValue", operId ?? "") });
        }
    }
}
