/*
 * Stores double-screen media records and their links to branches in two SQL tables through the
 * inherited Context. InsertDoubleScreenFile adds a DoubleScreenFile row and returns its new
 * identity as text. The branch methods read and write DoubleScreenBranch rows keyed by SheetId.
 * Null string arguments are bound as empty strings, and the Load methods hand their open readers
 * to the caller.
 */
using PelmeRa.Model;
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 双屏管理数据库连接
    /// </summary>
    public class DoubleScreenFileDao : BaseDao
    {
        #region 双屏管理
        /// <summary>
        /// 添加视频信息
        /// </summary>
        /// <param name="FileName">视频名称</param>
        /// <param name="FileType">视频类型</param>
        /// <param name="OperId">操作员</param>
        /// <param name="OperDate">操作时间</param>
        public string InsertDoubleScreenFile(string FileName, string FileType,string OperId,string OperDate)
        {
            // The batch runs the insert and then SELECT SCOPE_IDENTITY(), so the first row read
            // back holds the identity created by this insert in this scope.
            string SqlStr = "insert into DoubleScreenFile(FileName, FileType, OperId, OperDate) values(@FileName, @FileType, @OperId, @OperDate); select SCOPE_IDENTITY();";
            #region 获取当前插入的ID号
            using (IDataReader reader = base.Context.GetRecordReader(SqlStr, new SqlParameter[] {
                new SqlParameter("@FileName", FileName ?? ""),
                new SqlParameter("@FileType", FileType ?? ""),
                new SqlParameter("@OperId", OperId ?? ""),
                new SqlParameter("@OperDate", OperDate ?? "")
            }))
            {
                // No row gives an empty string; otherwise the value is turned into text by
                // concatenation with "", which also turns a DBNull into "".
                return reader.Read() ? reader[0] + "" : "";
            }
            #endregion 
        }
        /// <summary>
        /// 添加适用门店关系
        /// </summary>
        /// <param name="key">编号</param>
        /// <param name="branchid">门店编号</param>
        public void AddDoubleScreenBranch(string key, string branchid)
        {
            string SqlStr = "insert into DoubleScreenBranch(SheetId,BranchId) values(@SheetId,@BranchId);";
            // Adds one link row per call; the statement does not check for an existing
            // SheetId/BranchId pair, so replacing a branch list means calling
            // DeleteDoubleScreenBranch first.
            base.Context.Execute(SqlStr, new SqlParameter[] {
                new SqlParameter("@SheetId", key ?? ""),
                new SqlParameter("@BranchId", branchid ?? "")
            });
        }
        /// <summary>
        /// 删除适用门店关系
        /// </summary>
        /// <param name="key">编号</param>
        public void DeleteDoubleScreenBranch(string key)
        {
            string SqlStr = "delete from DoubleScreenBranch where SheetId=@SheetId";
            // Removes every branch link for the key at once.
            base.Context.Execute(SqlStr, new SqlParameter[] { new SqlParameter("@SheetId", key ?? "") });
        }
        /// <summary>
        /// 获取适用门店数据集
        /// </summary>
        public IDataReader LoadDoubleScreenBranchList(string key)
        {
            string SqlStr = "select * from DoubleScreenBranch where SheetId=@SheetId";
            // The open reader goes back to the caller, who owns it and must dispose it.
            return base.Context.GetRecordReader(SqlStr, new SqlParameter[] { new SqlParameter("@SheetId", key ?? "") });
        }
        /// <summary>
        /// 根据双屏管理类型查询广告信息
        /// </summary>
        /// <param name="type">类型</param>
        public IDataReader LoadDoubleScreenByFileType(string type)
        {
            // Only one row comes back even when several files share the type; with no order by,
            // which row that is is not fixed.
            string SqlStr = "select top 1 * from DoubleScreenFile where FileType=@FileType";
            return base.Context.GetRecordReader(SqlStr, new SqlParameter[] { new SqlParameter("@FileType", type ?? "") });
        }
        /// <summary>
        /// 试用接口返回值
        /// </summary>
        public int AddEntry(string SQL)
        {
            int ReturnNum = 0;
            try
            {
                // The caller's SQL text runs as is and Execute's count is returned; the catch only
                // rethrows, so any failure reaches the caller unchanged.
                ReturnNum = base.Context.Execute(SQL);
            }
            catch
            {
                throw;
            }
            return ReturnNum;
        }
        #endregion
    }
}
