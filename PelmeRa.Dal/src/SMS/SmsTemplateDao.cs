/*
 * Lists SMS template classes as a tree and lists SMS parameters under a caller-supplied filter.
 */
namespace PelmeRa.Dal.SMS
{
    using System.Linq;
    using ZalvoRa.Core;
    using System.Data;
    using System.Data.SqlClient;
    using LanteTec.Dal;

    public class SmsTemplateDao : BaseDao
    {
        public IDataReader ListForTree()
        {
            // Same tree shape as the class DAO: ParentId '' marks roots, and count is NULL for
            // classes without children.
            string sql = @" select
                            a.Id,
                            a.Name,                     
                            isnull(a.ParentId,'')as ParentId,
                            b.count,
                            a.GroupSendFlag 
                            from SmsTemplateCls a 
                            left join(select isnull(ParentId,'') as ParentId,count(ParentId) as count from SmsTemplateCls  group by ParentId) b
                            on a.Id=b.ParentId  ";
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetSmsParamData(string sqlFilter)
        {
            // Every row gets the fixed CheckFlag '0'. The filter follows "where 1=1 ", must begin
            // with "and", and may refer to the joined class table as b.
            string sql = "select a.Id,a.Name,'0' as CheckFlag from SmsParameter a left join SmsTemplateCls b on b.Id = a.SmsTemplateClsId where 1=1 " + sqlFilter ;
            return Context.GetRecordReader(sql);
        }
    }
}
