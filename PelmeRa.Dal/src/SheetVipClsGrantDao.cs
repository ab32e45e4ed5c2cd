/*
 * Records, removes and reads the VIP class ids granted for a sheet in SheetVipClsGrant. BatchSave
 * replaces all of a sheet's grants in one command using bound parameters.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace PelmeRa.Dal
{
    public class SheetVipClsGrantDao : BaseDao
    {
        public void InsertSheetVipClsIdGrant(string SheetId, string SheetType,string VipClsId)
        {
            var sql = "insert into SheetVipClsGrant(SheetId,SheetType,VipClsId)values(" +
                SqlUtil.GetSQLValue(SheetId) + "," +
                SqlUtil.GetSQLValue(SheetType) + "," +
                SqlUtil.GetSQLValue(VipClsId) + ")";
            Context.Execute(sql);
        }
        public void delete(string SheetId)
        {
            var sql = "delete from SheetVipClsGrant where SheetId=" +
                SqlUtil.GetSQLValue(SheetId);
            Context.Execute(sql);
        }
        public IDataReader SelectSheetVipClsIdGrant(string Id)
        {
            var sql = @"select VipClsId from SheetVipClsGrant where SheetId=@SheetId";
            SqlParameter[] paras = {
                new SqlParameter("@SheetId", (object)Id ?? "")
            };
            return Context.GetRecordReader(sql, paras);
        }

        public void BatchSave(string sheetId, List<SheetVipClsGrant> list)
        {
            StringBuilder sb = new StringBuilder();
            List<SqlParameter> paras = new List<SqlParameter>();
            // The delete is keyed on the sheetId argument, but each insert uses its own entry's
            // SheetId, so every row is written under whatever SheetId its entry carries.
            sb.Append("delete from SheetVipClsGrant where SheetId=@SheetId;");
            paras.Add(new SqlParameter("@SheetId", (object)sheetId ?? ""));
            if (list != null && list.Any())
            {
                int index = 0;
                // The index suffix keeps parameter names unique. Two entries produce @SheetId0,
                // @SheetType0, @VipClsId0 and @SheetId1, @SheetType1, @VipClsId1, all distinct
                // from the unsuffixed @SheetId used by the delete.
                list.ForEach(e =>
                {
                    sb.AppendFormat("insert into SheetVipClsGrant(SheetId,SheetType,VipClsId) values(@SheetId{0},@SheetType{0},@VipClsId{0});", index);
                    paras.Add(new SqlParameter("@SheetId" + index, (object)e.SheetId ?? ""));
                    paras.Add(new SqlParameter("@SheetType" + index, (object)e.SheetType ?? ""));
                    paras.Add(new SqlParameter("@VipClsId" + index, (object)e.VipClsId ?? ""));
                    index++;
                });
            }
            // The delete and all inserts run as one Execute call; a null or empty list only
            // deletes.
            this.Context.Execute(sb.ToString(), paras.ToArray());
        }
      
    }
}
