/*
 * Lists customer grades as a flat tree and deletes a grade by Id.
 */
namespace PelmeRa.Dal.Sale
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using System.Data;

    public class CustomerGradeDao : BaseDao
    {
        public IDataReader ListForTree()
        {
            // Every grade is a root: ParentId is '' and count is 0.
            string sql = "select Id,'' as ParentId,Name,0 count from CustomerGrade";
            return base.Context.GetRecordReader(sql, new System.Data.SqlClient.SqlParameter[0]);
        }

        public void Delete(string key)
        {
            base.Context.Execute("delete from CustomerGrade where Id=" + SqlUtil.GetSQLValue(key), new System.Data.SqlClient.SqlParameter[0]);
        }
    }
}
