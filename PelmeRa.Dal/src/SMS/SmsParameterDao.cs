/*
 * Lists the SMS parameters of one template class, and every row carries a constant CheckFlag of
 * '0'.
 */
namespace PelmeRa.Dal.SMS
{
    using System.Data;
    using System.Data.SqlClient;
    using LanteTec.Dal;

    /// <summary>
    /// 短信参数数据持久化
    /// </summary>
    public partial class SmsParameterDao : BaseDao
    {
        /// <summary>
        /// 模板类别下的参数，CheckFlag 为 '0'
        /// </summary>
        public IDataReader GetSmsParamData(string smsTemplateClsId)
        {
            string sql = "select a.Id,a.Name,'0' as CheckFlag from SmsParameter a left join SmsTemplateCls b on b.Id = a.SmsTemplateClsId where a.SmsTemplateClsId=@SmsTemplateClsId";
            // A null class id is sent as an empty string, so the parameter always has a value.
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@SmsTemplateClsId", (object)smsTemplateClsId ?? string.Empty) });
        }
    }
}
