/*
 * Reads customer regions one tree level at a time and proposes the next code for a new child
 * region. A first child's code is the parent code plus a zero-padded index of fixed width. Later
 * codes increment the highest existing child code. Null means no code could be produced.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Sale
{	
	/// <summary>
	/// 客户区域数据持久化
	/// </summary>
	public class CustomerRegionDao : BaseDao
	{
		/// <summary>
		/// 查询区域表
		/// </summary>
		/// <returns>区域</returns>
		public IDataReader ListForTree(string id)
		{
            // Returns the children of @Id, with count being the number of their own children, or
            // NULL when they have none. Rows with a NULL ParentId never equal @Id, even when @Id
            // is empty.
            string sql = @" select
                            a.Id,
                            a.Name,                     
                            isnull(a.ParentId,'')as ParentId,
                            b.count from CustomerRegion a left join
                            (select isnull(ParentId,'') as ParentId,count(ParentId) as count from CustomerRegion  group by ParentId) b
                            on a.Id=b.ParentId   where a.ParentId =@Id ";
			return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Id", id ?? string.Empty) });
		}
        /// <summary>
        /// 获取同级别区域最大编码
        /// </summary>
        /// <param name="ParentRegionNo"></param>
        /// <param name="levelLength"></param>
        /// <returns></returns>
        public string GetMaxId(string ParentRegionNo,int levelLength)
        {
           string sqlMaxId = @" select Max(Id) 
                                            from CustomerRegion
                                           where ParentId=@ParentId 
                                       ";
           string MaxId=BaseUtil.VarToStr(this.Context.GetScalar(sqlMaxId, new SqlParameter[] { new SqlParameter("@ParentId", ParentRegionNo ?? string.Empty) }));
           if (string.IsNullOrEmpty(MaxId))
           {
               string strIndex= "1";
               // For the first child, parent "01" with levelLength 2 gives "0101".
               return ParentRegionNo + strIndex.PadLeft(levelLength,'0');
           }
           else
           {
               try
               {
                   // The whole maximum Id is incremented as a number and padded back to its
                   // length, so "0109" gives "0110". "9999" gives "10000", whose length differs,
                   // so null is returned.
                   string retIndex = (BaseUtil.VarToInt(MaxId)+1).ToString().PadLeft(MaxId.Length,'0');
                   if (MaxId.Length != retIndex.Length)
                   {
                       return null;
                   }
                   else
                   {
                       return retIndex;
                   }
               }
               catch
               {
                // Any conversion failure also gives null, so callers must treat null as no code
                // available.
                return null;
               }             

           }
            
        }
	}
}
