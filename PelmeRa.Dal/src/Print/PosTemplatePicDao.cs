/*
 * Lists the pictures of one template with their position, stored file data and size; a null
 * template id is sent as an empty string.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Print
{
    public class PosTemplatePicDao : BaseDao
    {

        public IDataReader GetPicsByTemplate(string templateId)
        {
            string sqlString = "select Id, TemplateId, Position, FileData,PicWidth,PicHeight from PosTemplatePic where TemplateId=@TemplateId";
            SqlParameter[] prams = { new SqlParameter("@TemplateId", templateId ?? "") };
            return Context.GetRecordReader(sqlString, prams);
        }
    }
}
