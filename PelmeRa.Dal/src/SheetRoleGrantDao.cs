/*
 * Records, removes and reads the role ids granted for a sheet in SheetRoleGrant. The insert and
 * delete build literal SQL through SqlUtil.GetSQLValue, while the read binds SheetId as a
 * parameter, with null becoming ''.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
    public class SheetRoleGrantDao:BaseDao
    {
        public void InsertSheetRoleGrant(string SheetId,string SheetType,string RoleId)
        {
            var sql = "insert into SheetRoleGrant(SheetId,SheetType,RoleId)values(" +
                SqlUtil.GetSQLValue(SheetId) + "," +
                SqlUtil.GetSQLValue(SheetType) + "," +
                SqlUtil.GetSQLValue(RoleId) + ")";
            this.Context.Execute(sql);
        }
        public void delete(string SheetId)
        {
            // Removes every role row of the sheet in one statement.
            var sql = "delete from SheetRoleGrant where SheetId=" +
                SqlUtil.GetSQLValue(SheetId);
            this.Context.Execute(sql);
        }
        public IDataReader SelectSheetRoleGrant(string Id)
        {
            var sql = @"select RoleId from SheetRoleGrant where SheetId=@SheetId";
            SqlParameter[] paras = {
                new SqlParameter("@SheetId", (object)Id ?? "")
            };
            return this.Context.GetRecordReader(sql, paras);
        }
    }
}
