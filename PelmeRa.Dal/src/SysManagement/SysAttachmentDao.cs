/*
 * Reads, deletes and inserts attachment records kept per sheet in SysAttachment. Reads are mapped
 * column by column into SysAttachment model objects through BaseUtil converters.
 */
#region Using

using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.SysManagement;
#endregion



namespace PelmeRa.Dal.SysManagement
{
    public class SysAttachmentDao : BaseDao
    {
        #region 扩展接口
        public List<SysAttachment> GetAttachmentData(string sheetId)
        {
            // LEN(SheetId)>0 leaves out rows with an empty SheetId, so an empty sheetId argument
            // returns an empty list.
            string sql = "SELECT * FROM SysAttachment where 1=1 AND LEN(SheetId)>0  ";
            sql += @" and SheetId=@SheetId";
            SqlParameter[] parms = { new SqlParameter("@SheetId", sheetId ?? string.Empty) };
            IDataReader dr = base.Context.GetRecordReader(sql, parms);
            List<SysAttachment> list = new List<SysAttachment>();
            // The using block disposes the reader after the last row, and also when a conversion
            // throws partway through.
            using (dr)
            while (dr.Read())
            {
                SysAttachment mdl = new SysAttachment();
                mdl.FlowId = BaseUtil.VarToInt(dr["FlowId"]);
                mdl.SheetType = BaseUtil.VarToStr(dr["SheetType"]);
                mdl.SheetId = BaseUtil.VarToStr(dr["SheetId"]);
                mdl.FileName = BaseUtil.VarToStr(dr["FILENAME"]);

                mdl.FileServerName = BaseUtil.VarToStr(dr["FileServerName"]);
                mdl.FileServerPath = BaseUtil.VarToStr(dr["FileServerPath"]);

                mdl.FileMemo = BaseUtil.VarToStr(dr["FileMemo"]);
                mdl.FileExtend = BaseUtil.VarToStr(dr["FileExtend"]);

                mdl.OperId = BaseUtil.VarToStr(dr["OperId"]);
                mdl.OperName = BaseUtil.VarToStr(dr["OperName"]);
                mdl.OperDate = BaseUtil.VarToDate(dr["OperDate"]);

                list.Add(mdl);
            }
            return list;
        }


        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="sheetId"></param>
        public void DelAttachmentBySheetId(string sheetId)
        {
            if (!string.IsNullOrEmpty(sheetId))
            {
                string sql = @"delete from SysAttachment where sheetId=@SheetId";
                SqlParameter[] parms = { new SqlParameter("@SheetId", sheetId) };
                // The delete is sent through GetRecordReader, and the reader is disposed at once
                // without being read. A null or empty sheetId skips the call entirely.
                using (IDataReader dr = base.Context.GetRecordReader(sql, parms)) { }
            }
        }

        public void InsertAttachments(string strSQL)
        {
            // Runs the SQL text built by the caller exactly as given, so the caller decides its
            // content and any batching of several inserts.
            Context.Execute(strSQL);
        }

        #endregion
    }
}
