/*
 * Loads and deletes a member's photo in VipPhoto keyed by VipId, building the SQL text with
 * SqlUtil.GetSQLValue rather than parameters.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
	public class VipPhotoDao : BaseDao
	{
        public byte[] LoadImage(string pic_id)
        {
            string sql = @"select VipPhoto from VipPhoto where VipId={0} ";
            sql = string.Format(sql, SqlUtil.GetSQLValue(pic_id));
            object picobj = Context.GetScalar(sql);
            // When no row matches, GetScalar's null is passed on as a null result; otherwise the
            // scalar is cast to a byte array.
            if (picobj != null)
            {
                return (byte[])picobj;
            }
            return null;
        }
        public void Delete(string key)
        {
            Context.Execute("delete from VipPhoto where VipId=" + SqlUtil.GetSQLValue(key));
        }
	}
}
