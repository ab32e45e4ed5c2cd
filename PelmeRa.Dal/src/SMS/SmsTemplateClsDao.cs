/*
 * Reads and maintains the SmsTemplateCls class tree. The list methods return the same rows in
 * three scopes: all classes, classes filtered by a caller fragment, and the children of one class.
 * GetMaxId derives the next child Id by incrementing the largest sibling Id with the same zero
 * padding.
 */
namespace PelmeRa.Dal.SMS
{
    using System.Linq;
    using ZalvoRa.Core;
    using System.Data;
    using System.Data.SqlClient;
    using LanteTec.Dal;
    
    public class SmsTemplateClsDao : BaseDao
    {
        public IDataReader ListForTree()
        {
            // Root classes get ParentId '' instead of NULL. The subquery b counts children per
            // parent, and because of the left join, count is NULL for classes that have no
            // children.
            string sql = @" select   a.Id,
                    a.Name,isnull(a.ParentId,'')as ParentId,a.GroupSendFlag,a.Memo,b.count from SmsTemplateCls a left join
                    (select isnull(ParentId,'') as ParentId,count(ParentId) as count from SmsTemplateCls  group by ParentId) b
                    on a.Id=b.ParentId  ";
            return Context.GetRecordReader(sql);

        }

        public IDataReader ListForTree(string where)
        {
            string sql = @" select   a.Id,
                    a.Name,isnull(a.ParentId,'')as ParentId,a.GroupSendFlag,a.Memo,b.count from SmsTemplateCls a left join
                    (select isnull(ParentId,'') as ParentId,count(ParentId) as count from SmsTemplateCls  group by ParentId) b
                    on a.Id=b.ParentId where 1=1 ";
            if (!string.IsNullOrEmpty(where))
            {
                // The fragment follows "where 1=1 ", so it must begin with "and".
                sql += where;
            }
            return Context.GetRecordReader(sql);

        }

        public IDataReader ListModule(string Id)
        {
            // Matches children by a.ParentId equality, so root classes, whose ParentId is NULL,
            // are never returned.
            string sql = @" select   a.Id,
                    a.Name,isnull(a.ParentId,'')as ParentId,a.GroupSendFlag,a.Memo,b.count from SmsTemplateCls a left join
                    (select isnull(ParentId,'') as ParentId,count(ParentId) as count from SmsTemplateCls  group by ParentId) b
                    on a.Id=b.ParentId  where a.ParentId =" + SqlUtil.GetSQLValue(Id); ;
            return Context.GetRecordReader(sql);

        }


        //自动生成节点号
        public string GetMaxId(string ParentRegionNo, int levelLength)
        {
            string sql = @" select Max(Id) 
                                            from SmsTemplateCls
                                           where ParentId=@ParentId 
                                       ";

            // A null parent is queried as ''. Max(Id) compares strings, which gives the numeric
            // maximum only while the sibling Ids have equal length.
            string result = BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@ParentId", (object)ParentRegionNo ?? string.Empty) }));
            if (string.IsNullOrEmpty(result))
            {
                string start = "1";
                // When there are no children, the first one is "1" padded to levelLength. For
                // example, parent "01" with length 2 gives "0101".
                return ParentRegionNo + (start.PadLeft(levelLength, '0'));
            }
            try
            {
                // Increments the suffix after the parent prefix and keeps the suffix width. For
                // example, max "0107" under "01" gives suffix 07, then 8, then "08", so the result
                // is "0108".
                string newResult = (ParentRegionNo + (BaseUtil.VarToInt(result.Substring(ParentRegionNo.Length)) + 1).ToString().PadLeft(result.Substring(ParentRegionNo.Length).Length, '0'));
                // When the suffix overflows its width, null is returned. For example, "0199"
                // becomes "01100", which is longer than "0199".
                if (result.Length != newResult.Length)
                {
                    return null;
                }
                else
                {
                    return newResult;
                }
            }
            catch
            {
                // Exceptions also yield null, for example a null parent when children exist, or a
                // max Id shorter than the parent prefix.
                return null;
            }
        }

        public void Delete(string key)
        {  
            // Deletes the SmsTemplate rows that belong to the class key, not the SmsTemplateCls
            // row itself.
            Context.Execute("delete from SmsTemplate where SmsTemplateClsId=" + SqlUtil.GetSQLValue(key));
        }

    }
}
