/*
 * Reads and writes member labels. It lists all labels, and it loads one member's labels with a
 * checked flag together with the member's groups as a two-table DataSet. It also deletes or
 * inserts VipLabelRelation rows. The relation writes are independent statements: the delete
 * removes all of a member's labels at once, and each insert adds one label.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using System;
using System.Data;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
    public class VipLabelDao : BaseDao
    {
        /// <summary>
        /// 获取所有的标签
        /// </summary>
        public DataTable GetVipLabelAll()
        {
            string sql = string.Empty;
                       // Ordering by LEN(Name) puts shorter names first; names of equal length
                       // come back in no guaranteed order.
                       sql = string.Format(@"select Id as VipLabelId,Name as VipLabelName from VipLabel  order by LEN(Name)");
            return DbUtil.ConvertTable(Context.GetRecordReader(sql));
        }

        /// <summary>
        /// 获取会员的标签信息
        /// </summary>
        public DataSet GetVipLabelAndGroupRelation(string VipId)
        {
            DataSet ds = new DataSet();
            try
            {
                // CheckedState is the text 'true' or 'false', not a bit column. Every label is
                // returned, marked by whether the member has a relation row for it.
                string sql1 = @"select Id as VipLabelId,Name as VipLabelName,case when Id  
                                                in (select VipLabelId  from VipLabelRelation where VipId=@VipId) then 'true' else 'false' end as CheckedState
                                                from VipLabel  order by LEN(Name)";
                // Relations with a null or empty VipGroupId are excluded. Because of the left
                // join, a group id missing from VipGroup yields a NULL VipGroupName.
                string sql2 = @"select t.VipGroupId,
                                                        d.Name as VipGroupName  
                                                 from  VipGroupRelation t
                                                 left join VipGroup d on  t.VipGroupId=d.Id               
                                                 where VipId=@VipId and ISNULL(t.VipGroupId,'')<>''order by  LEN(d.Name) ";
                // Callers locate the tables by position: index 0 holds the labels and index 1
                // holds the groups.
                ds.Tables.Add(DbUtil.ConvertTable(Context.GetRecordReader(sql1, new SqlParameter[] { new SqlParameter("@VipId", VipId ?? "") })));
                ds.Tables.Add(DbUtil.ConvertTable(Context.GetRecordReader(sql2, new SqlParameter[] { new SqlParameter("@VipId", VipId ?? "") })));
                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 删除Vip标签关系表
        /// </summary>
        public void DeleteVipLabelRelation(string VipId)
        {
            // T-SQL accepts DELETE without FROM; every label relation of the member is removed.
            string sql = @"delete  VipLabelRelation
                                                    where VipId = @VipId";
            try
            {
                Context.Execute(sql, new SqlParameter[] { new SqlParameter("@VipId", VipId ?? "") });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 增加Vip标签关系表
        /// </summary>
        public void InsertVipLabelRelation(string VipId, string VipLabelId)
        {
            // No existence check is made, so inserting the same pair twice adds two rows unless a
            // table constraint rejects the second.
            string sql = @"insert into VipLabelRelation(VipId,VipLabelId)
                                            values(@VipId,@VipLabelId)";
            try
            {
                Context.Execute(sql, new SqlParameter[]
                {
                    new SqlParameter("@VipId", VipId ?? ""),
                    new SqlParameter("@VipLabelId", VipLabelId ?? "")
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


         /// <summary>
        /// 增加Vip标签关系表(直接增加标签名称)
        /// </summary>
        /// <param name="VipId">会员ID</param>
        /// <param name="VipLabelValue">会员标签名称</param>
        public void InsertVipLabelRelationValue(string VipId, string VipLabelValue)
        {
            // The label id comes from its name. TOP 1 without ORDER BY picks an arbitrary match
            // when names repeat, and an unknown name inserts a NULL VipLabelId.
            string sql = @"insert into VipLabelRelation(VipId,VipLabelId)
                                            values(@VipId,(SELECT TOP 1 id FROM dbo.VipLabel WHERE Name = @VipLabelValue))";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@VipId", VipId ?? ""),
                new SqlParameter("@VipLabelValue", VipLabelValue.Trim())
            };
            try
            {
                Context.Execute(sql, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
